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
  [Ragtime.DataService.Service("RefBooks.ref_cmn_OKEI")] //0
  [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
  internal class _3b879463f03c4940a229adfb0dfc3b97_DataService: Ragtime.DataService.HandlerBase {[Ragtime.DataService.Method("GetTableData_3b879463f03c4940a229adfb0dfc3b97")] //1
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new GetTableDataHandler<ref_cmn_OKEI>();
      var args = call.GetParam<GetTableDataArgs<ref_cmn_OKEI, ref_cmn_OKEI.Parameters>>("args");
      var query = ref_cmn_OKEI.ApplyParameters(ref_cmn_OKEI.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetFilterValues_3b879463f03c4940a229adfb0dfc3b97")] //5
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new GetFilterValuesHandler<ref_cmn_OKEI>();
      var args = call.GetParam<GetFilterValuesArgs<ref_cmn_OKEI, ref_cmn_OKEI.Parameters>>("args");
      var query = ref_cmn_OKEI.ApplyParameters(ref_cmn_OKEI.PermittedRecords(true), args.Parameters);
      var result = handler.Run(args, query);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.Method("SelectAll_3b879463f03c4940a229adfb0dfc3b97")] //10
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<SelectAllArgs<ref_cmn_OKEI, ref_cmn_OKEI.Parameters>>("args");
      var query = ref_cmn_OKEI.ApplyParameters(ref_cmn_OKEI.PermittedRecords(true), args.Parameters);
      var result = query.Where(args.SubsetFilter).Where(args.UserFilter).Select(TableViewer.NodeId.GetSelector<ref_cmn_OKEI>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetByNodeId_3b879463f03c4940a229adfb0dfc3b97")] //13
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      var nodeIds = call.GetParam<System.String[]>("nodeIds");
      var table = ref_cmn_OKEI.PermittedRecords(true);
      var result = table.Where(TableViewer.NodeId.GetFilter<ref_cmn_OKEI>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("OpenInstance_3b879463f03c4940a229adfb0dfc3b97")] //14
    public static void OpenInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("CloseInstance_3b879463f03c4940a229adfb0dfc3b97")] //15
    public static void CloseInstance(Ragtime.DataService.Call call) {
    }

    [Ragtime.DataService.Method("ExcelExport_3b879463f03c4940a229adfb0dfc3b97")] //16
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<ExcelExportArgs<ref_cmn_OKEI>>("args");
      var handler = new ExcelExportHandler();
      var result = handler.Run(args);
      call.SetResult(result);
    }

    [Ragtime.DataService.Method("GetTotals_3b879463f03c4940a229adfb0dfc3b97")] //18
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new GetTotalsHandler<ref_cmn_OKEI>();
      var args = call.GetParam<GetTotalsArgs<ref_cmn_OKEI, ref_cmn_OKEI.Parameters>>("args");
      var query = ref_cmn_OKEI.ApplyParameters(ref_cmn_OKEI.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
    }

    [Ragtime.DataService.Method("GetRowCount_3b879463f03c4940a229adfb0dfc3b97")] //20
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new GetRowCountHandler<ref_cmn_OKEI>();
      var args = call.GetParam<GetRowCountArgs<ref_cmn_OKEI, ref_cmn_OKEI.Parameters>>("args");
      var query = ref_cmn_OKEI.ApplyParameters(ref_cmn_OKEI.PermittedRecords(true), args.Parameters);
      handler.Run(args, query);
      call.SetResult(handler.Result);
    }
  }
}
