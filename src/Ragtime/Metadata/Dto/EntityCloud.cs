using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Карта сущности - составной отчет
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class EntityCloud : Item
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
                /// Имя в БД
                /// </summary>
                public string DbName { get; set; }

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
                /// Множественное имя
                /// </summary>
                public string NamePlural { get; set; }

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

                /// <summary>
                /// Признак того, что тип метаданных не доступен в прикладном коде
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// Тип семени
                /// </summary>
                public string SeedType { get; set; }

                /// <summary>
                /// Части
                /// </summary>
                public CloudPart[] Parts { get; set; }

        }

}
