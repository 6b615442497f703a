/*
 * A typed, read-only metadata collection of Item subclasses, filled once from an
 * ICollectionBuilder. Items keep the order the builder produced them in. Key lookups go through a
 * string index, which exists only when the builder reports unique keys. Cataloque sets EntityType
 * through IHasType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ragtime.Metadata
{
    public class Collection<I> : Collection, ICollection<I>, IHasType
        where I : Item
    {
        private Collection() {}

        /// <summary>
        /// Items are stored in build order. When IsUnique is set, each item is also indexed by
        /// GetKey(). A repeated key replaces the earlier index entry, while both items stay in the
        /// list. The collection passes itself to Build so that each item can record it.
        /// </summary>
        protected Collection(Item owner, ICollectionBuilder<I> builder)
        {
            var items = new List<I>();

            IDictionary<string, I> index = null;

            if (builder.IsUnique)
                index = new Dictionary<string, I>();

            foreach (var item in builder.Build(owner, this))
            {
                items.Add(item);

                if (builder.IsUnique)
                    index[item.GetKey()] = item;
            }

            Name = builder.GetName();

            _Title = builder.GetFullTitle();
            _Owner = owner;
            _Items = items;
            _Index = index;
        }

        private string _Title;
        private Item _Owner;
        private List<I> _Items;
        private IDictionary<string, I> _Index;
        private Type _EntityType;

        /// <summary>
        /// Creates an empty instance with no index, title, owner or name. Count is 0 and every key
        /// lookup on it fails.
        /// </summary>
        internal static ICollection<I> CreateEmpty(Item owner)
        {
            var result = new Collection<I>();

            result._Items = new List<I>();

            return result;
        }

        public int Count => _Items.Count;

        public bool Assigned => Count > 0;

        IEnumerator IEnumerable.GetEnumerator() => _Items.GetEnumerator();

        public IEnumerator<I> GetEnumerator() => _Items.GetEnumerator();

        public override Item Owner => _Owner;

        /// <summary>
        /// Without an index, as with a non-unique builder or CreateEmpty, every key fails and an
        /// ApplicationError is thrown.
        /// </summary>
        public I Get(string key)
        {
            if (_Index != null && _Index.TryGetValue(key, out var result))
                return result;

            throw new ApplicationError(_Title + ": элемент не найден: " + key);
        }

        public I GetBy(Func<I, bool> predicate)
        {
            var result = _Items.FirstOrDefault(predicate);

            ApplicationError.ThrowIf(result == null, _Title + ": элемент не найден");

            return result;
        }

        public override Item GetItem(string key) => Get(key);

        public override Item TryGetItem(string key) => TryGet(key);

        public I Get(Enum key) => Get(key.ToString());

        /// <summary>
        /// Null-returning counterpart of Get: a null key, a missing index or an unknown key all
        /// give null.
        /// </summary>
        public I TryGet(string key)
        {
            if (_Index != null && key != null && _Index.TryGetValue(key, out var result))
                return result;

            return null;
        }

        public I TryGet(Enum key) => TryGet(key.ToString());

        /// <summary>
        /// The lookup runs each time the returned delegate is called, not when the getter is
        /// created.
        /// </summary>
        public Func<I> GetGetter(string key) => () => Get(key);

        public bool Has(string key)
        {
            // Returns false when there is no index.
            return _Index?.ContainsKey(key) ?? false;
        }

        public bool Has(Enum key) => Has(key.ToString());

        public bool HasItems => _Items.Count > 0;

        public bool IsEmpty => _Items.Count == 0;

        public Type EntityType => _EntityType;

        void IHasType.SetType(TypeInfo value) => _EntityType = value.Type;
    }
}
