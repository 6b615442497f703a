namespace Ragtime.Metadata
{
  /// <summary>
  /// Describes tree-shaped objects: a hierarchy flag plus the reference field and the
  /// parent-reference field.
  /// </summary>
  public interface IHierarchical
  {
    bool Hierarchical { get; }
    Field RefField { get; }
    Field ParentRefField { get; }
  }
}
