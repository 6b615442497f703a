/*
 * Describes a group of fields as one node in a tree of metadata, in several forms. A FieldGroup
 * holds a name, a caption, an order, nested groups and fields. FieldGroup.Builder gathers those
 * values from XML through Parser or from cloning, then Build runs Setup to apply defaults and
 * creates and fills the FieldGroup once, caching the result. Serializer writes a built group back
 * to XML using the element and attribute names that Parser reads. Designer and CollectionDesigner
 * hold the same structure as plain settable properties for an editing surface, loaded from XML
 * elements.
 */
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
    using Ragtime.Dev;

    /// <summary>
    /// The public setters are protected or private, so values reach an instance only through
    /// Builder.Populate, which also records in ΞInfo which properties were given.
    /// </summary>
    [DataContract()]
    public class FieldGroup: Item, IHasName
    {
        private string ΞName;
        private string ΞCaption;
        private int ΞOrder;

        [DataMember()]
        public string Name
        {
            get
            {
                return this.ΞName;
            }

            protected set => this.ΞName = value;
        }

        [DataMember()]
        public string Caption
        {
            get
            {
                return this.ΞCaption;
            }

            protected set => this.ΞCaption = value;
        }

        [DataMember()]
        public int Order
        {
            get
            {
                return this.ΞOrder;
            }

            protected set => this.ΞOrder = value;
        }

        [DataMember()]
        public FieldGroup.Collection FieldGroups { get; private set; }

        [DataMember()]
        public Field.Collection Fields { get; private set; }

        /// <summary>
        /// False when Name is null or empty.
        /// </summary>
        public bool HasName
        {
            get
            {
                return !String.IsNullOrEmpty(Name);
            }
        }

        /// <summary>
        /// Walks every group of each root tree in pre-order, with each parent before its children.
        /// A null roots yields an empty sequence. Example: roots [A], where A has children B and C
        /// and B has child D, gives A, B, D, C.
        /// </summary>
        public static IEnumerable<FieldGroup> GetAll(IEnumerable<FieldGroup> roots)
        {
            return (roots ?? new FieldGroup[0]).SelectMany(SelfAndDescendants);
        }

        /// <summary>
        /// Fields of nested groups come first, depth-first, then this group's own fields. Example:
        /// group G with field f1 and child group H with field h1 gives h1, f1. The sequence is lazy
        /// and walks the tree again on each enumeration.
        /// </summary>
        public IEnumerable<Field> Flatten()
        {
            foreach (var i in FieldGroups.SelectMany(_ => _.Flatten()))
                yield return i;

            foreach (var i in Fields)
                yield return i;
        }

        /// <summary>
        /// Yields item before its descendants. Each level of depth adds one nested iterator.
        /// </summary>
        internal static IEnumerable<FieldGroup> SelfAndDescendants(FieldGroup item)
        {
            yield return item;

            foreach (var i in item.FieldGroups.SelectMany(SelfAndDescendants))
                yield return i;
        }

        /// <summary>
        /// Records which properties Populate set. The indexer reads that record by lambda, and
        /// Serializer uses its Explicit flag to decide which attributes to write.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Pass a selector such as _ =&gt; _.Name to get the info for that property.
        /// </summary>
        public IPropertyInfo this[System.Linq.Expressions.Expression<Func<FieldGroup, object>> propertySelector]
        {
            get
            {
                return this.ΞInfo.Get(propertySelector);
            }
        }

        /// <summary>
        /// Protected, so the nested Builder.Build is the only place in this type that creates
        /// instances.
        /// </summary>
        protected FieldGroup(Item owner, Ragtime.Metadata.Collection collection, string key, int index) :
            base(owner, collection, key, index)
        {
        }

        /// <summary>
        /// Returns an editable builder seeded with this group's values and child copies. BasedOn
        /// points back at this group.
        /// </summary>
        public FieldGroup.Builder Clone(ItemBuilder owner = null)
        {
            var result = new FieldGroup.Builder(owner);
            result.BasedOn = this;
            this.CopyTo(result);
            return result;
        }

        /// <summary>
        /// init runs after the copy, so it can overwrite any copied value.
        /// </summary>
        public FieldGroup.Builder Clone(
            ItemBuilder owner,
            Action<FieldGroup.Builder> init)
        {
            var result = this.Clone(owner);
            init(result);
            return result;
        }

        /// <summary>
        /// Child collections are copied by Collection.CopyTo, which clones each child under the
        /// target builder's owner.
        /// </summary>
        public void CopyTo(FieldGroup.Builder value)
        {
            value.Name.Value = this.Name;
            value.Caption.Value = this.Caption;
            value.Order.Value = this.Order;
            this.FieldGroups.CopyTo(value.FieldGroups);
            this.Fields.CopyTo(value.Fields);
        }

        /// <summary>
        /// A group has no single named child items, so every lookup returns null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            switch (name)
            {
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the collection names "FieldGroups" and "Fields" to the child collections. Any other
        /// name gives null.
        /// </summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            switch (name)
            {
                case "FieldGroups":
                    return this.FieldGroups;

                case "Fields":
                    return this.Fields;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Mutable counterpart of FieldGroup. Scalar values live in Property objects, and Build
        /// turns the builder into a FieldGroup once.
        /// </summary>
        public class Builder : ItemBuilder, IItemBuilder<FieldGroup.Builder, FieldGroup>
        {
            /// <summary>
            /// Set by FieldGroup.Clone to the group this builder was copied from. Builder.Clone
            /// leaves it unset.
            /// </summary>
            public FieldGroup BasedOn;

            public Property<string> Name { get; private set; } = new Property<string>("Name");

            public Property<string> Caption { get; private set; } = new Property<string>("Caption");

            public Property<int> Order { get; private set; } = new Property<int>("Order");

            /// <summary>
            /// Caches the built group, so later Build calls return the same instance and ignore
            /// their owner, collection and index arguments.
            /// </summary>
            private FieldGroup ΞResult;
            public Builder(ItemBuilder owner) : base(owner)
            {
                this.FieldGroups = new FieldGroup.Collection.Builder(this, "FieldGroups");
                this.Fields = new Field.Collection.Builder(this, "Fields");
            }

            public Builder(ItemBuilder owner, Action<FieldGroup.Builder> init) : 
                this(owner)
            {
                init(this);
            }

            public FieldGroup.Collection.Builder FieldGroups { get; private set; }

            public Field.Collection.Builder Fields { get; private set; }

            protected override string GetTitle() => $"FieldGroup({this.Name.Value})";

            /// <summary>
            /// The key handed to the FieldGroup constructor is the Name value. Build calls Setup
            /// before reading it, so the defaults from DoSetup are already in place.
            /// </summary>
            public override string GetKey() => this.Name.Value;

            /// <summary>
            /// Only explicitly added children are walked, in the same order as FieldGroup.Flatten.
            /// </summary>
            public IEnumerable<Field.Builder> Flatten()
            {
                foreach (var i in FieldGroups.ExplicitValues.SelectMany(_ => _.Flatten()))
                    yield return i;

                foreach (var i in Fields.ExplicitValues)
                    yield return i;
            }


            /// <summary>
            /// Setup runs first so defaults and the caption translation exist before construction.
            /// Populate runs after construction because the children are built with the new group
            /// as their owner.
            /// </summary>
            public FieldGroup Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new FieldGroup(owner, collection, GetKey(), index);
                    ΞResult._Position = this._Position;
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Each scalar is assigned, then its Property is passed to ΞInfo.Set, so the built
            /// group keeps whether the value was explicit.
            /// </summary>
            public void Populate(FieldGroup result)
            {
                result.Name = this.Name.Value;
                result.ΞInfo.Set(Name);
                result.Caption = this.Caption.Value;
                result.ΞInfo.Set(Caption);
                result.Order = this.Order.Value;
                result.ΞInfo.Set(Order);
                result.FieldGroups = this.FieldGroups.Build(result);
                result.Fields = this.Fields.Build(result);
            }

            /// <summary>
            /// Makes Setup idempotent. The flag is set before the child Setup calls, so re-entry
            /// returns at once.
            /// </summary>
            private bool ΞSetUp;

            /// <summary>
            /// Children are set up before this builder's own defaults.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp) return;
                ΞSetUp = true;
                FieldGroups.Setup();
                Fields.Setup();
                this.DoSetup();
            }

            private bool ΞValidated;

            public void Validate(FieldGroup value)
            {
                if (ΞValidated) return;
                ΞValidated = true;
            }

            /// <summary>
            /// When owner is null the new builder is owned by this builder itself, not by this
            /// builder's owner.
            /// </summary>
            public FieldGroup.Builder Clone(ItemBuilder owner = null)
            {
                var result = new FieldGroup.Builder(owner ?? this);
                this.CopyTo(result);
                return result;
            }

            public void CopyTo(FieldGroup.Builder to)
            {
                this.Name.CopyTo(to.Name);
                this.Caption.CopyTo(to.Caption);
                this.Order.CopyTo(to.Order);
                this.FieldGroups.CopyTo(to.FieldGroups);
                this.Fields.CopyTo(to.Fields);
            }

            /// <summary>
            /// Merges the values of another builder into this one, property by property and then
            /// per child collection.
            /// </summary>
            public void Refine(FieldGroup.Builder by)
            {
                this.Name.Refine(by.Name);
                this.Caption.Refine(by.Caption);
                this.Order.Refine(by.Order);
                this.FieldGroups.Refine(by.FieldGroups);
                this.Fields.Refine(by.Fields);
            }

            private void DoSetup()
            {
                // The default name is "ζ" followed by the 32 hex digits of a new Guid (format "N"
                // has no hyphens), so each unnamed group gets a distinct name. The default Order
                // is the largest int, so it compares greater than any set order.
                Name.DefaultValue = $"ζ{Guid.NewGuid().ToString("N")}";
                Order.DefaultValue = Int32.MaxValue;

                // Turns each slash into an apostrophe, splits on spaces, trims the pieces, drops
                // empty ones and joins them with single spaces. Null becomes "". Example: "  a/b
                // c " becomes "a'b c". Only spaces separate words, so a tab inside a piece stays.
                Caption.Translate = (p, value) => ((value ?? "")
                    .Replace('/', '\'')
                        .Split(' ')
                            .Select(b => b.Trim())
                                .Where(b => b.IsNotNullOrEmpty())).Join(" ");
            }
        }

        /// <summary>
        /// The constructor is private, so only Collection.Builder.Build creates collections.
        /// </summary>
        public class Collection: Ragtime.Metadata.Collection<FieldGroup>
        {
            private Collection(Item owner, Collection.Builder builder) :
                base(owner, builder)
            {
            }

            /// <summary>
            /// Each item is cloned with the owner of the target collection builder and added in the
            /// current order.
            /// </summary>
            public void CopyTo(FieldGroup.Collection.Builder value)
            {
                var owner = value.GetOwner();

                foreach (var i in this)
                    value.Add(i.Clone(owner));
            }

            /// <summary>
            /// Setup and Validate only delegate to the base builder.
            /// </summary>
            public new class Builder: CollectionBuilder<FieldGroup.Builder, FieldGroup>
            {
                public Builder(ItemBuilder owner, string name) : base(owner, name)
                {
                }

                /// <summary>
                /// Fields of all explicitly added groups, in collection order.
                /// </summary>
                public IEnumerable<Field.Builder> Flatten()
                {
                    foreach (var i in this.ExplicitValues.SelectMany(_ => _.Flatten()))
                        yield return i;
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Ragtime.Metadata.Collection<FieldGroup> value)
                {
                    base.Validate(value);
                }

                public FieldGroup.Collection Build(Item owner)
                {
                    return new FieldGroup.Collection(owner, this);
                }
            }
        }

        /// <summary>
        /// Fills a FieldGroup.Builder from XML. Name, Caption and Order may come as attributes or
        /// as child elements, while nested groups and fields come only as elements.
        /// </summary>
        public class Parser: Ragtime.Metadata.Parser<Ragtime.Metadata.FieldGroup.Builder>
        {
            public Parser() : this(null, null)
            {
            }

            /// <summary>
            /// With a null target a new builder is made under owner. The parameterless constructor
            /// makes a builder with no owner.
            /// </summary>
            public Parser(FieldGroup.Builder target, ItemBuilder owner) :
                base(target ?? new FieldGroup.Builder(owner))
            {
            }

            /// <summary>
            /// Child names are matched in the namespace of the parent element value, so an element
            /// in another namespace gives false. Nested groups and fields are parsed recursively
            /// with _Target as their owner and added in document order.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                var ns = value.Name.Namespace;

                if (e.Name == ns + "Name")
                {
                    this._Target.Name.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Caption")
                {
                    this._Target.Caption.Value = e.Value;
                    return true;
                }
                else if (e.Name == ns + "Order")
                {
                    this._Target.Order.Value = ParseInt(e.Value);
                    return true;
                }
                else if (e.Name == ns + "FieldGroup")
                {
                    this._Target.FieldGroups.Add(new FieldGroup.Parser(null, this._Target).Parse(e));
                    return true;
                }
                else if (e.Name == ns + "Field")
                {
                    this._Target.Fields.Add(new Field.Parser(null, this._Target).Parse(e));
                    return true;
                }
                else
                    return false;
            }

            public override bool ParseAttribute(string name, string value)
            {
                string suffix = null;
                // A dotted name such as "Name.x" is split into a base name and a suffix. None of
                // these properties accepts a suffix, so a dotted form of a known name throws.
                var dot = name?.IndexOf('.') ?? -1;

                if (dot >= 0)
                {
                    suffix = name.Substring(dot + 1);
                    name = name.Substring(0, dot);
                }
                else
                    suffix = null;

                // A null name skips the split, since dot is -1, and is rejected here.
                if (name == null)
                    throw new ArgumentException("name");

                if (name == "Name")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this._Target.Name.Value = value;
                    return true;
                }
                else if (name == "Caption")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this._Target.Caption.Value = value;
                    return true;
                }
                else if (name == "Order")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this._Target.Order.Value = ParseInt(value);
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Writes a group as one element, with its scalar values as attributes and its children as
        /// nested elements, in the names Parser reads. Only explicit values are written, so
        /// generated names and the default Order are not stored.
        /// </summary>
        public class Serializer : ISerializer<FieldGroup>
        {
            public void Serialize(string name, FieldGroup value, XmlWriter w)
            {
                w.WriteStartElement(name);
                this.SerializeAttributes(value, w);
                this.SerializeElements(value, w);
                w.WriteEndElement();
            }

            protected void SerializeAttributes(FieldGroup value, XmlWriter w)
            {
                if (value[_ => _.Name].Explicit)
                    w.WriteAttributeString("Name", value.Name);
                if (value[_ => _.Caption].Explicit)
                    w.WriteAttributeString("Caption", value.Caption);
                if (value[_ => _.Order].Explicit)
                    w.WriteAttributeString("Order", XmlConvert.ToString(value.Order));
            }

            protected void SerializeElements(FieldGroup value, XmlWriter w)
            {
                {
                    // Nested groups are written recursively as "FieldGroup" and fields as "Field",
                    // matching the element names Parser and LoadElement recognise.
                    foreach (var i in value.FieldGroups)
                        new Ragtime.Metadata.FieldGroup.Serializer().Serialize("FieldGroup", i, w);
                }
                {
                    foreach (var i in value.Fields)
                        new Ragtime.Metadata.Field.Serializer().Serialize("Field", i, w);
                }
            }
        }

        /// <summary>
        /// Design-time model of a group. Scalars are plain properties, and the children live in two
        /// collection designers that the constructor registers in _Children.
        /// </summary>
        public class Designer: Ragtime.Metadata.Design.DesignerBase
        {
            public Designer(): this(null)
            {
            }

            public Designer(string caption)
            {
                this._Caption = caption;
                this._Children.Add(this.ΞFieldGroups);
                this._Children.Add(this.ΞFields);
            }

            /// <summary>
            /// Field initializers run before the constructor body, so both designers exist when
            /// they are added to _Children.
            /// </summary>
            private FieldGroup.CollectionDesigner ΞFieldGroups = new Ragtime.Metadata.FieldGroup.CollectionDesigner("FieldGroups");
            private Field.CollectionDesigner ΞFields = new Ragtime.Metadata.Field.CollectionDesigner("Fields");

            private static Guid ΞIconId = Guid.Parse("a11b1bfc-5477-4daf-9f50-9a707bd649a7");
            /// <summary>
            /// The icon bytes are supplied through a delegate, so the base64 text is converted only
            /// when that delegate is called.
            /// </summary>
            protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAYdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuMvvhp8YAAAA+SURBVDhPYwCBb9++/ScXww1wcnIiGWMY8OH9R5JorAbAMDF8DANIxdQ3AN2JhPijBgxPA0jFKAaQh7/9BwA6HtSNTKRXcAAAAABJRU5ErkJggg=="));
            /// <summary>
            /// Falls back to "FieldGroup" when Caption is null.
            /// </summary>
            protected override string GetCaption() => this.Caption?.ToString() ?? "FieldGroup";

            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Имя")]
            public string Name { get; set; }
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Заголовок")]
            public string Caption { get; set; }
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Порядок отображения")]
            public int Order { get; set; }

            /// <summary>
            /// Element names are compared without a namespace, unlike Parser.ParseElement. Each
            /// nested element appends a new child designer and loads the element into it.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "Name")
                {
                    this.Name = e.Value;
                    return true;
                }
                else if (e.Name == "Caption")
                {
                    this.Caption = e.Value;
                    return true;
                }
                else if (e.Name == "Order")
                {
                    this.Order = Ragtime.Metadata.Parser<FieldGroup.Builder>.ParseInt(e.Value);
                    return true;
                }
                else if (e.Name == "FieldGroup")
                {
                    this.ΞFieldGroups.Append().Load(e);
                    return true;
                }
                else if (e.Name == "Field")
                {
                    this.ΞFields.Append().Load(e);
                    return true;
                }
                else
                    return false;
            }

            /// <summary>
            /// Uses the same dotted-name rule as Parser.ParseAttribute: a suffix on a known name
            /// throws, and unknown names give false.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                string suffix = null;
                var dot = name?.IndexOf('.') ?? -1;

                if (dot >= 0)
                {
                    suffix = name.Substring(dot + 1);
                    name = name.Substring(0, dot);
                }
                else
                    suffix = null;

                if (name == null)
                    throw new ArgumentException("name");

                if (name == "Name")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this.Name = value;
                    return true;
                }
                else if (name == "Caption")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this.Caption = value;
                    return true;
                }
                else if (name == "Order")
                {
                    if (suffix != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    this.Order = Ragtime.Metadata.Parser<FieldGroup.Builder>.ParseInt(value);
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Holds FieldGroup.Designer items. This class sets only its caption and icon.
        /// </summary>
        public class CollectionDesigner: Ragtime.Metadata.Design.CollectionDesignerBase<FieldGroup.Designer>
        {
            public CollectionDesigner(): this(null)
            {
            }

            public CollectionDesigner(string caption)
            {
                this._Caption = caption;
            }

            private static Guid ΞIconId = Guid.Parse("361b46fc-fb61-4f3c-bdd8-7a4731ec9def");
            protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAYdEVYdFNvZnR3YXJlAHBhaW50Lm5ldCA0LjAuMvvhp8YAAAA+SURBVDhPYwCBb9++/ScXww1wcnIiGWMY8OH9R5JorAbAMDF8DANIxdQ3AN2JhPijBgxPA0jFKAaQh7/9BwA6HtSNTKRXcAAAAABJRU5ErkJggg=="));
        }
    }
}
