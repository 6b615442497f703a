/*
 * Converts DateTime and DateTimeOffset, plain or nullable, to and from JSON numbers of
 * milliseconds since 1970-01-01 UTC. Reading accepts a date token, an integer, a numeric string, a
 * date string or "ms,offsetMs". Each route fills a tick count and an offset through a SetFrom
 * method, and the tail of ReadJson builds the result. It falls back to a default when nothing was
 * parsed or the year is below 1000. With UseClientOffset, the current context's offset shifts
 * times to and from the client's wall clock. Without it, a DateTimeOffset keeps its own offset,
 * written as "ms,offsetMs".
 */
using Newtonsoft.Json;
using Ragtime.DataService;
using System;

namespace Ragtime.Serialization
{
    /// <summary>
    /// В JSON даты хранятся как числа (в миллисекундах от 1970-01-01T00:00:00.000Z).
    /// Данный конвертер производит преобразование между DateTime+DateTimeOffset и JSON.
    /// </summary>
    public class DateConverter : ConverterBase
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Uses a zero offset when there is no current Context.
        /// </summary>
        private static TimeSpan ClientOffset => Context.Current?.Offset ?? TimeSpan.Zero;

        public readonly bool UseClientOffset;

        public DateConverter(bool useClientOffset) => UseClientOffset = useClientOffset;

        public override bool CanConvert(Type objectType)
            => objectType == typeof(DateTime)
            || objectType == typeof(DateTime?)
            || objectType == typeof(DateTimeOffset)
            || objectType == typeof(DateTimeOffset?);

