/*
 * Emits the code-analysis source for a config object by running the table-like analysis builder
 * inside the main namespace and class, and lists its tables through the table-like code analyzer.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;
using static Ragtime.Dev.Helper;

namespace Ragtime.Dev.Config {
  class AnalysisBuilder : BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      using (MainNamespace())
      using (MainClass()) {
        Helper.NewTableLikeAnalysisBuilder(this, _.Metadata).Run();
      }
    }

    public static IEnumerable<(string, Guid, object)> GetTable(Metadata.Config metadata) {
      return TableLike.CodeAnalyzer.GetTables(metadata.FullName, metadata.Id, metadata);
    }
  }
}
