using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Элемент связи между полями двух записей
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class KeyItem : Item
        {
                /// <summary>
                /// Текущая запись
                /// </summary>
                public string This { get; set; }

                /// <summary>
                /// Внешняя запись
                /// </summary>
                public string That { get; set; }

        }

}
