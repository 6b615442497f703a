/*
 * Writes a value's presentation string instead of the value itself. The string comes from
 * Presentation.Service.Get with the type id given at construction. An array becomes a JSON array
 * with one presentation per element.
 */
using Newtonsoft.Json;
using Ragtime.Presentation;
using System;

namespace Ragtime.Serialization
{
    class GetPresentationConverter : ConverterBase
    {
        Guid _TypeId;

        public GetPresentationConverter(Guid typeId) => _TypeId = typeId;

        public override Boolean CanConvert(Type objectType) => true;

        /// <summary>
        /// Reading ignores the input and always yields null.
        /// </summary>
        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer) => null;

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            // A null value takes the single-value branch, so null is passed to Service.Get.
            if (value != null && value.GetType().IsArray)
            {
                writer.WriteStartArray();
                foreach (var item in (Array)value)
                    writer.WriteValue(Ragtime.Presentation.Service.Get(_TypeId, item));
                writer.WriteEndArray();
            }
            else
                writer.WriteValue(Ragtime.Presentation.Service.Get(_TypeId, value));
        }
    }
}
