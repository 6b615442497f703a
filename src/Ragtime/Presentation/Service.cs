using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Presentation
{
    /// <summary>
    /// Display texts of values, by type id. Each type has a registered provider; texts are cached
    /// per type and value key until they are forgotten (records call Forget when they change).
    /// Load only queues values: the next Get of that type fetches every queued value with one call
    /// of the provider, so a list loaded first costs one query instead of one per value.
    /// Arrays and other sequences stand for their elements: Load queues each element, and Get
    /// joins the element texts with "; ".
    /// </summary>
    [Trace]
    public static class Service
    {
        private class TypeCache
        {
            public readonly ConcurrentDictionary<String, String> Texts = new ConcurrentDictionary<String, String>();
            public readonly ConcurrentDictionary<String, Object> Pending = new ConcurrentDictionary<String, Object>();
        }

        /// <summary>
        /// A type's texts are dropped all at once when they grow beyond this count, so the cache
        /// cannot grow without bound on a long-running server.
        /// </summary>
        private const Int32 MaxTexts = 100000;

        private static readonly ConcurrentDictionary<Guid, IProvider> _Providers = new ConcurrentDictionary<Guid, IProvider>();

        private static readonly ConcurrentDictionary<Guid, TypeCache> _Caches = new ConcurrentDictionary<Guid, TypeCache>();

        /// <summary>
        /// A later registration for the same type replaces the earlier one and drops its texts.
        /// </summary>
        public static void RegisterProvider(Guid typeId, IProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            _Providers[typeId] = provider;
            _Caches.TryRemove(typeId, out _);
        }

        /// <summary>
        /// Text of the value of the type; null when the value is null, no provider is registered
        /// for the type or the provider is not ready. In that case defaultValue, when given, makes
        /// the text from the value.
        /// </summary>
        public static String Get(Guid typeId, Object value, Func<Object, String> defaultValue = null)
        {
            String result;
            if (IsMany(value))
            {
                Load(typeId, value);
                result = String.Join("; ", Elements(value).Select(a => GetOne(typeId, a) ?? ""));
            }
            else
                result = GetOne(typeId, value);
            return result ?? defaultValue?.Invoke(value);
        }

        /// <summary>
        /// Text of a value of the field: the type is the one the field's values are presented by.
        /// </summary>
        public static String Get(FieldBase field, Object value, Func<Object, String> defaultValue = null)
            => Get(GetTypeId(field), value, defaultValue);

        /// <summary>
        /// One text per element (null for a null sequence); all elements are fetched at once.
        /// </summary>
        public static String[] GetMany(Guid typeId, IEnumerable values)
        {
            if (values == null)
                return null;
            Load(typeId, values);
            return values.Cast<Object>().Select(a => GetOne(typeId, a)).ToArray();
        }

        /// <summary>
        /// Queues the value (each element of a sequence) to be fetched with the next Get of the
        /// type. Values already known and values of types with no provider are skipped.
        /// </summary>
        public static void Load(Guid typeId, Object value)
        {
            if (value == null || !_Providers.TryGetValue(typeId, out var provider))
                return;
            var cache = GetCache(typeId);
            foreach (var item in Elements(value))
            {
                if (item == null)
                    continue;
                var key = provider.GetKey(item);
                if (!cache.Texts.ContainsKey(key))
                    cache.Pending.TryAdd(key, item);
            }
        }

        public static void Load(FieldBase field, Object value) => Load(GetTypeId(field), value);

        /// <summary>
        /// Drops every text of the type.
        /// </summary>
        public static void Forget(Guid typeId)
        {
            _Caches.TryRemove(typeId, out _);
        }

        /// <summary>
        /// Drops the text of one reference of the type.
        /// </summary>
        public static void Forget(Guid typeId, Guid @ref) => Forget(typeId, new[] { @ref });

        public static void Forget(Guid typeId, IEnumerable<Guid> refs)
        {
            if (refs == null || !_Providers.TryGetValue(typeId, out var provider) || !_Caches.TryGetValue(typeId, out var cache))
                return;
            foreach (var @ref in refs)
            {
                var key = provider.GetKey(@ref);
                cache.Texts.TryRemove(key, out _);
                cache.Pending.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// The type whose provider presents the field's values; the same choice the serializer
        /// makes for the "...Presentation" properties.
        /// </summary>
        private static Guid GetTypeId(FieldBase field)
        {
            if (field.IsStaticReference)
                return field.RefTo.TargetType.MetadataId;
            if (field.IsVarReference)
                return TypedRef._TypeId;
            if (field.IsActiveLink)
                return field.LinkTo.TargetType.MetadataId;
            if (field.TypeId)
                return PresentationProvider.TypeId;
            if (field.ValueType.IsRefArray)
                return Ref._TypeId;
            if (field.ValueType.IsArray)
                return field.ValueType.ElementType.MetadataId;
            return field.ValueType.MetadataId;
        }

        private static String GetOne(Guid typeId, Object value)
        {
            if (value == null || !_Providers.TryGetValue(typeId, out var provider) || !provider.Ready)
                return null;
            var cache = GetCache(typeId);
            var key = provider.GetKey(value);
            if (cache.Texts.TryGetValue(key, out var text))
                return text;
            cache.Pending.TryAdd(key, value);
            Fetch(typeId, provider, cache);
            return cache.Texts.TryGetValue(key, out text) ? text : null;
        }

        /// <summary>
        /// Asks the provider for every queued value of the type at once and caches the answers.
        /// </summary>
        private static void Fetch(Guid typeId, IProvider provider, TypeCache cache)
        {
            lock (cache)
            {
                var batch = new HashSet<Object>();
                foreach (var key in cache.Pending.Keys.ToArray())
                    if (cache.Pending.TryRemove(key, out var value) && !cache.Texts.ContainsKey(key))
                        batch.Add(value);
                if (batch.Count == 0)
                    return;
                if (cache.Texts.Count + batch.Count > MaxTexts)
                    cache.Texts.Clear();
                foreach (var item in provider.Get(typeId, batch))
                    cache.Texts[provider.GetKey(item.Value)] = item.Presentation;
            }
        }

        private static TypeCache GetCache(Guid typeId) => _Caches.GetOrAdd(typeId, _ => new TypeCache());

        private static Boolean IsMany(Object value) => value is IEnumerable && !(value is String);

        private static IEnumerable<Object> Elements(Object value)
        {
            if (IsMany(value))
                return ((IEnumerable)value).Cast<Object>();
            return new[] { value };
        }
    }
}
