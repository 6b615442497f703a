using System.CodeDom.Compiler;
using Ragtime.DataService;
using System.Linq;
using Ragtime.TableViewer;
using Ragtime.Data;
using Ragtime.Serialization;
using Ragtime.Runtime;
using LinqToDB;
namespace Ragtime.Private
{
  [GeneratedCode("Ragtime", "0")]
  [Service("Ragtime.Security.Permission")]
  internal class _47d8288ce0754d628879cb2a8199693c_DataService : HandlerBase
  {
    [Method("GetTableData_47d8288ce0754d628879cb2a8199693c")]
    public static void GetTableData(Call call)
    {
        var handler = new GetTableDataHandler<Ragtime.Security.Permission>();
            
        var args = call.GetParam<GetTableDataArgs<Ragtime.Security.Permission, object>>("args");
        
        var initial = Ragtime.Security.Permission.PermittedRecords();
        
        handler.Run(args, initial);

	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetFilterValues_47d8288ce0754d628879cb2a8199693c")]
    public static void GetFilterValues(Call call)
    {
        var handler = new GetFilterValuesHandler<Ragtime.Security.Permission>();

        var args = call.GetParam<GetFilterValuesArgs<Ragtime.Security.Permission, object>>("args");
        
        var initial = Ragtime.Security.Permission.PermittedRecords();
        
        var result = handler.Run(args, initial);

        call.SetResult(result, true);
    }

    [Method("SelectAll_47d8288ce0754d628879cb2a8199693c")]
    public static void SelectAll(Call call)
    {
        var args = call.GetParam<SelectAllArgs<Ragtime.Security.Permission, object>>("args");

        var initial = Ragtime.Security.Permission.PermittedRecords();

        var select = initial
            .Where(args.SubsetFilter).Where(args.UserFilter)
            .Select(NodeId.GetSelector<Ragtime.Security.Permission>());
        
        call.SetResult(select.ToArray());
    }

    [Method("GetByNodeId_47d8288ce0754d628879cb2a8199693c")]
    public static void GetByNodeId(Call call)
    {
        var nodeIds = call.GetParam<string[]>("nodeIds");
        
        var table = Ragtime.Security.Permission.PermittedRecords();
        
        var query = table
            .Where(NodeId.GetFilter<Ragtime.Security.Permission>(nodeIds));

        call.SetResult(query.ToArray());
    }
    
    [Method("OpenInstance_47d8288ce0754d628879cb2a8199693c")]
    public static void OpenInstance(Call call) { }

    [Method("CloseInstance_47d8288ce0754d628879cb2a8199693c")]
    public static void CloseInstance(Call call) { }

    [Method("ExcelExport_47d8288ce0754d628879cb2a8199693c")]
    public static void ExcelExport(Call call)
    {
        var args = call.GetParam<ExcelExportArgs<Ragtime.Security.Permission>>("args");
        
        call.SetResult(new ExcelExportHandler().Run(args));
    }

    [Method("GetTotals_47d8288ce0754d628879cb2a8199693c")]
    public static void GetTotals(Call call)
    {
        var handler = new GetTotalsHandler<Ragtime.Security.Permission>();
        
        var args = call.GetParam<GetTotalsArgs<Ragtime.Security.Permission, object>>("args");

        var initial = Ragtime.Security.Permission.PermittedRecords();
        
        handler.Run(args, initial);
        
	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetRowCount_47d8288ce0754d628879cb2a8199693c")]    
    public static void GetRowCount(Call call)
    {
        var handler = new GetRowCountHandler<Ragtime.Security.Permission>();
        
        var args = call.GetParam<GetRowCountArgs<Ragtime.Security.Permission, object>>("args");

        var initial = Ragtime.Security.Permission.PermittedRecords();
        
        handler.Run(args, initial);
        
        call.SetResult(handler.Result);
    }
  }
}
