using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Подчиненный класс данных
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class DataClass : Item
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
                /// Родительское имя
                /// </summary>
                public string Extends { get; set; }

                /// <summary>
                /// Имя во множественном числе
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
                /// Хранение
                /// </summary>
                public TableStorage Storage { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Признак того, что тип метаданных не доступен в прикладном коде
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// Настройки видимости и редактирования
                /// </summary>
                public Security Security { get; set; }

                /// <summary>
                /// Ключ - ключевое поле
                /// </summary>
                public FieldNames Key { get; set; }

                /// <summary>
                /// Группы полей
                /// </summary>
                public FieldGroup[] RootFieldGroups { get; set; }

                /// <summary>
                /// Свойства
                /// </summary>
                public Field[] Fields { get; set; }

                /// <summary>
                /// Зависимое
                /// </summary>
                public DataClass[] Children { get; set; }

        }

}
