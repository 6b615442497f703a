/*
 * Builds a collection of enums. Setup and Validate only defer to CollectionBuilder, and Build
 * wraps this builder in a new Enum.Collection owned by the given item.
 */
using System;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public partial class Collection
		{
			public class Builder: CollectionBuilder<Enum.Builder, Enum>
			{
				#region Constructor

				public Builder(ItemBuilder owner, string name): base(owner, name)
				{
				}

				#endregion // Constructor

				#region IBuilder members

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<Enum> value)
				{
					base.Validate(value);
				}
				#endregion // IBuilder members

				#region Build
				public Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}
				#endregion
			}
		}
	}
}
