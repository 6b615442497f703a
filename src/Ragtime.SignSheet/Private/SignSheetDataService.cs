using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Newtonsoft.Json;
using Ragtime;


namespace Ragtime.Private
{
	[GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.SignSheet.SignSheet")]
	internal class SignSheetDataService: HandlerBase
	{
		#pragma warning disable 1591
		[Method("GetTableData_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void GetTableData(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignSheet>();
			var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignSheet, Ragtime.SignSheet.SignSheet.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.ApplyParameters(Ragtime.SignSheet.SignSheet.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetFilterValues_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void GetFilterValues(Call call)
		{
			var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignSheet>();
			var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignSheet, Ragtime.SignSheet.SignSheet.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.ApplyParameters(Ragtime.SignSheet.SignSheet.PermittedRecords(true), args.Parameters);
			var result = handler.Run(args, records);
			
			call.SetResult(result, true);

		}
		[Method("SelectAll_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignSheet, Ragtime.SignSheet.SignSheet.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.ApplyParameters(Ragtime.SignSheet.SignSheet.PermittedRecords(true), args.Parameters);
			var result = records
				.Where(args.SubsetFilter)
				.Where(args.UserFilter)
				.Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.SignSheet.SignSheet>())
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("GetByNodeId_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			
			var result = Ragtime.SignSheet.SignSheet.PermittedRecords(true)
				.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.SignSheet.SignSheet>(nodeIds))
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("OpenInstance_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void OpenInstance(Call call)
		{
		}
		[Method("CloseInstance_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void CloseInstance(Call call)
		{
		}
		[Method("ExcelExport_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignSheet>>("args");
			
			var result = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
			
			call.SetResult(result);
		}
		[Method("GetTotals_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void GetTotals(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignSheet>();
			var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignSheet, Ragtime.SignSheet.SignSheet.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.ApplyParameters(Ragtime.SignSheet.SignSheet.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetRowCount_fbdd524129dc4c3ca4886b4e31b9752f")]
		public static void GetRowCount(Call call)
		{
			var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignSheet>();
			var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignSheet, Ragtime.SignSheet.SignSheet.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.ApplyParameters(Ragtime.SignSheet.SignSheet.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result);

		}
		#pragma warning restore 1591
	}
	
	
}
