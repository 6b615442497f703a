using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Пользовательский интерфейс точки данных
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class DataPortUi : MetadataUi
        {
                /// <summary>
                /// Ссылка на владельца
                /// </summary>
                public string OwnerRef { get; set; }

        }

}
