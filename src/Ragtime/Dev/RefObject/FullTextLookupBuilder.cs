/*
 * Emits the full-text lookup part of a record's partial class: a GenerateLookupText method for the
 * record and for each table part that opts in, plus an init hook that ties them to lifecycle
 * events. Each generated GenerateLookupText feeds field values into a FullTextBuilder, lets the
 * partial DoGetLookupText add more, and stores the built text in LookupText. The init method
 * clears LookupText on make-new when the record itself uses lookup, and regenerates text on
 * completion.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class FullTextLookupBuilder: BackendBuilder<DevObject> {
    public FullTextLookupBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      // The section is emitted if either the record or any of its table parts uses full-text
      // lookup. The record's interface is added only in the first case.
      if(!@_.Metadata.UseFulltextLookup && !@_.Metadata.TableParts.Any(b => b.UseFulltextLookup)) return;
      using (Region("Технология 'Полнотекстовый поиск'")) {
        var baseClass = this.@_.Metadata.UseFulltextLookup ? ": Ragtime.RefObject.IHasFulltextLookup": "";
        using (WriteBlock($"partial class {this.@_.Metadata.Name}{baseClass}")) {
          if(this.@_.Metadata.UseFulltextLookup) {
            GenerateLookupText(this.@_.Metadata.Fields);
          }
          // Table-part classes are nested inside the record's class, so each gets its own
          // GenerateLookupText even when the record does not.
          foreach(var tablePart in this.@_.Metadata.TableParts.Where(b=>b.UseFulltextLookup)) {
            using (WriteBlock($"partial class {tablePart.Name}: Ragtime.RefObject.IHasFulltextLookup")) {
              GenerateLookupText(tablePart.Fields);
            }
          }
          // Init is written once per record, after all nested table-part classes.
          Init();
        }
      }
    }

    void GenerateLookupText(IEnumerable<Field> fields) {
      using (WriteBlock($"public void GenerateLookupText()")) {
        WriteLine(@$"var builder = new Ragtime.RefObject.FullTextBuilder();");
        
        // Field kinds are tested in order (reference, active link, enum), so a field matching
        // several takes the first branch.
        foreach(var field in fields.Where(b=> b.FulltextLookup != FieldFulltextLookup.@false)) {
          // References, active links and enums are indexed by their presentation under the target
          // metadata id. Other fields are indexed by their string form, with an exactness flag.
          if(field.IsReference)
            WriteLine($"builder.AddPresentation(`{field.RefTo.TargetType.MetadataId}`, {field.Name});");
          else if(field.IsActiveLink)
            WriteLine($"builder.AddPresentation(`{field.LinkTo.TargetType.MetadataId}`, {field.ColName}_GetKey());");
          else if(field.ValueType.IsEnumObject)
            WriteLine($"builder.AddPresentation(`{field.ValueType.MetadataId}`, {field.Name});");
          else {
            // Only the Exact setting passes true; any other non-false setting passes false.
            var exact = field.FulltextLookup == FieldFulltextLookup.Exact;
            WriteLine($"builder.Add({GetToString(field)}, `{exact}`);");
          }
        }
        WriteLine($@"
          DoGetLookupText(builder);
          LookupText = builder.Build();
        ");
      }
      // The partial declaration has no body here, so without another implementing part the
      // compiler drops the DoGetLookupText call.
      WriteLine($"partial void DoGetLookupText(Ragtime.RefObject.FullTextBuilder builder);");
    }    

    void Init() {
      // Table-part rows are regenerated only when their collection is non-null, so rows never
      // loaded are not touched.
      WriteLine(@$"
        [global::Ragtime.Runtime.Init]
        public static void ΞFullTextLookupInitΞ() {{
          {IF(this.@_.Metadata.UseFulltextLookup, () => @$"OnMakeNew.Add((e, sourceRef) => e.LookupText = null, ""FullText"", ""Presentation"");")}
          OnComplete.Add(e => {{
            {IF(this.@_.Metadata.UseFulltextLookup, () => @$"e.GenerateLookupText();")}
            {LINES(@_.Metadata.TableParts.Where(b => b.UseFulltextLookup), tablePart => @$"
              if(e.Ξ{tablePart.NamePlural} != null) 
                foreach(var r in e.Ξ{tablePart.NamePlural}) r.GenerateLookupText();
            ")}
          }}, ""FullText"", ""Presentation"");
        }}
      ");
    }
  }
}
