/*
 * Passes a value to Presentation.Service.Load with the type id given at construction, then writes
 * null in its place. An array is passed as an object array of its elements.
 */
using Newtonsoft.Json;
using Ragtime.Presentation;
using System;
using System.Linq;

namespace Ragtime.Serialization
{
    class LoadPresentationConverter : ConverterBase
    {
        Guid _TypeId;

        public LoadPresentationConverter(Guid typeId) => _TypeId = typeId;

        public override Boolean CanConvert(Type objectType) => true;

        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer) => null;

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            if (value != null && value.GetType().IsArray)
                Ragtime.Presentation.Service.Load(_TypeId, ((Array)value).Cast<Object>().ToArray());
            else
                Ragtime.Presentation.Service.Load(_TypeId, value);
            // Always writes null, so the output carries nothing from the value; only the Load call
            // has an effect.
            writer.WriteNull();
        }
    }
}
