/*
 * Configures the reference object's table viewer with RefObject option and viewer base classes.
 * Its Body emits the hierarchy type, delete semantics and state-model flag as TypeScript literals,
 * a revive call, and a _delete method.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {

	class TableViewerBuilder : TableViewer.TsBuilder<DevObject> {
		public TableViewerBuilder(TsBuilder<DevObject> owner) : base(owner) {
			Entity = _.Metadata;
			OptionsBase = Symbol(Lib.Ragtime.RefObject.TableViewer.Options) + "<Dto>";
			ViewerBase = Symbol(Lib.Ragtime.RefObject.TableViewer.TableViewer_) + "<Dto>";
			Body = () => {
				// Enum names become lowerCamelCase TypeScript members; for example,
				// ItemsAndFolders becomes itemsAndFolders.
				WriteLine($@"
          readonly hierarchyType = {Lib.Ragtime.RefObject.ViewModel.HierarchyType}.{_.Metadata.Hierarchy.ToString().ToLowerCamelCase()};
          readonly deleteSemantics = {Lib.Ragtime.RefObject.ViewModel.DeleteSemantics}.{_.Metadata.Ui.DeleteSemantics.ToString().ToLowerCamelCase()};
          readonly hasStateModel = {_.Metadata.StateModel.Assigned.ToLower()};
          protected async _revive(refs: string[]): Promise<void> {{ await Revive(refs); }}
        ");
				// Only DeleteSemantics.Delete maps to Delete; every other value makes _delete call
				// Kill.
				if (_.Metadata.Ui.DeleteSemantics == DeleteSemantics.Delete)
					WriteLine($"protected async _delete(refs: string[]): Promise<void> {{ await Delete(refs); }}");
				else
					WriteLine($"protected async _delete(refs: string[]): Promise<void> {{ await Kill(refs); }}");
			};
		}
	}
}
