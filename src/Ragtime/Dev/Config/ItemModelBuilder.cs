/*
 * Sets up the shared item view model generator for a configuration object, based on the library
 * config ItemModel over Dto.
 */
namespace Ragtime.Dev.Config {
  using Metadata;
  using static Lib.Ragtime.Config;

  class ItemModelBuilder: Ragtime.Dev.ViewModel.ItemModelBuilder<DevObject> {

    public ItemModelBuilder(WebFileBuilder owner): base(owner) {
      Entity = _.Metadata;
      Base = Symbol(Lib.Ragtime.Config.ViewModel.ItemModel) + "<Dto>";
    }

  }

}
