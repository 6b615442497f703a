/*
 * Lets metadata collections be reached without knowing their item type. ICollection is covariant
 * in T, so a collection of a derived item type can be read as one of its base type.
 * ICollectionBuilder produces the items of a collection for a given owner.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;

using LinqToDB.Mapping;

namespace Ragtime.Metadata
{
  /// <summary>Интерфейс коллекции, чтобы без генериков обращаться к коллекции</summary>
  public interface ICollection<out T>: IReadOnlyCollection<T>
  {
    Item Owner { get; }
    T Get(string key);
    T GetBy(Func<T, bool> predicate);
    T TryGet(string key);
    bool Has(string key);
  }

  public interface ICollectionBuilder<I> where I: Item
  {
    string GetName();
    string GetFullTitle();
    bool IsUnique { get; }
    IEnumerable<I> Build(Item owner, Collection collection);
  }
}
