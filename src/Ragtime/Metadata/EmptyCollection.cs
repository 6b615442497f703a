/*
 * An ICollection with no items, where every lookup fails. Get and GetBy throw, TryGet returns
 * default(T), Has and Contains return false, and enumeration yields nothing. Item.EmptyChildren
 * creates one per owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Metadata
{
    internal class EmptyCollection<T> : ICollection<T>
    {
        public EmptyCollection(Item owner)
        {
            Owner = owner;
        }

        public T Get(string key)
        {
            throw new Exception("Not found");
        }

        public T GetBy(Func<T, bool> predicate)
        {
            throw new Exception("Not found");
        }

        public Item Owner { get; private set; }

        /// <summary>
        /// For reference types default(T) is null, so callers see the same result as a missing key.
        /// </summary>
        public T TryGet(string key) => default(T);

        public bool Has(string key) => false;

        public bool Contains(string key) => false;

        public int Count => 0;

        IEnumerator IEnumerable.GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();

        public IEnumerator<T> GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
    }
}
