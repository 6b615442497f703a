/*
 * Writes the generated class's API section as C# source text. Run opens one "Api" region
 * containing a partial class that implements Ragtime.AccReg.IItem, then calls each helper in a
 * fixed order. Each helper appends a block of code built from the shared `_` context: the class
 * name, storage name, fields, filter fields and security settings. The emitted members wrap the
 * Ragtime.AccReg Writer, Rewriter and TotalsWriter types, handing each a fresh Assistent. Those
 * members are queries, a mutation pipeline, table truncation, bulk rewrite helpers, record
 * copying, an init hook and a data-service query method.
 */
namespace Ragtime.Dev.AccReg {
  using System;
  using System.Linq;
  using Ragtime.Metadata;

  /// <summary>
  /// Takes the owning builder so that its output lands in the same generated file, in the position
  /// where Run is called.
  /// </summary>
  internal class ApiBuilder: BackendBuilder<DevObject> {
    public ApiBuilder(CsBuilder<DevObject> owner): base(owner) { }
    public override void Run() {
      BlankLine();
      using(Region("Api")) {
        // Only the base list of this partial declaration carries IItem. The C# partial class rules
        // merge the members below with the other parts of the class that the sibling builders
        // write.
        using(WriteBlock($"partial class {_.Metadata.Name}: Ragtime.AccReg.IItem", " {", "}")) {
          // The order of these calls fixes the order of the members in the output. For example,
          // the Filter class is written between Records and Mutate.
          Construct(); Records(); Filter(); Mutate(); Truncate(); Internals(); Copy();
          Init();
          DataService();
        }
      }
    }

