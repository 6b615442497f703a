using Ragtime;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ragtime.DataService.CommonModuleAttribute("Ragtime.BusinessAnalisys.Event", null, null)]
[assembly: Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Event")]

namespace Ragtime.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
  [Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Event")]
  internal class _c577ce9df96144039086b09ef6889fbd_DataService : Ragtime.DataService.HandlerBase {
    [Ragtime.DataService.MethodAttribute("GetTableData_c577ce9df96144039086b09ef6889fbd")]
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.BusinessAnalisys.Event>();
      var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.Event, Ragtime.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Event.ApplyParameters(Ragtime.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetFilterValues_c577ce9df96144039086b09ef6889fbd")]
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.BusinessAnalisys.Event>();
      var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.Event, Ragtime.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Event.ApplyParameters(Ragtime.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.MethodAttribute("SelectAll_c577ce9df96144039086b09ef6889fbd")]
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.Event, Ragtime.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Event.ApplyParameters(Ragtime.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.BusinessAnalisys.Event>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("GetByNodeId_c577ce9df96144039086b09ef6889fbd")]
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ragtime.BusinessAnalisys.Event.PermittedRecords();
      var result = recordSource.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.BusinessAnalisys.Event>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("OpenInstance_c577ce9df96144039086b09ef6889fbd")]
    public static void OpenInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("CloseInstance_c577ce9df96144039086b09ef6889fbd")]
    public static void CloseInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("ExcelExport_c577ce9df96144039086b09ef6889fbd")]
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.Event>>("args");
      var pkg = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ragtime.DataService.MethodAttribute("GetTotals_c577ce9df96144039086b09ef6889fbd")]
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.BusinessAnalisys.Event>();
      var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.Event, Ragtime.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Event.ApplyParameters(Ragtime.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetRowCount_c577ce9df96144039086b09ef6889fbd")]
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.BusinessAnalisys.Event>();
      var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.Event, Ragtime.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.Event.ApplyParameters(Ragtime.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
