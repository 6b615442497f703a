using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Диаграмма, ответы дашбордов - чарты
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Chart : Item
        {
                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Тип
                /// </summary>
                public ChartType Type { get; set; }

                /// <summary>
                /// Заголовок
                /// </summary>
                public string Title { get; set; }

                /// <summary>
                /// Поля выбора измерений и ресурсов
                /// </summary>
                public FieldNames Fields { get; set; }

                /// <summary>
                /// Функция агрегации значений для построения чарта
                /// </summary>
                public AggFunction AggFunction { get; set; }

        }

}
