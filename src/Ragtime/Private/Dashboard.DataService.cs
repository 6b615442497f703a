/*
 * Answers table-viewer requests for Dashboard records. Each static method reads its arguments from
 * the incoming Call, builds a query, runs a TableViewer handler over it and returns the outcome
 * through call.SetResult. Every query starts from Dashboard.PermittedRecords(true). Each method
 * whose args carry Dashboard.Parameters narrows that query with Dashboard.ApplyParameters before
 * the handler sees it, so table data, filter values, selections, totals and row counts all work on
 * the same row set. GetByNodeId skips the parameter step, ExcelExport builds no query, and
 * OpenInstance and CloseInstance do nothing.
 */
using System.Linq;

namespace Ragtime.Private
{
    /// <summary>
    /// ServiceAttribute names Ragtime.Dashboard.Dashboard, the same type that every handler and
    /// args class below is closed over.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.DataService.ServiceAttribute("Ragtime.Dashboard.Dashboard")]
    internal class _43a3af7a2e2d471495d169900e1085c6_DataService : Ragtime.DataService.HandlerBase
    {
        [global::Ragtime.DataService.MethodAttribute("GetTableData_43a3af7a2e2d471495d169900e1085c6")]
        public static void GetTableData(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.Dashboard.Dashboard>();

            // The args type is closed over Dashboard.Parameters, so args.Parameters has the type
            // that ApplyParameters expects.
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.Dashboard.Dashboard, Ragtime.Dashboard.Dashboard.Parameters>>("args");

            // The query starts from the permitted records and is then narrowed by the caller's
            // parameters; swapping the two calls would give ApplyParameters a different starting
            // set.
            var query = Ragtime.Dashboard.Dashboard.ApplyParameters(Ragtime.Dashboard.Dashboard.PermittedRecords(true), args.Parameters);

            // Run's return value is ignored here because the rows are collected in handler.Result,
            // which is read on the next line; Run must therefore complete first.
            handler.Run(args, query);
            // These Newtonsoft settings keep null members in the output
            // (NullValueHandling.Include) and write no type names (TypeNameHandling.None);
            // GetTotals passes identical settings.
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetFilterValues_43a3af7a2e2d471495d169900e1085c6")]
        public static void GetFilterValues(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.Dashboard.Dashboard>();

            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.Dashboard.Dashboard, Ragtime.Dashboard.Dashboard.Parameters>>("args");

            var query = Ragtime.Dashboard.Dashboard.ApplyParameters(Ragtime.Dashboard.Dashboard.PermittedRecords(true), args.Parameters);

            var result = handler.Run(args, query);
            // Unlike GetTableData, the value returned by Run is the result, and SetResult gets a
            // plain flag instead of serializer settings.
            call.SetResult(result, true);
        }

        [global::Ragtime.DataService.MethodAttribute("SelectAll_43a3af7a2e2d471495d169900e1085c6")]
        public static void SelectAll(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.Dashboard.Dashboard, Ragtime.Dashboard.Dashboard.Parameters>>("args");
            var query = Ragtime.Dashboard.Dashboard.ApplyParameters(Ragtime.Dashboard.Dashboard.PermittedRecords(true), args.Parameters);

            // The filters stack in order: the subset filter goes through DynamicFilterHelper
            // first, then the user filter through TableFilterExtensions. NodeId.GetSelector
            // projects each surviving record, and ToArray materializes the projection before
            // SetResult.
            var result = Ragtime.TableViewer.TableFilterExtensions.Where(Ragtime.Data.DynamicFilterHelper.Where(query, args.SubsetFilter), args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.Dashboard.Dashboard>()).ToArray();
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetByNodeId_43a3af7a2e2d471495d169900e1085c6")]
        public static void GetByNodeId(global::Ragtime.DataService.Call call)
        {
            // The ids arrive as a bare string array under the key nodeIds, not wrapped in an args
            // object.
            var nodeIds = call.GetParam<string[]>("nodeIds");

            // PermittedRecords(true) is the only limit on this lookup; ApplyParameters is not
            // applied, so a permitted record matching an id is returned whatever the table's
            // current parameters are.
            var query = Ragtime.Dashboard.Dashboard.PermittedRecords(true).Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.Dashboard.Dashboard>(nodeIds));

            var result =  query.ToArray();
            call.SetResult(result, false);
        }

        /// <summary>
        /// The body is empty, so the call returns without reading parameters or setting a result;
        /// CloseInstance below behaves the same way.
        /// </summary>
        [global::Ragtime.DataService.MethodAttribute("OpenInstance_43a3af7a2e2d471495d169900e1085c6")]
        public static void OpenInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("CloseInstance_43a3af7a2e2d471495d169900e1085c6")]
        public static void CloseInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("ExcelExport_43a3af7a2e2d471495d169900e1085c6")]
        public static void ExcelExport(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.Dashboard.Dashboard>>("args");

            // The handler receives only the args, so no PermittedRecords query is built for the
            // export in this method.
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(args);
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetTotals_43a3af7a2e2d471495d169900e1085c6")]
        public static void GetTotals(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.Dashboard.Dashboard>();

            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.Dashboard.Dashboard, Ragtime.Dashboard.Dashboard.Parameters>>("args");

            var query = Ragtime.Dashboard.Dashboard.ApplyParameters(Ragtime.Dashboard.Dashboard.PermittedRecords(true), args.Parameters);

            // As in GetTableData, the totals are available only through handler.Result once Run
            // has finished.
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetRowCount_43a3af7a2e2d471495d169900e1085c6")]
        public static void GetRowCount(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.Dashboard.Dashboard>();

            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.Dashboard.Dashboard, Ragtime.Dashboard.Dashboard.Parameters>>("args");

            var query = Ragtime.Dashboard.Dashboard.ApplyParameters(Ragtime.Dashboard.Dashboard.PermittedRecords(true), args.Parameters);

            handler.Run(args, query);
            // The count is read from handler.Result after Run and is sent with the plain false
            // flag rather than serializer settings.
            call.SetResult(handler.Result, false);
        }

    }
}
