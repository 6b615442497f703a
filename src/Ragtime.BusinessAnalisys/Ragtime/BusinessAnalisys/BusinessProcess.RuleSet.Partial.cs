/*
 * Applies one action to every field state of the rule set, then to the nested operation rule set,
 * then to each trait rule set. ReadOnly and TurnRecommendedIntoRequired are built on that walk,
 * which is how GetRuleSet locks a whole form.
 */
using System;
using System.Collections.Generic;

using Ragtime;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.ViewModel;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        partial class RuleSet
        { 
            /// <summary>
            /// Keyed by trait TypeId. GetRuleSet fills it with the rule set of each active trait.
            /// </summary>
            public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();
            public void ForEach(Action<FieldState> action)
            {
                // A null action is a no-op rather than an error.
                if( action == null) return;
                
                // Slaves, LabelThumbprint and LookupText are not visited, so ReadOnly and
                // TurnRecommendedIntoRequired leave them unchanged.
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                action(AttachmentsCount);
                action(Parent);
                action(IsFolder);
                action(CanHaveChildren);
                action(Edition);
                action(CreateEditionDate);
                action(CreateEditionUser);
                action(IsOldEdition);
                action(DraftRef);
                action(HasDraft);
                action(_State);
                action(CreateUser);
                action(CreateDate);
                action(ModifyUser);
                action(ModifyDate);
                action(Name);
                action(OperationRef);
                // Operation must be non-null here. GetRuleSet replaces it with the operation's own
                // rule set when an entity is given.
                Operation.ForEach(action);
                foreach (var trait in Traits.Values) trait.ForEach(action);
            }

            public void ReadOnly() => ForEach( a => a.ReadOnly = true );
            /// <summary>
            /// This only raises Required. It never clears it, and fields whose Recommended is false
            /// or null stay as they were.
            /// </summary>
            public void TurnRecommendedIntoRequired() => ForEach( a => { if( a.Recommended == true )a.Required = true; } );
        
        }

    }
}
