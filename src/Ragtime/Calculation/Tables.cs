/*
 * A dictionary of Table entries keyed by string, which also serves as the ITables implementation.
 */
using System.Collections.Generic;

namespace Ragtime.Calculation
{
  public class Tables : Dictionary<string, Table>, ITables
  {
  }
}
