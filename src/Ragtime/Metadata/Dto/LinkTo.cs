using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{

        /// <summary>
        /// LinkTo
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class LinkTo : Item
        {
                /// <summary>
                /// Тип типа введенного значения
                /// </summary>
                public TypeInfo TargetType { get; set; }

                /// <summary>
                /// Тип типа введенного значения
                /// </summary>
                public string Type { get; set; }

                /// <summary>
                /// Обязательно
                /// </summary>
                public bool Required { get; set; }

                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Массив
                /// </summary>
                public KeyItem[] Items { get; set; }

        }

}
