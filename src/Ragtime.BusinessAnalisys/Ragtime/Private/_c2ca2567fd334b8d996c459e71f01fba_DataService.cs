using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using LinqToDB;
using System.Linq;
using Ragtime.Serialization;
using System.CodeDom.Compiler;
using Newtonsoft.Json;

namespace Ragtime.Private
{
[Service("Ragtime.BusinessAnalisys.Operation")]
[GeneratedCode("Ragtime", "0")]
internal class _c2ca2567fd334b8d996c459e71f01fba_DataService : HandlerBase
{
	[Method("GetTableData_c2ca2567fd334b8d996c459e71f01fba")]
	public static void GetTableData(Call call)
	{
		var handler = new GetTableDataHandler<Ragtime.BusinessAnalisys.Operation>();
		var args = call.GetParam<GetTableDataArgs<Ragtime.BusinessAnalisys.Operation, Ragtime.BusinessAnalisys.Operation.Parameters>>("args");
		var recs = Ragtime.BusinessAnalisys.Operation.ApplyParameters(Ragtime.BusinessAnalisys.Operation.PermittedRecords(true), args.Parameters);
		handler.Run(args, recs);
		call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
	}

	[Method("GetFilterValues_c2ca2567fd334b8d996c459e71f01fba")]
	public static void GetFilterValues(Call call)
	{
		var handler = new GetFilterValuesHandler<Ragtime.BusinessAnalisys.Operation>();
		var args = call.GetParam<GetFilterValuesArgs<Ragtime.BusinessAnalisys.Operation, Ragtime.BusinessAnalisys.Operation.Parameters>>("args");
		var recs = Ragtime.BusinessAnalisys.Operation.ApplyParameters(Ragtime.BusinessAnalisys.Operation.PermittedRecords(true), args.Parameters);
		var result = handler.Run(args, recs);
		call.SetResult(result, true);
	}

	[Method("SelectAll_c2ca2567fd334b8d996c459e71f01fba")]
	public static void SelectAll(Call call)
	{
		var args = call.GetParam<SelectAllArgs<Ragtime.BusinessAnalisys.Operation, Ragtime.BusinessAnalisys.Operation.Parameters>>("args");
		var recs = Ragtime.BusinessAnalisys.Operation.ApplyParameters(Ragtime.BusinessAnalisys.Operation.PermittedRecords(true), args.Parameters);
		var filtered = recs.Where(args.SubsetFilter).Where(args.UserFilter);
		var result = filtered.Select(NodeId.GetSelector<Ragtime.BusinessAnalisys.Operation>()).ToArray();
		call.SetResult(result, false);
	}

	[Method("GetByNodeId_c2ca2567fd334b8d996c459e71f01fba")]
	public static void GetByNodeId(Call call)
	{
		var nodeIds = call.GetParam<string[]>("nodeIds");
		var recs = Ragtime.BusinessAnalisys.Operation.PermittedRecords(true).Where(NodeId.GetFilter<Ragtime.BusinessAnalisys.Operation>(nodeIds));
		var result = recs.ToArray();
		call.SetResult(result, false);
	}

	[Method("OpenInstance_c2ca2567fd334b8d996c459e71f01fba")]
	public static void OpenInstance(Call call)
	{
	}

	[Method("CloseInstance_c2ca2567fd334b8d996c459e71f01fba")]
	public static void CloseInstance(Call call)
	{
	}

	[Method("ExcelExport_c2ca2567fd334b8d996c459e71f01fba")]
	public static void ExcelExport(Call call)
	{
		var args = call.GetParam<ExcelExportArgs<Ragtime.BusinessAnalisys.Operation>>("args");
		var handler = new ExcelExportHandler();
		var result = handler.Run<Ragtime.BusinessAnalisys.Operation>(args);
		call.SetResult(result, false);
	}

	[Method("GetTotals_c2ca2567fd334b8d996c459e71f01fba")]
	public static void GetTotals(Call call)
	{
		var handler = new GetTotalsHandler<Ragtime.BusinessAnalisys.Operation>();
		var args = call.GetParam<GetTotalsArgs<Ragtime.BusinessAnalisys.Operation, Ragtime.BusinessAnalisys.Operation.Parameters>>("args");
		var recs = Ragtime.BusinessAnalisys.Operation.ApplyParameters(Ragtime.BusinessAnalisys.Operation.PermittedRecords(true), args.Parameters);
		handler.Run(args, recs);
		call.SetResult(handler.Result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
	}

	[Method("GetRowCount_c2ca2567fd334b8d996c459e71f01fba")]
	public static void GetRowCount(Call call)
	{
		var handler = new GetRowCountHandler<Ragtime.BusinessAnalisys.Operation>();
		var args = call.GetParam<GetRowCountArgs<Ragtime.BusinessAnalisys.Operation, Ragtime.BusinessAnalisys.Operation.Parameters>>("args");
		var recs = Ragtime.BusinessAnalisys.Operation.ApplyParameters(Ragtime.BusinessAnalisys.Operation.PermittedRecords(true), args.Parameters);
		handler.Run(args, recs);
		call.SetResult(handler.Result, false);
	}
}

}
