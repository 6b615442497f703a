/*
 * Stores a TimeSpan in JSON as whole milliseconds. It reads numbers or numeric strings, and treats
 * zero, null and unreadable input alike as the default.
 */
using Newtonsoft.Json;
using System;

namespace Ragtime.Serialization
{
    public class TimeSpanConverter : ConverterBase
    {
        public override Boolean CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan) || objectType == typeof(TimeSpan?);
        }

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // A nullable target defaults to null and a plain one to TimeSpan.Zero, so a zero
            // duration read into TimeSpan? comes back as null.
            Func<Object> defaultValue = () =>
            {
                if (objectType == typeof(TimeSpan?))
                    return null;
                return TimeSpan.Zero;
            };
            var value = reader.Value;
            if (value == null)
                return defaultValue();
            else
            {
                Int64 l;
                if (value.GetType() == typeof(String))
                {
                    if (!Int64.TryParse((String)value, out l))
                        l = 0;
                }
                else
                {
                    try
                    {
                        // Only a boxed Int64 unboxes. A Double token such as 1.5 throws here and
                        // becomes 0.
                        l = (Int64)value;
                    }
                    catch
                    {
                        l = 0;
                    }
                }
                if (l == 0)
                    return defaultValue();
                return TimeSpan.FromMilliseconds(l);
            }
        }

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
            {
                var ts = (TimeSpan)value;
                // Truncates to whole milliseconds, so 1.9 ms is written as 1. A negative span is
                // written as a negative number and reads back the same.
                writer.WriteValue((Int64)ts.TotalMilliseconds);
            }
        }
    }
}
