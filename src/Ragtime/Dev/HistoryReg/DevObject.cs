/*
 * Connects a history register's metadata to its generators. Analysis, backend and web text come
 * from dedicated builders, and the CLI output is null. The database-tool output adds the nested
 * Last class and a HistoryRegTool-based DbTool. The register's filterable fields are computed once
 * and cached.
 */
namespace Ragtime.Dev.HistoryReg
{
  using System.Collections.Generic;
  using System.Linq;

  using Ragtime.Dev.TableLike;
  using Ragtime.Dev.TableViewer;
  using Ragtime.Metadata;

  using static Ragtime.Utils;

  public class DevObject: DevObject<HistoryReg>
  {
    Field[] _FilterFields;

    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;

    public override System.Collections.Generic.IEnumerable<(string, System.Guid, object)> GetTables() => AnalysisBuilder.GetTables(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => null;

    public override (string, System.Collections.Generic.IEnumerable<string>) GenerateDbTool(string tranId)
    {
      var builder = Helper.NewDbToolBuilder(this, Metadata, tranId);
      // Only the register's own entity gets the nested Last class; any other entity gets no
      // satellite.
      builder.ClassSatellite = e =>
      {
        if(e == Metadata)
        {
          using(builder.WriteBlock($"partial class {e.Name}"))
          {
            builder.Class(Metadata.Last);
          }
        }
      };
      builder.DbTool = e =>
      {
        if(e == Metadata)
          builder.WriteLine($"public class DbTool: global::Ragtime.Data.DbUpgrade.HistoryRegTool<{Metadata.Name}, Last> {{ }}");
      };
      return (builder.Text, builder.Dependencies);
    }

    public IEnumerable<Field> FilterFields => Cached(ref _FilterFields, () =>
    {
      // Keys are dimension fields followed by index fields, deduplicated in that order; dimensions
      // A,B with index B,C give A,B,C.
      var keys = Metadata.Dimensions.GetFieldNames().Concat(Metadata.Indexes.SelectMany(b => b.GetFieldNames())).Distinct().ToArray();
      // DistinctBy keeps the first field per name, so ToDictionary cannot fail on duplicate names.
      var fields = Metadata.Fields.DistinctBy(b => b.Name).ToDictionary(b => b.Name);
      // The dictionary indexer throws if a key names no field.
      return keys.Select(b => fields[b]).ToArray();
    });
  }
}
