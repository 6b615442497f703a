/*
 * Produces the CLI file for an RmXQuery object: a preamble followed by an empty main namespace.
 */
using Ragtime.Dev.TableLike;
using static System.Environment;

namespace Ragtime.Dev.RmXQuery
{
    internal class CliFileBuilder: CliBuilder<DevObject>
    {
        public CliFileBuilder(DevObject devObject) : base(devObject)
        {
        }
        public override void Run()
        {
            Preamble();
            using (MainNamespace()) { }
        }
    }
}
