namespace Ragtime.Private
{
    using System.CodeDom.Compiler;
    using System.Linq;
    using Ragtime.TableViewer;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    [Ragtime.DataService.ServiceAttribute("Regs.MatBalanceReg")]
    internal class _7dde82fb0a80490cb1ac11f4c3d5c6bc_DataService : Ragtime.DataService.HandlerBase
    {
        
        [Ragtime.DataService.MethodAttribute("GetTableData_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void GetTableData(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetTableDataHandler<global::Regs.MatBalanceReg> handler = new Ragtime.TableViewer.GetTableDataHandler<global::Regs.MatBalanceReg>();
            Ragtime.TableViewer.GetTableDataArgs<global::Regs.MatBalanceReg, object> args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<global::Regs.MatBalanceReg, object>>("args");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            handler.Run(args, collection);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
        }
        
        [Ragtime.DataService.MethodAttribute("GetFilterValues_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void GetFilterValues(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetFilterValuesHandler<global::Regs.MatBalanceReg> handler = new Ragtime.TableViewer.GetFilterValuesHandler<global::Regs.MatBalanceReg>();
            Ragtime.TableViewer.GetFilterValuesArgs<global::Regs.MatBalanceReg, object> args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<global::Regs.MatBalanceReg, object>>("args");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            object[] result = handler.Run(args, collection);
            call.SetResult(result, true);
        }
        
        [Ragtime.DataService.MethodAttribute("SelectAll_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void SelectAll(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.SelectAllArgs<global::Regs.MatBalanceReg, object> args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<global::Regs.MatBalanceReg, object>>("args");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            System.Linq.IQueryable<string> filtered = Ragtime.Data.DynamicFilterHelper.Where(collection, args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<global::Regs.MatBalanceReg>());
            call.SetResult(filtered.ToArray<string>(), false);
        }
        
        [Ragtime.DataService.MethodAttribute("GetByNodeId_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void GetByNodeId(Ragtime.DataService.Call call)
        {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            System.Linq.IQueryable<global::Regs.MatBalanceReg> filtered = collection.Where(Ragtime.TableViewer.NodeId.GetFilter<global::Regs.MatBalanceReg>(nodeIds));
            call.SetResult(filtered.ToArray<global::Regs.MatBalanceReg>(), false);
        }
        
        [Ragtime.DataService.MethodAttribute("OpenInstance_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void OpenInstance(Ragtime.DataService.Call call)
        {
        }
        
        [Ragtime.DataService.MethodAttribute("CloseInstance_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void CloseInstance(Ragtime.DataService.Call call)
        {
        }
        
        [Ragtime.DataService.MethodAttribute("ExcelExport_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void ExcelExport(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.ExcelExportArgs<global::Regs.MatBalanceReg> args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<global::Regs.MatBalanceReg>>("args");
            Ragtime.TableViewer.ExcelExportHandler handler = new Ragtime.TableViewer.ExcelExportHandler();
            call.SetResult(handler.Run<global::Regs.MatBalanceReg>(args), false);
        }
        
        [Ragtime.DataService.MethodAttribute("GetTotals_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void GetTotals(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetTotalsHandler<global::Regs.MatBalanceReg> handler = new Ragtime.TableViewer.GetTotalsHandler<global::Regs.MatBalanceReg>();
            Ragtime.TableViewer.GetTotalsArgs<global::Regs.MatBalanceReg, object> args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<global::Regs.MatBalanceReg, object>>("args");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            handler.Run(args, collection);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
        }
        
        [Ragtime.DataService.MethodAttribute("GetRowCount_7dde82fb0a80490cb1ac11f4c3d5c6bc")]
        public static void GetRowCount(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetRowCountHandler<global::Regs.MatBalanceReg> handler = new Ragtime.TableViewer.GetRowCountHandler<global::Regs.MatBalanceReg>();
            Ragtime.TableViewer.GetRowCountArgs<global::Regs.MatBalanceReg, object> args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<global::Regs.MatBalanceReg, object>>("args");
            System.Linq.IQueryable<global::Regs.MatBalanceReg> collection = global::Regs.MatBalanceReg.PermittedRecords();
            handler.Run(args, collection);
            call.SetResult(handler.Result, false);
        }
    }
}
