/*
 * Lets a metadata object be handed its forms as one sequence through SetForms.
 */
using System.Collections.Generic;
using Ragtime.Unit;

namespace Ragtime.Metadata
{
  public interface IHasForms
  {
    void SetForms(IEnumerable<Form> value);
  }
}
