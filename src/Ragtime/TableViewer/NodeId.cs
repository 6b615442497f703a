/*
 * Builds a string identity for records from their key fields and turns lists of such identities
 * back into filters. Get and GetSelector share a per-type cache holding a compiled delegate and
 * its expression, built once from the key metadata. GetFilter reads the metadata on each call and
 * accepts ids in the same format the selector produces.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Ragtime.Dynamic;
using Ragtime.Metadata;

namespace Ragtime.TableViewer
{
    public static class NodeId
    {
        public static string Get<RecordType>(RecordType record)
        {
            var cache = GetOrCreate<RecordType>();
            var func = (Func<RecordType, string>)cache.Func;
            return func(record);
        }

        public static Expression<Func<RecordType, String>> GetSelector<RecordType>()
        {
            var cache = GetOrCreate<RecordType>();
            return (Expression<Func<RecordType, String>>)cache.Expression;
        }

        /// <summary>
        /// With a single key field, each id is parsed to that field's type (Guid.Parse for Guids,
        /// Convert.ChangeType otherwise) and matched by Contains on the field, so an id that cannot
        /// be converted throws. With several key fields, each record's key values are stringified
        /// and joined with ";" before matching, so keys 5 and 7 produce the id "5;7".
        /// </summary>
        public static Expression<Func<RecordType, Boolean>> GetFilter<RecordType>(String[] nodeIds)
        {
            var metadata = Metadata.Cataloque.GetTableLike(typeof(RecordType));
            if (metadata.Key.GetFieldNames().Count == 1)
            {
                Field field = metadata.Key.GetFields()[0];
                Type fieldType = field.ValueType.UnnullifiedType;

                Func<String, Object> selector;
                
                if (fieldType == typeof(Guid))
                {
                    selector = (String a) => Guid.Parse(a);
                }
                else
                {
                    selector = (String a) => Convert.ChangeType(a, fieldType);
                }

                Object[] values = nodeIds.Select(selector).ToArray();
                
                var predicate = new DynamicPredicate();
                predicate.Append($@"{predicate.AddParameter(null, values)}.Contains(@_.{field.Name})");
                return predicate.Expression<RecordType>();
            }
            else
            {
                String names = Ragtime.Utils.Join(metadata.Key.GetFields().Select((Field field) => $@"@_.{field.Name}.ToString()"), "+\";\"+");
                var predicate = new DynamicPredicate();
                predicate.Append($@"{predicate.AddParameter(typeof(String[]), nodeIds)}.Contains({names})");
                return predicate.Expression<RecordType>();
            }
        }

        private static CacheItem GetOrCreate<RecordType>()
        {
            // The cache is keyed on typeof(RecordType), so the stored Func and Expression are
            // always cast back to the delegate and expression types of that same RecordType.
            return _Cache.GetOrAdd(typeof(RecordType), (Type type) =>
            { 
                var item = new CacheItem();
                var metadata = Metadata.Cataloque.GetTableLike(typeof(RecordType));
                    String names = Ragtime.Utils.Join(metadata.Key.GetFields().Select((Field field) => $@"_.{field.Name}.ToString()"), "+\";\"+");

                var selector = new DynamicSelector<RecordType, String>(names);

                item.Func = selector.Func();
                item.Expression = selector.Expression();
                    
                return item;
            });
        }

        private class CacheItem
        {
            public Object Func;
            public Object Expression;
        }

        private static ConcurrentDictionary<Type, CacheItem> _Cache = new ConcurrentDictionary<Type, CacheItem>();
    }
}
