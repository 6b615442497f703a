/*
 * Connects an information-register DevObject to its generators. Each override builds a fresh
 * builder and returns its text, and the database tool also returns the builder's dependency list.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Dev.InfoReg {
  public class DevObject: Ragtime.Dev.DevObject<Metadata.InfoReg> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
    public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTables(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;
    protected override string GenerateWeb() => new WebFileBuilder(this).Text;
    public override string GenerateCli() => new CliFileBuilder(this).Text;

    /// <summary>
    /// The transaction id is passed straight to the DB tool builder, and the result pairs the
    /// generated text with its dependencies.
    /// </summary>
    public override (string, IEnumerable<string>) GenerateDbTool(string tranId) {
      var builder = Helper.NewDbToolBuilder(this, Metadata, tranId);
      return (builder.Text, builder.Dependencies);
    }
  }
}
