/*
 * Generates, as text, the C# API part of an information register's partial class. Run opens an
 * "Api" region and one partial class block, then calls its emitters in a fixed order. Several
 * emitters share strings derived from the metadata's key fields and from the cached filter-field
 * list. Because the Filter class fields, the Delete parameters and Delete's Where clauses all come
 * from that one list, they line up name for name. The last emitter writes a nested data-service
 * class whose Query method reads only permitted records.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Dev.InfoReg {
  class ApiBuilder: BackendBuilder<DevObject> {
    public ApiBuilder(CsBuilder<DevObject> owner): base(owner) { }
    public override void Run() {
      BlankLine(1);
      using(Region("Api")) {
        // The emitted class is partial, so C# merges it with every other partial declaration of
        // the same name. It declares Ragtime.InfoReg.IItem and Ragtime.Security.IAny.
        using(WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.InfoReg.IItem, Ragtime.Security.IAny", " {", "}")) {
          // The security guard member is emitted first, since PermittedRecords refers to Guard
          // unless security is disabled.
          GuardMember(@_.Metadata.Security);
          // The emitted constructor calls the partial method DoConstruct. If no other part of the
          // class implements it, C# drops the call.
          Constructor();
          Records();
          FilterClass();
          Get();
          Write();
          Delete();
          Initialization();
          DataService();
        }
      }
    }

    //----------------------------------------

    void Constructor() {
      BlankLine(1);
      WriteLine($@"
        public {@_.Metadata.Name} () {{
          DoConstruct();
        }}
        partial void DoConstruct();
      ");
    }

    /// <summary>
    /// Records() returns Table(true). PermittedRecords either aliases Records() when security is
    /// disabled, or passes it through Guard.Permitted, keyed by LabelThumbprint.
    /// </summary>
    void Records() {
      BlankLine(1);
      using(Region("Методы: Records()")) {
        WriteLine($@"
          /// <summary>Активные записи</summary>
          public static IQueryable<{@_.Metadata.Name}> Records() => Table(true);

          /// <summary>Записи, разрешенные системой безопасности</summary>
          {IF(@_.Metadata.Security.Disabled, () => $@"public static IQueryable<{@_.Metadata.Name}> PermittedRecords() => Records();",
                                             () => $@"public static IQueryable<{@_.Metadata.Name}> PermittedRecords() => Guard.Permitted(Records(), _ => _.LabelThumbprint);")}
        ");
      }
    }

    /// <summary>
    /// Emits two public fields for each filter field: a nullable scalar tested for equality, and an
    /// array tested for membership.
    /// </summary>
    void FilterClass() {
      BlankLine(1);
      using(Region("Класс: Фильтр")) {
        XmlDoc("summary", "Фильтр записей");
        using(WriteBlock($"public class Filter", " {", "}")) {
          foreach(var field in FilterFields) {
            var type = field.Type;
            // Filter fields are made nullable so null means "no condition on this field".
            if(!field.ValueType.IsNullable) type += "?";
            WriteLine($"public {type} {field.Name};");
            // The Set array selects records whose field value is in the array; null also means no
            // condition.
            WriteLine($"public {field.Type}[] {field.Name}Set;");
          }
        }
      }
    }

    private Metadata.Field[] _FilterFields;
    /// <summary>
    /// Filter fields are the key fields followed by every indexed field, each listed once in
    /// first-seen order; the list is built once and reused.
    /// </summary>
    Metadata.Field[] FilterFields => Utils.Cached(ref _FilterFields, () =>
      @_.Metadata.KeyFields
        .Select(@field => @field.Name).Concat(
          @_.Metadata.Indexes.SelectMany(_ => _.GetFieldNames())
        )
        .Distinct()
        .Select(fieldName => @_.Metadata.Fields.Get(fieldName))
        .ToArray()
    );

    string FilterFieldsAsInitialization => Utils.Join(
      FilterFields.Select(_ => _.Name + " = @" + Utils.ToLowerCamelCase(_.Name)), ", "
    );

    public string FilterFieldsAsParameters {
      get {
        var args = new List<string>();
        foreach(var @field in FilterFields) {
          var type = @field.Type;
          if(!@field.ValueType.IsNullable) type += "?";
          // Every filter parameter defaults to null, so calling Delete() with no arguments removes
          // all active records.
          args.Add(type + " @" + Utils.ToLowerCamelCase(@field.Name) + " = null");
        }
        return Utils.Join(args, ", ");
      }
    }

    /// <summary>
    /// Key parameters keep their declared, non-defaulted types, unlike filter parameters, so Get
    /// and TryGet must receive every key value.
    /// </summary>
    string KeyFieldsAsParameters => Utils.Join(
        @_.Metadata.KeyFields.Select(_ => _.Type + " @" + Utils.ToLowerCamelCase(_.Name)), ", "
      );

    string KeyFieldsAsArguments => Utils.Join(
        @_.Metadata.KeyFields.Select(_ => "@" + Utils.ToLowerCamelCase(_.Name)), ", "
      );

    string KeyFieldsAsPredicate => "_ => " + Utils.Join(
        @_.Metadata.KeyFields.Select(_ => "(_." + _.Name + " == @" + Utils.ToLowerCamelCase(_.Name) + ")"), " && "
      );

    /// <summary>
    /// KeyFieldsAsInitialization("this") gives "A = this.A, B = this.B". Filter has these fields
    /// because FilterFields begins with every key field.
    /// </summary>
    string KeyFieldsAsInitialization(string source) => Utils.Join(
        @_.Metadata.KeyFields.Select(_ => _.Name + " = " + source + "." + _.Name), ", "
      );

    /// <summary>
    /// Get delegates to TryGet and throws OperationError on null, with a code string suffixed by
    /// the class name. TryGet searches Records(), not PermittedRecords(), so the security guard
    /// does not filter it.
    /// </summary>
    void Get() {
      BlankLine(1);
      using(Region("Методы: Get()")) {
        WriteLine($@"
          /// <summary>Читаем запись из БД, если не нашли - исключение</summary>
          public static {@_.Metadata.Name} Get({KeyFieldsAsParameters}) {{
            var result = TryGet({KeyFieldsAsArguments});
            OperationError.ThrowIf(result == null, ""BD5C7A262C66.{@_.Metadata.Name}"", ""{@_.Metadata.Name}: record not found"");
            return result;
          }}
        ");
        BlankLine(1);
        WriteLine($@"
          /// <summary>Читаем запись из БД, если не нашли - null</summary>
          public static {@_.Metadata.Name} TryGet({KeyFieldsAsParameters}) => Records().Where({KeyFieldsAsPredicate}).FirstOrDefault();
        ");
      }
    }

    /// <summary>
    /// The instance Write saves itself as a one-item list through InsertOrReplace. The static
    /// overload saves through Database.Merge(rr, 500). Both pass through the private Write.
    /// </summary>
    void Write() {
      BlankLine(1);
      using(Region("Методы: Write()")) {
        WriteLine(@$"
          /// <summary>Сохраняем текущую запись</summary>
          public void Write() => Write(new List<{@_.Metadata.Name}> {{ this }}, rr => {{ foreach(var r in rr) Database.InsertOrReplace(r); }});
        ");
        BlankLine(1);
        WriteLine(@$"
          /// <summary>Сохраняем набор записей</summary>
          public static void Write(IEnumerable<{@_.Metadata.Name}> records) => Write(records, rr => Database.Merge(rr, 500));
        ");
        BlankLine(1);
        // Complete and Validate run before the transaction is entered, so a validation exception
        // happens before any transaction exists. Inside the transaction, each event fires before
        // its partial hook, and the save sits between the Before and After pairs. Commit is
        // reached only if none of these throws.
        WriteLine(@$"
          private static void Write(IEnumerable<{@_.Metadata.Name}> records, Action<IEnumerable<{@_.Metadata.Name}>> doWrite) {{
            Complete(records);
            Validate(records);
            using(var tran = Database.Current.EnterTransaction()) {{
              BeforeWrite.Delegate?.Invoke(records);
              DoBeforeWrite(records);
              doWrite(records);
              AfterWrite.Delegate?.Invoke(records);
              DoAfterWrite(records);
              tran.Commit();
            }}
          }}
          static partial void DoBeforeWrite(IEnumerable<{@_.Metadata.Name}> records);
          static partial void DoAfterWrite(IEnumerable<{@_.Metadata.Name}> records);
          public static Event<Ragtime.InfoReg.WriteEventHandler<{@_.Metadata.Name}>> BeforeWrite = new Event<Ragtime.InfoReg.WriteEventHandler<{@_.Metadata.Name}>>();
          public static Event<Ragtime.InfoReg.WriteEventHandler<{@_.Metadata.Name}>> AfterWrite = new Event<Ragtime.InfoReg.WriteEventHandler<{@_.Metadata.Name}>>();
        ");
        BlankLine(1);
        // Complete skips null input. DoComplete runs before ApplyRules, so the rules see values
        // the hook filled in.
        WriteLine(@$"
          /// <summary>Дозаполняем набор записей</summary>
          public static void Complete(IEnumerable<{@_.Metadata.Name}> records) {{
            if(records != null) {{
              DoComplete(records);
              ApplyRules(records);
            }}
          }}
          static partial void DoComplete(IEnumerable<{@_.Metadata.Name}> records);
        ");
        BlankLine(1);
        // The loop body is generated by the base ApplyRules from the field list and the security
        // settings. It targets each record under the name r.
        WriteLine(@$"
          /// <summary>Применяем правила автозаполнения</summary>
          public static void ApplyRules(IEnumerable<{@_.Metadata.Name}> records) {{
            if(records != null) {{
              foreach(var r in records) {{
                {ApplyRules("r", @_.Metadata.Fields, @_.Metadata.Security)}
              }}
            }}
          }}
        ");
        BlankLine(1);
        // Unlike Complete, Validate calls DoValidate even when records is null. The per-field
        // checks are generated with "r" as the target.
        WriteLine(@$"
          /// <summary>Проверяем валидность объекта. Если что не так - исключение</summary>
          public static void Validate(IEnumerable<{@_.Metadata.Name}> records) {{
            if(records != null) {{
              foreach(var r in records) {{
                {Validate("r", @_.Metadata.Fields, null, null, true)}
              }}
            }}
            DoValidate(records);
          }}
          static partial void DoValidate(IEnumerable<{@_.Metadata.Name}> records);
        ");
      }
    }

    /// <summary>
    /// Instance Delete filters on its own key, the parameter overload filters on any filter field,
    /// and both end in Delete(Filter). There, scalar and Set conditions are ANDed, the events fire
    /// inside the transaction, and only rows returned by Records() are deleted.
    /// </summary>
    void Delete() {
      BlankLine(1);
      using(Region("Методы: Delete()")) {
        WriteLine($@"
          /// <summary>Удаляем текущую запись</summary>
          public void Delete() {{
            var filter = new Filter() {{ {KeyFieldsAsInitialization("this")} }};
            Delete(filter);
          }}

          /// <summary>Удаляем записи</summary>
          public static void Delete({FilterFieldsAsParameters}) {{
            Delete(new Filter() {{ {FilterFieldsAsInitialization} }});
          }}

          /// <summary>Удаляем записи по фильтру</summary>
          public static void Delete(Filter filter) {{
            using(var tran = Database.Current.EnterTransaction()) {{
              BeforeDelete.Delegate?.Invoke(filter);
              var records = Records();
              {LINES(FilterFields, field => $"if(filter.{field.Name} != null) records = records.Where(_ => _.{field.Name} == filter.{field.Name});")}
              {LINES(FilterFields, field => $"if(filter.{field.Name}Set != null) records = records.Where(_ => filter.{field.Name}Set.Contains(_.{field.Name}));")}
              records.Delete();
              AfterDelete.Delegate?.Invoke(filter);
              tran.Commit();
            }}
          }}

          public static Event<Ragtime.InfoReg.DeleteEventHandler<Filter>> BeforeDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Filter>>();
          public static Event<Ragtime.InfoReg.DeleteEventHandler<Filter>> AfterDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Filter>>();
        ");
      }
    }

    /// <summary>
    /// The Init attribute marks Initialize for the runtime. Initialize only calls the partial
    /// method DoInitializeDatabase, which C# drops if no other part implements it.
    /// </summary>
    void Initialization() {
      BlankLine(1);
      using(Region("Инициализация")) {
        WriteLine(@$"
          [global::Ragtime.Runtime.Init]
          private static void Initialize() {{
            DoInitializeDatabase();
          }}
          static partial void DoInitializeDatabase();
        ");
      }
    }

    /// <summary>
    /// The Service attribute names the nested class by the metadata full name. Query is the method
    /// registered under that service.
    /// </summary>
    void DataService() {
      BlankLine(1);
      using(Region("Api: DataService")) {
        WriteLine($"[Ragtime.DataService.Service(`{@_.Metadata.FullName}`)]");
        using(WriteBlock($"internal partial class ΞDataServiceΞ", " {", "}")) {
          DataServices(@_.Metadata);
        }
      }
    }
    /// <summary>
    /// Query starts from PermittedRecords and applies the optional "filter" call parameter as a
    /// DynamicFilter over the entity type. It then materializes the result with ToArray and
    /// serializes it at Object depth.
    /// </summary>
    void DataServices(Metadata.ITableLike entity) {
      WriteLine($@"
          [Ragtime.DataService.Method]
          public static void Query(Ragtime.DataService.Call call) {{
            var result = {entity.FullName}
              .PermittedRecords()
              .Where(call.TryGetParam<Ragtime.Data.DynamicFilter<{entity.FullName}>>(""filter""))
              .ToArray();
            call.SetResult(result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
          }}
        ");
    }
  }
}
