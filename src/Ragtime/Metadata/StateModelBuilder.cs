using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dev;
using System.Diagnostics.CodeAnalysis;
using Ragtime.Metadata.Design;
using System.Xml.XPath;
using LinqToDB;
using LinqToDB.Mapping;


namespace Ragtime.Metadata
{
	public partial class StateModel
	{
		/// <summary>
		/// Строитель модели состояний.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<StateModel.Builder, StateModel>
		{
			#region Properties


			/// <summary>
			/// Перечисление состояний.
			/// </summary>
			/// <value>The StateEnum.</value>
			public Property<Enum> StateEnum { get; private set; } = new Property<Enum>("StateEnum");

			/// <summary>
			/// Перечисление переходов.
			/// </summary>
			/// <value>The TransitionEnum.</value>
			public Property<Enum> TransitionEnum { get; private set; } = new Property<Enum>("TransitionEnum");

			/// <summary>
			/// Тип модели состояний.
			/// </summary>
			/// <value>The Type.</value>
			public Property<StateModelType> Type { get; private set; } = new Property<StateModelType>("Type");

			/// <summary>
			/// Использовать сбор подписей.
			/// </summary>
			/// <value>The UseSignGathering.</value>
			public Property<bool> UseSignGathering { get; private set; } = new Property<bool>("UseSignGathering");

			/// <summary>
			/// Gets a value indicating whether this <see cref="T:Ragtime.Metadata.StateModel+Builder"/> is assigned.
			/// </summary>
			public bool Assigned
			{
				// Only explicitly added states count; default items do not make a builder
				// assigned.
				get { return States.ExplicitValues.Any(); }
			}
			#endregion

			public Builder(ItemBuilder owner)
				: base(owner)
			{
				// Инициализация collection'ов
				Doc = new Documentation.Builder(this);
				States = new State.Collection.Builder(this, "States");
				Transitions = new Transition.Collection.Builder(this, "Transitions");
			}

			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			/// <summary>
			/// Документация.
			/// </summary>
			/// <value>The Doc.</value>
			public Documentation.Builder Doc { get; private set; }   

			/// <summary>
			/// Состояния модели.
			/// </summary>
			/// <value>The States.</value>
			public State.Collection.Builder States { get; private set; }   

			/// <summary>
			/// Переходы между состояниями.
			/// </summary>
			/// <value>The Transitions.</value>
			public Transition.Collection.Builder Transitions { get; private set; }   

			/// <summary>
			/// Модель, на основе которой создан строитель.
			/// </summary>
			public StateModel BasedOn;

			protected override string GetTitle()
			{
				return "StateModel";
			}

			private StateModel ΞResult;
			private Boolean ΞSetUp;
			private Boolean ΞValidated;

			public override string GetKey()
			{
				return "StateModel";
			}

			public IEnumerable<Transition.Builder> GetTransitions(int stateValue)
			{
				var state = States.TryGet(stateValue);
				if (state == null)
					return Enumerable.Empty<Transition.Builder>();

				return Transitions.ExplicitValues.Where(b => b.From.Value == state.Name.Value);
			}

			/// <summary>
			/// Метод создает новую копию объекта StateModel 
			/// заполняя ее изменениями из этого строителя.
			/// </summary>
			/// <returns>Результат построения.</returns>
			public StateModel Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				// A builder builds once: later calls return the first result even if the builder
				// was changed afterwards.
				if (ΞResult == null)
				{
					// Setup must run before the model is created, so that defaults and back
					// transitions are part of the collections that are built.
					Setup();
					ΞResult = new StateModel(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			public void Populate(StateModel result)
			{
				result.StateEnum = StateEnum.Value;
				result.ΞInfo.Set(StateEnum);
				result.TransitionEnum = TransitionEnum.Value;
				result.ΞInfo.Set(TransitionEnum);
				result.Type = Type.Value;
				result.ΞInfo.Set(Type);
				result.Doc = Doc.Build( result, null, Int32.MinValue );
				result.States = States.Build( result );
				result.Transitions = Transitions.Build( result );
				result.UseSignGathering = UseSignGathering.Value;
				result.ΞInfo.Set(UseSignGathering);
				// DoPopulate runs last because the enums are derived from the States and
				// Transitions just built.
				DoPopulate(result);
			}

			/// <summary>
			/// Выполняет первую стадию построения: установку значений по-умолчанию и нормализацию.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp)
					return;

				ΞSetUp = true;
				Doc.Setup();
				States.Setup();
				Transitions.Setup();
				DoSetup();
			}

			/// <summary>
			/// Выполняет проверку значений после построения.
			/// </summary>
			public void Validate(StateModel value)
			{
				if (ΞValidated)
					return;

				ΞValidated = true;
			}

			/// <summary>
			/// Возвращает мутабельную копию этого элемента.
			/// </summary>
			/// <remarks>
			/// Если владелец копии не указан, владельцем становится этот строитель.
			/// </remarks>
			public StateModel.Builder Clone(ItemBuilder owner = null)
			{
				// Without an owner the copy is owned by this builder, not by the builder's own
				// owner.
				var result = new StateModel.Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			public void CopyTo(StateModel.Builder to)
			{
				StateEnum.CopyTo(to.StateEnum);
				TransitionEnum.CopyTo(to.TransitionEnum);
				Type.CopyTo(to.Type);

				Doc.CopyTo(to.Doc);
				States.CopyTo(to.States);
				Transitions.CopyTo(to.Transitions);
				UseSignGathering.CopyTo(to.UseSignGathering);
			}

			public void Refine(StateModel.Builder by)
			{
				StateEnum.Refine(by.StateEnum);
				TransitionEnum.Refine(by.TransitionEnum);
				Type.Refine(by.Type);

				Doc.Refine(by.Doc);
				States.Refine(by.States);
				Transitions.Refine(by.Transitions);
				UseSignGathering.Refine(by.UseSignGathering);
			}

			private void DoSetup()
			{
				// A model with no explicit Type works as TransitionFirst.
				Type.DefaultValue = StateModelType.TransitionFirst;
				// Back transitions are added as default items, so they are built but are not
				// counted in ExplicitValues.
				Transitions.AddDefaultItems(GetBackTransitions);
			}

			private void DoPopulate(StateModel value)
			{
				value.StateEnum = GetStateEnum(value);
				value.TransitionEnum = GetTransitionEnum(value);
			}

		#region Static methods

		/// <summary>
		/// The field type name is formed from the owner's full name plus "State", and the value is
		/// stored as Int16; state values must fit in that range. The parent must implement
		/// IMetadataObjectBuilder, or ownerObject is null and the call throws.
		/// </summary>
		public static Field.Builder NewStateField(ItemBuilder parent)
		{
			var ownerObject = parent as IMetadataObjectBuilder;
			var field = new Field.Builder(parent);
			field.BuiltIn.Value = true;
			field.Name.Value = STATE;
			field.Type.Value = ownerObject.FullName + "State";
			field.Storage.Name.Value = "State";
			field.Storage.Type.Value = LinqToDB.DataType.Int16;
			field.Ui.ReadOnly.Value = true;
			field.Ui.Order.Value = 10;
			field.Doc.Summary.Value = "Статус";
			return field;
		}

		#endregion

		#region Private methods (calculating derived values)

		private Enum GetStateEnum(StateModel model)
		{
			var result = new Enum.Builder(this);
			var owner = model.GetOwner() as IMetadataObject;
			// The enum Id is a hash of the owner Id and "State", so it stays the same for the
			// owner from one build to the next.
			result.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(owner.Id).Append("State").Build(true, false));
			result.Namespace.Value = owner.Namespace;
			result.Name.Value = STATE_ENUM;

			foreach (var state in model.States)
			{
				var member = new EnumMember.Builder(result);
				member.Name.Value = state.Name;
				member.Value.Value = state.Value;
				member.Doc.Summary.Value = state.Doc.Summary;
				member.Doc.Remarks.Value = state.Doc.Remarks;
				member.Caption.Value = state.Ui.Caption;
				member.Description.Value = state.Ui.Description;
				// The draft state's member is marked NotEmpty.
				if (state.Draft)
					member.NotEmpty.Value = true;
				result.Members.Add(member);
			}

			return result.Build(model, null, 0);
		}

		private Enum GetTransitionEnum(StateModel model)
		{
			// Unlike the state enum, this builder is created without an owner.
			var result = new Enum.Builder(null);
			var owner = model.GetOwner() as IMetadataObject;
			// Uses the salt "Transition" so that its Id differs from the state enum of the same
			// owner.
			result.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(owner.Id).Append("Transition").Build(true, false));
			result.Namespace.Value = owner.Namespace;
			result.Name.Value = TRANSITION_ENUM;
			
			// Transition values follow collection order, for example the third transition gets 2,
			// so reordering transitions renumbers them. Back transitions, which come from default
			// items, are numbered as well.
			var i = 0;
			foreach (var transition in model.Transitions)
			{
				var member = new EnumMember.Builder(result);
				member.Name.Value = transition.Name;
				member.Value.Value = i++;
				member.Doc.Summary.Value = transition.Doc.Summary;
				member.Doc.Remarks.Value = transition.Doc.Remarks;
				member.Caption.Value = transition.Ui.Caption;
				member.Description.Value = transition.Ui.Description;
				result.Members.Add(member);
			}

			return result.Build(model, null, 0);
		}

		#endregion

		#region Backward transitions

		private IEnumerable<Transition.Builder> GetBackTransitions()
		{
			// The snapshot from ToArray keeps the loop from reading the collection while it is
			// being extended. Each transition with a BackName produces a copy under that name
			// whose Ui values come from BackUi.
			foreach (var b in Transitions.ExplicitValues.Where(b => Ragtime.Utils.IsNotNullOrEmpty(b.BackName.Value)).ToArray())
			{
				// The copy swaps From and To of the source transition; the name and the Ui change
				// as well.
				var backTran = b.Clone(this);
				backTran.From.Value = b.To.Value;
				backTran.To.Value = b.From.Value;
				backTran.Name.Value = b.BackName.Value;
				// The BackName is cleared so that the back transition does not produce a back
				// transition of its own.
				backTran.BackName.Value = null;
				backTran.BackUi.Caption.CopyTo(backTran.Ui.Caption);
				backTran.BackUi.Description.CopyTo(backTran.Ui.Description);
				backTran.BackUi.Icon.CopyTo(backTran.Ui.Icon);
				backTran.BackUi.Hidden.CopyTo(backTran.Ui.Hidden);
				backTran.BackUi.ShowIcon.CopyTo(backTran.Ui.ShowIcon);
				backTran.BackUi.ShowText.CopyTo(backTran.Ui.ShowText);
				yield return backTran;
			}
		}

		#endregion

		}
	}
}
