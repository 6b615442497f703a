/*
 * Generates the backend C# for an enum. The output holds the enum itself, a static companion class
 * that fetches its metadata from the catalogue by id, and an initialization class. Run writes the
 * enum and the metadata class inside the main namespace and class. It then writes Init after those
 * blocks close, so the init class sits in its own private namespace.
 */
using System;
namespace Ragtime.Dev.Enum {
  class BackendFileBuilder: BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run()
    {
      Preamble();
      using (MainNamespace()) {
        using (MainClass()) {
          Enum();
          Metadata();
        }
      }
      Init();
    }
    void Enum()
    {
      BlankLine();
      XmlDoc(_.Metadata.Doc);
      GeneratedCodeAttribute();
      MetadataAttributes(_.Metadata);
      using (WriteBlock($@"public enum {_.Metadata.Name}", " {", "}")) {
        foreach (var field in _.Metadata.Members) {
          BlankLine();
          XmlDoc(field.Doc);
          // Only explicitly assigned values are written. For example, a member Red with Value 5
          // gives "Red = 5,", while an unassigned one gives "Red," and C# numbers it from the
          // previous member.
          string asVal = field[_ => _.Value].Assigned ? " = " + field.Value.ToString() : "";
          WriteLine($"{field.Name}{asVal},");
        }
      }
    }
    void Metadata()
    {
      BlankLine();
      XmlDoc("summary", _.Metadata.Name+": Метаданные");
      GeneratedCodeAttribute();
      using (WriteBlock($@"public static class {_.Metadata.Name}Metadata", " {", "}"))
        WriteLine($@"
          /// <summary>Метаданные перечисления</summary>
          public static Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(`{_.Metadata.Id}`);
          /// <summary>Метаданные элемента</summary>
          public static Ragtime.Metadata.EnumMember GetMember(int value) => Get().Members.Get(value);
          /// <summary>Метаданные элемента</summary>
          public static Ragtime.Metadata.EnumMember GetMember({_.Metadata.FullName} value) => Get().Members.Get((int)value);
        ");
    }
    void Init()
    {
      // The "N" format writes the id as 32 hex digits without hyphens, so the generated class name
      // is a valid identifier and is distinct for each enum.
      var guid = _.Metadata.Id.ToString("N");
      BlankLine(2);
      using (PrivateNamespace("Инициализация")) {
        using (WriteBlock($"internal static partial class _{guid}_Init", " {", "}"))
          WriteLine($@"
            [global::Ragtime.Runtime.Init]
            private static void Initialize() {{
              global::Ragtime.Array<{_.Metadata.FullName}>.Initialize();
              global::Ragtime.Presentation.Service.RegisterProvider(`{_.Metadata.Id}`, Ragtime.Enum.Presentation.Provider);
            }}
            [global::Ragtime.Runtime.InitContent]
            private static void InitializeContent() {{
              global::Ragtime.Enum.Record.Update(`{_.Metadata.Id}`);
            }}
          ");
      }
    }
  }
}
