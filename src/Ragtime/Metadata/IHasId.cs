/*
 * Marks metadata items that carry a Guid identifier.
 */
using System;

namespace Ragtime.Metadata
{
  public interface IHasId
  {
    Guid Id { get; }
  }
}
