/*
 * Holds the data-class generators, plus the analysis and CLI builders for cross-filter dashboards.
 * The data-class DevObject maps each output to a builder. When the metadata extends another type,
 * it exposes the type of the compiled BaseΞ field as an alias, which BaseType reads back. The
 * data-class web builder sets table viewers and lookup forms not to use server data. The dashboard
 * analysis builder lists the Parameters type and the Record's tables under "+" names nested in the
 * dashboard class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.RuleSet;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;
using static Ragtime.Dev.Helper;
using static Ragtime.Utils;
using L = Ragtime.Dev.Lib;
using Req = System.Runtime.CompilerServices.FormattableStringFactory;

namespace Ragtime.Dev.DataClass {
  public class DevObject : Dev.DevObject<Metadata.DataClass> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;

    public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTable(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => new CliFileBuilder(this).Text;

    public override (string, IEnumerable<string>) GenerateDbTool(string tranId) {
      var builder = Helper.NewDbToolBuilder(this, Metadata, tranId);
      return (builder.Text, builder.Dependencies);
    }

    public override IEnumerable<(string, INamedTypeSymbol)> GetAliases() {
      if(Metadata.Extends != null) {
        // The entity type is read from the project's compilation, so the alias needs compiled code
        // that contains a BaseΞ field. Without Extends, nothing is yielded.
        var type = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName);
        var fieldName = "BaseΞ";
        var field = type.GetMembers(fieldName).OfType<IFieldSymbol>().FirstOrDefault();
        var namedType = (field.Type as INamedTypeSymbol);
        yield return (fieldName, namedType);
      }
    }

    /// <summary>
    /// Relies on the BaseΞ alias, which GetAliases yields only when Extends is set.
    /// </summary>
    public TypeInfo BaseType() => TypeInfo.Create(CodeInfo.Aliases["BaseΞ"]);
  }

  class WebFileBuilder : WebBuilder<DevObject> {
    public WebFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();
      Header();
      // Internal data classes get only the preamble and header, with no metadata or model code.
      if(_.Metadata.Internal) return;

      GetMetadata();

      Helper.NewTableLikeBuilder(this, _.Metadata, builder => {
        builder.TableViewer = entity => Helper.NewTableViewerBuilder(this, b => {
          b.Entity = entity;
          // Both the table viewer and the lookup form are set not to use server-side data.
          b.Data.ServerSide = false;
        });

        builder.LookupForm = entity => {
          var b = Helper.NewLookupFormBuilder(this, entity);
          b.UseServerData = false;
          return b;
        };
      }).Run();
    }
  }
}

namespace Ragtime.Dev.CrossFilterDashboard {
  class AnalysisBuilder : BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      using (MainNamespace()) 
      using (MainClass()) {
        MetadataAttributes(_.Metadata);

        using(WriteBlock($"public partial class {_.Metadata.Name}", " {", "}")) {
          Helper.NewParametersAnalysisBuilder(this, this._.Metadata.Parameters).Run();
          Helper.NewTableLikeAnalysisBuilder(this, _.Metadata.Record).Run();
        }
      }
    }

    public static IEnumerable<(string, Guid, object)> GetTable(Metadata.CrossFilterDashboard metadata, DevObject devObject) {
      // Parameters gets an empty Guid and a "+" nested-type name such as Ns.Dash+Params, matching
      // the Parameters class emitted inside the dashboard class.
      yield return (metadata.FullName + "+" + metadata.Parameters.Name, Guid.Empty, devObject.Metadata.Parameters);

      var record = metadata.Record;
      foreach(var x in TableLike.CodeAnalyzer.GetTables(metadata.FullName + "+" + record.Name, record.Id, record))
        yield return x;

    }
  }

  internal class CliFileBuilder : CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();

      using(MainNamespace()) { }
    }
  }
}
