/*
 * Holds the UI text of a state (caption and description) and the names of its forward and backward
 * transitions, in the same forms as other metadata items: the StateUi item, its Builder, the XML
 * readers Parser and Designer, and Serializer. A Builder filled by parsing creates the item once
 * in Build. Validation there checks that each named transition is declared in the enclosing state
 * model's builder and starts at the owning state. On the built item, ForwardTransition and
 * BackwardTransition resolve those names against the owning StateModel's Transitions.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragtime.Metadata.Design;
using Ragtime;

namespace Ragtime.Metadata
{
    using Builder = StateUi.Builder;

    [DataContract]
    public class StateUi : Item
    {
        /// <summary>
        /// Backing fields handed by reference to Utils.Cached by the two transition properties
        /// below.
        /// </summary>
        private Transition _ForwardTransition;
        private Transition _BackwardTransition;

        /// <summary>
        /// A null or empty Forward gives null without consulting the model; otherwise the name is
        /// looked up in Transitions of the StateModel found through GetOwner, and the result goes
        /// through Utils.Cached with _ForwardTransition.
        /// </summary>
        public Transition ForwardTransition => Utils.Cached(ref _ForwardTransition, () => Ragtime.Utils.IsNotNullOrEmpty(Forward) ? this.GetOwner<StateModel>().Transitions.Get(Forward) : null);

        /// <summary>
        /// The same lookup for Backward, cached through _BackwardTransition.
        /// </summary>
        public Transition BackwardTransition => Utils.Cached(ref _BackwardTransition, () => Ragtime.Utils.IsNotNullOrEmpty(Backward) ? this.GetOwner<StateModel>().Transitions.Get(Backward) : null);

        /// <summary>
        /// Filled by Builder.Populate with each builder Property; Serializer reads it through the
        /// indexer to decide which attributes are explicit.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        protected StateUi(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index)
        {
        }

        [DataMember]
        public string Caption { get; protected set; }

        [DataMember]
        public string Description { get; protected set; }

        [DataMember]
        public string Forward { get; protected set; }

        [DataMember]
        public string Backward { get; protected set; }

        /// <summary>
        /// The selector, e.g. _ =&gt; _.Forward, only names the property whose info ΞInfo returns.
        /// </summary>
        public IPropertyInfo this[ Expression<Func<StateUi, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Links the new builder to this item through BasedOn and seeds all four values; a null
        /// owner goes unchanged to the Builder constructor.
        /// </summary>
        public Builder Clone( ItemBuilder owner = null)
        {
            var b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// init runs after copying, so its settings override the copied values.
        /// </summary>
        public Builder Clone( ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            init(b);
            return b;
        }

        /// <summary>
        /// All four properties must be copied here; a new property needs a line in this method, in
        /// Builder.CopyTo, in Builder.Refine and in Builder.Populate.
        /// </summary>
        public void CopyTo( Builder value)
        {
            value.Caption.Value = Caption;
            value.Description.Value = Description;
            value.Forward.Value = Forward;
            value.Backward.Value = Backward;
        }

        /// <summary>
        /// StateUi has no child items or collections, so each name falls to the default and yields
        /// null.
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

        public class Builder : ItemBuilder, IItemBuilder<Builder, StateUi>
        {
            public StateUi BasedOn;

            private StateUi ΞResult;
            private bool ΞSetUp;
            private bool ΞValidated;

            public Property<string> Caption { get; private set; } = new Property<string>("Caption");

            public Property<string> Description { get; private set; } = new Property<string>("Description");

            public Property<string> Forward { get; private set; } = new Property<string>("Forward");

            public Property<string> Backward { get; private set; } = new Property<string>("Backward");

            public Builder(ItemBuilder owner) : base(owner)
            {
            }

            public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
            {
                init(this);
            }

            protected override string GetTitle() => "StateUi";

            /// <summary>
            /// Memoized in ΞResult: only the first call runs Setup, creates the item, populates and
            /// validates it. Later calls return that instance and ignore their arguments.
            /// </summary>
            public StateUi Build(Item owner, Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new StateUi(owner, collection, GetKey(), index);
                    ΞResult._Position = _Position;
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Values are stored together with their Property in ΞInfo, so Serializer can later
            /// tell explicit values from unset ones.
            /// </summary>
            public void Populate( StateUi result)
            {
                result.Caption = Caption.Value;
                result.ΞInfo.Set(Caption);
                result.Description = Description.Value;
                result.ΞInfo.Set(Description);
                result.Forward = Forward.Value;
                result.ΞInfo.Set(Forward);
                result.Backward = Backward.Value;
                result.ΞInfo.Set(Backward);
            }

            /// <summary>
            /// ΞSetUp makes later calls no-ops.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp)
                    return;

                ΞSetUp = true;
            }

            /// <summary>
            /// ΞValidated is set before DoValidate runs, so a second call never repeats the
            /// transition checks, even if the first one reported errors.
            /// </summary>
            public void Validate( StateUi value)
            {
                if (ΞValidated)
                    return;

                ΞValidated = true;
                DoValidate(value);
            }

            /// <summary>
            /// A null owner makes this builder the owner of the copy; BasedOn is not set, unlike
            /// StateUi.Clone.
            /// </summary>
            public Builder Clone( ItemBuilder owner = null)
            {
                var b = new Builder(owner ?? this);
                CopyTo(b);
                return b;
            }

            /// <summary>
            /// Copies each of the four properties through its own CopyTo, in the same order as
            /// Refine.
            /// </summary>
            public void CopyTo( Builder to)
            {
                Caption.CopyTo(to.Caption);
                Description.CopyTo(to.Description);
                Forward.CopyTo(to.Forward);
                Backward.CopyTo(to.Backward);
            }

            /// <summary>
            /// Pairs each property with its counterpart in by; the effect of refining is decided by
            /// Property.Refine.
            /// </summary>
            public void Refine( Builder by)
            {
                Caption.Refine(by.Caption);
                Description.Refine(by.Description);
                Forward.Refine(by.Forward);
                Backward.Refine(by.Backward);
            }

            /// <summary>
            /// Checks each non-empty transition name against the builders above this one: the name
            /// must be declared explicitly in the model's Transitions, found through
            /// TryGetExplicit, and that transition's From must equal the state's Name. Example: in
            /// state "Draft", Forward "Submit" passes only when the model declares Submit with From
            /// "Draft". An empty name skips its check.
            /// </summary>
            private void DoValidate(StateUi value)
            {
                // The nearest State builder supplies the expected From value, and the nearest
                // StateModel builder supplies the declared transitions.
                var owner = this.GetOwner<State.Builder>();
                var model = this.GetOwner<StateModel.Builder>();

                var f = Forward.Value;
                if (Ragtime.Utils.IsNotNullOrEmpty(f))
                {
                    var t = model.Transitions.TryGetExplicit(f);
                    ErrorIf(t == null, "Переход не найден: " + f);
                    ErrorIf(t.From.Value != owner.Name.Value, "Неверное имя перехода: " + f + ". Ожидается: " + owner.Name.Value);
                }

                // Backward follows the same rule as Forward: the backward transition must also
                // start at this state, not end at it.
                var b = Backward.Value;
                if (Ragtime.Utils.IsNotNullOrEmpty(b))
                {
                    var t = model.Transitions.TryGetExplicit(b);
                    ErrorIf(t == null, "Переход не найден: " + b);
                    ErrorIf(t.From.Value != owner.Name.Value, "Неверное имя перехода: " + b + ". Ожидается: " + owner.Name.Value);
                }
            }
        }

        public class Collection : Collection<StateUi>
        {
            private Collection(Item owner, Collection.Builder builder) : base(owner, builder)
            {
            }

            /// <summary>
            /// Each item is cloned with value's owner as the owner of its new builder and added to
            /// value in enumeration order.
            /// </summary>
            public void CopyTo( Collection.Builder value)
            {
                var owner = value.GetOwner();
                foreach (var item in this)
                    value.Add(item.Clone(owner));
            }

            public new class Builder : CollectionBuilder< StateUi.Builder, StateUi>
            {
                public Builder(ItemBuilder owner, string name) : base(owner, name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Collection<StateUi> value)
                {
                    base.Validate(value);
                }

                /// <summary>
                /// Each call creates a new Collection; because the constructor is private, this is
                /// the way to get one from outside the class.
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
            /// If no target is given, a new Builder under owner is created; the parameterless form
            /// gives that builder a null owner.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
            {
            }

            /// <summary>
            /// Names are matched in the namespace of the parent element, so a child in another
            /// namespace is not recognized and the method returns false.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                var ns = value.Name.Namespace;
                if (e.Name == ns + "Caption")
                {
                    _Target.Caption.Value = e.Value;
                    return true;
                }

                if (e.Name == ns + "Description")
                {
                    _Target.Description.Value = e.Value;
                    return true;
                }

                if (e.Name == ns + "Forward")
                {
                    _Target.Forward.Value = e.Value;
                    return true;
                }

                if (e.Name == ns + "Backward")
                {
                    _Target.Backward.Value = e.Value;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Splits a dotted name at its first dot, e.g. "Forward.X" gives "Forward" with suffix
            /// "X", which throws because no property takes a suffix. A null name throws, and
            /// unknown names return false.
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
                    case "Caption":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Caption.Value = value;
                        return true;
                    case "Description":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Description.Value = value;
                        return true;
                    case "Forward":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Forward.Value = value;
                        return true;
                    case "Backward":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        _Target.Backward.Value = value;
                        return true;
                    default:
                        return false;
                }
            }
        }

        public class Serializer : ISerializer<StateUi>
        {
            public void Serialize( string name, StateUi value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Only properties whose info is Explicit are written; all four are strings and are
            /// written as they are.
            /// </summary>
            protected void SerializeAttributes( StateUi value, XmlWriter w)
            {
                if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);
                if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);
                if (value[_ => _.Forward].Explicit) w.WriteAttributeString("Forward", value.Forward);
                if (value[_ => _.Backward].Explicit) w.WriteAttributeString("Backward", value.Backward);
            }

            /// <summary>
            /// StateUi writes no child elements; all four values are attributes.
            /// </summary>
            protected void SerializeElements( StateUi value, XmlWriter w)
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
            protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAcElEQVR4XqWTwQqAIBBER9nP81J9Z3Xx27xuEIXiBkO77zIgOPM8mFprigACAKUUeKi1QvBw7Cf+sG7LnRlBZG7tdLN+bm3l48JYSJ8n4BADAjUga9yALFGDPC2ZZGSzZJIVBJFR34O8n8JLUlVEuADU2zFBPCpgEQAAAABJRU5ErkJggg=="));

            /// <summary>
            /// Plain editable properties for the designer; Browsable and Description control how
            /// they appear in a property grid.
            /// </summary>
            [Browsable(true)]
            [Description("Заголовок состояния")]
            public string Caption { get; set; }

            [Browsable(true)]
            [Description("Подробное описание. Используется, например, в качестве hint-а")]
            public string Description { get; set; }

            [Browsable(true)]
            [Description("Имя прямого перехода")]
            public string Forward { get; set; }

            [Browsable(true)]
            [Description("Имя обратного перехода")]
            public string Backward { get; set; }

            /// <summary>
            /// Compares element names as plain strings with no namespace, unlike
            /// Parser.ParseElement, which requires the parent's namespace.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "Caption")
                {
                    Caption = e.Value;
                    return true;
                }

                if (e.Name == "Description")
                {
                    Description = e.Value;
                    return true;
                }

                if (e.Name == "Forward")
                {
                    Forward = e.Value;
                    return true;
                }

                if (e.Name == "Backward")
                {
                    Backward = e.Value;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Uses the same first-dot split and suffix rule as Parser.ParseAttribute, but assigns
            /// the Designer's own properties.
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
                    case "Caption":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Caption = value;
                        return true;
                    case "Description":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Description = value;
                        return true;
                    case "Forward":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Forward = value;
                        return true;
                    case "Backward":
                        if (suffix != null)
                            throw new ArgumentException(string.Format("Bad name: {0}", name));
                        Backward = value;
                        return true;
                    default:
                        return false;
                }
            }

            static Guid ΞIconId = Guid.Parse("03978f70-685c-4e22-b326-bdbc7aeda794");
        }
    }
}
