using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Security settings of a metadata object
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Security : Item
        {
                /// <summary>
                /// Guard that checks access
                /// </summary>
                public string Guard { get; set; }

                /// <summary>
                /// Access checks are turned off
                /// </summary>
                public bool Disabled { get; set; }

        }

}
