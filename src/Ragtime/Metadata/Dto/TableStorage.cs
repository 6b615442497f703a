using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Table storage of a metadata object
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class TableStorage : Item
        {
                /// <summary>
                /// Table name
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Stored in a database table
                /// </summary>
                public bool Stored { get; set; }

                /// <summary>
                /// Columns accept nulls unless a field says otherwise
                /// </summary>
                public bool? DefaultCanBeNull { get; set; }

                /// <summary>
                /// Table belongs to the platform
                /// </summary>
                public bool Intrinsic { get; set; }

                /// <summary>
                /// Table name is taken from the name
                /// </summary>
                public bool UseName { get; set; }

                /// <summary>
                /// Table name is taken from the full name
                /// </summary>
                public bool UseFullName { get; set; }

        }

}
