/*
 * Generates the C# source for the runtime API of one reference object type (a partial class) by
 * writing text through the base builder's WriteLine, WriteBlock and Region helpers. Run emits the
 * class header and then calls each section generator in a fixed order, and that order is the order
 * of the sections in the output. Every section reads the type description from _.Metadata and
 * loops over its table parts. The emitted methods call each other: Write runs Complete, Calculate,
 * Validate and Store, and Store calls ΞPreStore and WriteLog. Kill and Revive go through Store and
 * Write, and the init methods hook handlers onto the static events declared by other sections.
 */
using System;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {

  /// <summary>
  /// Inside the interpolated templates, doubled braces become literal braces in the output, and
  /// single braces splice in metadata values at generation time.
  /// </summary>
  internal class ApiBuilder: BackendBuilder<DevObject> {

    public ApiBuilder(CsBuilder<DevObject> owner) : base(owner) { }

    /// <summary>
    /// Every section writes into the same partial class block. Moving a call only changes where its
    /// members appear in the generated file, but a section is emitted only if its call stays here.
    /// </summary>
    public override void Run() {
      BlankLine();
      using (Region("Api")) {
        // Document types also implement IDocument. The type list is built as plain text and
        // spliced after the colon, e.g. "...IRefObject, global::Ragtime.RefObject.IDocument".
        string @base = "global::Ragtime.RefObject.IRefObject";
        if (this._.Metadata.IsDocument)
          @base += ", global::Ragtime.RefObject.IDocument";
        using (WriteBlock($"partial class {_.Metadata.Name}: {@base}")) {
          Construct();
          Records();
          Presentation();
          Get();
          Write();
          Delete();
          Kill();
          Revive();
          Present();
          Log();
          Misc();
          TableParts();
          Initialization();
          Serialization();
          DataService();
        }
      }
    }

    /// <summary>
    /// Emits a parameterless constructor that forwards to the partial DoConstruct hook, together
    /// with MakeNew, which turns an existing instance into an unsaved copy of itself.
    /// </summary>
    private void Construct() {
      BlankLine();
      WriteLine($@"
        public {this._.Metadata.Name} () {{
          DoConstruct();
        }}
      ");
      using (WriteBlock($"public void MakeNew()")) {
        // sourceRef is captured before Ref is cleared, so OnMakeNew and DoMakeNew still receive
        // the identity of the record being copied. Killed is reset so the copy starts out alive.
        WriteLine(@$"
          BeforeMakeNew.Delegate?.Invoke(this);
          var sourceRef = Ref;
          Ref = Guid.Empty;
          FamilyRef = Guid.Empty;
          Killed = false;
        ");
        // Only referencable table parts have their own Ref and FamilyRef, so only their lines are
        // reset. The null check skips table parts that were never loaded.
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
        // The hooks run after all identities are cleared, so a handler sees the copy in its new
        // state, plus the old reference.
        WriteLine(@$"
          OnMakeNew.Delegate?.Invoke(this, sourceRef);
          DoMakeNew(sourceRef);
        ");
      }
      // The events are static, so a handler added once applies to every instance of the generated
      // type.
      WriteLine($@"
        public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> BeforeMakeNew = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
        public static Event<Ragtime.RefObject.NewEventHandler<Guid, {_.Metadata.Name}>> OnMakeNew = new Event<Ragtime.RefObject.NewEventHandler<Guid, {_.Metadata.Name}>>();
        partial void DoConstruct();
        partial void DoMakeNew(Guid sourceRef);
      ");
    }

    private void Records() {
      BlankLine();
      using (Region("Методы: Records()")) {
        // Records(false, false) hides killed and hidden rows. For example, Records(true) keeps
        // killed rows but still drops hidden ones. TryGet uses Records(true, true) so it can find
        // any row.
        WriteLine(@$"
          /// <summary>Активные записи</summary>
          public static IQueryable<{_.Metadata.Name}> Records(bool withKilled, bool withHidden) {{
            IQueryable<{_.Metadata.Name}> result = Table(true);
            if (!withKilled) result = result.Where(_ => !_.Killed);
            if (!withHidden) result = result.Where(_ => !_.Hidden);
            return result;
          }}
          public static IQueryable<{_.Metadata.Name}> Records() => Records(false, false);
          public static IQueryable<{_.Metadata.Name}> Records(bool withKilled) => Records(withKilled, false);
        ");
      }
    }

    private void Presentation() {
      using (Region("Presentation")) {
        // A read-only presentation field is computed. The custom GetPresentation runs first, and
        // the default expression built from the fields is used only when the result is null or an
        // empty string. An editable presentation gets an empty GeneratePresentation.
        if (_.Metadata.PresentationField.Ui.ReadOnly) {
          WriteLine(@$"
            public void GeneratePresentation() {{
              Presentation = null;
              GetPresentation();
              if(Presentation == null || Presentation == """")
                Presentation = {DefaultPresentationExpression(_.Metadata.Fields)};
            }}
            partial void GetPresentation();
          ");
        }
        else
          WriteLine($"public void GeneratePresentation() {{}}");
        // The lookup goes through the shared presentation service by type id. When the service
        // returns null, the caller's defaultValue is returned.
        WriteLine(
          @$"public static string PresentationOf(Guid @ref, string defaultValue = ""(неизвестно)"") => Ragtime.Presentation.Service.Get(`{_.Metadata.Id}`, @ref) ?? defaultValue;"
        );
        // This is run through the Init attribute. Clearing Presentation on MakeNew and
        // regenerating it on OnComplete means a copied record never keeps the source's text.
        // Record.Update runs after every store and delete so the stored presentation follows the
        // data.
        WriteLine(@$"
          [global::Ragtime.Runtime.Init]
          private static void ΞPresentationInitΞ() {{
            var typeId = `{_.Metadata.Id}`;
            OnMakeNew.Add((e, sourceRef) => e.Presentation = null, ""Presentation"", ""Numerator"");
            OnComplete.Add(e => e.GeneratePresentation(), ""Presentation"", ""Numerator"");
            global::Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            {_.Metadata.FullName}.AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), ""Presentation"", ""Numerator"");
            {_.Metadata.FullName}.AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), ""Presentation"", ""Numerator"");
          }}
        ");
      }
    }

    private void Get() {
      BlankLine();
      using (Region("Методы: Get()")) {
        // Get is the strict form of TryGet: a missing record raises OperationError with the type
        // name and the reference in the message, instead of returning null.
        using (WriteBlock($"public static {_.Metadata.Name} Get(Guid @ref, bool withTableParts = false)")) {
          WriteLine(@$"
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, ""C549B6378222.{_.Metadata.Name}"", $""{_.Metadata.Name} не найден.Ref={{@ref}}"");
            return result;
          ");
        }
        using (WriteBlock($"public static {_.Metadata.Name} TryGet(Guid @ref, bool withTableParts = false)")) {
          // Table parts load only when the record was found and the caller asked for them.
          // Otherwise the collections are left as they are.
          WriteLine(@$"
            var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
            if(result != null && withTableParts) result.LoadTableParts();
            return result;
          ");
        }
      }
    }

    private void Write() {
      BlankLine();
      using (Region("Методы: Write()")) {
        // The whole pipeline runs in one transaction, and Store opens its own nested transaction
        // inside it. An exception in Complete, Calculate or Validate means Commit is never
        // reached.
        WriteLine(@$"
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
        BlankLine();
        // The batch form completes, calculates and validates every record before any of them is
        // stored. One failing record therefore stops the whole batch before anything is written.
        WriteLine(@$"
          public static void Write(IEnumerable<{_.Metadata.Name}> records) {{
            using (var tran = Database.Current.EnterTransaction()) {{
              foreach(var r in records) {{
                r.Complete();
                r.Calculate();
                r.Validate();
              }}
              Store(records);
              tran.Commit();
            }}
          }}
        ");
        BlankLine();
        using (WriteBlock($"public void Complete()")) {
          // Each Complete assigns a fresh Ver, which Store later sends with its signal. FamilyRef
          // defaults to Ref only after the hooks and ApplyRules have run, so a hook may set its
          // own FamilyRef first.
          WriteLine(@$"
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            DoComplete();
            ApplyRules();
            if(FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
          ");
        }
        WriteLine(@$"
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> OnComplete = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoComplete();
        ");
        BlankLine();
        using (WriteBlock($"public IEnumerable<string> Calculate(IEnumerable<string> sources = null)")) {
          // Handlers report names through setResult. The HashSet removes duplicates, so reporting
          // ["A","B"] and then ["B"] returns {A, B}. DoCalculate cannot add to the result.
          WriteLine(@$"
            var result = new HashSet<string>();
            Action<IEnumerable<string>> setResult = value => {{ foreach(var item in value) result.Add(item); }};
            OnCalculate.Delegate?.Invoke(this, sources, setResult);
            DoCalculate();
            return result;
          ");
        }
        WriteLine(@$"
          public static Event<Ragtime.Calculation.CalculationEventHandler<{_.Metadata.Name}>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<{_.Metadata.Name}>>();
          partial void DoCalculate();
        ");
        BlankLine();
        using (WriteBlock($"public void Validate()")) {
          // Both the old record and the diff are loaded lazily, only when a rule or handler asks
          // for them. The old record is read through a MARS clone, and only when Ref is non-empty.
          // If it is not found, old stays null and the lookup is tried again on the next call.
          WriteLine(@$"
            {_.Metadata.Name} old = null;
            Func<{_.Metadata.Name}> getOld = () => {{
              if(old == null && Ref != Guid.Empty) {{
                using(Database.UseMarsClone()) {{
                  old = TryGet(Ref);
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
          WriteLine(@$"var ruleSet = GetRuleSet(this);");
          // locationExpr is C# source for an interpolated string, so the generated code evaluates
          // it at run time. It yields "Документ" or, with a presentation P, "Документ.\n(P)". The
          // same expression is repeated in ΞPreStore.
          var locationExpr = "$\"Документ{(this.Presentation == null? \"\": \".\\n(\" + this.Presentation + \")\")}\"";
          WriteLine($"var location = {locationExpr};");
          // For hierarchies that have folders with their own field set, the generated code chooses
          // at run time between the folder fields and the item fields by IsFolder.
          if (_.Metadata.Hierarchy.In(Metadata.HierarchyType.Hybrid, Metadata.HierarchyType.ItemsAndFolders) && !_.Metadata.Folder.IsEmpty) {
            WriteLine(@$"
              if(IsFolder) {{
                {Validate("this", _.Metadata.Folder.GetFields(), "ruleSet", "{location}")}
              }}
              else {{
                {Validate("this", _.Metadata.Fields, "ruleSet", "{location}")}
              }}
            ");
          } else
            WriteLine($@"{Validate("this", _.Metadata.Fields, "ruleSet", "{location}")}");
          // Each table part validates its lines against the column rules of its own section of the
          // same rule set.
          foreach (var tablePart in _.Metadata.TableParts) {
            WriteLine($"{tablePart.Name}.Validate(Ξ{tablePart.NamePlural}, ruleSet.{tablePart.Name}.Columns);");
          }
          WriteLine(@$"
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
            DoValidate(getOld, getDiff);
          ");
        }
        WriteLine($@"public static Event<Ragtime.RefObject.ValidateEventHandler<{_.Metadata.FullName}>> OnValidate = new Event<Ragtime.RefObject.ValidateEventHandler<{_.Metadata.FullName}>>();");
        WriteLine($@"partial void DoValidate(Func<{_.Metadata.FullName}> getOld, Func<Ragtime.EntityDiff> getDiff);");
        BlankLine();
        using (WriteBlock($"public void ApplyRules()")) {
          // Field rules apply first, then each table part completes its lines with this record as
          // owner, and only then do the handlers run.
          WriteLine(@$"{ApplyRules("this", _.Metadata.Fields, _.Metadata.Security)}");
          foreach (var tablePart in _.Metadata.TableParts) {
            WriteLine($"{tablePart.Name}.Complete(this, Ξ{tablePart.NamePlural});");
          }
          WriteLine(@$"
            OnApplyRules.Delegate?.Invoke(this);
            DoApplyRules();
          ");
        }
        WriteLine(@$"
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> OnApplyRules = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoApplyRules();
        ");
        BlankLine();
        // A table part whose collection is null was not loaded, and its stored lines stay
        // untouched. A loaded collection replaces all its lines: delete by owner, then bulk copy.
        // Signal.Notify runs only after the transaction block exits without an exception.
        WriteLine(@$"
          public void Store() {{
            using(var tran = Database.Current.EnterTransaction()) {{
              ΞPreStore();
              BeforeStore.Delegate?.Invoke(this);
              DoBeforeStore();
              Database.InsertOrReplace(this);
              {LINES(_.Metadata.TableParts, tablePart => $"if(Ξ{tablePart.NamePlural} != null) {{ {tablePart.Name}.Table(Ref).Delete(); Database.BulkCopy(Ξ{tablePart.NamePlural}); }}")}
              WriteLog();
              AfterStore.Delegate?.Invoke(this);
              DoAfterStore();
              tran.Commit();
            }}
            Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
          }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>> BeforeStore = new Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>>();
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>> AfterStore = new Event<Ragtime.EntityEventHandler<{_.Metadata.FullName}>>();
          partial void DoBeforeStore();
          partial void DoAfterStore();
        ");
        BlankLine();
        // records is enumerated several times here, so it must return the same items each time.
        // Only records with a loaded collection have their lines deleted and re-inserted, using
        // the refs collected for that table part.
        WriteLine(@$"
          public static void Store(IEnumerable<{_.Metadata.Name}> records) {{
            using(var tran = Database.Current.EnterTransaction()) {{
              foreach(var r in records) {{
                r.ΞPreStore();
                BeforeStore.Delegate?.Invoke(r);
                r.DoBeforeStore();
              }}
              Database.Merge(records);
              {LINES(_.Metadata.TableParts, tablePart => @$"
                {{
                  var refs = records.Where(r => r.Ξ{tablePart.NamePlural} != null).Select(_ => _.Ref).ToArray();
                  {tablePart.Name}.Table().Where(_ => refs.Contains(_.OwnerRef)).Delete(); 
                  Database.BulkCopy(records.Where(r => r.Ξ{tablePart.NamePlural} != null).SelectMany(_ => _.Ξ{tablePart.NamePlural})); 
                }}
              ")}
              WriteLog(records);
              foreach(var r in records) {{
                AfterStore.Delegate?.Invoke(r);
                r.DoAfterStore();
              }}
              tran.Commit();
            }}
            foreach(var r in records) 
              Ragtime.RefObject.Signal.Notify(Metadata.Id, r.FamilyRef, r.Ver);
          }}
        ");
        BlankLine();
        // Prepares field values and then each table part's lines for storage. It is called from
        // both Store methods, before BeforeStore.
        using (WriteBlock($"private void ΞPreStore()")) {
          var locationExpr = "$\"Документ{(this.Presentation == null? \"\": \".\\n(\" + this.Presentation + \")\")}\"";
          WriteLine($"var location = {locationExpr};");
          WriteLine($"{PreStore("this", _.Metadata.Fields, "{location}")}");
          foreach (var tablePart in _.Metadata.TableParts)
            WriteLine($"{tablePart.Name}.ΞPreStore(this, Ξ{tablePart.NamePlural});");
        }
      }
    }

    private void Delete() {
      BlankLine();
      using (Region("Методы: Delete()")) {
        // The old state is read before deleting, through a MARS clone, so the delete handlers can
        // still see the removed record through the getOld closure.
        WriteLine(@$"
          public static void Delete(Guid @ref) {{
            {_.Metadata.FullName} old;
            using(Database.UseMarsClone()) {{
              old = TryGet(@ref);
            }}
            Delete(@ref, () => old);
          }}
        ");
        WriteLine(@$"
          private static void Delete(Guid @ref, Func<{_.Metadata.Name}> getOld) {{
            using (var tran = Database.Current.EnterTransaction()) {{
              BeforeDelete.Delegate?.Invoke(@ref, getOld);
              _Delete(@ref);
              AfterDelete.Delegate?.Invoke(@ref, getOld);
              tran.Commit();
            }}
          }}
        ");
        // Table part rows are removed before the main row. This helper raises no events and opens
        // no transaction of its own.
        WriteLine(@$"
          private static void _Delete(Guid @ref) {{
            {LINES(_.Metadata.TableParts, tablePart => $"{tablePart.Name}.Table(@ref).Delete();")}
            Table().Where(_ => _.Ref == @ref).Delete();
          }}
        ");
        // The explicit IRefObject._Delete skips the events and the transaction. The instance
        // Delete passes itself as the old record, so nothing is read from the database.
        WriteLine(@$"
          void Ragtime.RefObject.IRefObject._Delete() => _Delete(Ref);
          public void Delete() => Delete(this.Ref, () => this);
          public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, {_.Metadata.Name}>> BeforeDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, {_.Metadata.Name}>>();
          public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, {_.Metadata.Name}>> AfterDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, {_.Metadata.Name}>>();
        ");
      }
    }

    private void Kill() {
      BlankLine();
      using (Region("Методы: Kill()")) {
        // Kill is a soft delete: it only sets Killed and calls Store, so Complete, Calculate and
        // Validate do not run. All hooks share one transaction.
        WriteLine(@$"
          public void Kill() {{
            using (var tran = Database.Current.EnterTransaction()) {{
              BeforeKill.Delegate?.Invoke(this);
              DoBeforeKill();
              Killed = true;
              Store();
              AfterKill.Delegate?.Invoke(this);
              DoAfterKill();
              tran.Commit();
            }}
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
        // Revive is refused unless the record is killed. It uses Write rather than Store, so a
        // revived record is completed and validated again.
        WriteLine(@$"
          public void Revive() {{
            OperationError.ThrowIf(!Killed, ""407823092DCC"", ""Запись не помечена как удаленная"");
            using(var tran = Database.Current.EnterTransaction()) {{
              BeforeRevive.Delegate?.Invoke(this);
              DoBeforeRevive();
              Killed = false;
              Write();
              AfterRevive.Delegate?.Invoke(this);
              DoAfterRevive();
              tran.Commit();
            }}
          }}
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> BeforeRevive = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          public static Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>> AfterRevive = new Event<Ragtime.EntityEventHandler<{_.Metadata.Name}>>();
          partial void DoBeforeRevive();
          partial void DoAfterRevive();
        ");
      }
    }

    private void Present() {
      BlankLine();
      using (Region("Методы: Present()")) {
        WriteLine(@$"
          public void Present() => DoPresent();
          partial void DoPresent();
        ");
      }
    }

    private void Log() {
      BlankLine();
      using (Region("Методы: Log")) {
        // Every log operation delegates to the shared CodeHelper. The batch overload also passes
        // the type's static Metadata.
        WriteLine(@$"
          public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
          public static void WriteLog(IEnumerable<{_.Metadata.Name}> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, {_.Metadata.Name}.Metadata);
          public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
          public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
          public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
        ");
      }
    }

    private void Misc() {
      BlankLine();
      using (Region("Утилиты")) {
        // The type id comes from GetMetadata, so a reference resolves to this type's metadata id.
        WriteLine(@$"Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;");
      }
    }

    private void TableParts() {
      BlankLine();
      using (Region("Табличные части")) {
        // The case labels use the singular Name, but return the collection property named by
        // NamePlural. An unknown name falls out of the switch to the throw.
        using (WriteBlock($"public IEnumerable<object> GetTablePart(string name)")) {
          using (WriteBlock($"switch(name)")) {
            foreach (var tablePart in _.Metadata.TableParts)
              WriteLine($"case \"{tablePart.Name}\": return this.{tablePart.NamePlural};");
          }
          WriteLine($"throw new OperationError(\"18E98E730B62\", \"Табличная часть не найдена: \" + name);");
        }
        using (WriteBlock($"public void RemoveEmptyLinesFromTableParts()")) {
          foreach (var tablePart in _.Metadata.TableParts) {
            var namePlural = tablePart.NamePlural;
            WriteLine($"if({namePlural} != null) for(int i={namePlural}.Count-1; i>=0; i--) if({namePlural}[i].IsEmpty) {namePlural}.RemoveAt(i);");
          }
        }
        using (WriteBlock($"public void LoadTableParts()")) {
          WriteLines(_.Metadata.TableParts, tablePart => $"Load{tablePart.NamePlural}();", finalNl: true);
        }
        // Changing Ref relinks the lines with finalize false. Deserialization later relinks them
        // with finalize true.
        WriteLine(@$"
          public void LinkTableParts(bool finalize) {{
            {LINES(_.Metadata.TableParts, tablePart => $"Link{tablePart.NamePlural}(finalize);")}
          }}
          partial void DoAfterChangeRef(Guid value) {{ LinkTableParts(false); }}
        ");
      }
    }

    private void Initialization() {
      BlankLine();
      using (Region("Инициализация")) {
        WriteLine(@$"[global::Ragtime.Runtime.Init]");
        using (WriteBlock($"private static void ΞApiInitΞ()")) {
          // This registers the Ref type and the array-of-Ref type for this class before any other
          // init code runs in this method.
          WriteLine(@$"Ragtime.Ref<{_.Metadata.FullName}>.Initialize();");
          WriteLine(@$"Ragtime.Array<Ragtime.Ref<{_.Metadata.FullName}>>.Initialize();");
          // The attachment transition handler is hooked only for types that have both attachments
          // and a state model.
          if (_.Metadata.UseAttachments && _.Metadata.HasStateModel)
            WriteLine(@$"OnTransition += Ragtime.RefObject.Attachment.ProcessTransition;");
          // After deserialization, the table part lines are linked back to their owner.
          WriteLine(@$"OnDeserialized += e => e.LinkTableParts(true);");
          WriteLine(@$"DoInitializeDatabase();");
        }
        WriteLine(@$"static partial void DoInitializeDatabase();");
      }
    }

    private void Serialization() {
      BlankLine();
      using (Region("Сериализация")) {
        WriteLine(@$"public static Ragtime.EntityEventHandler<{_.Metadata.Name}> OnDeserialized;");
        WriteLine(@$"[System.Runtime.Serialization.OnDeserialized]");
        // The static OnDeserialized delegate runs first, then the partial DoOnDeserialized. Both
        // fire from the standard OnDeserialized serialization callback.
        WriteLine(@$"private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context){{ OnDeserialized?.Invoke(this); DoOnDeserialized(); }}");
        WriteLine(@$"partial void DoOnDeserialized();");
      }
    }

    private void DataService() {
      BlankLine();
      using (Region("Api: DataService")) {
        WriteLine(@$"[Ragtime.DataService.Service(`{_.Metadata.FullName}`)]");
        // One query method is emitted for the object itself and one for each table part, all in a
        // nested service class.
        using (WriteBlock($"internal partial class ΞDataServiceΞ")) {
          WriteQueryMethod(_.Metadata);
          foreach(var tablePart in _.Metadata.TableParts) WriteQueryMethod(tablePart);
        }
      }
      void WriteQueryMethod(ITableLike entity) {
        // The method name embeds the entity id in "N" format (32 hex digits, no hyphens), so the
        // name is unique per entity. Results start from PermittedRecords, are filtered by the
        // optional "filter" parameter and are serialized at object depth.
        WriteLine(@$"
          [Ragtime.DataService.Method]
          public static void Query{entity.Id.ToString("N")}(Ragtime.DataService.Call call) {{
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

}
