using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Отчет
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Report : Item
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
                public ReportUi Ui { get; set; }

                /// <summary>
                /// Описание
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Признак того, что тип метаданных не доступен в прикладном коде
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// Параметры
                /// </summary>
                public Parameter[] Parameters { get; set; }

                /// <summary>
                /// Записи результата
                /// </summary>
                public DataClass[] Records { get; set; }

                /// <summary>
                /// Источники данных
                /// </summary>
                public DataSource[] DataSources { get; set; }

        }

}
