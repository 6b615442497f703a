/*
 * Emits a partial class used only for code analysis. It declares a SeedΞ field of the metadata
 * seed type and one PartΞ<name> field for each part, so the compiler can resolve those type names
 * into symbols.
 */
using System;
using Ragtime.Metadata;
namespace Ragtime.Dev.EntityCloud {
  class AnalysisBuilder: BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run()
    {
      using (MainNamespace()) {
        using (MainClass()) {
          MetadataAttributes(_.Metadata);
          using (WriteBlock($@"public partial class {_.Metadata.Name}", " {", "}")) {
            WriteLine($"public {_.Metadata.SeedType} SeedΞ;");
            WriteLines(_.Metadata.Parts, part =>
              $@"public {part.Type} PartΞ{part.Name};");
          }
        }
      }
    }
  }
}
