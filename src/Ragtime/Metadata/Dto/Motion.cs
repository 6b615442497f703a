using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{

        /// <summary>
        /// Motion
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Motion : Item
        {
                /// <summary>
                /// Тип продвижения
                /// </summary>
                public string Type { get; set; }

        }

}
