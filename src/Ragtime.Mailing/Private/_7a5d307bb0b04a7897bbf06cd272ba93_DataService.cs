using System.CodeDom.Compiler;
using System.Linq;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.Mailing;
using LinqToDB;

namespace Ragtime.Private
{
    [GeneratedCode("Ragtime", "0"), Service("Ragtime.Mailing.MailerLog")]
    internal class _7a5d307bb0b04a7897bbf06cd272ba93_DataService : HandlerBase
    {
        [Method("GetTableData_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void GetTableData(Call call)
        {
            GetTableDataHandler<MailerLog> handler = new GetTableDataHandler<MailerLog>();
            GetTableDataArgs<MailerLog, object> args = call.GetParam<GetTableDataArgs<MailerLog, object>>("args");
            handler.Run(args, MailerLog.PermittedRecords());
            call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
        }

        [Method("GetFilterValues_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void GetFilterValues(Call call)
        {
            GetFilterValuesHandler<MailerLog> handler = new GetFilterValuesHandler<MailerLog>();
            GetFilterValuesArgs<MailerLog, object> args = call.GetParam<GetFilterValuesArgs<MailerLog, object>>("args");
            call.SetResult(handler.Run(args, MailerLog.PermittedRecords()), true);
        }

        [Method("SelectAll_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void SelectAll(Call call)
        {
            var args = call.GetParam<SelectAllArgs<MailerLog, object>>("args");

            var items =
                MailerLog.PermittedRecords()
                    .Where(args.SubsetFilter)
                    .Where(args.UserFilter)
                    .Select(NodeId.GetSelector<MailerLog>());

            call.SetResult(items.ToArray(), false);
        }

        [Method("GetByNodeId_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void GetByNodeId(Call call)
        {
            var itemIds = call.GetParam<string[]>("nodeIds");

            var items =
                MailerLog.PermittedRecords()
                    .Where(NodeId.GetFilter<MailerLog>(itemIds));

            call.SetResult(items.ToArray(), false);
        }

        [Method("OpenInstance_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void OpenInstance(Call call)
        {
        }

        [Method("CloseInstance_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void CloseInstance(Call call)
        {
        }

        [Method("ExcelExport_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void ExcelExport(Call call)
        {
            var args = call.GetParam<ExcelExportArgs<MailerLog>>("args");
            call.SetResult(new ExcelExportHandler().Run(args), false);
        }

        [Method("GetTotals_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void GetTotals(Call call)
        {
            GetTotalsHandler<MailerLog> handler = new GetTotalsHandler<MailerLog>();
            GetTotalsArgs<MailerLog, object> args = call.GetParam<GetTotalsArgs<MailerLog, object>>("args");
            handler.Run(args, MailerLog.PermittedRecords());
            call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
        }

        [Method("GetRowCount_7a5d307bb0b04a7897bbf06cd272ba93")]
        public static void GetRowCount(Call call)
        {
            GetRowCountHandler<MailerLog> handler = new GetRowCountHandler<MailerLog>();
            GetRowCountArgs<MailerLog, object> args = call.GetParam<GetRowCountArgs<MailerLog, object>>("args");
            handler.Run(args, MailerLog.PermittedRecords());
            call.SetResult(handler.Result, false);
        }
    }
}
