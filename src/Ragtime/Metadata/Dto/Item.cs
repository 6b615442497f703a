using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Base of the metadata transfer objects (the metadata item carries no data members of its own)
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Item
        {
        }

}
