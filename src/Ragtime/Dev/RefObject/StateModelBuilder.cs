/*
 * Generates the state-model part of an object whose metadata has one assigned: two enums for
 * states and transitions, then a partial class implementing IHasStateModel. The central generated
 * method, ExecuteTransition, validates a named transition, runs actions and motions inside one
 * database transaction, and stores and logs the new state. Repost reruns the current state's work.
 * The model type decides whether the hooks are keyed by transition or by target state. Init emits
 * startup code that keeps deleted or new records in the draft state and registers both enums.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Linq.Expressions;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.RefObject;
using LinqToDB;
using F = Ragtime.Metadata.Field;
using EditionCodeHelper = Ragtime.RefObject.Edition.CodeHelper;
using Ragtime.Dev.RefObject;

namespace Ragtime.Dev.RefObject {
	class StateModelBuilder : BackendBuilder<DevObject> {

    public StateModelBuilder(CsBuilder<DevObject> owner)
      : base(owner) {
    }

    public override void Run() {
      // Objects without a state model get no region and no members.
      if (!_.Metadata.StateModel.Assigned)
        return;
			BlankLine();
		  using(Region($"Технология 'Модель состояний'")) {
        StateEnum();
        TransitionEnum();
        BlankLine();
        using (WriteBlock($"partial class {_.Metadata.Name}: Ragtime.StateModel.IHasStateModel")) {
          ExecuteTransition();
          Repost();
          Other();
          Init();
        }
      }
    }

    /// <summary>
    /// Each state becomes an enum member carrying its metadata value and XML doc. The attributes
    /// written before the enum come from the state enum's metadata.
    /// </summary>
    void StateEnum() {
      BlankLine();
      MetadataAttributes(_.Metadata.StateModel.StateEnum);
      WriteLine($@"
        public enum {_.Metadata.Name}State {{
          {LINES(_.Metadata.StateModel.States, state => $@"
            {DO(XmlDoc, state.Doc)}
            {state.Name} = {state.Value},
          ")}
        }}
      ");
    }

    /// <summary>
    /// Transition members get no explicit values, so they are numbered from zero in declaration
    /// order, unlike states, which carry the metadata's values.
    /// </summary>
    void TransitionEnum() {
      BlankLine();
      MetadataAttributes(_.Metadata.StateModel.TransitionEnum);
      WriteLine($@"
        public enum {_.Metadata.Name}Transition {{
          {LINES(_.Metadata.StateModel.Transitions, transition => $@"
            {DO(XmlDoc, transition.Doc)}
            {transition.Name},
          ")}
        }}
      ");
    }
    
    /// <summary>
    /// Leaving a draft state is handled before the actions run, and entering one only after the
    /// record is written. Both steps are generated only for objects with editions.
    /// ProcessFailedTransition rethrows the given error unless the DoProcessFailedTransition hook
    /// sets throwException to false.
    /// </summary>
    void ExecuteTransition() {
      // This flag decides whether the generated switch calls DoActionsFor/DoMotionFor per
      // transition or per target state. Other makes the same choice, so the called hooks are the
      // ones declared there.
      var isTransitionFirst = _.Metadata.StateModel.Type == StateModelType.TransitionFirst;
      // In the generated order, the permission check and the checkTransition callback run before
      // any change, and a false from checkTransition returns without error. Motions are built and
      // written only for built-in transitions. The state is written before the DoAfter hooks
      // receive the shared result. If that result reports failure, the exception is thrown inside
      // the transaction before Commit, and OnTransition is not raised.
      // DoProcessSuccessfulTransition runs after the transaction block is left.
      WriteLine($@"
        public void ExecuteTransition(string name, string comment = null, bool checkPermission = false, Func< Ragtime.Metadata.Transition, bool> checkTransition = null) {{
          var stateModel = GetStateModel(this);
          var state = stateModel.GetState((int)_State);
          var transition = stateModel.GetTransition(name);
          var transitionInstance = new Ragtime.StateModel.TransitionInstance(transition);
          var newState = transition.ToState;
          var result = new Ragtime.StateModel.TransitionResult(transition);
          stateModel.IsValidTransition(state, transition, throwException: true);
          {IF(_.Metadata.Secured, () => $"if(checkPermission) Guard.CheckPermission(this, Ragtime.Security.Action.For(transition));")}
          if(checkTransition != null && checkTransition(transition) == false) return;
          DoBeforeTransition(stateModel, transition);
          using (var tran = Ragtime.Data.Database.Current.EnterTransaction()) {{
            {IF(_.Metadata.UseEditions, () => $@"
              if(state.Draft && !newState.Draft) {{
                DoBeforeLeaveDraft();
                Ragtime.RefObject.Edition.CodeHelper.LeaveDraft(this);
                DoAfterLeaveDraft();
              }}
            ")}
            var builtInTransition = stateModel.GetBuiltInTransition(transition);
            if(builtInTransition != null) {{
              var motions = new Motions(this, transitionInstance);
              {IF(isTransitionFirst, () => $@"
                  switch(builtInTransition.Name) {{
                    {LINES(_.Metadata.StateModel.Transitions, transition => $"case `{transition.Name}`: DoActionsFor{transition.Name}Transition(comment); DoMotionFor{transition.Name}Transition(motions, comment); break;")}
                  }}
                ", () => $@"
                  switch(builtInTransition.ToState.Name) {{
                    {LINES(_.Metadata.StateModel.States, state => $"case `{state.Name}`: DoActionsFor{state.Name}State(comment); DoMotionFor{state.Name}State(motions, comment); break;")}
                  }}
                ")}
              motions.Write();
            }}
            {IF(_.Metadata.StateModel.UseSignGathering, () => $@"
              if(transition.SignGathering.IsNotNullOrEmpty())
                Ragtime.SignSheet.SignGathering.Start(transition.SignGathering, this);
            ")}
            if(transition.IsUser)
              DoUserTransition(transition);
            this._State = ({_.Metadata.Name}State)(newState.Value);
            AddLog(Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, builtInTransition, Ragtime.Security.User.Current.Ref, comment));
            Write();
            if(builtInTransition != null) {{
            switch(builtInTransition.Name) {{
              {LINES(_.Metadata.StateModel.Transitions, transition => $"case `{transition.Name}`: DoAfter{transition.Name}Transition(comment, result); break;")}
            }}
            }}
            {IF(_.Metadata.UseEditions, () => $@"
              if(!state.Draft && newState.Draft) {{
                DoBeforeEnterDraft();
                Ragtime.RefObject.Edition.CodeHelper.EnterDraft(this);
                DoAfterEnterDraft();
              }}
            ")}
            if(!result.Success) 
              throw new Ragtime.StateModel.TransitionFailedException(result.ErrorMessage, transition);
            OnTransition.Delegate?.Invoke(this, transition);
            tran.Commit();
          }}
          DoProcessSuccessfulTransition(stateModel, transition);
        }}

        public void ProcessFailedTransition(Ragtime.StateModel.TransitionFailedException error) {{
          bool throwException = true;
          DoProcessFailedTransition(error, ref throwException);
          if(throwException)
            throw error;
        }}
      ");
    }

    void Repost() {
      // Repost is generated only for models that dispatch on state, because it reruns the current
      // state's actions and motions. Motions get a null transition instance, since no transition
      // is executed.
      if (_.Metadata.StateModel.Type == StateModelType.TransitionFirst)
        return;
      WriteLine($@"
        public void Repost(string comment = null) {{
          var stateModel = GetStateModel(this);
          var state = stateModel.GetState((int)_State);
          using (var tran = Ragtime.Data.Database.Current.EnterTransaction()) {{
            var motions = new Motions(this, null);
            switch(state.Name) {{
              {LINES(_.Metadata.StateModel.States, state => $"case `{state.Name}`: DoActionsFor{state.Name}State(comment); DoMotionFor{state.Name}State(motions, comment); break;")}
            }}
            motions.Write();
            AddLog(Ragtime.StateModel.Log.Repost(state, Ragtime.Security.User.Current.Ref, comment));
            Write();
            tran.Commit();
          }}
        }}
      ");
    }

    void Other() {
      // Partial methods without an implementation are removed by the C# compiler together with
      // their calls. Every DoXxx hook declared here is therefore optional for the hand-written
      // half of the class.
      var isTransitionFirst = _.Metadata.StateModel.Type == StateModelType.TransitionFirst;
      // State() keeps only the low byte of the stored value: a stored 0x0203 yields base state 3.
      // GetStateModel(entity) extends the metadata model through
      // Ragtime.StateModel.Metadata.Extend and lets the entity adjust it in DoGetStateModel; the
      // parameterless overload skips that hook. IsDraft treats a null state as not draft.
      WriteLine($@"
        int Ragtime.StateModel.IHasStateModel._State {{ get => (int)_State; set => _State = ({_.Metadata.Name}State)value; }}
        Ragtime.Metadata.StateModel Ragtime.StateModel.IHasStateModel.GetStateModel() => GetStateModel(this);

        /// <summary>Базовый статус (очищенный от пользовательской кастомизации)</summary>
        public {_.Metadata.Name}State State() => ({_.Metadata.Name}State)((int)_State & 0xFF);

        /// <summary>Текущее состояние - это черновик?</summary>
        public bool IsDraft => GetStateModel().GetState((int)_State, false)?.Draft ?? false;

        /// <summary>Заголовок текущего состояния</summary>
        public string StateCaption => GetStateModel().States.Get((int)_State).Ui.Caption;

        ///<summary>Получаем статусную модель</summary>
        public static Ragtime.Metadata.StateModel GetStateModel() => GetStateModel(null);
        public static Ragtime.Metadata.StateModel GetStateModel({_.Metadata.FullName} entity) {{
          var result = Ragtime.StateModel.Metadata.Extend(Metadata.Id, Metadata.StateModel);
          if(entity != null) entity.DoGetStateModel(ref result);
          return result;
        }}
        partial void DoGetStateModel(ref Ragtime.Metadata.StateModel stateModel);

        ///<summary>Проверяем, что документ на указанном статусе</summary>
        public bool CheckState({_.Metadata.Name}State state, bool strict = true, bool throwException = true) => Ragtime.RefObject.Data.CheckState(this, (int)state, strict, throwException);

        {LINES(_.Metadata.StateModel.Transitions, transition => $@"
          /// <summary>Переход {transition.Ui.Caption} из состояния {transition.FromState.Ui.Caption} в состояние {transition.ToState.Ui.Caption}</summary>
          public void Execute{transition.Name}Transition() => ExecuteTransition(`{transition.Name}`);
          partial void DoAfter{transition.Name}Transition(string comment, Ragtime.StateModel.TransitionResult result);
        ")}

        {IF(isTransitionFirst, () => $@"
            {LINES(_.Metadata.StateModel.Transitions, transition => $@"
              partial void DoActionsFor{transition.Name}Transition(string comment = null);
              partial void DoMotionFor{transition.Name}Transition(IMotions motions, string comment = null);
            ")}
          ", () => $@"
            {LINES(_.Metadata.StateModel.States, state => $@"
              partial void DoActionsFor{state.Name}State(string comment = null);
              partial void DoMotionFor{state.Name}State(IMotions motions, string comment = null);
            ")}
          ")}

        partial void DoBeforeTransition(Ragtime.Metadata.StateModel stateModel, Ragtime.Metadata.Transition transition);
        partial void DoProcessFailedTransition(Ragtime.StateModel.TransitionFailedException error, ref bool throwException);
        partial void DoProcessSuccessfulTransition(Ragtime.Metadata.StateModel stateModel, Ragtime.Metadata.Transition transition);
        partial void DoUserTransition(Ragtime.Metadata.Transition transition);
        public static Event<Ragtime.RefObject.TransitionEventHandler<{_.Metadata.FullName}>> OnTransition = new Event<Ragtime.RefObject.TransitionEventHandler<{_.Metadata.FullName}>>();
      ");
    }

    /// <summary>
    /// MapMember lets LinqToDB translate State() in queries into the same masking of the _State
    /// column. BeforeKill allows deletion marks only in a draft state of the metadata's own model.
    /// BeforeRevive and OnMakeNew put the record back into the draft state.
    /// </summary>
    void Init() {
      // InitContent updates the records for both enums through the "Main" database, using the
      // extended model without an entity.
      WriteLine($@"
        [global::Ragtime.Runtime.Init]
        public static void ΞStateModelInitΞ() {{
          Ragtime.Array<{_.Metadata.FullName}State>.Initialize();
          LinqToDB.Linq.Expressions.MapMember<{_.Metadata.Name}>(_ => _.State(), (Expression< Func<{_.Metadata.Name}, int>>)(r => (int)r._State & 0xFF));
          BeforeKill += e => {{
            ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, ""Пометку на удаление можно поставить только в состоянии '{DraftStateCaption}'"");
          }};
          BeforeRevive += e => {{
            e.{_.Metadata.StateField.Name} = ({_.Metadata.Name}State){DraftStateValue};
          }};
          OnMakeNew += (e, sourceRef) => {{
            e.{_.Metadata.StateField.Name} = ({_.Metadata.Name}State){DraftStateValue};
          }};
          global::Ragtime.Presentation.Service.RegisterProvider(`{_.Metadata.StateModel.StateEnum.Id}`, Ragtime.Enum.Presentation.Provider);
          global::Ragtime.Presentation.Service.RegisterProvider(`{_.Metadata.StateModel.TransitionEnum.Id}`, Ragtime.Enum.Presentation.Provider);
        }}
        [global::Ragtime.Runtime.InitContent]
        public static void ΞStateModelInitContentΞ() {{
          using(Ragtime.Data.Database.Use(""Main"")) {{
            global::Ragtime.Enum.Record.Update({_.Metadata.FullName}.GetStateModel().StateEnum);
            global::Ragtime.Enum.Record.Update({_.Metadata.FullName}.GetStateModel().TransitionEnum);
          }}
        }}
      ");
    }

    /// <summary>
    /// Both draft properties are evaluated during generation, so their results become fixed
    /// literals in the emitted code. Without a draft state, the caption falls back to "Черновик"
    /// and the value to 0.
    /// </summary>
    string DraftStateCaption {
      get => _.Metadata.StateModel.GetDraftState()?.Ui.Caption ?? "Черновик";
    }

    int DraftStateValue {
      get => _.Metadata.StateModel.GetDraftState()?.Value ?? 0;
    }

  }
 }
