using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Ui
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class RefObjectUi : MetadataUi
        {
                /// <summary>
                /// Режим удаления
                /// </summary>
                public DeleteSemantics DeleteSemantics { get; set; }

        }

}
