/*
 * Writes the private Assistent class nested in the register's partial class, which implements
 * Ragtime.HistoryReg.IAssistent and keeps the Last table in step with the history table. Both
 * generated UpdateLastValues overloads find the greatest Period per dimension key and copy the
 * history rows at that Period into Last. One overload limits itself to the keys in the given
 * records, and the other rebuilds everything. Rec produces the key, grouping and projection
 * expressions they use.
 */
namespace Ragtime.Dev.HistoryReg
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;


  using static Ragtime.Utils;

  internal class AssistentBuilder: BackendBuilder<DevObject>
  {
    public AssistentBuilder(CsBuilder<DevObject> owner): base(owner)
    {
    }

    public override void Run()
    {
      BlankLine();
      using(WriteBlock($"partial class {@_.Metadata.Name}"))
      {
        XmlDoc("summary", "Вспомогательный класс для управления регистром");
        // The Assistent rebuilds the latest-value rows from history; both overloads write Last
        // rows keyed by the dimensions.
        using(WriteBlock($"private class Assistent: Ragtime.HistoryReg.IAssistent<{@_.Metadata.Name}>"))
        {
          // In the incremental overload, keys holds one Last row per distinct dimension key in the
          // records, and the Last rows for those keys are deleted. The newest Period of each key
          // over its whole history goes into periods, and history rows matching key plus Period
          // are inserted into Last with their measures. For example, records touching only Item 1
          // rebuild just Item 1's Last row.
          WriteLine($@"
            public void UpdateLastValues(IEnumerable<{@_.Metadata.Name}> records) {{
              var keys = global::Ragtime.Data.Database.CreateTempTable(records.GroupBy(_ => {Rec("_")}).Select(_ => {Rec("_.Key", "Last")}));
              (from l in Last.Table() join k in keys on {Rec("l")} equals {Rec("k")} select l).Delete();
              var periods = global::Ragtime.Data.Database.CreateTempTable<Last>();
              var motion = from r in Table() join k in keys on {Rec("r")} equals {Rec("k")} select r;
              (from m in motion group m by {Rec("m")} into g select new Last {{ {Utils.Join(@_.Metadata.Dimensions.GetFieldNames().Select(b => $"{b} = g.Key.{b}"), ", ")}, Period = g.Max(_ => _.Period) }}).Insert(periods, r => r);;
              (from r in Table() join p in periods on {Rec("r", null, true)} equals {Rec("p", null, true)} select {Rec("r", "Last", true, true)}).Insert(Last.Table(), r=>r);
              global::Ragtime.Data.Database.DropTempTable(keys);
              global::Ragtime.Data.Database.DropTempTable(periods);
            }}
         ");
          // The full overload truncates Last first, so grouping over the whole table can refill it
          // without a temp table of keys.
          WriteLine($@"
            public void UpdateLastValues() {{
              global::Ragtime.Data.Database.Execute(""TRUNCATE TABLE [{@_.Metadata.Last.Storage.Name}]"");
              var periods = global::Ragtime.Data.Database.CreateTempTable<Last>();
              (from m in Table() group m by {Rec("m")} into g select new Last {{ {Utils.Join(@_.Metadata.Dimensions.GetFieldNames().Select(b => $"{b} = g.Key.{b}"), ", ")}, Period = g.Max(_ => _.Period) }}).Insert(periods, r => r);;
              (from r in Table() join p in periods on {Rec("r", null, true)} equals {Rec("p", null, true)} select {Rec("r", "Last", true, true)}).Insert(Last.Table(), r=>r);
              global::Ragtime.Data.Database.DropTempTable(periods);
            }}
          ");
        }
      }
    }

    /// <summary>
    /// Builds an anonymous or typed object initializer over the dimensions, optionally adding
    /// Period and the measures. Example: Rec("r", "Last", true, true) gives "new Last {Item =
    /// r.Item, Period = r.Period, Qty = r.Qty}". A null source emits bare names.
    /// </summary>
    string Rec(string source, string type = null, bool period = false, bool measures = false)
    {
      var result = new StringBuilder();
      result.Append("new ");
      if(type != null)
        result.Append(type + " ");
      result.Append("{");
      var fields = new List<string>();

      // Names are ordered dimensions, then Period, then measures. Both sides of each generated
      // join call Rec with the same flags, so the anonymous types get the same member names in the
      // same order, which C# needs for the join's equals comparison to compile.
      IEnumerable<string> names = @_.Metadata.Dimensions.GetFieldNames();
      if(period) names = names.Append("Period");
      if(measures) names = names.Concat(@_.Metadata.Measures.GetFieldNames());

      foreach(var field in names)
        if(source == null)
          fields.Add($"{field}");
        else
          fields.Add($"{field} = {source}.{field}");
      result.Append(Utils.Join(fields, ", "));
      result.Append("}");
      return result.ToString();
    }
  }
}
