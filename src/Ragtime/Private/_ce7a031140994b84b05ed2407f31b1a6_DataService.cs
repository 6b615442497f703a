using System;
using System.CodeDom.Compiler;
using System.Linq;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Serialization;
using Ragtime.Settings;
using static Ragtime.Serialization.SerializationDepth;
using SerializerSettings = Ragtime.Serialization.SerializerSettings;

namespace Ragtime.Private
{
    [Service("Ragtime.StateModel.Extension")]
    [GeneratedCodeAttribute("Ragtime", "0")]
    internal class _ce7a031140994b84b05ed2407f31b1a6_DataService : HandlerBase
    {
        [Method("GetTableData_ce7a031140994b84b05ed2407f31b1a6")]
        public static void GetTableData(Call call)
        {
            var handler = new GetTableDataHandler<Ragtime.StateModel.Extension>();
            var args = call.GetParam<GetTableDataArgs<Ragtime.StateModel.Extension, object>>("args");
            var query = Ragtime.StateModel.Extension.PermittedRecords();

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetFilterValues_ce7a031140994b84b05ed2407f31b1a6")]
        public static void GetFilterValues(Call call)
        {
            var handler = new GetFilterValuesHandler<Ragtime.StateModel.Extension>();
            var args = call.GetParam<GetFilterValuesArgs<Ragtime.StateModel.Extension, object>>("args");
            var query = Ragtime.StateModel.Extension.PermittedRecords();

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }

        [Method("SelectAll_ce7a031140994b84b05ed2407f31b1a6")]
        public static void SelectAll(Call call)
        {
            var args = call.GetParam<SelectAllArgs<Ragtime.StateModel.Extension, object>>("args");
            var query =
                Ragtime.StateModel.Extension.PermittedRecords().Where(args.SubsetFilter).Where(args.UserFilter)
                    .Select(NodeId.GetSelector<Ragtime.StateModel.Extension>());

            call.SetResult(query.ToArray(), false);
        }

        [Method("GetByNodeId_ce7a031140994b84b05ed2407f31b1a6")]
        public static void GetByNodeId(Call call)
        {
            var nodeIds = call.GetParam<String[]>("nodeIds");
            var query =
                Ragtime.StateModel.Extension.PermittedRecords()
                    .Where(NodeId.GetFilter<Ragtime.StateModel.Extension>(nodeIds));

            call.SetResult(query.ToArray(), false);
        }

        [Method("OpenInstance_ce7a031140994b84b05ed2407f31b1a6")]
        public static void OpenInstance(Call call)
        {
        }

        [Method("CloseInstance_ce7a031140994b84b05ed2407f31b1a6")]
        public static void CloseInstance(Call call)
        {
        }

        [Method("ExcelExport_ce7a031140994b84b05ed2407f31b1a6")]
        public static void ExcelExport(Call call)
        {
            var args = call.GetParam<ExcelExportArgs<Ragtime.StateModel.Extension>>("args");
            var handler = new ExcelExportHandler();

            call.SetResult(handler.Run(args), false);
        }

        [Method("GetTotals_ce7a031140994b84b05ed2407f31b1a6")]
        public static void GetTotals(Call call)
        {
            var handler = new GetTotalsHandler<Ragtime.StateModel.Extension>();
            var args = call.GetParam<GetTotalsArgs<Ragtime.StateModel.Extension, object>>("args");
            var query = Ragtime.StateModel.Extension.PermittedRecords();

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetRowCount_ce7a031140994b84b05ed2407f31b1a6")]
        public static void GetRowCount(Call call)
        {
            var handler = new GetRowCountHandler<Ragtime.StateModel.Extension>();
            var args = call.GetParam<GetRowCountArgs<Ragtime.StateModel.Extension, object>>("args");
            var query = Ragtime.StateModel.Extension.PermittedRecords();

            handler.Run(args, query);

            call.SetResult(
                handler.Result,
                false);
        }
    }
}
