/*
 * Fulltext lookup support: a Ref, a LookupText string and a GenerateLookupText method.
 */
using System;
using Ragtime.Data;

namespace Ragtime.RefObject
{
  public interface IHasFulltextLookup
  {
    Guid Ref { get; }
    string LookupText { get; set; }
    void GenerateLookupText();
  }
}
