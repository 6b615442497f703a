using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// User interface of a transition
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class TransitionUi : Item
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
                /// Hidden
                /// </summary>
                public bool Hidden { get; set; }

                /// <summary>
                /// Icon
                /// </summary>
                public string Icon { get; set; }

                /// <summary>
                /// Show the text
                /// </summary>
                public bool ShowText { get; set; }

                /// <summary>
                /// Show the icon
                /// </summary>
                public bool ShowIcon { get; set; }

        }

}
