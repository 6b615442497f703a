/*
 * Generates backend C# for a data class: a preamble, then inside the main namespace and class the
 * table-like members with table methods switched off, followed by the rule set.
 */
namespace Ragtime.Dev.DataClass
{
    class BackendFileBuilder: BackendBuilder<DevObject>
    {
        public BackendFileBuilder(DevObject devObject) : base(devObject, null)
        {
            
        }


        public override void Run()
        {
            Preamble();

            using (MainNamespace())
            using (MainClass())
            {
                var b = this.NewTableLikeBuilder(@_.Metadata);
                b.EmitTableMethods = (e) => false;
                b.Run();

                this.NewRuleSetBuilder(@_.Metadata).Run();
            }
        }

    }
}
