using System;
using System.CodeDom.Compiler;
using System.Linq;
using Ragtime;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Data;
using Ragtime.Serialization;
using Ragtime.Settings;
using static Ragtime.Serialization.SerializationDepth;
using SerializerSettings = Ragtime.Serialization.SerializerSettings;

namespace Ragtime.Private
{
    [Service("Ragtime.Settings.StoredSettings")]
    [GeneratedCodeAttribute("Ragtime", "0")]
    internal class _c7ad90b8291e46d8b7ede8afc63e850f_DataService : HandlerBase
    {
        [Method("GetTableData_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void GetTableData(Call call)
        {
            var handler = new GetTableDataHandler<Ragtime.Settings.StoredSettings>();
            var args = call.GetParam<GetTableDataArgs<Ragtime.Settings.StoredSettings, Ragtime.Settings.StoredSettings.Parameters>>("args");
            var query = Ragtime.Settings.StoredSettings.PermittedRecords(true);

            query = Ragtime.Settings.StoredSettings.ApplyParameters(query, args.Parameters);

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetFilterValues_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void GetFilterValues(Call call)
        {
            var handler = new GetFilterValuesHandler<Ragtime.Settings.StoredSettings>();
            var args = call.GetParam<GetFilterValuesArgs<Ragtime.Settings.StoredSettings, Ragtime.Settings.StoredSettings.Parameters>>("args");
            var query = Ragtime.Settings.StoredSettings.PermittedRecords(true);

            query = Ragtime.Settings.StoredSettings.ApplyParameters(query, args.Parameters);

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }

        [Method("SelectAll_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void SelectAll(Call call)
        {
            var args = call.GetParam<SelectAllArgs<Ragtime.Settings.StoredSettings, Ragtime.Settings.StoredSettings.Parameters>>("args");
            var query = Ragtime.Settings.StoredSettings.PermittedRecords(true);

            query = Ragtime.Settings.StoredSettings.ApplyParameters(query, args.Parameters);

            var selection = 
                query.Where(args.SubsetFilter).Where(args.UserFilter)
                    .Select(NodeId.GetSelector<Ragtime.Settings.StoredSettings>());

            call.SetResult(selection.ToArray(), false);
        }

        [Method("GetByNodeId_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void GetByNodeId(Call call)
        {
            var nodeIds = call.GetParam<String[]>("nodeIds");
            var query =
                Ragtime.Settings.StoredSettings.PermittedRecords(true)
                    .Where(NodeId.GetFilter<Ragtime.Settings.StoredSettings>(nodeIds));

            call.SetResult(query.ToArray(), false);
        }

        [Method("OpenInstance_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void OpenInstance(Call call)
        {
        }

        [Method("CloseInstance_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void CloseInstance(Call call)
        {
        }

        [Method("ExcelExport_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void ExcelExport(Call call)
        {
            var args = call.GetParam<ExcelExportArgs<Ragtime.Settings.StoredSettings>>("args");
            var handler = new ExcelExportHandler();

            call.SetResult(handler.Run(args), false);
        }

        [Method("GetTotals_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void GetTotals(Call call)
        {
            var handler = new GetTotalsHandler<Ragtime.Settings.StoredSettings>();
            var args = call.GetParam<GetTotalsArgs<Ragtime.Settings.StoredSettings, Ragtime.Settings.StoredSettings.Parameters>>("args");
            var query = Ragtime.Settings.StoredSettings.PermittedRecords(true);

            query = Ragtime.Settings.StoredSettings.ApplyParameters(query, args.Parameters);

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetRowCount_c7ad90b8291e46d8b7ede8afc63e850f")]
        public static void GetRowCount(Call call)
        {
            var handler = new GetRowCountHandler<Ragtime.Settings.StoredSettings>();
            var args = call.GetParam<GetRowCountArgs<Ragtime.Settings.StoredSettings, Ragtime.Settings.StoredSettings.Parameters>>("args");
            var query = Ragtime.Settings.StoredSettings.PermittedRecords(true);

            query = Ragtime.Settings.StoredSettings.ApplyParameters(query, args.Parameters);

            handler.Run(args, query);

            call.SetResult(
                handler.Result,
                false);
        }
    }
}
