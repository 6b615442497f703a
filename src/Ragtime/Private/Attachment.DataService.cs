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
	[Service("Ragtime.RefObject.Attachment")]
	class _f8bb1fcbe30f4748a4918f38475bcd3c_DataService: HandlerBase
	{
		[Method("GetTableData_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Attachment>();
			var args    = call.GetParam<GetTableDataArgs<Attachment, Attachment.Parameters>>("args");
			var srcs    = Attachment.ApplyParameters(Attachment.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetFilterValues_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Attachment>();
			var args    = call.GetParam<GetFilterValuesArgs<Attachment, Attachment.Parameters>>("args");
			var srcs    = Attachment.ApplyParameters(Attachment.PermittedRecords(true), args.Parameters);

			var values = handler.Run(args, srcs);
			call.SetResult(values, /*async*/true);
		}

		[Method("SelectAll_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Attachment, Attachment.Parameters>>("args");
			var srcs = Attachment.ApplyParameters(Attachment.PermittedRecords(true), args.Parameters);
			var result =
					srcs.
					Where(args.SubsetFilter).
					Where(args.UserFilter).
					Select(NodeId.GetSelector<Attachment>());

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("GetByNodeId_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void GetByNodeId(Call call)
		{
			var ids = call.GetParam<string[]>("nodeIds");

			var result = Attachment.PermittedRecords(true).Where(NodeId.GetFilter<Attachment>(ids));

			call.SetResult(result.ToArray(), /*async*/false);
		}

		[Method("OpenInstance_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void OpenInstance(Call call)
		{

		}

		[Method("CloseInstance_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void CloseInstance(Call call)
		{

		}

		[Method("ExcelExport_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void ExcelExport(Call call)
		{
			var handler = new ExcelExportHandler();
			var args = call.GetParam<ExcelExportArgs<Attachment>>("args");
			var result = handler.Run(args);
			call.SetResult(result, false);
		}

		[Method("GetTotals_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Attachment>();
			var args    = call.GetParam<GetTotalsArgs<Attachment, Attachment.Parameters>>("args");
			var srcs    = Attachment.ApplyParameters(Attachment.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, new SerializerSettings(depth: SerializationDepth.Object));
		}

		[Method("GetRowCount_f8bb1fcbe30f4748a4918f38475bcd3c")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Attachment>();
			var args    = call.GetParam<GetRowCountArgs<Attachment, Attachment.Parameters>>("args");
			var srcs    = Attachment.ApplyParameters(Attachment.PermittedRecords(true), args.Parameters);

			handler.Run(args, srcs);
			call.SetResult(handler.Result, false);
		}
	}
}
