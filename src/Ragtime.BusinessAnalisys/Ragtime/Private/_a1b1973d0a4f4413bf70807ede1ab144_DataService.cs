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
	[Service("Ragtime.BusinessAnalisys.Role")]
	internal class _a1b1973d0a4f4413bf70807ede1ab144_DataService: HandlerBase
	{
		
		[Method("GetTableData_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Role> handler = new GetTableDataHandler<Role>();
			GetTableDataArgs<Role, Role.Parameters> args = call.GetParam<GetTableDataArgs<Role, Role.Parameters>>("args");
			var baseQuery = Role.ApplyParameters(Role.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Role> handler = new GetFilterValuesHandler<Role>();
			GetFilterValuesArgs<Role, Role.Parameters> args = call.GetParam<GetFilterValuesArgs<Role, Role.Parameters>>("args");
			var baseQuery = Role.ApplyParameters(Role.PermittedRecords(true), args.Parameters);
			var result = handler.Run(args, baseQuery);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void SelectAll(Call call)
		{
			SelectAllArgs<Role, Role.Parameters> args = call.GetParam<SelectAllArgs<Role, Role.Parameters>>("args");
			var baseQuery = Role.ApplyParameters(Role.PermittedRecords(true), args.Parameters);
			var result = TableFilterExtensions.Where(DynamicFilterHelper.Where(baseQuery, args.SubsetFilter), args.UserFilter).Select(NodeId.GetSelector<Role>());
			call.SetResult(result.ToArray(), false);
		}

		[Method("GetByNodeId_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			var result = Role.PermittedRecords(true).Where(NodeId.GetFilter<Role>(nodeIds));
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Role> args = call.GetParam<ExcelExportArgs<Role>>("args");
			var handler = new ExcelExportHandler();
			call.SetResult(handler.Run(args), false);
		}
		
		[Method("GetTotals_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Role> handler = new GetTotalsHandler<Role>();
			GetTotalsArgs<Role, Role.Parameters> args = call.GetParam<GetTotalsArgs<Role, Role.Parameters>>("args");
			var baseQuery = Role.ApplyParameters(Role.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: TypeNameHandling.None, traceWriter: null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_a1b1973d0a4f4413bf70807ede1ab144")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Role> handler = new GetRowCountHandler<Role>();
			GetRowCountArgs<Role, Role.Parameters> args = call.GetParam<GetRowCountArgs<Role, Role.Parameters>>("args");
			var baseQuery = Role.ApplyParameters(Role.PermittedRecords(true), args.Parameters);
			handler.Run(args, baseQuery);
			call.SetResult(handler.Result, false);
		}
		
	}
}
