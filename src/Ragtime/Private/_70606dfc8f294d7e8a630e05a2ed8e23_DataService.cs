#pragma warning disable
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.Debug;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using System.CodeDom.Compiler;
using System.Linq;

namespace Ragtime.Private
{
    [DataService.Service("Ragtime.Debug.ProfilingSession")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    internal class _70606dfc8f294d7e8a630e05a2ed8e23_DataService : HandlerBase
    {
        [DataService.Method("GetTableData_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void GetTableData(DataService.Call call)
        {
            var handler = new GetTableDataHandler<Ragtime.Debug.ProfilingSession>();
            var args = call.GetParam<GetTableDataArgs<Ragtime.Debug.ProfilingSession, object>> ("args");
            var query = Ragtime.Debug.ProfilingSession.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }
        
        [DataService.Method("GetFilterValues_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void GetFilterValues(DataService.Call call)
        {
            var handler = new GetFilterValuesHandler<Ragtime.Debug.ProfilingSession>();
            var args = call.GetParam<GetFilterValuesArgs<Ragtime.Debug.ProfilingSession, object>> ("args");
            var query = Ragtime.Debug.ProfilingSession.PermittedRecords();

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }
        
        [DataService.Method("SelectAll_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void SelectAll(DataService.Call call)
        {
            var args = call.GetParam<SelectAllArgs<Ragtime.Debug.ProfilingSession, object>> ("args");
            
            var records = Ragtime.Debug.ProfilingSession.PermittedRecords();
            var filtered = records.Where(args.SubsetFilter).Where(args.UserFilter);
            var query = filtered.Select(NodeId.GetSelector<Ragtime.Debug.ProfilingSession>());
            
            call.SetResult(query.ToArray(), false);
        }
        
        [DataService.Method("GetByNodeId_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void GetByNodeId(DataService.Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");
            
            var all = Ragtime.Debug.ProfilingSession.PermittedRecords();
            var query = all.Where(NodeId.GetFilter<Ragtime.Debug.ProfilingSession>(nodeIds));
            
            call.SetResult(query.ToArray(), false);
        }
        
        [DataService.Method("OpenInstance_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void OpenInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("CloseInstance_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void CloseInstance(DataService.Call call)
        {
            
        }
        
        [DataService.Method("ExcelExport_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void ExcelExport(DataService.Call call)
        {
            var args = call.GetParam<ExcelExportArgs<Ragtime.Debug.ProfilingSession>> ("args");

            var handler = new ExcelExportHandler();
            call.SetResult(handler.Run(args), false);
        }

        [DataService.Method("GetTotals_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void GetTotals(DataService.Call call)
        {
            var handler = new GetTotalsHandler<Ragtime.Debug.ProfilingSession>();
            var args = call.GetParam<GetTotalsArgs<Ragtime.Debug.ProfilingSession, object>> ("args");
            var query = Ragtime.Debug.ProfilingSession.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
        }

        [DataService.Method("GetRowCount_70606dfc8f294d7e8a630e05a2ed8e23")]
        public static void GetRowCount(DataService.Call call)
        {
            var handler = new GetRowCountHandler<Ragtime.Debug.ProfilingSession>();
            var args = call.GetParam<GetRowCountArgs<Ragtime.Debug.ProfilingSession, object>> ("args");
            var query = Ragtime.Debug.ProfilingSession.PermittedRecords();
            
            handler.Run(args, query);

            call.SetResult(handler.Result, false);
        }
    }
}
#pragma warning restore
