/*
 * Routes each generation step for a trait to its builder and returns that builder's Text; the
 * DbTool step also returns the builder's dependencies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;

using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  public class DevObject: Ragtime.Dev.DevObject<Metadata.Trait> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;

    public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTables(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => new CliFileBuilder(this).Text;

    public override (string, IEnumerable<string>) GenerateDbTool(string tranId) {
      var builder = new DbToolBuilder(this, tranId);
      return (builder.Text, builder.Dependencies);
    }

    /// <summary>
    /// Looks up the entity type in the compilation and yields the type of its Owner property under
    /// the alias "OwnerTypeΞ".
    /// </summary>
    public override IEnumerable<(string, INamedTypeSymbol)> GetAliases() {
      var entityType = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName);
      var ownerProp = entityType.GetMembers("Owner").OfType<IPropertySymbol>().FirstOrDefault();
      var ownerType = ownerProp.Type as INamedTypeSymbol;
      yield return ("OwnerTypeΞ", ownerType);
    }

    /// <summary>
    /// Reads back the alias that GetAliases yields, so CodeInfo.Aliases must already hold that
    /// entry.
    /// </summary>
    public TypeInfo OwnerType() => TypeInfo.Create(CodeInfo.Aliases["OwnerTypeΞ"]);

  }
}
