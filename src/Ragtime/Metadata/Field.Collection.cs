/*
 * Holds the built fields of an item, with lookups by name through TryGet and by column name, and
 * can clone them all into a builder. Instances are made only through the nested Builder, whose
 * IsUnique is true.
 */
using System.Collections.Generic;
using System.Linq;
#nullable enable

namespace Ragtime.Metadata
{
    /// <summary>
    /// Колонка производной сущности.
    /// </summary>
    public partial class Field
    {
        public class Collection: Collection<Field>
        {
            private Dictionary<string, Field>? _ByColName;

            /// <summary>
            /// Null gives false; otherwise a field with the same name must exist and have the same
            /// Id.
            /// </summary>
            public bool Has(Field? field)
            {
                if(field == null)
                    return false;
                var other = TryGet(field.Name);
                return other != null && other.Id == field.Id;
            }

            /// <summary>
            /// The column-name map is built on first use and then reused. ToDictionary throws on
            /// duplicate column names, and the indexer throws for an unknown name.
            /// </summary>
            public Field? GetByColName(string colName)
            {
                if(_ByColName == null)
                    _ByColName = this.ToDictionary(_ => _.ColName);
                return _ByColName[colName];
            }

            private Collection(Item owner, Builder builder) : base(owner, builder)
            {
            }


            /// <summary>
            /// Each field is cloned with the target builder's owner.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var owner = value.GetOwner();
                foreach(var x in this)
                    value.Add(x.Clone(owner));
            }

            public class Builder : CollectionBuilder<Field.Builder, Field>
            {
                public override bool IsUnique => true;

                public Builder(ItemBuilder? owner, string name) : base(owner, name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Ragtime.Metadata.Collection<Field> value)
                {
                    base.Validate(value);
                }

                public Collection Build(Item owner)
                {
                    return new Collection(owner, this);
                }
            }
        }
    }
}
