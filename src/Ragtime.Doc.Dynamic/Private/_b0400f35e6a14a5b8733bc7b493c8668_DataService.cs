using System.Linq;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Doc.Dynamic;
using Ragtime.Serialization;
using Ragtime.TableViewer;

namespace Ragtime.Private
{
	#pragma warning disable SA1600
	#pragma warning disable SA1118

	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Doc.Dynamic.Page")]
	internal class _b0400f35e6a14a5b8733bc7b493c8668_DataService : HandlerBase
	{
		[Method("GetTableData_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Page>();
			var args = call.GetParam<GetTableDataArgs<Page, Page.Parameters>>("args");
			var query = Page.ApplyParameters(Page.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, SerializationDepth.Object));
		}

		[Method("GetFilterValues_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Page>();
			var args = call.GetParam<GetFilterValuesArgs<Page, Page.Parameters>>("args");
			var query = Page.ApplyParameters(Page.PermittedRecords(true), args.Parameters);

			var result = handler.Run(args, query);
			call.SetResult(result, true);
		}

		[Method("SelectAll_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Page, Page.Parameters>>("args");
			var query = Page.ApplyParameters(Page.PermittedRecords(true), args.Parameters);

			var selected = query
				.Where(args.SubsetFilter)
				.Where(args.UserFilter)
				.Select(NodeId.GetSelector<Page>());

			call.SetResult(selected.ToArray(), false);
		}

		[Method("GetByNodeId_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");

			var dataset = Page.PermittedRecords(true)
				.Where(NodeId.GetFilter<Page>(nodeIds));

			call.SetResult(dataset.ToArray(), false);
		}

		[Method("OpenInstance_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<ExcelExportArgs<Page>>("args");
			var handler = new ExcelExportHandler();

			var resultFile = handler.Run(args);
			call.SetResult(resultFile, false);
		}

		[Method("GetTotals_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Page>();
			var args = call.GetParam<GetTotalsArgs<Page, Page.Parameters>>("args");
			var query = Page.ApplyParameters(Page.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, SerializationDepth.Object));
		}

		[Method("GetRowCount_b0400f35e6a14a5b8733bc7b493c8668")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Page>();
			var args = call.GetParam<GetRowCountArgs<Page, Page.Parameters>>("args");
			var query = Page.ApplyParameters(Page.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, false);
		}
	}
}
