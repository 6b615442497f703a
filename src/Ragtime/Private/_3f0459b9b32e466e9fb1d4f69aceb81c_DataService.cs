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
  [Service("Ragtime.RefObject.NumeratorData")]
  internal class _3f0459b9b32e466e9fb1d4f69aceb81c_DataService : HandlerBase
  {
    [Method("GetTableData_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void GetTableData(Call call)
    {
        var handler = new GetTableDataHandler<Ragtime.RefObject.NumeratorData>();
            
        var args = call.GetParam<GetTableDataArgs<Ragtime.RefObject.NumeratorData, Ragtime.RefObject.NumeratorData.Parameters>>("args");
        
        var initial = Ragtime.RefObject.NumeratorData.ApplyParameters(Ragtime.RefObject.NumeratorData.PermittedRecords(true), args.Parameters);
        
        handler.Run(args, initial);

	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetFilterValues_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void GetFilterValues(Call call)
    {
        var handler = new GetFilterValuesHandler<Ragtime.RefObject.NumeratorData>();

        var args = call.GetParam<GetFilterValuesArgs<Ragtime.RefObject.NumeratorData, Ragtime.RefObject.NumeratorData.Parameters>>("args");
        
        var initial = Ragtime.RefObject.NumeratorData.ApplyParameters(Ragtime.RefObject.NumeratorData.PermittedRecords(true), args.Parameters);
        
        var result = handler.Run(args, initial);

        call.SetResult(result, true);
    }

    [Method("SelectAll_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void SelectAll(Call call)
    {
        var args = call.GetParam<SelectAllArgs<Ragtime.RefObject.NumeratorData, Ragtime.RefObject.NumeratorData.Parameters>>("args");

        var initial = Ragtime.RefObject.NumeratorData.ApplyParameters(Ragtime.RefObject.NumeratorData.PermittedRecords(true), args.Parameters);

        var select = initial
            .Where(args.SubsetFilter).Where(args.UserFilter)
            .Select(NodeId.GetSelector<Ragtime.RefObject.NumeratorData>());
        
        call.SetResult(select.ToArray());
    }

    [Method("GetByNodeId_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void GetByNodeId(Call call)
    {
        var nodeIds = call.GetParam<string[]>("nodeIds");
        
        var table = Ragtime.RefObject.NumeratorData.PermittedRecords(true);
        
        var query = table
            .Where(NodeId.GetFilter<Ragtime.RefObject.NumeratorData>(nodeIds));

        call.SetResult(query.ToArray());
    }
    
    [Method("OpenInstance_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void OpenInstance(Call call) { }

    [Method("CloseInstance_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void CloseInstance(Call call) { }

    [Method("ExcelExport_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void ExcelExport(Call call)
    {
        var args = call.GetParam<ExcelExportArgs<Ragtime.RefObject.NumeratorData>>("args");
        
        call.SetResult(new ExcelExportHandler().Run(args));
    }

    [Method("GetTotals_3f0459b9b32e466e9fb1d4f69aceb81c")]
    public static void GetTotals(Call call)
    {
        var handler = new GetTotalsHandler<Ragtime.RefObject.NumeratorData>();
        
        var args = call.GetParam<GetTotalsArgs<Ragtime.RefObject.NumeratorData, Ragtime.RefObject.NumeratorData.Parameters>>("args");

        var initial = Ragtime.RefObject.NumeratorData.ApplyParameters(Ragtime.RefObject.NumeratorData.PermittedRecords(true), args.Parameters);
        
        handler.Run(args, initial);
        
	      var settings = new SerializerSettings(false, true, SerializationDepth.Object, false, false, true);
        call.SetResult(handler.Result, settings);
    }

    [Method("GetRowCount_3f0459b9b32e466e9fb1d4f69aceb81c")]    
    public static void GetRowCount(Call call)
    {
        var handler = new GetRowCountHandler<Ragtime.RefObject.NumeratorData>();
        
        var args = call.GetParam<GetRowCountArgs<Ragtime.RefObject.NumeratorData, Ragtime.RefObject.NumeratorData.Parameters>>("args");

        var initial = Ragtime.RefObject.NumeratorData.ApplyParameters(Ragtime.RefObject.NumeratorData.PermittedRecords(true), args.Parameters);
        
        handler.Run(args, initial);
        
        call.SetResult(handler.Result);
    }
  }
}
