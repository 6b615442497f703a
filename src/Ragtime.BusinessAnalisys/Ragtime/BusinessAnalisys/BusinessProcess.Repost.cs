/*
 * Replays state transitions of a business process. Reposter rebuilds one Motions object per
 * recorded transition from its stored moment and user, while ExecuteTransition creates Motions
 * from the current context. IMotions is the read-only view: owner, moment, user and transition
 * ref.
 */
using System;
using System.Collections.Generic;

using Ragtime.RefObject;
using Ragtime.StateModel;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        /// <summary>
        /// Each instance serves one process, identified by the ref passed to the base class.
        /// </summary>
        private class Reposter : ReposterBase<BusinessProcess, Motions>
        {
            /// <summary>
            /// This keeps the ignoreTotals flag given to _Repost for the whole run.
            /// </summary>
            private bool _IgnoreTotals;

            public Reposter( System.Guid @ref, bool ignoreTotals ) : base( @ref )
            {
                _IgnoreTotals = ignoreTotals;
            }

            /// <summary>
            /// The transition is looked up by name in the state model of this instance, and Motions
            /// is built with the recorded moment and user rather than the current ones.
            /// </summary>
            protected override Motions DoMotion( BusinessProcess instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written )
            {
                var metadataItem = GetStateModel(instance);
                // Here the lookup passes false as its second argument, whereas ExecuteTransition
                // passes true for the same call.
                var transition = new TransitionInstance(metadataItem.GetTransition(transitionName, false));
                var result = new Motions(instance, moment, userRef, transition, written );
                switch( transitionName )
                {
                    case "MakeDraftReady":
                        break;
                    case "MakeDraftProject":
                        break;
                    case "MakeProjectReady":
                        break;
                    case "MakeProjectInvalid":
                        break;
                    case "MakeProjectDraft":
                        break;
                    case "MakeActual":
                        break;
                    case "MakeReadyDraft":
                        break;
                    case "MakeInvalidValid":
                        break;
                    case "BackToProject":
                        break;
                }

                return result;
            }

            protected override void Write( IEnumerable<Motions> motions )
            {
            }
        }

        /// <summary>
        /// Records who moved a process through which transition and when. TransitionRef is read
        /// from the wrapped TransitionInstance.
        /// </summary>
        private class Motions : IMotions
        {
            /// <summary>
            /// This constructor is used by live transitions: the moment comes from the data-service
            /// context and the user is the current one.
            /// </summary>
            public Motions( BusinessProcess owner, TransitionInstance transition )
            {
                Transition = transition;
                Owner = owner;
                Moment = Ragtime.DataService.Context.GetMoment();
                UserRef = Ragtime.Security.User.Current.Ref;
            }

            /// <summary>
            /// This constructor is used by reposting: moment and user come from the recorded
            /// transition, so replayed motions keep their original time and author.
            /// </summary>
            public Motions( BusinessProcess instance, DateTimeOffset moment, Guid userRef, TransitionInstance transition, IEnumerable<Motions> written )
            {
                Owner = instance;
                Moment = moment;
                UserRef = userRef;
                Transition = transition;
            }

            public BusinessProcess Owner { get; set; }

            public DateTimeOffset Moment { get; set; }

            public Guid UserRef { get; set; }

            public TransitionInstance Transition { get; set; }

            public Guid TransitionRef => Transition.TransitionRef;

            public void Write()
            {
            }
        }

        /// <summary>
        /// Read-only view of a motion.
        /// </summary>
        public interface IMotions
        {
            BusinessProcess Owner { get; }
            DateTimeOffset Moment { get; }
            Guid UserRef { get; }
            Guid TransitionRef { get; }
        }
    }
}
