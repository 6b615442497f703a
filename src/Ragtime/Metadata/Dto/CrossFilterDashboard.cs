using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Дашборд с кросс-фильтрами
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class CrossFilterDashboard : Item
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
                /// Параметры
                /// </summary>
                public Parameter[] Parameters { get; set; }

                /// <summary>
                /// Запись результата анализа
                /// </summary>
                public DataClass Record { get; set; }

                /// <summary>
                /// Диаграммы
                /// </summary>
                public Chart[] Charts { get; set; }

                /// <summary>
                /// Схема размещения диаграмм
                /// </summary>
                public string Layout { get; set; }

        }

}
