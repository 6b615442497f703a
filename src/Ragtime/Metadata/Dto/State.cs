using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// State of a state model
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class State : Item
        {
                /// <summary>
                /// Code given by the user (the value without its base state)
                /// </summary>
                public int UserValue { get; set; }

                /// <summary>
                /// Identifier
                /// </summary>
                public Guid Id { get; set; }

                /// <summary>
                /// Name
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Value
                /// </summary>
                public int Value { get; set; }

                /// <summary>
                /// Draft state
                /// </summary>
                public bool Draft { get; set; }

                /// <summary>
                /// Object is read only in this state
                /// </summary>
                public bool ReadOnly { get; set; }

                /// <summary>
                /// A new edition may be made
                /// </summary>
                public bool NewEditionAllowed { get; set; }

                /// <summary>
                /// An edition may be deleted
                /// </summary>
                public bool DeleteEditionAllowed { get; set; }

                /// <summary>
                /// User interface
                /// </summary>
                public StateUi Ui { get; set; }

                /// <summary>
                /// Documentation
                /// </summary>
                public Documentation Doc { get; set; }

        }

}
