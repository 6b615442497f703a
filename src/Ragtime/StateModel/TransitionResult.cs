/*
 * Holds the outcome of one transition; it counts as a success until an error message is set.
 */
using Ragtime.Metadata;

namespace Ragtime.StateModel
{
    public class TransitionResult
    {
        public readonly Transition Transition;

        public string ErrorMessage;

        public TransitionResult(Transition transition)
        {
            Transition = transition;
        }

        /// <summary>
        /// A null message and an empty message both count as success.
        /// </summary>
        public bool Success => ErrorMessage.IsNullOrEmpty();
    }
}
