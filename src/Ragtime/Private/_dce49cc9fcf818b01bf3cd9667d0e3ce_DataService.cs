using System;
using System.CodeDom.Compiler;

using Ragtime;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Serialization;
using Ragtime.DataPort;

using static Ragtime.Serialization.SerializationDepth;
using SerializerSettings = Ragtime.Serialization.SerializerSettings;

namespace Ragtime.Private
{
    [Service("Ragtime.AppCommandSecurityReport")]
    [GeneratedCodeAttribute("Ragtime", "0")]
    internal class _dce49cc9fcf818b01bf3cd9667d0e3ce_DataService : HandlerBase
    {
        [Method("GetTableData_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void GetTableData(Call call)
        {
            var handler = new GetTableDataHandler<AppCommandSecurityReport.Record>();
            var args = call.GetParam<GetTableDataArgs<AppCommandSecurityReport.Record, AppCommandSecurityReport.Parameters>>("args");
            var query = Instance<AppCommandSecurityReport.Record>.GetQueryableData(args.InstanceId);

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetFilterValues_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void GetFilterValues(Call call)
        {
            var handler = new GetFilterValuesHandler<AppCommandSecurityReport.Record>();
            var args = call.GetParam<GetFilterValuesArgs<AppCommandSecurityReport.Record, AppCommandSecurityReport.Parameters>>("args");
            var query = Instance<AppCommandSecurityReport.Record>.GetQueryableData(args.InstanceId);

            var result = handler.Run(args, query);

            call.SetResult(result, true);
        }

        [Method("SelectAll_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void SelectAll(Call call)
        {
            var query = new String[] {};

            call.SetResult(query, false);
        }

        [Method("GetByNodeId_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void GetByNodeId(Call call)
        {
            var query = new AppCommandSecurityReport.Record[] {};

            call.SetResult(query, false);
        }

        [Method("OpenInstance_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void OpenInstance(Call call)
        {
            var args = call.GetParam<OpenInstanceArgs<AppCommandSecurityReport.Parameters>>("args");
            var id = Instance.Use(args.InstanceId, () => new AppCommandSecurityReport.Instance(args.Parameters)).Id;

            call.SetResult(id, false);
        }

        [Method("CloseInstance_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void CloseInstance(Call call)
        {
            var id = call.GetParam<Guid>("id");

            Instance.Release(id);
        }

        [Method("ExcelExport_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void ExcelExport(Call call)
        {
            var args = call.GetParam<ExcelExportArgs<AppCommandSecurityReport.Record>>("args");
            var handler = new ExcelExportHandler();

            call.SetResult(handler.Run(args), false);
        }

        [Method("GetTotals_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void GetTotals(Call call)
        {
            var handler = new GetTotalsHandler<AppCommandSecurityReport.Record>();
            var args = call.GetParam<GetTotalsArgs<AppCommandSecurityReport.Record, AppCommandSecurityReport.Parameters>>("args");
            var query = Instance<AppCommandSecurityReport.Record>.GetQueryableData(args.InstanceId);

            handler.Run(args, query);

            call.SetResult(
                handler.Result, 
                new SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
        }

        [Method("GetRowCount_dce49cc9fcf818b01bf3cd9667d0e3ce")]
        public static void GetRowCount(Call call)
        {
            var handler = new GetRowCountHandler<AppCommandSecurityReport.Record>();
            var args = call.GetParam<GetRowCountArgs<AppCommandSecurityReport.Record, AppCommandSecurityReport.Parameters>>("args");
            var query = Instance<AppCommandSecurityReport.Record>.GetQueryableData(args.InstanceId);

            handler.Run(args, query);

            call.SetResult(
                handler.Result,
                false);
        }
    }
}
