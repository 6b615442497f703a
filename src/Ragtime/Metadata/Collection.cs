/*
 * An untyped base for metadata collections. Subclasses supply the key lookups and the owner.
 * GetPath builds a dotted path from the collection's chain of owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Metadata
{
    public abstract class Collection
    {
        public string Name { get; protected set; }

        public abstract Item GetItem(string key);

        public abstract Item TryGetItem(string key);

        public abstract Item Owner { get; }

        /// <summary>
        /// Walks up the owners. An item held in a collection adds Name[key], any other item adds
        /// its bare key. The top-level entry is then dropped and the list reversed. Example: Fields
        /// owned by Orders in Tables under Root gives Fields, Tables[Orders], Root, and then
        /// Tables[Orders].Fields.
        /// </summary>
        public string GetPath()
        {
            var result = new List<string>();

            result.Add(Name);

            for (Item item = Owner; item != null; item = item.GetOwner())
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
    }
}
