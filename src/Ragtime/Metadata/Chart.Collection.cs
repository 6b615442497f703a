/*
 * Holds the charts of an owning item. Because the constructor is private, it can only be built
 * through its nested builder. CopyTo turns every chart back into a builder via Chart.Clone and
 * adds it to a collection builder. The builder's Setup and Validate overrides only defer to the
 * base collection builder.
 */
using System;
using System.Linq.Expressions;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class Collection: Ragtime.Metadata.Collection<Chart>
        {
            private Collection(Item owner, Builder builder) : base(owner, builder)
            {
            }
            
            public void CopyTo(Builder value)
            {
                // Each cloned chart builder is owned by the owner of the target collection
                // builder, and each clone records its source chart in BasedOn.
                var b = value.GetOwner();
                
                foreach (var e in this)
                    value.Add(e.Clone(b));
            }
            public partial class Builder: Ragtime.Metadata.CollectionBuilder<Chart.Builder, Chart>
            {
                public Builder(ItemBuilder owner, String name): base(owner, name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Metadata.Collection<Chart> value)
                {
                    base.Validate(value);
                }

                public Collection Build(Item owner)
                {
                    // The collection builder hands itself to the private constructor, which is
                    // reachable here because Builder is nested in Collection.
                    return new Chart.Collection(owner, this);
                }
            }
        }
    }
}
#nullable restore
