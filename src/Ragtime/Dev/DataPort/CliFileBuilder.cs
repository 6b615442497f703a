/*
 * Generates the data port's CLI file as a preamble followed by an empty main namespace.
 */
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataPort
{
    class CliFileBuilder: CliBuilder<DevObject>
    {
        public CliFileBuilder(DevObject devObject) : base(devObject) { }

        public override void Run()
        {
            Preamble();

            using (MainNamespace())
            {
            }
            
        }
    }


}
