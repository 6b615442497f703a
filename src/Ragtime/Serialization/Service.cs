/*
 * Wraps Json.NET so that each serialize call may run an exploring pass before the real one. The
 * exploring pass serializes the value to Stream.Null with a serializer built for Phase.Explore; it
 * runs only when Presentations is on and Direct is off. GetSerializer builds a new JsonSerializer
 * per call, with a contract resolver chosen from the settings and the phase. Converters and
 * property providers are registered through static lists on ContractResolver. Deserialization
 * skips the exploring pass and uses the Serialize phase.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;
using Ragtime.Metadata;
using System;
using System.IO;

namespace Ragtime.Serialization
{

    /// <summary>
    /// Сервис, обеспечивающий сериализацию с помощью Json.NET, но с учетом всех нюансов.
    /// </summary>
    [Trace]
    public static class Service
    {
        public static void Serialize(
            object value,
            TextWriter writer,
            SerializerSettings settings = null)
        {
            // When exploring is on, the value is serialized twice in all: once to Stream.Null,
            // then once to writer.
            Explore(value, settings);
            // The null check only guards a missing serializer.
            var s = GetSerializer(settings, Phase.Serialize);
            s?.Serialize(writer, value);
        }

        public static void Serialize(
            object value,
            JsonWriter writer,
            SerializerSettings settings = null)
        {
            Explore(value, settings);
            var s = GetSerializer(settings, Phase.Serialize);
            s?.Serialize(writer, value);
        }

        public static string Serialize(
            Object value,
            SerializerSettings settings = null)
        {
            // The JsonTextWriter is disposed before sw1 is read, so its buffered output has
            // reached sw1 by then.
            using (var sw1 = new StringWriter())
            {
                using (var w = new JsonTextWriter(sw1))
                {
                    if (settings?.PrettyLook ?? false)
                        w.Formatting = Formatting.Indented;
                    Serialize(value, w, settings);
                }
                sw1.Flush();
                return sw1.ToString();
            }
        }

        public static byte[] SerializeBinary(
            object value,
            SerializerSettings settings = null)
        {
            Explore(value, settings);
            var res = new MemoryStream();
            // The writer is disposed before ToArray so all BSON is flushed into res. ToArray still
            // works on a closed MemoryStream.
            using (var w = new BsonDataWriter(res)) 
            {
                var s = GetSerializer(settings, Phase.Serialize);
                s.Serialize(w, value);
            }
            return res.ToArray();
        }

        public static T Deserialize<T>(
            String value,
            SerializerSettings settings = null)
        {
            // No exploring pass runs here, and the serializer is still built for Phase.Serialize.
            var serializer = GetSerializer(settings, Phase.Serialize);
            using (var stringReader = new StringReader(value))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        public static object Deserialize(
            Type type,
            String value,
            SerializerSettings settings = null)
        {
            var serializer = GetSerializer(settings, Phase.Serialize);
            using (var stringReader = new StringReader(value))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return serializer.Deserialize(jsonTextReader, type);
                }
            }
        }

        public static T Deserialize<T>(
            TextReader value,
            SerializerSettings settings = null)
        {
            var serializer = GetSerializer(settings, Phase.Serialize);
            using (var jsonTextReader = new JsonTextReader(value))
            {
                return serializer.Deserialize<T>(jsonTextReader);
            }
        }

        public static T Deserialize<T>(
            Byte[] value,
            SerializerSettings settings = null)
        {
            var serializer = GetSerializer(settings, Phase.Serialize);
            // A null byte array is read as an empty stream.
            using (var ms = new MemoryStream(value ?? new Byte[0]))
            {
                using (var reader = new BsonDataReader(ms))
                {
                    return serializer.Deserialize<T>(reader);
                }
            }
        }

        /// <summary>
        /// Получить настроенный серверный экземпляр JsonSerializer
        /// </summary>
        public static JsonSerializer GetSerializer(
            SerializerSettings settings = null,
            Phase phase = Phase.Serialize)
        {
            // Null settings means all the constructor defaults. Every call returns a new
            // JsonSerializer.
            settings = settings ?? new SerializerSettings();
            return new JsonSerializer
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ContractResolver = ContractResolver.Get(settings, phase),
                TypeNameHandling = settings.TypeNameHandling,
                NullValueHandling = settings.NullValueHandling,
                TraceWriter = settings.TraceWriter
            };
        }

        public static void RegisterPropertyProvider(PropertyProvider value)
        {
            // Adds to a static list on ContractResolver. Nothing here removes entries.
            ContractResolver.KnownPropertyProviders.Add(value);
        }

        public static void RegisterConverter(ConverterBase value)
        {
            ContractResolver.KnownConverters.Add(value);
        }

        private static void Explore(object value, SerializerSettings settings)
        {
            settings = settings ?? new SerializerSettings();
            // Default settings (Presentations true, Direct false) explore. Direct true or
            // Presentations false goes straight to output.
            if (settings.Presentations && !settings.Direct)
                Explore(value, GetSerializer(settings, Phase.Explore));
        }

        private static void Explore(
            object value,
            JsonSerializer serializer)
        {
            // The output is discarded into Stream.Null; only what the Explore-phase contracts do
            // along the way has an effect.
            if (serializer != null)
                using (var sw = new StreamWriter(Stream.Null))
                    serializer.Serialize(sw, value);
        }

    }
}
