/*
 * Emits the C# source of a trait class: a partial class that holds data belonging to an owner
 * object, shares the owner's key and implements ITrait and IReferencable. Run opens an Api region
 * and the class block, then each private method writes one group of members in a fixed order, all
 * reading the same Metadata (name, owner type, fields, table parts). The emitted members form a
 * lifecycle: construction and MakeNew, querying, Complete, Calculate, Validate and Store joined by
 * Write, then Delete, Kill and Revive. Most steps raise a static event and then call a partial Do…
 * hook. The explicit ITrait members first set Owner from the object passed in and then call the
 * public method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Dev.Trait {
  class ApiBuilder: BackendBuilder<DevObject> {
    public ApiBuilder(CsBuilder<DevObject> owner): base(owner) { }

    /// <summary>
    /// The call order here is the member order in the emitted class. Every section writes into the
    /// one partial class block, so all of them must run inside both usings.
    /// </summary>
    public override void Run() {
      BlankLine();
      using (Region("Api")) {
        // Ties the emitted trait to its owner type by attribute, next to the partial class line
        // that adds both interfaces.
        WriteLine($"[Ragtime.RefObject.Trait(typeof({_.Metadata.OwnerType}))]");
        using (WriteBlock($"partial class {_.Metadata.Name}: global::Ragtime.RefObject.ITrait, global::Ragtime.RefObject.IReferencable", " {", "}")) {
          Misc(); ITrait(); IReferencable();
          Construct(); Records(); Get();
          Write(); Delete(); Kill(); Revive();
          TableParts(); Initialization();
          Serialization(); DataService();
        }
      }
    }

    private void Misc() {
      BlankLine();
      // Each property gets a linq2db ExpressionMethod, so a query that filters on it becomes SQL
      // through OwnerRef or the Owner association. Without it, linq2db could not turn these
      // properties into SQL. Ref and OwnerRef are the same value, so the trait has no key of its
      // own. NotColumn keeps the [Column] of IReferencable's members off these properties.
      WriteLine($@"
        [global::LinqToDB.ExpressionMethod(""ΞRefExpression""), global::LinqToDB.Mapping.NotColumn]
        public Guid Ref {{ get => OwnerRef; set => OwnerRef = value; }}
        private static Expression<Func<{_.Metadata.FullName}, System.Guid>> ΞRefExpression() {{ return _ => _.OwnerRef; }}

        [global::LinqToDB.ExpressionMethod(""ΞFamilyRefExpression""), global::LinqToDB.Mapping.NotColumn]
        public Guid FamilyRef {{ get => Owner.FamilyRef; set => Owner.FamilyRef = value; }}
        private static Expression<Func<{_.Metadata.FullName}, System.Guid>> ΞFamilyRefExpression() {{ return _ => _.Owner.FamilyRef; }}

        [global::LinqToDB.ExpressionMethod(""ΞHiddenExpression"")]
        public bool Hidden {{ get => Owner.Hidden; set => Owner.Hidden = value; }}
        private static Expression<Func<{_.Metadata.FullName}, bool>> ΞHiddenExpression() {{ return _ => _.Owner.Hidden; }}

        [global::LinqToDB.ExpressionMethod(""ΞKilledExpression"")]
        public bool Killed {{ get => Owner.Killed; set => Owner.Killed = value; }}
        private static Expression<Func<{_.Metadata.FullName}, bool>> ΞKilledExpression() {{ return _ => _.Owner.Killed; }}

        [global::LinqToDB.ExpressionMethod(""ΞPresentationExpression""), global::LinqToDB.Mapping.NotColumn]
        public string Presentation {{ get => Owner.Presentation; set => Owner.Presentation = value; }}
        private static Expression<Func<{_.Metadata.FullName}, string>> ΞPresentationExpression() {{ return _ => _.Owner.Presentation; }}
      ");
    }

    /// <summary>
    /// Explicit ITrait members let the owner drive the trait through the interface without exposing
    /// these names on the class. The Owner setter casts to the owner type, so passing an object of
    /// any other type throws InvalidCastException in the emitted code.
    /// </summary>
    private void ITrait() {
      BlankLine();
      WriteLine($"Guid global::Ragtime.RefObject.ITrait.TypeId => `{_.Metadata.Id}`;");
      WriteLine($"object global::Ragtime.RefObject.ITrait.Owner {{ get => Owner; set {{ Owner = ({_.Metadata.OwnerType})value; }} }}");
      WriteLine($"global::Ragtime.ViewModel.IRuleSet global::Ragtime.RefObject.ITrait.GetRuleSet() => global::{_.Metadata.FullName}.GetRuleSet(this);");
    }

    private void IReferencable() {
      BlankLine();
      WriteLine($"Guid Ragtime.RefObject.IReferencable.TypeId => `{_.Metadata.Id}`;");
    }

    private void Construct() {
      BlankLine();
      using (Region("Методы: Construct")) {
        WriteLine($@"
        public {_.Metadata.Name} () => DoConstruct();
      ");
        
        // MakeNew prepares an instance as a new record from sourceRef. For each table part marked
        // Referencable, every line's Ref and FamilyRef are reset to Guid.Empty before OnMakeNew
        // and DoMakeNew run, so handlers see lines without keys. Table parts not marked
        // Referencable and null lists are left as they are.
        using (WriteBlock("public void MakeNew(Guid sourceRef)")) {
          foreach (var tablePart in _.Metadata.TableParts.Where(b => b.Referencable)) {
            WriteLine($@"
            if(Ξ{tablePart.NamePlural} != null) {{
              foreach(var line in Ξ{tablePart.NamePlural}) {{
                line.Ref = Guid.Empty;
                line.FamilyRef = Guid.Empty;
              }}
            }}
          ");
          }
          WriteLine($@"
            OnMakeNew.Delegate?.Invoke(this, sourceRef);
            DoMakeNew(sourceRef);
        ");
        }
        
        // The interface form assigns Owner before calling MakeNew, so the handlers it fires can
        // already reach the owner's data. DoConstruct and DoMakeNew are partial, so when no body
        // is supplied their calls compile to nothing.
        WriteLine($@"
          void Ragtime.RefObject.ITrait.MakeNew(object owner, Guid sourceRef) {{ Owner = ({_.Metadata.OwnerType})owner; MakeNew(sourceRef); }}
          public static Event<Ragtime.RefObject.NewEventHandler<Guid, {_.Metadata.Name}>> OnMakeNew = new Event<Ragtime.RefObject.NewEventHandler<Guid, {_.Metadata.Name}>>();
          partial void DoConstruct();
          partial void DoMakeNew(Guid sourceRef);
      ");
      }
    }

    private void Records() {
      BlankLine();
      using (Region("Методы: Records()")) {
        // Records starts from Table(true) and adds one filter per flag, both reading the owner's
        // columns. Example: Records(true) keeps killed rows but drops hidden ones, while Records()
        // drops both.
        WriteLine($@"
          /// <summary>Активные записи</summary>
          public static IQueryable<{_.Metadata.Name}> Records(bool withKilled, bool withHidden) {{
            IQueryable<{_.Metadata.Name}> result = Table(true);
            if (!withKilled) result = result.Where(_ => !_.Owner.Killed);
            if (!withHidden) result = result.Where(_ => !_.Owner.Hidden);
            return result;
          }}
          public static IQueryable<{_.Metadata.Name}> Records() => Records(false, false);
          public static IQueryable<{_.Metadata.Name}> Records(bool withKilled) => Records(withKilled, false);
        ");
      }
    }

    private void Get() {
      BlankLine();
      using (Region("Методы: Get()")) {
        using (WriteBlock($"public static {_.Metadata.Name} Get(Guid @ref, bool withTableParts = false)")) {
          // Get turns a null from TryGet into an OperationError that carries the type name and the
          // requested ref.
          WriteLine($@"
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, ""963937D47FCB.{_.Metadata.Name}"", $""{_.Metadata.Name} не найден.Ref={{@ref}}"");
            return result;
          ");
        }

        using (WriteBlock($"public static {_.Metadata.Name} TryGet(Guid @ref, bool withTableParts = false)")) {
          // TryGet searches with Records(true, true), so killed and hidden traits are still found
          // by key. Table parts are loaded only when asked for and only when a row exists.
          WriteLine($@"
            var result = Records(true, true).Where(_ => _.OwnerRef == @ref).FirstOrDefault();
            if(withTableParts) result?.LoadTableParts();
            return result;
          ");
        }
      }
    }

    private void Write() {
      BlankLine();
      using (Region("Методы: Write()")) {
        BlankLine();
        using (WriteBlock($"public void Complete()")) {
          // Complete raises OnComplete and DoComplete first, then ApplyRules, so rule-driven
          // values are set last.
          WriteLine($@"
            OnComplete?.Invoke(this);
            DoComplete();
            ApplyRules();
          ");
        }
        WriteLine($@"
          void Ragtime.RefObject.ITrait.Complete(object owner) {{ Owner = ({_.Metadata.OwnerType})owner; Complete(); }}
          public static Ragtime.EntityEventHandler<{_.Metadata.Name}> OnComplete;
          partial void DoComplete();
        ");

        BlankLine();
        using (WriteBlock($"public IEnumerable<string> Calculate(IEnumerable<string> sources = null)")) {
          // The result is a HashSet, so a name added several times through setResult is returned
          // once. Only OnCalculate handlers can add names; DoCalculate gets no callback. sources
          // is passed through unchanged and is null by default.
          WriteLine($@"
            var result = new System.Collections.Generic.HashSet<string>();
            Action<IEnumerable<string>> setResult = value => {{ foreach(var item in value) result.Add(item); }};
            OnCalculate?.Invoke(this, sources, setResult);
            DoCalculate();
            return result;
          ");
        }
        WriteLine($@"
          IEnumerable<string> Ragtime.RefObject.ITrait.Calculate(object owner, IEnumerable<string> sources) {{ Owner = ({_.Metadata.OwnerType})owner; return Calculate(sources); }}
          public static Ragtime.Calculation.CalculationEventHandler<{_.Metadata.Name}> OnCalculate;
          partial void DoCalculate();
        ");

        BlankLine();
        using (WriteBlock("public void Validate()")) {
          // Both the old copy and the diff are built only when a handler asks for them. old is
          // read once, inside Database.UseMarsClone(), and never when OwnerRef is empty. If no
          // stored row exists, old stays null and the next getOld call queries again. The diff is
          // then built against a null old.
          WriteLine($@"
            {_.Metadata.Name} old = null;
            Func<{_.Metadata.Name}> getOld = () => {{
              if(old == null && OwnerRef != Guid.Empty) {{
                using(Database.UseMarsClone()) {{
                  old = TryGet(OwnerRef);
                }}
              }}
              return old;
            }};
            Ragtime.EntityDiff diff = null;
            Func<Ragtime.EntityDiff> getDiff = () => {{
              if(diff == null) 
                diff = new Diff().Get(getOld(), this);
              return diff;
            }};
          ");
          WriteLine($"var ruleSet = GetRuleSet(this);");
          // This text is emitted as an interpolated string in the generated code. An owner
          // Presentation of "X" yields "Документ.\n(X)", and a null owner or Presentation yields
          // "Документ".
          var location = "$\"Документ{(this.Owner?.Presentation == null? \"\": \".\\n(\" + this.Owner?.Presentation + \")\")}\"";
          WriteLine($"var location = {location};");

          WriteLine($"{Validate("this", _.Metadata.Fields, "ruleSet", "{location}")}");

          // Each table part validates its own lines against the column rules of that part inside
          // the shared ruleSet, after the header fields.
          foreach (var tablePart in _.Metadata.TableParts)
            WriteLine($"{tablePart.Name}.Validate(Ξ{tablePart.NamePlural}, ruleSet.{tablePart.Name}.Columns);");

          WriteLine($@"
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
            DoValidate(getOld, getDiff);
          ");
        }
        WriteLine($@"
          void Ragtime.RefObject.ITrait.Validate(object owner) {{ Owner = ({_.Metadata.OwnerType})owner; Validate(); }}
          public static Event<Ragtime.RefObject.ValidateEventHandler<{_.Metadata.FullName}>> OnValidate = new Event<Ragtime.RefObject.ValidateEventHandler<{_.Metadata.FullName}>>();
          partial void DoValidate(Func<{_.Metadata.FullName}> getOld, Func<Ragtime.EntityDiff> getDiff);
        ");

        BlankLine();
        using (WriteBlock("public void ApplyRules()")) {
          // Field rules are applied first. Then each table part completes its lines against this
          // object, and only then do the handlers run, so they see the final values.
          WriteLine($"{ApplyRules("this", _.Metadata.Fields)}");
          foreach (var tablePart in _.Metadata.TableParts)
            WriteLine($"{tablePart.Name}.Complete(this, Ξ{tablePart.NamePlural});");

          WriteLine($@"
            OnApplyRules.Delegate?.Invoke(this);
            DoApplyRules();
          ");
        }
        WriteLine($@"
          void Ragtime.RefObject.ITrait.ApplyRules(object owner) {{ Owner = ({_.Metadata.OwnerType})owner; ApplyRules(); }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> OnApplyRules = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoApplyRules();
        ");

        BlankLine();
        // Before-store runs ΞPreStore's field and table-part preparation ahead of the BeforeStore
        // handlers and DoBeforeStore.
        WriteLine($@"
          private void ΞBeforeStore() {{
            ΞPreStore();
            BeforeStore.Delegate?.Invoke(this);
            DoBeforeStore();
          }}
        ");

        using (WriteBlock("private void ΞPreStore()")) {
          var location = "$\"Документ{(this.Owner?.Presentation == null? \"\": \".\\n(\" + this.Owner?.Presentation + \")\")}\"";
          WriteLine($"var location = {location};");
          WriteLine($"{PreStore("this", _.Metadata.Fields, "{location}")}");

          foreach (var tablePart in _.Metadata.TableParts)
            WriteLine($"{tablePart.Name}.ΞPreStore(this, Ξ{tablePart.NamePlural});");
        }
        WriteLine($@"
          void Ragtime.RefObject.ITrait.BeforeStore(object owner) {{ Owner = ({_.Metadata.OwnerType})owner; ΞBeforeStore(); }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>> BeforeStore = new Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>>();
          partial void DoBeforeStore();
        ");

        BlankLine();
        // Store writes the row with InsertOrReplace. For each table part whose list is non-null,
        // it deletes the stored lines for OwnerRef and bulk-inserts the current ones. A null list,
        // for example one never loaded, leaves the stored lines alone. The interface form passes
        // false, so it skips ΞBeforeStore; the owner reaches that step through ITrait.BeforeStore
        // instead.
        WriteLine($@"
          public void Store(bool doBefore = true) {{
            if(doBefore) ΞBeforeStore();
            Database.InsertOrReplace(this);
            {LINES(_.Metadata.TableParts, tablePart => $"if(Ξ{tablePart.NamePlural} != null) {{ {tablePart.Name}.Table(OwnerRef).Delete(); Database.BulkCopy(Ξ{tablePart.NamePlural}); }}")}
            AfterStore.Delegate?.Invoke(this);
            DoAfterStore();
          }}
          void Ragtime.RefObject.ITrait.Store(object owner) {{ Owner = ({_.Metadata.OwnerType})owner; Store(false); }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>> AfterStore = new Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>>();
          partial void DoAfterStore();
        ");

        BlankLine();
        // Write chains Complete, Calculate, Validate and Store in one transaction. If any step
        // throws, Commit is never reached, so none of the writes are committed.
        WriteLine($@"
          public void Write() {{
            using (var tran = Database.Current.EnterTransaction()) {{
              Complete();
              Calculate();
              Validate();
              Store();
              tran.Commit();
            }}
          }}
        ");
      }
    }

    private void Delete() {
      BlankLine();
      using (Region("Методы: Delete()")) {
        // The static Delete loads the owner lazily, only if a handler calls getOwner. The
        // interface form already has the owner and the instance, so it passes them straight
        // through. In both forms, stored table-part lines are deleted before the trait row. The
        // old copy is read before any deletion, so AfterDelete handlers still receive the state
        // that was removed. The overloads taking Func<IRefObject> only adapt the getter by casting
        // to the owner type.
        WriteLine($@"
          public static void Delete(Guid ownerRef) {{
            {_.Metadata.OwnerType} owner = null;
            {_.Metadata.OwnerType} getOwner() {{
              if(owner == null) {{
                using(Database.UseMarsClone()) {{
                  owner = {_.Metadata.OwnerType}.TryGet(ownerRef);
                }}
              }}
              return owner;
            }}
            ΞBeforeDelete(ownerRef, getOwner);
            ΞDelete(ownerRef, getOwner);
          }}
          void Ragtime.RefObject.ITrait.Delete(object owner) {{
            {_.Metadata.OwnerType} getOwner() => ({_.Metadata.OwnerType})owner;
            {_.Metadata.Name} getOld() => this;
            ΞBeforeDelete(OwnerRef, getOwner);
            ΞDelete(OwnerRef, getOwner, getOld);
          }}
          private static void ΞBeforeDelete(Guid ownerRef, Func<global::Ragtime.RefObject.IRefObject> getOwner) => ΞBeforeDelete(ownerRef, () => ({_.Metadata.OwnerType})getOwner());
          private static void ΞBeforeDelete(Guid ownerRef, Func<{_.Metadata.OwnerType}> getOwner) {{
            {_.Metadata.FullName} old;
            using(Database.UseMarsClone()) {{
              old = TryGet(ownerRef);
            }}
            BeforeDelete.Delegate?.Invoke(ownerRef, getOwner, () => old);
          }}
          private static void ΞDelete(Guid ownerRef, Func<global::Ragtime.RefObject.IRefObject> getOwner) => ΞDelete(ownerRef, () => ({_.Metadata.OwnerType})getOwner());
          private static void ΞDelete(Guid ownerRef, Func<{_.Metadata.OwnerType}> getOwner) {{
            {_.Metadata.FullName} old;
            using(Database.UseMarsClone()) {{
              old = TryGet(ownerRef);
            }}
            ΞDelete(ownerRef, getOwner, () => old);
          }}
          private static void ΞDelete(Guid ownerRef, Func<global::Ragtime.RefObject.IRefObject> getOwner, Func<{_.Metadata.Name}> getOld) => ΞDelete(ownerRef, () => ({_.Metadata.OwnerType})getOwner(), getOld);
          private static void ΞDelete(Guid ownerRef, Func<{_.Metadata.OwnerType}> getOwner, Func<{_.Metadata.Name}> getOld) {{
            {LINES(_.Metadata.TableParts, tablePart => $"{tablePart.Name}.Table(ownerRef).Delete();")}
            Table().Where(_ => _.OwnerRef == ownerRef).Delete();
            AfterDelete.Delegate?.Invoke(ownerRef, getOwner, getOld);
          }}
          public static Event<Ragtime.RefObject.DeleteTraitEventHandler<Guid, {_.Metadata.OwnerType}, {_.Metadata.Name}>> BeforeDelete = new Event<Ragtime.RefObject.DeleteTraitEventHandler<Guid, {_.Metadata.OwnerType}, {_.Metadata.Name}>>();
          public static Event<Ragtime.RefObject.DeleteTraitEventHandler<Guid, {_.Metadata.OwnerType}, {_.Metadata.Name}>> AfterDelete = new Event<Ragtime.RefObject.DeleteTraitEventHandler<Guid, {_.Metadata.OwnerType}, {_.Metadata.Name}>>();
        ");
      }
    }

    private void Kill() {
      BlankLine();
      using (Region("Методы: Kill()")) {
        // BeforeKill and AfterKill only set Owner and notify handlers. The emitted trait code
        // changes no data here; Killed is read from the owner.
        WriteLine($@"
          void Ragtime.RefObject.ITrait.BeforeKill(object owner) {{
            Owner = ({_.Metadata.OwnerType})owner;
            BeforeKill.Delegate?.Invoke(this);
            DoBeforeKill();
          }}
        ");

        WriteLine($@"
          void Ragtime.RefObject.ITrait.AfterKill(object owner) {{
            Owner = ({_.Metadata.OwnerType})owner;
            AfterKill.Delegate?.Invoke(this);
            DoAfterKill();
          }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> BeforeKill = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> AfterKill = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoBeforeKill();
          partial void DoAfterKill();
        ");
      }
    }

    private void Revive() {
      BlankLine();
      using (Region("Методы: Revive()")) {
        // Revive mirrors Kill: set Owner, raise the event, call the partial hook, with no data
        // change made by the trait itself.
        WriteLine($@"
          void Ragtime.RefObject.ITrait.BeforeRevive(object owner) {{
            Owner = ({_.Metadata.OwnerType})owner;
            BeforeRevive.Delegate?.Invoke(this);
            DoBeforeRevive();
          }}
        ");

        WriteLine($@"
          void Ragtime.RefObject.ITrait.AfterRevive(object owner) {{
            Owner = ({_.Metadata.OwnerType})owner;
            AfterRevive.Delegate?.Invoke(this);
            DoAfterRevive();
          }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> BeforeRevive = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> AfterRevive = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoBeforeRevive();
          partial void DoAfterRevive();
        ");
      }
    }

    private void TableParts() {
      BlankLine();
      using (Region("Табличные части")) {
        // The switch matches the singular Name but returns the plural list property. An unknown
        // name falls out of the switch and throws OperationError.
        using (WriteBlock("public IEnumerable<object> GetTablePart(string name)")) {
          using (WriteBlock("switch(name)")) {
            foreach (var part in _.Metadata.TableParts) {
              WriteLine($"case \"{part.Name}\": return this.{part.NamePlural};");
            }
          }
          WriteLine($"throw new OperationError(\"F0670E73BDCD\", \"Табличная часть не найдена: \" + name);");
        }

        using (WriteBlock("public void RemoveEmptyLinesFromTableParts()")) {
          foreach (var tablePart in _.Metadata.TableParts) {
            var namePlural = tablePart.NamePlural;
            // The loop runs backwards so that RemoveAt never shifts a line that has not been
            // checked yet. Example: with [a, empty, empty], i=2 and i=1 remove, and i=0 keeps a.
            WriteLine($"if({namePlural} != null) for(int i={namePlural}.Count-1; i>=0; i--) if({namePlural}[i].IsEmpty) {namePlural}.RemoveAt(i);");
          }
        }

        using (WriteBlock("public void LoadTableParts()")) {
          WriteLines(_.Metadata.TableParts, tablePart => $"Load{tablePart.NamePlural}();");
        }

        // DoAfterChangeOwnerRef implements a partial hook by relinking every table part with
        // finalize false, so lines follow a changed OwnerRef.
        WriteLine($@"
          public void LinkTableParts(bool finalize) {{
            {LINES(_.Metadata.TableParts, tablePart => $"Link{tablePart.NamePlural}(finalize);")}
          }}
          partial void DoAfterChangeOwnerRef(Guid value) {{ LinkTableParts(false); }}
        ");
      }
    }

    private void Initialization() {
      BlankLine();
      using (Region("Инициализация")) {
        WriteLine($"[global::Ragtime.Runtime.Init]");
        // The [Init] method subscribes OnDeserialized so that a deserialized instance relinks its
        // table parts with finalize true. It then calls DoInitializeDatabase, a partial hook that
        // compiles to nothing when it has no body.
        using (WriteBlock($"private static void ΞApiInitΞ()")) {
          WriteLine($"OnDeserialized += e => e.LinkTableParts(true);");
          WriteLine($"DoInitializeDatabase();");
        }
        WriteLine($"static partial void DoInitializeDatabase();");
      }
    }

    private void Serialization() {
      BlankLine();
      using (Region("Сериализация")) {
        WriteLine($"public static Ragtime.EntityEventHandler<{_.Metadata.Name}> OnDeserialized;");
        // The serializer calls this method after filling an instance. It raises the OnDeserialized
        // handlers, including the relink registered at init, and then the partial hook.
        WriteLine($"[System.Runtime.Serialization.OnDeserialized]");
        WriteLine($"private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context){{ OnDeserialized?.Invoke(this); DoOnDeserialized(); }}");
        WriteLine($"partial void DoOnDeserialized();");
      }
    }

    private void DataService() {
      BlankLine();
      using (Region("Api: DataService")) {
        WriteLine($"[Ragtime.DataService.Service(`{_.Metadata.FullName}`)]");
        // The nested service class is emitted empty. Because it is partial, its members can come
        // from other declarations, and the attribute registers it under the trait's full name.
        using (WriteBlock("internal partial class ΞDataServiceΞ")) {
        }
      }
    }
  }
}
