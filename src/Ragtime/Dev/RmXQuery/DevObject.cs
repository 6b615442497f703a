/*
 * Connects RmXQuery metadata to its code generators: each override builds the matching builder
 * over this object and returns its Text, and table listing is delegated to
 * AnalysisBuilder.GetTable.
 */
using static System.Environment;

namespace Ragtime.Dev.RmXQuery
{
    public class DevObject: Dev.DevObject<Metadata.RmXQuery>
    {
        public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
        public override System.Collections.Generic.IEnumerable<(string, System.Guid, object)> GetTables() => AnalysisBuilder.GetTable(Metadata);

        protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

        protected override string GenerateWeb() => new WebFileBuilder(this).Text;

        public override string GenerateCli() => new CliFileBuilder(this).Text;
    }
}
