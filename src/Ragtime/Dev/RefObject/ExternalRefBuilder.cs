/*
 * Emits, only when UseExternalRef is set, a partial class that implements IHasExternalRef, with a
 * static lookup by external reference and an init method that hooks record events.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class ExternalRefBuilder: BackendBuilder<DevObject> {
    public ExternalRefBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      if(!@_.Metadata.UseExternalRef) return;
      using (Region("Технология 'Внешние ссылки'")) {
        using (WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.RefObject.IHasExternalRef")) {
          // withTableParts defaults to false, so table parts load only when asked.
          WriteLine($"public static {@_.Metadata.Name} TryGetByExternalRef(string externalRef, bool withTableParts = false) => Ragtime.RefObject.Data.TryGetByExternalRef<{@_.Metadata.Name}>(externalRef, withTableParts);");
          Init();
        }
      }
    }

    /// <summary>
    /// New records start with ExternalRef null. OnApplyRules replaces a null or empty value with a
    /// fresh DbId string and keeps any value already present.
    /// </summary>
    void Init() {
      WriteLine(@$"
        [global::Ragtime.Runtime.Init]
        public static void ΞExternalRefInitΞ() {{
          OnMakeNew += (e, sourceRef) => e.ExternalRef = null;
          OnApplyRules += e => {{
            if(e.ExternalRef.IsNullOrEmpty())
              e.ExternalRef = DbId.New().ToString();
          }};
        }}
      ");
    }
  }
}
