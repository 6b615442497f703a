/*
 * Generates the TypeScript web file for an information register. The preamble and header are
 * always written. Non-internal registers also get metadata, a table viewer, a list form and a
 * Query function that calls the data service.
 */
namespace Ragtime.Dev.InfoReg
{
  using Ragtime.Dev.Forms;
  using Ragtime.Dev.TableLike;
  using Ragtime.Dev.TableViewer;
  using Ragtime.Metadata;
  using static Ragtime.Utils;

  internal class WebFileBuilder: Dev.WebBuilder<DevObject>
  {
    public WebFileBuilder(DevObject devObject): base(devObject)
    {

    }

    public override void Run()
    {
      Preamble();

      Header();

      // Internal registers stop after the header, with no metadata, viewer, form or Query export.
      if(@_.Metadata.Internal)
        return;

      GetMetadata();

      var tb = Helper.NewTableLikeBuilder(this, @_.Metadata);
      // The viewer extends the register's Options and TableViewer base types over Dto and enables
      // the column, filter, grouping, export and totals features.
      tb.TableViewer = entity => Helper.NewTableViewerBuilder(this, b =>
      {
        b.Entity = entity;
        b.OptionsBase = Symbol(Lib.Ragtime.InfoReg.TableViewer.Options) + "<Dto>";
        b.ViewerBase = Symbol(Lib.Ragtime.InfoReg.TableViewer.TableViewer_) + "<Dto>";
        b.Features.EnableColumnsPanel = true;
        b.Features.EnableFilterPanel = true;
        b.Features.EnableFilters = true;
        b.Features.EnableGrouping = true;
        b.Features.EnableExport = true;
        b.Features.EnableTotals = true;
      });

      tb.ListForm = entity => Helper.NewListFormBuilder(this, b =>
      {
        b.Entity = entity;
        b.Base = Symbol(Lib.Ragtime.InfoReg.ListForm.ListForm_) + "<Dto, TypeId>";
      });
      tb.Run();

      BlankLine();
      // Doubled braces emit literal braces; Query passes the optional filter to the register's
      // Query method, addressed by its full name.
      WriteLine($"export function Query(filter?: any[]): Promise<Dto[]> {{ return {Lib.Ragtime.DataService.Call}<Dto[]>('{@_.Metadata.FullName}', 'Query', {{ filter }}); }}");
    }
  }
}
