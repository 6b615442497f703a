using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Table part
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class TablePart : Item
        {
                /// <summary>
                /// Identifier
                /// </summary>
                public Guid Id { get; set; }

                /// <summary>
                /// Name
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Plural name
                /// </summary>
                public string NamePlural { get; set; }

                /// <summary>
                /// User interface
                /// </summary>
                public TablePartUi Ui { get; set; }

                /// <summary>
                /// Storage
                /// </summary>
                public TableStorage Storage { get; set; }

                /// <summary>
                /// Documentation
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Not available in application code
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// Field groups
                /// </summary>
                public FieldGroup[] RootFieldGroups { get; set; }

                /// <summary>
                /// Fields
                /// </summary>
                public Field[] Fields { get; set; }

                /// <summary>
                /// Indexes
                /// </summary>
                public Index[] Indexes { get; set; }

                /// <summary>
                /// Rows can be referenced
                /// </summary>
                public bool Referencable { get; set; }

                /// <summary>
                /// Full text lookup is used
                /// </summary>
                public bool UseFulltextLookup { get; set; }

        }

}
