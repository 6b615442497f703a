/*
 * Writes a nested Balance class that works as a fluent query builder. Every emitted setter calls
 * into the Ragtime.AccReg.Balance base and returns this, so calls can be chained before Run.
 * AtStart and AtEnd set the period, and one pair of filter methods is written per dimension field.
 * The Run override adds loading of related balance-record fields.
 */
namespace Ragtime.Dev.AccReg {
  using Ragtime.Metadata;

  internal class BalanceBuilder: BackendBuilder<DevObject> {
    public BalanceBuilder(CsBuilder<DevObject> owner): base(owner) { }
    public override void Run() {
      BlankLine();
      using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}")) {
        XmlDoc("summary", "Класс для вычисления значения остатков");
        using(WriteBlock($"public class Balance: Ragtime.AccReg.Balance<{_.Metadata.Name}, BalanceRecord>", " {", "}")) {
          AtStart(); AtEnd(); Filter(); _Run();
        }
      }
    }

    void AtStart() {
      BlankLine();
      WriteLine($@"
        /// <summary>Задаем дату, остатки на начало которой надо вычислить. value==null указывает, что надо вычислить остатки по всем записям</summary>
        public Balance AtStart(DateTime? value) {{ 
          base.Period(value); 
          return this; 
        }}
      ");
    }

    void AtEnd() {
      BlankLine();
      // AtEnd(d) passes d incremented by the period field's granularity to the same base.Period
      // call that AtStart uses. It is therefore equivalent to AtStart of that next step. Passing
      // null, or calling the parameterless AtEnd, covers all records.
      WriteLine($@"
        /// <summary>Задаем дату, остатки на конец которой (с учетем детальности) надо вычислить. value==null указывает, что надо вычислить остатки по всем записям</summary>
        public Balance AtEnd(DateTime? value) {{
          if(value != null) 
            value = value.Value.Increment(Ragtime.DateGranularity.{_.Metadata.PeriodField.Rules.Granularity});
          base.Period(value);
          return this;
        }}
        /// <summary>Указываем, что остатки надо вычислить по всем имеющимся записям</summary>
        public Balance AtEnd() {{
          base.Period(null);
          return this;
        }}
      ");
    }

    void Filter() {
      // For each dimension, two overloads are written: a scalar using the nullable type, and a
      // list whose elements are boxed into an object array. Both pass the field name as the filter
      // key.
      foreach(Field field in _.Metadata.Dimensions.GetFields()) {
        BlankLine();
        WriteLine($@"
          /// <summary>Задаем значение фильтра (скаляр)</summary>
          public Balance {field.Name}({NullableTypeName(field)} value) {{
            base.Filter(`{field.Name}`, value); 
            return this; 
          }}
          /// <summary>Задаем значение фильтра (список значений)</summary>
          public Balance {field.Name}(IEnumerable<{field.Type}> value) {{
            base.Filter(`{field.Name}`, value.Select(_ => (object)_).ToArray());
            return this;
          }}
        ");
      }
    }

    void _Run() {
      BlankLine();
      // The LoadWith calls generated for the BalanceRecord fields are appended to base.Run(), and
      // the result is cast back with as.
      WriteLine($@"
        public override ITable<BalanceRecord> Run() =>
          base.Run()
          {LoadWith(_.Metadata.BalanceRecord.Fields)}
          as global::LinqToDB.ITable<BalanceRecord>
          ;
      ");
    }
  }
}
