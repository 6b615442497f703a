/*
 * Wraps one process-wide Microsoft memory cache behind static helpers so all code shares a single
 * store.
 */
using System;
using Microsoft.Extensions.Caching.Memory;

namespace Ragtime
{
    public static class MemoryCache
    {
        private static readonly IMemoryCache
            Current = new Microsoft.Extensions.Caching.Memory.MemoryCache(
                new MemoryCacheOptions());

        public static object? Get(object key) =>
            Current.Get(key);

        public static T? Get<T>(object key) =>
            Current.Get<T>(key);

        public static T? GetOrCreate<T>(object key, Func<ICacheEntry, T?> create) =>
            Current.GetOrCreate(key, create);

        public static void Remove(object key) =>
            Current.Remove(key);

        /// <summary>
        /// The entry is committed to the cache when disposed at the end of this method, so setup
        /// must fill Value and any expiration options before returning.
        /// </summary>
        public static void Set(object key, Action<ICacheEntry> setup)
        {
            using var entry = Current.CreateEntry(key);
            setup(entry);
        }

        /// <summary>
        /// Stores with no expiration, replacing any entry under the same key.
        /// </summary>
        public static void Add(object key, object value)
        {
            using var entry = Current.CreateEntry(key);
            entry.Value = value;
        }
    }
}
