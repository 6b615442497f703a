/*
 * Describes one transition applied to a sheet: the sheet, the moment, the acting user and the
 * transition instance. The short constructor takes the moment and user from the current
 * data-service context and security user, as ExecuteTransition does for a live transition. The
 * long constructor takes them as arguments, as the reposter does when rebuilding a transition that
 * has already happened.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.SignSheet
{
    public partial class SignSheet
    {
        public interface IMotions
        {
            SignSheet Owner { get; }
            DateTimeOffset Moment { get; }
            Guid UserRef { get; }
            Guid TransitionRef { get; }
        }

        private class Motions : IMotions
        {
            public Motions(global::Ragtime.SignSheet.SignSheet owner, global::Ragtime.StateModel.TransitionInstance transition)
            {
                Transition = transition;
                Owner = owner;
                Moment = global::Ragtime.DataService.Context.GetMoment();
                UserRef = global::Ragtime.Security.User.Current.Ref;
            }

            public Motions(global::Ragtime.SignSheet.SignSheet instance, DateTimeOffset moment, Guid userRef, global::Ragtime.StateModel.TransitionInstance transition, IEnumerable<Motions> written)
            {
                Owner = instance;
                Moment = moment;
                UserRef = userRef;
                Transition = transition;
            }
            public global::Ragtime.SignSheet.SignSheet Owner { get; set; }
            public DateTimeOffset Moment { get; set; }
            public Guid UserRef { get; set; }
            public global::Ragtime.StateModel.TransitionInstance Transition { get; set; }
            /// <summary>
            /// Reads through Transition, so Transition must be set before TransitionRef is read.
            /// </summary>
            public Guid TransitionRef { get => Transition.TransitionRef; }
            public void Write()
            {
            }
        }
    }
}
