using System.Collections.Generic;

namespace Ragtime.Calculation
{
  /// <summary>
  /// The tables of a calculation record by name (read-only view; Tables fills it).
  /// </summary>
  public interface ITables : IReadOnlyDictionary<string, Table>
  {
  }
}
