/*
 * Holds a filter as a list of expression items, each an expression string with one parameter type
 * and value. Apply turns every item into a DynamicPredicate and chains a Where per item, so items
 * combine with AND. TableFilter<T> offers a typed Apply, and the Where extension accepts a null
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dynamic;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace Ragtime.TableViewer
{
    public class TableFilter
    {
        public readonly List<Item> Items = new List<Item>();

        public TableFilter()
        {
        }

        /// <summary>
        /// Used by Clone, this copies the list's references into a new list.
        /// </summary>
        private TableFilter(List<Item> items)
        {
            this.Items.AddRange(items);
        }

        public void Add(String expression, System.Type paramType, Object paramValue)
        {
            this.Items.Add(new Item(expression, paramType, paramValue));
        }
        
        public IQueryable<T> Apply<T>(IQueryable<T> data)
        {
            var result = data;
            // An empty item list returns the query unchanged.
            foreach (var item in this.Items)
            {
                // The predicate is rebuilt from the item's strings on every Apply call, so the
                // items are not compiled ahead of time.
                Expression<Func<T, bool>> predicate = new DynamicPredicate<T>(item.Expression, item.Type, item.Value).Expression();
                result = result.Where(predicate);
            }
            return result;
        }
        
        public bool IsEmpty => this.Items.Count == 0;

        /// <summary>
        /// Copies the item list, while the items themselves stay shared with the original.
        /// </summary>
        public TableFilter Clone() => new TableFilter(this.Items);

        public class Item
        {
            public String Expression;
            public System.Type Type;
            public Object Value;

            public Item()
            {
            }
            
            public Item(String expression, Type type, Object value)
            {
                this.Expression = expression;
                this.Type = type;
                this.Value = value;
            }
        }
    }

    public class TableFilter<T> : TableFilter
    {
        /// <summary>
        /// Hides the generic base method only so callers get the typed overload.
        /// </summary>
        public IQueryable<T> Apply(IQueryable<T> data) => base.Apply(data);
    }

    public static class TableFilterExtensions
    {
        /// <summary>
        /// A null filter leaves the query unchanged.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> data, TableFilter filter)
        {
            if (filter != null)
                return filter.Apply<T>(data);
            return data;
        }
    }
}