        /// <summary>
        /// Matches only settings whose UseClientOffset equals this converter's own, so the flag
        /// decides which instance handles dates.
        /// </summary>
        public override bool CanConvert(SerializerSettings settings) => UseClientOffset == settings.UseClientOffset;

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // epoch holds DateTime ticks of the UTC instant, not milliseconds. long.MinValue marks
            // that nothing was parsed.
            long epoch = long.MinValue;
            var offset = TimeSpan.Zero;
            var value = reader.Value;
            if (value == null)
            {
            }
            else if (value.GetType() == typeof(DateTime))
                SetFromDate((DateTime)value, ref epoch, ref offset);
            else if (value.GetType() == typeof(DateTimeOffset))
                SetFromDateOffset((DateTimeOffset)value, ref epoch, ref offset);
            else if (value.GetType() == typeof(String))
            {
                // Order matters here. A plain integer string is read as milliseconds first.
                // DateTime.TryParse then takes any string it accepts, and only after that is
                // DateTimeOffset.TryParse tried.
                var str = (String)value;
                if (Int64.TryParse(str, out long epoch2))
                    SetFromLong(epoch2, ref epoch, ref offset);
                else if (DateTime.TryParse(str, out DateTime dt))
                    SetFromDate(dt, ref epoch, ref offset);
                else if (DateTimeOffset.TryParse(str, out DateTimeOffset dto))
                    SetFromDateOffset(dto, ref epoch, ref offset);
                else
                {
                    // This is the form WriteJson produces without client offset. For example,
                    // "86400000,10800000" is 1970-01-02 00:00 UTC at +03:00.
                    var args = str.Split(',');
                    if (args.Length == 2 && Int64.TryParse(args[0], out long epoch3) && Int64.TryParse(args[1], out long offsetMs))
                        SetFromOffset(epoch3, offsetMs, ref epoch, ref offset);
                }
            }
            else
            {
                // Only a boxed Int64 survives the unboxing cast. Any other token type, such as a
                // Double from 1.5, throws; the exception is swallowed and the default is returned.
                try
                {
                    SetFromLong((Int64)value, ref epoch, ref offset);
                }
                catch
                {
                }
            }
            if (epoch == long.MinValue) return GetDefault(objectType);
            if (objectType == typeof(DateTime) || objectType == typeof(DateTime?))
            {
                // UTC ticks plus the offset give the wall time in that zone. For example, 86400000
                // with a +03:00 client offset reads as 1970-01-02 03:00, Kind Unspecified.
                var res = new DateTime(epoch, DateTimeKind.Unspecified).Add(offset);
                // A year below 1000 yields the default: MinValue, or null for nullable targets.
                if (res.Year < 1000) return GetDefault(objectType);
                return res;
            }
            // The wall time is paired with its offset, so the DateTimeOffset still denotes the UTC
            // instant that was read.
            var res2 = new DateTimeOffset(new DateTime(epoch, DateTimeKind.Unspecified) + offset, offset);
            if (res2.Year < 1000) return GetDefault(objectType);
            return res2;
        }

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else if (value.GetType() == typeof(DateTime))
            {
                var epoc = ToClient((DateTime)value, UseClientOffset);
                if (epoc == null)
                    writer.WriteNull();
                else
                    writer.WriteValue(epoc.Value);
            }
            else if (value.GetType() == typeof(DateTimeOffset))
            {
                var val = (DateTimeOffset)value;
                if (val == DateTimeOffset.MinValue)
                    writer.WriteNull();
                else
                {
                    // The UTC milliseconds are written as a bare number only with UseClientOffset.
                    // Otherwise the offset goes along as a second field in the text, e.g.
                    // "86400000,10800000".
                    var epoc = (Int64)(val.UtcDateTime - UnixEpoch).TotalMilliseconds;
                    if (UseClientOffset)
                        writer.WriteValue(epoc);
                    else
                        writer.WriteValue(String.Format("{0},{1}", epoc, val.Offset.TotalMilliseconds));
                }
            }
            else
                writer.WriteNull();
        }

        private void SetFromDate(DateTime value, ref long epoch, ref TimeSpan offset)
        {
            // ToUniversalTime treats an Unspecified Kind as local time. The cast truncates to
            // whole milliseconds before converting back to ticks.
            var epoch1 = (long)((value.ToUniversalTime() - UnixEpoch).TotalMilliseconds);
            epoch = UnixEpoch.AddMilliseconds(epoch1).Ticks;
            offset = UseClientOffset ? ClientOffset : TimeSpan.Zero;
        }

        private void SetFromDateOffset(DateTimeOffset value, ref long epoch, ref TimeSpan offset)
        {
            var epoch1 = (long)((value.UtcDateTime - UnixEpoch).TotalMilliseconds);
            epoch = UnixEpoch.AddMilliseconds(epoch1).Ticks;
            offset = UseClientOffset ? ClientOffset : value.Offset;
        }

        private void SetFromLong(long value, ref long epoch, ref TimeSpan offset)
        {
            epoch = UnixEpoch.AddMilliseconds(value).Ticks;
            offset = UseClientOffset ? ClientOffset : TimeSpan.Zero;
        }

        private void SetFromOffset(long value, long offs, ref long epoch, ref TimeSpan offset)
        {
            epoch = UnixEpoch.AddMilliseconds(value).Ticks;
            offset = UseClientOffset ? ClientOffset : TimeSpan.FromMilliseconds(offs);
        }

        /// <summary>
        /// A nullable target gets null. DateTime and DateTimeOffset get MinValue, which WriteJson
        /// writes back as null.
        /// </summary>
        private object GetDefault(Type objectType)
        {
            if (objectType == typeof(DateTime))
                return DateTime.MinValue;
            if (objectType == typeof(DateTimeOffset))
                return DateTimeOffset.MinValue;
            return null;
        }

        /// <summary>
        /// Преобразование типов ".NET" в целыеint64 для JSON.
        /// </summary>
        public static long? ToClient(DateTime date, bool useClientOffset)
        {
            // MinValue stands for no date.
            if (date == DateTime.MinValue)
                return null;
            // The value is taken as UTC whatever its Kind. Subtracting the client offset undoes
            // the shift ReadJson applied, so 1970-01-02 03:00 at +03:00 gives 86400000.
            date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
            if (useClientOffset)
                date = date.Add(-ClientOffset);
            var epoch = (long)((date.ToUniversalTime() - UnixEpoch).TotalMilliseconds);
            return epoch;
        }
    }
}
