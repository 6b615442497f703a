using System;
using System.CodeDom.Compiler;
using System.Linq;
using LinqToDB;
using System.Data;
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Serialization;
namespace Ragtime.Private
{
	internal static class _139444c973834bc9bf16f94b1d8dfd84_Init
	{
		[Runtime.InitAttribute]
		static void Initialize()
		{
			Array<Exchange.MessageDirection>.Initialize();
			Presentation.Service.RegisterProvider(Guid.Parse("139444c9-7383-4bc9-bf16-f94b1d8dfd84"), Ragtime.Enum.Presentation.Provider);
		}
		[Runtime.InitContent]
		static void InitializeContent()
		{
			Enum.Record.Update(Guid.Parse("139444c9-7383-4bc9-bf16-f94b1d8dfd84"));
		}
	}
	
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Exchange.Message")]
	internal class _3afb193593c24e74b9724fcd95470cc6_DataService : HandlerBase
	{
		[Method("GetTableData_3afb193593c24e74b9724fcd95470cc6")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Exchange.Message>();
			var args = call.GetParam<GetTableDataArgs<Exchange.Message, Exchange.Message.Parameters>>("args");
			var query = Exchange.Message.PermittedRecords(true);
			query = Exchange.Message.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_3afb193593c24e74b9724fcd95470cc6")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Exchange.Message>();
			var args = call.GetParam<GetFilterValuesArgs<Exchange.Message, Exchange.Message.Parameters>>("args");
			var query = Exchange.Message.PermittedRecords(true);
			query = Exchange.Message.ApplyParameters(query, args.Parameters);
			object[] result = handler.Run(args, query);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_3afb193593c24e74b9724fcd95470cc6")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Exchange.Message, Exchange.Message.Parameters>>("args");
			var query = Exchange.Message.PermittedRecords(true);
			query = Exchange.Message.ApplyParameters(query, args.Parameters);
			var result =
				query.Where(args.SubsetFilter).Where(args.UserFilter)
				.Select(NodeId.GetSelector<Exchange.Message>());
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("GetByNodeId_3afb193593c24e74b9724fcd95470cc6")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var query = Exchange.Message.PermittedRecords(true);
			var result = query.Where(NodeId.GetFilter<Exchange.Message>(nodeIds));
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_3afb193593c24e74b9724fcd95470cc6")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_3afb193593c24e74b9724fcd95470cc6")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_3afb193593c24e74b9724fcd95470cc6")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<ExcelExportArgs<Exchange.Message>>("args");
			var result = new ExcelExportHandler().Run(args);
			call.SetResult(result, false);
		}
		
		[Method("GetTotals_3afb193593c24e74b9724fcd95470cc6")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Exchange.Message>();
			var args = call.GetParam<GetTotalsArgs<Exchange.Message, Exchange.Message.Parameters>>("args");
			var query = Exchange.Message.PermittedRecords(true);
			query = Exchange.Message.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_3afb193593c24e74b9724fcd95470cc6")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Exchange.Message>();
			var args = call.GetParam<GetRowCountArgs<Exchange.Message, Exchange.Message.Parameters>>("args");
			var query = Exchange.Message.PermittedRecords(true);
			query = Exchange.Message.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, false);
		}
	}
}
