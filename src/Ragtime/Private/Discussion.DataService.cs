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
	[Service("Ragtime.RefObject.Discussion")]
	class _eccdfcc54f6e4db19acae2dbb82383d4_DataService: HandlerBase
	{
		[Method("GetTableData_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Discussion>();
			var args    = call.GetParam<GetTableDataArgs<Discussion, Discussion.Parameters>>("args");
			var srcs    = Discussion.ApplyParameters(Discussion.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetFilterValues_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Discussion>();
			var args    = call.GetParam<GetFilterValuesArgs<Discussion, Discussion.Parameters>>("args");
			var srcs    = Discussion.ApplyParameters(Discussion.PermittedRecords(true), args.Parameters);

			var values = handler.Run(args, srcs);
			call.SetResult(values, /*async*/true);
		}

		[Method("SelectAll_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Discussion, Discussion.Parameters>>("args");
			var srcs = Discussion.ApplyParameters(Discussion.PermittedRecords(true), args.Parameters);
			var result =
					srcs.
					Where(args.SubsetFilter).
					Where(args.UserFilter).
					Select(NodeId.GetSelector<Discussion>());

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("GetByNodeId_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void GetByNodeId(Call call)
		{
			var ids = call.GetParam<string[]>("nodeIds");

			var result = Discussion.PermittedRecords(true).Where(NodeId.GetFilter<Discussion>(ids));

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("OpenInstance_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void OpenInstance(Call call)
		{

		}

		[Method("CloseInstance_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void CloseInstance(Call call)
		{

		}

		[Method("ExcelExport_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void ExcelExport(Call call)
		{
			var handler = new ExcelExportHandler();
			var args = call.GetParam<ExcelExportArgs<Discussion>>("args");
			var result = handler.Run(args);
			call.SetResult(result, false);
		}

		[Method("GetTotals_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Discussion>();
			var args    = call.GetParam<GetTotalsArgs<Discussion, Discussion.Parameters>>("args");
			var srcs    = Discussion.ApplyParameters(Discussion.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetRowCount_eccdfcc54f6e4db19acae2dbb82383d4")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Discussion>();
			var args    = call.GetParam<GetRowCountArgs<Discussion, Discussion.Parameters>>("args");
			var srcs    = Discussion.ApplyParameters(Discussion.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, false);
		}
	}
}
