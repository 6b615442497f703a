/*
 * Writes the TypeScript module for a configuration object: preamble and header always, and for
 * non-internal objects the metadata and get functions plus table-like output with a custom item
 * model and item form.
 */
namespace Ragtime.Dev.Config {
  using System;
  using Metadata;
  using static System.FormattableString;
  using static Lib.Ragtime.Config;

  class WebFileBuilder: WebBuilder<DevObject> {

    public WebFileBuilder(DevObject devObject): base(devObject) {}

    public override void Run() {
      Preamble();
      Header();
      if (_.Metadata.Internal)
        return;
      GetMetadata();
      Get();  
      Helper.NewTableLikeBuilder(this, _.Metadata, b => {
        b.ItemModel = e => new ItemModelBuilder(this);
        // Table viewer, list form and lookup form builders are cleared to null here.
        b.TableViewer = null;
        b.ListForm = null;
        b.LookupForm = null;
        b.ItemForm = e => new ItemFormBuilder(this).ItemForm;
      }).Run();
    }

    /// <summary>
    /// get reads the value for this typeId from storage at user scope.
    /// </summary>
    void Get() {
      BlankLine();
      WriteLine($@"
        /** Возвращаем знаение настройки */
        export function get(): Promise<Dto> {{ return {Symbol(Storage.Get)}(typeId, {Symbol(Scope.Values)}.User); }}
      ");
    }

  }

}
