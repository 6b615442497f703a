using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Заголовок элемента repository Ragtime.Metadata.MetadataHeader - заголовки элемента метаданных
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class MetadataHeader : Item
        {
                /// <summary>
                /// Идентификатор
                /// </summary>
                public Guid Id { get; set; }

                /// <summary>
                /// Пространство имен
                /// </summary>
                public string Namespace { get; set; }

                /// <summary>
                /// Класс
                /// </summary>
                public string Class { get; set; }

                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Имя на русском языке (для некоторых служебных случаев)
                /// </summary>
                public string NameRu { get; set; }

                /// <summary>
                /// Множественное имя
                /// </summary>
                public string NamePlural { get; set; }

                /// <summary>
                /// Полное имя
                /// </summary>
                public string FullName { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Пользовательский интерфейс
                /// </summary>
                public MetadataUi Ui { get; set; }
        }

}
