/*
 * UI part of a metadata object: the full form list plus dedicated item, folder, lookup and list
 * forms.
 */
using Ragtime.Unit;
using System.Collections.Generic;

namespace Ragtime.Metadata
{
  public interface IMetadataUi : IUi
  {
    IReadOnlyList<Form> Forms { get; }
    Form ItemForm { get; }
    Form FolderForm { get; }
    Form LookupForm { get; }
    Form ListForm { get; }
  }
}
