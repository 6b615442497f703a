/*
 * Replays a sign sheet's transitions through ReposterBase. _Repost builds a Reposter for one sheet
 * and runs it. DoMotion, called by the base class, looks up the named transition in the sheet's
 * state model and wraps it, together with the moment and user it is given, in a Motions object. No
 * totals are recalculated, because _GetRecalcTotalsJobs yields an empty sequence.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        public static void _Repost(Guid @ref, bool ignoreTotals) => new Reposter(@ref, ignoreTotals).Run();

        public static IEnumerable<global::Ragtime.DbService.Job> _GetRecalcTotalsJobs()
        {
            yield break;
        }

        private class Reposter: global::Ragtime.RefObject.ReposterBase<global::Ragtime.SignSheet.SignSheet, Motions>
        {
            private bool _IgnoreTotals;
            public Reposter(Guid @ref, bool ignoreTotals): base(@ref)
            {
                _IgnoreTotals = ignoreTotals;
            }

            protected override Motions DoMotion(global::Ragtime.SignSheet.SignSheet instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written)
            {
                // Uses the same state model as ExecuteTransition, so transition names resolve to
                // the same transitions.
                var sm = GetStateModel(instance);
                var transition = new global::Ragtime.StateModel.TransitionInstance(sm.GetTransition(transitionName, false));
                var motions = new Motions(instance, moment, userRef, transition, written);
                bool ΞR = false;
                {
                    if (transitionName == "Start")
                    {
                    }
                    else if (transitionName == "Reject")
                    {
                    }
                    else if (transitionName == "Accept")
                    {
                    }
                    else if (transitionName == "Revoke")
                    {
                    }
                    else if (transitionName == "Cancel")
                    {
                    }
                }
                return motions;
            }

            protected override void Write(IEnumerable<Motions> motions)
            {
            }
        }
    }
}
