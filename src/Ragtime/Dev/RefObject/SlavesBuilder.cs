/*
 * Generates the "slave records" part of an object's partial class. Run opens a region and a
 * partial class declaration, then Api emits query members and Init emits a startup method. Each
 * generated query body depends on the metadata's master reference field, which can be absent, a
 * plain reference, or a variable reference that also stores the master's type id. The emitted
 * handlers forward storing, deleting, killing and reviving of the owner to Slaves.CodeHelper.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.RefObject;
using LinqToDB;
using F = Ragtime.Metadata.Field;
using EditionCodeHelper = Ragtime.RefObject.Edition.CodeHelper;
using Ragtime.Dev.RefObject;

namespace Ragtime.Dev.RefObject {
  class SlavesBuilder : BackendBuilder<DevObject> {

    public SlavesBuilder(CsBuilder<DevObject> owner)
      : base(owner) {
    }

	  public override void Run() {
		  BlankLine();
		  using(Region($"Технология 'Подчиненные записи'")) {
		    // The interface suffix is empty for objects not marked as slaves, so the declaration
		    // stays a bare partial class.
		    var iSlave = _.Metadata.IsSlave ? ": Ragtime.RefObject.ISlave" : "";
        using (WriteBlock($"partial class {_.Metadata.Name}{iSlave}", " {", "}")) {
          Api();
          Init();
        }
      }
    }

    void Api() {
      WriteLine($@"
        public static Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();
        partial void DoLoadSlaves(ref List<global::Ragtime.RefObject.IRefObject> value) {{ value = global::Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList(); }}
      ");
      // The explicit OwnerRef property is emitted only when a master field exists, and it reads
      // and writes that field directly.
      if(_.Metadata.MasterRefField != null)
        WriteLine($"Guid global::Ragtime.RefObject.ISlave.OwnerRef {{ get => {_.Metadata.MasterRefField.Name}; set => {_.Metadata.MasterRefField.Name} = value; }}");
      using (WriteBlock($@"public static IEnumerable<global::Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)")) {
        var masterRefField = _.Metadata.MasterRefField;
        // Without a master field, the generated GetSlaves returns null rather than an empty
        // sequence. With a variable reference, the query also matches the type id column, so
        // masters of different types that share a Guid are kept apart.
        if (masterRefField == null)
          WriteLine($"return null;");
        else if (!masterRefField.IsVarReference)
          WriteLine($"return Table().Where(_ => _.{masterRefField.Name} == masterRef).AsEnumerable().Cast<global::Ragtime.RefObject.IRefObject>();");
        else
          WriteLine($"return Table().Where(_ => _.{masterRefField.TypeIdFieldName} == masterTypeId &&  _.{masterRefField.Name} == masterRef).AsEnumerable().Cast<global::Ragtime.RefObject.IRefObject>();");
      }
      using (WriteBlock($@"public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)")) {
        var masterRefField = _.Metadata.MasterRefField;
        if (masterRefField == null)
          WriteLine($"return null;");
        else if (!masterRefField.IsVarReference)
          WriteLine($"return Table().Where(_ => _.{masterRefField.Name} == masterRef).Select(_ => _.Ref).ToArray();");
        else
          WriteLine($"return Table().Where(_ => _.{masterRefField.TypeIdFieldName} == masterTypeId &&  _.{masterRefField.Name} == masterRef).Select(_ => _.Ref).ToArray();");
      }
      using (WriteBlock($@"public static global::Ragtime.TypedRef GetMaster(Guid @ref)")) {
        var masterRefField = _.Metadata.MasterRefField;
        // For a plain reference the master type is fixed, so its metadata id is written into the
        // query as a constant. A variable reference reads the id from the row's type id column
        // instead. FirstOrDefault yields a default TypedRef when no row has the given ref.
        if (masterRefField == null)
          WriteLine($"return new global::Ragtime.TypedRef();");
        else if (!masterRefField.IsVarReference)
          WriteLine($"return Table().Where(_ => _.Ref == @ref).Select(_ => new global::Ragtime.TypedRef(_.{masterRefField.Name}, `{masterRefField.RefTo.TargetType.MetadataId}` )).FirstOrDefault();");
        else
          WriteLine($"return Table().Where(_ => _.Ref == @ref).Select(_ => new global::Ragtime.TypedRef(_.{masterRefField.Name}, _.{masterRefField.TypeIdFieldName} )).FirstOrDefault();");
      }
    }

    void Init() {
      // The flag number is written into the generated handlers. AfterStore saves slaves only when
      // the object reports a value for the slaves field, and Kill and Revive clear that flag
      // together with the cached ΞSlaves.
      var flagGlobalNumber = _.GetFieldFlag(_.Metadata.SlavesField);
      WriteLine("[global::Ragtime.Runtime.Init]");
      using(WriteBlock("private static void ΞSlavesInitΞ()")) {
        // BeforeMakeNew reads the slaves through the property and assigns them back. The
        // collection is therefore in place before OnMakeNew calls MakeNew on each slave.
        WriteLine($@"
          {_.Metadata.FullName}.AfterStore.Add(e => {{
            if(e.GetHasValue({flagGlobalNumber})) 
              global::Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref); 
          }});
          {_.Metadata.FullName}.AfterDelete.Add((@ref, getOld) => {{
            global::Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<{_.Metadata.Name}>(Metadata.Id, @ref);
          }});
          {_.Metadata.FullName}.AfterKill.Add(e => {{
            global::Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<{_.Metadata.Name}>(Metadata.Id, e.Ref);
            e.ΞSlaves = null; e.SetHasValue({flagGlobalNumber}, false);
          }});
          {_.Metadata.FullName}.AfterRevive.Add(e => {{
            global::Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<{_.Metadata.Name}>(Metadata.Id, e.Ref); 
            e.ΞSlaves = null; e.SetHasValue({flagGlobalNumber}, false);
          }});
          {_.Metadata.FullName}.BeforeMakeNew.Add((e) => {{
            e.Slaves = e.Slaves;
          }});
          {_.Metadata.FullName}.OnMakeNew.Add((e,sourceRef) => {{
            foreach(var slave in e.Slaves)
              slave.MakeNew();
          }});
        ");
	    if(_.Metadata.IsSlave) {
			  var masterRefField = _.Metadata.MasterRefField;
			  // The master field is dereferenced here without a null check. The master's class id
			  // is taken from the record for a variable reference, and from the target type's
			  // metadata otherwise.
			  var masterClassIdExpr = masterRefField.IsVarReference ? $"e.{masterRefField.TypeIdFieldName}" : $"global::{masterRefField.RefTo.TargetType.FullName}.Metadata.Id";
			  WriteLine($"{_.Metadata.FullName}.AfterStore += e => global::Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave({masterClassIdExpr}, e.{masterRefField.Name}, e);");
		  }
      }
    }

  }


}
