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
  [Service("Ragtime.RefObject.NumeratorExtension")]
  internal class _3c55221503bf489abf11777d4f9e81f7_DataService : HandlerBase
  {
    [Method("GetTableData_3c55221503bf489abf11777d4f9e81f7")]
    public static void GetTableData(Call call)
    {
        var handler = new GetTableDataHandler<Ragtime.RefObject.NumeratorExtension>();
            
        var args = call.GetParam<GetTableDataArgs<Ragtime.RefObject.NumeratorExtension, object>>("args");
        
        var initial = Ragtime.RefObject.NumeratorExtension.PermittedRecords();
        
        handler.Run(args, initial);

	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetFilterValues_3c55221503bf489abf11777d4f9e81f7")]
    public static void GetFilterValues(Call call)
    {
        var handler = new GetFilterValuesHandler<Ragtime.RefObject.NumeratorExtension>();

        var args = call.GetParam<GetFilterValuesArgs<Ragtime.RefObject.NumeratorExtension, object>>("args");
        
        var initial = Ragtime.RefObject.NumeratorExtension.PermittedRecords();
        
        var result = handler.Run(args, initial);

        call.SetResult(result, true);
    }

    [Method("SelectAll_3c55221503bf489abf11777d4f9e81f7")]
    public static void SelectAll(Call call)
    {
        var args = call.GetParam<SelectAllArgs<Ragtime.RefObject.NumeratorExtension, object>>("args");

        var initial = Ragtime.RefObject.NumeratorExtension.PermittedRecords();

        var select = initial
            .Where(args.SubsetFilter).Where(args.UserFilter)
            .Select(NodeId.GetSelector<Ragtime.RefObject.NumeratorExtension>());
        
        call.SetResult(select.ToArray());
    }

    [Method("GetByNodeId_3c55221503bf489abf11777d4f9e81f7")]
    public static void GetByNodeId(Call call)
    {
        var nodeIds = call.GetParam<string[]>("nodeIds");
        
        var table = Ragtime.RefObject.NumeratorExtension.PermittedRecords();
        
        var query = table
            .Where(NodeId.GetFilter<Ragtime.RefObject.NumeratorExtension>(nodeIds));

        call.SetResult(query.ToArray());
    }
    
    [Method("OpenInstance_3c55221503bf489abf11777d4f9e81f7")]
    public static void OpenInstance(Call call) { }

    [Method("CloseInstance_3c55221503bf489abf11777d4f9e81f7")]
    public static void CloseInstance(Call call) { }

    [Method("ExcelExport_3c55221503bf489abf11777d4f9e81f7")]
    public static void ExcelExport(Call call)
    {
        var args = call.GetParam<ExcelExportArgs<Ragtime.RefObject.NumeratorExtension>>("args");
        
        call.SetResult(new ExcelExportHandler().Run(args));
    }

    [Method("GetTotals_3c55221503bf489abf11777d4f9e81f7")]
    public static void GetTotals(Call call)
    {
        var handler = new GetTotalsHandler<Ragtime.RefObject.NumeratorExtension>();
        
        var args = call.GetParam<GetTotalsArgs<Ragtime.RefObject.NumeratorExtension, object>>("args");

        var initial = Ragtime.RefObject.NumeratorExtension.PermittedRecords();
        
        handler.Run(args, initial);
        
	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetRowCount_3c55221503bf489abf11777d4f9e81f7")]    
    public static void GetRowCount(Call call)
    {
        var handler = new GetRowCountHandler<Ragtime.RefObject.NumeratorExtension>();
        
        var args = call.GetParam<GetRowCountArgs<Ragtime.RefObject.NumeratorExtension, object>>("args");

        var initial = Ragtime.RefObject.NumeratorExtension.PermittedRecords();
        
        handler.Run(args, initial);
        
        call.SetResult(handler.Result);
    }
  }
}
