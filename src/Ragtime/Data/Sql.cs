/*
 * Extension methods that LINQ to DB translates into SQL for date parts, day differences,
 * truncation to a date, null replacement and a population standard deviation aggregate. Each
 * attribute gives SQL Server text by default, and several add a PostgreSQL variant chosen by
 * provider name. The C# bodies only reproduce the result on the client, and DayDiff and StdDevP
 * throw there. For DayDiff, both dialects take the second argument minus the first, so a later d2
 * gives a positive count.
 */
namespace Ragtime.Data {
using System;
using System.Collections.Generic;
using LinqToDB;
using LinqToDB.Expressions;
using LinqToDB.Linq;
using LinqToDB.Mapping;


public static class Sql
  {

    /// <summary>
    /// These methods translate to SQL Server datepart calls; the C# bodies only run when the
    /// expression is evaluated outside a query.
    /// </summary>
    [LinqToDB.Sql.Expression("datepart(second, {0})", ServerSideOnly = true)]
    public static int GetSecond(this DateTime value) => value.Second;
    
    
    /// <summary>
    /// A DateTimeOffset reads the clock time in its own offset, not UTC, so 10:15:30 +03:00 gives
    /// 30 both on the client and from datepart.
    /// </summary>
    [LinqToDB.Sql.Expression("datepart(second, {0})", ServerSideOnly = true)]
    public static int GetSecond(this DateTimeOffset value) => value.Second;


    [LinqToDB.Sql.Expression("datepart(minute, {0})", ServerSideOnly = true)]
    public static int GetMinute(this DateTime value) => value.Minute;
    
    
    [LinqToDB.Sql.Expression("datepart(minute, {0})", ServerSideOnly = true)]
    public static int GetMinute(this DateTimeOffset value) => value.Minute;


    [LinqToDB.Sql.Expression("datepart(hour, {0})", ServerSideOnly = true)]
    public static int GetHour(this DateTime value) => value.Hour;
    
    
    [LinqToDB.Sql.Expression("datepart(hour, {0})", ServerSideOnly = true)]
    public static int GetHour(this DateTimeOffset value) => value.Hour;


    [LinqToDB.Sql.Expression("datepart(day, {0})", ServerSideOnly = true)]
    public static int GetDay(this DateTime value) => value.Day;
    
    
    [LinqToDB.Sql.Expression("datepart(day, {0})", ServerSideOnly = true)]
    public static int GetDay(this DateTimeOffset value) => value.Day;


    /// <summary>
    /// The month number 1 to 12 is cast straight to Month, so January becomes the Month value 1,
    /// matching what datepart returns.
    /// </summary>
    [LinqToDB.Sql.Expression("datepart(month, {0})", ServerSideOnly = true)]
    public static Month GetMonth(this DateTime value) => (Month)value.Month;
    
    
    [LinqToDB.Sql.Expression("datepart(month, {0})", ServerSideOnly = true)]
    public static Month GetMonth(this DateTimeOffset value) => (Month)value.Month;


    /// <summary>
    /// Months 1-3 give quarter 1 and 10-12 give 4, for example (11 - 1) / 3 + 1 = 4.
    /// </summary>
    [LinqToDB.Sql.Expression("datepart(quarter, {0})", ServerSideOnly = true)]
    public static int GetQuarter(this DateTime value) => (value.Month - 1) / 3 + 1;
    
    
    /// <summary>
    /// This is the same quarter formula as the DateTime overload, applied to the month in the
    /// value's own offset.
    /// </summary>
    [LinqToDB.Sql.Expression("datepart(quarter, {0})", ServerSideOnly = true)]
    public static int GetQuarter(this DateTimeOffset value) => (value.Month - 1) / 3 + 1;


    [LinqToDB.Sql.Expression("datepart(year, {0})", ServerSideOnly = true)]
    public static int GetYear(this DateTime value) => value.Year;
    
    
    [LinqToDB.Sql.Expression("datepart(year, {0})", ServerSideOnly = true)]
    public static int GetYear(this DateTimeOffset value) => value.Year;


