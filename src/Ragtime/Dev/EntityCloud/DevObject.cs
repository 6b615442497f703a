/*
 * Development-time object for an entity cloud that picks the builder for each generated output and
 * builds the cloud's manifest entry. GetAliases looks up the compiled entity type and reads the
 * types of its SeedΞ and PartΞ<name> fields. These are the fields the analysis builder declares.
 * SeedType and PartType later fetch those types from CodeInfo.Aliases under the same keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using System.Linq;
namespace Ragtime.Dev.EntityCloud {
  public class DevObject: Dev.DevObject<Metadata.EntityCloud> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
    public override IEnumerable<(string, INamedTypeSymbol)> GetAliases()
    {
      var entityType = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName);
      // The field must exist in the compiled type. Otherwise FirstOrDefault yields null and
      // reading its Type throws.
      var seedField = entityType.GetMembers("SeedΞ").OfType<IFieldSymbol>().FirstOrDefault();
      yield return ("SeedΞ", seedField.Type as INamedTypeSymbol);
      foreach (var part in Metadata.Parts) {
        var partField = entityType.GetMembers("PartΞ"+part.Name).OfType<IFieldSymbol>().FirstOrDefault();
        yield return ("PartΞ" + part.Name, partField.Type as INamedTypeSymbol);
      }
    }
    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;
    protected override string GenerateWeb() => new WebFileBuilder(this).Text;
    public override string GenerateCli() => new CliFileBuilder(this).Text;
    public override Unit.Manifest GenerateManifest()
    {
      var it = base.GenerateManifest();
      // The manifest gets exactly one entity-cloud entry, which replaces whatever array the base
      // manifest held.
      it.EntityClouds = new Unit.EntityCloud[]{new Unit.EntityCloud{ 
        TypeId = Metadata.Id,
        Caption = Metadata.Ui.Caption,
        SeedTypeId = SeedType().MetadataId,
        FormPath = Metadata.FullName
      }};
      return it;
    }
    public TypeInfo SeedType() => TypeInfo.Create(CodeInfo.Aliases["SeedΞ"]);
    public TypeInfo PartType(Ragtime.Metadata.CloudPart p) => TypeInfo.Create(CodeInfo.Aliases["PartΞ"+p.Name]);
  }
}
