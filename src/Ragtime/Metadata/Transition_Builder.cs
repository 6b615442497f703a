/*
 * Transition.Builder is the editable form of a transition: scalar fields are Property<T> wrappers
 * and Ui, BackUi and Doc are nested builders. Build calls must keep this order: Setup installs
 * default-value functions once, a Transition is constructed, Populate copies values and their
 * property info, DoPopulate fills a missing Id, and Validate checks required fields. The result is
 * kept in ΞResult, so the first Build fixes the object and later calls return it unchanged. CopyTo
 * and Refine pair each Property with its counterpart in another builder.
 */
using System;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using Icon = Ragtime.Metadata.Design.Icon;

	#region Builder

	// Переход
	public partial class Transition
	{

		public class Builder : ItemBuilder, IItemBuilder<Builder, Transition>
		{
			public Transition BasedOn;

			public void SetId(string ownerFullName, string name)
			{
				// Gives the Id a deterministic value, so the same owner name and transition name
				// always give the same Guid.
				Id.Value = GetId(ownerFullName, name);
			}

			public static Guid GetId(string ownerFullName, string name)
			{
				// The owner full name and then the transition name are appended to a byte array,
				// and the Guid comes from a MurmurGuid hash of it.
				return Utils.MurmurGuid(new ByteArrayBuilder().Append(ownerFullName).Append(name).Build(true, false));
			}

			#region Свойства

			// Устойчивый идентификатор
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");

			// Имя перехода
			public Property<string> Name { get; private set; } = new Property<string>("Name");

			// Имя обратного перехода
			public Property<string> BackName { get; private set; } = new Property<string>("BackName");

			// Из какого состояния (имя)
			public Property<string> From { get; private set; } = new Property<string>("From");

			// В какое состояние (имя)
			public Property<string> To { get; private set; } = new Property<string>("To");

			// Для внутренних целей прикладного программиста
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");

			// UI
			public TransitionUi.Builder Ui { get; private set; }

			// UI
			public TransitionUi.Builder BackUi { get; private set; }

			public Documentation.Builder Doc { get; private set; }

			// Это пользовательский переход?
			public Property<bool> IsUser { get; private set; } = new Property<bool>("IsUser");

			// Имя перехода, для которого надо начать сбор подписей. Если указан, то этот переход инициирует сбор подписей.
			public Property<string> SignGathering { get; private set; } = new Property<string>("SignGathering");

			// Конструктор
			public Builder(ItemBuilder owner) : base(owner)
			{
				// The nested builders get this builder as their owner, so their defaults and
				// lookups can reach back to it.
				Ui = new TransitionUi.Builder(this);
				BackUi = new TransitionUi.Builder(this);
				Doc = new Documentation.Builder(this);
			}

			// Конструктор
			public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
			{
				// Runs after the nested builders exist, so init can set their properties too.
				init(this);
			}
			#endregion Свойства

			// Заголовок
			protected override string GetTitle() { return "Transition(" + Name.Value + ")"; }

			// Уникальный ключ
			public override string GetKey() { return Name.Value; }

			// Построить объект
			public Transition Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				// Builds only on the first call. Later calls return the cached object and ignore
				// the new owner, collection and index.
				if (ΞResult == null)
				{
					// Setup runs before Populate so that the default-value functions are in place
					// when Populate reads values.
					Setup();
					ΞResult = new Transition(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			public void Populate(Transition result)
			{
				result.Id = Id.Value;
				// Stores the Property itself, not only its value, so the Explicit flag and other
				// info stay available.
				result.ΞInfo.Set(Id);

				result.Name = Name.Value;
				result.ΞInfo.Set(Name);

				result.BackName = BackName.Value;
				result.ΞInfo.Set(BackName);

				result.From = From.Value;
				result.ΞInfo.Set(From);

				result.To = To.Value;
				result.ΞInfo.Set(To);

				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);

				// Nested items are built with no collection and Int32.MinValue as their index.
				result.Ui = Ui.Build(result, null, Int32.MinValue);

				result.BackUi = BackUi.Build(result, null, Int32.MinValue);

				result.Doc = Doc.Build(result, null, Int32.MinValue);

				result.IsUser = IsUser.Value;
				result.ΞInfo.Set(IsUser);

				result.SignGathering = SignGathering.Value;
				result.ΞInfo.Set(SignGathering);

				// Runs last, so Name and Id already hold their final values.
				DoPopulate(result);
			}

			// Подготовить данные перед выполнением построения
			public void Setup()
			{
				// Guard flag: a second Setup call does nothing.
				if (ΞSetUp) return;
				ΞSetUp = true;

				// Child builders are set up before this builder's own defaults are installed.
				Ui.Setup();
				BackUi.Setup();
				Doc.Setup();
				DoSetup();
			}

			public void Validate(Transition value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
				DoValidate(value);
			}

			private Transition ΞResult;
			private bool ΞSetUp;
			private bool ΞValidated;

			// Копировать себе
			public Builder Clone(ItemBuilder owner = null)
			{
				// Without an owner, the clone is owned by this builder. BasedOn stays unset.
				var b = new Builder(owner ?? this);
				CopyTo(b);
				return b;
			}

			// Копировать себе
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				Name.CopyTo(to.Name);
				BackName.CopyTo(to.BackName);
				From.CopyTo(to.From);
				To.CopyTo(to.To);
				Internal.CopyTo(to.Internal);
				Ui.CopyTo(to.Ui);
				BackUi.CopyTo(to.BackUi);
				Doc.CopyTo(to.Doc);
				IsUser.CopyTo(to.IsUser);
				SignGathering.CopyTo(to.SignGathering);
			}

			// Уточнить себя
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				Name.Refine(by.Name);
				BackName.Refine(by.BackName);
				From.Refine(by.From);
				To.Refine(by.To);
				Internal.Refine(by.Internal);
				Ui.Refine(by.Ui);
				BackUi.Refine(by.BackUi);
				Doc.Refine(by.Doc);
				IsUser.Refine(by.IsUser);
				SignGathering.Refine(by.SignGathering);
			}


			private void DoSetup()
			{
				// Default Id is built from the owning IMetadataObjectBuilder's FullName and the
				// current Name. With no such owner it is Guid.Empty.
				Id.GetDefaultValue = (p)=>
				{
					var o = GetOwner<IMetadataObjectBuilder>();
					return (o != null) ? GetId(o.FullName, Name.Value) : Guid.Empty;
				};

				// Caption falls back on Doc.Summary and then Name through Utils.OneOf, while
				// Summary falls back on Caption, so the two defaults refer to each other.
				Ui.Caption.GetDefaultValue = (p)=>Utils.OneOf(Doc.Summary.Value, Name.Value );

				Doc.Summary.GetDefaultValue = (p)=>Ui.Caption.Value;

				Doc.Remarks.GetDefaultValue = (p)=>Ui.Description.Value;

				// A transition marked Internal is hidden in the UI by default.
				Ui.Hidden.GetDefaultValue = (p)=>Internal.Value;

			}

			private void DoPopulate(Transition value)
			{
				// Covers an Id that is still empty after Populate. It is recomputed from the built
				// owner's FullName, and without an owner it stays empty.
				if (Ragtime.Utils.IsNullOrEmpty(value.Id))
				{
					var owner = value.GetOwner<IMetadataObject>();
					if (owner != null)
						value.Id=GetId(owner.FullName, value.Name);
				}
			}

			private void DoValidate(Transition value)
			{
				// Id, Name, From and To must all be assigned.
				MustBeAssigned(value.Id, Id);
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.From, From);
				MustBeAssigned(value.To, To);
				// Both state names must be explicitly declared in the owning StateModel builder's
				// States. Otherwise an error is raised with the Russian message "state not found".
				var states = GetOwner<StateModel.Builder>().States;

				ErrorIf(!states.HasExplicit(value.From), $"Состояние не найдено: {value.From}");
				ErrorIf(!states.HasExplicit(value.To), $"Состояние не найдено: {value.To}");
			}
		}
	}
	#endregion Builder
}
