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
  [Service("Ragtime.RefObject.Edition")]
  internal class _f3a53b275793405e9160513ab8b496ee_DataService : HandlerBase
  {
    [Method("GetTableData_f3a53b275793405e9160513ab8b496ee")]
    public static void GetTableData(Call call)
    {
        var handler = new GetTableDataHandler<Ragtime.RefObject.Edition>();
            
        var args = call.GetParam<GetTableDataArgs<Ragtime.RefObject.Edition, object>>("args");
        
        var initial = Ragtime.RefObject.Edition.PermittedRecords();
        
        handler.Run(args, initial);

	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetFilterValues_f3a53b275793405e9160513ab8b496ee")]
    public static void GetFilterValues(Call call)
    {
        var handler = new GetFilterValuesHandler<Ragtime.RefObject.Edition>();

        var args = call.GetParam<GetFilterValuesArgs<Ragtime.RefObject.Edition, object>>("args");
        
        var initial = Ragtime.RefObject.Edition.PermittedRecords();
        
        var result = handler.Run(args, initial);

        call.SetResult(result, true);
    }

    [Method("SelectAll_f3a53b275793405e9160513ab8b496ee")]
    public static void SelectAll(Call call)
    {
        var args = call.GetParam<SelectAllArgs<Ragtime.RefObject.Edition, object>>("args");

        var initial = Ragtime.RefObject.Edition.PermittedRecords();

        var select = initial
            .Where(args.SubsetFilter).Where(args.UserFilter)
            .Select(NodeId.GetSelector<Ragtime.RefObject.Edition>());
        
        call.SetResult(select.ToArray());
    }

    [Method("GetByNodeId_f3a53b275793405e9160513ab8b496ee")]
    public static void GetByNodeId(Call call)
    {
        var nodeIds = call.GetParam<string[]>("nodeIds");
        
        var table = Ragtime.RefObject.Edition.PermittedRecords();
        
        var query = table
            .Where(NodeId.GetFilter<Ragtime.RefObject.Edition>(nodeIds));

        call.SetResult(query.ToArray());
    }
    
    [Method("OpenInstance_f3a53b275793405e9160513ab8b496ee")]
    public static void OpenInstance(Call call) { }

    [Method("CloseInstance_f3a53b275793405e9160513ab8b496ee")]
    public static void CloseInstance(Call call) { }

    [Method("ExcelExport_f3a53b275793405e9160513ab8b496ee")]
    public static void ExcelExport(Call call)
    {
        var args = call.GetParam<ExcelExportArgs<Ragtime.RefObject.Edition>>("args");
        
        call.SetResult(new ExcelExportHandler().Run(args));
    }

    [Method("GetTotals_f3a53b275793405e9160513ab8b496ee")]
    public static void GetTotals(Call call)
    {
        var handler = new GetTotalsHandler<Ragtime.RefObject.Edition>();
        
        var args = call.GetParam<GetTotalsArgs<Ragtime.RefObject.Edition, object>>("args");

        var initial = Ragtime.RefObject.Edition.PermittedRecords();
        
        handler.Run(args, initial);
        
	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetRowCount_f3a53b275793405e9160513ab8b496ee")]    
    public static void GetRowCount(Call call)
    {
        var handler = new GetRowCountHandler<Ragtime.RefObject.Edition>();
        
        var args = call.GetParam<GetRowCountArgs<Ragtime.RefObject.Edition, object>>("args");

        var initial = Ragtime.RefObject.Edition.PermittedRecords();
        
        handler.Run(args, initial);
        
        call.SetResult(handler.Result);
    }
  }
}
