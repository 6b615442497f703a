/*
 * Writes the C# source of a history register's API into the backend file, reading register
 * metadata through @_ and emitting text with the base builder's BlankLine, WriteLine, WriteBlock
 * and Region. Run opens a region and one partial class implementing Ragtime.HistoryReg.IItem, then
 * calls each emitter in turn, so that order is the order of members in the output. The generated
 * members build on one another: Get forwards to TryGet over Table(), and Mutate runs Complete,
 * Validate and the Writer inside a transaction. Query is written only from within DataService, so
 * it lands in the nested service class.
 */
namespace Ragtime.Dev.HistoryReg
{
  using System.Linq;

  using Ragtime.Metadata;

  using static Ragtime.Utils;

  internal class ApiBuilder: BackendBuilder<DevObject>
  {
    public ApiBuilder(CsBuilder<DevObject> owner): base(owner)
    {
    }

    public override void Run()
    {
      BlankLine();
      using(Region("Api"))
      {
        // Every API member below is emitted inside one partial class of the register; the Last
        // class is nested in it, so its Records and Get resolve Table() against the latest-value
        // table.
        using(WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.HistoryReg.IItem"))
        {
          // The calling order only lays out the output, because C# members of a class can refer to
          // one another whatever their textual order.
          Construct();
          Records();
          Get();
          Filter();
          Mutate();
          Truncate();
          Internals();
          Init();
          DataService();

          // The nested Last class reuses the names Records, TryGet and Get without clashing,
          // because members of a nested class live in their own scope.
          using(WriteBlock($"partial class {@_.Metadata.Last.Name}"))
          {
            LastRecords();
            LastGet();
          }
        }
      }
    }

    void Construct()
    {
      BlankLine();
      // The generated constructor calls a partial method that has no body here. If no other part
      // of the class implements DoConstruct, C# removes the call.
      WriteLine($@"
        public {@_.Metadata.Name}() => DoConstruct();
        partial void DoConstruct();
      ");
    }

    void Records()
    {
      BlankLine();
      // Records(owner) matches both the owner's metadata Id and its Ref, so rows of another owner
      // type with an equal Ref are excluded. GetMotion hands loading to the Writer with a fresh
      // Assistent.
      WriteLine($@"
        /// <summary>Активные записи</summary>
        public static IQueryable<{@_.Metadata.Name}> Records() => Table(true);
        /// <summary>Записи указанного владельца</summary>
        public static IQueryable<{@_.Metadata.Name}> Records(Ragtime.RefObject.IRefObject owner) => Records().Where(_ => _.OwnerTypeId == owner.GetMetadata().Id && _.OwnerRef == owner.Ref);
        /// <summary>Упакованные записи указанного владельца</summary>
        public static List<{@_.Metadata.Name}> GetMotion(Ragtime.RefObject.IRefObject owner, System.Predicate<{@_.Metadata.Name}> predicate) => new Ragtime.HistoryReg.Writer<{@_.Metadata.Name}>(new Assistent()).Load(owner, predicate);

      ");
    }

    void LastRecords()
    {
      BlankLine();
      WriteLine($@"
        /// <summary>Активные записи</summary>
        public static IQueryable<{@_.Metadata.Last.Name}> Records() => Table(true);
      ");
    }

    void Get()
    {
      // For dimensions int Item and int Store, paramsDecl is "int Item, int Store" and paramsList
      // is "Item, Store". They are used for the generated signatures and for forwarding from Get
      // to TryGet.
      var paramsDecl = Utils.Join(@_.Metadata.Dimensions.GetFields().Select(b => $"{b.Type} {b.Name}"), ", ");
      var paramsList = Utils.Join(@_.Metadata.Dimensions.GetFieldNames(), ", ");
      // With dimensions Item and Store this yields "(_.Item == Item) && (_.Store == Store)"; with
      // no dimensions the generated Where has an empty body.
      var eq = Utils.Join(@_.Metadata.Dimensions.GetFieldNames().Select(b => $"(_.{b} == {b})"), " && ");
      // Doubled braces are literal, so fmt becomes "Item={Item}; Store={Store}", which turns into
      // interpolation holes inside the generated $"" error message.
      var fmt = Utils.Join(@_.Metadata.Dimensions.GetFields().Select(b => $"{b.Name}={{{b.Name}}}"), "; ");

      BlankLine();
      // The generated TryGet truncates the date to the granularity, filters by dimensions and by
      // Period <= period, and returns the newest row by Period, or null through FirstOrDefault.
      // Get throws through OperationError.ThrowIf on null. Doubled quotes in the verbatim string
      // come out as single quotes.
      WriteLine($@"
        /// <summary>Получаем значение на указанную дату, или null</summary>
        public static {@_.Metadata.Name} TryGet({paramsDecl}, DateTime period, DateGranularity granularity = DateGranularity.{@_.Metadata.DefaultGranularity}) {{
          period = global::Ragtime.DateUtils.Truncate(period, granularity);
          return Table().Where(_ => {eq}).Where(_ => _.Period <= period).OrderByDescending(_ => _.Period).FirstOrDefault();
        }}

        /// <summary>Получаем значение на указанную дату, или Exception</summary>
        public static {@_.Metadata.Name} Get({paramsDecl}, DateTime period, DateGranularity granularity = DateGranularity.{@_.Metadata.DefaultGranularity}) {{
          var result = TryGet({paramsList}, period, granularity);
          OperationError.ThrowIf(result == null, ""671D16A8CF81.{@_.Metadata.Name}"", $""Запись не найдена. {fmt}; Period={{period}}"");
          return result;
        }}
      ");
    }

    void LastGet()
    {
      var paramsDecl = Utils.Join(@_.Metadata.Dimensions.GetFields().Select(b => $"{b.Type} {b.Name}"), ", ");
      var paramsList = Utils.Join(@_.Metadata.Dimensions.GetFieldNames(), ", ");
      // These are the same strings as in Get, but the generated methods take no period, because
      // the Last table is filtered by dimensions only.
      var eq = Utils.Join(@_.Metadata.Dimensions.GetFieldNames().Select(b => $"(_.{b} == {b})"), " && ");
      var fmt = Utils.Join(@_.Metadata.Dimensions.GetFields().Select(b => $"{b.Name}={{{b.Name}}}"), "; ");

      BlankLine();
      // TryGet returns the first matching Last row. The Assistent fills Last from the history row
      // with the largest Period for each dimension key.
      WriteLine($@"
        /// <summary>Получаем последнее значение, или null</summary>
        public static {@_.Metadata.Last.Name} TryGet({paramsDecl}) {{
          return Table().Where(_ => {eq}).FirstOrDefault();
        }}

        /// <summary>Получаем последнее значение, или Exception</summary>
        public static {@_.Metadata.Last.Name} Get({paramsDecl}) {{
          var result = TryGet({paramsList});
          OperationError.ThrowIf(result == null, ""D6077E9DA4CE.{@_.Metadata.Name}.Last"", $""Запись не найдена. {fmt}"");
          return result;
        }}
      ");
    }

    void Mutate()
    {
      BlankLine();
      // In the generated Mutate, Complete and Validate both run before the transaction opens, so a
      // failure in either happens before any write, and Commit is reached only if the Writer
      // returns without throwing. Complete skips null Records and runs DoComplete and the field
      // rules after the Writer has filled the set. DoValidate runs even when Records is null.
      WriteLine($@"
        /// <summary>Пакет изменений</summary>
        public class Mutation: Ragtime.HistoryReg.Mutation<{@_.Metadata.Name}> {{ 
        }}
        /// <summary>Изменяем регистр</summary>
        public static void Mutate(Mutation mutation) {{
          Complete(mutation);
          Validate(mutation);
          using(var tran = Database.Current.EnterTransaction()) {{
            new Ragtime.HistoryReg.Writer<{@_.Metadata.Name}>(new Assistent()).Mutate(mutation);
            tran.Commit();
          }}
        }}
        /// <summary>Дозаполняем набор записей</summary>
        public static void Complete(Mutation mutation) {{
          if(mutation.Records != null) {{
            new Ragtime.HistoryReg.Writer<{@_.Metadata.Name}>(new Assistent()).Complete(mutation);
            DoComplete(mutation);
            ApplyRules(mutation);
          }}
        }}
        public static void ApplyRules(Mutation mutation) {{
          if(mutation.Records != null) {{
            foreach(var r in mutation.Records) {{
              {ApplyRules("r", @_.Metadata.Fields)}
              {IF(!@_.Metadata.Security.Disabled, () => $"r.LabelThumbprint = Guard.CreateLabel(r);")}
            }}
          }}
        }}
        public static void Validate(Mutation mutation) {{
          if(mutation.Records != null) {{
            if(mutation.Owner is Ragtime.RefObject.IHasEditions) 
              OperationError.ThrowIf((mutation.Owner as Ragtime.RefObject.IHasEditions).IsOldEdition, ""6DA2976166DE.{@_.Metadata.Name}"", ""mutation.Owner.IsOldEdition"");
            foreach(var r in mutation.Records) {{
              {Validate("r", @_.Metadata.Fields, null, null, true)}
            }}
          }}
          DoValidate(mutation);
        }}
        static partial void DoComplete(Mutation mutation);
        static partial void DoValidate(Mutation mutation);
      ");
    }

    void Truncate()
    {
      BlankLine();
      // Both the history table and the Last table are emptied, so no latest value outlives the
      // history it came from.
      WriteLine($@"
        /// <summary>Полная очистка регистра. Без событий</summary>
        public static void Truncate() {{
          Database.Execute(""TRUNCATE TABLE [{@_.Metadata.Storage.Name}]"");
          Database.Execute(""TRUNCATE TABLE [{@_.Metadata.Last.Storage.Name}]"");
        }}
      ");
    }

    void Internals()
    {
      BlankLine();
      // _Rewrite completes every mutation before handing them all to the Rewriter, but it runs no
      // Validate and opens no transaction here. _RecalcLastValues uses the parameterless Assistent
      // overload, which rebuilds Last from all history.
      WriteLine($@"
        public static void _RecalcLastValues() => new Assistent().UpdateLastValues();
        public static void _Rewrite(IEnumerable<Mutation> mutations, bool ignoreTotals) {{
          foreach(var m in mutations) Complete(m);
          new Ragtime.HistoryReg.Rewriter<{@_.Metadata.Name}>(new Assistent()).Rewrite(mutations);
        }}
        public static List<{@_.Metadata.Name}> _Load(IEnumerable<Mutation> mutations, System.Predicate<{@_.Metadata.Name}> predicate) => new Ragtime.HistoryReg.Rewriter<{@_.Metadata.Name}>(new Assistent()).Load(mutations, predicate);
      ");
    }

    void Init()
    {
      BlankLine();
      using(Region("Инициализация"))
      {
        // The Init attribute lets the runtime call the initializer, which only forwards to the
        // partial DoInitializeDatabase hook.
        WriteLine($@"[global::Ragtime.Runtime.Init]");
        WriteLine($@"
          private static void ΞApiInitΞ() {{
            DoInitializeDatabase();
          }}
          static partial void DoInitializeDatabase();
        ");
      }
    }

    void DataService()
    {
      BlankLine();
      using(Region("Api: DataService"))
      {
        // The service is registered under the register's full name, and Query is written inside
        // the ΞDataServiceΞ class that follows.
        WriteLine($"[Ragtime.DataService.Service(`{@_.Metadata.FullName}`)]");
        using(WriteBlock("internal partial class ΞDataServiceΞ"))
        {
          Query();
        }
      }
    }

    void Filter()
    {
      BlankLine();
      WriteLine($"/// <summary>Фильтр записей: поля измерений и индексов</summary>");
      using(WriteBlock($"public class Filter"))
      {
        // Filter contains dimension and index fields only, each emitted as nullable so that an
        // unset field can mean no condition.
        foreach(var field in @_.FilterFields)
          WriteLine($"public {NullableTypeName(field)} {field.Name};");
      }
    }

    void Query()
    {
      // The generated Query reads the "filter" parameter with TryGetParam as a DynamicFilter,
      // applies it to PermittedRecords, and returns the array serialized at Object depth.
      WriteLine($@"
            [Ragtime.DataService.Method]
            public static void Query(Ragtime.DataService.Call call) {{
              var result = {@_.Metadata.FullName}
                .PermittedRecords()
                .Where(call.TryGetParam<Ragtime.Data.DynamicFilter<{@_.Metadata.FullName}>>(""filter""))
                .ToArray();
              call.SetResult(result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
            }}
          ");
    }
  }
}
