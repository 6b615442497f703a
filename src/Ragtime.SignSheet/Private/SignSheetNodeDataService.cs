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
	internal class SignSheetNodeDataService: HandlerBase
	{
		#pragma warning disable 1591
		[Method("GetTableData_d93be8cf3d637cb5446110f48dc15403")]
		public static void GetTableData(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.SignSheet.SignSheet.Node>();
			var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.SignSheet.SignSheet.Node, object>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetFilterValues_d93be8cf3d637cb5446110f48dc15403")]
		public static void GetFilterValues(Call call)
		{
			var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.SignSheet.SignSheet.Node>();
			var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.SignSheet.SignSheet.Node, object>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true);
			var result = handler.Run(args, records);
			
			call.SetResult(result, true);

		}
		[Method("SelectAll_d93be8cf3d637cb5446110f48dc15403")]
		public static void SelectAll(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.SignSheet.SignSheet.Node, object>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true);
			var result = records
				.Where(args.SubsetFilter)
				.Where(args.UserFilter)
				.Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.SignSheet.SignSheet.Node>())
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("GetByNodeId_d93be8cf3d637cb5446110f48dc15403")]
		public static void GetByNodeId(Call call)
		{
			var nodeIds = call.GetParam<string[]>("nodeIds");
			
			var result = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true)
				.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.SignSheet.SignSheet.Node>(nodeIds))
				.ToArray();
			
			call.SetResult(result);

		}
		[Method("OpenInstance_d93be8cf3d637cb5446110f48dc15403")]
		public static void OpenInstance(Call call)
		{
		}
		[Method("CloseInstance_d93be8cf3d637cb5446110f48dc15403")]
		public static void CloseInstance(Call call)
		{
		}
		[Method("ExcelExport_d93be8cf3d637cb5446110f48dc15403")]
		public static void ExcelExport(Call call)
		{
			var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.SignSheet.SignSheet.Node>>("args");
			
			var result = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
			
			call.SetResult(result);
		}
		[Method("GetTotals_d93be8cf3d637cb5446110f48dc15403")]
		public static void GetTotals(Call call)
		{
			var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.SignSheet.SignSheet.Node>();
			var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.SignSheet.SignSheet.Node, object>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true);
			handler.Run(args, records);
			
			call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		}
		[Method("GetRowCount_d93be8cf3d637cb5446110f48dc15403")]
		public static void GetRowCount(Call call)
		{
			var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.SignSheet.SignSheet.Node>();
			var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.SignSheet.SignSheet.Node, object>>("args");
			
			var records = Ragtime.SignSheet.SignSheet.Node.PermittedRecords(true);
			handler.Run(args, records);
			
			call.SetResult(handler.Result);

		}
		#pragma warning restore 1591
	}
	
	
}
