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
	internal static class _9faef24c1dd34f999cce2c56d5e6b61d_Init
	{
		[Runtime.InitAttribute]
		static void Initialize()
		{
			Array<Exchange.MessageStatus>.Initialize();
			Presentation.Service.RegisterProvider(Guid.Parse("9faef24c-1dd3-4f99-9cce-2c56d5e6b61d"), Ragtime.Enum.Presentation.Provider);
		}
		[Runtime.InitContent]
		static void InitializeContent()
		{
			Enum.Record.Update(Guid.Parse("9faef24c-1dd3-4f99-9cce-2c56d5e6b61d"));
		}
	}
	
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Exchange.IS")]
	internal class _40bf66960be447fdb0f597699f993a00_DataService : HandlerBase
	{
		[Method("GetTableData_40bf66960be447fdb0f597699f993a00")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Exchange.IS>();
			var args = call.GetParam<GetTableDataArgs<Exchange.IS, Exchange.IS.Parameters>>("args");
			var query = Exchange.IS.PermittedRecords(true);
			query = Exchange.IS.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_40bf66960be447fdb0f597699f993a00")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Exchange.IS>();
			var args = call.GetParam<GetFilterValuesArgs<Exchange.IS, Exchange.IS.Parameters>>("args");
			var query = Exchange.IS.PermittedRecords(true);
			query = Exchange.IS.ApplyParameters(query, args.Parameters);
			object[] result = handler.Run(args, query);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_40bf66960be447fdb0f597699f993a00")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Exchange.IS, Exchange.IS.Parameters>>("args");
			var query = Exchange.IS.PermittedRecords(true);
			query = Exchange.IS.ApplyParameters(query, args.Parameters);
			var result =
				query.Where(args.SubsetFilter).Where(args.UserFilter)
				.Select(NodeId.GetSelector<Exchange.IS>());
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("GetByNodeId_40bf66960be447fdb0f597699f993a00")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var query = Exchange.IS.PermittedRecords(true);
			var result = query.Where(NodeId.GetFilter<Exchange.IS>(nodeIds));
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_40bf66960be447fdb0f597699f993a00")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_40bf66960be447fdb0f597699f993a00")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_40bf66960be447fdb0f597699f993a00")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<ExcelExportArgs<Exchange.IS>>("args");
			var result = new ExcelExportHandler().Run(args);
			call.SetResult(result, false);
		}
		
		[Method("GetTotals_40bf66960be447fdb0f597699f993a00")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Exchange.IS>();
			var args = call.GetParam<GetTotalsArgs<Exchange.IS, Exchange.IS.Parameters>>("args");
			var query = Exchange.IS.PermittedRecords(true);
			query = Exchange.IS.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_40bf66960be447fdb0f597699f993a00")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Exchange.IS>();
			var args = call.GetParam<GetRowCountArgs<Exchange.IS, Exchange.IS.Parameters>>("args");
			var query = Exchange.IS.PermittedRecords(true);
			query = Exchange.IS.ApplyParameters(query, args.Parameters);
			handler.Run(args, query);
			call.SetResult(handler.Result, false);
		}
	}
	
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Exchange.IS")]
	internal class _978ce158f7cf7af619b3bdb2842ee438_DataService : HandlerBase
	{
		[Method("GetTableData_978ce158f7cf7af619b3bdb2842ee438")]
		public static void GetTableData(Call call)
		{
			var handler = new GetTableDataHandler<Exchange.IS.Param>();
			var args = call.GetParam<GetTableDataArgs<Exchange.IS.Param, object>>("args");
			var query = Exchange.IS.Param.PermittedRecords(true);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetFilterValues_978ce158f7cf7af619b3bdb2842ee438")]
		public static void GetFilterValues(Call call)
		{
			var handler = new GetFilterValuesHandler<Exchange.IS.Param>();
			var args = call.GetParam<GetFilterValuesArgs<Exchange.IS.Param, object>>("args");
			var query = Exchange.IS.Param.PermittedRecords(true);
			object[] result = handler.Run(args, query);
			call.SetResult(result, true);
		}
		
		[Method("SelectAll_978ce158f7cf7af619b3bdb2842ee438")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<SelectAllArgs<Exchange.IS.Param, object>>("args");
			var query = Exchange.IS.Param.PermittedRecords(true);
			var result =
				query.Where(args.SubsetFilter).Where(args.UserFilter)
				.Select(NodeId.GetSelector<Exchange.IS.Param>());
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("GetByNodeId_978ce158f7cf7af619b3bdb2842ee438")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var query = Exchange.IS.Param.PermittedRecords(true);
			var result = query.Where(NodeId.GetFilter<Exchange.IS.Param>(nodeIds));
			
			call.SetResult(result.ToArray(), false);
		}
		
		[Method("OpenInstance_978ce158f7cf7af619b3bdb2842ee438")]
		public static void OpenInstance(Call call)
		{
		}
		
		[Method("CloseInstance_978ce158f7cf7af619b3bdb2842ee438")]
		public static void CloseInstance(Call call)
		{
		}
		
		[Method("ExcelExport_978ce158f7cf7af619b3bdb2842ee438")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<ExcelExportArgs<Exchange.IS.Param>>("args");
			var result = new ExcelExportHandler().Run(args);
			call.SetResult(result, false);
		}
		
		[Method("GetTotals_978ce158f7cf7af619b3bdb2842ee438")]
		public static void GetTotals(Call call)
		{
			var handler = new GetTotalsHandler<Exchange.IS.Param>();
			var args = call.GetParam<GetTotalsArgs<Exchange.IS.Param, object>>("args");
			var query = Exchange.IS.Param.PermittedRecords(true);
			handler.Run(args, query);
			call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
		}
		
		[Method("GetRowCount_978ce158f7cf7af619b3bdb2842ee438")]
		public static void GetRowCount(Call call)
		{
			var handler = new GetRowCountHandler<Exchange.IS.Param>();
			var args = call.GetParam<GetRowCountArgs<Exchange.IS.Param, object>>("args");
			var query = Exchange.IS.Param.PermittedRecords(true);
			handler.Run(args, query);
			call.SetResult(handler.Result, false);
		}
	}
}
