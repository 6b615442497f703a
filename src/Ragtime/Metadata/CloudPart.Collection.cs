/*
 * Holds the cloud parts of an owning item, constructed only through its nested builder. CopyTo
 * turns each part back into a builder with CloudPart.Clone and adds it to a collection builder
 * under that builder's owner. The collection builder reports IsUnique as true, and its Setup and
 * Validate only call the base versions.
 */
using System;
using System.Linq.Expressions;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class Collection: Ragtime.Metadata.Collection<CloudPart>
        {
            private Collection(Item owner, Builder builder) : base(owner, builder)
            {
            }
            
            public void CopyTo(Builder value)
            {
                // Each clone is owned by the target collection builder's owner and has BasedOn set
                // to the part it came from.
                var b = value.GetOwner();
                
                foreach (var e in this)
                    value.Add(e.Clone(b));
            }
            public partial class Builder: Ragtime.Metadata.CollectionBuilder<CloudPart.Builder, CloudPart>
            {
                public Builder(ItemBuilder owner, String name): base(owner, name)
                {
                }

                /// <summary>
                /// Always true for cloud parts, whereas the chart collection builder keeps the base
                /// value.
                /// </summary>
                public override bool IsUnique { get => true; }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Metadata.Collection<CloudPart> value)
                {
                    base.Validate(value);
                }

                public Collection Build(Item owner)
                {
                    // The builder passes itself to the private constructor, which is reachable
                    // because Builder is nested in Collection.
                    return new CloudPart.Collection(owner, this);
                }
            }
        }
    }
}
#nullable restore
