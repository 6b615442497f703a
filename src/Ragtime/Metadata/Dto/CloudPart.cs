using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Параметры составной части отчета - карты сущности
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class CloudPart : Item
        {
                /// <summary>
                /// Тип составляющей
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Заголовок
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Иконка
                /// </summary>
                public string Icon { get; set; }

                /// <summary>
                /// Тип
                /// </summary>
                public string Type { get; set; }

        }

}
