/*
 * Picks the lookup form's base class and viewer by entity. The reference object itself gets the
 * RefObject LookupForm with its TableViewer, and any other table-like entity gets the generic
 * LookupForm with a TablePartViewer. Both viewers get the id "<entity Id>/Lookup".
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {

	class LookupFormBuilder : Forms.LookupFormBuilder<DevObject> {
		public LookupFormBuilder(WebFileBuilder owner, ITableLike entity) : base(owner, entity) {
			if (entity == _.Metadata) {
				Base = Symbol(Lib.Ragtime.RefObject.LookupForm.LookupForm_) + "<Dto, TypeId>";
				Body = () => {
					WriteLine($"protected createViewer(): {Lib.Ragtime.Ui.TableViewer.TableViewer_} {{ return new TableViewer({{ id: '{entity.Id}/Lookup' }}) }}");
				};
			} else {
				Base = Symbol(Lib.Ragtime.LookupForm.LookupForm_) + "<Dto, TypeId>";
				Body = () => {
					WriteLine($"protected createViewer(): {Lib.Ragtime.Ui.TableViewer.TableViewer_} {{ return new TablePartViewer({{ id: '{entity.Id}/Lookup' }}) }}");
				};
			}
		}
	}
}
