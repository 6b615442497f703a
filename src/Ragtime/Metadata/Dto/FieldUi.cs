using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Пользовательский интерфейс свойства
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldUi : Item
        {
                /// <summary>
                /// Заголовок
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Описание
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Скрытие
                /// </summary>
                public FieldHide Hidden { get; set; }

                /// <summary>
                /// Только чтение
                /// </summary>
                public bool ReadOnly { get; set; }

                /// <summary>
                /// Формат
                /// </summary>
                public Format Format { get; set; }

                /// <summary>
                /// Точность
                /// </summary>
                public int? Precision { get; set; }

                /// <summary>
                /// Положение
                /// </summary>
                public int Order { get; set; }

                /// <summary>
                /// Ширина
                /// </summary>
                public int Width { get; set; }

                /// <summary>
                /// Многострочный
                /// </summary>
                public bool Multiline { get; set; }

        }

}
