/*
 * Generates the TypeScript module for an accumulation register. Run writes the preamble and header
 * first, and for an internal register it stops there. Otherwise it adds metadata access, then
 * table-like sections for the register, its turnover record and its balance record, and finally
 * the Query API function.
 */
using Ragtime.Dev.TableLike;

namespace Ragtime.Dev.AccReg
{
  class WebFileBuilder: WebBuilder<DevObject>
  {
    public WebFileBuilder(DevObject devObject): base(devObject) { }

    public override void Run()
    {
      Preamble();
      Header();
      if(@_.Metadata.Internal) return;
      GetMetadata();
      TableLike_Main();
      TableLike_Turnover();
      TableLike_Balance();
      ApiMethods();
    }

    //Общие компоненты
    void TableLike_Main()
    {
      var builder = Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata);
      // Only the main section gets a customized viewer and list form. Both factories receive the
      // entity and take their bases from the AccReg entries in Lib. The viewer turns on the
      // columns panel, filters, grouping, export and totals. The turnover and balance sections run
      // with the builder's defaults.
      builder.TableViewer = entity => Helper.NewTableViewerBuilder<DevObject>(this, b =>
      {
        b.Entity = entity;
        b.OptionsBase = Symbol(Lib.Ragtime.AccReg.TableViewer.Options) + "<Dto>";
        b.ViewerBase = Symbol(Lib.Ragtime.AccReg.TableViewer.TableViewer_) + "<Dto>";
        b.Features.EnableColumnsPanel = true;
        b.Features.EnableFilterPanel = true;
        b.Features.EnableFilters = true;
        b.Features.EnableGrouping = true;
        b.Features.EnableExport = true;
        b.Features.EnableTotals = true;
      });
      builder.ListForm = entity => Helper.NewListFormBuilder<DevObject>(this, b =>
      {
        b.Entity = entity;
        b.Base = Symbol(Lib.Ragtime.AccReg.ListForm.ListForm_) + "<Dto, TypeId>";
      });
      builder.Run();
    }

    //Обороты
    void TableLike_Turnover()
    {
      Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata.TurnoverRecord).Run();
    }

    //Остатки
    void TableLike_Balance()
    {
      Helper.NewTableLikeBuilder<DevObject>(this, @_.Metadata.BalanceRecord).Run();
    }

    void ApiMethods()
    {
      var call = Lib.Ragtime.DataService.Call;
      BlankLine();
      // The emitted Query sends the register's full name, the method name and an optional filter
      // array through DataService.call, and resolves to an array of Dto.
      WriteLine($@"
        export function Query(filter?: any[]): Promise<Dto[]> {{ return {call}<Dto[]>('{@_.Metadata.FullName}', 'Query', {{ filter }}); }}
      ");
    }
  }
}
