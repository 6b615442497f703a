using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Элемент enum-типа
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class EnumMember : Item
        {
                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Значение
                /// </summary>
                public int Value { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Заголовок
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Описание
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Признак того, что элемент не пустое значение
                /// </summary>
                public bool NotEmpty { get; set; }

        }

}
