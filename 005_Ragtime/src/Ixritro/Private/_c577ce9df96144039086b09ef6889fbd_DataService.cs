using Ixritro;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ixritro.DataService.CommonModuleAttribute("Ixritro.BusinessAnalisys.Event", null, null)]
[assembly: Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.Event")]

namespace Ixritro.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ixritro", "0")]
  [Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.Event")]
  internal class _c577ce9df96144039086b09ef6889fbd_DataService : Ixritro.DataService.HandlerBase {
    [Ixritro.DataService.MethodAttribute("GetTableData_c577ce9df96144039086b09ef6889fbd")]
    public static void GetTableData(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTableDataHandler<Ixritro.BusinessAnalisys.Event>();
      var args = call.GetParam<Ixritro.TableViewer.GetTableDataArgs<Ixritro.BusinessAnalisys.Event, Ixritro.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Event.ApplyParameters(Ixritro.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetFilterValues_c577ce9df96144039086b09ef6889fbd")]
    public static void GetFilterValues(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetFilterValuesHandler<Ixritro.BusinessAnalisys.Event>();
      var args = call.GetParam<Ixritro.TableViewer.GetFilterValuesArgs<Ixritro.BusinessAnalisys.Event, Ixritro.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Event.ApplyParameters(Ixritro.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ixritro.DataService.MethodAttribute("SelectAll_c577ce9df96144039086b09ef6889fbd")]
    public static void SelectAll(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.SelectAllArgs<Ixritro.BusinessAnalisys.Event, Ixritro.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Event.ApplyParameters(Ixritro.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ixritro.TableViewer.NodeId.GetSelector<Ixritro.BusinessAnalisys.Event>()).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("GetByNodeId_c577ce9df96144039086b09ef6889fbd")]
    public static void GetByNodeId(Ixritro.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ixritro.BusinessAnalisys.Event.PermittedRecords();
      var result = recordSource.Where(Ixritro.TableViewer.NodeId.GetFilter<Ixritro.BusinessAnalisys.Event>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("OpenInstance_c577ce9df96144039086b09ef6889fbd")]
    public static void OpenInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("CloseInstance_c577ce9df96144039086b09ef6889fbd")]
    public static void CloseInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("ExcelExport_c577ce9df96144039086b09ef6889fbd")]
    public static void ExcelExport(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.ExcelExportArgs<Ixritro.BusinessAnalisys.Event>>("args");
      var pkg = new Ixritro.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ixritro.DataService.MethodAttribute("GetTotals_c577ce9df96144039086b09ef6889fbd")]
    public static void GetTotals(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTotalsHandler<Ixritro.BusinessAnalisys.Event>();
      var args = call.GetParam<Ixritro.TableViewer.GetTotalsArgs<Ixritro.BusinessAnalisys.Event, Ixritro.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Event.ApplyParameters(Ixritro.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetRowCount_c577ce9df96144039086b09ef6889fbd")]
    public static void GetRowCount(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetRowCountHandler<Ixritro.BusinessAnalisys.Event>();
      var args = call.GetParam<Ixritro.TableViewer.GetRowCountArgs<Ixritro.BusinessAnalisys.Event, Ixritro.BusinessAnalisys.Event.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.Event.ApplyParameters(Ixritro.BusinessAnalisys.Event.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
