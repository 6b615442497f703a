/*
 * Sets up the TypeScript item model for a reference object on ItemModel<Dto> with calculation
 * enabled. Its Body adds members chosen by metadata: placeholder hierarchy fields, a masked State,
 * wrappers that call the generated server functions, and optional transition, edition and
 * calculate methods.
 */
using System.Linq;

namespace Ragtime.Dev.RefObject {
	using O = Metadata.RefObject;

	class ItemModelBuilder : ViewModel.ItemModelBuilder<DevObject> {

		public ItemModelBuilder(TsBuilder<DevObject> owner) : base(owner) {
			Entity = _.Metadata;
			Base = Symbol(Lib.Ragtime.RefObject.ViewModel.ItemModel) + "<Dto>";
			UseCalculation = true;

			Body = () => {
				// Non-hierarchical objects still declare these fields, as null, so every generated
				// model has them.
				if (!_.Metadata.Hierarchical) {
					BlankLine();
					WriteLine($"ParentRef: {Lib.Ragtime.ViewModel.FieldModel} = null;");
					WriteLine($"IsFolder: {Lib.Ragtime.ViewModel.FieldModel} = null;");
					WriteLine($"CanHaveChildren: {Lib.Ragtime.ViewModel.FieldModel} = null;");
				}
				if (_.Metadata.HasStateModel) {
					BlankLine();
					JsDoc("Базовое состояние (очищенное от пользовательской кастомизации)");
					// Keeps only the low byte of _State; for example, 0x0305 becomes 0x05.
					WriteLine($"State = {{ value: ko.pureComputed(() => this._State.value() & 0xFF) as KnockoutObservable<number> }};");
				}
				BlankLine();
				WriteLine($@"
          _create(sourceRef?: string, init?: Dto): Promise<Dto> {{ return Create(sourceRef, init) }}
          _get(ref: string, withTableParts?: boolean, edition?: number): Promise<Dto> {{ return Get(ref, withTableParts, edition) }}
          _write(dto: Dto, lockId: string): Promise<Dto> {{ return Write(dto, lockId) }}
          _getModelState(ref?: string, edition?: number): Promise<any> {{ return this._methods.callInstanceMethod<any>('Ragtime.RefObject', 'GetRuleSet', {{ typeId }}) }}
          _obtainLock(id: string): Promise<{Lib.Ragtime.EditLock.Dto}> {{ return ObtainLock(this.Ref.value(), this.Ver.value(), id) }}
        ");
				// This depends on StateModel.Assigned, unlike the State and readOnly lines, which
				// depend on HasStateModel.
				if (_.Metadata.StateModel.Assigned) WriteLine($"_executeTransition(ref: string, name: string, comment: string): Promise<Dto> {{ return ExecuteTransition(this.Ref.value(), name, comment) }}");
				if (_.Metadata.UseEditions) {
					WriteLine($"_newEdition(ref: string): Promise<Dto> {{ return NewEdition(ref) }}");
					WriteLine($"_deleteEdition(ref: string): Promise<Dto> {{ return DeleteEdition(ref) }}");
				}
				// _calculate is emitted only if at least one field returned by GetFields(false,
				// true, true) is calculated. It calls the server's Calculate method with the
				// source names.
				if (_.Metadata.GetFields(false, true, true).Any(b => b.IsCalculated)) WriteLine($"_calculate(sources: string[]) {{ return this._methods.callInstanceMethod<string[]>('{_.Metadata.FullName}', 'Calculate', {{ sources }}); }}");
			};
		}
	}
}
