using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// User interface of a table part
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class TablePartUi : Item
        {
                /// <summary>
                /// Caption
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Description
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Read only
                /// </summary>
                public bool ReadOnly { get; set; }

        }

}
