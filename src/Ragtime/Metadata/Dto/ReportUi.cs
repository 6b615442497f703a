using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Ui
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class ReportUi : MetadataUi
        {
                /// <summary>
                /// Многостраничный
                /// </summary>
                public bool Multipage { get; set; }

        }

}
