/*
 * Transition.Collection holds the built transitions of one owner, and its nested Builder collects
 * Transition.Builder entries and reports IsUnique as true. Build wraps the collection builder in a
 * new Collection. CopyTo goes the other way, cloning each transition into a collection builder.
 */
using System;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using Icon = Ragtime.Metadata.Design.Icon;

	#region _Collection

	// Переход
	public partial class Transition
	{

		#region Collection

		public partial class Collection : Collection<Transition>
		{
			/// <summary>
			/// Private, so collections are created only through Builder.Build.
			/// </summary>
			private Collection(Item owner, Builder builder) : base(owner, builder) { }

			// Копировать себе
			public void CopyTo(Builder value)
			{
				// The clones get the collection builder's owner, not the collection builder
				// itself, as their owner.
				var owner = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(owner));
			}

		}
		#endregion Collection

		#region Builder

		// Коллекция
		public partial class Collection
		{
			public new class Builder : CollectionBuilder<Transition.Builder, Transition>
			{
				public override Boolean IsUnique { get { return true; } }

				public Builder(ItemBuilder owner, string name) : base(owner, name) { }

				public override void Setup()
				{
					// Adds no checks of its own beyond the base setup.
					base.Setup();
				}

				public override void Validate(Collection<Transition> value)
				{
					base.Validate(value);
				}

				public Transition.Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}

			}
		}
		#endregion Builder
	}
	#endregion _Collection
}
