using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Индекс по списку полей
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Index : FieldNames
        {
                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Признак того, что индекс уникальный
                /// </summary>
                public bool Unique { get; set; }
        }
}
