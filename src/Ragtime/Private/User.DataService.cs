/*
 * Answers table-viewer requests for User records. Each static method reads its arguments from the
 * Call, builds a query, hands it to a TableViewer handler and returns what comes back through
 * call.SetResult. Every query starts from User.PermittedRecords(true). Methods whose args carry
 * User.Parameters narrow that query with User.ApplyParameters, so the grid, filter lists,
 * selections, totals and counts agree on the same rows. GetByNodeId looks records up without the
 * parameter step, ExcelExport builds no query, and OpenInstance and CloseInstance do nothing.
 */
using System.Linq;

namespace Ragtime.Private
{
    /// <summary>
    /// ServiceAttribute names Ragtime.Security.User, the type that every handler and args class
    /// below is closed over.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.DataService.ServiceAttribute("Ragtime.Security.User")]
    internal class _59326d0b1eb14c24944ccd24c2206de4_DataService : Ragtime.DataService.HandlerBase
    {
        [global::Ragtime.DataService.MethodAttribute("GetTableData_59326d0b1eb14c24944ccd24c2206de4")]
        public static void GetTableData(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.Security.User>();

            // Closing the args over User.Parameters gives args.Parameters the type that
            // ApplyParameters takes on the next step.
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.Security.User, Ragtime.Security.User.Parameters>>("args");

            // Permission filtering comes first and the caller's parameters narrow the result, so
            // the handler never sees rows outside either.
            var query = Ragtime.Security.User.ApplyParameters(Ragtime.Security.User.PermittedRecords(true), args.Parameters);

            // The handler keeps its output in handler.Result, so Run must complete before
            // SetResult reads it.
            handler.Run(args, query);
            // With NullValueHandling.Include, null members are serialized; with
            // TypeNameHandling.None, no type names are added. GetTotals repeats these settings.
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetFilterValues_59326d0b1eb14c24944ccd24c2206de4")]
        public static void GetFilterValues(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.Security.User>();

            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.Security.User, Ragtime.Security.User.Parameters>>("args");

            var query = Ragtime.Security.User.ApplyParameters(Ragtime.Security.User.PermittedRecords(true), args.Parameters);

            var result = handler.Run(args, query);
            // Here Run's return value is the result, and it is sent with the flag true instead of
            // a settings object.
            call.SetResult(result, true);
        }

        [global::Ragtime.DataService.MethodAttribute("SelectAll_59326d0b1eb14c24944ccd24c2206de4")]
        public static void SelectAll(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.Security.User, Ragtime.Security.User.Parameters>>("args");
            var query = Ragtime.Security.User.ApplyParameters(Ragtime.Security.User.PermittedRecords(true), args.Parameters);

            // The subset filter runs first through DynamicFilterHelper, then the user filter
            // through TableFilterExtensions. NodeId.GetSelector projects every matching user, and
            // ToArray materializes the list before it is returned.
            var result = Ragtime.TableViewer.TableFilterExtensions.Where(Ragtime.Data.DynamicFilterHelper.Where(query, args.SubsetFilter), args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.Security.User>()).ToArray();
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetByNodeId_59326d0b1eb14c24944ccd24c2206de4")]
        public static void GetByNodeId(global::Ragtime.DataService.Call call)
        {
            // The ids are read directly as a string array named nodeIds rather than from an args
            // object.
            var nodeIds = call.GetParam<string[]>("nodeIds");

            // The lookup is bounded only by PermittedRecords(true); because ApplyParameters is
            // absent, ids outside the current parameters still match if they are permitted.
            var query = Ragtime.Security.User.PermittedRecords(true).Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.Security.User>(nodeIds));

            var result =  query.ToArray();
            call.SetResult(result, false);
        }

        /// <summary>
        /// The body is empty, so the call has no effect and sets no result, and CloseInstance is
        /// the same.
        /// </summary>
        [global::Ragtime.DataService.MethodAttribute("OpenInstance_59326d0b1eb14c24944ccd24c2206de4")]
        public static void OpenInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("CloseInstance_59326d0b1eb14c24944ccd24c2206de4")]
        public static void CloseInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("ExcelExport_59326d0b1eb14c24944ccd24c2206de4")]
        public static void ExcelExport(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.Security.User>>("args");

            // The handler receives only the args; this method builds no PermittedRecords query for
            // the export.
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(args);
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetTotals_59326d0b1eb14c24944ccd24c2206de4")]
        public static void GetTotals(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.Security.User>();

            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.Security.User, Ragtime.Security.User.Parameters>>("args");

            var query = Ragtime.Security.User.ApplyParameters(Ragtime.Security.User.PermittedRecords(true), args.Parameters);

            // The totals are taken over the parameter-narrowed query and are available only
            // through handler.Result afterwards.
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetRowCount_59326d0b1eb14c24944ccd24c2206de4")]
        public static void GetRowCount(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.Security.User>();

            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.Security.User, Ragtime.Security.User.Parameters>>("args");

            var query = Ragtime.Security.User.ApplyParameters(Ragtime.Security.User.PermittedRecords(true), args.Parameters);

            handler.Run(args, query);
            // After Run, the row count is read from handler.Result and sent with the false flag
            // rather than serializer settings.
            call.SetResult(handler.Result, false);
        }

    }
}
