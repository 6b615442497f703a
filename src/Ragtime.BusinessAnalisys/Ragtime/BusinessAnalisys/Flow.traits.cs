/*
 * Keeps the record's traits and exposes get, set and remove. At init, if any trait exists for
 * Flow, each lifecycle event is forwarded to Trait.CodeHelper, so traits follow creation,
 * validation, storing, deletion, killing and reviving of the record.
 */
using System;
using System.Collections.Generic;
using Ragtime;
using Ragtime.RefObject;
using Ragtime.Runtime;

namespace Ragtime.BusinessAnalisys
{
	partial class Flow
	{
		private Traits ΞTraits;

		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);
		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		/// <summary>
		/// Returns a reference to the field, so the caller's changes land in this instance rather
		/// than in a copy.
		/// </summary>
		ref Traits IRefObject.Traits => ref ΞTraits;

		public static void OnQueryTrait<T>(Func<Flow, T> handler) where T : ITrait
			=> Traits.SetQueryTraitHandle(typeof(Flow), typeof(T), a => handler(a as Flow));

		[Init]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(Flow);
			// Without trait types, no handlers are attached and the events run without trait work.
			if (!Trait.Exists(type))
				return;

			// Loads all traits, creating missing ones, before MakeNew clears Ref, so the OnMakeNew
			// handler can copy them from sourceRef.
			BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += (owner) => Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
			OnApplyRules += (owner) => Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += (owner) => Trait.CodeHelper.BeforeStore(owner);
			AfterStore += (owner) => Trait.CodeHelper.Store(owner);
			// Delete events receive only the owner Ref and a lazy getter, since the record may
			// already be gone.
			BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, () => getOld());
			AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, () => getOld());
			BeforeKill += (owner) => Trait.CodeHelper.BeforeKill(owner);
			AfterKill += (owner) => Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += (owner) => Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += (owner) => Trait.CodeHelper.AfterRevive(owner);
		}
	}
}
