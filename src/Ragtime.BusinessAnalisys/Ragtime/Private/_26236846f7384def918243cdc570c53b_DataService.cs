using Ragtime;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ragtime.DataService.CommonModuleAttribute("Ragtime.BusinessAnalisys.Flow", null, null)]
[assembly: Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Flow")]

namespace Ragtime.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
  [Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Flow")]
  internal class _26236846f7384def918243cdc570c53b_DataService : Ragtime.DataService.HandlerBase {
    [Ragtime.DataService.MethodAttribute("GetTableData_26236846f7384def918243cdc570c53b")]
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.Flow, Ragtime.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Flow.ApplyParameters(Ragtime.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetFilterValues_26236846f7384def918243cdc570c53b")]
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.Flow, Ragtime.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Flow.ApplyParameters(Ragtime.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.MethodAttribute("SelectAll_26236846f7384def918243cdc570c53b")]
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.Flow, Ragtime.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Flow.ApplyParameters(Ragtime.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.BusinessAnalisys.Flow>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("GetByNodeId_26236846f7384def918243cdc570c53b")]
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ragtime.BusinessAnalisys.Flow.PermittedRecords();
      var result = recordSource.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.BusinessAnalisys.Flow>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("OpenInstance_26236846f7384def918243cdc570c53b")]
    public static void OpenInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("CloseInstance_26236846f7384def918243cdc570c53b")]
    public static void CloseInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("ExcelExport_26236846f7384def918243cdc570c53b")]
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.Flow>>("args");
      var pkg = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ragtime.DataService.MethodAttribute("GetTotals_26236846f7384def918243cdc570c53b")]
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.Flow, Ragtime.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Flow.ApplyParameters(Ragtime.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetRowCount_26236846f7384def918243cdc570c53b")]
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.BusinessAnalisys.Flow>();
      var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.Flow, Ragtime.BusinessAnalisys.Flow.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Flow.ApplyParameters(Ragtime.BusinessAnalisys.Flow.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
