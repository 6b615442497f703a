using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Тип метаметаданных
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Metametadata : Item
        {
                /// <summary>
                /// Полное имя
                /// </summary>
                public string FullName { get; set; }

                /// <summary>
                /// Идентификатор
                /// </summary>
                public Guid Id { get; set; }

                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Пространство имен
                /// </summary>
                public string Namespace { get; set; }

                /// <summary>
                /// Группа
                /// </summary>
                public string Group { get; set; }

                /// <summary>
                /// Пользовательский интерфейс
                /// </summary>
                public MetadataUi Ui { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

        }

}
