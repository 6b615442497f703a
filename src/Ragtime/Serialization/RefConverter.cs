/*
 * Converts any Ref<> type to and from a JSON string through the default LinqToDB mapping schema,
 * writing JSON null when the string form is empty.
 */
using System;
using LinqToDB.Mapping;
using Newtonsoft.Json;

namespace Ragtime.Serialization {

    public class RefConverter : ConverterBase {

        public override bool CanConvert(Type objectType) {
            // Only closed generic types built from Ref<> match; other types go to other
            // converters.
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Ref<>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {

            // The token's value must be a string or null, or the cast throws.
            return MappingSchema.Default.ChangeType((string)reader.Value, objectType);
        }

        public override void WriteJson(JsonWriter writer, object _value, JsonSerializer serializer) {

            var str = (string)MappingSchema.Default.ChangeType(_value, typeof(string));
            if (str.IsNullOrEmpty())
                writer.WriteNull();
            else
                writer.WriteValue(str);

        }
    }
}
