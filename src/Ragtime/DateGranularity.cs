/*
 * Ordered levels of date detail, from years down to seconds, with Max as the finest.
 */
namespace Ragtime
{
  /// <summary>Детальность</summary>
  public enum DateGranularity
  {
    /// <summary>Максимальная</summary>
    Max = 0,
    Year = 1,
    Quarter = 2,
    Month = 3,
    Day = 5,
    Hour = 6,
    Minute = 7,
    Second = 8,
  }
}
