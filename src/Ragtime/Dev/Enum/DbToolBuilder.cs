/*
 * Writes the enum for a database tool inside an outer namespace named after the transaction id,
 * which is also passed to the base builder. Member values follow the same assigned-only rule as
 * the backend enum. No metadata helper or init class is emitted.
 */
using System;
namespace Ragtime.Dev.Enum {
  class DbToolBuilder: BackendBuilder<DevObject> {
    public readonly string TranId;
    public DbToolBuilder(DevObject devObject, string tranId): base(devObject, tranId) => TranId = tranId;
    public override void Run()
    {
      Preamble();
      using (WriteBlock($"namespace {TranId}", " {", "}")) {
        using (MainNamespace()) {
          using (MainClass())
            Enum();
        }
      }
    }
    void Enum()
    {
      BlankLine();
      XmlDoc(_.Metadata.Doc);
      MetadataAttributes(_.Metadata, false);
      using (WriteBlock($@"public enum {_.Metadata.Name}", " {", "}")) {
        foreach (var field in _.Metadata.Members) {
          BlankLine();
          XmlDoc(field.Doc);
          string asVal = field[_ => _.Value].Assigned ? " = " + field.Value.ToString() : "";
          WriteLine($"{field.Name}{asVal},");
        }
      }
    }
  }
}
