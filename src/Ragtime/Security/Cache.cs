/*
 * Keeps per-reference values in a memory cache under a fixed key prefix, with one shared
 * cancellation source stored in the same cache as the root. Every entry made by GetOrAdd is tied
 * to that root's token, so Invalidate cancels the root and evicts every entry at once, the root
 * included. The next GetOrAdd then creates a fresh root source.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using System;
using System.Threading;

namespace Ragtime.Security
{
    internal static class Cache
    {
        static Cache()
        {
            PREFIX = "D5FE347E520D.";
            ROOT_KEY = PREFIX + "Root";
            // Cancels any root source already present under this key before the first use.
            Invalidate();
        }


        public static void Invalidate()
        {
            // Passes false so that invalidating never creates a source only to cancel it; when no
            // root exists the call returns null and nothing happens.
            RootTokenSource(false)?.Cancel();
        }

        public static T GetOrAdd<T>(Guid @ref, Func<Guid, T> get) where T : class
        {
            return MemoryCache.GetOrCreate(PREFIX + @ref.ToString(), e =>
            {
                var value = get.Invoke(@ref);
                e.Value = value;
                // Entries also drop out ten minutes after creation, even without invalidation.
                e.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(10);
                e.ExpirationTokens.Add(new CancellationChangeToken(RootTokenSource().Token));
                return value;
            });
        }

        private static CancellationTokenSource RootTokenSource(bool create = true)
        {
            if (create)
            {
                return MemoryCache.GetOrCreate(ROOT_KEY, e =>
                {
                    var value = new CancellationTokenSource();
                    e.Value = value;
                    // The root depends on its own token, so cancelling it also removes the root
                    // entry itself.
                    e.ExpirationTokens.Add(new CancellationChangeToken(value.Token));
                    return value;
                });
            }
            else
                return MemoryCache.Get<CancellationTokenSource>(ROOT_KEY);
        }
        static string PREFIX;
        static string ROOT_KEY;

    }
}
