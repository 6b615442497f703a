/*
 * Generates the backend C# for a cross-filter dashboard: a partial class holding the metadata
 * members, the Parameters type and the Record table-like type. It also writes a data service class
 * outside the main namespace. The service's GetData reads the "parameters" argument, creates the
 * dashboard class, calls its GetData and sets the resulting Record array as the call result.
 */
using Ragtime.Dev.Templating;
using L = Ragtime.Dev.Lib;
using static Ragtime.Utils;
using static Ragtime.Dev.Helper;
using Req = System.Runtime.CompilerServices.FormattableStringFactory;
using Utils = Ragtime.Utils;

namespace Ragtime.Dev.CrossFilterDashboard {
  class BackendFileBuilder : BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();

      using(MainNamespace())
      using(MainClass()) {
        DashboardClass();
      }

      // The data service is written after the main namespace closes, in its own private namespace,
      // so it refers to the dashboard by its global full name.
      DataService();
    }

    void DashboardClass() {
      BlankLine(2);
      XmlDoc(_.Metadata.Doc);
      GeneratedCodeAttribute();
      MetadataAttributes(_.Metadata);

      using(WriteBlock($"public partial class {_.Metadata.Name}", " {", "}")) {
        MetadataMembers(_.Metadata);
        this.Parameters();
        this.Record();
      }
    }

    void DataService() {
      BlankLine(2);
      using(PrivateNamespace("DataService")) {
        WriteLine($"[Ragtime.DataService.Service(\"Ragtime.Analysis.CrossFilterDashboard.{_.Metadata.Id}\")]");
        // Format "N" writes the Id as 32 hex digits without hyphens, so the class name is a valid
        // identifier.
        using(WriteBlock($"internal static partial class _{_.Metadata.Id.ToString("N")}_DataService", " {", "}")) {
          WriteLine($"[Ragtime.DataService.Method]");
          using(WriteBlock($"private static void GetData(Ragtime.DataService.Call call)", " {", "}")) {
            WriteLine($"var parameters = call.GetParam<global::{_.Metadata.FullName}.Parameters>(\"parameters\");");
            WriteLine($"var cls = new global::{_.Metadata.FullName}();");
            WriteLine($"global::{_.Metadata.FullName}.Record[] data = cls.GetData(parameters);");
            WriteLine($"call.SetResult(data);");
          }
        }
      }
    }

    void Parameters() {
      var builder = Helper.NewParametersBuilder(this, _.Metadata.Parameters);
      builder.TraceRequested = true;
      builder.Run();
    }

    void Record() => Helper.NewTableLikeBuilder(this, _.Metadata.Record).Run();
  }
}
