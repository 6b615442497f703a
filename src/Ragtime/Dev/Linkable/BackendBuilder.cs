/*
 * Emits backend code for an entity that can be linked to by key. Into a partial class it writes
 * cache helpers, a Key struct with one field per key field, and a presentation provider that looks
 * up display strings by key. After that class it writes an initializer that registers the provider
 * under the metadata id. KeyAsPredicate and KeyAsInitializer turn the key field list into the
 * comparison and initializer text that these pieces share.
 */
using System.Linq;

namespace Ragtime.Dev.Linkable {
  public class BackendBuilder<T>: Ragtime.Dev.BackendBuilder<T> where T: DevObject{
    private readonly Metadata.ILinkable Entity;
    public BackendBuilder(CsBuilder<T> owner, Metadata.ILinkable data) : base(owner) { Entity = data; }
    public override void Run() {
      // When the entity is not assigned, nothing is emitted, not even the Init registration.
      if(!Entity.Assigned) return;
      BlankLine(1);
      using(WriteBlock($"partial class {@_.Metadata.Name}", " {", "}")) {
        CodeHelper();
        Key();
        PresentationProvider();
      }
      // Init is written after the partial class has closed, so the initializer sits in its own
      // private namespace.
      Init();
    }

    //----------------------------------------

    void CodeHelper() {
      using(WriteBlock($"public static class CodeHelper", " {", "}")) {
        GetCached();
        SetCached();
      }
    }

    //----------------------------------------

    void GetCached() {
      BlankLine(1);
      var type = "global::" + (Entity as Metadata.ITableLike).FullName;
      using(WriteBlock($"public static {type} GetCached(ref {type} _cache, Key key)", " {", "}")) {
        // The generated code reloads only when the cache is empty or holds a different key. With
        // key fields A and B, the condition reads _cache.A == key.A&&_cache.B == key.B.
        using(WriteBlock($"if(_cache == null || !({KeyAsPredicate("_cache", "key")}))", " {", "}")) {
          WriteLine($"_cache = {type}.Table().FirstOrDefault(_ => {KeyAsPredicate("_", "key")});");
          // When no row matches, a new instance is built with just its key fields copied from key,
          // so the generated GetCached does not return null.
          WriteLine($"if(_cache == null) _cache = new {type} {{ {KeyAsInitializer("key")} }};");
        }
        WriteLine($"return _cache;");
      }
    }

    void SetCached() {
      BlankLine(1);
      var type = "global::" + (Entity as Metadata.ITableLike).FullName;
      using(WriteBlock($"public static void SetCached(ref {type} _cache, {type} value, Action<{type}> setKey)", " {", "}")) {
        // A null value is swapped for a new empty instance, so setKey always gets an object to
        // write the key into.
        WriteLine($"if(value == null) value = new {type}();");
        WriteLine($"_cache = value;");
        WriteLine($"setKey(value);");
      }
    }

    //----------------------------------------

    void Key() {
      BlankLine(1);
      using(WriteBlock($"public struct Key", " {", "}")) {
        foreach(var field in Entity.Key.GetFields())
          WriteLine($"public {field.Type} {field.Name};");
      }
    }

    void PresentationProvider() {
      BlankLine(1);
      using(WriteBlock($"public class PresentationProvider: global::Ragtime.Presentation.ProviderBase<Key>", " {", "}")) {
        // While the database is in service mode, the provider reports that it is not ready.
        WriteLine($"public override bool Ready => !Database.InServiceMode;");
        WriteLine($"public readonly static global::Ragtime.Presentation.IProvider Provider = new PresentationProvider();");
        using(WriteBlock($"protected override IEnumerable<(Key, string)> GetPresentations(ISet<Key> values, Guid typeId)", " {", "}")) {
          // A single key field uses one batched query, and any other field count uses one query
          // per key.
          if(Entity.Key.GetFieldNames().Count == 1) SingleKeyPresentations(); else CompositeKeyPresentations();
        }
      }
    }

    void Init() {
      // The "N" format gives 32 hex digits without hyphens, which makes the id usable inside the
      // class name.
      var uid = @_.Metadata.Id.ToString("N");
      BlankLine(2);
      using(PrivateNamespace("Инициализация")) {
        using(WriteBlock($"internal static partial class _{uid}_Init", " {", "}")) {
          WriteLine($@"
            [global::Ragtime.Runtime.Init]
            private static void Initialize() {{
              global::Ragtime.Presentation.Service.RegisterProvider(`{@_.Metadata.Id}`, global::{@_.Metadata.FullName}.PresentationProvider.Provider);
            }}
          ");
        }
      }
    }

    //----------------------------------------

    string KeyAsPredicate(string left, string right) {
      // A null prefix leaves bare field names, so "_" gives _.A == key.A for lambda parameters.
      left = left == null ? "" : left + ".";
      right = right == null ? "" : right + ".";
      return Utils.Join(
        Entity.Key.GetFieldNames().Select(f => left + f + " == " + right + f),
        "&&"
      );
    }

    string KeyAsInitializer(string source) {
      var src = source == null ? "" : source + ".";
      return Utils.Join(
        Entity.Key.GetFieldNames().Select(f => f + " = " + src + f),
        ", "
      );
    }

    //----------------------------------------

    void SingleKeyPresentations() {
      var fieldName = Entity.Key.GetFieldNames()[0];
      var presentationField = Entity.PresentationField.Name;
      // When the presentation value is null, the result falls back to the key's text, so every
      // matched row yields an entry.
      WriteLine($@"
          var keys = values.Select(_ => _.{fieldName}).ToArray();
          using(Database.UseMarsClone()) {{
            return Database.GetTable<global::{(Entity as Metadata.ITableLike).FullName}>()
              .Where(_ => keys.Contains(_.{fieldName}))
              .Select(_ => new {{ Key = _.{fieldName}, Presentation = _.{presentationField} }} )
              .ToArray()
              .Select(_ => (Value: new Key {{ {fieldName} = _.Key }}, Presentation: _.Presentation?.ToString() ?? $""{{_.Key}}"" ));
          }}
        ");
    }

    void CompositeKeyPresentations() {
      // Keys whose presentation comes back null are left out of the result, unlike in the
      // single-key path.
      WriteLine($@"
            var result = new List<(Key Value, string Presentation)>();
            using(Database.UseMarsClone()) {{
              var table = Database.GetTable<global::{(Entity as Metadata.ITableLike).FullName}>();
              foreach(var key in values) {{
                var presentation = table.Where(_ => {KeyAsPredicate("_", "key")}).Select(_ => _.{Entity.PresentationField.Name}.ToString()).FirstOrDefault();
                if(presentation != null)
                  result.Add((key, presentation));
              }}
            }}
            return result;
          ");
    }
  }
}
