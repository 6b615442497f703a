/*
 * Ties the sign sheet to its state model and runs the signing workflow behind its five built-in
 * transitions. Init maps State() for LINQ queries, allows kill only in a draft state, resets the
 * state to Draft on revive and on copies, and stores the model's state and transition enums.
 * ExecuteTransition validates the move, then, inside one transaction, runs the matching phase
 * handler, sets the target state, logs, writes the sheet and raises OnTransition. Start opens the
 * first phase that has participants. Reject, Accept and Revoke close the phase and run a derived
 * transition on the linked document; Cancel only closes the phase.
 */
using System;
using System.Linq;
using Ragtime.Metadata;
using Ragtime.RefObject;

namespace Ragtime.SignSheet
{
    public partial class SignSheet : global::Ragtime.StateModel.IHasStateModel
    {
        #region Init
        [global::Ragtime.Runtime.InitAttribute]
        public static void ΞStateModelInitΞ()
        {
            Array<SignSheetState>.Initialize();
            // Makes LINQ-to-DB translate State() inside queries into State & 255 in SQL. This is
            // the same low-byte mask that State() applies in memory, so a query can filter on
            // State() without loading rows.
            global::LinqToDB.Linq.Expressions.MapMember<SignSheet>(_ => _.State(), (global::System.Linq.Expressions.Expression<Func<SignSheet, int>>)(r => (int)r._State & 255));
            BeforeKill += e =>
            {
                // Kill is refused with an ApplicationError unless the current state is marked
                // Draft in the state model; the lookup uses the full _State value.
                ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии 'Черновик'");
            };
            BeforeRevive += e =>
            {
                // A revived sheet and a copy made by MakeNew both start again from Draft, whatever
                // state they held before.
                e._State = SignSheetState.Draft;
            };
            OnMakeNew += (e, sourceRef) =>
            {
                e._State = SignSheetState.Draft;
            };
            // Registers the enum presentation provider under two type ids. The first id is the one
            // that _StatePresentation passes to Presentation.Service.Get.
            global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("f190b97b-ba49-b0cc-c72c-997e547fe726"), Ragtime.Enum.Presentation.Provider);
            global::Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("f3161f0d-9494-a5b6-b49e-0aaee8f6bb33"), Ragtime.Enum.Presentation.Provider);
        }

        [global::Ragtime.Runtime.InitContentAttribute]
        public static void ΞStateModelInitContentΞ()
        {
            // Opens the Main database for the two updates, so the model's state and transition
            // enums are written there.
            using (global::Ragtime.Data.Database.Use("Main", false, false, global::Ragtime.Data.DbFlags.None))
            {
                global::Ragtime.Enum.Record.Update(GetStateModel().StateEnum);
                global::Ragtime.Enum.Record.Update(GetStateModel().TransitionEnum);
            }
        }
        #endregion Init

        /// <summary>
        /// The transition is resolved and checked before any transaction is entered, and a
        /// checkTransition predicate that returns false ends the call with nothing changed. Inside
        /// one scope, the phase handler runs, the state is set, a success entry is logged, Write
        /// completes, validates and stores the sheet, and OnTransition handlers run. Commit comes
        /// last, so an exception at any of these steps leaves the scope uncommitted.
        /// </summary>
        public void ExecuteTransition(string name, string comment = null, bool checkPermission = false, Func<global::Ragtime.Metadata.Transition, bool> checkTransition = null)
        {
            var sm = GetStateModel(this);
            var fromState = sm.GetState((int)_State);
            var transition = sm.GetTransition(name, true);
            var transitionInstance = new global::Ragtime.StateModel.TransitionInstance(transition);
            var toState = transition.ToState;
            var result = new global::Ragtime.StateModel.TransitionResult(transition);
            sm.IsValidTransition(fromState, transition, true);
            if (checkTransition != null && !checkTransition(transition)) return;
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                // A transition with no built-in counterpart runs no phase handler, but the state
                // still moves to the transition's target.
                var builtInTransition = sm.GetBuiltInTransition(transition);
                if (builtInTransition != null)
                {
                    var motions = new Motions(this, transitionInstance);
                    switch (builtInTransition.Name)
                    {
                        case "Start":
                            DoActionsForStartTransition(comment);
                            break;
                        case "Reject":
                            DoActionsForRejectTransition(comment);
                            break;
                        case "Accept":
                            DoActionsForAcceptTransition(comment);
                            break;
                        case "Revoke":
                            DoActionsForRevokeTransition(comment);
                            break;
                        case "Cancel":
                            DoActionsForCancelTransition(comment);
                            break;
                    }
                    motions.Write();
                }
                // The target state's value is assigned whole, which also replaces any upper bits
                // the old _State held.
                _State = (SignSheetState)toState.Value;
                AddLog(global::Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, builtInTransition, global::Ragtime.Security.User.Current.Ref, comment));
                // The log entry is added before Write, so it is already in place when Store calls
                // WriteLog.
                Write();
                if (!result.Success) throw new global::Ragtime.StateModel.TransitionFailedException(result.ErrorMessage, transition);
                // Runs after the sheet is stored but before Commit. A handler therefore sees the
                // new state, and a handler that throws leaves the transition uncommitted.
                OnTransition.Delegate?.Invoke(this, transition);
                scope.Commit();
            }
        }

        public void ProcessFailedTransition(global::Ragtime.StateModel.TransitionFailedException error)
        {
            var rethrow = true;
            if (rethrow) throw error;
        }

        /// <summary>
        /// Exposes the enum state as an int for the state-model framework. The setter casts back
        /// without a range check, so any int is accepted.
        /// </summary>
        int global::Ragtime.StateModel.IHasStateModel._State
        {
            get => (int)_State;
            set => _State = (global::Ragtime.SignSheet.SignSheetState)value;
        }
        global::Ragtime.Metadata.StateModel global::Ragtime.StateModel.IHasStateModel.GetStateModel() => GetStateModel(this);
        public global::Ragtime.SignSheet.SignSheetState State()
        {
            // Keeps only the low eight bits: a stored _State of 0x0102 gives State() = 0x02. The
            // query mapping set up in init uses the same mask.
            return _State & (SignSheetState)0xff;
        }
        public bool IsDraft
        {
            // When GetState with false returns null for a value the model does not know, IsDraft
            // is false rather than throwing.
            get => GetStateModel().GetState((int)_State, false)?.Draft ?? false;
        }
        public string StateCaption
        {
            get => GetStateModel().States.Get((int)_State).Ui.Caption;
        }
        public static global::Ragtime.Metadata.StateModel GetStateModel()=> GetStateModel(null);
        public static global::Ragtime.Metadata.StateModel GetStateModel(global::Ragtime.SignSheet.SignSheet entity)
        {
            var result = global::Ragtime.StateModel.Metadata.Extend(Metadata.Id, SignSheet.Metadata.StateModel);
            if (entity != null)
            {
            }
            return result;
        }
        public bool CheckState(global::Ragtime.SignSheet.SignSheetState state, bool strict = true, bool throwException = true)
            => RefObject.Data.CheckState<global::Ragtime.SignSheet.SignSheet>(this, (int)state, strict, throwException);

        /// <summary>
        /// Shortcuts that run the named transition with no comment, no predicate and
        /// checkPermission false.
        /// </summary>
        public void ExecuteStartTransition() => ExecuteTransition("Start", null, false, null);
        public void ExecuteRejectTransition() => ExecuteTransition("Reject", null, false, null);
        public void ExecuteAcceptTransition() => ExecuteTransition("Accept", null, false, null);
        public void ExecuteRevokeTransition() => ExecuteTransition("Revoke", null, false, null);
        public void ExecuteCancelTransition() => ExecuteTransition("Cancel", null, false, null);
        /// <summary> Roll forward: Начать <img src="./Transitions/Start.svg" title="Начать. Статус по завершению: Отправлен"></summary>
        private void DoActionsForStartTransition(string comment = null)
        {
            // Start resets every node and then opens the first phase that has waiting nodes.
            // Preliminary control marks all of its nodes waiting. If it has none, the phase is
            // stamped done today and endorsement marks all of its nodes waiting. If that phase has
            // none either, approval marks only its first node waiting. Example: [Endorse A,
            // Approve B, Approve C] ends in Endorse with A waiting; [Approve B, Approve C] ends in
            // Approve with B waiting and C at None.
            Phase = SignAction.None;
            Nodes.ForEach(a => a.Status = SignStatus.None);

            if (Nodes.Count == 0) throw new ApplicationError("Лист сбора подписей не содержит участников");
            //Нужно ли предварительное согласование?
            Phase = SignAction.PreliminaryControl;
            Nodes.Where(a => a.Action == SignAction.PreliminaryControl).ForEach(a => a.Status = SignStatus.Await);
            if (NoMorePreControlNeeded())
            {
                // Actual dates are taken from the server's local date, DateTime.Now.Date.
                DatePreControlActual = DateTime.Now.Date;
                //Нужно ли согласование?
                Phase = SignAction.Endorse;
                Nodes.Where(a => a.Action == SignAction.Endorse).ForEach(a => a.Status = SignStatus.Await);
                if (NoMoreEndorsementNeeded())
                {
                    DateEndorsementActual = DateTime.Now.Date;
                    //Нужно ли утверждение?
                    Phase = SignAction.Approve;
                    // The index i counts only within the approval nodes, in list order, so
                    // approval starts with the first approver and proceeds one approver at a time.
                    Nodes.Where(a => a.Action == SignAction.Approve).ForEach((a, i) => a.Status = i == 0 ? SignStatus.Await : SignStatus.None);
                }
            }
            // Reaching Approve with no one waiting means the list holds nodes, but none of them
            // with any of the three actions. That case throws OperationError before any mail is
            // sent.
            if (Phase == SignAction.Approve && NoMoreApprovalNeeded()) throw new OperationError("D9C854FDA6E8", $"Список участников не пуст, однако не потребовалось ни предварительного контроля, ни согласования, ни утверждения");
            NotifyParticipants(Phase);
        }

        /// <summary> Reject: Отказать <img src="./Transitions/Reject.svg" title="Отказать. Статус по завершению: Отказан"></summary>
        private void DoActionsForRejectTransition(string comment = null)
        {
            // The sheet's RejectReason, filled by the Reject web method before this runs, replaces
            // the incoming comment and is passed to the linked document's reject transition.
            // SignGathering derives that transition's name from TransitionName; an empty name
            // skips the document step.
            ClearPhase();
            comment = RejectReason;
            ExecuteDocumentTransition(SignGathering.GetRejectTransitionName(TransitionName), comment);
        }

        /// <summary> Accept: Согласовать <img src="./Transitions/Accept.svg" title="Согласовать. Статус по завершению: Подписан"></summary>
        private void DoActionsForAcceptTransition(string comment = null)
        {
            ClearPhase();
            // Closes the phase and runs the derived accept transition on the linked document
            // without a comment.
            ExecuteDocumentTransition(SignGathering.GetAcceptTransitionName(TransitionName), null);
        }

        /// <summary> Roll back: Утратить силу <img src="./Transitions/Revoke.svg" title="Утратить силу. Статус по завершению: Утратил силу"></summary>
        private void DoActionsForRevokeTransition(string comment = null)
        {
            // Closes the phase and runs the derived revoke transition on the linked document
            // without a comment.
            ClearPhase();
            ExecuteDocumentTransition(SignGathering.GetRevokeTransitionName(TransitionName), null);
        }

        /// <summary> Аннулировать <img src="./Transitions/Cancel.svg" title="Аннулировать. Статус по завершению: Аннулирован"></summary>
        private void DoActionsForCancelTransition(string comment = null)
        {
            // Only closes the phase; the linked document is left untouched.
            ClearPhase();
        }
    }
}
