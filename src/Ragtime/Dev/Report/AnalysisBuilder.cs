/*
 * Generates the analysis-side code for a report: inside the main namespace and class it writes a
 * partial class named after the report, delegates its parameters and each record to helper
 * builders, and declares one member per data source under its alias name. GetTable lazily yields a
 * (name, id, metadata) tuple for the parameters and for every table that CodeAnalyzer finds in
 * each record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ragtime.Dev.Report
{
  using Ragtime.Dev.Parameters;
  using Ragtime.Dev.TableLike;
  using Ragtime.Dev.Templating;
  using Ragtime.Metadata;
  using Ragtime.Unit;

  internal class AnalysisBuilder: Dev.BackendBuilder<DevObject>
  {
    #region Overrides
    // ****
    public AnalysisBuilder(DevObject devObject): base(devObject) { }
    public override void Run()
    {
      using(MainNamespace())
      using(MainClass())
      {
        // Attributes are written before the block opens so that they attach to the partial class
        // declared next.
        MetadataAttributes(@_.Metadata);
        using(WriteBlock($"public partial class {@_.Metadata.Name}", " {", "}"))
        {
          Helper.NewParametersAnalysisBuilder(this, @_.Metadata.Parameters)
            .Run();
          foreach(var entity in @_.Metadata.Records)
            Helper.NewTableLikeAnalysisBuilder(this, entity)
              .Run();
          foreach(var ds in @_.Metadata.DataSources)
          {
            WriteLine($"public {ds.Type} {@_.GetAliasName(ds)};");
          }
        }
      }
    }

    // ****
    public static IEnumerable<(string, Guid, object)> GetTable(Ragtime.Metadata.Report metadata, DevObject devObject)
    {
      // The parameters entry uses Guid.Empty as its id, while records pass their own Id; names
      // join the report's full name and member name with '+', such as "A.R+P".
      yield return (metadata.FullName + "+" + metadata.Parameters.Name, Guid.Empty, devObject.Metadata.Parameters);
      foreach(var i in devObject.Metadata.Records)
        foreach(var j in CodeAnalyzer.GetTables(metadata.FullName + "+" + i.Name, i.Id, i))
          yield return j;
    }
    #endregion
  }
}
