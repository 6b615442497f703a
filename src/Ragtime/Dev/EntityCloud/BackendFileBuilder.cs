/*
 * Generates the backend partial class for an entity cloud that implements
 * Ragtime.EntityCloud.IHandler. Run writes the class shell and then the member groups. GetSeed and
 * GetData each emit public methods plus partial hooks that the hand-written side may implement.
 * Other emits the SeedRef field, its Initialize setter and a startup registration. SeedRef, set by
 * Initialize, is the state that the generated seed and data methods read.
 */
using System;
using System.Linq;
using Ragtime.Metadata;
namespace Ragtime.Dev.EntityCloud {
  class BackendFileBuilder: BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject): base(devObject, null) { }
    public override void Run()
    {
      Preamble();
      using (MainNamespace()) {
        using (MainClass()) {
          XmlDoc(_.Metadata.Doc);
          GeneratedCodeAttribute();
          MetadataAttributes(_.Metadata);
          using (WriteBlock($@"public partial class {_.Metadata.Name}: Ragtime.EntityCloud.IHandler", " {", "}")) {
            MetadataMembers(_.Metadata);
            GetSeed();
            GetCount();
            GetData();
            Other();
          }
        }
      }
    }
    void GetSeed()
    {
      // Doubled braces in these interpolated strings become single braces in the output. If
      // DoGetSeed has no implementation, the compiler drops the call, and the seed is loaded by
      // SeedRef from the seed type.
      WriteLine($@"
        public object GetSeed() {{
          object result = null;
          DoGetSeed(ref result);
          if(result == null)
            result = {_.SeedType().GetFullName(true)}.Get(SeedRef);
          return result;
        }}
        partial void DoGetSeed(ref object result);
      ");
    }
    void GetCount()
    {
      // An unknown part name yields 0 here, and an empty array in GetData, instead of an error.
      WriteLine($@"
        public int GetCount(string partName) {{
          switch(partName) {{
            {LINES(_.Metadata.Parts, p => $@"case ""{p.Name}"": return Get{p.Name}Data().Count();")}
            default: return 0;
          }}
        }}
      ");
    }
    void GetData()
    {
      WriteLine($@"
        public object[] GetData(string partName) {{
          switch(partName) {{
            {LINES(_.Metadata.Parts, p => $@"case ""{p.Name}"": return Get{p.Name}Data().ToArray();")}
            default: return new object[0];
          }}
        }}
      ");
      // Each part gets a private loader. When its DoGet hook is absent or leaves the result null,
      // the loader returns an empty queryable, so GetCount and GetData never see null.
      foreach (var p in _.Metadata.Parts) {
        var type = _.PartType(p).GetFullName(true);
        WriteLine($@"
          private IQueryable< {type}> Get{p.Name}Data() {{
            IQueryable<{type}> result = null;
            DoGet{p.Name}Data(SeedRef, ref result);
            return result ?? Enumerable.Empty<{type}>().AsQueryable();
          }}
          partial void DoGet{p.Name}Data(Guid @ef, ref IQueryable<{type}> result);
        ");
      }
    }
    void Other()
    {
      WriteLine($@"
        private Guid SeedRef;
        public void Initialize(Guid seedRef) => SeedRef = seedRef;
        [global::Ragtime.Runtime.Init]
        public static void ΞEntityCloudInitΞ() {{
          Ragtime.EntityCloud.EntityCloud.RegisterHandler<{_.Metadata.FullName}>();
        }}
      ");
    }
  }
}
