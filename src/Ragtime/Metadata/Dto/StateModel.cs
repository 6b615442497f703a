using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// State model
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class StateModel : Item
        {
                /// <summary>
                /// Enumeration of states
                /// </summary>
                public Enum StateEnum { get; set; }

                /// <summary>
                /// Enumeration of transitions
                /// </summary>
                public Enum TransitionEnum { get; set; }

                /// <summary>
                /// Kind of state model
                /// </summary>
                public StateModelType Type { get; set; }

                /// <summary>
                /// Documentation
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// States
                /// </summary>
                public State[] States { get; set; }

                /// <summary>
                /// Transitions
                /// </summary>
                public Transition[] Transitions { get; set; }

                /// <summary>
                /// Sign gathering is used
                /// </summary>
                public bool UseSignGathering { get; set; }

        }

}
