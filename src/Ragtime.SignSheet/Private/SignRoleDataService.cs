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
	[Service("Ragtime.SignSheet.SignRole")]
	internal class SignRoleDataService: HandlerBase
	{
		#pragma warning disable 1591
		[Method("GetTableData_2d574b57aa824ed594c036263294cd72")]
		public static void GetTableData(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignRole>();
			var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignRole, Ragtime.SignSheet.SignRole.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignRole.ApplyParameters(Ragtime.SignSheet.SignRole.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetFilterValues_2d574b57aa824ed594c036263294cd72")]
		public static void GetFilterValues(Call call)
		{
			var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignRole>();
			var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignRole, Ragtime.SignSheet.SignRole.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignRole.ApplyParameters(Ragtime.SignSheet.SignRole.PermittedRecords(true), args.Parameters);
			var result = handler.Run(args, records);
			
			call.SetResult(result, true);

		}
		[Method("SelectAll_2d574b57aa824ed594c036263294cd72")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignRole, Ragtime.SignSheet.SignRole.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignRole.ApplyParameters(Ragtime.SignSheet.SignRole.PermittedRecords(true), args.Parameters);
			var result = records
				.Where(args.SubsetFilter)
				.Where(args.UserFilter)
				.Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.SignSheet.SignRole>())
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("GetByNodeId_2d574b57aa824ed594c036263294cd72")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			
			var result = Ragtime.SignSheet.SignRole.PermittedRecords(true)
				.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.SignSheet.SignRole>(nodeIds))
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("OpenInstance_2d574b57aa824ed594c036263294cd72")]
		public static void OpenInstance(Call call)
		{
		}
		[Method("CloseInstance_2d574b57aa824ed594c036263294cd72")]
		public static void CloseInstance(Call call)
		{
		}
		[Method("ExcelExport_2d574b57aa824ed594c036263294cd72")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignRole>>("args");
			
			var result = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
			
			call.SetResult(result);
		}
		[Method("GetTotals_2d574b57aa824ed594c036263294cd72")]
		public static void GetTotals(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignRole>();
			var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignRole, Ragtime.SignSheet.SignRole.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignRole.ApplyParameters(Ragtime.SignSheet.SignRole.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetRowCount_2d574b57aa824ed594c036263294cd72")]
		public static void GetRowCount(Call call)
		{
			var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignRole>();
			var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignRole, Ragtime.SignSheet.SignRole.Parameters>>("args");
			
			var records = Ragtime.SignSheet.SignRole.ApplyParameters(Ragtime.SignSheet.SignRole.PermittedRecords(true), args.Parameters);
			handler.Run(args, records);
			
			call.SetResult(handler.Result);

		}
		#pragma warning restore 1591
	}
	
	
}
