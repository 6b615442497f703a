/*
 * Emits a trait's web code: preamble and header, then, for non-internal traits only, the metadata,
 * the table-like models without viewer, list or lookup forms, and an ItemFormExtension class.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  class WebFileBuilder : WebBuilder<DevObject> {

    public WebFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();
      Header();

      if (_.Metadata.Internal)
        return;

      GetMetadata();

      var b = Helper.NewTableLikeBuilder<DevObject>(this, _.Metadata);
      b.ItemModel = (e) => {
        if(TopLevel(e)) {
          return new ItemModelBuilder(this);
        } else {
          return new Dev.ViewModel.ItemModelBuilder<DevObject>(this) { Entity = e };
        }
      };
      b.TableViewer = null;
      b.ListForm = null;
      b.LookupForm = null;
      b.Run();

      ItemFormExtension();
    }

    void ItemFormExtension() {
      var model = new ImportSymbol(_.OwnerType().FullName, "*");
      BlankLine();
      WriteLine(@$"
        export abstract class ItemFormExtension extends {Lib.Ragtime.RefObject.ItemForm.ItemFormExtension} {{
          readonly typeId = `{_.Metadata.Id}`;
          readonly form: {model}.ItemForm;
          readonly model: ItemModel;
        }}
      ");
    }

    /// <summary>
    /// Reference equality picks out the trait itself, so it gets the trait ItemModelBuilder while
    /// table parts get the generic one.
    /// </summary>
    bool TopLevel(ITableLike e) => object.ReferenceEquals(e, _.Metadata);

  }
}
