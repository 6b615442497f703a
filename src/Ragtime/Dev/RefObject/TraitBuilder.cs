/*
 * Generates C# source that extends an entity's generated partial class with trait support. Run
 * opens a region and a partial class block named from the entity metadata, then writes the trait
 * accessors (Api) and a static initializer (Init) into that block. Every emitted member delegates
 * either to a private ΞTraits field or to static helpers in Ragtime.RefObject.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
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
	/// <summary>
	/// Emits trait access members and wires trait handling into every lifecycle event of the
	/// entity.
	/// </summary>
	class TraitBuilder : BackendBuilder<DevObject> {

    public TraitBuilder(CsBuilder<DevObject> owner)
      : base(owner) {
    }

    public override void Run() {
			BlankLine();
		  using(Region($"Технология 'Traits'")) {
        // The block is declared partial so its members merge with the rest of the entity class
        // emitted elsewhere under the same metadata name.
        using (WriteBlock($"partial class {_.Metadata.Name}")) {
          Api();
          Init();
        }
      }
    }

    void Api() {
      // Instance accessors go through the private ΞTraits field. The explicit IRefObject.Traits
      // property returns that field by ref, so callers change the field itself rather than a copy.
      // OnQueryTrait registers a handler keyed by the entity type and trait type, casting the
      // untyped argument back to the entity class.
      WriteLine($@"
        public T GetTrait<T>(bool create = false) where T: Ragtime.RefObject.ITrait => ΞTraits.Get<T>(this, create);
        public IEnumerable<Ragtime.RefObject.ITrait> GetTraits() => ΞTraits.GetActive(this);
        public void SetTrait<T>(T value) where T: Ragtime.RefObject.ITrait => ΞTraits.Set(this, value);
        public void RemoveTrait<T>() => ΞTraits.Remove<T>();
        ref Ragtime.RefObject.Traits Ragtime.RefObject.IRefObject.Traits => ref ΞTraits; private Ragtime.RefObject.Traits ΞTraits;
        public static void OnQueryTrait<T>(Func<{_.Metadata.Name}, T> handler) where T: Ragtime.RefObject.ITrait => Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof({_.Metadata.Name}), typeof(T), _ => handler(_ as {_.Metadata.Name}));
      ");
    }

    /// <summary>
    /// Handlers are attached only when some trait is registered for this type, so entities without
    /// traits pay no per-event cost.
    /// </summary>
    void Init() {
      // Braces are doubled to escape them inside the interpolated string. Delete handlers get the
      // captured type because they receive a reference rather than an instance. OnValidate ignores
      // getOld and getDiff.
      WriteLine($@"
        [global::Ragtime.Runtime.Init]
        public static void ΞTraitsInitΞ() {{
          var type = typeof({_.Metadata.Name});
          if(!Ragtime.RefObject.Trait.Exists(type)) return;
          BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
          OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
          OnComplete += (owner) => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
          OnCalculate += (owner,sources,result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner,sources,result);
          OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
          OnApplyRules += (owner) => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
          BeforeStore += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
          AfterStore += (owner) => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
          BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
          AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
          BeforeKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
          AfterKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
          BeforeRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
          AfterRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
        }}
      ");
    }
  }
 }
