namespace Ragtime.Private
{
    using System.CodeDom.Compiler;
    using System.Linq;
    using Ragtime.TableViewer;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    [Ragtime.DataService.ServiceAttribute("Docs.WayBill")]
    internal class _ee3ce48df9ccbbecf7e556c2d8807297_DataService : Ragtime.DataService.HandlerBase
    {
        
        [Ragtime.DataService.MethodAttribute("GetTableData_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void GetTableData(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetTableDataHandler<global::Docs.WayBill.MatLine> handler = new Ragtime.TableViewer.GetTableDataHandler<global::Docs.WayBill.MatLine>();
            Ragtime.TableViewer.GetTableDataArgs<global::Docs.WayBill.MatLine, object> args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<global::Docs.WayBill.MatLine, object>>("args");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            handler.Run(args, collection);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
        }
        
        [Ragtime.DataService.MethodAttribute("GetFilterValues_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void GetFilterValues(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetFilterValuesHandler<global::Docs.WayBill.MatLine> handler = new Ragtime.TableViewer.GetFilterValuesHandler<global::Docs.WayBill.MatLine>();
            Ragtime.TableViewer.GetFilterValuesArgs<global::Docs.WayBill.MatLine, object> args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<global::Docs.WayBill.MatLine, object>>("args");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            object[] result = handler.Run(args, collection);
            call.SetResult(result, true);
        }
        
        [Ragtime.DataService.MethodAttribute("SelectAll_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void SelectAll(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.SelectAllArgs<global::Docs.WayBill.MatLine, object> args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<global::Docs.WayBill.MatLine, object>>("args");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            System.Linq.IQueryable<string> filtered = Ragtime.Data.DynamicFilterHelper.Where(collection, args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<global::Docs.WayBill.MatLine>());
            call.SetResult(filtered.ToArray<string>(), false);
        }
        
        [Ragtime.DataService.MethodAttribute("GetByNodeId_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void GetByNodeId(Ragtime.DataService.Call call)
        {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> filtered = collection.Where(Ragtime.TableViewer.NodeId.GetFilter<global::Docs.WayBill.MatLine>(nodeIds));
            call.SetResult(filtered.ToArray<global::Docs.WayBill.MatLine>(), false);
        }
        
        [Ragtime.DataService.MethodAttribute("OpenInstance_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void OpenInstance(Ragtime.DataService.Call call)
        {
        }
        
        [Ragtime.DataService.MethodAttribute("CloseInstance_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void CloseInstance(Ragtime.DataService.Call call)
        {
        }
        
        [Ragtime.DataService.MethodAttribute("ExcelExport_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void ExcelExport(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.ExcelExportArgs<global::Docs.WayBill.MatLine> args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<global::Docs.WayBill.MatLine>>("args");
            Ragtime.TableViewer.ExcelExportHandler handler = new Ragtime.TableViewer.ExcelExportHandler();
            call.SetResult(handler.Run<global::Docs.WayBill.MatLine>(args), false);
        }
        
        [Ragtime.DataService.MethodAttribute("GetTotals_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void GetTotals(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetTotalsHandler<global::Docs.WayBill.MatLine> handler = new Ragtime.TableViewer.GetTotalsHandler<global::Docs.WayBill.MatLine>();
            Ragtime.TableViewer.GetTotalsArgs<global::Docs.WayBill.MatLine, object> args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<global::Docs.WayBill.MatLine, object>>("args");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            handler.Run(args, collection);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
        }
        
        [Ragtime.DataService.MethodAttribute("GetRowCount_ee3ce48df9ccbbecf7e556c2d8807297")]
        public static void GetRowCount(Ragtime.DataService.Call call)
        {
            Ragtime.TableViewer.GetRowCountHandler<global::Docs.WayBill.MatLine> handler = new Ragtime.TableViewer.GetRowCountHandler<global::Docs.WayBill.MatLine>();
            Ragtime.TableViewer.GetRowCountArgs<global::Docs.WayBill.MatLine, object> args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<global::Docs.WayBill.MatLine, object>>("args");
            System.Linq.IQueryable<global::Docs.WayBill.MatLine> collection = global::Docs.WayBill.MatLine.PermittedRecords(true);
            handler.Run(args, collection);
            call.SetResult(handler.Result, false);
        }
    }
}
