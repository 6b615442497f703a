/*
 * The base of the metadata tree. Each item knows its owner, the collection holding it, its key and
 * its index. It can walk up to an ancestor or to the top-level IMetadataObject, and down by dotted
 * path strings. Subclasses supply GetChildItem and GetChildCollection, which path navigation
 * relies on. GetBase links an item through Cataloque to the metadata of its CLR base type. Cached
 * empty helpers and an XML Serialize helper serve subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Ragtime.Metadata
{
    public abstract class Item
    {
        protected Item(Item owner, Collection collection, string key, int index)
        {
            _Owner = owner;
            _Collection = collection;
            _Key = key;
            // The index has meaning only inside a collection. Otherwise it stays int.MinValue.
            _Index = collection != null ? index : int.MinValue;
        }

        private string _Key;
        private Item _Owner;
        private Collection _Collection;
        protected int _Position;

        protected abstract Item GetChildItem(string name);

        protected abstract Collection GetChildCollection(string name);

        private int _Index = int.MinValue;
        private Cache<ITableLike> _Base = new Cache<ITableLike>();

        public string GetKey() => _Key;

        public int GetIndex() => _Index;

        public int GetPosition() => _Position;

        public Collection GetCollection() => _Collection;

        public Item GetOwner() => _Owner;

        public ITableLike GetTable() => this.GetOwner<ITableLike>();

        public virtual bool HasBase => false;

        /// <summary>
        /// Resolved once and cached. It takes the CLR type registered for this item in Cataloque,
        /// then the table-like metadata of that type's base type, or null if there is none.
        /// Cataloque.GetType throws if this item was never registered.
        /// </summary>
        protected ITableLike GetBase() => this.Cached(_Base, () =>
        {
            var thisType = Cataloque.GetType(this);
            var baseType = thisType.BaseType;
            return Cataloque.GetItem<ITableLike>(baseType, false);
        });

        public bool IsTopLevel => GetOwner() == null;

        /// <summary>
        /// Starts at the owner, not at this item, and returns the nearest ancestor whose type is
        /// assignable to T, or null if there is none.
        /// </summary>
        public T GetOwner<T>()
            where T : class
        {
            var itemType = typeof(T);

            for (Item item = _Owner; item != null; item = item._Owner)
            {
                var type = item.GetType();

                if (type == itemType || itemType.IsAssignableFrom(type))
                    return item as T;
            }

            return null;
        }

        public T GetOwnerOrSelf<T>()
            where T : class
        {
            return this is T ? this as T : GetOwner<T>();
        }

        /// <summary>
        /// Climbs to the root. The root must be an IMetadataObject, or an OperationError is thrown.
        /// </summary>
        public IMetadataObject GetMetadataObject()
        {
            Item item = this;

            while (true)
            {
                var owner = item.GetOwner();

                if (owner == null)
                {
                    var result = item as IMetadataObject;

                    OperationError.ThrowIf(result == null, "3C2AD16CD7FB", "Объект верхнего уровня не является IMetadataObject");

                    return result;
                }

                item = owner;
            }
        }

        /// <summary>
        /// Uses the same scheme as Collection.GetPath but starts at this item, and the root's key
        /// is dropped. Example: Id in Fields of Orders in Tables gives Tables[Orders].Fields[Id],
        /// while a top-level item yields an empty path.
        /// </summary>
        public string GetPath()
        {
            var result = new List<string>();

            for (Item item = this; item != null; item = item.GetOwner())
            {
                var collection = item.GetCollection();

                if (collection != null)
                    result.Add(collection.Name + "[" + item.GetKey() + "]");
                else
                    result.Add(item.GetKey());
            }

            result.RemoveAt(result.Count - 1);

            result.Reverse();

            return result.Join(".");
        }

        public Item GetItem(string path) => GetChild(path.Split('.'), 0, false) as Item;

        public Collection GetCollection(string path) => GetChild(path.Split('.'), 0, true) as Collection;

        /// <summary>
        /// Resolves one segment per call. A plain segment is a child item, and a segment of the
        /// form name[key] picks the item with that key from a child collection. When isCollection
        /// is set, the last segment names a collection instead. A null child ends the walk with
        /// null, while Collection&lt;I&gt;.GetItem throws for an unknown key.
        /// </summary>
        private object GetChild(string[] items, int index, bool isCollection)
        {
            OperationError.ThrowIf(items.Length <= index, "F271D87786A6", "Bad path");

            var name = items[index];

            if (isCollection && index == items.Length - 1)
                return GetChildCollection(name);

            Item item;

            if (!name.Contains("["))
            {
                item = GetChildItem(name);
            }
            else
            {
                var i = name.IndexOf('[');
                var j = name.IndexOf(']');

                var cname = name.Substring(0, i);
                var key = name.Substring(i + 1, j - i - 1);

                var collection = GetChildCollection(cname);
                if (collection == null)
                    return null;

                item = collection.GetItem(key);
            }

            if (item == null)
                return null;

            if (index == items.Length - 1)
                return item;

            return item.GetChild(items, index + 1, isCollection);
        }

        protected readonly IReadOnlyList<FieldGroup> EmptyFieldGroups = new FieldGroup[0];

        private ICollection<ITableLike> _EmptyChildren;
        /// <summary>
        /// Created on first use and then reused for this item.
        /// </summary>
        protected ICollection<ITableLike> EmptyChildren => this.Cached(ref _EmptyChildren, () => new EmptyCollection<ITableLike>(this));

        private FieldNames _EmptyKey;
        protected FieldNames EmptyKey => this.Cached(ref _EmptyKey, () => new FieldNames.Builder(null).Build(this, null, 0));

        protected byte[] Serialize<TItem>(ISerializer<TItem> serializer, string name, TItem item)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(name, item, writer);
                }

                // ToArray runs after the writer has been disposed, so its buffered output has
                // already been flushed into the stream.
                return stream.ToArray();
            }
        }
    }
}
