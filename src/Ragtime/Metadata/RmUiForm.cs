namespace Ragtime.Metadata
{
  /// <summary>Тип графика</summary>
  public enum ChartType
  {
    /// <summary>
    /// None is the default and means no chart.
    /// </summary>
    None,
    /// <summary>Столбики группированные</summary>
    GroupedColumn,
    /// <summary>Столбики суммированные по вертикали</summary>
    StackedColumn,
    /// <summary>Столбики суммированные по вертикали с нормализацией (всегда высота равна 1)</summary>
    NormalizedColumn,
    /// <summary>Линии группированные</summary>
    GroupedBar,
    /// <summary>Линии суммированные по горизонтали</summary>
    StackedBar,
    /// <summary>Линии суммированные по горизонтали с нормализацией (всегда длина равна 1)</summary>
    NormalizedBar,
    /// <summary>Линии</summary>
    Line,
    /// <summary>Опорные точки без соединения между собой</summary>
    Scatter,
    /// <summary>Эффект мыльного пузыря</summary>
    Bubble,
    /// <summary>Круг</summary>
    Pie,
    /// <summary>Круг с дыркой по центру</summary>
    Doughnut,
    /// <summary>Область</summary>
    Area,
    /// <summary>Область суммированная по вертикали</summary>
    StackedArea,
    /// <summary>Область суммированная по вертикали с нормализацией (всегда высота равна 1)</summary>
    NormalizedArea,
  }

  /// <summary>Тип поля данных при построении диаграммы 
  /// По умолчанию, сохраняется значение;
  /// Если не сохранено - 1 поле - тип категория; 2 и последующие поля - числовой тип;
  /// Если заменяется в клиенте - 1 поле - тип категория; 2 и последующие поля - числовой тип;</summary>
  public enum ChartDataType
  {
    /// <summary>Автоматическое определение</summary>
    Auto,
    /// <summary>Исключено</summary>
    excluded,
    /// <summary>Категория</summary>
    category,
    /// <summary>Серия</summary>
    series,
    /// <summary>Время</summary>
    time
  }
}
