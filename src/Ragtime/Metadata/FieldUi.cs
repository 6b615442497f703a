/*
 * Holds a field's display settings (caption, description, hiding, read-only flag, format,
 * precision, order, width, multiline) as a metadata item whose values can only be set inside the
 * class and its nested types. Values reach a FieldUi in three ways: the nested Parser fills a
 * Builder from XML attributes or child elements, the Builder's Build creates and populates the
 * item once, and SetCodeInfo later fills in whatever the definition left unset. Each populated
 * property is recorded in ΞInfo, which tracks whether it was given explicitly. The Serializer
 * writes back only the explicit values. The Designer carries the same settings as editable
 * properties for a design surface.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

#region template Code
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using Ragtime;
using Ragtime.Metadata.Design;
using Ragtime.Metadata.Dev;
#endregion

namespace Ragtime.Metadata
{
    /// <summary>
    /// Data-contract item for one field's UI settings. Each public property has a protected setter,
    /// so outside this class values come only from Builder.Populate or from SetCodeInfo.
    /// </summary>
    [DataContract]
    public class FieldUi : Item, IFieldUiDev
    {
        private string ΞCaption;
        private string ΞDescription;
        private FieldHide ΞHidden;
        private bool ΞReadOnly;
        private Format ΞFormat;
        private int? ΞPrecision;
        private int ΞOrder;
        private int ΞWidth;
        private bool ΞMultiline;

        public bool HiddenInForm => Hidden.In(FieldHide.@true, FieldHide.Form);

        /// <summary>
        /// Same test as HiddenInForm, but against List instead of Form.
        /// </summary>
        public bool HiddenInList => Hidden.In(FieldHide.@true, FieldHide.List);

        /// <summary>
        /// Merges settings from code information without overriding the definition. A property is
        /// copied only when ΞInfo says it was not set explicitly. Only ReadOnly, Caption,
        /// Description, Format, Precision and Hidden are taken this way. Order, Width and Multiline
        /// keep whatever Populate gave them.
        /// </summary>
        void IFieldUiDev.SetCodeInfo(Ragtime.Dev.CodeInfo.FieldUi value)
        {
            // A null value leaves every property as it is.
            if (value == null) return;
            if (!ΞInfo.Get("ReadOnly").Explicit) this.ReadOnly = value.ReadOnly;
            if (!ΞInfo.Get("Caption").Explicit) this.Caption = value.Caption;
            if (!ΞInfo.Get("Description").Explicit) this.Description = value.Description;
            if (!ΞInfo.Get("Format").Explicit) this.Format = value.Format;
            if (!ΞInfo.Get("Precision").Explicit) this.Precision = value.Precision;
            if (!ΞInfo.Get("Hidden").Explicit) this.Hidden = value.Hidden;
        }


        /// <summary>
        /// Per-property record filled by Builder.Populate through Set. It is read through Get to
        /// decide whether a value counts as explicit, both here and in the Serializer through the
        /// indexer.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Protected, so instances are made by Builder.Build, which passes the owner, the
        /// collection, the builder's key and the index.
        /// </summary>
        protected FieldUi(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

        [DataMember]
        public string Caption
        {
            get
            {
                return ΞCaption;
            }

            protected set
            {
                ΞCaption = value;
            }
        }

        [DataMember]
        public string Description
        {
            get
            {
                return ΞDescription;
            }

            protected set
            {
                ΞDescription = value;
            }
        }

        [DataMember]
        public FieldHide Hidden
        {
            get
            {
                return ΞHidden;
            }

            protected set
            {
                ΞHidden = value;
            }
        }

        [DataMember]
        public bool ReadOnly
        {
            get
            {
                return ΞReadOnly;
            }

            protected set
            {
                ΞReadOnly = value;
            }
        }

        [DataMember]
        public Format Format
        {
            get
            {
                return ΞFormat;
            }

            protected set
            {
                ΞFormat = value;
            }
        }

        [DataMember]
        public int? Precision
        {
            get
            {
                return ΞPrecision;
            }

            protected set
            {
                ΞPrecision = value;
            }
        }

        [DataMember]
        public int Order
        {
            get
            {
                return ΞOrder;
            }

            protected set
            {
                ΞOrder = value;
            }
        }

        [DataMember]
        public int Width
        {
            get
            {
                return ΞWidth;
            }

            protected set
            {
                ΞWidth = value;
            }
        }

        [DataMember]
        public bool Multiline
        {
            get
            {
                return ΞMultiline;
            }

            protected set
            {
                ΞMultiline = value;
            }
        }

        /// <summary>
        /// Looks up the tracking record for the property chosen by the expression, for example
        /// value[_ =&gt; _.Caption].Explicit in the Serializer.
        /// </summary>
        public IPropertyInfo this[Expression<Func<FieldUi, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Turns a built item back into an editable Builder. BasedOn keeps a link to the source
        /// item, and CopyTo moves every current value into the builder's properties. With no owner,
        /// the builder is created with a null owner.
        /// </summary>
        public Builder Clone(ItemBuilder owner = null)
        {
            var b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// Same as Clone(owner), then lets the caller adjust the copy through init before it is
        /// returned.
        /// </summary>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            init(b);
            return b;
        }

        /// <summary>
        /// Copies all nine current values into the builder's Value slots. This includes values that
        /// came from defaults or SetCodeInfo and not only explicit ones.
        /// </summary>
        public void CopyTo(Builder value)
        {
            value.Caption.Value = Caption;
            value.Description.Value = Description;
            value.Hidden.Value = Hidden;
            value.ReadOnly.Value = ReadOnly;
            value.Format.Value = Format;
            value.Precision.Value = Precision;
            value.Order.Value = Order;
            value.Width.Value = Width;
            value.Multiline.Value = Multiline;
        }

        /// <summary>
        /// FieldUi has no named child items: every name, including null, resolves to null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            Item b;
            switch (name) { default: b = null; break; }
            return b;
        }

        /// <summary>
        /// No child collections either: any name returns null.
        /// </summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            switch (name)
            {
                default: return null;
            }
        }

        /// <summary>
        /// Mutable staging object for a FieldUi. Each setting is a named Property so that it can be
        /// copied, refined and later reported as explicit or not. Build turns the builder into a
        /// single cached FieldUi.
        /// </summary>
        public class Builder : ItemBuilder, IItemBuilder<Builder, FieldUi>
        {
            /// <summary>
            /// Set by FieldUi.Clone to the item the builder was copied from. Nothing here reads it.
            /// </summary>
            public FieldUi BasedOn;

            public Property<string> Caption { get; private set; } = new Property<string>("Caption");
            public Property<string> Description { get; private set; } = new Property<string>("Description");
            public Property<FieldHide> Hidden { get; private set; } = new Property<FieldHide>("Hidden");
            public Property<bool> ReadOnly { get; private set; } = new Property<bool>("ReadOnly");
            public Property<Format> Format { get; private set; } = new Property<Format>("Format");
            public Property<int?> Precision { get; private set; } = new Property<int?>("Precision");
            public Property<int> Order { get; private set; } = new Property<int>("Order");
            public Property<int> Width { get; private set; } = new Property<int>("Width");
            public Property<bool> Multiline { get; private set; } = new Property<bool>("Multiline");

            public Builder(ItemBuilder owner) : base(owner) { }

            /// <summary>
            /// Runs init on the new builder right after construction, so that settings can be given
            /// inline.
            /// </summary>
            public Builder(ItemBuilder owner, Action<Builder> init) : this(owner) { init(this); }

            protected override string GetTitle() => "FieldUi";

            /// <summary>
            /// ΞResult caches the built item. ΞSetUp and ΞValidated make Setup and Validate run
            /// their bodies at most once per builder.
            /// </summary>
            FieldUi ΞResult; bool ΞSetUp; bool ΞValidated;

            /// <summary>
            /// Builds on the first call only. Later calls return the same instance and ignore the
            /// new owner, collection and index arguments. Setup comes first so that defaults such
            /// as Order's are in place before Populate reads the values.
            /// </summary>
            public FieldUi Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new FieldUi(owner, collection, GetKey(), index);
                    // Carries the builder's position over to the built item along with its values.
                    ΞResult._Position = this._Position;
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Assigns each value and then hands the Property itself to ΞInfo.Set. That is how the
            /// item later knows which settings were explicit.
            /// </summary>
            public void Populate(FieldUi result)
            {
                result.Caption = Caption.Value; result.ΞInfo.Set(Caption);
                result.Description = Description.Value; result.ΞInfo.Set(Description);
                result.Hidden = Hidden.Value; result.ΞInfo.Set(Hidden);
                result.ReadOnly = ReadOnly.Value; result.ΞInfo.Set(ReadOnly);
                result.Format = Format.Value; result.ΞInfo.Set(Format);
                result.Precision = Precision.Value; result.ΞInfo.Set(Precision);
                result.Order = Order.Value; result.ΞInfo.Set(Order);
                result.Width = Width.Value; result.ΞInfo.Set(Width);
                result.Multiline = Multiline.Value; result.ΞInfo.Set(Multiline);
            }

            /// <summary>
            /// Guarded so that DoSetup runs once even when Setup is also called from outside Build.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp) return;
                ΞSetUp = true;
                DoSetup();
            }

            /// <summary>
            /// Only marks the builder as validated; no checks are made on the value.
            /// </summary>
            public void Validate(FieldUi value)
            {
                if (ΞValidated) return;
                ΞValidated = true;
            }

            /// <summary>
            /// Without an owner, the copy is owned by this builder itself. CopyTo then copies each
            /// property's state to the new builder.
            /// </summary>
            public Builder Clone(ItemBuilder owner = null)
            {
                var b = new Builder(owner ?? this);
                CopyTo(b);
                return b;
            }

            /// <summary>
            /// Delegates to Property.CopyTo for each of the nine settings, always in the same order
            /// as the declarations.
            /// </summary>
            public void CopyTo(Builder to)
            {
                this.Caption.CopyTo(to.Caption);
                this.Description.CopyTo(to.Description);
                this.Hidden.CopyTo(to.Hidden);
                this.ReadOnly.CopyTo(to.ReadOnly);
                this.Format.CopyTo(to.Format);
                this.Precision.CopyTo(to.Precision);
                this.Order.CopyTo(to.Order);
                this.Width.CopyTo(to.Width);
                this.Multiline.CopyTo(to.Multiline);
            }

            /// <summary>
            /// Refines each of this builder's properties with the matching property of the other
            /// builder, setting by setting.
            /// </summary>
            public void Refine(Builder by)
            {
                Caption.Refine(by.Caption);
                Description.Refine(by.Description);
                Hidden.Refine(by.Hidden);
                ReadOnly.Refine(by.ReadOnly);
                Format.Refine(by.Format);
                Precision.Refine(by.Precision);
                Order.Refine(by.Order);
                Width.Refine(by.Width);
                Multiline.Refine(by.Multiline);
            }

            /// <summary>
            /// Order's default is int.MaxValue, so a field given no Order carries the largest
            /// possible int as its order value.
            /// </summary>
            void DoSetup()
            {
                Order.DefaultValue = int.MaxValue;
            }
        }

        /// <summary>
        /// Typed collection of FieldUi items. Instances are made only through its nested Builder,
        /// because the constructor is private.
        /// </summary>
        public class Collection : Collection<FieldUi>
        {
            Collection(Item owner, Builder builder)
                : base(owner, builder)
            {
            }

            /// <summary>
            /// Clones every element into the target builder. The clones are owned by the target's
            /// owner, not by the target itself.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var b = value.GetOwner(); foreach (var e in this) value.Add(e.Clone(b));
            }

            /// <summary>
            /// Collection builder for FieldUi builders. Setup and Validate here only call the base
            /// behaviour.
            /// </summary>
            public class Builder : CollectionBuilder<FieldUi.Builder, FieldUi>
            {
                public Builder(ItemBuilder owner, string name)
                    : base(owner, name)
                {
                }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Collection<FieldUi> value)
                {
                    base.Validate(value);
                }

                /// <summary>
                /// Creates a new collection on every call. Nothing is cached, unlike
                /// FieldUi.Builder.Build.
                /// </summary>
                public Collection Build(Item owner) => new Collection(owner, this);
            }
        }

        /// <summary>
        /// Reads FieldUi settings from XML into a Builder. Settings can be written as attributes or
        /// as child elements.
        /// </summary>
        public class Parser : Parser<Builder>
        {
            /// <summary>
            /// Uses a fresh Builder with no owner as the target.
            /// </summary>
            public Parser() : this(null, null) { }

            /// <summary>
            /// Uses the given builder if there is one. Otherwise it creates a new builder under the
            /// given owner.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner)
                : base(target ?? new Builder(owner))
            {
            }

            /// <summary>
            /// A child element matches only when it uses the parent element's namespace. For
            /// example, a Caption element in another namespace is not handled and the method
            /// returns false. Enum, bool and int texts go through the base parser's helpers.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                var ns = value.Name.Namespace;

                if (e.Name == ns + "Caption") { _Target.Caption.Value = e.Value;  return true; }
                if (e.Name == ns + "Description") { _Target.Description.Value = e.Value;  return true; }
                if (e.Name == ns + "Hidden") { _Target.Hidden.Value = ParseEnum<FieldHide>(e.Value);  return true; }
                if (e.Name == ns + "ReadOnly") { _Target.ReadOnly.Value = ParseBool(e.Value);  return true; }
                if (e.Name == ns + "Format") { _Target.Format.Value = ParseEnum<Format>(e.Value);  return true; }
                if (e.Name == ns + "Precision") { _Target.Precision.Value = ParseInt(e.Value);  return true; }
                if (e.Name == ns + "Order") { _Target.Order.Value = ParseInt(e.Value);  return true; }
                if (e.Name == ns + "Width") { _Target.Width.Value = ParseInt(e.Value);  return true; }
                if (e.Name == ns + "Multiline") { _Target.Multiline.Value = ParseBool(e.Value);  return true; }
                return false;
            }

            /// <summary>
            /// Handles plain setting names. A name is split at its first dot: for "Caption.en" the
            /// part before the dot is "Caption" and the rest is "en". A known name with such a
            /// suffix throws ArgumentException. An unknown name, with or without a suffix, returns
            /// false so the caller can try elsewhere.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                string Ξpossible = null;
                var Ξi = name == null ? -1 : name.IndexOf('.');
                if (Ξi >= 0)
                {
                    Ξpossible = name.Substring(Ξi + 1);
                    name = name.Substring(0, Ξi);
                }
                else { Ξpossible = null; }

                // A null attribute name throws instead of being treated as unknown.
                if (name == null) throw new ArgumentException(nameof(name));

                if (name == "Caption") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Caption.Value = value; return true; }
                if (name == "Description") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Description.Value = value; return true; }
                if (name == "Hidden") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Hidden.Value = ParseEnum<FieldHide>(value); return true; }
                if (name == "ReadOnly") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.ReadOnly.Value = ParseBool(value); return true; }
                if (name == "Format") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Format.Value = ParseEnum<Format>(value); return true; }
                if (name == "Precision") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Precision.Value = ParseInt(value); return true; }
                if (name == "Order") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Order.Value = ParseInt(value); return true; }
                if (name == "Width") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Width.Value = ParseInt(value); return true; }
                if (name == "Multiline") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); _Target.Multiline.Value = ParseBool(value); return true; }
                return false;
            }
        }

        /// <summary>
        /// Writes a FieldUi back as one XML element whose settings are all attributes.
        /// </summary>
        public class Serializer : ISerializer<FieldUi>
        {
            /// <summary>
            /// The caller chooses the element name. Attributes must be written before any child
            /// content, which is why SerializeAttributes comes first.
            /// </summary>
            public void Serialize(string name, FieldUi value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Writes only properties marked explicit, so inherited, default or code-derived values
            /// are not written out. Booleans and ints go through XmlConvert, and enums use their
            /// ToString names.
            /// </summary>
            protected void SerializeAttributes(FieldUi value, XmlWriter w)
            {
                if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);
                if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);
                if (value[_ => _.Hidden].Explicit) w.WriteAttributeString("Hidden", value.Hidden.ToString());
                if (value[_ => _.ReadOnly].Explicit) w.WriteAttributeString("ReadOnly", XmlConvert.ToString(value.ReadOnly));
                if (value[_ => _.Format].Explicit) w.WriteAttributeString("Format", value.Format.ToString());
                // Precision also needs a value: an explicit but null Precision writes no
                // attribute.
                if (value[_ => _.Precision].Explicit && value.Precision.HasValue) w.WriteAttributeString("Precision", XmlConvert.ToString(value.Precision.Value));
                if (value[_ => _.Order].Explicit) w.WriteAttributeString("Order", XmlConvert.ToString(value.Order));
                if (value[_ => _.Width].Explicit) w.WriteAttributeString("Width", XmlConvert.ToString(value.Width));
                if (value[_ => _.Multiline].Explicit) w.WriteAttributeString("Multiline", XmlConvert.ToString(value.Multiline));
            }

            protected void SerializeElements(FieldUi value, XmlWriter w)
            {
            }
        }

        #region Design

        /// <summary>
        /// Design-time view of the same nine settings, as plain get/set properties exposed to a
        /// property browser.
        /// </summary>
        public class Designer : Design.DesignerBase
        {
            /// <summary>
            /// Fixed identifier for the designer's icon. It is passed to Icon together with the
            /// image data.
            /// </summary>
            private static Guid ΞIconId = Guid.Parse("b41623c5-70d1-4a41-9900-9829a0cd52b3");
            public Designer() : this(null) { }
            public Designer(string caption)
            {
                _Caption = caption;
            }

            /// <summary>
            /// The image bytes are supplied through a delegate that decodes the embedded text when
            /// called.
            /// </summary>
            protected override Icon GetIcon() => new Icon(
                ΞIconId,
() => Convert.FromBase64String(@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAcElEQVR4XqWTwQqAIBBER9nP81J9Z3Xx27xuEIXiBkO77zIgOPM8mFprigACAKUUeKi1QvBw7Cf+sG7LnRlBZG7tdLN+bm3l48JYSJ8n4BADAjUga9yALFGDPC2ZZGSzZJIVBJFR34O8n8JLUlVEuADU2zFBPCpgEQAAAABJRU5ErkJggg=="));

            [Browsable(true), Description("Заголовок (колонки, поля формы, и т д)")]
            public string Caption { get; set; }

            [Browsable(true), Description("Подробное описание. Используется, например, в качестве hint-а")]
            public string Description { get; set; }

            [Browsable(true), Description("Скрытые поля будут по умолчанию скрыты")]
            public FieldHide Hidden { get; set; }

            [Browsable(true), Description("Поле доступно тольк для чтения ?")]
            public bool ReadOnly { get; set; }

            [Browsable(true), Description("Тип форматирования")]
            public Format Format { get; set; }

            [Browsable(true), Description("Точность при форматировании")]
            public int? Precision { get; set; }

            [Browsable(true), Description("Порядок отображения")]
            public int Order { get; set; }

            [Browsable(true), Description("Ширина колонки по умолчанию в пикселях")]
            public int Width { get; set; }

            [Browsable(true), Description("Если это поле текстовое - то использовать ли многострочное поле для редактирования")]
            public bool Multiline { get; set; }

            /// <summary>
            /// Unlike Parser.ParseElement, this matches on the bare element name with no namespace
            /// check. It reuses the Parser helpers to convert the text.
            /// </summary>
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "Caption") { Caption = e.Value;  return true; }
                if (e.Name == "Description") { Description = e.Value;  return true; }
                if (e.Name == "Hidden") { Hidden = Parser<Builder>.ParseEnum<FieldHide>(e.Value);  return true; }
                if (e.Name == "ReadOnly") { ReadOnly = Parser<Builder>.ParseBool(e.Value);  return true; }
                if (e.Name == "Format") { Format = Parser<Builder>.ParseEnum<Format>(e.Value);  return true; }
                if (e.Name == "Precision") { Precision = Parser<Builder>.ParseInt(e.Value);  return true; }
                if (e.Name == "Order") { Order = Parser<Builder>.ParseInt(e.Value);  return true; }
                if (e.Name == "Width") { Width = Parser<Builder>.ParseInt(e.Value);  return true; }
                if (e.Name == "Multiline") { Multiline = Parser<Builder>.ParseBool(e.Value);  return true; }
                return false;
            }

            /// <summary>
            /// Same name splitting and error rules as Parser.ParseAttribute. The difference is that
            /// parsed values land on this designer's own properties instead of a builder.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                string Ξpossible = null;
                var Ξi = name == null ? -1 : name.IndexOf('.');
                if (Ξi >= 0)
                {
                    Ξpossible = name.Substring(Ξi + 1);
                    name = name.Substring(0, Ξi);
                }
                else { Ξpossible = null; }

                // Null names throw ArgumentException, as they do in the Parser.
                if (name == null) throw new ArgumentException(nameof(name));

                if (name == "Caption") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Caption = value; return true; }
                if (name == "Description") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Description = value; return true; }
                if (name == "Hidden") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Hidden = Parser<Builder>.ParseEnum<FieldHide>(value); return true; }
                if (name == "ReadOnly") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); ReadOnly = Parser<Builder>.ParseBool(value); return true; }
                if (name == "Format") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Format = Parser<Builder>.ParseEnum<Format>(value); return true; }
                if (name == "Precision") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Precision = Parser<Builder>.ParseInt(value); return true; }
                if (name == "Order") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Order = Parser<Builder>.ParseInt(value); return true; }
                if (name == "Width") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Width = Parser<Builder>.ParseInt(value); return true; }
                if (name == "Multiline") { if (Ξpossible != null) throw new ArgumentException("Bad name: {0}", name); Multiline = Parser<Builder>.ParseBool(value); return true; }
                return false;
            }
        }
        #endregion
    }
}
