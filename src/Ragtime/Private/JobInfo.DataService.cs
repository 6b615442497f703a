/*
 * Serves table-viewer requests for JobInfo records. Each static method reads its arguments from
 * the Call, starts from JobInfo.PermittedRecords(), passes the query to a TableViewer handler or
 * filter chain, and returns the outcome through call.SetResult. The args types use object as their
 * parameter type, and no method calls ApplyParameters, so every query is limited only by
 * PermittedRecords and the filters carried in the args. ExcelExport builds no query, and
 * OpenInstance and CloseInstance have empty bodies.
 */
using System.Linq;

namespace Ragtime.Private
{
    /// <summary>
    /// ServiceAttribute names Ragtime.DbService.JobInfo, the record type that every handler and
    /// args class below is closed over.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.DataService.ServiceAttribute("Ragtime.DbService.JobInfo")]
    internal class _810b9a70128b4820ae4b75e03f3c3a49_DataService : Ragtime.DataService.HandlerBase
    {
        [global::Ragtime.DataService.MethodAttribute("GetTableData_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void GetTableData(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.DbService.JobInfo>();

            // object stands in the parameters slot of the args type, and nothing reads
            // args.Parameters in this method.
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.DbService.JobInfo, object>>("args");

            // PermittedRecords is called with no argument, and its result goes to the handler
            // unchanged.
            var query = Ragtime.DbService.JobInfo.PermittedRecords();

            // Run's outcome is stored in handler.Result, which SetResult reads next, so this call
            // must come first.
            handler.Run(args, query);
            // Null members stay in the output (NullValueHandling.Include) and no type names are
            // written (TypeNameHandling.None); GetTotals uses the same settings.
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetFilterValues_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void GetFilterValues(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.DbService.JobInfo>();

            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.DbService.JobInfo, object>>("args");

            var query = Ragtime.DbService.JobInfo.PermittedRecords();

            var result = handler.Run(args, query);
            // The filter values come from Run's return value rather than handler.Result, and are
            // sent with the flag true instead of a settings object.
            call.SetResult(result, true);
        }

        [global::Ragtime.DataService.MethodAttribute("SelectAll_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void SelectAll(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.DbService.JobInfo, object>>("args");
            var query = Ragtime.DbService.JobInfo.PermittedRecords();

            // The subset filter is applied before the user filter. Each remaining record is
            // projected through NodeId.GetSelector, and ToArray evaluates the whole chain here,
            // before SetResult.
            var result = Ragtime.TableViewer.TableFilterExtensions.Where(Ragtime.Data.DynamicFilterHelper.Where(query, args.SubsetFilter), args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.DbService.JobInfo>()).ToArray();
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetByNodeId_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void GetByNodeId(global::Ragtime.DataService.Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");

            // The ids from the nodeIds parameter become a filter through NodeId.GetFilter, which
            // is applied on top of the permitted records.
            var query = Ragtime.DbService.JobInfo.PermittedRecords().Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.DbService.JobInfo>(nodeIds));

            var result =  query.ToArray();
            call.SetResult(result, false);
        }

        /// <summary>
        /// The body is empty: no parameters are read and no result is set, and CloseInstance below
        /// matches.
        /// </summary>
        [global::Ragtime.DataService.MethodAttribute("OpenInstance_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void OpenInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("CloseInstance_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void CloseInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("ExcelExport_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void ExcelExport(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.DbService.JobInfo>>("args");

            // Only the args reach this handler; no PermittedRecords query is built for the export
            // in this method.
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(args);
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetTotals_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void GetTotals(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.DbService.JobInfo>();

            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.DbService.JobInfo, object>>("args");

            var query = Ragtime.DbService.JobInfo.PermittedRecords();

            // The totals are computed over the permitted records alone and then read from
            // handler.Result.
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetRowCount_810b9a70128b4820ae4b75e03f3c3a49")]
        public static void GetRowCount(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.DbService.JobInfo>();

            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.DbService.JobInfo, object>>("args");

            var query = Ragtime.DbService.JobInfo.PermittedRecords();

            // The row count ends up in handler.Result, which is sent with the false flag and no
            // serializer settings.
            handler.Run(args, query);
            call.SetResult(handler.Result, false);
        }

    }
}
