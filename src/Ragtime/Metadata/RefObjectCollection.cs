/*
 * Holds a keyed list of RefObjects, together with the builder that creates the list and the copy
 * back into a builder.
 */
namespace Ragtime.Metadata
{
	public partial class RefObject
	{
		// - Collection
		
		public class Collection : Ragtime.Metadata.Collection<RefObject>
		{
			/// <summary>
			/// Private, so only Builder.Build creates collections.
			/// </summary>
			private Collection(Item owner, Collection.Builder builder) : base(owner, builder)
			{
			}
			
			/// <summary>
			/// Clones each object into a new builder owned by the target's owner.
			/// </summary>
			public void CopyTo(Collection.Builder value) {
				var owner=value.GetOwner();
				foreach(var i in this) value.Add(i.Clone(owner));
			}
			
			public class Builder : CollectionBuilder<RefObject.Builder, RefObject>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name)
				{
				}
				
				public override void Setup() {
					base.Setup();
				}
				
				public override void Validate(Collection<RefObject> value) {
					base.Validate(value);
					
				}
				
				public Collection Build(Item owner) {
					return new Collection(owner, this);
				}
			}
		}
	}
}
