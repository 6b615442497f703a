/*
 * Maps Guid to and from JSON, treating Guid.Empty and null or empty strings as the same absent
 * value.
 */
using Newtonsoft.Json;
using System;

namespace Ragtime.Serialization
{
    public class GuidConverter : ConverterBase
    {
        public override Boolean CanConvert(Type objectType) => objectType == typeof(Guid);

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // The token is cast to String, so a non-string token throws InvalidCastException. An
            // unparsable string reads as Guid.Empty.
            var s = (String)reader.Value;
            Guid g;
            if (s == null || s == String.Empty)
                g = Guid.Empty;
            else
            {
                if (!Guid.TryParse(s, out g))
                    g = Guid.Empty;
            }
            return g;
        }

        public override void WriteJson(JsonWriter writer, Object _value, JsonSerializer serializer)
        {
            var value = (Guid)_value;
            // Empty is written as null, which ReadJson turns back into Guid.Empty, so the round
            // trip holds.
            if (value == Guid.Empty)
                writer.WriteNull();
            else
                writer.WriteValue(value);
        }
    }
}
