using System.CodeDom.Compiler;
using System.Linq;
using Newtonsoft.Json;
using Ragtime.BusinessAnalisys;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.TableViewer;

namespace Ragtime.Private
{
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.BusinessAnalisys.Document")]
	internal class _cc3f89d840ee4a43b2e66c35296334a6_DataService: HandlerBase
	{
		
		[Method("GetTableData_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Document> handler = new GetTableDataHandler<Document>();
			GetTableDataArgs<Document, Document.Parameters> args = call.GetParam<GetTableDataArgs<Document, Document.Parameters>>("args");
			var baseQuery = Document.ApplyParameters(Document.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Document> handler = new GetFilterValuesHandler<Document>();
			GetFilterValuesArgs<Document, Document.Parameters> args = call.GetParam<GetFilterValuesArgs<Document, Document.Parameters>>("args");
			var baseQuery = Document.ApplyParameters(Document.PermittedRecords(true), args.Parameters);
			var result = handler.Run(args, baseQuery);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void SelectAll(Call call)
		{
			SelectAllArgs<Document, Document.Parameters> args = call.GetParam<SelectAllArgs<Document, Document.Parameters>>("args");
			var baseQuery = Document.ApplyParameters(Document.PermittedRecords(true), args.Parameters);
			var result = TableFilterExtensions.Where(DynamicFilterHelper.Where(baseQuery, args.SubsetFilter), args.UserFilter).Select(NodeId.GetSelector<Document>());
			call.SetResult(result.ToArray(), false);
		}

		[Method("GetByNodeId_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			var result = Document.PermittedRecords(true).Where(NodeId.GetFilter<Document>(nodeIds));
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Document> args = call.GetParam<ExcelExportArgs<Document>>("args");
			var handler = new ExcelExportHandler();
			call.SetResult(handler.Run(args), false);
		}
		
		[Method("GetTotals_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Document> handler = new GetTotalsHandler<Document>();
			GetTotalsArgs<Document, Document.Parameters> args = call.GetParam<GetTotalsArgs<Document, Document.Parameters>>("args");
			var baseQuery = Document.ApplyParameters(Document.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_cc3f89d840ee4a43b2e66c35296334a6")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Document> handler = new GetRowCountHandler<Document>();
			GetRowCountArgs<Document, Document.Parameters> args = call.GetParam<GetRowCountArgs<Document, Document.Parameters>>("args");
			var baseQuery = Document.ApplyParameters(Document.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, false);
		}
		
	}
}
