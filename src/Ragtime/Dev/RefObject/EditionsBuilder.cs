/*
 * Generates, for records with editions switched on, the C# source of a partial class that
 * implements IHasEditions. Run opens one region and one class block, then calls five helpers in a
 * fixed order. Each helper appends a verbatim code fragment: creating and deleting editions inside
 * transactions, a print entry point, edition lookups with draft hooks, and an init method that
 * wires the record's lifecycle events. The helpers share only the builder output and the record
 * metadata, so their order sets only the member order in the emitted text.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
  class EditionsBuilder: BackendBuilder<DevObject> {
    public EditionsBuilder(CsBuilder<DevObject> owner): base(owner) { }

    public override void Run() {
      // When the flag is off, not even the blank line or the region is written.
      if(!@_.Metadata.UseEditions) return;

      BlankLine();
      using (Region("Технология 'Редакции'")) {
        // The class implements IHasEditions only when editions are on, because the flag is checked
        // before anything is emitted.
        using (WriteBlock($"partial class {@_.Metadata.Name}: Ragtime.RefObject.IHasEditions")) {
          NewEdition();
          DeleteEdition();
          PrintEdition();
          Other();
          Init();
        }
      }
    }

    /// <summary>
    /// Partial hooks left unimplemented are dropped by the C# compiler together with their calls,
    /// so by default NewEdition only builds getOld and writes the record inside the transaction.
    /// </summary>
    void NewEdition() {
      // Inside one transaction, the old state is captured before the new edition is made and
      // written. If any step throws, nothing commits.
      WriteLine(@$"
        public void NewEdition() {{
          using (var tran = Ragtime.Data.Database.Current.EnterTransaction()) {{
            DoBeforeNewEdition();
            var getOld = Ragtime.RefObject.Edition.CodeHelper.Create(this);
            DoMakeNewEdition(getOld);
            Write();
            DoAfterNewEdition(getOld);
            tran.Commit();
          }}
        }}
        partial void DoBeforeNewEdition();
        partial void DoAfterNewEdition(Func<{@_.Metadata.FullName}> getOld);
        partial void DoMakeNewEdition(Func<{@_.Metadata.FullName}> getOld);
      ");
    }


    /// <summary>
    /// The explicit interface member returns the object produced by CodeHelper.Delete, so callers
    /// going through IHasEditions get the same result as callers of the typed method.
    /// </summary>
    void DeleteEdition() {
      // The previous snapshot is read before deletion so the before-hook can see it. The
      // after-hook runs on the returned object, not on this one.
      WriteLine(@$"
        public {@_.Metadata.Name} DeleteEdition() {{
          using (var tran = Ragtime.Data.Database.Current.EnterTransaction()) {{
            var snapshot = Ragtime.RefObject.Edition.CodeHelper.GetPrevEdition(this);
            this.DoBeforeDeleteEdition(snapshot);
            var result = Ragtime.RefObject.Edition.CodeHelper.Delete(this, snapshot);
            result.Write();
            result.DoAfterDeleteEdition();
            tran.Commit();
            return result;
          }}
        }}
        partial void DoBeforeDeleteEdition(Newtonsoft.Json.Linq.JObject snapshot);
        partial void DoAfterDeleteEdition();
        Ragtime.RefObject.IRefObject Ragtime.RefObject.IHasEditions.DeleteEdition() => DeleteEdition();
      ");
    }

    /// <summary>
    /// The result starts as Guid.Empty and stays that way unless a DoPrintEdition implementation
    /// assigns it through the ref parameter.
    /// </summary>
    void PrintEdition() {
      WriteLine(@$"
        [Ragtime.Client.Ui]
        public static Guid PrintEdition(Guid @ref, int edition) {{
          var result = Guid.Empty;
          DoPrintEdition(@ref, edition, ref result);
          return result;
        }}
        static partial void DoPrintEdition(Guid @ref, int edition, ref Guid result);
      ");
    }

    /// <summary>
    /// Edition numbers start at 1 (see the OnComplete handler), so TryGetPrevEdition on edition 1
    /// asks for edition 0. The four draft hooks are only declared here.
    /// </summary>
    void Other() {
      WriteLine(@$"
        public static {@_.Metadata.Name} TryGetEdition(Guid @ref, int n) => Ragtime.RefObject.Data.GetEdition(`{@_.Metadata.Id}`, @ref, n) as {@_.Metadata.Name};
        public static {@_.Metadata.Name} GetEdition(Guid @ref, int n) => Ragtime.RefObject.Data.GetEdition(`{@_.Metadata.Id}`, @ref, n) as {@_.Metadata.Name};
        public static {@_.Metadata.Name} GetEditionAt(Guid @ref, DateTimeOffset date) => Ragtime.RefObject.Edition.CodeHelper.TryGetAt<{@_.Metadata.Name}>(@ref, date);
        public {@_.Metadata.Name} TryGetPrevEdition() => TryGetEdition(Ref, Edition-1);
        partial void DoBeforeLeaveDraft();
        partial void DoAfterLeaveDraft();
        partial void DoBeforeEnterDraft();
        partial void DoAfterEnterDraft();
      ");
    }
    
    /// <summary>
    /// OnMakeNew clears the draft and edition fields and leaves Edition at 0. OnComplete then turns
    /// 0 into 1 and stamps the current user and the client time, so a fresh record becomes edition
    /// 1 while later saves keep their number. HasDraft is recomputed from DraftRef on every
    /// completion. OnValidate throws an OperationError for old editions. When both the new and the
    /// stored values carry a DraftRef, it throws an ApplicationError if the diff, after
    /// IgnoreUnstable, shows any modification.
    /// </summary>
    void Init() {
      WriteLine(@$"
        [global::Ragtime.Runtime.Init]
        public static void ΞEditionInitΞ() {{
          OnMakeNew += (e, sourceRef) => {{
            e.DraftRef = Guid.Empty;
            e.HasDraft = false;
            e.Edition = 0;
            e.CreateEditionUserRef = Guid.Empty;
            e.CreateEditionDate    = default(DateTimeOffset);
          }};
          OnComplete += e => {{
            if(e.Edition == 0) {{
              e.Edition = 1;
              e.CreateEditionUserRef = Ragtime.Security.User.Current.Ref;
              e.CreateEditionDate    = Ragtime.DateUtils.ClientNow;
            }}
            e.HasDraft = e.DraftRef.IsNotNullOrEmpty();
          }};
          OnValidate += (e, getOld, getDiff) => {{
            Ragtime.OperationError.ThrowIf(e.IsOldEdition, ""A582CF1EECB2.{@_.Metadata.Name}"", ""IsOldEdition==true"");
            if(e.DraftRef.IsNotNullOrEmpty()) {{
              var old = getOld();
              if(old.DraftRef.IsNotNullOrEmpty()) {{
                var modified = getDiff().GetQuery().IgnoreUnstable().Modified();
                ApplicationError.ThrowIf(modified, ""У документа имеется черновик следущей редакции, поэтому его изменения запрещены. Документ: "" + old.Presentation);
              }}
            }}
          }};
        }}
      ");
    }
  }
}
