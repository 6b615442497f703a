/*
 * Produces the code-analysis text for an information register by writing the table-like analysis
 * inside the main namespace and class, and lists its single table for callers that enumerate
 * tables.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Dev.InfoReg {
  class AnalysisBuilder: BackendBuilder<DevObject> {
    public AnalysisBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run() {
      using(MainNamespace()) {
        using(MainClass()) {
          Helper.NewTableLikeAnalysisBuilder(this, @_.Metadata).Run();
        }
      }
    }
    public static IEnumerable<(string FullName, Guid Id, object Record)> GetTables(Metadata.InfoReg metadata) {
      // A missing full name becomes an empty string, and the metadata object itself is passed on
      // as the record.
      yield return (FullName: metadata.FullName ?? "", Id: metadata.Id, Record: metadata);
    }
  }
}
