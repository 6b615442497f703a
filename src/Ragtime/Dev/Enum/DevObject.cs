/*
 * Maps each generation step for an enum to its builder and returns the builder's text. The
 * database tool step returns that text with null as its second item.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;
namespace Ragtime.Dev.Enum {
  public class DevObject: Dev.DevObject<Metadata.Enum> {
    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;
    protected override string GenerateWeb() => new WebFileBuilder(this).Text;
    public override string GenerateCli() => new CliFileBuilder(this).Text;
    public override (string, IEnumerable<string>) GenerateDbTool(string tranId) => (new DbToolBuilder(this, tranId).Text, null);
  }
}
