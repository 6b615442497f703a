/*
 * Trait attached to an owner object: it carries its own TypeId, OwnerRef and Owner, and every
 * lifecycle hook (make new, complete, calculate, validate, apply rules, before store, store,
 * delete, and before and after kill and revive) takes the owner as an argument; GetRuleSet returns
 * its IRuleSet.
 */
using System;
using System.Diagnostics.Contracts;
using Ragtime.Calculation;
using Ragtime.ViewModel;

namespace Ragtime.RefObject
{
	public interface ITrait
	{
		Guid TypeId { get; }
		Guid OwnerRef { get; set; }
		Object Owner { get; set; }

		void MakeNew(object owner, Guid sourceRef);
		void Complete(object owner);
    System.Collections.Generic.IEnumerable<string> Calculate(object owner, System.Collections.Generic.IEnumerable<string> sources);
		void Validate(object owner);
		void ApplyRules(object owner);
		void BeforeStore(object owner);
		void Store(object owner);
		void Delete(object owner);
    void BeforeKill(object owner);
    void AfterKill(object owner);
    void BeforeRevive(object owner);
    void AfterRevive(object owner);
    IRuleSet GetRuleSet();
  }
}
