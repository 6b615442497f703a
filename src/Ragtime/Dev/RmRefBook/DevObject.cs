/*
 * Binds reference-book metadata to its generators. Each generating method creates a new builder
 * over this object and returns its Text. GetTables yields the book and, when it is date-dependent,
 * its DateDep table.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Dev.RmRefBook {
    public class DevObject : DevObject<global::Ragtime.Metadata.RmRefBook> {
        #region Public Methods

        public override string PrepareCodeAnalisys() =>
            new AnalysisBuilder(this).Text
            ;

        public override IEnumerable<ValueTuple<string, Guid, object>> GetTables() =>
            AnalysisBuilder.GetTables(Metadata);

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
