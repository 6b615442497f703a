using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Источник данных компонента
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class DataSource : Item
        {
                /// <summary>
                /// Тип, к которому компонент относится
                /// </summary>
                public TypeInfo TargetType { get; set; }

                /// <summary>
                /// Имя источника данных
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Тип источника данных (enum DataSourceType)
                /// </summary>
                public string Type { get; set; }

        }

}
