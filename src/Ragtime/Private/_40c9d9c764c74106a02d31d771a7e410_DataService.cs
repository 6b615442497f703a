using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using System.Linq;

namespace Ragtime.Private
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Service("Ragtime.Config.Storage")]
    class _40c9d9c764c74106a02d31d771a7e410_DataService : HandlerBase
    {
        [Method("GetTableData_40c9d9c764c74106a02d31d771a7e410")]
        public static void GetTableData(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.Config.Storage>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.Config.Storage, object>>("args");

            var records = Ragtime.Config.Storage.PermittedRecords();

            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetFilterValues_40c9d9c764c74106a02d31d771a7e410")]
        public static void GetFilterValues(Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.Config.Storage>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.Config.Storage, object>>("args");

            var records = Ragtime.Config.Storage.PermittedRecords();

            var result = handler.Run(arguments, records);

            call.SetResult(result, true);
        } // method
        [Method("SelectAll_40c9d9c764c74106a02d31d771a7e410")]
        public static void SelectAll(Call call)
        {
            var arguments = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.Config.Storage, object>>("args");

            var records = Ragtime.Config.Storage.PermittedRecords();

            var ids = records
                .Where(arguments.SubsetFilter)
                .Where(arguments.UserFilter)
                .Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.Config.Storage>());

            call.SetResult(ids.ToArray(), false);
        } // method

        [Method("GetByNodeId_40c9d9c764c74106a02d31d771a7e410")]
        public static void GetByNodeId(Call call)
        {
            var nodeIds = call.GetParam<string[]>("nodeIds");

            var records = Ragtime.Config.Storage.PermittedRecords();
            var found = records.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.Config.Storage>(nodeIds));

            call.SetResult(found.ToArray(), false);
        } // method

        [Method("OpenInstance_40c9d9c764c74106a02d31d771a7e410")]
        public static void OpenInstance(Call call)
        {
        } // method

        [Method("CloseInstance_40c9d9c764c74106a02d31d771a7e410")]
        public static void CloseInstance(Call call)
        {
        } // method

        [Method("ExcelExport_40c9d9c764c74106a02d31d771a7e410")]
        public static void ExcelExport(Call call)
        {
            var arguments = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.Config.Storage>>("args");
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(arguments);
            call.SetResult(result, false);
        } // method

        [Method("GetTotals_40c9d9c764c74106a02d31d771a7e410")]
        public static void GetTotals(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.Config.Storage>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.Config.Storage, object>>("args");

            var records = Ragtime.Config.Storage.PermittedRecords();

            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetRowCount_40c9d9c764c74106a02d31d771a7e410")]
        public static void GetRowCount(Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.Config.Storage>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.Config.Storage, object>>("args");

            var records = Ragtime.Config.Storage.PermittedRecords();

            handler.Run(arguments, records);

            call.SetResult(handler.Result, false);
        } // method
    } // class
} // namespace
