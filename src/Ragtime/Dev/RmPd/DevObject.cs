/*
 * Binds RmPd metadata to its generators. Each generating method creates a new builder over this
 * object and returns its Text. GetTables delegates to AnalysisBuilder.GetTable, which yields the
 * tables derived from the metadata's root table.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.Dev.RmPd {
    public class DevObject : DevObject<global::Ragtime.Metadata.RmPd> {
        #region Public Methods

        public override string PrepareCodeAnalisys() =>
            new AnalysisBuilder(this).Text
            ;

        public override IEnumerable<ValueTuple<string, Guid, object>> GetTables() =>
            AnalysisBuilder.GetTable(Metadata);

        protected override string GenerateBackend() =>
            new BackendFileBuilder(this).Text;

        protected override string GenerateWeb() =>
            new WebFileBuilder(this).Text
            ;

        public override string GenerateCli() =>
            new CliFileBuilder(this).Text
            ;

        #endregion
    }
}
