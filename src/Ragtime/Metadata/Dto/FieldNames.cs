using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Список полей
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldNames : Item
        {
                /// <summary>
                /// Признак того, что набор обязательных
                /// </summary>
                public bool Required { get; set; }

                /// <summary>
                /// Список имен полей, разделенных запятыми
                /// </summary>
                public string Fields { get; set; }
        }
}
