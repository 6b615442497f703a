using System.Linq;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.CodeDom.Compiler;
namespace Ragtime.Private {
    [GeneratedCode("Ragtime", "0"), Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.DocAction")]
    internal class _fae86d91e82c4ee7acddf78c006f02cb_DataService : Ragtime.DataService.HandlerBase {
        [Ragtime.DataService.MethodAttribute("GetTableData_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void GetTableData(Ragtime.DataService.Call call) {
            var handler = new GetTableDataHandler<Ragtime.BusinessAnalisys.DocAction>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.DocAction, Ragtime.BusinessAnalisys.DocAction.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.DocAction.ApplyParameters( Ragtime.BusinessAnalisys.DocAction.PermittedRecords( true ), args.Parameters );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetFilterValues_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void GetFilterValues(Ragtime.DataService.Call call) {
            var handler = new GetFilterValuesHandler<Ragtime.BusinessAnalisys.DocAction>( );
            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.DocAction, Ragtime.BusinessAnalisys.DocAction.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.DocAction.ApplyParameters( Ragtime.BusinessAnalisys.DocAction.PermittedRecords( true ), args.Parameters );
            var r = handler.Run( args, permitted );
            call.SetResult( r, true );
        }
        [Ragtime.DataService.MethodAttribute("SelectAll_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void SelectAll(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.DocAction, Ragtime.BusinessAnalisys.DocAction.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.DocAction.ApplyParameters( Ragtime.BusinessAnalisys.DocAction.PermittedRecords( true ), args.Parameters );
            var query = permitted.Where( args.SubsetFilter ).Where( args.UserFilter ).Select( NodeId.GetSelector<Ragtime.BusinessAnalisys.DocAction>( ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("GetByNodeId_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void GetByNodeId(Ragtime.DataService.Call call) {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            var query = Ragtime.BusinessAnalisys.DocAction.PermittedRecords( true ).Where( NodeId.GetFilter<Ragtime.BusinessAnalisys.DocAction>( nodeIds ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("OpenInstance_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void OpenInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("CloseInstance_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void CloseInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("ExcelExport_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void ExcelExport(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.DocAction>>("args");
            call.SetResult( new ExcelExportHandler().Run( args ), false);
        }
        [Ragtime.DataService.MethodAttribute("GetTotals_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void GetTotals(Ragtime.DataService.Call call) {
            var handler = new GetTotalsHandler<Ragtime.BusinessAnalisys.DocAction>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.DocAction, Ragtime.BusinessAnalisys.DocAction.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.DocAction.ApplyParameters( Ragtime.BusinessAnalisys.DocAction.PermittedRecords( true ), args.Parameters );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetRowCount_fae86d91e82c4ee7acddf78c006f02cb")]
        public static void GetRowCount(Ragtime.DataService.Call call) {
            var handler = new GetRowCountHandler<Ragtime.BusinessAnalisys.DocAction>();
            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.DocAction, Ragtime.BusinessAnalisys.DocAction.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.DocAction.ApplyParameters(Ragtime.BusinessAnalisys.DocAction.PermittedRecords(true), args.Parameters);
            handler.Run(args, permitted);
            call.SetResult(handler.Result, false);
        }
    }
}
