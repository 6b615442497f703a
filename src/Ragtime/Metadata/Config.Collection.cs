/*
 * Holds built Config items. It can only be created by its nested Builder, whose Build passes
 * itself to the base collection. CopyTo turns every item back into a Config.Builder and adds it to
 * a target collection builder. The builder's Setup and Validate add nothing beyond the base
 * behaviour.
 */
using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Collection
		// -------------------------------------------------------------------------
		public partial class Collection : Collection<Config>
		{
			// конструктор закрытый -
			Collection(Item owner, Builder builder) : base(owner, builder) { }

			// ---------------------------------------------------------------------
			public void CopyTo(Config.Collection.Builder value)
			{
				var owner = value.GetOwner();
				// Each clone is owned by the target builder's owner, not by the collection
				// builder, matching how items are owned when a Config is built.
				foreach(var e in this) value.Add(e.Clone(owner));
			}

			// =========================================================================
			// Collection/Builder
			// -------------------------------------------------------------------------
			public new partial class Builder : CollectionBuilder<Config.Builder, Config>
			{
				// конструктор

				public Builder (ItemBuilder owner, string name) : base(owner, name)
				{
				}

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<Config> value)
				{
					base.Validate(value);
				}

				public Config.Collection Build(Item owner)
				{
					return new Config.Collection(owner, this);
				}
			}
		}
	}
}