    void Construct() {
      BlankLine();
      // The constructor calls a partial method. If no other part of the class implements
      // DoConstruct, C# removes the call.
      WriteLine($@"
        public {_.Metadata.Name}() => DoConstruct();
        partial void DoConstruct();
      ");
    }

    void Records() {
      BlankLine();
      // The owner overload matches on both the owner's metadata Id and its Ref. A Ref alone could
      // match records of an owner of a different type.
      WriteLine($@"
        /// <summary>Активные записи</summary>
        public static IQueryable<{_.Metadata.Name}> Records() => Table(true);
        /// <summary>Записи указанного владельца</summary>
        public static IQueryable<{_.Metadata.Name}> Records(Ragtime.RefObject.IRefObject owner) => Records().Where(_ => _.OwnerTypeId == owner.GetMetadata().Id && _.OwnerRef == owner.Ref);
        /// <summary>Упакованные записи указанного владельца</summary>
        public static List<{_.Metadata.Name}> GetMotion(Ragtime.RefObject.IRefObject owner, System.Predicate<{_.Metadata.Name}> predicate) => new Ragtime.AccReg.Writer<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Load(owner, predicate);

      ");
    }

    void Mutate() {
      BlankLine();
      // In this verbatim interpolated string, doubled braces become literal braces in the output,
      // while single-brace holes are filled now. Mutate runs Complete and then Validate before it
      // opens the transaction. The writer's changes are committed only if Writer.Mutate returns
      // normally. Complete and ApplyRules do nothing when Records is null, but Validate still
      // calls DoValidate in that case. LabelThumbprint is computed only when security is enabled,
      // which matches the guarded PermittedRecords.
      WriteLine($@"
        /// <summary>Пакет изменений</summary>
        public class Mutation: Ragtime.AccReg.Mutation<{_.Metadata.Name}> {{ 
        }}
        /// <summary>Изменяем регистр</summary>
        public static void Mutate(Mutation mutation) {{
          Complete(mutation);
          Validate(mutation);
          using(var tran = Database.Current.EnterTransaction()) {{
            new Ragtime.AccReg.Writer<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Mutate(mutation);
            tran.Commit();
          }}
        }}
        /// <summary>Дозаполняем набор записей</summary>
        public static void Complete(Mutation mutation) {{
          if(mutation.Records != null) {{
            new Ragtime.AccReg.Writer<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Complete(mutation);
            DoComplete(mutation);
            ApplyRules(mutation);
          }}
        }}
        public static void ApplyRules(Mutation mutation) {{
          if(mutation.Records != null) {{
            foreach(var r in mutation.Records) {{
              {ApplyRules("r", _.Metadata.Fields)}
              {IF(!_.Metadata.Security.Disabled, () => $"r.LabelThumbprint = Guard.CreateLabel(r);")}
            }}
          }}
        }}
        public static void Validate(Mutation mutation) {{
          if(mutation.Records != null) {{
            if(mutation.Owner is Ragtime.RefObject.IHasEditions) 
              OperationError.ThrowIf((mutation.Owner as Ragtime.RefObject.IHasEditions).IsOldEdition, ""6DA2976166DE.{_.Metadata.Name}"", ""mutation.Owner.IsOldEdition"");
            foreach(var r in mutation.Records) {{
              {Validate("r", _.Metadata.Fields)}
            }}
          }}
          DoValidate(mutation);
        }}
        static partial void DoComplete(Mutation mutation);
        static partial void DoValidate(Mutation mutation);
      ");
    }

    void Truncate() {
      BlankLine();
      // This emits two statements: for storage name S, one truncates [S] and the other truncates
      // [S_Totals].
      WriteLine($@"
        /// <summary>Полная очистка регистра. Без событий</summary>
        public static void Truncate() {{
          Database.Execute(""TRUNCATE TABLE [{_.Metadata.Storage.Name}]"");
          Database.Execute(""TRUNCATE TABLE [{_.Metadata.Storage.Name}_Totals]"");
        }}
      ");
    }

    void Internals() {
      BlankLine();
      // _Rewrite completes every mutation first and then passes the whole batch to Rewriter. It
      // calls neither Validate nor EnterTransaction itself, unlike Mutate.
      WriteLine($@"
        public static void _RecalcTotals() => new Ragtime.AccReg.TotalsWriter<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Recreate();
        public static void _Rewrite(IEnumerable<Mutation> mutations, bool ignoreTotals) {{
          foreach(var m in mutations) Complete(m);
          new Ragtime.AccReg.Rewriter<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Rewrite(mutations, ignoreTotals);
        }}
        public static List<{_.Metadata.Name}> _Load(IEnumerable<Mutation> mutations, System.Predicate<{_.Metadata.Name}> predicate) => new Ragtime.AccReg.Rewriter<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Load(mutations, predicate);
        public static List<{_.Metadata.Name}> _Aggregate(IEnumerable<{_.Metadata.Name}> motion) => new Ragtime.AccReg.Writer<{_.Metadata.Name}, TotalsRecord>(new Assistent()).Aggregate(motion);
      ");
    }

    void Copy() {
      // Dimension fields come first, followed by measure fields. Both Copy overloads assign this
      // same list, so TurnoverRecord and BalanceRecord must have members with these names for the
      // output to compile.
      var dimensionsFields = _.Metadata.Dimensions.GetFields().Concat(_.Metadata.Measures.GetFields()).ToArray();
      BlankLine();
      WriteLine($@"
        /// <summary>Копируем запись оборотов в запись движения</summary>
        static void Copy(TurnoverRecord from, {_.Metadata.Name} to) {{
          {LINES(dimensionsFields, field => $"to.{field.Name} = from.{field.Name};")}
        }}
        /// <summary>Копируем запись итогов в запись движения</summary>
        static void Copy(BalanceRecord from, {_.Metadata.Name} to) {{
          {LINES(dimensionsFields, field => $"to.{field.Name} = from.{field.Name};")}
        }}
        /// <summary>Возвращаем копию записи</summary>
        public {_.Metadata.Name} Clone() => ({_.Metadata.Name})MemberwiseClone();
      ");
    }

    void Init() {
      BlankLine();
      using(Region("Инициализация")) {
        // The attribute line is written directly before the method so that it attaches to
        // ΞApiInitΞ.
        WriteLine($"[global::Ragtime.Runtime.Init]");
        WriteLine($@"
          private static void ΞApiInitΞ() {{
            DoInitializeDatabase();
          }}
          static partial void DoInitializeDatabase();
        ");
      }
    }

    void DataService() {
      BlankLine();
      using(Region("Api: DataService")) {
        WriteLine($"[Ragtime.DataService.Service(`{_.Metadata.FullName}`)]");
        // The nested class carries the service attribute keyed by the full name and holds only the
        // Query method.
        using(WriteBlock($"internal partial class ΞDataServiceΞ", " {", "}")) {
          Query();
        }
      }
    }

    void Filter() {
      BlankLine();
      WriteLine($"/// <summary>Фильтр записей: поля измерений и индексов</summary>");
      using(WriteBlock($"public class Filter", " {", "}")) {
        // One public field is written per filter field, typed through NullableTypeName.
        foreach(var field in _.FilterFields)
          WriteLine($"public {NullableTypeName(field)} {field.Name};");
      }
    }

    void Query() {
      // Query starts from PermittedRecords, so the security guard applies before the optional
      // "filter" parameter. The result is materialized with ToArray before it is serialized at
      // Object depth.
      WriteLine($@"
            [Ragtime.DataService.Method]
            public static void Query(Ragtime.DataService.Call call) {{
              var result = {_.Metadata.FullName}
                .PermittedRecords()
                .Where(call.TryGetParam<Ragtime.Data.DynamicFilter<{_.Metadata.FullName}>>(""filter""))
                .ToArray();
              call.SetResult(result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));
            }}
          ");
    }
  }
}
