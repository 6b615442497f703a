/*
 * Connects report metadata to its analysis, backend, web and command-line builders, building new
 * text on each call. Data source types go round a loop: the analysis builder emits one field per
 * data source, named by GetAliasName. GetAliases reads those fields back from the compiled entity
 * type, and SetCodeInfo gives each data source the type stored under the same alias. The manifest
 * lists the report and, when the template file exists, also a resource reference to it.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Ragtime.Dev.Report
{
  using Ragtime.Metadata;
  using Ragtime.Unit;

  /// <summary>
  /// Report-specific code generation, analysis tables, aliases and manifest entry.
  /// </summary>
  public class DevObject: DevObject<Ragtime.Metadata.Report>
  {
    #region Overrides
    // ****
    public override string PrepareCodeAnalisys()
    {
      return (new AnalysisBuilder(this)).Text;
    }

    // ****
    public override IEnumerable<(string, Guid, object)> GetTables()
    {
      return AnalysisBuilder.GetTable(Metadata, this);
    }

    // ****
    protected override string GenerateBackend() => (new BackendFileBuilder(this)).Text;
    protected override string GenerateWeb() => (new WebFileBuilder(this)).Text;
    // ****
    public override string GenerateCli() => (new CliFileBuilder(this)).Text;

    // ****
    public override IEnumerable<(string, INamedTypeSymbol)> GetAliases()
    {
      var entity = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName);
      foreach(var ds in Metadata.DataSources)
      {
        // The "N" format gives 32 hex digits without hyphens, so "_" plus those digits is a valid
        // identifier and matches the field name the analysis builder emitted.
        var alias = GetAliasName(ds);
        // A missing field yields a null type rather than an exception; a missing entity type
        // throws on GetMembers.
        var type = entity.GetMembers(alias).OfType<IFieldSymbol>().FirstOrDefault()?.Type as INamedTypeSymbol;
        yield return (alias, type);
      }
    }

    protected override void SetCodeInfo()
    {
      base.SetCodeInfo();
      // Runs after base.SetCodeInfo; each data source's type is looked up in CodeInfo.Aliases
      // under the same alias key that GetAliases yields.
      foreach(var ds in Metadata.DataSources)
        ((IHasType)ds).SetType(TypeInfo.Create(CodeInfo.Aliases[GetAliasName(ds)]));
    }

    // ****
    public string GetAliasName(DataSource dataSource) => "_" + dataSource.Id.ToString("N");

    // ****
    public override Manifest GenerateManifest()
    {
      var m = base.GenerateManifest();
      // Assigning a new array leaves exactly one report entry, replacing any Reports value the
      // base manifest set.
      m.Reports = new[]
      {
        new Ragtime.Unit.Report {
          Group        = Metadata.Group,
          FullName     = Metadata.FullName,
          Title        = Metadata.Ui.Caption,
          TemplatePath = TemplateFilePath
        }
      };
      // The metadata file path with its extension swapped for ".frx".
      var p = TemplateFilePath;
      // A resource reference is added only when the template exists; otherwise the manifest still
      // lists the report with its template path.
      if(System.IO.File.Exists(p))
        m.ResourceRefs = new[] {
          new ResourceRef {
            ClassName  = Metadata.FullName,
            MemberName = "Template",
            FilePath   = p,
            Date       = Project.GetFileDate(p),
            Length     = (int)new FileInfo(p).Length
          }
        };
      return m;
    }

    // ****
    public string TemplateFilePath => Path.ChangeExtension(((IMetadataObjectBase)Metadata).FileName, ".frx");
    #endregion
  }
}
