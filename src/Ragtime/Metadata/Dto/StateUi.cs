using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// User interface of a state
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class StateUi : Item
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
                /// Forward transition
                /// </summary>
                public string Forward { get; set; }

                /// <summary>
                /// Backward transition
                /// </summary>
                public string Backward { get; set; }

        }

}