    /// <summary>
    /// Has no client-side meaning and throws if called outside a query.
    /// </summary>
    [LinqToDB.Sql.Expression("datediff(day, {0}, {1})", ServerSideOnly = true)]
    [LinqToDB.Sql.Expression(LinqToDB.ProviderName.PostgreSQL, "(CAST({1} AS DATE) - CAST({0} AS DATE))", ServerSideOnly = true)]
    public static int DayDiff(DateTime d1, DateTime d2) => throw new InvalidOperationException();


    /// <summary>
    /// Convert(DATE, ...) drops the time of day, so 2 PM on a day becomes midnight of that day.
    /// </summary>
    [LinqToDB.Sql.Expression("Convert(DATE, {0})", ServerSideOnly = true)]
    [LinqToDB.Sql.Expression(LinqToDB.ProviderName.PostgreSQL, "CAST({0} AS DATE)", ServerSideOnly = true)]
    public static DateTime TruncateToDay(DateTime d)
    {
      // On the client, DateUtils.Truncate at day granularity stands in for the SQL conversion.
      return DateUtils.Truncate(d, DateGranularity.Day);
    }


    [LinqToDB.Sql.Expression("Convert(DATE, {0})", ServerSideOnly = true)]
    [LinqToDB.Sql.Expression(LinqToDB.ProviderName.PostgreSQL, "CAST({0} AS DATE)", ServerSideOnly = true)]
    public static DateTime TruncateToDay(DateTimeOffset d)
    {
      // Uses the Date part of the offset value, so the offset is dropped before truncation.
      return DateUtils.Truncate(d.Date, DateGranularity.Day);
    }


    /// <summary>
    /// This overload serves untyped values, such as columns typed as object, and maps to the same
    /// SQL as the typed overloads.
    /// </summary>
    [LinqToDB.Sql.Expression("Convert(DATE, {0})", ServerSideOnly = true)]
    [LinqToDB.Sql.Expression(LinqToDB.ProviderName.PostgreSQL, "CAST({0} AS DATE)", ServerSideOnly = true)]
    public static DateTime TruncateToDay(object d)
    {
      // Dispatch is by runtime type, so null or any other type gives DateTime.MinValue instead of
      // throwing.
      if (d is DateTime)
        return TruncateToDay((DateTime)d);
      else if (d is DateTimeOffset)
        return TruncateToDay((DateTimeOffset)d);
      else
        return DateTime.MinValue;
    }


    [LinqToDB.Sql.Expression("IsNull({0}, {1})", ServerSideOnly = true)]
    [LinqToDB.Sql.Expression(LinqToDB.ProviderName.PostgreSQL, "COALESCE({0}, {1})", ServerSideOnly = true)]
    public static T IsNull<T>(this T value, T defaultValue)
    {
      // For a non-nullable value type, value == null is never true, so the value comes back
      // unchanged; for int? null with a default of 5, the result is 5.
      return value == null ? defaultValue : value;
    }


    /// <summary>
    /// Maps to the population standard deviation aggregate; it only works inside a translated
    /// query.
    /// </summary>
    [LinqToDB.Sql.Extension("STDEVP({expr})", 
      TokenName = "function", 
      ChainPrecedence = 1,
      IsAggregate = true)]
    [LinqToDB.Sql.Extension(LinqToDB.ProviderName.PostgreSQL, "STDDEV_POP({expr})", TokenName = "function", ChainPrecedence = 1, IsAggregate = true)]
	  public static TV StdDevP<TEntity, TV>(
      this IEnumerable<TEntity>              source, 
      [LinqToDB.ExprParameter] Func<TEntity,TV> expr)
    {
      // There is no client-side equivalent: the aggregate over expr is computed only by STDEVP or
      // STDDEV_POP within each group of the query.
      throw new InvalidOperationException();
    }

  }

}
