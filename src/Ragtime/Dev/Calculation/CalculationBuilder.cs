/*
 * Emits C# source text that adds calculated-field support to an entity's partial class. Nothing is
 * written unless some field is calculated; otherwise one region gets a top-level Calculation
 * record wrapping the entity, a nested Calculation record per table part, an init hook wired to
 * OnCalculate, and optionally a data service. Every record gets a typed getter plus a static
 * Property descriptor per field, collected into a static index set that backs HasProperty.
 */
namespace Ragtime.Dev.Calculation {
  using System;
  using System.Linq;
  using Ragtime.Metadata;
  using static System.FormattableString;

  public class CalculationBuilder<T>: BackendBuilder<T> where T: DevObject {

    public CalculationBuilder(CsBuilder<T> owner): base(owner) {}

    public bool EmitDataService = true;

    public ITableLike Entity => _.Metadata as ITableLike;

    public System.Collections.Generic.IEnumerable<TablePart> TableParts => Entity.Children.OfType<TablePart>();

    public override void Run() {
      // Only GetFields(false) is checked; if no field there is calculated, no region is written at
      // all.
      if (!_.Metadata.GetFields(false).Any(b => b.IsCalculated))
        return;
      BlankLine();
      using(Region("Технология: Вычисляемые поля")) {
        using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}")) {

          TopLevel();

          // Each table part gets its own Calculation class nested in the table part's partial
          // class.
          foreach(var i in TableParts)
            TablePart(i);

          Init();

          // EmitDataService starts true; setting it false omits the Calculate service class.
          if (EmitDataService) 
            DataService();

        }
      }
    }

    void TopLevel() {
      // Materialized once because the template walks the table parts three times: child record
      // construction, the readonly list fields, and the Tables map.
      var tableParts = TableParts.ToArray();
      WriteLine($@"
        public partial class Calculation: Ragtime.Calculation.Record {{
          private {_.Metadata.Name} _Value;
          public Calculation({_.Metadata.Name} value): base(`{_.Metadata.Id}`) {{
            _Value = value;
            {LINES(tableParts,tablePart => $"{tablePart.NamePlural} = _Value.{tablePart.NamePlural}.Select(_ => new {_.Metadata.FullName}.{tablePart.Name}.Calculation(this, _)).ToArray();")}
          }}
          {DO(() => Fields("", Entity.Fields))}
          {LINES(tableParts, tablePart => $"public readonly IReadOnlyList<{_.Metadata.FullName}.{tablePart.Name}.Calculation> {tablePart.NamePlural};")}
          protected override Ragtime.Calculation.ITables Tables => _Tables;
          private static Ragtime.Calculation.ITables _Tables = new Ragtime.Calculation.Tables() {{
            {LINES(tableParts, tablePart => $"{{ `{tablePart.NamePlural}`, new Ragtime.Calculation.Table() {{ Rows = r => (r as Calculation).{tablePart.NamePlural}, CreateRow = o => new {tablePart.Name}.Calculation(o as Calculation, null) }} }},")}
          }};
          protected override Ragtime.Calculation.Record GetProbe() => new Calculation(new {_.Metadata.Name}());
        }}
      ");
    }

    void TablePart(TablePart tablePart) {
      BlankLine();
      // OwnerRef gets no calculation property in table part records.
      var fields = tablePart.Fields.Where(b => b.Name != "OwnerRef");
      // A table part record takes its calculator from the owner, or null without one, and a null
      // value is replaced by a new row; CreateRow in the top-level Tables map relies on this by
      // passing null.
      WriteLine($@"
        partial class {tablePart.Name} {{
          public partial class Calculation: Ragtime.Calculation.Record {{
            private {tablePart.Name} _Value;
            public Calculation({_.Metadata.FullName}.Calculation owner, {tablePart.Name} value): base(owner?.Calculator) {{
              Owner = owner;
              _Value = value ?? new {tablePart.Name}();
            }}
            public readonly {_.Metadata.FullName}.Calculation Owner;
            protected override Ragtime.Calculation.Record GetProbe() => null;
            {DO(() => Fields(tablePart.NamePlural + ".", fields))}
          }}
        }}
      ");
    }

    /// <summary>
    /// After the per-field members come the Properties list and the _Index set; a reference field
    /// adds two descriptors to the index, its key field and its ColName object.
    /// </summary>
    void Fields(string pathPrefix, System.Collections.Generic.IEnumerable<Field> fields) {
      foreach(var i in fields)
        Field(pathPrefix, i);
      BlankLine();
      WriteLine($@"
        protected override Ragtime.Calculation.IProperties Properties => Ragtime.Utils.Cached(ref _Properties, () => new Ragtime.Calculation.Properties(_Index));
        private static Ragtime.Calculation.Properties _Properties;
        protected override bool HasProperty(Ragtime.Calculation.Property p) => _Index.Contains(p);
        private static HashSet<Ragtime.Calculation.Property> _Index = new HashSet<Ragtime.Calculation.Property>() {{
          {LINES(fields, field => $@"
            _{field.Name}Property,
            {IF(field.IsReference, () => $"_{field.ColName}Property,")}
          ")}
        }};
      ");
    }

    void Field(string pathPrefix, Field field) {
      BlankLine();
      WriteLine($@"public {field.Type} {field.Name} => base.GetValue(_{field.Name}Property);");
      // Only calculated fields get a setter writing back into _Value and an expression; others
      // pass null for both. For example a calculated Amount with expression Price*Qty yields (r,v)
      // => r._Value.Amount = v and the text Price*Qty as the expression argument.
      string setter = (field.IsCalculated? $"(r,v) => r._Value.{field.Name} = v": "null");
      string expression = (field.IsCalculated? $"{field.Expression}": "null");
      WriteLine($@"private static Ragtime.Calculation.Property<Calculation, {field.Type}> _{field.Name}Property = new Ragtime.Calculation.Property<Calculation, {field.Type}>(`{field.Name}`, `{pathPrefix+field.Name}`, `{field.IsStored}`, r => r._Value.{field.Name}, {setter}, {expression});");
      // Non-reference fields stop here; references also get an object getter and descriptor keyed
      // by ColName.
      if(!field.IsReference)
        return;
      var refToType = field.RefTo.TargetType.FullName;
      WriteLine($@"public {refToType} {field.ColName} => base.GetReferenceValue(_{field.Name}Property, _{field.ColName}Property);");
      string creator = $"r => new {refToType}()";
      // Variable references use a creator that returns null instead of constructing refToType.
      if (field.IsVarReference)
        creator = "r => null";
      // The object descriptor is always marked not stored; when calculated it gets a no-op setter
      // and uses the value's object as its expression, otherwise both are null.
      if (field.IsCalculated)
        WriteLine($@"private static Ragtime.Calculation.Property<Calculation, {refToType}> _{field.ColName}Property = new Ragtime.Calculation.Property<Calculation, {refToType}>(`{field.Name}`, `{pathPrefix+field.Name}`, false, r => r._Value.{field.ColName}, (r,v) => {{}}, r => r._Value.{field.ColName}, {creator} );");
      else
        WriteLine($@"private static Ragtime.Calculation.Property<Calculation, {refToType}> _{field.ColName}Property = new Ragtime.Calculation.Property<Calculation, {refToType}>(`{field.Name}`, `{pathPrefix+field.Name}`, false, r => r._Value.{field.ColName}, null, null, {creator});");
    }

    /// <summary>
    /// The Init-marked method subscribes OnCalculate: it builds a Calculation over the entity,
    /// invalidates the given sources, calculates, and hands the calculator's source paths to
    /// setResult.
    /// </summary>
    void Init() {
      BlankLine();
      WriteLine($@"
        [global::Ragtime.Runtime.Init]
        private static void ΞCalculationInitΞ() {{
          OnCalculate += (entity,sources,setResult) =>  setResult(new Calculation(entity).Invalidate(sources).Calculate().Calculator.SourcePathes);
        }}
      ");
    }

    /// <summary>
    /// The service method reads the entity and a sources array from the call, runs Calculate, and
    /// sends back both the result and the changed entity.
    /// </summary>
    void DataService() {
      BlankLine();
      WriteLine($@"
        [Ragtime.DataService.Service(`{_.Metadata.FullName}`)]
        private class ΞCalculationDataServiceΞ {{
          [Ragtime.DataService.Method]
          private static void Calculate(Ragtime.DataService.Call call) {{
            var @this = call.GetThis<{_.Metadata.FullName}>();
            var sources = call.TryGetParam<string[]>(""sources"");
            var result = @this.Calculate(sources);
            call.SetResult(result);
            call.SetThis(@this);
          }}
        }}
      ");
    }

  }

}
