/*
 * Emits only the preamble and an empty main namespace for config objects.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.Config {
  internal class CliFileBuilder : CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();

      using(MainNamespace()) { }
    }
  }
}
