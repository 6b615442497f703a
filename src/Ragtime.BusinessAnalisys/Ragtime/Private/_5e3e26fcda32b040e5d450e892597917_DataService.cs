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
	internal class _5e3e26fcda32b040e5d450e892597917_DataService: HandlerBase
	{
		
		[Method("GetTableData_5e3e26fcda32b040e5d450e892597917")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Document.StateModelState> handler = new GetTableDataHandler<Document.StateModelState>();
			GetTableDataArgs<Document.StateModelState, object> args = call.GetParam<GetTableDataArgs<Document.StateModelState, object>>("args");
			var baseQuery = Document.StateModelState.PermittedRecords(true);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_5e3e26fcda32b040e5d450e892597917")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Document.StateModelState> handler = new GetFilterValuesHandler<Document.StateModelState>();
			GetFilterValuesArgs<Document.StateModelState, object> args = call.GetParam<GetFilterValuesArgs<Document.StateModelState, object>>("args");
			var baseQuery = Document.StateModelState.PermittedRecords(true);
			var result = handler.Run(args, baseQuery);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_5e3e26fcda32b040e5d450e892597917")]
		public static void SelectAll(Call call)
		{
			SelectAllArgs<Document.StateModelState, object> args = call.GetParam<SelectAllArgs<Document.StateModelState, object>>("args");
			var baseQuery = Document.StateModelState.PermittedRecords(true);
			var result = TableFilterExtensions.Where(DynamicFilterHelper.Where(baseQuery, args.SubsetFilter), args.UserFilter).Select(NodeId.GetSelector<Document.StateModelState>());
			call.SetResult(result.ToArray(), false);
		}

		[Method("GetByNodeId_5e3e26fcda32b040e5d450e892597917")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			var result = Document.StateModelState.PermittedRecords(true).Where(NodeId.GetFilter<Document.StateModelState>(nodeIds));
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_5e3e26fcda32b040e5d450e892597917")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_5e3e26fcda32b040e5d450e892597917")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_5e3e26fcda32b040e5d450e892597917")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Document.StateModelState> args = call.GetParam<ExcelExportArgs<Document.StateModelState>>("args");
			var handler = new ExcelExportHandler();
			call.SetResult(handler.Run(args), false);
		}
		
		[Method("GetTotals_5e3e26fcda32b040e5d450e892597917")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Document.StateModelState> handler = new GetTotalsHandler<Document.StateModelState>();
			GetTotalsArgs<Document.StateModelState, object> args = call.GetParam<GetTotalsArgs<Document.StateModelState, object>>("args");
			var baseQuery = Document.StateModelState.PermittedRecords(true);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_5e3e26fcda32b040e5d450e892597917")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Document.StateModelState> handler = new GetRowCountHandler<Document.StateModelState>();
			GetRowCountArgs<Document.StateModelState, object> args = call.GetParam<GetRowCountArgs<Document.StateModelState, object>>("args");
			var baseQuery = Document.StateModelState.PermittedRecords(true);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, false);
		}
		
	}
}
