using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Документация
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Documentation : Item
        {
                /// <summary>
                /// Summary
                /// </summary>
                public string Summary { get; set; }

                /// <summary>
                /// Remarks
                /// </summary>
                public string Remarks { get; set; }

        }

}
