using System;

namespace Ragtime
{
    /// <summary>
    /// Date arithmetic by granularity, and the current time as the client sees it.
    /// </summary>
    public static class DateUtils
    {
        /// <summary>
        /// Now in the time zone of the client of the current data-service call (its offset from
        /// UTC); outside a call, the server's local time.
        /// </summary>
        public static DateTime ClientNow
        {
            get
            {
                var context = global::Ragtime.DataService.Context.Current;
                if (context == null) return DateTime.Now;
                return DateTime.SpecifyKind(DateTime.UtcNow + context.Offset, DateTimeKind.Unspecified);
            }
        }

        /// <summary>
        /// The start of the period of the given granularity that holds value: Month gives the first
        /// of the month at midnight, Quarter the first of January, April, July or October. Max (one
        /// period for all time) gives DateTime.MinValue. The Kind is kept.
        /// </summary>
        public static DateTime Truncate(this DateTime value, DateGranularity granularity)
        {
            switch (granularity)
            {
                case DateGranularity.Max:
                    return DateTime.SpecifyKind(DateTime.MinValue, value.Kind);
                case DateGranularity.Year:
                    return new DateTime(value.Year, 1, 1, 0, 0, 0, value.Kind);
                case DateGranularity.Quarter:
                    return new DateTime(value.Year, (value.Month - 1) / 3 * 3 + 1, 1, 0, 0, 0, value.Kind);
                case DateGranularity.Month:
                    return new DateTime(value.Year, value.Month, 1, 0, 0, 0, value.Kind);
                case DateGranularity.Day:
                    return value.Date;
                case DateGranularity.Hour:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, 0, 0, value.Kind);
                case DateGranularity.Minute:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0, value.Kind);
                case DateGranularity.Second:
                    return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
                default:
                    throw new ArgumentOutOfRangeException(nameof(granularity), granularity, null);
            }
        }

        public static DateTime? Truncate(this DateTime? value, DateGranularity granularity)
            => value.HasValue ? Truncate(value.Value, granularity) : null;

        /// <summary>
        /// The start of the period after the one that holds value, that is the end of value's
        /// period: 2024-01-31 15:00 by Day gives 2024-02-01 00:00. Max gives DateTime.MaxValue.
        /// </summary>
        public static DateTime Increment(this DateTime value, DateGranularity granularity)
        {
            var start = Truncate(value, granularity);
            switch (granularity)
            {
                case DateGranularity.Max:
                    return DateTime.SpecifyKind(DateTime.MaxValue, value.Kind);
                case DateGranularity.Year:
                    return start.AddYears(1);
                case DateGranularity.Quarter:
                    return start.AddMonths(3);
                case DateGranularity.Month:
                    return start.AddMonths(1);
                case DateGranularity.Day:
                    return start.AddDays(1);
                case DateGranularity.Hour:
                    return start.AddHours(1);
                case DateGranularity.Minute:
                    return start.AddMinutes(1);
                default:
                    return start.AddSeconds(1);
            }
        }

        public static DateTime? Increment(this DateTime? value, DateGranularity granularity)
            => value.HasValue ? Increment(value.Value, granularity) : null;
    }
}
