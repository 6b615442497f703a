/*
 * Emits only the preamble and an empty main namespace for a trait.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  class CliFileBuilder: CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();
      using (MainNamespace()) {
      }
    }

  }
}
