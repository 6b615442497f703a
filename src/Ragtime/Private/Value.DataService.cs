/*
 * Handles table-viewer requests for Value records. Each static method reads its arguments from the
 * Call, takes Value.PermittedRecords() as the base query, runs a TableViewer handler or filter
 * chain over it, and returns the outcome through call.SetResult. The args types use object for
 * parameters, and ApplyParameters is never called, so only permission and the filters in the args
 * shape the rows. ExcelExport builds no query, and OpenInstance and CloseInstance are empty.
 */
using System.Linq;

namespace Ragtime.Private
{
    /// <summary>
    /// ServiceAttribute names Ragtime.Security.Value, the record type that every handler and args
    /// class below is closed over.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.DataService.ServiceAttribute("Ragtime.Security.Value")]
    internal class _6d9932b55d7e4615b390eb60e9f752f1_DataService : Ragtime.DataService.HandlerBase
    {
        [global::Ragtime.DataService.MethodAttribute("GetTableData_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void GetTableData(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.Security.Value>();

            // With object as the parameters type, args.Parameters carries nothing that this method
            // uses.
            var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.Security.Value, object>>("args");

            // The base query is the permitted set with no further narrowing before the handler
            // runs.
            var query = Ragtime.Security.Value.PermittedRecords();

            // The handler writes its output to handler.Result rather than returning it, so
            // SetResult can only follow Run.
            handler.Run(args, query);
            // Null members are kept in the output and no type names are emitted, matching the
            // settings used in GetTotals.
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetFilterValues_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void GetFilterValues(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.Security.Value>();

            var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.Security.Value, object>>("args");

            var query = Ragtime.Security.Value.PermittedRecords();

            var result = handler.Run(args, query);
            // The filter values are Run's return value and are sent with the flag true, unlike the
            // settings object used for table data.
            call.SetResult(result, true);
        }

        [global::Ragtime.DataService.MethodAttribute("SelectAll_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void SelectAll(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.Security.Value, object>>("args");
            var query = Ragtime.Security.Value.PermittedRecords();

            // The subset filter is applied before the user filter, and each match is projected
            // with NodeId.GetSelector. ToArray runs the chain immediately, so the array is
            // complete before SetResult.
            var result = Ragtime.TableViewer.TableFilterExtensions.Where(Ragtime.Data.DynamicFilterHelper.Where(query, args.SubsetFilter), args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.Security.Value>()).ToArray();
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetByNodeId_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void GetByNodeId(global::Ragtime.DataService.Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");

            // NodeId.GetFilter turns the nodeIds array into a predicate applied over the permitted
            // records, and no other narrowing is done.
            var query = Ragtime.Security.Value.PermittedRecords().Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.Security.Value>(nodeIds));

            var result =  query.ToArray();
            call.SetResult(result, false);
        }

        /// <summary>
        /// The body is empty: nothing is read and no result is set, and CloseInstance matches it.
        /// </summary>
        [global::Ragtime.DataService.MethodAttribute("OpenInstance_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void OpenInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("CloseInstance_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void CloseInstance(global::Ragtime.DataService.Call call)
        {
        }

        [global::Ragtime.DataService.MethodAttribute("ExcelExport_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void ExcelExport(global::Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.Security.Value>>("args");

            // This handler gets only the args, so no PermittedRecords query is built for the
            // export here.
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(args);
            call.SetResult(result, false);
        }

        [global::Ragtime.DataService.MethodAttribute("GetTotals_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void GetTotals(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.Security.Value>();

            var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.Security.Value, object>>("args");

            var query = Ragtime.Security.Value.PermittedRecords();

            // The totals cover only the permitted records and are then read from handler.Result.
            handler.Run(args, query);
            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, global::Newtonsoft.Json.TypeNameHandling.None, null, global::Newtonsoft.Json.NullValueHandling.Include, null));
        }

        [global::Ragtime.DataService.MethodAttribute("GetRowCount_6d9932b55d7e4615b390eb60e9f752f1")]
        public static void GetRowCount(global::Ragtime.DataService.Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.Security.Value>();

            var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.Security.Value, object>>("args");

            var query = Ragtime.Security.Value.PermittedRecords();

            handler.Run(args, query);
            // The count computed by Run is taken from handler.Result and sent with the false flag
            // instead of serializer settings.
            call.SetResult(handler.Result, false);
        }

    }
}
