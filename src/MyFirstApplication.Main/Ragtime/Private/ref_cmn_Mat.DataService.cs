///<remarks>This file is generated.</remarks>
using System;
using System.Linq;
using Ragtime;
using Ragtime.Dev;
using Ragtime.DataService;
using Ragtime.Data;
using Ragtime.TableViewer;
using LinqToDB;
using RefBooks;
namespace Ragtime.Private {
  [Ragtime.DataService.Service("RefBooks.ref_cmn_Mat")] //0
  [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
  internal class _b183f792a4e84b08907b267725d86457_DataService: Ragtime.DataService.HandlerBase {[Ragtime.DataService.Method("GetTableData_b183f792a4e84b08907b267725d86457")] //1
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new GetTableDataHandler<ref_cmn_Mat>();
      var args = call.GetParam<GetTableDataArgs<ref_cmn_Mat, ref_cmn_Mat.Parameters>>("args");
      var query = ref_cmn_Mat.ApplyParameters(ref_cmn_Mat.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetFilterValues_b183f792a4e84b08907b267725d86457")] //5
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new GetFilterValuesHandler<ref_cmn_Mat>();
      var args = call.GetParam<GetFilterValuesArgs<ref_cmn_Mat, ref_cmn_Mat.Parameters>>("args");
      var query = ref_cmn_Mat.ApplyParameters(ref_cmn_Mat.PermittedRecords(true), args.Parameters);
      var result = handler.Run(args, query);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.Method("SelectAll_b183f792a4e84b08907b267725d86457")] //10
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<SelectAllArgs<ref_cmn_Mat, ref_cmn_Mat.Parameters>>("args");
      var query = ref_cmn_Mat.ApplyParameters(ref_cmn_Mat.PermittedRecords(true), args.Parameters);
      var result = query.Where(args.SubsetFilter).Where(args.UserFilter).Select(TableViewer.NodeId.GetSelector<ref_cmn_Mat>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetByNodeId_b183f792a4e84b08907b267725d86457")] //13
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      var nodeIds = call.GetParam<System.String[]>("nodeIds");
      var table = ref_cmn_Mat.PermittedRecords(true);
      var result = table.Where(TableViewer.NodeId.GetFilter<ref_cmn_Mat>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("OpenInstance_b183f792a4e84b08907b267725d86457")] //14
    public static void OpenInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("CloseInstance_b183f792a4e84b08907b267725d86457")] //15
    public static void CloseInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("ExcelExport_b183f792a4e84b08907b267725d86457")] //16
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<ExcelExportArgs<ref_cmn_Mat>>("args");
      var handler = new ExcelExportHandler();
      var result = handler.Run(args);
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetTotals_b183f792a4e84b08907b267725d86457")] //18
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new GetTotalsHandler<ref_cmn_Mat>();
      var args = call.GetParam<GetTotalsArgs<ref_cmn_Mat, ref_cmn_Mat.Parameters>>("args");
      var query = ref_cmn_Mat.ApplyParameters(ref_cmn_Mat.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetRowCount_b183f792a4e84b08907b267725d86457")] //20
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new GetRowCountHandler<ref_cmn_Mat>();
      var args = call.GetParam<GetRowCountArgs<ref_cmn_Mat, ref_cmn_Mat.Parameters>>("args");
      var query = ref_cmn_Mat.ApplyParameters(ref_cmn_Mat.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result);
    }
  }
}
