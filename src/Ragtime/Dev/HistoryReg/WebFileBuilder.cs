/*
 * Writes the web module for a history register. Internal registers stop after the header. Others
 * get metadata, table-like code for the main table, table-like code for its Last table, and a
 * Query API function.
 */
namespace Ragtime.Dev.HistoryReg {
  class WebFileBuilder: WebBuilder<DevObject> {
    public WebFileBuilder(DevObject devObject) : base(devObject) { }
    public override void Run()
    {
      Preamble();
      Header();
      if (_.Metadata.Internal) return;
      GetMetadata();
      TableLike_Main();
      TableLike_Last();
      ApiMethods();
	}
    void TableLike_Main()
    {
      var builder = Helper.NewTableLikeBuilder(this, _.Metadata);
      // The viewer and list-form properties are factories called with an entity. They swap in the
      // history-register viewer bases and the AccReg list form base.
      builder.TableViewer = entity => 
          Helper.NewTableViewerBuilder(this, b => {
            b.Entity = entity;
            b.OptionsBase = Symbol(Lib.Ragtime.HistoryReg.TableViewer.Options) + "<Dto>";
            b.ViewerBase = Symbol(Lib.Ragtime.HistoryReg.TableViewer.TableViewer_) + "<Dto>";
          });
      builder.ListForm = entity => Helper.NewListFormBuilder(this, b => {
          b.Entity = entity;
          b.Base = Symbol(Lib.Ragtime.AccReg.ListForm.ListForm_) + "<Dto, TypeId>";
        });
      builder.Run();
    }
    void TableLike_Last()
    {
      // The Last table uses the table-like builder's defaults with no overrides.
      Helper.NewTableLikeBuilder(this, _.Metadata.Last).Run();
    }
    void ApiMethods()
    {
      var Call = Lib.Ragtime.DataService.Call;
      BlankLine();
      // Query passes the optional filter to the data service call under the register's full name
      // and the method name 'Query'.
      WriteLine($@"
        export function Query(filter?: any[]): Promise<Dto[]> {{ return {Call}<Dto[]>('{_.Metadata.FullName}', 'Query', {{ filter }}); }}
      ");
    }
  }
}
