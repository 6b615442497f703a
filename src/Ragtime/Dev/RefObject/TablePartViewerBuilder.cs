/*
 * Emits a TypeScript TablePartViewer class for one table part, identified by the part's Id and
 * Name. Run writes a blank line and a doc comment before the class.
 */
namespace Ragtime.Dev.RefObject {
	using E = Metadata.TablePart;
	using O = Metadata.RefObject;

	class TablePartViewerBuilder : TsBuilder<DevObject> {
		readonly E Entity;
		public TablePartViewerBuilder(WebFileBuilder owner, E entity) : base(owner) {
			Entity = entity;
		}

		public override void Run() {
			BlankLine();
			JsDoc("Табличный просмотр");
			// Rows are keyed by the pair OwnerRef and N and loaded from the standard server-side
			// source for the object's FullName and part Id. Columns are added only after the
			// defaults are set, from the same itemModel instance, and with false as the second
			// argument.
			WriteLine($@"
        export class TablePartViewer extends {Lib.Ragtime.RefObject.TablePartViewer.TablePartViewer_}<Dto> {{
          readonly typeId = `{Entity.Id}`;
          readonly tablePartName = `{Entity.Name}`;
          constructor(options?: {Lib.Ragtime.Types.Observables}<{Lib.Ragtime.RefObject.TablePartViewer.Options}>, children?: any[], optionsType?: Function) {{
            super(options, children, optionsType);
            const itemModel = new ItemModel(null);
            this.options.setDefaultData({{
              rowId: ['OwnerRef', 'N'],
              data: {Lib.Ragtime.Ui.TableViewer.ServerSideDataSource}.standard(`{_.Metadata.FullName}`, `{Entity.Id}`),
              itemModel: itemModel,
              enableColumnsPanel: true,
              enableGrouping: true,
              enablePivotMode: true,
              enableFilters: true,
              enableTotals: true,
            }});
            this.addColumnsAndGroups(itemModel, false);
          }}
        }}
      ");
		}
	}
}
