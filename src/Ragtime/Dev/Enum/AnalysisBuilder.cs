/*
 * Emits a bare enum with member names and no values, inside the main namespace and class, for use
 * during code analysis.
 */
using System;
namespace Ragtime.Dev.Enum {
  class AnalysisBuilder: BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run()
    {
      using (MainNamespace()) {
        using (MainClass()) {
          MetadataAttributes(_.Metadata);
          using (WriteBlock($@"public enum {_.Metadata.Name}", " {", "}"))
            WriteLines(_.Metadata.Members, m => $@"{m.Name}", ",");
        }
      }
    }
  }
}
