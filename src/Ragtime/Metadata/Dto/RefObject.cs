using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Ссылочная сущность
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class RefObject : Item
        {
                /// <summary>
                /// Объект
                /// </summary>
                public bool IsDocument { get; set; }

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
                public RefObjectUi Ui { get; set; }

                /// <summary>
                /// Иерархия
                /// </summary>
                public HierarchyType Hierarchy { get; set; }

                /// <summary>
                /// Папка
                /// </summary>
                public FieldNames Folder { get; set; }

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
                /// Параметры
                /// </summary>
                public Parameter[] Parameters { get; set; }

                /// <summary>
                /// Группы полей
                /// </summary>
                public FieldGroup[] RootFieldGroups { get; set; }

                /// <summary>
                /// Свойства
                /// </summary>
                public Field[] Fields { get; set; }

                /// <summary>
                /// Таблицы
                /// </summary>
                public TablePart[] TableParts { get; set; }

                /// <summary>
                /// Индексы
                /// </summary>
                public Index[] Indexes { get; set; }

                /// <summary>
                /// Модель состояний
                /// </summary>
                public StateModel StateModel { get; set; }

                /// <summary>
                /// Вести историю
                /// </summary>
                public bool TrackHistory { get; set; }

                /// <summary>
                /// Использовать вложения
                /// </summary>
                public bool UseAttachments { get; set; }

                /// <summary>
                /// Использовать дискуссию
                /// </summary>
                public bool UseDiscussion { get; set; }

                /// <summary>
                /// Использовать редакции
                /// </summary>
                public bool UseEditions { get; set; }

                /// <summary>
                /// Использовать нечеткий поиск (автоподбор)
                /// </summary>
                public bool UseFulltextLookup { get; set; }

                /// <summary>
                /// Продвижения
                /// </summary>
                public Motion[] Motions { get; set; }

                /// <summary>
                /// Использовать ExternalRef
                /// </summary>
                public bool UseExternalRef { get; set; }

        }

}
