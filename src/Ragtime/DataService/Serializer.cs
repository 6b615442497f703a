using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Serialization;
using StackExchange.Profiling;

namespace Ragtime.DataService
{
    /// <summary>
    /// Reads values out of the JSON of a request and writes results, both through the Ragtime
    /// serializer (its converters for refs, dates, enums...).
    /// </summary>
    public class Serializer
    {
        /// <summary>When set, the serialization of each result is timed as a MiniProfiler step.</summary>
        public static bool ProfilingEnabled = false;

        private JsonSerializer _Reader;

        private JsonSerializer Reader => _Reader ?? (_Reader = Serialization.Service.GetSerializer(new SerializerSettings()));

        /// <summary>The value of the named property, or default(T) when it is absent or null.</summary>
        public T TryGetValue<T>(JObject source, string name)
        {
            var token = Find(source, name);
            return token == null ? default(T) : token.ToObject<T>(Reader);
        }

        /// <summary>The value of the named property, or null when it is absent or null.</summary>
        public object TryGetValue(JObject source, string name, Type type)
        {
            var token = Find(source, name);
            return token == null ? null : token.ToObject(type, Reader);
        }

        public object GetValue(JToken token, Type type) =>
            token == null || token.Type == JTokenType.Null ? null : token.ToObject(type, Reader);

        /// <summary>Serializes a value to JSON text with the given settings (defaults when null).</summary>
        public string Serialize(object value, SerializerSettings settings)
        {
            if (!ProfilingEnabled)
                return Serialization.Service.Serialize(value, settings);

            using (MiniProfiler.Current?.Step("Serialize " + (value?.GetType().Name ?? "null")))
                return Serialization.Service.Serialize(value, settings);
        }

        private static JToken Find(JObject source, string name)
        {
            if (source == null || !source.TryGetValue(name, out var token))
                return null;
            return token.Type == JTokenType.Null || token.Type == JTokenType.Undefined ? null : token;
        }
    }
}
