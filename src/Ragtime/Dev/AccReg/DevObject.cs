/*
 * Binds an accumulation register's metadata to its code generators: each generation entry point
 * creates a fresh builder and returns its Text. The DB tool output also adds a partial class
 * holding the totals record and a DbTool class bound to that record type. Two field lists,
 * FilterFields and AggFields, are built on demand and kept in backing arrays through Utils.Cached.
 */
namespace Ragtime.Dev.AccReg {
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using Ragtime;
  using Ragtime.Metadata;

  public class DevObject: Ragtime.Dev.DevObject<Ragtime.Metadata.AccReg> {

    Field[] _FilterFields;

    Field[] _AggFields;

    public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
  
    public override System.Collections.Generic.IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTables(Metadata);

    protected override string GenerateBackend() => new BackendFileBuilder(this).Text;

    protected override string GenerateWeb() => new WebFileBuilder(this).Text;

    public override string GenerateCli() => new CliFileBuilder(this).Text;

    public override (string,IEnumerable<string>) GenerateDbTool(string tranId) {
      var builder = Helper.NewDbToolBuilder(this, Metadata, tranId);
      // Both callbacks add output only when the element is the register itself; any other element
      // gets nothing extra.
      builder.ClassSatellite = e => {
        if(e == Metadata)
          using(builder.WriteBlock($"partial class {e.Name}", " {", "}"))
            builder.Class(Metadata.TotalsRecord);
      };
      builder.DbTool = e => {
        if(e == Metadata)
          builder.WriteLine($"public class DbTool: global::Ragtime.Data.DbUpgrade.AccRegTool<{Metadata.Name}, TotalsRecord> {{ }}");
      };
      return (builder.Text, builder.Dependencies);
    }

    public IEnumerable<Field> FilterFields => Utils.Cached(ref _FilterFields, () => {
      // Dimension field names come first, then index field names; Distinct keeps a name that
      // occurs in both only at its first position.
      var fieldNames = Metadata.Dimensions.GetFieldNames().Concat(Metadata.Indexes.SelectMany(b => b.GetFieldNames())).Distinct().ToArray();
      // Fields are deduplicated by name, keeping the first, so building the dictionary cannot fail
      // on duplicate names; a dimension or index name absent from Fields makes the lookup below
      // throw KeyNotFoundException.
      var fields = Metadata.Fields.DistinctBy(b => b.Name).ToDictionary(b => b.Name);
      return fieldNames.Select(b => fields[b]).ToArray();
    });

    public IEnumerable<Field> AggFields => Utils.Cached(ref _AggFields, () =>  {
      // Each Prepend goes before the previous ones, so the order is Comment, ItemType, Period,
      // dimensions, then user fields that are neither dimension nor measure fields.
      var result = Metadata.Dimensions.GetFields().Prepend(Metadata.PeriodField).Prepend(Metadata.ItemTypeField).Prepend(Metadata.CommentField).Concat(Metadata.UserFields.Where(f => !Metadata.IsDimensionField(f.Name) && !Metadata.IsMeasureField(f.Name)));
      if(Metadata.UseTransitionRef)
        result = result.Prepend(Metadata.TransitionRefField);
      return result.ToArray();
    });

  }

}
