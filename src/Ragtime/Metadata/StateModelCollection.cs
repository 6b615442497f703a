/*
 * Defines the immutable collection of state models and its Builder. CopyTo turns each model back
 * into a builder, and Builder.Build wraps the builder in a new collection. The builder's Setup and
 * Validate only defer to the base class.
 */
using System;
using Ragtime.Dev;
using System.Diagnostics.CodeAnalysis;
using Ragtime.Metadata.Design;
using System.Xml.XPath;
using LinqToDB.Mapping;

namespace Ragtime.Metadata
{
	public partial class StateModel
	{
		/// <summary>
		/// Коллекция моделей состояний.
		/// </summary>
		public class Collection : Ragtime.Metadata.Collection<StateModel>
		{

			/// <summary>
			/// Private, so only Builder.Build creates collections.
			/// </summary>
			private Collection(Item owner, StateModel.Collection.Builder builder) : base(owner, builder)
			{
			}

			/// <summary>
			/// Копирует элементы коллекции в строитель коллекции.
			/// </summary>
			public void CopyTo(StateModel.Collection.Builder value)
			{
				// Clones are owned by the target builder's owner, not by the collection builder
				// itself.
				var owner = value.GetOwner();
				foreach (var si in this)
					value.Add(si.Clone(owner));
			}

			/// <summary>
			/// Строитель коллекции моделей состояний.
			/// </summary>
			public new class Builder : Ragtime.Metadata.CollectionBuilder<StateModel.Builder, StateModel>
			{
				public Builder(ItemBuilder owner, System.String name) : base(owner, name)
				{
				}

				#region Public methods

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Ragtime.Metadata.Collection<StateModel> value)
				{
					base.Validate(value);
				}

				public StateModel.Collection Build(Item owner)
				{
					return new StateModel.Collection(owner, this);
				}

				#endregion
			}
		}
	}
}
