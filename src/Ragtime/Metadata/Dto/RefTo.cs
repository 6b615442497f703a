using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{

        /// <summary>
        /// RefTo
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class RefTo : Item
        {
                /// <summary>
                /// Без таблицы
                /// </summary>
                public bool IsVar { get; set; }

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
                /// Таблицы
                /// </summary>
                public bool IsOwner { get; set; }

        }

}
