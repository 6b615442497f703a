/*
 * Writes the CLI output for the metadata model: only the preamble and an empty main namespace.
 */
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Dev.Metametadata
{
    class CliFileBuilder : CliBuilder<DevObject>
    {
        public CliFileBuilder(DevObject devObject)
          : base(devObject)
        {
        }

        public override void Run()
        {
            Preamble();
            using (MainNamespace(default))
            {
            }
        }
    }
}
