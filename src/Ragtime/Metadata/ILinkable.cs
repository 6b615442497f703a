/*
 * Describes link targets: a Guid Id, key field names, a presentation field and an Assigned flag.
 */
using System;

namespace Ragtime.Metadata
{
  public interface ILinkable
  {
    Guid Id { get; }
    FieldNames Key { get; }
    Field PresentationField { get; }
    bool Assigned { get; }
  }
}
