/*
 * Generates the server-side C# for one table part, nested inside a partial of its owner class. Run
 * first writes owner-side members: a lazily loaded list property, its loader and a linker that
 * sets each row's Owner. It then opens the nested table part class and writes query helpers,
 * lookups by Ref when referencable, cloning, presentation, completion, validation, pre-store
 * renumbering and an emptiness check. The list getter calls Load, Load calls the generated
 * Records(Guid) and Link, so these names must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.TablePart {
  public class CsBuilder<T>: BackendBuilder<T> where T: DevObject {
    public readonly Ragtime.Metadata.TablePart Entity;
    /// <summary>
    /// When Security is null or disabled, PermittedRecords falls back to plain Records. Only a
    /// non-disabled Security routes it through the owner's Guard.
    /// </summary>
    public readonly Ragtime.Metadata.Security           Security;
    public CsBuilder(Ragtime.Dev.CsBuilder<T> owner, Ragtime.Metadata.TablePart entity, Ragtime.Metadata.Security security): base(owner) {
      Entity               = entity;
      Security             = security;
    }
    /// <summary>
    /// The table part's class is nested inside a partial of the owner class, so owner-side members
    /// (list property, loader, linker) are emitted first.
    /// </summary>
    public override void Run() {
      BlankLine(1);
      using(Region("Табличная часть: " + Entity.Name)) {
        using(WriteBlock($"partial class {Entity.Owner.Name}", " {", "}")) {
          Property();
          Load();
          Link();
          BlankLine(1);
          var postfix = Entity.Referencable? ": Ragtime.RefObject.IReferencable": "";
          using(WriteBlock($"partial class {Entity.Name}{postfix}", " {", "}")) {
            Records();
            Get();
            Misc();
            Presentation();
            Complete();
            Validate();
            PreStore();
            IsEmpty();
          }
        }
      }
    }
    /// <summary>
    /// The generated getter calls Load before returning the backing field, so the first read
    /// fetches the rows. The setter only replaces the field, and a later read skips loading while
    /// the field is non-null.
    /// </summary>
    void Property() {
      var namePlural                      = Entity.NamePlural;
      // The backing field uses the "Ξ" prefix so it cannot clash with the public plural property
      // name.
      var fieldName                       = "Ξ" + namePlural;
      var listModifierAndType             = "List<" + Entity.Name + ">";
      using(WriteBlock($"public {listModifierAndType} {namePlural}", " {", "}")) {
        WriteLine($@"
          get {{ Load{namePlural}(); return {fieldName}; }}
          set => {fieldName} = value;
        ");
      }
      WriteLine($"private {listModifierAndType} {fieldName};");
    }
    /// <summary>
    /// By default, rows whose owner is killed or hidden are excluded. Records(Guid) passes true for
    /// both, so an owner's rows are always found. For example, Records(true) keeps killed owners
    /// but still drops hidden ones.
    /// </summary>
    void Records() {
      BlankLine(1);
      using(Region($"Методы: Records()")) WriteLine($@"
          public static IQueryable<{Entity.Name}> Records(bool withKilled, bool withHidden) {{
            IQueryable<{Entity.Name}> result = Table(true);
            if (!withKilled) result = result.Where(_ => !_.Owner.Killed);
            if (!withHidden) result = result.Where(_ => !_.Owner.Hidden);
            return result;
          }}
          public static IQueryable<{Entity.Name}> Records() => Records(false, false);
          public static IQueryable<{Entity.Name}> Records(bool withKilled) => Records(withKilled, false);
          public static IQueryable<{Entity.Name}> Records(Guid ownerRef) => Records(true, true).Where(_ => _.OwnerRef == ownerRef);
          public static IQueryable<{Entity.Name}> Table(Guid ownerRef) => Table().Where(_ => _.OwnerRef == ownerRef);
          {IF(Security?.Disabled == false, () => $"public static IQueryable<{Entity.Name}> PermittedRecords(bool withKilled) => {@_.Metadata.Name}.Guard.Permitted(Records(withKilled), _ => _.Owner.LabelThumbprint);", () => $"public static IQueryable<{Entity.Name}> PermittedRecords(bool withKilled) => Records(withKilled);")}
          public static IQueryable<{Entity.Name}> PermittedRecords() => PermittedRecords(false);
        ");
    }
    /// <summary>
    /// Get and TryGet exist only for referencable parts. TryGet also searches killed and hidden
    /// owners, and Get raises an OperationError when nothing matches.
    /// </summary>
    void Get() {
      if(Entity.Referencable) {
        BlankLine(1);
        using(Region($"Методы Get()"))
          WriteLine($@"
            public static {Entity.Name} Get(Guid @ref, bool withTableParts = false) {{
              var result = TryGet(@ref);
              OperationError.ThrowIf(result == null, ""B2510A2F093F.{@_.Metadata.Name}.{Entity.Name}"", $""{@_.Metadata.Name}.{Entity.Name} not found. Ref={{@ref}}"");
              return result;
            }}
            public static {Entity.Name} TryGet(Guid @ref, bool withTableParts = false) => Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
          ");
      }
    }
    /// <summary>
    /// Clone copies stored fields only, then clears OwnerRef, and also Ref and FamilyRef when
    /// referencable, so the copy is detached from any owner.
    /// </summary>
    private void Misc() {
      BlankLine(1);
      using(Region($"Утилиты")) {
        if(Entity.Referencable) WriteLine("Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;");
        WriteLine($@"
        public {Entity.Name} Clone() {{
          var result = new {Entity.Name} {{
            {LINES(Entity.Fields.Where(_ => _.IsStored), field => $"{field.Name} = this.{field.Name},")}
          }};
          result.OwnerRef = Guid.Empty;
          {IF(Entity.Referencable, () => $@"
            result.Ref = Guid.Empty;
            result.FamilyRef = Guid.Empty;
          ")}
          return result;
        }}
      ");
      }
    }
    /// <summary>
    /// With a read-only presentation field, GeneratePresentation clears the field and lets the
    /// optional partial GetPresentation fill it. If the field is still empty, the default
    /// expression built from the fields is used. Otherwise the generated method does nothing.
    /// </summary>
    void Presentation() {
      if(Entity.Referencable) {
        BlankLine(1);
        using(Region($"Presentation")) {
          if(Entity.PresentationField.Ui.ReadOnly) {
            WriteLine($@"
              public void GeneratePresentation() {{
                Presentation = null;
                GetPresentation();
                if(Presentation.IsNullOrEmpty())
                  Presentation = {DefaultPresentationExpression(Entity.Fields)};
              }}
              partial void GetPresentation();
            ");
          }
          else
            WriteLine($"public void GeneratePresentation() {{}}");
          // The Init method registers the presentation provider and hooks the owner's store and
          // delete events to update row references. For traits, the BeforeDelete handler takes
          // three parameters instead of two.
          WriteLine($@"
            [global::Ragtime.Runtime.Init]
            private static void ΞPresentationInitΞ() {{
              var typeId = `{Entity.Id}`;
              global::Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
              {@_.Metadata.FullName}.BeforeStore  += e => Ragtime.RefObject.Record.ForgetLater(typeId, e.Ref, e.{Entity.NamePlural});
              {@_.Metadata.FullName}.AfterStore   += e => Ragtime.RefObject.Record.Update(typeId, e.Ref, e.{Entity.NamePlural});
              {IF(!(@_.Metadata is Ragtime.Metadata.Trait), () => $"{@_.Metadata.FullName}.BeforeDelete += (@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, getOld().{Entity.NamePlural}.Select(_ => _.Ref), null);", () => $"{@_.Metadata.FullName}.BeforeDelete += (@ref, getOwner, getOld) => Ragtime.RefObject.Record.Update(typeId, getOld().{Entity.NamePlural}.Select(_ => _.Ref), null);")}
            }}
          ");
        }
      }
    }
    /// <summary>
    /// Complete numbers rows from 1 in list order and sets Owner before running rules. Three rows
    /// get N = 1, 2, 3. Presentation is generated before the rules run, and FamilyRef defaults to
    /// the row's own Ref afterwards. A null list is left untouched.
    /// </summary>
    void Complete() {
      BlankLine(1);
      WriteLine($@"
        public static void Complete({@_.Metadata.FullName} owner, List<{Entity.Name}> items) {{
          if(items != null) {{
            for(int i = 0; i < items.Count; i++) {{
              var item = items[i];
              item.N = i+1;
              item.Owner = owner;
              {IF(Entity.Referencable, () => $@"item.GeneratePresentation();")}
              {ApplyRules("item", Entity.Fields)}
              {IF(Entity.Referencable, () => $@"if(item.FamilyRef.IsNullOrEmpty()) item.FamilyRef = item.Ref;")}
            }}
          }}
        }}
      ");
    }
    /// <summary>
    /// The message location is built from the caption and the row's N as it currently stands.
    /// </summary>
    void Validate() {
      BlankLine(1);
      WriteLine($@"
        public static void Validate(List<{Entity.Name}> items, RuleSet ruleSet) {{
          if(items != null) {{
            foreach(var item in items) {{
              {Validate("item", Entity.Fields, "ruleSet", $@"{Entity.Ui.Caption}, строка {{item.N}}")}
            }}
          }}
        }}
      ");
    }
    /// <summary>
    /// The location string is built before N is renumbered, so pre-store messages show the row's
    /// previous number. Each row is then renumbered from 1 and given this owner.
    /// </summary>
    void PreStore() {
      BlankLine(1);
      WriteLine($@"
        internal static void ΞPreStore({@_.Metadata.FullName} owner, List<{Entity.Name}> items) {{
          if(items != null) {{
            for(int i = 0; i < items.Count; i++) {{
              var item = items[i];
              var location = $""{Entity.Ui.Caption}, строка {{item.N}}"";
              item.N = i+1;
              item.Owner = owner;
              {PreStore("item", Entity.Fields, "{location}")}
            }}
          }}
        }}
      ");
    }
    /// <summary>
    /// Loading happens only while the backing list is null. An owner with an empty Ref gets a new
    /// empty list without a query. Otherwise rows come from Records(ownerRef) inside
    /// Database.UseMarsClone(). Link(false) then sets each row's Owner.
    /// </summary>
    void Load() {
      var namePlural = Entity.NamePlural;
      var fieldName = "Ξ" + namePlural;
      var listModifierAndType = "List<" + Entity.Name + ">";
      BlankLine(1);
      using(WriteBlock($"public void Load{namePlural}()", " {", "}")) {
        WriteLine($@"
          if({fieldName} == null) {{
            {listModifierAndType} result;
            if(this.Ref == Guid.Empty)
              result = new {listModifierAndType}();
            else {{
              using(Database.UseMarsClone()) {{
                result = {Entity.Name}.Records(this.Ref).ToList();
              }}
            }}
            {fieldName} = result;
            Link{namePlural}(false);
          }}
        ");
      }
    }
    void Link() {
      var namePlural = Entity.NamePlural;
      var fieldName = "Ξ" + namePlural;
      var listModifierAndType = "List<" + Entity.Name + ">";
      BlankLine(1);
      using(WriteBlock($"public void Link{namePlural}(bool finalize)", " {", "}")) {
        // With finalize true a null list becomes empty; every row then gets this owner as its
        // Owner.
        WriteLine($@"if(finalize) {fieldName} = {fieldName} ?? new {listModifierAndType}(); if({fieldName} != null) foreach(var r in {fieldName}) r.Owner = this;");
      }
    }

    /// <summary>
    /// The partial GetIsEmpty decides first. If it leaves the result null, the row is empty only
    /// when every checked field is null (for system objects) or IsNullOrEmpty. With fields A and B
    /// the expression reads true &amp;&amp; A.IsNullOrEmpty() &amp;&amp; B.IsNullOrEmpty().
    /// </summary>
    void IsEmpty() {
      BlankLine(1);
      WriteLine($@"
        public bool IsEmpty {{
          get {{
            bool? result = null;
            GetIsEmpty(ref result);
            if(result == null) {{
              result = true
              {LINES(@FieldsForEmptyCheck(), f => f.ValueType.IsSystemObject ? (FormattableString)$"&& {f.Name} == null" : $"&& {f.Name}.IsNullOrEmpty()")}
              ;
            }}
            return result.Value;
          }}
        }}
        partial void GetIsEmpty(ref bool? result);
      ");
    }
    private IEnumerable<Field> FieldsForEmptyCheck() {
      foreach(var field in Entity.Fields.Where(_ => _.IsStored)) {
        // Fields hidden on the form or everywhere do not make a row non-empty.
        switch(field.Ui.Hidden) {
          case FieldHide.Form:
          case FieldHide.@true:
            continue;
        }
        // OwnerRef and N are always set by Complete and PreStore, so they must not count as
        // content.
        switch(field.Name) {
          case "OwnerRef":
          case "N":
            continue;
        }
        yield return field;
      }
    }
  }
}
