/*
 * Emits, when discussions are enabled, partial loaders for the last discussion message and for the
 * message count.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class DiscussionBuilder: BackendBuilder<DevObject> {
    public DiscussionBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      if(!@_.Metadata.UseDiscussion) return;
      using (Region("Технология 'Обсуждения'")) {
        using (WriteBlock($"partial class {@_.Metadata.Name}", " {", "}")) {
          // Each loader makes one GetInfo call and fills both values, setting the other property
          // as well, so a single load serves both.
          WriteLine(@$"
            partial void DoLoadLastDiscussionMessage(ref Ragtime.RefObject.Discussion value) {{
              var info = Ragtime.RefObject.Discussion.GetInfo(Ref);
              value = info.Last;
              DiscussionMessageCount = info.Count;
            }}
            partial void DoLoadDiscussionMessageCount(ref int value) {{
              var info = Ragtime.RefObject.Discussion.GetInfo(Ref);
              LastDiscussionMessage = info.Last;
              value = info.Count;
            }}
          ");
        }
      }
    }
  }
}
