/*
 * Reads enum values from JSON, mapping null and unparsable strings to the zero value. Writing
 * hands the value straight to the writer.
 */
using Newtonsoft.Json;
using System;

namespace Ragtime.Serialization
{
    class EnumConverter : ConverterBase
    {
        public override Boolean CanConvert(Type objectType) => objectType.IsEnum;

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            // Nullable<T> is unwrapped to T, so null reads as the zero value even for a nullable
            // enum, not as null.
            if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>))
                objectType = objectType.GetGenericArguments()[0];
            var value = reader.Value;
            if (value == null)
                return System.Enum.ToObject(objectType, 0);
            if (value.GetType() == objectType)
                return value;
            // A string must hold an integer such as "2". A name such as "Red" fails TryParse and
            // becomes 0.
            if (value.GetType() == typeof(String))
            {
                if (!Int32.TryParse((String)value, out int v))
                    v = 0;
                return System.Enum.ToObject(objectType, v);
            }
            // Other tokens, typically a boxed Int64, go to Enum.ToObject, which accepts any
            // integral type.
            return System.Enum.ToObject(objectType, value);
        }

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer) => writer.WriteValue(value);
    }
}
