using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Пользовательский интерфейс
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class MetadataUi : Item
        {
                /// <summary>
                /// Заголовок
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Множественное имя для заголовка
                /// </summary>
                public string CaptionPlural { get; set; }

                /// <summary>
                /// Иконка
                /// </summary>
                public string Icon { get; set; }

        }

}
