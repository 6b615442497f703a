using System.Linq;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.CodeDom.Compiler;
namespace Ragtime.Private {
    [GeneratedCode("Ragtime", "0"), Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.BusinessProcess")]
    internal class _3a3a116df9eb43dfb1671450fddea4e0_DataService : Ragtime.DataService.HandlerBase {
        [Ragtime.DataService.MethodAttribute("GetTableData_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void GetTableData(Ragtime.DataService.Call call) {
            var handler = new GetTableDataHandler<Ragtime.BusinessAnalisys.BusinessProcess>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.BusinessProcess, Ragtime.BusinessAnalisys.BusinessProcess.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.BusinessProcess.ApplyParameters( Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords( true ), args.Parameters );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetFilterValues_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void GetFilterValues(Ragtime.DataService.Call call) {
            var handler = new GetFilterValuesHandler<Ragtime.BusinessAnalisys.BusinessProcess>( );
            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.BusinessProcess, Ragtime.BusinessAnalisys.BusinessProcess.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.BusinessProcess.ApplyParameters( Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords( true ), args.Parameters );
            var r = handler.Run( args, permitted );
            call.SetResult( r, true );
        }
        [Ragtime.DataService.MethodAttribute("SelectAll_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void SelectAll(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.BusinessProcess, Ragtime.BusinessAnalisys.BusinessProcess.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.BusinessProcess.ApplyParameters( Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords( true ), args.Parameters );
            var query = permitted.Where( args.SubsetFilter ).Where( args.UserFilter ).Select( NodeId.GetSelector<Ragtime.BusinessAnalisys.BusinessProcess>( ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("GetByNodeId_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void GetByNodeId(Ragtime.DataService.Call call) {
            string[] nodeIds = call.GetParam<string[]>("nodeIds");
            var query = Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords( true ).Where( NodeId.GetFilter<Ragtime.BusinessAnalisys.BusinessProcess>( nodeIds ) );
            call.SetResult( query.ToArray( ), false );
        }
        [Ragtime.DataService.MethodAttribute("OpenInstance_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void OpenInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("CloseInstance_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void CloseInstance(Ragtime.DataService.Call call) {
        }
        [Ragtime.DataService.MethodAttribute("ExcelExport_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void ExcelExport(Ragtime.DataService.Call call) {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.BusinessProcess>>("args");
            call.SetResult( new ExcelExportHandler().Run( args ), false);
        }
        [Ragtime.DataService.MethodAttribute("GetTotals_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void GetTotals(Ragtime.DataService.Call call) {
            var handler = new GetTotalsHandler<Ragtime.BusinessAnalisys.BusinessProcess>( );
            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.BusinessProcess, Ragtime.BusinessAnalisys.BusinessProcess.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.BusinessProcess.ApplyParameters( Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords( true ), args.Parameters );
            handler.Run( args, permitted );
            call.SetResult( handler.Result, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) );
        }
        [Ragtime.DataService.MethodAttribute("GetRowCount_3a3a116df9eb43dfb1671450fddea4e0")]
        public static void GetRowCount(Ragtime.DataService.Call call) {
            var handler = new GetRowCountHandler<Ragtime.BusinessAnalisys.BusinessProcess>();
            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.BusinessProcess, Ragtime.BusinessAnalisys.BusinessProcess.Parameters>>("args");
            var permitted = Ragtime.BusinessAnalisys.BusinessProcess.ApplyParameters(Ragtime.BusinessAnalisys.BusinessProcess.PermittedRecords(true), args.Parameters);
            handler.Run(args, permitted);
            call.SetResult(handler.Result, false);
        }
    }
}
