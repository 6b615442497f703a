/*
 * Builds the complete backend source file for one metadata object. Inside the main namespace and
 * class, it writes the table class itself and then a partial class holding the nested turnover,
 * balance and totals record classes. Next it runs the security, API, balance, turnover and
 * assistant builders, each of which adds its own partial section. Every sub-builder receives this
 * builder as owner, so all output goes into one file in call order. Table-viewer support is
 * written last, after the main namespace and class are closed.
 */
namespace Ragtime.Dev.AccReg {
  using System;
  using System.Linq;
  using Ragtime.Metadata;

  internal class BackendFileBuilder: BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run() {
      Preamble();
      using(MainNamespace()) using(MainClass()) {
        Helper.NewTableLikeBuilder(this, _.Metadata).Run();
        using(WriteBlock($"public partial class {_.Metadata.Name}", " {", "}")) {
          TurnoverRecord();
          BalanceRecord();
          TotalsRecord();
        }
        new SecurityBuilder(this).Run();
        new ApiBuilder(this).Run();
        new BalanceBuilder(this).Run();
        new TurnoverBuilder(this).Run();
        new AssistentBuilder(this).Run();
      }
      TableViewerSupport();
    }

    void TurnoverRecord() {
      // The three record classes get metadata but no table methods. Only the totals record below
      // also gets the ITotalsItem interface and a Clone method.
      var builder = Helper.NewTableLikeBuilder(this, _.Metadata.TurnoverRecord);
      builder.EmitMetadata = _ => true;
      builder.EmitTableMethods = _ => false;
      builder.Run();
    }

    void BalanceRecord() {
      var builder = Helper.NewTableLikeBuilder(this, _.Metadata.BalanceRecord);
      builder.EmitMetadata = _ => true;
      builder.EmitTableMethods = _ => false;
      builder.Run();
    }

    void TotalsRecord() {
      var builder = Helper.NewTableLikeBuilder(this, _.Metadata.TotalsRecord);
      builder.EmitMetadata = _ => true;
      builder.EmitTableMethods = _ => false;
      builder.Interfaces = _ => new[]{"Ragtime.AccReg.ITotalsItem"};
      // Here e is the element the table-like builder is writing, so Clone casts back to the totals
      // record's own type.
      builder.Methods = e => WriteLine($"public {e.Name} Clone() => ({e.Name})MemberwiseClone();");
      builder.Run();
    }

    Action DoGetRecords(string fullName) =>
      () => WriteLine($"var records = global::{fullName}.PermittedRecords();");

    /// <summary>
    /// The entity is captured now, but totalsFields is only computed when the returned action runs.
    /// The emitted query groups every row under the constant key 1, producing a single group that
    /// yields the count and one sum per totals field. With no rows, FirstOrDefault gives null, and
    /// `?? 0` turns the count and every sum into 0. Each sum is then cast to double.
    /// </summary>
    Action DoGetStat() {
      AccReg entity = _.Metadata;
      return () => {
        Field[] totalsFields = entity.Fields.Where(f => _.GetTotals(f)).ToArray();
        WriteLine($@"
            var query = global::{entity.FullName}.PermittedRecords();
            var filter = call.TryGetParam<Ragtime.TableViewer.TableFilter<global::{entity.FullName}>>(""filter"");
            var subsetFilter = call.TryGetParam<Ragtime.Data.DynamicFilter<global::{entity.FullName}>>(""subsetFilter"");
            query = query.Where(subsetFilter).Where(filter);
            var sums = (from p in query group p by 1 into g select new {{
              __Count = g.Count(),
              {LINES(totalsFields, f => $"{f.Name} = g.Sum(f => f.{f.Name})", ",")}
            }}).FirstOrDefault();
            result.Count = sums?.__Count ?? 0;
            {LINES(totalsFields, f => $"result.Sums.Add(new Ragtime.ViewModel.SumItem {{ Name=`{f.Name}`, Value=(double)(sums?.{f.Name} ?? 0) }});")}
        ");
      };
    }

    void TableViewerSupport() {
      var builder = Helper.NewTableViewerBuilder(this, _.Metadata);
      builder.DoGetRecords = DoGetRecords(_.Metadata.FullName);
      // Node records use exactly the same action as plain records, so both read from
      // PermittedRecords.
      builder.DoGetNodeRecords = builder.DoGetRecords;
      builder.DoGetStat = DoGetStat();
      builder.Run();
    }
  }
}
