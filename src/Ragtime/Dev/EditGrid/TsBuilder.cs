/*
 * Emits the TypeScript EditGridOptions and EditGrid classes for a table-like entity. The library
 * defaults serve as base classes unless OptionsBase or EditGridBase is set. The optional Body is
 * appended inside EditGrid, after the constructor and the options getter.
 */
using System;

namespace Ragtime.Dev.EditGrid
{
    public class TsBuilder<T>: Ragtime.Dev.TsBuilder<T> where T : DevObject
    {
        public Ragtime.Metadata.ITableLike Entity;
        public string EditGridBase;
        public string OptionsBase;
        public Action Body;

        public TsBuilder(Ragtime.Dev.TsBuilder<T> owner): base(owner) { }

        public override void Run()
        {
            string optionsBase = this.OptionsBase ?? Symbol(Lib.Ragtime.Ui.EditGrid.Options);
            BlankLine();
            using (WriteBlock($@"export class EditGridOptions extends {optionsBase}", " {", "}"))
            {
                WriteLine($"itemModel: ItemModel = undefined;");
            }


            string editGridBase = this.EditGridBase ?? Symbol(Lib.Ragtime.Ui.EditGrid.EditGrid_) + "<Dto>";
            BlankLine();
            using (WriteBlock($@"export class EditGrid extends {editGridBase}", " {", "}"))
            {
                // The constructor falls back to EditGridOptions when no options type is given. For
                // referencable entities it also clears Ref on cloned new rows, so a clone never
                // carries the source row's reference.
                WriteLine($@"
readonly typeId = `{this.@_.Metadata.Id}`;
constructor(options?: {Lib.Ragtime.Types.Observables}<EditGridOptions>, children?: any[], optionsType?: Function) {{
  super(options, children, optionsType || EditGridOptions);
  {IF((this.Entity as Ragtime.Metadata.IReferencable)?.Referencable == true, () => $"this.addNewRowHandler(args => {{ if(args.data && args.isClone) args.data.Ref = undefined; return true; }});", null)}
}}
get options(): {Lib.Ragtime.Ui.IOptions}<EditGridOptions> {{ return super.options as {Lib.Ragtime.Ui.IOptions}<EditGridOptions> }}
");
                this.Body?.Invoke();
            }


        }


    }
}
