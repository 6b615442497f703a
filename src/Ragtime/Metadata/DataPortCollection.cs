/*
 * Holds a collection of DataPort items and its builder. CopyTo clones every port into a collection
 * builder under that builder's owner, and Builder.Build wraps the builder in a new collection
 * bound to the given owner.
 */
using System;

namespace Ragtime.Metadata {
	partial class DataPort {
		public new class Collection: Metadata.Collection<DataPort> {
			private Collection(Item owner, Collection.Builder builder): base(owner, builder) {}

			/// <summary>
			/// Each item is cloned with the target's owner, so the copies belong to the same parent
			/// as the target collection.
			/// </summary>
			public void CopyTo(Collection.Builder value) {
				var owner = value.GetOwner();
				foreach (var i in this)
					value.Add(i.Clone(owner));
			}

			public new class Builder: CollectionBuilder<DataPort.Builder, DataPort> {
				public Builder(ItemBuilder owner, String name): base(owner, name) {}

				public override void Setup() {
					base.Setup();
					
				}

				public override void Validate(Metadata.Collection<DataPort> value) {
					base.Validate(value);
					
				}

				public DataPort.Collection Build(Item owner) {
					return new DataPort.Collection(owner, this);
				}
			}
		}
	}
}
