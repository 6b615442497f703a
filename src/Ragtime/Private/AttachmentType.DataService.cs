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
	[Service("Ragtime.RefObject.AttachmentType")]
	class _e107b01947a441c5a35a52fec13c5160_DataService: HandlerBase
	{
		[Method("GetTableData_e107b01947a441c5a35a52fec13c5160")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<AttachmentType>();
			var args    = call.GetParam<GetTableDataArgs<AttachmentType, AttachmentType.Parameters>>("args");
			var srcs    = AttachmentType.ApplyParameters(AttachmentType.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetFilterValues_e107b01947a441c5a35a52fec13c5160")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<AttachmentType>();
			var args    = call.GetParam<GetFilterValuesArgs<AttachmentType, AttachmentType.Parameters>>("args");
			var srcs    = AttachmentType.ApplyParameters(AttachmentType.PermittedRecords(true), args.Parameters);

			var values = handler.Run(args, srcs);
			call.SetResult(values, /*async*/true);
		}

		[Method("SelectAll_e107b01947a441c5a35a52fec13c5160")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<AttachmentType, AttachmentType.Parameters>>("args");
			var srcs = AttachmentType.ApplyParameters(AttachmentType.PermittedRecords(true), args.Parameters);
			var result =
					srcs.
					Where(args.SubsetFilter).
					Where(args.UserFilter).
					Select(NodeId.GetSelector<AttachmentType>());

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("GetByNodeId_e107b01947a441c5a35a52fec13c5160")]
		public static void GetByNodeId(Call call)
		{
			var ids = call.GetParam<string[]>("nodeIds");

			var result = AttachmentType.PermittedRecords(true).Where(NodeId.GetFilter<AttachmentType>(ids));

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("OpenInstance_e107b01947a441c5a35a52fec13c5160")]
		public static void OpenInstance(Call call)
		{

		}

		[Method("CloseInstance_e107b01947a441c5a35a52fec13c5160")]
		public static void CloseInstance(Call call)
		{

		}

		[Method("ExcelExport_e107b01947a441c5a35a52fec13c5160")]
		public static void ExcelExport(Call call)
		{
			var handler = new ExcelExportHandler();
			var args = call.GetParam<ExcelExportArgs<AttachmentType>>("args");
			var result = handler.Run(args);
			call.SetResult(result, false);
		}

		[Method("GetTotals_e107b01947a441c5a35a52fec13c5160")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<AttachmentType>();
			var args    = call.GetParam<GetTotalsArgs<AttachmentType, AttachmentType.Parameters>>("args");
			var srcs    = AttachmentType.ApplyParameters(AttachmentType.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetRowCount_e107b01947a441c5a35a52fec13c5160")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<AttachmentType>();
			var args    = call.GetParam<GetRowCountArgs<AttachmentType, AttachmentType.Parameters>>("args");
			var srcs    = AttachmentType.ApplyParameters(AttachmentType.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, false);
		}
	}
}
