/*
 * Defines the metadata item for a parameter: six settings (Required, Important, Oblivious,
 * QuickAccess, DefaultValue, Group) on top of what FieldBase carries, and everything that creates,
 * reads and writes it. Values are gathered in a mutable Builder, either by hand, by Parser from
 * XML, or by cloning a built Parameter. Builder.Build then creates the Parameter once and copies
 * each value onto it. Serializer writes back only the values marked explicit. Designer and
 * CollectionDesigner hold the same settings as plain properties for a visual editor and load them
 * from a syntax-tree XML model.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Ragtime.Metadata.Design;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Built instances are read-only from outside: setters are protected and the constructor is
	/// protected, so new instances come from Parameter.Builder.Build.
	/// </summary>
	[DataContract]
	public class Parameter : FieldBase
	{
        /// <summary>
        /// Maps the base class's required flag onto the Required setting.
        /// </summary>
        public override bool IsRequired => this.Required;

        /// <summary>
        /// Protected so only this class and its nested Builder can create instances; the key and
        /// index come from the builder and the collection slot.
        /// </summary>
        protected Parameter(
            Item owner,
            Ragtime.Metadata.Collection collection,
            string key,
            int index
        ) : base(owner, collection, key, index) { }
        
        /// <summary>
        /// Each setting pairs a data member property with a private backing field; only
        /// Builder.Populate assigns them after construction.
        /// </summary>
        [DataMember]
        public bool Required { get => this.ΞRequired; protected set => this.ΞRequired = value; }
        private bool ΞRequired;
        
        [DataMember]
        public bool Important { get => this.ΞImportant; protected set => this.ΞImportant = value; }
        private bool ΞImportant;
        
        [DataMember]
        public bool Oblivious { get => this.ΞOblivious; protected set => this.ΞOblivious = value; }
        private bool ΞOblivious;
        
        [DataMember]
        public bool QuickAccess { get => this.ΞQuickAccess; protected set => this.ΞQuickAccess = value; }
        private bool ΞQuickAccess;
        
        [DataMember]
        public string DefaultValue { get => this.ΞDefaultValue; protected set => this.ΞDefaultValue = value; }
        private string ΞDefaultValue;
        
        [DataMember]
        public string Group { get => this.ΞGroup; protected set => this.ΞGroup = value; }
        private string ΞGroup;
        
        /// <summary>
        /// Looks up property metadata by a lambda such as p =&gt; p.Required; Serializer uses the
        /// Explicit flag returned here to decide what to write.
        /// </summary>
        public IPropertyInfo this[Expression<Func<Parameter, object>> propertySelector] => ΞInfo.Get(propertySelector);
        
		/// <summary>
		/// Produces an editable builder from a built item: BasedOn points back to this item and
		/// every current value is copied in, so the copy starts equal to the source.
		/// </summary>
		public Parameter.Builder Clone(ItemBuilder owner = null)
		{
		    var result = new Parameter.Builder(owner);
		    // BasedOn must be set before CopyTo; Builder.DoPopulate reads it later to carry the
		    // value and target types over.
		    result.BasedOn = this;
		    this.CopyTo(result);
		    return result;
		}
		
		/// <summary>
		/// Same as the one-argument Clone, then lets the caller adjust the new builder through init
		/// before it is returned.
		/// </summary>
		public Parameter.Builder Clone(ItemBuilder owner, Action<Parameter.Builder> init)
		{
		    var result = this.Clone(owner);
		    init(result);
		    return result;
        }
        
        /// <summary>
        /// Pushes this item's values into the builder's properties by assigning each Value;
        /// base.CopyTo first handles the FieldBase settings.
        /// </summary>
        public void CopyTo(Parameter.Builder value)
        {
            base.CopyTo(value);
            value.Required.Value = this.Required;
value.Important.Value = this.Important;
value.Oblivious.Value = this.Oblivious;
value.QuickAccess.Value = this.QuickAccess;
value.DefaultValue.Value = this.DefaultValue;
value.Group.Value = this.Group;
        }

        /// <summary>
        /// A parameter has no named child items, so every name yields null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            Item result;
            result = null;
            return result;
        }

        /// <summary>
        /// Likewise no named child collections; every lookup returns null.
        /// </summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }
        
        /// <summary>
        /// Mutable counterpart of Parameter: each setting is a Property&lt;T&gt; named after it,
        /// which carries the value along with its copy and refine behaviour.
        /// </summary>
        public class Builder : FieldBase.Builder, IItemBuilder<Parameter.Builder, Parameter>
        {
            /// <summary>
            /// Caches the built item so Build returns the same instance on every later call,
            /// whatever arguments those calls pass.
            /// </summary>
            private Parameter ΞResult;
            public Property<bool> Required { get; private set; } = new Property<bool>("Required");
public Property<bool> Important { get; private set; } = new Property<bool>("Important");
public Property<bool> Oblivious { get; private set; } = new Property<bool>("Oblivious");
public Property<bool> QuickAccess { get; private set; } = new Property<bool>("QuickAccess");
public Property<string> DefaultValue { get; private set; } = new Property<string>("DefaultValue");
public Property<string> Group { get; private set; } = new Property<string>("Group");

            public Builder(ItemBuilder owner) : base(owner) { }
            
            /// <summary>
            /// Runs init on the new builder right after construction, for inline setup.
            /// </summary>
            public Builder(ItemBuilder owner, Action<Parameter.Builder> init) : this(owner) { init(this); }
            
            /// <summary>
            /// Narrows the base BasedOn to Parameter; the getter yields null if the base holds some
            /// other item type.
            /// </summary>
            public new Parameter BasedOn
            {
                get { return base.BasedOn as Parameter; }
                set { base.BasedOn = value; }
            }
            
            protected override string GetTitle() => "Parameter";
            
            /// <summary>
            /// Builds once: Setup, create the item with this builder's key, copy _Position,
            /// Populate, then Validate. Validate runs after Populate so it sees the filled item.
            /// Later calls skip all of this and return the cached item, so changes made to the
            /// builder after the first Build are not reflected.
            /// </summary>
            public Parameter Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (this.ΞResult == null)
                {
                    this.Setup();
                    this.ΞResult = new Parameter(owner, collection, this.GetKey(), index);
                    this.ΞResult._Position = this._Position;
                    this.Populate(this.ΞResult);
                    this.Validate(this.ΞResult);
                }
                return this.ΞResult;
            }
            
            /// <summary>
            /// Copies the FieldBase values first, then each setting, registering each Property with
            /// the item's ΞInfo so the indexer can report it; DoPopulate runs last so type data
            /// from BasedOn is applied after all plain values.
            /// </summary>
            public void Populate(Parameter result)
            {
                base.Populate(result);
                result.Required = this.Required.Value;
result.ΞInfo.Set(Required);
result.Important = this.Important.Value;
result.ΞInfo.Set(Important);
result.Oblivious = this.Oblivious.Value;
result.ΞInfo.Set(Oblivious);
result.QuickAccess = this.QuickAccess.Value;
result.ΞInfo.Set(QuickAccess);
result.DefaultValue = this.DefaultValue.Value;
result.ΞInfo.Set(DefaultValue);
result.Group = this.Group.Value;
result.ΞInfo.Set(Group);
                this.DoPopulate(result);
            }

            /// <summary>
            /// Guard flag; set before base.Setup so a repeated or re-entrant call returns at once.
            /// </summary>
            private bool ΞSetUp = false;
            public void Setup()
            {
                if(ΞSetUp) return;
                ΞSetUp = true;
base.Setup();
            }
            
            /// <summary>
            /// Validation runs at most once per builder; since Build caches its item, that is the
            /// item validated.
            /// </summary>
            private bool ΞValidated = false;
            public void Validate(Parameter value)
            {
                if(ΞValidated) return;
                ΞValidated = true;
base.Validate(value);
            }
            
            /// <summary>
            /// Copies this builder into a new one; when no owner is given, this builder becomes the
            /// owner of the copy.
            /// </summary>
            public Parameter.Builder Clone(ItemBuilder owner = null)
            {
                var result = new Parameter.Builder(owner ?? this);
                this.CopyTo(result);
                return result;
            }
            
            /// <summary>
            /// Copies builder to builder through Property.CopyTo, in the same order as the
            /// properties are declared.
            /// </summary>
            public void CopyTo(Parameter.Builder to)
            {
                base.CopyTo(to);
                this.Required.CopyTo(to.Required);
this.Important.CopyTo(to.Important);
this.Oblivious.CopyTo(to.Oblivious);
this.QuickAccess.CopyTo(to.QuickAccess);
this.DefaultValue.CopyTo(to.DefaultValue);
this.Group.CopyTo(to.Group);
            }

            /// <summary>
            /// Refines each Property of this builder with the matching Property of by, after the
            /// FieldBase properties.
            /// </summary>
            public void Refine(Parameter.Builder by)
{
base.Refine(by);
                this.Required.Refine(by.Required);
this.Important.Refine(by.Important);
this.Oblivious.Refine(by.Oblivious);
this.QuickAccess.Refine(by.QuickAccess);
this.DefaultValue.Refine(by.DefaultValue);
this.Group.Refine(by.Group);
            }

            /// <summary>
            /// Runs only when BasedOn is set and reports HasValueType. It then copies the value
            /// type, and, for a reference or active link whose source has a target type, that
            /// target type as well, through IHasType.
            /// </summary>
            private void DoPopulate(Parameter value)
            {
                if (this.BasedOn?.HasValueType ?? false)
                {
                    ((IHasType)value).SetType(BasedOn.ValueType);
                    if (BasedOn.IsReference && BasedOn.RefTo.HasTargetType) ((IHasType)value.RefTo).SetType(BasedOn.RefTo.TargetType);
                    if (BasedOn.IsActiveLink && BasedOn.LinkTo.HasTargetType) ((IHasType)value.LinkTo).SetType(BasedOn.LinkTo.TargetType);
                }
            }
        }
        
        /// <summary>
        /// Built collection of parameters; its constructor is private, so new instances come from
        /// Collection.Builder.Build.
        /// </summary>
        public class Collection : Ragtime.Metadata.Collection<Parameter>
		{
		    private Collection(Item owner, Parameter.Collection.Builder builder) : base(owner, builder) { }
		    
		    /// <summary>
		    /// Clones every item under the owner of the target collection builder and adds the
		    /// clones to it.
		    /// </summary>
		    public void CopyTo(Parameter.Collection.Builder value)
		    {
		        var owner = value.GetOwner();
		        foreach (var v in this) value.Add(v.Clone(owner));
		    }
		    
		    public new class Builder : CollectionBuilder<Parameter.Builder, Parameter>
			{
			    /// <summary>
			    /// Marks parameter collections as unique; CollectionBuilder decides what that
			    /// enforces.
			    /// </summary>
			    public override bool IsUnique => true;

                public Builder(ItemBuilder owner, string name) : base(owner, name) { }

                public override void Setup()
                {
                    base.Setup();
                }
                
				public override void Validate(Ragtime.Metadata.Collection<Parameter> value)
				{
				    base.Validate(value);
				}
				
				/// <summary>
				/// Unlike the item Build, this creates a new collection on every call.
				/// </summary>
				public new Parameter.Collection Build(Item owner)
				{
				    return new Parameter.Collection(owner, this);
				}
			}
		}
		
        /// <summary>
        /// Reads a Parameter.Builder from LINQ to XML. Each element or attribute is first offered
        /// to a FieldBase.Parser that writes into the same builder, so base settings are handled
        /// first.
        /// </summary>
        public class Parser : Parser<Parameter.Builder>
        {
            FieldBase.Parser _Base;

            public Parser() : this(null, null) { }
            /// <summary>
            /// With no target, a new builder is created for owner; _Target then passes to the base
            /// parser so both parsers fill one builder.
            /// </summary>
            public Parser(Parameter.Builder target, ItemBuilder owner) : base(target ?? new Parameter.Builder(owner))
            {
                this._Base = new FieldBase.Parser(this._Target, owner);
            }
            
            /// <summary>
            /// Returns true when e was taken. Child names must use the parent element's namespace;
            /// for example &lt;Required&gt;true&lt;/Required&gt; under a parent in namespace N
            /// matches only if it is also in N. Unknown names return false.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                if (this._Base.ParseElement(value, e)) return true;
                else
                {
                var ns = value.Name.Namespace;
                if (e.Name == ns + "Required")
                {
                    _Target.Required.Value = ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == ns + "Important")
                {
                    _Target.Important.Value = ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == ns + "Oblivious")
                {
                    _Target.Oblivious.Value = ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == ns + "QuickAccess")
                {
                    _Target.QuickAccess.Value = ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == ns + "DefaultValue")
                {
                    _Target.DefaultValue.Value = e.Value;
                    return true;
                    }
                else if (e.Name == ns + "Group")
                {
                    _Target.Group.Value = e.Value;
                    return true;
                }
                else return false;
                }
            }
            
            /// <summary>
            /// Attribute names may have a dotted part: "Group.Caption" splits into name "Group" and
            /// child "Caption". None of these settings has children, so any dotted form of a known
            /// name throws ArgumentException. A null name that the base parser leaves throws as
            /// well. Other names return false.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
                if (this._Base.ParseAttribute(name, value)) return true;
                else
                {
                    string child = null;
                    var periodIndex = name?.IndexOf('.') ?? -1;
                    if (periodIndex >= 0)
                    {
                        child = name.Substring(periodIndex + 1);
                        name = name.Substring(0, periodIndex);
                    }
                    else child = null;
                    if (name == null) throw new ArgumentException(nameof(name));
                    if (name == "Required")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.Required.Value = ParseBool(value);
                    return true;
                    }
                    else if (name == "Important")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.Important.Value = ParseBool(value);
                    return true;
                    }
                    else if (name == "Oblivious")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.Oblivious.Value = ParseBool(value);
                    return true;
                    }
                    else if (name == "QuickAccess")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.QuickAccess.Value = ParseBool(value);
                    return true;
                    }
                    else if (name == "DefaultValue")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.DefaultValue.Value = value;
                    return true;
                    }
                    else if (name == "Group")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.Group.Value = value;
                    return true;
                    }
                    else return false;
                }
            }
        }
        
        /// <summary>
        /// Writes a Parameter as one XML element named by the caller, attributes first, then child
        /// elements.
        /// </summary>
        public class Serializer : FieldBase.Serializer, ISerializer<Parameter>
        {
            public void Serialize(string name, Parameter value, XmlWriter w)
            {
                w.WriteStartElement(name);
                // Attributes go before child elements, as XmlWriter needs all attributes of an
                // element written before its content.
                this.SerializeAttributes(value, w);this.SerializeElements(value, w);
                w.WriteEndElement();
            }
            
            protected void SerializeAttributes(Parameter value, XmlWriter w)
            {
                // Only settings marked explicit are written, so values left at their default are
                // left out. Booleans go through XmlConvert, which writes true or false.
                base.SerializeAttributes(value, w);if (value[_ => _.Required].Explicit) w.WriteAttributeString("Required", XmlConvert.ToString(value.Required));
if (value[_ => _.Important].Explicit) w.WriteAttributeString("Important", XmlConvert.ToString(value.Important));
if (value[_ => _.Oblivious].Explicit) w.WriteAttributeString("Oblivious", XmlConvert.ToString(value.Oblivious));
if (value[_ => _.QuickAccess].Explicit) w.WriteAttributeString("QuickAccess", XmlConvert.ToString(value.QuickAccess));
if (value[_ => _.DefaultValue].Explicit) w.WriteAttributeString("DefaultValue", value.DefaultValue);
if (value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group);
            }
            
            protected void SerializeElements(Parameter value, XmlWriter w)
            {
                base.SerializeElements(value, w);
            }
            
        }
        
        /// <summary>
        /// Editor-side view of a parameter, holding plain get/set copies of the settings and
        /// loading them from a Microsoft.Language.Xml tree instead of LINQ to XML.
        /// </summary>
        public class Designer : FieldBase.Designer
        {
            /// <summary>
            /// Fixed identifier for this designer's icon, the same for every instance.
            /// </summary>
            private static System.Guid ΞIconId = System.Guid.Parse("7153ed71-7c0b-4227-98d1-45129967bc7f");
            
            public Designer() : this(null) { }
            
            public Designer(string caption)
            {
                _Caption = caption;
            }

            /// <summary>
            /// The bytes are decoded from the embedded base64 PNG only when the lambda is called,
            /// not when the icon object is made.
            /// </summary>
            protected override Icon GetIcon() => new Icon(
                ΞIconId,
                () => System.Convert.FromBase64String(@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAXklEQVR4Xt2RQQqAMAwE87b8Pq9pveSqRJiDLBKkIGhgSXdpJ4TaDyoz9xWdAHdHAMp3+RUAER8R+DrLHQXoYyaRAekB9Dm2Etm7APZmJXoLkF1FNwAE5Nk3rsi+Xwe6s/n5k1elwAAAAABJRU5ErkJggg==")
            );
            
            
            /// <summary>
            /// Each setting is shown in a property grid with a localized description string.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Обязательный?")]
public bool Required { get; set; }
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Важный: будет спрашиваться каждый раз при запросе данных")]
public bool Important { get; set; }
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Забывчивый параметр не будет сохраняться в формах и в сохраненных настройках")]
public bool Oblivious { get; set; }
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Параметр быстрого доступа. Будет показан на специальной панели")]
public bool QuickAccess { get; set; }
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Значение по умолчанию")]
public string DefaultValue { get; set; }
[System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Визуальная группа")]
public string Group { get; set; }

            /// <summary>
            /// Mirrors Parser.ParseElement, but compares e.Name as a plain string with no namespace
            /// step, and reuses the static ParseBool of the Parser base class.
            /// </summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                if (base.LoadElement(value, e)) return true;
                else if (e.Name == "Required")
                {
                    Required = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == "Important")
                {
                    Important = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == "Oblivious")
                {
                    Oblivious = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == "QuickAccess")
                {
                    QuickAccess = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(e.Value);
                    return true;
                    }
                else if (e.Name == "DefaultValue")
                {
                    DefaultValue = e.Value;
                    return true;
                    }
                else if (e.Name == "Group")
                {
                    Group = e.Value;
                    return true;
                    }
                else return false;
            }
            
            /// <summary>
            /// Same name-splitting rule as Parser.ParseAttribute: a dotted name such as
            /// "Required.X" throws, and unknown names return false after the base designer declines
            /// them.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                if (base.LoadAttribute(name, value)) return true;
                else
                {
                    var periodIndex = name?.IndexOf('.') ?? -1;
                    string child = null;
                    if (periodIndex >= 0)
                    {
                        child = name.Substring(periodIndex + 1);
                        name = name.Substring(0, periodIndex);
                    }
                    else child = null;
                    if (name == null) throw new System.ArgumentException(nameof(name));
                    if (name == "Required")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        Required = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(value);
                        return true;
                    }
                    else if (name == "Important")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        Important = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(value);
                        return true;
                    }
                    else if (name == "Oblivious")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        Oblivious = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(value);
                        return true;
                    }
                    else if (name == "QuickAccess")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        QuickAccess = Ragtime.Metadata.Parser<Parameter.Builder>.ParseBool(value);
                        return true;
                    }
                    else if (name == "DefaultValue")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        DefaultValue = value;
                        return true;
                    }
                    else if (name == "Group")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        Group = value;
                        return true;
                    }
                    else return false;
                }
            }
            
        }

        /// <summary>
        /// Designer for a collection of parameters; it only supplies its own icon identifier and
        /// caption.
        /// </summary>
        public class CollectionDesigner : CollectionDesignerBase<Parameter.Designer>
        {
            private static System.Guid ΞIconId = System.Guid.Parse("63d5a01f-b5f1-433e-b69a-8da5e76f2375");
            
            public CollectionDesigner() : this(null) { }
            
            public CollectionDesigner(string caption)
            {
                _Caption = caption;
            }

            /// <summary>
            /// Decoded lazily from the embedded base64 PNG, as in Designer.GetIcon.
            /// </summary>
            protected override Icon GetIcon() => new Icon(
                ΞIconId,
                () => System.Convert.FromBase64String(@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAXklEQVR4Xt2RQQqAMAwE87b8Pq9pveSqRJiDLBKkIGhgSXdpJ4TaDyoz9xWdAHdHAMp3+RUAER8R+DrLHQXoYyaRAekB9Dm2Etm7APZmJXoLkF1FNwAE5Nk3rsi+Xwe6s/n5k1elwAAAAABJRU5ErkJggg==")
            );
            
        }
		
	}
}
