using System;

namespace Ragtime.Metadata
{
  /// <summary>Признак объекта с простым лаконичным кодом, который может быть использован при референсе</summary>
  public interface IReferencable
  {
    bool Referencable { get; }
    Guid Id { get; }
    Field RefField { get; }
    Field PresentationField { get; }
    Field KilledField { get; }
    /// <summary>
    /// Looks up a field by name.
    /// </summary>
    Field FindField(string name);
  }
}
