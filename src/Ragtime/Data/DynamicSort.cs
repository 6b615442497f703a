/*
 * Turns a list of sort keys, each written as an expression string, into ordering on a query. Apply
 * compiles each key with DynamicSelector into a selector from T to object. The first key orders
 * the query, and each later key adds a secondary ordering, in the order the keys were added.
 */
namespace Ragtime.Data {
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ragtime.Dynamic;


public class DynamicSort
  {

    public void Add(string expression, bool descending = false)
    {
      Items.Add(new Item(expression, descending));
    }


    public void Add(string expression, bool descending, string fieldId)
    {
      Items.Add(new SingleFieldItem(expression, descending, fieldId));
    }


    public IQueryable<T> Apply<T>(IQueryable<T> data)
    {
      var first = true;
      foreach (var item in Items)
      {
        // The selector returns object, so value-typed keys are boxed before they are compared.
        var sel = new Ragtime.Dynamic.DynamicSelector<T, object>(item.Expression).Expression();
        if (first)
        {
          data = item.Descending ? data.OrderByDescending(sel) : data.OrderBy(sel);
          first = false;
        }
        else
        {
          // The first pass has already replaced data with the result of OrderBy or
          // OrderByDescending, so this cast gives the ordered query that ThenBy needs. An empty
          // Items list skips the loop, and the query comes back unchanged.
          var data2 = data as IOrderedQueryable<T>;
          data = item.Descending ? data2.ThenByDescending(sel) : data2.ThenBy(sel);
        }
      }
      
      return data;
    }


    public bool IsEmpty => Items.Count == 0;


    /// <summary>
    /// List order is sort priority: index 0 is the primary key.
    /// </summary>
    public readonly List<Item> Items = new List<Item>();


    public class Item
    {
      public Item(string expression)
      {
        Expression = expression;
      }
      

      public Item(string expression, bool desc)
      {
        Expression = expression;
        Descending = desc;
      }


      public string Expression;
      public bool Descending;
    }


    /// <summary>
    /// Apply reads only Expression and Descending, so Field does not affect ordering there.
    /// </summary>
    public class SingleFieldItem : Item
    {

      public SingleFieldItem(string expression, bool desc, string field) : base(expression, desc)
      {
        Field = field;
      }


      public string Field;

    }
  }
}
