/*
 * Generates backend source for a history register. It writes a preamble. Inside the main namespace
 * and class it writes the register's table-like code, a partial class holding the Last record, and
 * the security, API and assistant sections. Table-viewer support follows outside the class.
 */
namespace Ragtime.Dev.HistoryReg
{
  using System;
  using System.Linq;

  using Ragtime.Dev.TableLike;
  using Ragtime.Dev.TableViewer;
  using Ragtime.Metadata;

  using static Ragtime.Utils;

  internal class BackendFileBuilder: Dev.BackendBuilder<DevObject>
  {
    public BackendFileBuilder(DevObject devObject): base(devObject, null)
    {
    }

    public override void Run()
    {
      Preamble();

      using(MainNamespace())
      using(MainClass())
      {
        Helper.NewTableLikeBuilder(this, @_.Metadata).Run();
        using(WriteBlock($"public partial class {@_.Metadata.Name}"))
        {
          LastRecord();
        }

        new SecurityBuilder(this).Run();
        new ApiBuilder(this).Run();

        new AssistentBuilder(this).Run();
      }

      TableViewerSupport();
    }

    void LastRecord()
    {
      var tb = Helper.NewTableLikeBuilder(this, @_.Metadata.Last);
      // Both predicates return true for any argument, so the Last record always gets metadata and
      // table methods.
      tb.EmitMetadata = _ => true;
      tb.EmitTableMethods = _ => true;
      tb.Run();
    }

    void TableViewerSupport()
    {
      var tb = Helper.NewTableViewerBuilder(this, @_.Metadata);
      tb.DoGetRecords = DoGetRecords(@_.Metadata.FullName);
      // Node records reuse the same emitter, so both write the PermittedRecords call.
      tb.DoGetNodeRecords = tb.DoGetRecords;
      tb.Run();
    }

    Action DoGetRecords(string fullName)
    {
      return () =>
      {
        WriteLine($"var records = global::{fullName}.PermittedRecords();");
      };
    }
  }
}
