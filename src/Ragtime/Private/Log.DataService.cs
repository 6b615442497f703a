using System.Linq;
using System.Security.Cryptography;
using System.CodeDom.Compiler;
using LinqToDB;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.RefObject;

namespace Ragtime.Private
{
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Log")]
	class _7830e46c9d814dff9f34ee379dd0bb84_DataService: HandlerBase
	{
		[Method("GetTableData_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Log>();
			var args    = call.GetParam<GetTableDataArgs<Log, object>>("args");
			var srcs    = Log.PermittedRecords();

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetFilterValues_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Log>();
			var args    = call.GetParam<GetFilterValuesArgs<Log, object>>("args");
			var srcs    = Log.PermittedRecords();

			var values = handler.Run(args, srcs);
			call.SetResult(values, /*async*/true);
		}

		[Method("SelectAll_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Log, object>>("args");
			var srcs = Log.PermittedRecords();
			var result =
					srcs.
					Where(args.SubsetFilter).
					Where(args.UserFilter).
					Select(NodeId.GetSelector<Log>());

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("GetByNodeId_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void GetByNodeId(Call call)
		{
			var ids = call.GetParam<string[]>("nodeIds");

			var result = Log.PermittedRecords().Where(NodeId.GetFilter<Log>(ids));

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("OpenInstance_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void OpenInstance(Call call)
		{

		}

		[Method("CloseInstance_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void CloseInstance(Call call)
		{

		}

		[Method("ExcelExport_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void ExcelExport(Call call)
		{
			var handler = new ExcelExportHandler();
			var args = call.GetParam<ExcelExportArgs<Log>>("args");
			var result = handler.Run(args);
			call.SetResult(result, false);
		}

		[Method("GetTotals_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Log>();
			var args    = call.GetParam<GetTotalsArgs<Log, object>>("args");
			var srcs    = Log.PermittedRecords();

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetRowCount_7830e46c9d814dff9f34ee379dd0bb84")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Log>();
			var args    = call.GetParam<GetRowCountArgs<Log, object>>("args");
			var srcs    = Log.PermittedRecords();

			handler.Run(args, srcs);
			call.SetResult(handler.Result, false);
		}
	}
}
