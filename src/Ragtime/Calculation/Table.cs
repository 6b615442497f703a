/*
 * Bundles two delegates per table: one returns the rows for a given record, one creates a row from
 * a record.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Calculation
{
  public class Table
  {
    public Func<Record, IReadOnlyList<Record>> Rows;
    public Func<Record, Record> CreateRow;
  }
}
