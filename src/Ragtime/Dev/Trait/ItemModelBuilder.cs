/*
 * Configures the trait's top-level item model with the trait ItemModel base and calculation
 * enabled. It declares an ownerModel typed from the owner alias, and forwards _calculate to that
 * owner model when any field is calculated.
 */
using System.Linq;

using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  class ItemModelBuilder : Ragtime.Dev.ViewModel.ItemModelBuilder<DevObject> {

    public ItemModelBuilder(TsBuilder<DevObject> owner) : base(owner) { 
      Entity = _.Metadata;
      Base = Symbol(Lib.Ragtime.RefObject.Trait.ItemModel) + "<Dto>";
      UseCalculation = true;
      Body = () => {
        BlankLine();
        WriteLine($"ownerModel: {new ImportSymbol(_.OwnerType().FullName, "*")}.ItemModel;");
        if(_.Metadata.GetFields(false, true, true).Any(b => b.IsCalculated)) WriteLine($"_calculate(sources: string[]) {{ return this.ownerModel._calculate(sources); }}");
      };
    }

  }
}
