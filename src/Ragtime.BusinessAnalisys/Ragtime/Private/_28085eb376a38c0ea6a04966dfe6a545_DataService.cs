using System;
using System.Linq;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.CodeDom.Compiler;
namespace Ragtime.Private {
    [GeneratedCode("Ragtime", "0"), Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Document")]
    internal class _28085eb376a38c0ea6a04966dfe6a545_DataService : Ragtime.DataService.HandlerBase {
        [Ragtime.DataService.MethodAttribute("GetTableData_28085eb376a38c0ea6a04966dfe6a545")]
        public static void GetTableData(Ragtime.DataService.Call call) {
            var handler = new GetTableDataHandler<Ragtime.BusinessAnalisys.Document.StateModelTransition>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition, System.Object>>("args");
            var permitted = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords( true );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetFilterValues_28085eb376a38c0ea6a04966dfe6a545")]
        public static void GetFilterValues(Ragtime.DataService.Call call) {
            var handler = new GetFilterValuesHandler<Ragtime.BusinessAnalisys.Document.StateModelTransition>( );
            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition, System.Object>>("args");
            var permitted = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords( true );
            var r = handler.Run( args, permitted );
            call.SetResult( r, true );
        }
        [Ragtime.DataService.MethodAttribute("SelectAll_28085eb376a38c0ea6a04966dfe6a545")]
        public static void SelectAll(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition, System.Object>>("args");
            var permitted = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords( true );
            var query = permitted.Where( args.SubsetFilter ).Where( args.UserFilter ).Select( NodeId.GetSelector<Ragtime.BusinessAnalisys.Document.StateModelTransition>( ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("GetByNodeId_28085eb376a38c0ea6a04966dfe6a545")]
        public static void GetByNodeId(Ragtime.DataService.Call call) {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            var query = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords( true ).Where( NodeId.GetFilter<Ragtime.BusinessAnalisys.Document.StateModelTransition>( nodeIds ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("OpenInstance_28085eb376a38c0ea6a04966dfe6a545")]
        public static void OpenInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("CloseInstance_28085eb376a38c0ea6a04966dfe6a545")]
        public static void CloseInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("ExcelExport_28085eb376a38c0ea6a04966dfe6a545")]
        public static void ExcelExport(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition>>("args");
            call.SetResult( new ExcelExportHandler().Run( args ), false);
        }
        [Ragtime.DataService.MethodAttribute("GetTotals_28085eb376a38c0ea6a04966dfe6a545")]
        public static void GetTotals(Ragtime.DataService.Call call) {
            var handler = new GetTotalsHandler<Ragtime.BusinessAnalisys.Document.StateModelTransition>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition, System.Object>>("args");
            var permitted = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords( true );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetRowCount_28085eb376a38c0ea6a04966dfe6a545")]
        public static void GetRowCount(Ragtime.DataService.Call call) {
            var handler = new GetRowCountHandler<Ragtime.BusinessAnalisys.Document.StateModelTransition>();
            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.Document.StateModelTransition, System.Object>>("args");
            var permitted = Ragtime.BusinessAnalisys.Document.StateModelTransition.PermittedRecords(true);
            handler.Run(args, permitted);
            call.SetResult(handler.Result, false);
        }
    }
}
