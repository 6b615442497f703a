/*
 * Emits history support when the object's metadata tracks history, and writes nothing otherwise.
 * It adds IHasHistory to the partial class and writes a static init method that hooks the entity's
 * events. Kill and revive add a log entry. Make-new clears the creator and modifier stamps on the
 * copy.
 */
using System;

namespace Ragtime.Dev.RefObject  {
  class HistoryBuilder : BackendBuilder<DevObject>{
    
    public HistoryBuilder(CsBuilder<DevObject> owner) : base(owner) {
    }

    public override void Run() {
      if(!_.Metadata.TrackHistory)
        return;
      using(Region("Технология 'История'")) {
        using(WriteBlock($"partial class {_.Metadata.Name}: Ragtime.RefObject.IHasHistory", " {", "}")) {
          // Doubled braces come out as single braces in the generated code. On complete, the
          // creator stamps are set only while Ref is empty, so only on the first complete. The
          // modifier stamps are set on every complete.
          WriteLine($@"
            [global::Ragtime.Runtime.Init]
              public static void ΞHistoryInitΞ() {{
              BeforeKill   += e => e.AddLog(Ragtime.RefObject.Log.Killed());
              BeforeRevive += e => e.AddLog(Ragtime.RefObject.Log.Revived());
              OnMakeNew += (e, sourceRef) => {{
                e.CreateUserRef = Guid.Empty;
                e.CreateDate    = default(DateTimeOffset);
                e.ModifyUserRef = Guid.Empty;
                e.ModifyDate    = default(DateTimeOffset);
              }};
              OnComplete += e => {{
                if(e.Ref.IsNullOrEmpty()) {{
                  e.CreateUserRef = Ragtime.Security.User.Current.Ref;
                  e.CreateDate    = Ragtime.DateUtils.ClientNow;  
                }}
                e.ModifyUserRef = Ragtime.Security.User.Current.Ref;
                e.ModifyDate    = Ragtime.DateUtils.ClientNow;
              }};
            }}
          ");
        }
      }
    }

  }

}
