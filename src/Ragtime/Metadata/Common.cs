using LinqToDB;
using LinqToDB.Mapping;

namespace Ragtime.Metadata
{
  /// <summary>Варианты типа движения регистра накопления</summary>
  public enum AccRegType { None, BalanceAndTurnover, Turnover }

  /// <summary>Агрегирующая функция</summary>
  public enum AggFunction { None, sum, min, max, avg, count, stdevp }

  /// <summary>Варианты форматирования</summary>
  public enum Format
  {
    /// <summary>
    /// Both short date-time members carry the same description; tell them apart by name.
    /// </summary>
    None,
    /// <summary>Денежная сумма с точностью до копейки</summary>
    currency,
    /// <summary>Число с фиксированной точкой</summary>
    fixedPoint,
    /// <summary>Год</summary>
    year,
    /// <summary>Дата (без времени)</summary>
    shortDate,
    /// <summary>Дата и время без секунд</summary>
    shortDateShortTime,
    /// <summary>Дата и время без секунд</summary>
    shortDateTime,
    /// <summary>Время с мс</summary>
    timeHMmSsMs,
    /// <summary>Время без мс</summary>
    timeHMmSs,
    /// <summary>Время без секунд</summary>
    timeHMm,
    /// <summary>Минуты и секунды</summary>
    timeMmSs,
    /// <summary>Минуты и секунды с мс</summary>
    timeMmSsMs,
    /// <summary>True/False</summary>
    boolean
  }
}
