/*
 * Produces a trait's code-analysis source by running the table-like analysis builder inside the
 * main namespace and class, and reports the trait's tables through the shared table-like analyzer.
 */
using System;
using System.Collections.Generic;

using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  class AnalysisBuilder: BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      using (MainNamespace()) {
        using (MainClass()) {
          Helper.NewTableLikeAnalysisBuilder<DevObject>(this, _.Metadata).Run();
        }
      }
    }

    public static IEnumerable<(string, Guid, object)> GetTables(Ragtime.Metadata.Trait metadata) {
      foreach (var r in Dev.TableLike.CodeAnalyzer.GetTables(metadata.FullName, metadata.Id, metadata))
        yield return r;
    }
  }
}
