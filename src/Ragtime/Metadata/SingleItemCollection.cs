/*
 * An ICollection that holds exactly one value and supports enumeration only. Count is always 1 and
 * enumeration yields that value. Every key or predicate lookup throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Metadata
{
    internal class SingleItemCollection<T> : ICollection<T>
    {
        private T _Item;

        public SingleItemCollection(Item owner, T item)
        {
            Owner = owner;
            _Item = item;
        }

        public T Get(string key)
        {
            throw new NotSupportedException();
        }

        public T TryGet(string key)
        {
            throw new NotSupportedException();
        }

        public bool Has(string key) => throw new NotSupportedException();

        public bool Contains(string key) => throw new NotSupportedException();

        public T GetBy(Func<T, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public int Count => 1;

        public Item Owner { get; private set; }

        /// <summary>
        /// Both enumerators yield the single stored value, even when it is null or default.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => new T[] { _Item }.GetEnumerator();

        public IEnumerator<T> GetEnumerator() => Enumerable.Repeat(_Item, 1).GetEnumerator();
    }
}
