using System.Xml.XPath;

using Ragtime.Dev;

namespace Ragtime.Metadata
{
  /// <summary>Интерфейс строителя элемента</summary>
  /// <typeparam name="B">Тип строителя</typeparam>
  /// <typeparam name="I">Тип элемента</typeparam>
  public interface IItemBuilder<B, I> where B: ItemBuilder where I: Item
  {
    /// <summary>
    /// The builder's steps for setting up, filling, refining from another builder, checking and
    /// creating an item. Build receives the item's position in its collection.
    /// </summary>
    void Setup();
    void Populate(I result);
    void Refine(B by);
    void Validate(I value);
    I Build(Item owner, Collection collection, int index);
  }
}
