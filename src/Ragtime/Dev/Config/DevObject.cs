/*
 * Connects config metadata to its generators. Each override builds a new builder and returns its
 * text, and the analysis tables come from AnalysisBuilder. DbTool output pairs the generated text
 * with the builder's dependencies for the given transaction id.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;

namespace Ragtime.Dev.Config {
  public class DevObject : Dev.DevObject<Metadata.Config> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;

    public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTable(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => new CliFileBuilder(this).Text;

    public override (string, IEnumerable<string>) GenerateDbTool(string tranId) {
      var builder = Helper.NewDbToolBuilder(this, Metadata, tranId);
      return (builder.Text, builder.Dependencies);
    }
  }
}
