/*
 * Emits, only when attachments are enabled in the metadata, a partial method in the entity's
 * partial class that loads the attachment count through Attachment.GetCount for the entity's Ref.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class AttachmentBuilder: BackendBuilder<DevObject> {
    public AttachmentBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      if(!@_.Metadata.UseAttachments) return;
      using (Region("Технология 'Вложения'")) {
        using (WriteBlock($"partial class {@_.Metadata.Name}", " {", "}")) {
          WriteLine(@$"
            partial void DoLoadAttachmentsCount(ref int value) {{
              value = Ragtime.RefObject.Attachment.GetCount(Ref);
            }}
          ");
        }
      }
    }
  }
}
