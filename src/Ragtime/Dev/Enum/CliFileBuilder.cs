/*
 * Generates the CLI-side enum twice: once in the main namespace and class, and once in the COM
 * namespace under a flattened name with COM enum attributes. Unlike the backend enum, every member
 * is written with an explicit value, so both copies carry the same numbers.
 */
namespace Ragtime.Dev.Enum {
  class CliFileBuilder: CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      Preamble();
      BlankLine();
      using (MainNamespace()){
        using (MainClass()) {
          BlankLine();
          XmlDoc(_.Metadata.Doc);
          using (WriteBlock($@"public enum {_.Metadata.Name}", " {", "}")) {
            foreach (var field in _.Metadata.Members) {
              BlankLine();
              XmlDoc(field.Doc);
              WriteLine($@"{field.Name} = {field.Value},");
            }
          }
        }
      }
      BlankLine();
      using (ComNamespace()) {
        BlankLine();
        XmlDoc(_.Metadata.Doc);
        var enumName = ComFlatten(_.Metadata.FullName);
        ComEnumAttributes(enumName);
        using (WriteBlock($@"public enum {enumName}", " {", "}")) {
          foreach (var field in _.Metadata.Members) {
            BlankLine();
            XmlDoc(field.Doc);
            WriteLine($@"{field.Name} = {field.Value},");
          }
        }
      }
    }
  }
}
