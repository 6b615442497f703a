/*
 * A Transition is a read-only metadata item for a move between two named states in a state model.
 * Its values are filled only by the nested Builder, because every setter is protected, and are
 * serialized through DataContract. ΞInfo records which properties came from the builder, so the
 * indexer and the serializer can ask about them. FromState and ToState turn the From and To names
 * into State objects by looking them up in the owning StateModel. Clone and CopyTo turn a built
 * transition back into an editable Builder.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using Icon = Ragtime.Metadata.Design.Icon;

	// Переход
	[DataContract]
	public partial class Transition : Item, IHasName
	{
		#region Ссылки
		private State _FromState;
		/// <summary>
		/// Passes the backing field by reference to Utils.Cached, together with a lookup that finds
		/// the owning StateModel and gets the state named From.
		/// </summary>
		public State FromState => Utils.Cached(ref _FromState, () => GetOwner<StateModel>().States.Get(From));

		private State _ToState;
		/// <summary>
		/// Same scheme as FromState, but it looks up the state named To.
		/// </summary>
		public State ToState => Utils.Cached(ref _ToState, () => GetOwner<StateModel>().States.Get(To));

		#endregion
		#region Свойства

		/// <summary>
		/// Filled by Builder.Populate through ΞInfo.Set for each scalar Property and read through
		/// the indexer below. The serializer uses it to decide whether an attribute is written.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Protected, so instances are made by Builder.Build, which passes the builder's Name as
		/// the key.
		/// </summary>
		protected Transition(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

		// Устойчивый идентификатор
		private Guid ΞId;
		[DataMember]
		public Guid Id { get { return ΞId; } protected set { ΞId = value; } }

		// Имя перехода
		private string ΞName;
		[DataMember]
		public string Name { get { return ΞName; } protected set { ΞName = value; } }

		// Имя обратного перехода
		private string ΞBackName;
		[DataMember]
		public string BackName { get { return ΞBackName; } protected set { ΞBackName = value; } }

		// Из какого состояния (имя)
		private string ΞFrom;
		[DataMember]
		public string From { get { return ΞFrom; } protected set { ΞFrom = value; } }

		// В какое состояние (имя)
		private string ΞTo;
		[DataMember]
		public string To { get { return ΞTo; } protected set { ΞTo = value; } }

		// Для внутренних целей прикладного программиста
		private bool ΞInternal;
		[DataMember]
		public bool Internal { get { return ΞInternal; } protected set { ΞInternal = value; } }

		// UI
		[DataMember]
		public TransitionUi Ui { get; protected set; }

		// UI
		[DataMember]
		public TransitionUi BackUi { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		// Это пользовательский переход?
		private bool ΞIsUser;
		[DataMember]
		public bool IsUser { get { return ΞIsUser; } protected set { ΞIsUser = value; } }

		// Имя перехода, для которого надо начать сбор подписей. Если указан, то этот переход инициирует сбор подписей.
		private string ΞSignGathering;
		[DataMember]
		public string SignGathering { get { return ΞSignGathering; } protected set { ΞSignGathering = value; } }

		#endregion Свойства

		/// <summary>
		/// Takes a selector such as t[_ =&gt; _.Name] and returns the IPropertyInfo that Populate
		/// stored for that property.
		/// </summary>
		public IPropertyInfo this[Expression<Func<Transition, object>> propertySelector] => ΞInfo.Get(propertySelector);

		// Копировать себе
		public Builder Clone(ItemBuilder owner = null)
		{
			var b = new Builder(owner);
			// BasedOn links the new builder back to this built item; Builder.Clone does not set
			// it.
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}

		// Копировать себе
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}

		// Копировать в другой
		public void CopyTo(Builder value)
		{
			// Scalar values go into each builder Property's Value. Ui, BackUi and Doc are always
			// assigned by Builder.Populate, so they are copied through their own CopyTo without
			// null checks.
			value.Id.Value = Id;

			value.Name.Value = Name;

			value.BackName.Value = BackName;

			value.From.Value = From;

			value.To.Value = To;

			value.Internal.Value = Internal;

			Ui.CopyTo(value.Ui);

			BackUi.CopyTo(value.BackUi);

			Doc.CopyTo(value.Doc);
			
			value.IsUser.Value = IsUser;

			value.SignGathering.Value = SignGathering;

		}

		protected override Item GetChildItem(string name)
		{
			// Only the three nested items can be reached by name, and any other name gives null.
			switch (name)
			{
				case "Ui":
					return Ui;
				case "BackUi":
					return BackUi;
				case "Doc":
					return Doc;
				default:
					return null;
			}
		}

		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			// A transition has no child collections.
			return null;
		}
	}
}
