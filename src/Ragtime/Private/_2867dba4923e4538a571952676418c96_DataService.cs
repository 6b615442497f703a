#pragma warning disable
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.Security;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using System.CodeDom.Compiler;
using System.Linq;

namespace Ragtime.Private
{
    [DataService.Service("Ragtime.Security.Role")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    internal class _2867dba4923e4538a571952676418c96_DataService : HandlerBase
    {
        [DataService.Method("GetTableData_2867dba4923e4538a571952676418c96")]
        public static void GetTableData(DataService.Call call)
        {
            var handler = new GetTableDataHandler<Ragtime.Security.Role>();
            var args = call.GetParam<GetTableDataArgs<Ragtime.Security.Role, Ragtime.Security.Role.Parameters>> ("args");
            var query1 = Ragtime.Security.Role.PermittedRecords(true);
            var query = Ragtime.Security.Role.ApplyParameters(query1, args.Parameters);
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }
        
        [DataService.Method("GetFilterValues_2867dba4923e4538a571952676418c96")]
        public static void GetFilterValues(DataService.Call call)
        {
            var handler = new GetFilterValuesHandler<Ragtime.Security.Role>();
            var args = call.GetParam<GetFilterValuesArgs<Ragtime.Security.Role, Ragtime.Security.Role.Parameters>> ("args");
            var query1 = Ragtime.Security.Role.PermittedRecords(true);
            var query = Ragtime.Security.Role.ApplyParameters(query1, args.Parameters);

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }
        
        [DataService.Method("SelectAll_2867dba4923e4538a571952676418c96")]
        public static void SelectAll(DataService.Call call)
        {
            var args = call.GetParam<SelectAllArgs<Ragtime.Security.Role, Ragtime.Security.Role.Parameters>> ("args");
            var query1 = Ragtime.Security.Role.PermittedRecords(true);
            var query = Ragtime.Security.Role.ApplyParameters(query1, args.Parameters);

            var records = query;
            var filtered = records.Where(args.SubsetFilter).Where(args.UserFilter);
            var query_ = filtered.Select(NodeId.GetSelector<Ragtime.Security.Role>());
            
            call.SetResult(query_.ToArray(), false);
        }
        
        [DataService.Method("GetByNodeId_2867dba4923e4538a571952676418c96")]
        public static void GetByNodeId(DataService.Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");
            
            var all = Ragtime.Security.Role.PermittedRecords(true);
            var query = all.Where(NodeId.GetFilter<Ragtime.Security.Role>(nodeIds));
            
            call.SetResult(query.ToArray(), false);
        }
        
        [DataService.Method("OpenInstance_2867dba4923e4538a571952676418c96")]
        public static void OpenInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("CloseInstance_2867dba4923e4538a571952676418c96")]
        public static void CloseInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("ExcelExport_2867dba4923e4538a571952676418c96")]
        public static void ExcelExport(DataService.Call call)
        {
            var args = call.GetParam<ExcelExportArgs<Ragtime.Security.Role>> ("args");

            var handler = new ExcelExportHandler();
            call.SetResult(handler.Run(args), false);
        }

        [DataService.Method("GetTotals_2867dba4923e4538a571952676418c96")]
        public static void GetTotals(DataService.Call call)
        {
            var handler = new GetTotalsHandler<Ragtime.Security.Role>();
            var args = call.GetParam<GetTotalsArgs<Ragtime.Security.Role, Ragtime.Security.Role.Parameters>> ("args");
            var query1 = Ragtime.Security.Role.PermittedRecords(true);
            var query = Ragtime.Security.Role.ApplyParameters(query1, args.Parameters);
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }

        [DataService.Method("GetRowCount_2867dba4923e4538a571952676418c96")]
        public static void GetRowCount(DataService.Call call)
        {
            var handler = new GetRowCountHandler<Ragtime.Security.Role>();
            var args = call.GetParam<GetRowCountArgs<Ragtime.Security.Role, Ragtime.Security.Role.Parameters>> ("args");
            var query1 = Ragtime.Security.Role.PermittedRecords(true);
            var query = Ragtime.Security.Role.ApplyParameters(query1, args.Parameters);
            
            handler.Run(args, query);

            call.SetResult(handler.Result, false);
        }
    }
}
#pragma warning restore
