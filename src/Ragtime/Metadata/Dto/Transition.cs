using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Transition of a state model
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Transition : Item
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
                /// Name of the backward transition
                /// </summary>
                public string BackName { get; set; }

                /// <summary>
                /// Source state
                /// </summary>
                public string From { get; set; }

                /// <summary>
                /// Target state
                /// </summary>
                public string To { get; set; }

                /// <summary>
                /// Not available to users
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// User interface
                /// </summary>
                public TransitionUi Ui { get; set; }

                /// <summary>
                /// User interface of the backward transition
                /// </summary>
                public TransitionUi BackUi { get; set; }

                /// <summary>
                /// Documentation
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Added by the user
                /// </summary>
                public bool IsUser { get; set; }

                /// <summary>
                /// Sign gathering
                /// </summary>
                public string SignGathering { get; set; }

        }

}
