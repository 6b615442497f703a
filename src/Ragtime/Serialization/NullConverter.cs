using Newtonsoft.Json;
using System;

namespace Ragtime.Serialization
{

    /// <summary>
    /// Конвертор, всегда пишущий null
    /// </summary>
    public class NullConverter : ConverterBase
    {
        /// <summary>
        /// Глобальный экземпляр.
        /// </summary>
        public static NullConverter Instance = new NullConverter();

        /// <summary>
        /// Всегда истина.
        /// </summary>
        public override bool CanConvert(Type objectType) => true;

        /// <summary>
        /// Код чтения.
        /// </summary>
        public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer) => null;

        /// <summary>
        /// код записи.
        /// </summary>
        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer) => writer.WriteNull();
    }
}
