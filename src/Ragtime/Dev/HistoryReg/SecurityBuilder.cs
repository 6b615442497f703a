/*
 * Generates the security section of a history register's C# partial class: it opens a region and a
 * partial class implementing Ragtime.Security.IAny, writes the guard member from the metadata's
 * security settings, and then writes a static PermittedRecords query.
 */
namespace Ragtime.Dev.HistoryReg
{
  using Ragtime.Metadata;


  internal class SecurityBuilder: BackendBuilder<DevObject>
  {
    public SecurityBuilder(CsBuilder<DevObject> owner): base(owner)
    {
    }

    public override void Run()
    {
      BlankLine();
      using(Region("Безопасность"))
      {
        using(WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.Security.IAny"))
        {
          GuardMember(@_.Metadata.Security);
          // Called inside the class block, so PermittedRecords is written into the same partial
          // class.
          Records();
        }
      }
    }

    void Records()
    {
      BlankLine();
      XmlDoc("summary", "Записи, разрешенные системой безопасности");
      // With security disabled every active record is permitted; otherwise rows are filtered by
      // their LabelThumbprint.
      if(@_.Metadata.Security.Disabled)
        WriteLine($"public static IQueryable<{@_.Metadata.Name}> PermittedRecords() => Records();");
      else
        WriteLine($"public static IQueryable<{@_.Metadata.Name}> PermittedRecords() => Guard.Permitted(Records(), _ => _.LabelThumbprint);");
    }
  }
}
