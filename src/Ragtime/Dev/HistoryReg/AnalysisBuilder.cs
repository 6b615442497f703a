/*
 * Emits code-analysis text for a history register by running the table-like analysis builder
 * inside the main namespace and class blocks.
 */
namespace Ragtime.Dev.HistoryReg
{
  using System.Collections.Generic;

  using Ragtime.Metadata;

  internal class AnalysisBuilder: BackendBuilder<DevObject>
  {
    public AnalysisBuilder(DevObject devObject): base(devObject, null)
    {
    }

    public override void Run()
    {
      using(MainNamespace())
      using(MainClass())
      {
        Helper.NewTableLikeAnalysisBuilder(this, @_.Metadata).Run();
      }
    }

    /// <summary>
    /// Yields exactly one entry: full name (empty when null), id and the metadata object itself.
    /// </summary>
    public static IEnumerable<(string, System.Guid, object)> GetTables(HistoryReg metadata)
    {
      yield return (metadata.FullName ?? "", metadata.Id, metadata);
    }
  }
}
