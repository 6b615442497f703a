using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using System.Linq;

namespace Ragtime.Private
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Service("Ragtime.Assignments.Assignment")]
    class _6555413edfc84321a0fff5c5da407e34_DataService : HandlerBase
    {
        [Method("GetTableData_6555413edfc84321a0fff5c5da407e34")]
        public static void GetTableData(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.Assignments.Assignment>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.Assignments.Assignment, Ragtime.Assignments.Assignment.Parameters>>("args");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            records = Ragtime.Assignments.Assignment.ApplyParameters(records, arguments.Parameters);

            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetFilterValues_6555413edfc84321a0fff5c5da407e34")]
        public static void GetFilterValues(Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.Assignments.Assignment>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.Assignments.Assignment, Ragtime.Assignments.Assignment.Parameters>>("args");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            records = Ragtime.Assignments.Assignment.ApplyParameters(records, arguments.Parameters);

            var result = handler.Run(arguments, records);

            call.SetResult(result, true);
        } // method
        [Method("SelectAll_6555413edfc84321a0fff5c5da407e34")]
        public static void SelectAll(Call call)
        {
            var arguments = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.Assignments.Assignment, Ragtime.Assignments.Assignment.Parameters>>("args");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            records = Ragtime.Assignments.Assignment.ApplyParameters(records, arguments.Parameters);

            var ids = records
                .Where(arguments.SubsetFilter)
                .Where(arguments.UserFilter)
                .Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.Assignments.Assignment>());

            call.SetResult(ids.ToArray(), false);
        } // method

        [Method("GetByNodeId_6555413edfc84321a0fff5c5da407e34")]
        public static void GetByNodeId(Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            var found = records.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.Assignments.Assignment>(nodeIds));

            call.SetResult(found.ToArray(), false);
        } // method

        [Method("OpenInstance_6555413edfc84321a0fff5c5da407e34")]
        public static void OpenInstance(Call call)
        {
        } // method

        [Method("CloseInstance_6555413edfc84321a0fff5c5da407e34")]
        public static void CloseInstance(Call call)
        {
        } // method

        [Method("ExcelExport_6555413edfc84321a0fff5c5da407e34")]
        public static void ExcelExport(Call call)
        {
            var arguments = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.Assignments.Assignment>>("args");
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(arguments);
            call.SetResult(result, false);
        } // method

        [Method("GetTotals_6555413edfc84321a0fff5c5da407e34")]
        public static void GetTotals(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.Assignments.Assignment>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.Assignments.Assignment, Ragtime.Assignments.Assignment.Parameters>>("args");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            records = Ragtime.Assignments.Assignment.ApplyParameters(records, arguments.Parameters);

            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetRowCount_6555413edfc84321a0fff5c5da407e34")]
        public static void GetRowCount(Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.Assignments.Assignment>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.Assignments.Assignment, Ragtime.Assignments.Assignment.Parameters>>("args");

            var records = Ragtime.Assignments.Assignment.PermittedRecords(true);
            records = Ragtime.Assignments.Assignment.ApplyParameters(records, arguments.Parameters);

            handler.Run(arguments, records);

            call.SetResult(handler.Result, false);
        } // method
    } // class
} // namespace
