/*
 * Pairs a state-model transition with a Guid reference for this instance of it.
 */
using Ragtime.Config;
using Ragtime.Metadata;
using System;

namespace Ragtime.StateModel
{
    public class TransitionInstance
    {
        public Transition Transition;

        public Guid TransitionRef;

        public TransitionInstance(Transition transition)
        {
            Transition = transition;
            // Each instance built this way gets a fresh random Guid. The other constructor keeps
            // the Guid it is given.
            TransitionRef = Guid.NewGuid();
        }

        public TransitionInstance(Transition transition, Guid transitionRef)
        {
            Transition = transition;
            TransitionRef = transitionRef;
        }
    }
}
