/*
 * Builds the JSON view model of an entity's state field: the list of all states with captions, the
 * current state's flags and the transitions the user may take from it. Each outgoing transition is
 * checked with the guard through a TransitionAction. From the permitted ones, a forward and a
 * backward transition are chosen for dedicated buttons and the rest go to Other. Hidden
 * transitions are dropped at the end.
 */
using Newtonsoft.Json;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.StateModel
{
    public static class ViewModel
    {
        public static StateFieldState GetState(object entity, Ragtime.Metadata.StateModel stateModel, int? stateValue, IGuard guard = null, bool archive = false)
        {
            // The field is always marked required and read-only. Texts lists every state of the
            // model, not only the reachable ones.
            var state = new StateFieldState
            {
                Disabled = false,
                Required = true,
                Hidden = false,
                ReadOnly = true,
                Texts = stateModel.States.Select(a => new TextItem { Value = a.Value, Text = a.Ui.Caption, Description = a.Ui.Description }).ToArray()
            };

            // With no state value, or one the model does not know, State and Transitions stay
            // null.
            if (stateValue != null)
            {
                var currentState = stateModel.GetState(stateValue.Value, false);

                // An archived edition keeps the state's Draft and ReadOnly flags but allows no new
                // or deleted edition and gets no transitions.
                if (currentState != null)
                    if (archive) // Архивная редакция => никуда нельзя ни перейти
                        state.State = new StateProps
                        {
                            Draft = currentState.Draft,
                            ReadOnly = currentState.ReadOnly,
                            NewEditionAllowed = false,
                            DeleteEditionAllowed = false
                        };
                    else
                    {
                        var availableTransitions = stateModel.Transitions.Where(a => a.From == currentState.Name).ToArray();
                        var permittedTransitions = new HashSet<Ragtime.Metadata.Transition>();
                        foreach (var t in availableTransitions)
                        {
                            // With no guard, every transition counts as permitted.
                            var permitted = guard?.Permitted(entity, Security.Action.For(t)) ?? true; // Если guard не задан, то всё можно
                            if (permitted)
                                permittedTransitions.Add(t);
                        }

                        var forwardTransition = currentState.Ui.ForwardTransition;
                        // A configured button transition the user may not take is replaced by the
                        // first permitted one, and HashSet order decides which. A button with no
                        // configured transition stays empty.
                        if (forwardTransition != null && !permittedTransitions.Contains(forwardTransition))
                            forwardTransition = permittedTransitions.FirstOrDefault();
                        var backwardTransition = currentState.Ui.BackwardTransition;
                        if (backwardTransition != null && !permittedTransitions.Contains(backwardTransition))
                            backwardTransition = permittedTransitions.FirstOrDefault();
                        // Both buttons can fall back to the same transition. With permitted {A, B}
                        // and both buttons set to a forbidden C, each becomes A, so backward is
                        // cleared and Other holds only B. When nothing is permitted, both are
                        // null.
                        if (backwardTransition == forwardTransition)
                            backwardTransition = null;

                        // Lazy; it is evaluated only when Other is built below.
                        var others = permittedTransitions.Where(t => t != forwardTransition && t != backwardTransition); // Остальные разрешённые переходы

                        state.State = new StateProps
                        {
                            Draft = currentState.Draft,
                            ReadOnly = currentState.ReadOnly,
                            NewEditionAllowed = currentState.NewEditionAllowed,
                            DeleteEditionAllowed = currentState.DeleteEditionAllowed
                        };

                        state.Transitions = new Transitions
                        {
                            Forward = ToTransition(forwardTransition),
                            Backward = ToTransition(backwardTransition),
                            Other = others.Select(ToTransition).Where(a => a != null).ToArray()
                        };
                    }
            }

            return state;
        }

        internal static Transition ToTransition(Ragtime.Metadata.Transition t)
        {
            // Returns null for null or hidden transitions. A hidden forward or backward transition
            // therefore leaves that button empty, and hidden ones are filtered out of Other.
            return t != null && !t.Ui.Hidden
                ? new Transition { Name = t.Name, Text = t.Ui.Caption, Hint = t.Ui.Description }
                : null;
        }

        public class StateFieldState : DescriptedFieldState
        {
            [JsonProperty("state")]
            public StateProps State;

            [JsonProperty("transitions")]
            public Transitions Transitions;
        }

        public class StateProps
        {
            [JsonProperty("draft")]
            public bool Draft;

            [JsonProperty("readOnly")]
            public bool ReadOnly;

            [JsonProperty("newEditionAllowed")]
            public bool NewEditionAllowed;

            [JsonProperty("deleteEditionAllowed")]
            public bool DeleteEditionAllowed;
        }

        public class Transitions
        {
            [JsonProperty("forward")]
            public Transition Forward;

            [JsonProperty("backward")]
            public Transition Backward;

            [JsonProperty("other")]
            public Transition[] Other;
        }

        /// <summary>
        /// This nested Transition hides Ragtime.Metadata.Transition inside ViewModel, which is why
        /// metadata transitions are written with the full name.
        /// </summary>
        public class Transition
        {
            [JsonProperty("name")]
            public string Name;

            [JsonProperty("text")]
            public string Text;

            [JsonProperty("hint")]
            public string Hint;
        }
    }
}
