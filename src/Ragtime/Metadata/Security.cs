/*
 * Describes a metadata item's security setting, a guard name and a disabled flag, and carries it
 * between several forms: the Security item, its mutable Builder, XML read by Parser or by
 * Designer, and XML written by Serializer. Parsing fills a Builder's Property values. Build then
 * creates the Security once and copies each value together with its Property into ΞInfo, which is
 * how Serializer later writes only explicitly set values. Clone and CopyTo go the other way, from
 * a built item back to a new builder. Collection does the same for lists of these items.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
    using Builder = Security.Builder;

    [DataContract]
    public class Security : Item
    {
        /// <summary>
        /// True only when Guard holds a non-empty name, checked through
        /// Ragtime.Utils.IsNotNullOrEmpty; the Disabled flag does not affect it.
        /// </summary>
        public bool Assigned => Ragtime.Utils.IsNotNullOrEmpty(Guard);

        [DataMember]
        public string Guard { get; protected set; }

        [DataMember]
        public bool Disabled { get; protected set; }

        /// <summary>
        /// Filled by Builder.Populate with each builder Property; the indexer reads entries back,
        /// and Serializer checks their Explicit flag before writing an attribute.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        protected Security(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index)
        {
        }

        /// <summary>
        /// The selector, e.g. _ =&gt; _.Guard, names which property's info to return; it is passed
        /// to ΞInfo.Get rather than run for its value.
        /// </summary>
        public IPropertyInfo this[ Expression<Func<Security, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// BasedOn links the new builder to this item, and CopyTo then seeds Guard and Disabled
        /// from it; a null owner is passed unchanged to the Builder constructor.
        /// </summary>
        public Builder Clone( ItemBuilder owner = null)
        {
            var b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// init runs after the values are copied, so it can override anything the clone took from
        /// this item.
        /// </summary>
        public Builder Clone( ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            init(b);
            return b;
        }

        public void CopyTo( Builder value)
        {
            value.Guard.Value = Guard;
            value.Disabled.Value = Disabled;
        }

        /// <summary>
        /// Security has no child items, so every name falls to the default and yields null; a new
        /// child would need a case here or in GetChildCollection.
        /// </summary>
        protected override Item GetChildItem( string name)
        {
            switch (name)
            {
                default:
                    return null;
            }
        }

        protected override Metadata.Collection GetChildCollection( string name)
        {
            switch (name)
            {
                default:
                    return null;
            }
        }

        public class Builder : ItemBuilder, IItemBuilder<Builder, Security>
        {
            public Security BasedOn;

            private Security ΞResult;
            private bool ΞSetUp;
            private bool ΞValidated;

            public Property<string> Guard { get; private set; } = new Property<string>("Guard");

            public Property<bool> Disabled { get; private set; } = new Property<bool>("Disabled");

            public Builder(ItemBuilder owner) : base(owner)
            {
            }

            public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
            {
                init(this);
            }

            protected override string GetTitle() => "Security";

            /// <summary>
            /// The result is memoized in ΞResult: the first call runs Setup, creates the item with
            /// this builder's key and _Position, populates it and validates it. Later calls return
            /// that same instance and ignore their owner, collection and index arguments.
            /// </summary>
            public Security Build(Item owner, Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new Security(owner, collection, GetKey(), index);
                    ΞResult._Position = _Position;
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Each value is stored together with its Property, so the built item keeps the
            /// per-property info that Serializer reads through the indexer.
            /// </summary>
            public void Populate( Security result)
            {
                result.Guard = Guard.Value;
                result.ΞInfo.Set(Guard);
                result.Disabled = Disabled.Value;
                result.ΞInfo.Set(Disabled);
            }

            /// <summary>
            /// ΞSetUp turns repeated calls into no-ops; Build calls this before creating the item.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp)
                    return;

                ΞSetUp = true;
            }

            /// <summary>
            /// Only the first call sets ΞValidated; this type runs no further checks, whereas
            /// StateUi.Builder.Validate goes on to DoValidate.
            /// </summary>
            public void Validate( Security value)
            {
                if (ΞValidated)
                    return;

                ΞValidated = true;
            }

            /// <summary>
            /// Unlike Security.Clone, a null owner makes this builder the owner of the copy, and
            /// BasedOn is left unset.
            /// </summary>
            public Builder Clone( ItemBuilder owner = null)
            {
                var b = new Builder(owner ?? this);
                CopyTo(b);
                return b;
            }

            /// <summary>
            /// Copies through each Property's CopyTo. A property added to Builder needs a matching
            /// line here, in Refine, in Populate and in Security.CopyTo.
            /// </summary>
            public void CopyTo( Builder to)
            {
                Guard.CopyTo(to.Guard);
                Disabled.CopyTo(to.Disabled);
            }

            /// <summary>
            /// Pairs each property with the same property of by, in the same order as CopyTo; the
            /// effect of refining is up to Property.Refine.
            /// </summary>
            public void Refine( Builder by)
            {
                Guard.Refine(by.Guard);
                Disabled.Refine(by.Disabled);
            }
        }

        public class Collection : Collection<Security>
        {
            private Collection(Item owner, Collection.Builder builder) : base(owner, builder)
            {
            }

            /// <summary>
            /// Each item is cloned with value's owner as the owner of the new builder and added to
            /// value in enumeration order.
            /// </summary>
            public void CopyTo( Collection.Builder value)
            {
                var owner = value.GetOwner();
                foreach (var item in this)
                    value.Add(item.Clone(owner));
            }

            public new class Builder : CollectionBuilder< Security.Builder, Security>
            {
                public Builder(ItemBuilder owner, string name) : base(owner, name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Collection<Security> value)
                {
                    base.Validate(value);
                }

                /// <summary>
                /// Each call creates a new Collection; because the constructor is private, this is
                /// how code outside the class gets one.
                /// </summary>
                public Collection Build(Item owner)
                {
                    return new Collection(owner, this);
                }
            }
        }

        public class Parser : Parser<Builder>
        {
            public Parser() : this(null, null)
            {
            }

            /// <summary>
            /// If no target is given, a new Builder under owner is created, so the parameterless
            /// constructor yields a parser over a builder with a null owner.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
            {
            }

            /// <summary>
            /// Child names are matched in the namespace of the parent element value, so an element
            /// with a known name in another namespace is not recognized and false is returned.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                var ns = value.Name.Namespace;
                if (e.Name == ns + "Guard")
                {
                    _Target.Guard.Value = e.Value;
                    return true;
                }

                if (e.Name == ns + "Disabled")
                {
                    _Target.Disabled.Value = ParseBool(e.Value);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// A dotted name is split at its first dot, e.g. "Guard.X" gives name "Guard" and
            /// suffix "X". A known name with any suffix throws ArgumentException, an unknown name
            /// returns false whatever its suffix, and a null name throws.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                var suffix = default(string);
                var i = name?.IndexOf('.') ?? -1;
                if (i >= 0)
                {
                    suffix = name.Substring(i + 1);
                    name = name.Substring(0, i);
                }
                if (name == null)
                    throw new ArgumentException("name");

                switch (name)
                {
                    case "Guard":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Guard.Value = value;
                        return true;
                    case "Disabled":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Disabled.Value = ParseBool(value);
                        return true;
                    default:
                        return false;
                }
            }
        }

        public class Serializer : ISerializer<Security>
        {
            public void Serialize( string name, Security value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            protected void SerializeAttributes( Security value, XmlWriter w)
            {
                // Only properties whose info is Explicit are written, so values never set stay out
                // of the output; XmlConvert writes Disabled as "true" or "false".
                if (value[_ => _.Guard].Explicit) w.WriteAttributeString("Guard", value.Guard);
                if (value[_ => _.Disabled].Explicit) w.WriteAttributeString("Disabled", XmlConvert.ToString(value.Disabled));
            }

            /// <summary>
            /// Security has no child elements; all of its data goes into attributes.
            /// </summary>
            protected void SerializeElements( Security value, XmlWriter w)
            {
            }
        }

        public class Designer : DesignerBase
        {
            public Designer() : this(null)
            {
            }

            public Designer( string caption)
            {
                _Caption = caption;
            }

            /// <summary>
            /// The icon is keyed by ΞIconId, and its bytes are supplied through a delegate.
            /// </summary>
            protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABXklEQVR4XpVTMWvCQBR+lOJwJEs7VIdCBpEuLUi6inXpIl2FbNYho79AEBd/gFscjA7FySmDS4dMnSyGuhVKR61TISVDl+u9x1GO3qn0wRc+3n3fdy8kDzjnYKosy5oC7xJNg4S8x7qRxN3529wZvYyo17pqhaLfFbTHGBtrKeqNs9WM1x/q3A1cFdTDM2Ui8tJjj3FvEHqP5CBO/6kPm68NHCjSoBY9AhhwuHzXh4W/gMiLNMHBADtng3fpER8+D/8dgGYKWadriF53T5CUz8rauLtul9pEDYiLJ0Ui09UU0u8UCnYBgrvAeLvUxmrApHHRQIJmCsEqnZaM7y61k98AxliSt/Jx5byiToFUux01qEUPNtRfude+bt8sP5Zkro1r8LesnAVCQ1rtK4jEWCTfD24HKDSa8Qw1qFV3QVum7eeWdx47vBpWEcSxp26lugumVXYEQgGOkNwxrfMPG+gC3Xadb7sAAAAASUVORK5CYII="));

            [Browsable(true)]
            [Description("Имя класса, который реализует стратегию защиты. Класс должен быть наследником Ragtime.Security.Guard ")]
            public string Guard { get; set; }

            [Browsable(true)]
            [Description("Запрет на использование безопасности для этого объекта")]
            public bool Disabled { get; set; }

            /// <summary>
            /// Unlike Parser.ParseElement, names are compared as plain strings with no namespace;
            /// Disabled uses the same Parser&lt;Builder&gt;.ParseBool, so both readers accept the
            /// same boolean text.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "Guard")
                {
                    Guard = e.Value;
                    return true;
                }

                if (e.Name == "Disabled")
                {
                    Disabled = Parser<Builder>.ParseBool(e.Value);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Uses the same name splitting and suffix rules as Parser.ParseAttribute, but sets the
            /// Designer's own properties instead of a builder's.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                var suffix = default(string);
                var i = name?.IndexOf('.') ?? -1;
                if (i >= 0)
                {
                    suffix = name.Substring(i + 1);
                    name = name.Substring(0, i);
                }
                if (name == null)
                    throw new ArgumentException("name");

                switch (name)
                {
                    case "Guard":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Guard = value;
                        return true;
                    case "Disabled":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Disabled = Parser<Builder>.ParseBool(value);
                        return true;
                    default:
                        return false;
                }
            }

            static Guid ΞIconId = Guid.Parse("47eeefb2-b4b8-4a4c-9d7f-738acf99e4fb");
        }
    }
}
