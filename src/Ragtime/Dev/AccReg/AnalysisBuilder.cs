/*
 * Generates analysis source text for an accumulation register by running the shared table-like
 * analysis builder inside the main namespace and class, and reports the register as its single
 * table.
 */
namespace Ragtime.Dev.AccReg {
  using System;
  using Ragtime.Metadata;

  class AnalysisBuilder: BackendBuilder<DevObject> {

    public override void Run() {
      using(MainNamespace())
      using(MainClass())
        Helper.NewTableLikeAnalysisBuilder(this, _.Metadata).Run();
    }
    
    public AnalysisBuilder(DevObject devObject): base(devObject, null) {}

    public static System.Collections.Generic.IEnumerable<(string,Guid,object)> GetTables(Ragtime.Metadata.AccReg metadata) {
      // A null FullName becomes an empty string, and the metadata object itself travels as the
      // third element.
      yield return (metadata.FullName??"",  metadata.Id, metadata);
    }

  }

}
