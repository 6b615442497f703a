using Ixritro;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ixritro.DataService.CommonModuleAttribute("Ixritro.BusinessAnalisys.Flow", null, null)]
[assembly: Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.Flow")]

namespace Ixritro.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ixritro", "0")]
  [Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.Flow")]
  internal class _26236846f7384def918243cdc570c53b_DataService : Ixritro.DataService.HandlerBase {
    [Ixritro.DataService.MethodAttribute("GetTableData_26236846f7384def918243cdc570c53b")]
    public static void GetTableData(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTableDataHandler<Ixritro.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ixritro.TableViewer.GetTableDataArgs<Ixritro.BusinessAnalisys.Flow, Ixritro.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Flow.ApplyParameters(Ixritro.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetFilterValues_26236846f7384def918243cdc570c53b")]
    public static void GetFilterValues(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetFilterValuesHandler<Ixritro.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ixritro.TableViewer.GetFilterValuesArgs<Ixritro.BusinessAnalisys.Flow, Ixritro.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Flow.ApplyParameters(Ixritro.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ixritro.DataService.MethodAttribute("SelectAll_26236846f7384def918243cdc570c53b")]
    public static void SelectAll(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.SelectAllArgs<Ixritro.BusinessAnalisys.Flow, Ixritro.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Flow.ApplyParameters(Ixritro.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ixritro.TableViewer.NodeId.GetSelector<Ixritro.BusinessAnalisys.Flow>()).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("GetByNodeId_26236846f7384def918243cdc570c53b")]
    public static void GetByNodeId(Ixritro.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ixritro.BusinessAnalisys.Flow.PermittedRecords();
      var result = recordSource.Where(Ixritro.TableViewer.NodeId.GetFilter<Ixritro.BusinessAnalisys.Flow>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("OpenInstance_26236846f7384def918243cdc570c53b")]
    public static void OpenInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("CloseInstance_26236846f7384def918243cdc570c53b")]
    public static void CloseInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("ExcelExport_26236846f7384def918243cdc570c53b")]
    public static void ExcelExport(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.ExcelExportArgs<Ixritro.BusinessAnalisys.Flow>>("args");
      var pkg = new Ixritro.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ixritro.DataService.MethodAttribute("GetTotals_26236846f7384def918243cdc570c53b")]
    public static void GetTotals(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTotalsHandler<Ixritro.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ixritro.TableViewer.GetTotalsArgs<Ixritro.BusinessAnalisys.Flow, Ixritro.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Flow.ApplyParameters(Ixritro.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetRowCount_26236846f7384def918243cdc570c53b")]
    public static void GetRowCount(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetRowCountHandler<Ixritro.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ixritro.TableViewer.GetRowCountArgs<Ixritro.BusinessAnalisys.Flow, Ixritro.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Flow.ApplyParameters(Ixritro.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
