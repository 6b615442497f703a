/*
 * Writes a TypeScript namespace named after the parameter collection. It holds a DTO and an item
 * model built over the parameters, based on the view-model parameter types.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.Parameters
{
    public class TsBuilder<T> : Ragtime.Dev.TsBuilder<T>
      where T : DevObject
    {
        /// <summary>
        /// The constructor does not set this field; it must be assigned before Run.
        /// </summary>
        public Parameter.Collection Parameters;

        public TsBuilder(Ragtime.Dev.TsBuilder<T> owner) : base(owner)
        {
        }

        public override void Run()
        {
            BlankLine();
            using (WriteBlock($@"export namespace {Parameters.Name}", " {", "}"))
            {
                Helper.NewDtoBuilder<T>(this, b =>
                {
                    b.Base = Symbol(Lib.Ragtime.ViewModel.ParametersDto);
                    b.Fields = Parameters;
                }).Run();

                Helper.NewItemModelBuilder<T>(this, b =>
                {
                    b.Base = Symbol(Lib.Ragtime.ViewModel.ParametersModel);
                    b.Fields = Parameters;
                }).Run();
            }
        }
    }
}
