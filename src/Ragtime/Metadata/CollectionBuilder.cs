/*
 * Item builders are stored as explicit builders, and default builders come from getters that are
 * called again on every merge. GetValues refines each default with the explicit builder of the
 * same key, appends explicit builders that refined nothing, slots in supplementary builders and
 * then runs the inspectors. Build sends that merged list through each builder and keeps the
 * builder/item pairs in _LastItems, which Validate later reads, so Build must come before
 * Validate. Error messages are prefixed with the slash-joined titles of the owner chain.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Collects item builders, merges them with default and supplementary builders, then builds the
    /// items and checks them.
    /// </summary>
    public abstract class CollectionBuilder<B, I> : ICollectionBuilder<I>
        where B : ItemBuilder, IItemBuilder<B, I>
        where I : Item
    {
        public void AddDefaultItems(Func<IEnumerable<B>> getter)
        {
            // The list is created on first use, so null means no defaults were registered, and
            // GetValues checks for that.
            if (_DefaultItems == null)
                _DefaultItems = new List<Func<IEnumerable<B>>>();

            _DefaultItems.Add(getter);
        }

        /// <summary>
        /// Inspectors run in the order they were registered, at the end of every GetValues call,
        /// after supplementary builders have been added.
        /// </summary>
        public void AddInspector(Action<IEnumerable<B>> value)
        {
            if (_Inspectors == null)
                _Inspectors = new List<Action<IEnumerable<B>>>();

            _Inspectors.Add(value);
        }

        /// <summary>
        /// When this is overridden to true, Validate rejects built items that share a key.
        /// </summary>
        public virtual bool IsUnique => false;

        private List<B> _Items = new List<B>();
        /// <summary>
        /// Every getter is called on each GetValues run, so default builders are recreated each
        /// time.
        /// </summary>
        private List<Func<IEnumerable<B>>> _DefaultItems;
        private List<Action<IEnumerable<B>>> _Inspectors;
        /// <summary>
        /// Each Build replaces this array, and it stays null until the first Build, which is what
        /// Validate checks for.
        /// </summary>
        private BuiltItem[] _LastItems;
        /// <summary>
        /// Lookup by GetKey over the explicit builders only. Null means it is stale and must be
        /// rebuilt.
        /// </summary>
        private ILookup<string, B> _Index;

        private readonly string _Name;
        private readonly ItemBuilder _Owner;

        public CollectionBuilder(ItemBuilder owner, string name)
        {
            _Name = name;
            _Owner = owner;
        }

        public string GetName() => _Name;

        public ItemBuilder GetOwner() => _Owner;

        public void Add(B value)
        {
            _Items.Add(value);
            // Adding clears the cached key index so it is rebuilt on the next lookup.
            _Index = null;
        }

        public void AddRange(IEnumerable<B> values)
        {
            foreach (var value in values)
                Add(value);
        }

        public IEnumerable<B> ExplicitValues => _Items;

        public B GetExplicit(string key)
        {
            var result = TryGetExplicit(key);

            ErrorIf(result == null, "Элемент не найден: " + key);

            return result;
        }

        public B TryGetExplicit(string key)
        {
            if (key == null)
                return null;

            if (_Index == null)
                _Index = _Items.ToLookup(b => b.GetKey());

            // With duplicate explicit keys, the first one added wins.
            return _Index[key].FirstOrDefault();
        }

        public bool HasExplicit(string key)
        {
            return TryGetExplicit(key) != null;
        }

        public virtual void Setup()
        {
            foreach (var value in _Items)
                value.Setup();
        }

        /// <summary>
        /// Must run after Build, because it checks the items from the most recent build.
        /// </summary>
        public virtual void Validate(Collection<I> value)
        {
            ErrorIf(_LastItems == null, "Validate() before Build()");

            foreach (var item in _LastItems)
                item.Builder.Validate(item.Item);

            if (IsUnique)
            {
                // Grouping uses the built item's key and only the first duplicate is reported;
                // with keys "a", "b", "a" the message names "a".
                var dupKey = _LastItems
                    .GroupBy(b => b.Item.GetKey())
                    .Where(b => b.Count() > 1)
                    .Select(b => b.Key)
                    .FirstOrDefault();

                ErrorIf(dupKey != null, () => "Неуникальный элемент: " + dupKey);
            }
        }

        /// <summary>
        /// Only explicit builders are copied, and the same instances are added to the target.
        /// Default getters and inspectors are not copied.
        /// </summary>
        public void CopyTo(CollectionBuilder<B, I> to)
        {
            foreach (var item in _Items)
                to.Add(item);
        }

        /// <summary>
        /// Explicit builders whose key has no explicit match in the other builder are left
        /// unchanged, and builders found only in the other builder are not added.
        /// </summary>
        public void Refine(CollectionBuilder<B, I> by)
        {
            foreach (var item in _Items)
            {
                var by1 = by.TryGetExplicit(item.GetKey());

                if (by1 != null)
                    item.Refine(by1);
            }
        }

        /// <summary>
        /// Order is defaults, then explicit builders not used to refine a default, then each
        /// builder's supplementary builders right after it. A supplementary builder is skipped when
        /// its key is already taken.
        /// </summary>
        public IEnumerable<B> GetValues()
        {
            // Holds the explicit builders used as refinements, so the loop over explicit builders
            // skips them. With default keys a and b and explicit keys b and c, the result is a,
            // then b (the default refined by explicit b), then c.
            var defIndex = new HashSet<B>();

            var defValues = new List<B>();

            if (_DefaultItems != null)
            {
                foreach (var getter in _DefaultItems)
                {
                    foreach (var value in getter())
                    {
                        var value2 = TryGetExplicit(value.GetKey());

                        if (value2 != null)
                        {
                            defIndex.Add(value2);
                            // An explicit builder with a default's key refines that default and is
                            // not added again.
                            value.Refine(value2);
                        }

                        // Setup runs on every default, refined or not. Explicit builders are set
                        // up here only when they are supplementary; otherwise only Setup() sets
                        // them up.
                        value.Setup();

                        defValues.Add(value);
                    }
                }
            }

            foreach (var value in _Items)
            {
                if (defIndex.Contains(value))
                    continue;

                defValues.Add(value);
            }

            var values = new List<B>();

            // Seeded with all main keys, so a supplementary builder never shadows a main one, and
            // of two supplementaries with the same key only the first is kept.
            var keys = new HashSet<string>(defValues.Select(b => b.GetKey()));

            B nestedBuilder;

            foreach (var main in defValues)
            {
                values.Add(main);

                foreach (var sup in main.GetSupplementaryItems())
                {
                    // A supplementary builder that is not of type B makes this cast throw
                    // InvalidCastException.
                    nestedBuilder = (B)sup;
                    if (keys.Add(nestedBuilder.GetKey()))
                    {
                        nestedBuilder.Setup();
                        values.Add(nestedBuilder);
                    }
                }
            }

            if (_Inspectors != null)
            {
                foreach (var inspector in _Inspectors)
                    inspector(values);
            }

            return values;
        }

        IEnumerable<I> ICollectionBuilder<I>.Build(Item owner, Collection collection)
        {
            // The index is the position in the merged list, defaults and supplementaries included.
            // ToArray makes each builder build exactly once per call.
            _LastItems = GetValues()
                .Select((builder, index) => new BuiltItem { Builder = builder, Item = builder.Build(owner, collection, index) })
                .ToArray();

            return _LastItems.Select(b => b.Item);
        }

        private class BuiltItem
        {
            public B Builder;
            public I Item;
        }

        public void Error(string message)
        {
            ApplicationError.Throw(GetFullTitle() + ": " + message);
        }

        public void ErrorIf(bool condition, string message)
        {
            ApplicationError.ThrowIf(condition, GetFullTitle() + ": " + message);
        }

        public void ErrorIf(bool condition, Func<string> message)
        {
            ApplicationError.ThrowIf(condition, () => GetFullTitle() + ": " + message());
        }

        /// <summary>
        /// Owner "Doc" and name "Fields" give "Doc/Fields". With no owner, or an owner title of
        /// null, the result is the name alone.
        /// </summary>
        public string GetFullTitle()
        {
            var ownerTitle = GetOwner()?.GetFullTitle();

            if (ownerTitle != null)
                return ownerTitle + "/" + GetName();

            return GetName();
        }
    }
}
