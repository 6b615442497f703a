using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Правила заполнения значений свойства
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldRules : Item
        {
                /// <summary>
                /// Действие, если значение не определено
                /// </summary>
                public FieldNoValueAction IfNull { get; set; }

                /// <summary>
                /// Действие, если значение не определено
                /// </summary>
                public FieldNoValueAction IfEmpty { get; set; }

                /// <summary>
                /// Действие, если значение превышает допустимую длину
                /// </summary>
                public FieldTooLongAction IfTooLong { get; set; }

                /// <summary>
                /// убирать перед и после
                /// </summary>
                public bool Trim { get; set; }

                /// <summary>
                /// Гранулярность
                /// </summary>
                public DateGranularity Granularity { get; set; }

                /// <summary>
                /// только папки
                /// </summary>
                public bool FoldersOnly { get; set; }

        }

}
