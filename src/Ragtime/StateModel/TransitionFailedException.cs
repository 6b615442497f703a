/*
 * An application error that carries the state-model transition that failed, so handlers can tell
 * which one it was.
 */
using Ragtime.Metadata;

namespace Ragtime.StateModel
{
    public class TransitionFailedException : ApplicationError
    {
        public readonly Transition Transition;

        public TransitionFailedException(string message, Transition transition) : base(message)
        {
            Transition = transition;
        }
    }
}
