/*
 * Connects data-port metadata to its generators. Each override builds the matching builder over
 * this object and returns its Text, and GetTables delegates to the analysis builder.
 */
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataPort
{
    public class DevObject: Ragtime.Dev.DevObject<Ragtime.Metadata.DataPort>
    {
        public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
        public override System.Collections.Generic.IEnumerable<(string, System.Guid, object)> GetTables() =>
            AnalysisBuilder.GetTables(this.Metadata);

        protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

        protected override string GenerateWeb() => new WebFileBuilder(this).Text;

        public override string GenerateCli() => new CliFileBuilder(this).Text;

    }
}
