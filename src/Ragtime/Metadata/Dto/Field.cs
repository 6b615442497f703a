using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Свойство
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Field : FieldBase
        {
                /// <summary>
                /// Признак встроенного поля
                /// </summary>
                public bool BuiltIn { get; set; }

                /// <summary>
                /// Является ссылкой
                /// </summary>
                public bool IsRef { get; set; }

                /// <summary>
                /// Виртуальный путь к ссылочному столбцу
                /// </summary>
                public string VirtualPath { get; set; }

                /// <summary>
                /// Источник (запись в источнике) для виртуальных полей
                /// </summary>
                public string VirtualPathSource { get; set; }

                /// <summary>
                /// Хранение
                /// </summary>
                public FieldStorage Storage { get; set; }

                /// <summary>
                /// Выражение
                /// </summary>
                public string Expression { get; set; }

                /// <summary>
                /// Признак свойства по умолчанию
                /// </summary>
                public bool Default { get; set; }

                /// <summary>
                /// Правила заполнения значений свойства
                /// </summary>
                public FieldRules Rules { get; set; }

                /// <summary>
                /// Нумератор
                /// </summary>
                public Numerator Numerator { get; set; }

                /// <summary>
                /// Нестабильность
                /// </summary>
                public bool Unstable { get; set; }

                /// <summary>
                /// Признак поля-идентификатора строки
                /// </summary>
                public bool RowId { get; set; }

                /// <summary>
                /// Тип фильтра
                /// </summary>
                public string FilterType { get; set; }

                /// <summary>
                /// Агрегировать
                /// </summary>
                public bool? Totals { get; set; }

                /// <summary>
                /// Группировать
                /// </summary>
                public bool? Grouping { get; set; }

                /// <summary>
                /// Pivot
                /// </summary>
                public bool? Pivoting { get; set; }

                /// <summary>
                /// Функции агрегации
                /// </summary>
                public string AggFunctions { get; set; }

                /// <summary>
                /// Значение
                /// </summary>
                public AggFunction AggFunction { get; set; }

                /// <summary>
                /// Тип данных для чартов
                /// </summary>
                public ChartDataType ChartDataType { get; set; }

                /// <summary>
                /// Нечеткое сравнение
                /// </summary>
                public FieldFulltextLookup FulltextLookup { get; set; }

                /// <summary>
                /// Причина недоступности использования
                /// </summary>
                public string DoNotUseReason { get; set; }

                /// <summary>
                /// Признак поля свойства-счетчика записей (колонка recordNo)
                /// </summary>
                public bool RecNo { get; set; }

                /// <summary>
                /// Не может быть контейнером для рекурсивных ссылок
                /// </summary>
                public bool NonClonable { get; set; }

        }
}
