/*
 * Emits TypeScript for an abstract item form and, only for hierarchies with folders, an abstract
 * folder form. Both forms come from ItemLikeForm and share one Body writer, which varies only the
 * form's name, path and base class. Body writes members switched on by metadata flags, a motions
 * list built through DevObject.GetReg, a constructor, and the _getTitle method that the form's
 * Title binds through ko.pureComputed.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
	using O = Metadata.RefObject;

	class ItemFormBuilder : TsBuilder<DevObject> {

		public ItemFormBuilder(WebFileBuilder owner) : base(owner) { }

		public Forms.FormBuilder<DevObject> ItemForm => ItemLikeForm(false, Symbol(Lib.Ragtime.RefObject.ItemForm.ItemForm_) + "<Dto,ItemModel,TypeId>");
		/// <summary>
		/// Returns null unless Hierarchy is ItemsAndFolders or Hybrid, so other objects get no
		/// folder form.
		/// </summary>
		public Forms.FormBuilder<DevObject> FolderForm => !_.Metadata.Hierarchy.In(HierarchyType.ItemsAndFolders, HierarchyType.Hybrid) ? null : ItemLikeForm(true, Symbol(Lib.Ragtime.RefObject.FolderForm.FolderForm_) + "<ItemModel,TypeId>");

		Forms.FormBuilder<DevObject> ItemLikeForm(bool isFolder, string @base) {
			// The prefix sets both the form name (ItemForm or FolderForm) and the path, which is
			// the object's FullName followed by /Item or /Folder.
			var prefix = isFolder ? "Folder" : "Item";
			return new Forms.FormBuilder<DevObject>(this) {
				Entity = _.Metadata,
				Name = prefix + "Form",
				Abstract = true,
				Path = _.Metadata.FullName + "/" + prefix,
				Base = @base,
				Title = "ko.pureComputed(() => this._getTitle())",
				Body = () => Body(isFolder),
			};
		}

		void Body(bool isFolder) {
			WriteLine($"behaviorOptions: {Lib.Ragtime.Form.BehaviorOptions} = {{ preferReuse: true }};");
			if (_.Metadata.TrackHistory) WriteLine($"showHistory = true;");
			if (_.Metadata.UseAttachments) WriteLine($"showAttachments = true;");
			if (_.Metadata.UseDiscussion) WriteLine($"showDiscussion = true;");
			if (_.Metadata.UseEditions) WriteLine($"showEditions = true;");
			if (_.Metadata.HasStateModel) WriteLine($"showStateModel = true;");
			if (_.Metadata.Motions.HasItems) {
				using (WriteBlock($"motions: {Lib.Ragtime.RefObject.ItemForm.Motion}[] = ", "[", "];")) {
					foreach (var motion in _.Metadata.Motions) {
						var reg = _.GetReg(motion);
						// Each motion entry names its register's Id and caption. createViewer
						// imports the register module as a namespace and builds that module's
						// TableViewer on demand.
						WriteLine($"{{ typeId: `{reg.Id}`, caption: `{reg.Ui.Caption}`, createViewer: () => new {new ImportSymbol(reg.FullName, "*")}.TableViewer() }},");
					}
				}
			}
			using (WriteBlock($"constructor(model?: ItemModel)", " {", "}")) {
				// A form opened without a model gets a fresh ItemModel, so this.model is always
				// set before the state line below reads it.
				WriteLine($"super(model ?? new ItemModel(null));");
				if (_.Metadata.HasStateModel) WriteLine($"this.readOnly = this.model._State.state.readOnly;");
			}
			using (WriteBlock($"private _getTitle()", " {", "}")) {
				// Falls back to the object caption when the presentation is empty. With editions,
				// an old edition 3 titled "X" shows "Ред.3: X".
				WriteLine($"let result = this.model.Presentation.value() || '{_.Metadata.Ui.Caption}';");
				if (_.Metadata.UseEditions) WriteLine($"if(this.model.IsOldEdition.value()) result = 'Ред.' + this.model.Edition.value() + ': ' + result;");
				WriteLine($"return result;");
			}
		}
	}
}
