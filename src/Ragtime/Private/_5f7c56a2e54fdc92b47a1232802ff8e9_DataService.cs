using System;
using Ragtime;
using Ragtime.DataService;

namespace Ragtime.Private
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Service("Ragtime.WhatsNew.WhatsNew")]
    class _5f7c56a2e54fdc92b47a1232802ff8e9_DataService : HandlerBase
    {
        [Method("GetTableData_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void GetTableData(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.WhatsNew.WhatsNew.Record>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.WhatsNew.WhatsNew.Record, Ragtime.WhatsNew.WhatsNew.Parameters>>("args");

            var records = Ragtime.DataPort.Instance<Ragtime.WhatsNew.WhatsNew.Record>.GetQueryableData(arguments.InstanceId);
            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetFilterValues_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void GetFilterValues(Call call)
        {
            var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.WhatsNew.WhatsNew.Record>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.WhatsNew.WhatsNew.Record, Ragtime.WhatsNew.WhatsNew.Parameters>>("args");

            var records = Ragtime.DataPort.Instance<Ragtime.WhatsNew.WhatsNew.Record>.GetQueryableData(arguments.InstanceId);

            var result = handler.Run(arguments, records);

            call.SetResult(result, true);
        } // method
        [Method("SelectAll_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void SelectAll(Call call)
        {
            call.SetResult(new string[0], false);
        } // method

        [Method("GetByNodeId_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void GetByNodeId(Call call)
        {
            call.SetResult(new Ragtime.WhatsNew.WhatsNew.Record[0], false);
        } // method

        [Method("OpenInstance_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void OpenInstance(Call call)
        {
            var args = call.GetParam<Ragtime.TableViewer.OpenInstanceArgs<Ragtime.WhatsNew.WhatsNew.Parameters>>("args");

            var instance = Ragtime.DataPort.Instance.Use(args.InstanceId,
                () => new Ragtime.WhatsNew.WhatsNew.Instance(args.Parameters));

            var id = instance.Id;

            call.SetResult(id, false);
        } // method

        [Method("CloseInstance_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void CloseInstance(Call call)
        {
            var id = call.GetParam<Guid>("id");

            Ragtime.DataPort.Instance.Release(id);
        } // method

        [Method("ExcelExport_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void ExcelExport(Call call)
        {
            var arguments = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.WhatsNew.WhatsNew.Record>>("args");
            var handler = new Ragtime.TableViewer.ExcelExportHandler();
            var result = handler.Run(arguments);
            call.SetResult(result, false);
        } // method

        [Method("GetTotals_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void GetTotals(Call call)
        {
            var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.WhatsNew.WhatsNew.Record>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.WhatsNew.WhatsNew.Record, Ragtime.WhatsNew.WhatsNew.Parameters>>("args");

            var records = Ragtime.DataPort.Instance<Ragtime.WhatsNew.WhatsNew.Record>.GetQueryableData(arguments.InstanceId);
            handler.Run(arguments, records);

            call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object));
        } // method

        [Method("GetRowCount_5f7c56a2e54fdc92b47a1232802ff8e9")]
        public static void GetRowCount(Call call)
        {
            var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.WhatsNew.WhatsNew.Record>();
            var arguments = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.WhatsNew.WhatsNew.Record, Ragtime.WhatsNew.WhatsNew.Parameters>>("args");

            var records = Ragtime.DataPort.Instance<Ragtime.WhatsNew.WhatsNew.Record>.GetQueryableData(arguments.InstanceId);
            handler.Run(arguments, records);

            call.SetResult(handler.Result, false);
        } // method
    } // class
} // namespace
