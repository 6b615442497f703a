/*
 * Emits a nested Turnover class into the generated C# for an accumulation register. The class
 * derives from Ragtime.AccReg.Turnover, with the register class and its TurnoverRecord as type
 * arguments. Run writes its members in a fixed order: period start, two ways to set the period
 * end, a pair of filter methods per dimension, and the Run override. Every emitted setter returns
 * this, so calls can be chained.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Ragtime;
using Ragtime.Dev;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;
using Ragtime.Dev.Forms;
using Ragtime.Dev.TableViewer;

namespace Ragtime.Dev.AccReg
{
  class TurnoverBuilder: BackendBuilder<DevObject>
  {
    public TurnoverBuilder(CsBuilder<DevObject> owner) : base(owner) { }

    public override void Run()
    {
      BlankLine();
      // The outer block reopens the register as a partial class, so the nested Turnover lives
      // inside it and can name the register class in its base type.
      using(WriteBlock($"partial class {@_.Metadata.Name}", " {", "}"))
      {
        XmlDoc("summary", "Класс для вычисления значения оборотов");

        using(WriteBlock($"public class Turnover: Ragtime.AccReg.Turnover<{@_.Metadata.Name}, TurnoverRecord>", " {", "}"))
        {
          From();
          ToStart();
          ToEnd();
          Filter();
          _Run();
        }
      }
    }

    /// <summary>
    /// The emitted From uses new to hide the base From, so it returns the derived Turnover and a
    /// chain can go on to the generated ToStart, ToEnd and filter methods.
    /// </summary>
    void From()
    {
      BlankLine(1);
      WriteLine($@"
        /// <summary>Задаем начало периода</summary>
        public new Turnover From(DateTime? value) {{
          base.From(value);
          return this;
        }}
      ");
    }

    void ToStart()
    {
      BlankLine(1);
      WriteLine($@"
        /// <summary>Задаем конец периода. Обороты будут вычислены на НАЧАЛО указанной даты. value==null указывает, что надо вычислить остатки по всем записям</summary>
        public Turnover ToStart(DateTime? value) {{
          base.To(value);
          return this;
        }}
      ");
    }

    /// <summary>
    /// Unlike ToStart, a non-null end date is first passed through Increment with the period
    /// field's granularity, written into the emitted code as a DateGranularity member name. With
    /// Day granularity, for example, the end moves past the given day, so that day's records are
    /// included. A null value skips this step and reaches base.To unchanged.
    /// </summary>
    void ToEnd()
    {
      BlankLine(1);
      WriteLine($@"
        /// <summary>Задаем конец периода. Обороты будут вычислены с учетом КОНЦА указанной даты (с учетем детальности). value==null указывает, что надо вычислить остатки по всем записям</summary>
        public Turnover ToEnd(DateTime? value) {{
          if(value != null) 
            value = value.Value.Increment(Ragtime.DateGranularity.{@_.Metadata.PeriodField.Rules.Granularity});
          base.To(value);
        return this;
        }}
      ");
    }

    /// <summary>
    /// Writes two overloads for each dimension field, named after the field. The scalar overload
    /// takes the nullable form of the field's type. The list overload takes an IEnumerable of the
    /// type and boxes its values into an object array before calling base.Filter. A register with
    /// no dimensions gets no filter methods.
    /// </summary>
    void Filter()
    {
      foreach(Field item in @_.Metadata.Dimensions.GetFields())
      {
        BlankLine(1);
        WriteLine($@"
          /// <summary>Задаем значение фильтра (скаляр)</summary>
          public Turnover {item.Name}({NullableTypeName(item)} value) {{
            base.Filter(`{item.Name}`, value); 
            return this; 
          }}
          /// <summary>Задаем значение фильтра (список значений)</summary>
          public Turnover {item.Name}(IEnumerable<{item.Type}> value) {{
            base.Filter(`{item.Name}`, value.Select(_ => (object)_).ToArray()); 
            return this; 
          }}
        ");
      }
    }

    /// <summary>
    /// The emitted Run override appends whatever LoadWith produces for the turnover record's fields
    /// to the base query. It then casts the result back to LinqToDB's ITable of TurnoverRecord.
    /// </summary>
    void _Run()
    {
      BlankLine(1);
      WriteLine($@"
        public override ITable<TurnoverRecord> Run() =>
          base.Run()
          {LoadWith(@_.Metadata.TurnoverRecord.Fields)}
          as global::LinqToDB.ITable<TurnoverRecord>
          ;
      ");
    }
  }
}
