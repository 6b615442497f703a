#pragma warning disable
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.Enum;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using System;
using System.CodeDom.Compiler;
using System.Linq;

namespace Ragtime.Private
{
    [DataService.Service("Ragtime.Enum.Record")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    internal class _bf982430294b41f1b1fae5c7b45facf5_DataService : HandlerBase
    {
        [DataService.Method("GetTableData_bf982430294b41f1b1fae5c7b45facf5")]
        public static void GetTableData(DataService.Call call)
        {
            var handler = new GetTableDataHandler<Ragtime.Enum.Record>();
            var args = call.GetParam<GetTableDataArgs<Ragtime.Enum.Record, object>> ("args");
            var query = Ragtime.Enum.Record.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }
        
        [DataService.Method("GetFilterValues_bf982430294b41f1b1fae5c7b45facf5")]
        public static void GetFilterValues(DataService.Call call)
        {
            var handler = new GetFilterValuesHandler<Ragtime.Enum.Record>();
            var args = call.GetParam<GetFilterValuesArgs<Ragtime.Enum.Record, object>> ("args");
            var query = Ragtime.Enum.Record.PermittedRecords();

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }
        
        [DataService.Method("SelectAll_bf982430294b41f1b1fae5c7b45facf5")]
        public static void SelectAll(DataService.Call call)
        {
            var args = call.GetParam<SelectAllArgs<Ragtime.Enum.Record, object>> ("args");
            
            var records = Ragtime.Enum.Record.PermittedRecords();
            var filtered = records.Where(args.SubsetFilter).Where(args.UserFilter);
            var query = filtered.Select(NodeId.GetSelector<Ragtime.Enum.Record>());
            
            call.SetResult(query.ToArray(), false);
        }
        
        [DataService.Method("GetByNodeId_bf982430294b41f1b1fae5c7b45facf5")]
        public static void GetByNodeId(DataService.Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");
            
            var all = Ragtime.Enum.Record.PermittedRecords();
            var query = all.Where(NodeId.GetFilter<Ragtime.Enum.Record>(nodeIds));
            
            call.SetResult(query.ToArray(), false);
        }
        
        [DataService.Method("OpenInstance_bf982430294b41f1b1fae5c7b45facf5")]
        public static void OpenInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("CloseInstance_bf982430294b41f1b1fae5c7b45facf5")]
        public static void CloseInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("ExcelExport_bf982430294b41f1b1fae5c7b45facf5")]
        public static void ExcelExport(DataService.Call call)
        {
            var args = call.GetParam<ExcelExportArgs<Ragtime.Enum.Record>> ("args");

            var handler = new ExcelExportHandler();
            call.SetResult(handler.Run(args), false);
        }

        [DataService.Method("GetTotals_bf982430294b41f1b1fae5c7b45facf5")]
        public static void GetTotals(DataService.Call call)
        {
            var handler = new GetTotalsHandler<Ragtime.Enum.Record>();
            var args = call.GetParam<GetTotalsArgs<Ragtime.Enum.Record, object>> ("args");
            var query = Ragtime.Enum.Record.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }

        [DataService.Method("GetRowCount_bf982430294b41f1b1fae5c7b45facf5")]
        public static void GetRowCount(DataService.Call call)
        {
            var handler = new GetRowCountHandler<Ragtime.Enum.Record>();
            var args = call.GetParam<GetRowCountArgs<Ragtime.Enum.Record, object>> ("args");
            var query = Ragtime.Enum.Record.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, false);
        }
    }
}
#pragma warning restore
