/*
 * Produces the abstract TypeScript item form for a configuration object, derived from the library
 * ItemForm over Dto, ItemModel and TypeId, with a constructor that passes a new ItemModel(null) to
 * the base.
 */
namespace Ragtime.Dev.Config {
  using static Lib.Ragtime.Config;

  class ItemFormBuilder: TsBuilder<DevObject> {

    public ItemFormBuilder(WebFileBuilder owner): base(owner) {}

    public Forms.FormBuilder<DevObject> ItemForm => ItemLikeForm(false, Symbol(Lib.Ragtime.Config.ItemForm.ItemForm_)+"<Dto,ItemModel,TypeId>");

    private Forms.FormBuilder<DevObject> ItemLikeForm(bool isFolder, string @base) {
      // isFolder switches both form name and path between Folder and Item; ItemForm requests only
      // the Item variant.
      var formName = isFolder? "Folder": "Item";
      return new Forms.FormBuilder<DevObject>(this) {
        Entity = _.Metadata,
        Name = formName + "Form",
        Abstract = true,
        Path = _.Metadata.FullName + "/" + formName,
        Base = @base,
        Title = $"ko.pureComputed(() => this._getTitle(`{_.Metadata.Ui.Caption}`))",
        Body = () => Body(),
      };
    }

    void Body() {
      using(WriteBlock($"constructor()", " {", "}"))
        WriteLine($"super(new ItemModel(null));");
    }

  }

}
