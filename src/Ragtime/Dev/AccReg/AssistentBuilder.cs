/*
 * Builds, as C# source text, a nested helper class that carries the register-specific arithmetic
 * and lookups of accumulation bookkeeping. Each generated method is unrolled from metadata when
 * the code is generated, with one statement per dimension or measure, written through LINES.
 * Dimension and measure names come from the two helpers at the end, and aggregation keys come from
 * the owner's AggFields. The generated code relies on naming conventions: the totals record needs
 * Period, each measure, and matching {measure}Expence and {measure}Receipt fields.
 */
namespace Ragtime.Dev.AccReg {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Ragtime.Metadata;

  /// <summary>
  /// Emits the private Assistent that the generic Writer, Rewriter and TotalsWriter use for every
  /// operation that depends on the register's own fields.
  /// </summary>
  internal class AssistentBuilder: BackendBuilder<DevObject> {
    /// <summary>
    /// Passing the owner to the base constructor also registers the standard usings.
    /// </summary>
    public AssistentBuilder(CsBuilder<DevObject> owner): base(owner) { }
    /// <summary>
    /// Everything is written in one pass; the generated members do not depend on their order in the
    /// class.
    /// </summary>
    public override void Run() {
      BlankLine();
      // Reopening the register's partial class nests Assistent inside it, so the new Assistent()
      // calls made by the other builders' code and the unqualified TotalsRecord name both resolve.
      using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}")) {
        XmlDoc("summary", "Вспомогательный класс для управления регистром");
        // For measures Qty and Sum, AddReceipt becomes "target.QtyReceipt += source.Qty;
        // target.SumReceipt += source.Sum;". AddBalance with sign -1 subtracts, so a balance of 10
        // and a Qty of 3 give 7. With no dimensions, SameDimensions reduces to "return true ;",
        // and with no measures IsEmpty does the same, so any pair matches and any record counts as
        // empty. CloneTotal zeroes the turnover fields unless cloneTurnover is set. Enum fields
        // are cast to int before they go into a binary key.
        using(WriteBlock($"private class Assistent: Ragtime.AccReg.IAssistent<{_.Metadata.Name}, TotalsRecord>", " {", "}")) {
          // OrderByDimensions calls First() on the dimension names, so a register with no
          // dimensions would fail when this code is generated.
          WriteLine($@"
            public IEnumerable<{_.Metadata.Name}> OrderByDimensions(IEnumerable<{_.Metadata.Name}> records) {{
              return records.OrderBy(_ => _.{DimensionNames().First()})
              {LINES(DimensionNames().Skip(1), d => $".ThenBy(_ => _.{d})")}
              ;
            }}
            public IQueryable<{_.Metadata.Name}> OrderByDimensions(IQueryable<{_.Metadata.Name}> records) {{
              return records.OrderBy(_ => _.{DimensionNames().First()})
              {LINES(DimensionNames().Skip(1), d => $".ThenBy(_ => _.{d})")}
              ;
            }}
            public IQueryable<TotalsRecord> GetTotals({_.Metadata.Name} dimensions) {{
              return Database.GetTable<TotalsRecord>()
              {LINES(DimensionNames(), d => $".Where(_ => _.{d} == dimensions.{d})")}
              ;
            }}
            public TotalsRecord NewTotal(DateTime period, {_.Metadata.Name} dimensions) {{
              return new TotalsRecord {{
                Period = period,
                {LINES(DimensionNames(), d => $"{d} = dimensions.{d},")}
              }};
            }}
            public TotalsRecord CloneTotal(DateTime period, TotalsRecord source, bool cloneTurnover) {{
              var result = source.Clone();
              result.Period = period;
              if(!cloneTurnover) {{
                {LINES(_.Metadata.TurnoverFieldNames, f => $"result.{f} = 0;")}
              }}
              return result;
            }}
            public {_.Metadata.Name} CloneMotion({_.Metadata.Name} source) => source.Clone();
            public void AddExpence(TotalsRecord target, {_.Metadata.Name} source) {{
              {LINES(MeasureNames(), m => $"target.{m}Expence += source.{m};")}
            }}
            public void AddReceipt(TotalsRecord target, {_.Metadata.Name} source) {{
              {LINES(MeasureNames(), m => $"target.{m}Receipt += source.{m};")}
            }}
            public void AddTurnover(TotalsRecord target, TotalsRecord source) {{
              {LINES(MeasureNames(), m => $@"
                target.{m}Expence += source.{m}Expence;
                target.{m}Receipt += source.{m}Receipt;
              ")}
            }}
            public void AddBalance(TotalsRecord target, {_.Metadata.Name} source, int sign) {{
              {LINES(MeasureNames(), m => $"target.{m} += source.{m} * sign;")}
            }}
            public void AddBalance(TotalsRecord target, TotalsRecord source) {{
              {LINES(MeasureNames(), m => $"target.{m} += source.{m};")}
            }}
            public void AddMeasure({_.Metadata.Name} target, {_.Metadata.Name} source) {{
              {LINES(MeasureNames(), m => $"target.{m} += source.{m};")}
            }}
            public void Invert({_.Metadata.Name} target) {{
              {LINES(MeasureNames(), m => $"target.{m} *= -1;")}
            }}
            public byte[] GetAggKey({_.Metadata.Name} m) {{
              return new BinaryKeyBuilder()
              {LINES(this._.AggFields, f => $@"
                {IF(f.ValueType.IsEnum, () => $".Append((int)m.{f.Name})", () => $".Append(m.{f.Name})")}
              ")}
              .Build();
            }}
            public byte[] GetDimensionsKey({_.Metadata.Name} m) {{
              return new BinaryKeyBuilder()
              {LINES(_.Metadata.Dimensions.GetFields(), f => $@"
                {IF(f.ValueType.IsEnum, () => $".Append((int)m.{f.Name})", () => $".Append(m.{f.Name})")}
              ")}
              .Build();
            }}
            public byte[] GetDimensionsKey(TotalsRecord t) {{
              return new BinaryKeyBuilder()
              {LINES(_.Metadata.Dimensions.GetFields(), f => $@"
                {IF(f.ValueType.IsEnum, () => $".Append((int)t.{f.Name})", () => $".Append(t.{f.Name})")}
              ")}
              .Build();
            }}
            public bool SameDimensions({_.Metadata.Name} a, {_.Metadata.Name} b) {{
              return true
              {LINES(DimensionNames(), d => $"&& a.{d} == b.{d}")}
              ;
            }}
            public bool IsEmpty({_.Metadata.Name} m) {{
              return true 
              {LINES(MeasureNames(), m => $"&& m.{m} == 0")}
              ;
            }}
          ");
        }
      }
    }

    /// <summary>
    /// DimensionNames gives the dimension names and MeasureNames the measure names, in metadata
    /// order; key, ordering and comparison code all follow that order.
    /// </summary>
    IEnumerable<string> DimensionNames() => _.Metadata.Dimensions.GetFields().Select(b => b.Name);
    /// <summary>
    /// Both helpers are lazy Select queries, so they read the metadata again each time Run
    /// enumerates them.
    /// </summary>
    IEnumerable<string> MeasureNames() => _.Metadata.Measures.GetFields().Select(b => b.Name);
  }
}
