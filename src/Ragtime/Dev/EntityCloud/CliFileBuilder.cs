/*
 * Produces the CLI file for an entity cloud, which holds only the preamble and an empty main
 * namespace.
 */
using Ragtime.Metadata;
namespace Ragtime.Dev.EntityCloud {
  class CliFileBuilder: CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      Preamble();
      using (MainNamespace()) {
      }
    }
  }
}
