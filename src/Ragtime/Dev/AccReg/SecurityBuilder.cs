/*
 * Writes the security region: a partial class implementing Ragtime.Security.IAny with a guard
 * member and PermittedRecords. When security is disabled, PermittedRecords returns Records()
 * unchanged. Otherwise Guard.Permitted filters by LabelThumbprint, the value that the API's
 * ApplyRules fills only when security is enabled.
 */
namespace Ragtime.Dev.AccReg {
  using Ragtime.Metadata;

  internal class SecurityBuilder: BackendBuilder<DevObject> {
    public SecurityBuilder(CsBuilder<DevObject> owner): base(owner) { }
    public override void Run() {
      BlankLine();
      using(Region("Безопасность")) {
        using(WriteBlock($"partial class {_.Metadata.Name}: Ragtime.Security.IAny", " {", "}")) {
          GuardMember(_.Metadata.Security);
          Records();
        }
      }
    }

    void Records() {
      BlankLine();
      XmlDoc("summary", "Записи, разрешенные системой безопасности");
      if(_.Metadata.Security.Disabled)
        WriteLine($"public static IQueryable<{_.Metadata.Name}> PermittedRecords() => Records();");
      else
        WriteLine($"public static IQueryable<{_.Metadata.Name}> PermittedRecords() => Guard.Permitted(Records(), _ => _.LabelThumbprint);");
    }
  }
}
