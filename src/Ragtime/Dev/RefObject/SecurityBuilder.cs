/*
 * Emits the security part of the partial class. Run writes, in order, the guard member built from
 * the object's security metadata, an explicit IRefObject.Guard returning that guard, and the
 * PermittedRecords queries.
 */
using System.Linq;

namespace Ragtime.Dev.RefObject  {
  class SecurityBuilder : BackendBuilder<DevObject>{
    
    public SecurityBuilder(CsBuilder<DevObject> owner) : base(owner) {
    }

    public override void Run() {
      BlankLine();
      using(Region("Безопасность")) {
        using(WriteBlock($"partial class {_.Metadata.Name}: Ragtime.Security.IAny", " {", "}")) {
          GuardMember(_.Metadata.Security);
          InterfaceImplementation();
          Records();
        }
      }
    }

    private void Records() {
      BlankLine();
      XmlDoc("summary", "Записи, разрешенные системой безопасности");
      // With security disabled, PermittedRecords returns Records unfiltered. Otherwise
      // Guard.Permitted filters the records by each one's LabelThumbprint.
      if(_.Metadata.Security.Disabled)
        WriteLine($"public static IQueryable<{_.Metadata.Name}> PermittedRecords(bool withKilled) => Records(withKilled);");
      else
        WriteLine($"public static IQueryable<{_.Metadata.Name}> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);");
      // The parameterless overload passes false to withKilled.
      WriteLine($"public static IQueryable<{_.Metadata.Name}> PermittedRecords() => PermittedRecords(false);");
    }

    private void InterfaceImplementation() {
      WriteLine($"Ragtime.Security.IGuard Ragtime.RefObject.IRefObject.Guard => Guard;");
    }

  }

}
