/*
 * Describes the aggregate functions and display formats used by metadata. AggFunctions lists every
 * AggFunction except None, checks whether a function suits a value type, and maps each function to
 * the method name used in LINQ. Formats sorts Format values into time and date groups and turns a
 * format into an Excel number-format pattern, either in Russian tokens or in English ones.
 */
using System;
using System.Collections.Generic;

using Ragtime.Dev;

namespace Ragtime.Metadata;

public static class AggFunctions
{
    public static IEnumerable<AggFunction> GetAll()
    {
        // Enum.GetValues yields the values sorted by their underlying number. Skipping None leaves
        // only real aggregates for callers and for GetAllNames.
        foreach (AggFunction x in System.Enum.GetValues(typeof(AggFunction)))
        {
            if (x == AggFunction.None)
                continue;

            yield return x;
        }
    }

    public static IEnumerable<string> GetAllNames()
    {
        foreach (var x in GetAll())
            yield return System.Enum.GetName(typeof(AggFunction), x)!;
    }

    public static bool IsCompatible(this AggFunction function, TypeInfo type)
    {
        // None fits any type. sum, min, max and count need a numeric type, while avg and stdevp
        // need a float type; any other value is rejected. For example, avg on an integer type
        // returns false.
        return function switch
        {
            AggFunction.None => true,
            AggFunction.sum or AggFunction.min or AggFunction.max or AggFunction.count => type.IsNumber,
            AggFunction.avg or AggFunction.stdevp => type.IsFloat,
            _ => false,
        };
    }

    public static string? ToLinqString(this AggFunction function)
    {
        // None gives null, meaning no aggregation. stdevp maps to a fully qualified name rather
        // than a built-in LINQ method, and any unlisted value throws OperationError.
        return function switch
        {
            AggFunction.None => null,
            AggFunction.sum => "Sum",
            AggFunction.min => "Min",
            AggFunction.max => "Max",
            AggFunction.count => "Count",
            AggFunction.avg => "Average",
            AggFunction.stdevp => "Ragtime.Data.Sql.StdDevP",
            _ => throw new OperationError("20773DB7B399", $"Bad aggregate function: {function}"),
        };
    }
}

public static class Formats
{
    public static bool IsTime(this Format value) =>
        value == Format.timeHMmSsMs
        || value == Format.timeHMmSs
        || value == Format.timeHMm
        || value == Format.timeMmSs
        || value == Format.timeMmSsMs;

    /// <summary>
    /// Formats that carry a time part after the date, such as shortDateTime, count as dates here
    /// and are not matched by IsTime.
    /// </summary>
    public static bool IsDate(this Format value) =>
        value == Format.shortDate
        || value == Format.shortDateShortTime
        || value == Format.shortDateTime;

    /// <summary>
    /// ru picks Russian Excel tokens over English ones. currency and fixedPoint share one
    /// two-decimal pattern with a thousands separator whatever ru is, and any other format gives
    /// null.
    /// </summary>
    public static string? AsExcel(this Format format, bool ru) =>
        format switch
        {
            Format.year => ru ? "ГГГГ" : "YYYY",
            Format.shortDate => ru ? "ДД.ММ.ГГГГ" : "DD:MM:YYYY",
            Format.shortDateShortTime => ru ? "ДД.ММ.ГГГГ ч:мм" : "DD:MM:YYYY h:mm",
            Format.shortDateTime => ru ? "ДД.ММ.ГГГГ ч:мм:сс" : "DD:MM:YYYY h:mm:ss",
            Format.timeHMmSsMs => ru ? "ч:мм:сс,мс" : "h:mm:ss,ms",
            Format.timeHMmSs => ru ? "ч:мм:сс" : "h:mm:ss",
            Format.timeHMm => ru ? "ч:мм" : "h:mm",
            Format.timeMmSs => ru ? "мм:сс" : "mm:ss",
            Format.timeMmSsMs => ru ? "мм:сс,мс" : "mm:ss,ms",
            Format.currency or Format.fixedPoint => "#,##0.00",
            _ => null,
        };
}
