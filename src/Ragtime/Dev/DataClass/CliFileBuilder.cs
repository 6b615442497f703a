/*
 * Generates the CLI source for a data class from a single table-like builder. Its desktop C#
 * output goes inside the main namespace and class, and its COM output goes inside the COM
 * namespace, separated by blank lines.
 */
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataClass
{
    class CliFileBuilder: CliBuilder<DevObject>
    {
        public CliFileBuilder(DevObject devObject) : base(devObject) { }

        public override void Run()
        {
            // реализации для десктопного приложения и COM
            var builder = this.NewTableLikeBuilder(@_.Metadata);

            Preamble();
            BlankLine();

            // десктопное приложение
            using (MainNamespace())
            using (MainClass())
            {
                builder.RunCs();
            }

            BlankLine();

            // COM
            using (ComNamespace())
            {
                builder.RunCom();
            }
        }



    }


}
