/*
 * Extension method that applies a DynamicSort to a query, or returns the query unchanged when the
 * sort is null or has no items.
 */
namespace Ragtime.Data {


using System.Linq;


public static class DynamicSortHelper
  {

    public static IQueryable<T> OrderBy<T>(this IQueryable<T> data, DynamicSort sort)
    {
      if (sort != null && !sort.IsEmpty)
        return sort.Apply(data);
      else
        return data;
    }

  }

}
