/*
 * Holds an immutable state model: a set of states and the transitions between them, looked up by
 * numeric state value or by transition name. A transition is valid from a state when its From name
 * matches that state. Changes go through a mutable Builder obtained from Clone, which copies every
 * property and child collection. Extend works on such a copy to merge another model's hidden
 * flags, user states, user transitions and forward/backward links, then builds a new model.
 * GetChildItem and GetChildCollection expose the enums, documentation and both collections by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Модель состояний.
	/// </summary>
	[DataContract]
	public partial class StateModel : Item
	{

		#region Constants

		/// <summary>
		/// STATE names the built-in field made by NewStateField; STATE_ENUM and TRANSITION_ENUM
		/// name the generated enums and are also the child names GetChildItem answers to.
		/// </summary>
		public const String STATE = "_State";
		public const String STATE_ENUM = "StateEnum";
		public const String TRANSITION_ENUM = "TransitionEnum";

		#endregion

		#region Private fields

		/// <summary>
		/// Backing store for the draft state that GetDraftState caches through Utils.Cached.
		/// </summary>
		private State _DraftState;

		#endregion

		#region Public properties

		public bool Assigned
		{
			// Only states count; a model with transitions but no states is not assigned.
			get { return States.Count > 0; }
		}

		#endregion

		#region Public methods

		public void CheckIsValidTransition(Int32 stateValue, String transitionName)
		{
			// The bool result is dropped; an invalid pair is reported only by the exception.
			IsValidTransition(stateValue, transitionName, true);
		}

		public bool IsValidTransition(Int32 stateValue, String transitionName, Boolean throwException = false)
		{
			// Both lookups use the throwing variants (States.Get and Transitions.Get), so
			// throwException only governs the From mismatch, not unknown values or names.
			return IsValidTransition(GetState(stateValue), GetTransition(transitionName, true), throwException);
		}

		public bool IsValidTransition(State state, Transition transition, Boolean throwException = false)
		{
			// Only the start is checked: a transition with From "Draft" is valid from the state
			// named "Draft", whatever its target.
			var result = (transition.From == state.Name);
			if (!result && throwException)
				throw new ApplicationError("Нельзя выполнить переход '" + transition.Ui.Caption + "' из состояния '" + state.Ui.Caption + "'");

			return result;
		}

		public State GetState(int value)
		{
			return States.Get(value);
		}

		public State GetState(int value, bool throwException)
		{
			return throwException ? States.Get(value) : States.TryGet(value);
		}

		public State GetDraftState()
		{
			// The first state flagged Draft wins; if none is flagged the result is null.
			return Utils.Cached<State>(ref _DraftState, () => States.FirstOrDefault(b => b.Draft));
		}

		public Transition GetTransition(String name, bool throwException = true)
		{
			return throwException ? Transitions.Get(name) : Transitions.TryGet(name);
		}

		public Transition GetBuiltInTransition(Transition transition)
		{
			if (transition == null)
				return null;

			// Transitions that end in a user state have no built-in counterpart.
			var to = transition.ToState;
			if (to.IsUser)
				return null;

			// The source state's BaseValue is looked up without throwing. For example, a
			// transition from a user state with BaseValue 1 to built-in state 5 maps to the
			// transition from state 1 to state 5. If no transition matches, FirstOrDefault yields
			// null.
			var from = GetState(transition.FromState.BaseValue, false);
			if (from == null)
				return null;

			return Transitions.FirstOrDefault(b => b.FromState.Value == from.Value && b.ToState.Value == to.Value);
		}

		public Transition GetBuiltInTransition(string transitionName)
		{
			// Unknown names give null, since the non-throwing lookup feeds the overload that
			// returns null for null.
			return GetBuiltInTransition(GetTransition(transitionName, false));
		}

		public StateModel Extend(IMetadataObject owner, Int32 state, StateModel extension)
		{
			// The merge is done on a copy, so this model is left unchanged.
			var builder = Clone();
			foreach(var transitionBuilder in builder.Transitions.ExplicitValues)
			{
				var thisTranName = transitionBuilder.Name.Value;
				var ext = extension.Transitions.FirstOrDefault(b => b.Name == thisTranName);
				if (ext != null)
				{
					// Hidden only flows one way: the extension can hide an existing transition but
					// never unhide it.
					if (ext.Ui.Hidden)
						transitionBuilder.Ui.Hidden.Value = true;
				}
			}

			// These are the target states of transitions with a non-empty SignGathering value. A
			// user state among them keeps its own edition flags instead of taking them from its
			// base state.
			var targets = builder.Transitions.ExplicitValues.Where(b => Ragtime.Utils.IsNotNullOrEmpty(b.SignGathering.Value)).Select(b => b.To.Value).ToHashSet();

			foreach(var userState in extension.States.Where(b => b.IsUser))
			{
				// Presence is checked against this model, not the builder, so only user states
				// that are new to it are added.
				if (States.Has(userState.Name))
					continue;

				var stateBuilder = userState.Clone(builder);
				// The base state is found with States.Get, the lookup that GetState's throwing
				// overload selects.
				var baseState = GetState(userState.BaseValue);
				// Draft and ReadOnly are always inherited from the base state.
				stateBuilder.Draft.Value = baseState.Draft;
				stateBuilder.ReadOnly.Value = baseState.ReadOnly;
				if (!targets.Contains(userState.Name))
				{
					stateBuilder.NewEditionAllowed.Value = baseState.NewEditionAllowed;
					stateBuilder.DeleteEditionAllowed.Value = baseState.DeleteEditionAllowed;
				}
				builder.States.Add(stateBuilder);
			}

			foreach(var userTransition in extension.Transitions.Where(b => b.IsUser))
			{
				// A user transition whose name already exists here is skipped, so the extension
				// cannot replace it.
				if (Transitions.Has(userTransition.Name))
					continue;

				var transitionBuilder = userTransition.Clone(builder);
				builder.Transitions.Add(transitionBuilder);
			}

			// This loop also visits the user states just added. Those find themselves in the
			// extension and pass the value check.
			foreach(var thisState in builder.States.ExplicitValues)
			{
				var thisStateName = thisState.Name.Value;
				var extState = extension.States.FirstOrDefault(b => b.Name == thisStateName);
				if (extState == null)
					continue;

				// A state name must carry the same numeric value in both models; otherwise
				// OperationError is thrown.
				OperationError.ThrowIf(extState.Value != thisState.Value.Value, "B607EE281B63", () => $"State: {thisState.Name.Value}. Value mismatch: {thisState.Value.Value} != {extState.Value}");

				// A link is taken only when it is non-empty and names an explicit transition in
				// the merged builder, which now includes the added user transitions.
				if (Ragtime.Utils.IsNotNullOrEmpty(extState.Ui.Forward) && builder.Transitions.TryGetExplicit(extState.Ui.Forward) != null)
					thisState.Ui.Forward.Value = extState.Ui.Forward;

				if (Ragtime.Utils.IsNotNullOrEmpty(extState.Ui.Backward) && builder.Transitions.TryGetExplicit(extState.Ui.Backward) != null)
					thisState.Ui.Backward.Value = extState.Ui.Backward;

			}
			// If owner is not an Item, the cast yields null and the model is built without an
			// owner.
			return builder.Build(owner as Item, null, 0);
		}

		#endregion

		/// <summary>
		/// Конструктор.
		/// </summary>
		protected StateModel(Item owner, Ragtime.Metadata.Collection collection, String key, Int32 index)
			: base(owner, collection, key, index)
		{
			
		}

		/// <summary>
		/// Перечисление состояний.
		/// </summary>
		[DataMember]
		public Enum StateEnum { get; protected set; }   

		/// <summary>
		/// Перечисление переходов.
		/// </summary>
		[DataMember]
		public Enum TransitionEnum { get; protected set; }   

		/// <summary>
		/// Тип модели состояний.
		/// </summary>
		[DataMember]
		public StateModelType Type { get; protected set; }   

		#region ChildProperties

		/// <summary>
		/// Документация.
		/// </summary>
		[DataMember]
		public Documentation Doc { get; protected set; }   

		/// <summary>
		/// Состояния модели.
		/// </summary>
		[DataMember]
		public State.Collection States { get; private set; }   

		/// <summary>
		/// Переходы между состояниями.
		/// </summary>
		[DataMember]
		public Transition.Collection Transitions { get; private set; }   

		/// <summary>
		/// Использовать сбор подписей.
		/// </summary>
		[DataMember]
		public bool UseSignGathering { get; protected set; }   

		#endregion

		/// <summary>
		/// Сведения о явно заданных свойствах.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		public IPropertyInfo this[Expression<Func<StateModel, object>> propertySelector]
		{
			// Answers for a property picked by a lambda, such as x => x.Type. The builder's
			// Populate records the Set entries.
			get { return ΞInfo.Get(propertySelector); }
		}



		#region Cloning

		/// <summary>
		/// Возвращает мутабельную копию этого элемента.
		/// </summary>
		/// <remarks>
		/// Дело в том, что несмотря на то, что класс сделан полностью иммутабельным за
		/// счет отсутствия публичных сеттеров и заполнения свойств только в конструкторе,
		/// обратной связи от класса к создавшему его сборщику нет.
		/// 
		/// По этой причине используются классы Builder, через которые можно сформировать
		/// мутабельную копию первоначальных объектов.
		/// </remarks>
		public StateModel.Builder Clone(ItemBuilder owner = null)
		{
			var result = new StateModel.Builder(owner);
			// BasedOn lets the builder know which model it was copied from.
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		public StateModel.Builder Clone(ItemBuilder owner, Action<StateModel.Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}

		public void CopyTo(StateModel.Builder value)
		{
			// The enums are copied too, although the builder's DoPopulate regenerates both from
			// the states and transitions at build time.
			value.StateEnum.Value = StateEnum;
			value.TransitionEnum.Value = TransitionEnum;
			value.Type.Value = Type;

			Doc.CopyTo(value.Doc);
			States.CopyTo(value.States);
			Transitions.CopyTo(value.Transitions);
			value.UseSignGathering.Value = UseSignGathering;
		}

		#endregion

		#region Private methods

		protected override Item GetChildItem(String name)
		{
			switch(name)
			{
				case STATE_ENUM: return StateEnum;
				case TRANSITION_ENUM: return TransitionEnum;
				case "Doc": return Doc;
				
				default:
					// UseSignGathering and Type are not child items; States and Transitions are
					// served by GetChildCollection.
					return null;
			}
		}

		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch(name)
			{
				case "States": return States;
				case "Transitions": return Transitions;
				
				default:
					return null;
			}
		}

		#endregion
	}
}
