/*
 * Connects cross-filter dashboard metadata to its generators, and each override creates a new
 * builder and returns its text. Table listing also passes this object so the Parameters metadata
 * can be returned with the tables.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Ragtime.Metadata;

namespace Ragtime.Dev.CrossFilterDashboard {
  public class DevObject : Dev.DevObject<Metadata.CrossFilterDashboard> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;

    public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTable(Metadata, this);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => new CliFileBuilder(this).Text;
  }
}
