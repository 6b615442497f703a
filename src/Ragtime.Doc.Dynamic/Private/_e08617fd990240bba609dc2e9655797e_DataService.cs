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
	[Service("Ragtime.Doc.Dynamic.Book")]
	internal class _e08617fd990240bba609dc2e9655797e_DataService : HandlerBase
	{
		[Method("GetTableData_e08617fd990240bba609dc2e9655797e")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Book>();
			var args = call.GetParam<GetTableDataArgs<Book, Book.Parameters>>("args");
			var query = Book.ApplyParameters(Book.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, SerializationDepth.Object));
		}

		[Method("GetFilterValues_e08617fd990240bba609dc2e9655797e")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Book>();
			var args = call.GetParam<GetFilterValuesArgs<Book, Book.Parameters>>("args");
			var query = Book.ApplyParameters(Book.PermittedRecords(true), args.Parameters);

			var result = handler.Run(args, query);
			call.SetResult(result, true);
		}

		[Method("SelectAll_e08617fd990240bba609dc2e9655797e")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Book, Book.Parameters>>("args");
			var query = Book.ApplyParameters(Book.PermittedRecords(true), args.Parameters);

			var selected = query
				.Where(args.SubsetFilter)
				.Where(args.UserFilter)
				.Select(NodeId.GetSelector<Book>());

			call.SetResult(selected.ToArray(), false);
		}

		[Method("GetByNodeId_e08617fd990240bba609dc2e9655797e")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");

			var dataset = Book.PermittedRecords(true)
				.Where(NodeId.GetFilter<Book>(nodeIds));

			call.SetResult(dataset.ToArray(), false);
		}

		[Method("OpenInstance_e08617fd990240bba609dc2e9655797e")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_e08617fd990240bba609dc2e9655797e")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_e08617fd990240bba609dc2e9655797e")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<ExcelExportArgs<Book>>("args");
			var handler = new ExcelExportHandler();

			var resultFile = handler.Run(args);
			call.SetResult(resultFile, false);
		}

		[Method("GetTotals_e08617fd990240bba609dc2e9655797e")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Book>();
			var args = call.GetParam<GetTotalsArgs<Book, Book.Parameters>>("args");
			var query = Book.ApplyParameters(Book.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, SerializationDepth.Object));
		}

		[Method("GetRowCount_e08617fd990240bba609dc2e9655797e")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Book>();
			var args = call.GetParam<GetRowCountArgs<Book, Book.Parameters>>("args");
			var query = Book.ApplyParameters(Book.PermittedRecords(true), args.Parameters);

			handler.Run(args, query);
			call.SetResult(handler.Result, false);
		}
	}
}
