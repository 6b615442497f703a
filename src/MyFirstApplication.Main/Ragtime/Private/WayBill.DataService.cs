///<remarks>This file is generated.</remarks>
using System;
using System.Linq;
using Ragtime;
using Ragtime.Dev;
using Ragtime.DataService;
using Ragtime.Data;
using Ragtime.TableViewer;
using LinqToDB;
using Docs;
namespace Ragtime.Private {
  [Ragtime.DataService.Service("Docs.WayBill")] //0
  [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
  internal class _0a5c7cc152c3400ab0e8aed6cabfcdb0_DataService: Ragtime.DataService.HandlerBase {[Ragtime.DataService.Method("GetTableData_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //1
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new GetTableDataHandler<WayBill>();
      var args = call.GetParam<GetTableDataArgs<WayBill, WayBill.Parameters>>("args");
      var query = WayBill.ApplyParameters(WayBill.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetFilterValues_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //5
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new GetFilterValuesHandler<WayBill>();
      var args = call.GetParam<GetFilterValuesArgs<WayBill, WayBill.Parameters>>("args");
      var query = WayBill.ApplyParameters(WayBill.PermittedRecords(true), args.Parameters);
      var result = handler.Run(args, query);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.Method("SelectAll_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //10
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<SelectAllArgs<WayBill, WayBill.Parameters>>("args");
      var query = WayBill.ApplyParameters(WayBill.PermittedRecords(true), args.Parameters);
      var result = query.Where(args.SubsetFilter).Where(args.UserFilter).Select(TableViewer.NodeId.GetSelector<WayBill>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetByNodeId_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //13
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      var nodeIds = call.GetParam<System.String[]>("nodeIds");
      var table = WayBill.PermittedRecords(true);
      var result = table.Where(TableViewer.NodeId.GetFilter<WayBill>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("OpenInstance_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //14
    public static void OpenInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("CloseInstance_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //15
    public static void CloseInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("ExcelExport_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //16
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<ExcelExportArgs<WayBill>>("args");
      var handler = new ExcelExportHandler();
      var result = handler.Run(args);
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetTotals_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //18
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new GetTotalsHandler<WayBill>();
      var args = call.GetParam<GetTotalsArgs<WayBill, WayBill.Parameters>>("args");
      var query = WayBill.ApplyParameters(WayBill.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetRowCount_0a5c7cc152c3400ab0e8aed6cabfcdb0")] //20
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new GetRowCountHandler<WayBill>();
      var args = call.GetParam<GetRowCountArgs<WayBill, WayBill.Parameters>>("args");
      var query = WayBill.ApplyParameters(WayBill.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result);
    }
  }
}
