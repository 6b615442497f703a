/*
 * Models a metadata item that carries a caption, a plural caption and an icon name, together with
 * nested types that build, parse, serialize and design it. A mutable Builder collects values from
 * XML through Parser, from an existing item through Clone and Populate, or from another builder
 * through CopyTo and Refine. Build then creates a MetadataUi whose setters are protected. Build
 * also stores each builder property in ΞInfo, and Serializer reads that back through the indexer
 * so that only properties flagged Explicit become attributes. Designer is a separate, editable
 * property bag that reads the same names from an XML syntax tree.
 */
using System.Runtime.Serialization;
using System;
using System.Xml;
using System.Xml.Linq;
using Ragtime.Unit;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Language.Xml;
namespace Ragtime.Metadata
{
    [DataContract]
    public class MetadataUi: Item, IMetadataUiBase, IMetadataUi, IUi, IHasForms
    {
        #region IHasForms members
        /// <summary>
        /// A null sequence becomes an empty array. ToArray takes a snapshot, so later changes to
        /// the source sequence do not reach Forms.
        /// </summary>
        void IHasForms.SetForms(IEnumerable<Form> value) { Forms = value == null ? new Form[] {} : value.ToArray(); }
        /// <summary>
        /// Starts empty, so the role lookups below never enumerate null.
        /// </summary>
        public IReadOnlyList<Form> Forms { get; private set; } = new Form[] {};
        #endregion
    
        #region IUi members
        /// <summary>
        /// Returns the Item-role form with the highest Priority, or null if there is none. For
        /// example, priorities 1 and 5 give the form with 5. OrderByDescending is stable, so on a
        /// tie the form listed earlier wins.
        /// </summary>
        public Form ItemForm { get => Forms.Where(b => b.Role == FormRole.Item).OrderByDescending(b => b.Priority).FirstOrDefault(); }
        /// <summary>
        /// Uses the same selection as ItemForm, applied to each of the other roles.
        /// </summary>
        public Form FolderForm { get => Forms.Where(b => b.Role == FormRole.Folder).OrderByDescending(b => b.Priority).FirstOrDefault(); }
        public Form ListForm { get => Forms.Where(b => b.Role == FormRole.List).OrderByDescending(b => b.Priority).FirstOrDefault(); }
        public Form LookupForm { get => Forms.Where(b => b.Role == FormRole.Lookup).OrderByDescending(b => b.Priority).FirstOrDefault(); }
        #endregion
    
        #region IDesignable members
        /// <summary>
        /// Filled by Builder.Populate with one entry per builder property, and read back through
        /// the indexer below.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();
        #endregion
    
        #region Constructors
        /// <summary>
        /// Protected, so instances come from Builder.Build rather than direct construction.
        /// </summary>
        protected MetadataUi(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) {}
        #endregion
    
        #region Public members
        [DataMember]
        public string Caption
        {
            get { return ΞCaption; }
            protected set { ΞCaption = value; }
        }
        private string ΞCaption;
        
        [DataMember]
        public string CaptionPlural
        {
            get { return ΞCaptionPlural; }
            protected set { ΞCaptionPlural = value; }
        }
        private string ΞCaptionPlural;
        
        [DataMember]
        public string Icon
        {
            get { return ΞIcon; }
            protected set { ΞIcon = value; }
        }
        private string ΞIcon;
        
        #region IDesignable members
        /// <summary>
        /// For example, value[_ =&gt; _.Caption] returns the info stored for Caption; Serializer
        /// uses it to test Explicit.
        /// </summary>
        public IPropertyInfo this[Expression<Func<MetadataUi, object>> propertySelector] { get => ΞInfo.Get(propertySelector); }
        #endregion
        
        /// <summary>
        /// Makes a clone of the object with no alterations.
        /// </summary>
        public new Builder Clone(ItemBuilder owner = null)
        {
            // The owner may be null here and is passed through unchanged. BasedOn links the new
            // builder back to this item before the values are copied.
            Builder b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }
        
        /// <summary>
        /// init runs after the values are copied, so it can override them. A null init throws
        /// NullReferenceException.
        /// </summary>
        public Builder Clone(ItemBuilder owner, System.Action<Builder> init)
        {
            Builder b = Clone(owner);
            init(b);
            return b;
        }
        
        /// <summary>
        /// Perform full copy of the current state of the entire object
        /// from "this" object to the builder.
        /// </summary>
        public new void CopyTo(Builder value)
        {
            // Only the three string values are written into the builder's properties. Forms are
            // not part of this copy.
            value.Caption.Value = Caption;
            value.CaptionPlural.Value = CaptionPlural;
            value.Icon.Value = Icon;
        }
        #endregion
    
        #region Protected members
        /// <summary>
        /// This item has no named child items, so every name gives null.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            return null;
        }
        
        /// <summary>
        /// This item has no named child collections, so every name gives null.
        /// </summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }
        #endregion
    
        #region Builder class
        /// <summary>
        /// Mutable counterpart of MetadataUi. Each value is held in a Property&lt;string&gt; that
        /// carries its own name.
        /// </summary>
        public new class Builder: ItemBuilder, IMetadataUiBuilder, IItemBuilder<Builder, MetadataUi>
        {
            #region Constructors
            public Builder(ItemBuilder owner): base(owner) {}
            /// <summary>
            /// Property initializers run before the constructor body, so init already sees non-null
            /// Caption, CaptionPlural and Icon.
            /// </summary>
            public Builder(ItemBuilder owner, System.Action<Builder> init) : this(owner) { init(this); }
            #endregion
            
            #region Public properties
            public Property<string> Caption { get; private set; } = new Property<string>("Caption");
            public Property<string> CaptionPlural { get; private set; } = new Property<string>("CaptionPlural");
            public Property<string> Icon { get; private set; } = new Property<string>("Icon");
            /// <summary>
            /// Содержит объект, свойства которого необходимо унаследовать.
            /// </summary>
            public MetadataUi BasedOn;
            #endregion
            
            #region Public functions
            /// <summary>
            /// Reads from any IMetadataUi into this builder, which is the reverse direction of
            /// Populate(MetadataUi).
            /// </summary>
            public void Populate(IMetadataUi source)
            {
                Caption.Value = source.Caption;
                CaptionPlural.Value = source.CaptionPlural;
                Icon.Value = source.Icon;
            }
            protected override string GetTitle() => "MetadataUi";
            #endregion
            /// <summary>
            /// Caches the first result. Later Build calls return the same instance even if they
            /// pass a different owner, collection or index.
            /// </summary>
            private MetadataUi _Result;
            /// <summary>
            /// These fields hide the base flags, so the one-time guards here are separate from the
            /// base builder's.
            /// </summary>
            private new bool _SetUp;
            private new bool _Validated;
            public new MetadataUi Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (_Result == null)
                {
                    // Setup runs before construction, and only on the first Build.
                    Setup();
                    _Result = new MetadataUi(owner, collection, GetKey(), index);
                    // Carries the builder's position over to the built item.
                    _Result._Position = _Position;
                    // A MetadataUi argument binds to the more specific Populate(MetadataUi)
                    // overload, so values flow from the builder into the result.
                    Populate(_Result);
                    Validate(_Result);
                }
                return _Result;
            }
            public void Populate(MetadataUi result)
            {
                // Each value is assigned, and its Property object is registered in ΞInfo.
                // Serializer later checks that entry's Explicit flag.
                result.Caption = Caption.Value;
                result.ΞInfo.Set(Caption);
                result.CaptionPlural = CaptionPlural.Value;
                result.ΞInfo.Set(CaptionPlural);
                result.Icon = Icon.Value;
                result.ΞInfo.Set(Icon);
            }
            public new void Setup()
            {
                // Idempotent: after the first call it only returns.
                if (_SetUp) return;
                _SetUp = true;
            }
            public void Validate(MetadataUi value)
            {
                // Runs once per builder. Later calls return at once, whatever value is passed.
                if (_Validated) return;
                _Validated = true;
            }
            public new Builder Clone(ItemBuilder owner = null)
            {
                // Unlike MetadataUi.Clone, a null owner falls back to this builder. BasedOn is not
                // copied, so the clone's BasedOn is null.
                Builder result = new Builder(owner ?? this);
                CopyTo(result);
                return result;
            }
            public new void CopyTo(Builder to)
            {
                // Each property copies itself into the matching property of to, one property at a
                // time.
                Caption.CopyTo(to.Caption);
                CaptionPlural.CopyTo(to.CaptionPlural);
                Icon.CopyTo(to.Icon);
            }
            public void Refine(Builder by)
            {
                // Each property is refined with its counterpart from by, in the same order as
                // CopyTo.
                Caption.Refine(by.Caption);
                CaptionPlural.Refine(by.CaptionPlural);
                Icon.Refine(by.Icon);
            }
        }
        #endregion
    
        #region Collection class
        /// <summary>
        /// A typed collection of MetadataUi items.
        /// </summary>
        public new class Collection: Ragtime.Metadata.Collection<MetadataUi>
        {
            #region Constructors
            /// <summary>
            /// Private, so a Collection can only be created through Collection.Builder.Build.
            /// </summary>
            private Collection(Item owner, Collection.Builder builder): base(owner, builder) {}
            #endregion
            
            #region Public functions
            public void CopyTo(Collection.Builder value)
            {
                // Each item is cloned under the target builder's owner, so every cloned builder
                // has its BasedOn set to the source item.
                ItemBuilder owner = value.GetOwner();
                // Items are added in enumeration order.
                foreach (MetadataUi item in this) value.Add(item.Clone(owner));
            }
            #endregion
        
            #region Builder class
            public new class Builder: CollectionBuilder<MetadataUi.Builder, MetadataUi>
            {
                #region Constructors
                public Builder(ItemBuilder owner, string name): base(owner, name) {}
                #endregion
            
                #region Public functions
                /// <summary>
                /// Adds nothing beyond the base setup.
                /// </summary>
                public override void Setup()
                {
                    base.Setup();
                }
            
                /// <summary>
                /// Adds nothing beyond the base validation.
                /// </summary>
                public override void Validate(Collection<MetadataUi> value)
                {
                    base.Validate(value);
                }
            
                public new Collection Build(Item owner)
                {
                    // Creates a new Collection on every call, unlike MetadataUi.Builder.Build,
                    // which caches its result.
                    return new Collection(owner, this);
                }
                #endregion
            }
            #endregion
        }
        #endregion
    
        #region Parser class
        public class Parser: Ragtime.Metadata.Parser<Builder>
        {
            #region Constructors
            /// <summary>
            /// With no arguments, the parser targets a new Builder whose owner is null.
            /// </summary>
            public Parser(): this(null, null) {}
            /// <summary>
            /// owner is used only when target is null; a given target keeps its own owner.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner): base(target ?? new Builder(owner)) {}
            #endregion
            
            #region Public members
            public override bool ParseElement(XElement value, XElement e)
            {
                // Child names are matched in the parent element's namespace. A Caption child in a
                // different namespace from its parent is not recognized.
                XNamespace ns = value.Name.Namespace;
            	// The element's text becomes the value, and true marks the element as consumed.
            	// Any other element name falls through to false.
            	if (e.Name == ns + "Caption")
            	{
            		_Target.Caption.Value = e.Value;
            		return true;
            	}
            	if (e.Name == ns + "CaptionPlural")
            	{
            		_Target.CaptionPlural.Value = e.Value;
            		return true;
            	}
            	if (e.Name == ns + "Icon")
            	{
            		_Target.Icon.Value = e.Value;
            		return true;
            	}
                return false;
            }
            #endregion
            
            #region Public members
            public override bool ParseAttribute(string name, string value)
            {
                string subName = null;
                // For example, "Caption.Text" splits into name "Caption" and subName "Text". A
                // null name yields -1 and then throws below.
                int dotIndex = name?.IndexOf('.') ?? -1;
                if (dotIndex >= 0)
                {
                    subName = name.Substring(dotIndex + 1);
                    name = name.Substring(0, dotIndex);
                }
                else subName = null;
                if (name == null) throw new ArgumentException("name");
                
            	switch (name)
            	{
            		case "Caption":
            			// A dotted form such as "Caption.X" throws, because these plain string
            			// properties accept no sub-name.
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			_Target.Caption.Value = value; return true;
            		case "CaptionPlural":
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			_Target.CaptionPlural.Value = value; return true;
            		case "Icon":
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			_Target.Icon.Value = value; return true;
            	}
                // Unknown attribute names return false instead of throwing.
                return false;
            }
            #endregion
        }
        #endregion
    
        #region Serializer class
        public class Serializer: ISerializer<MetadataUi>
        {
            #region Public functions
            public void Serialize(string name, MetadataUi value, XmlWriter w)
            {
                // Attributes are written before any element content, which is the order XmlWriter
                // requires inside one start tag.
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }
            
            protected void SerializeAttributes(MetadataUi value, XmlWriter w)
            {
                // Only properties flagged Explicit are written. Others produce no attribute at
                // all.
                if (value[_ => _.Caption].Explicit) w.WriteAttributeString("Caption", value.Caption);
                if (value[_ => _.CaptionPlural].Explicit) w.WriteAttributeString("CaptionPlural", value.CaptionPlural);
                if (value[_ => _.Icon].Explicit) w.WriteAttributeString("Icon", value.Icon);
            }
            
            /// <summary>
            /// Writes no child elements; all three properties go out as attributes only.
            /// </summary>
            protected void SerializeElements(MetadataUi value, XmlWriter w)
            {
            }
            #endregion
        }
        #endregion
    
        #region Designer class
        /// <summary>
        /// An editable property bag for a designer. The Browsable and Description attributes expose
        /// each string to a property grid.
        /// </summary>
        public class Designer: Ragtime.Metadata.Design.DesignerBase
        {
            /// <summary>
            /// Fixed identifier passed to the icon that GetIcon returns.
            /// </summary>
            private static Guid ΞIconId = Guid.Parse("00086dd8-dff1-43d5-9964-6cdaf85085cd");
            
            #region Constructors
            public Designer(): this(null) {}
            /// <summary>
            /// The caption is kept in the base field _Caption. The parameterless constructor passes
            /// null.
            /// </summary>
            public Designer(string caption)
            {
                _Caption = caption;
            }
            #endregion
            
            #region Public members
        	[System.ComponentModel.Description("Заголовок объекта")]
        	[System.ComponentModel.Browsable(true)]
        	public string Caption { get; set; }
        	
        	[System.ComponentModel.Description("Заголовок списка")]
        	[System.ComponentModel.Browsable(true)]
        	public string CaptionPlural { get; set; }
        	
        	[System.ComponentModel.Description("Имя иконки")]
        	[System.ComponentModel.Browsable(true)]
        	public string Icon { get; set; }
        	
            /// <summary>
            /// Element names are compared as plain strings with no namespace, unlike
            /// Parser.ParseElement.
            /// </summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
            	if (e.Name == "Caption")
            	{
            		Caption = e.Value;
            		return true;
            	}
            	if (e.Name == "CaptionPlural")
            	{
            		CaptionPlural = e.Value;
            		return true;
            	}
            	if (e.Name == "Icon")
            	{
            		Icon = e.Value;
            		return true;
            	}
                return false;
            }
            
            public override bool LoadAttribute(string name, string value)
            {
                string subName = null;
                // Uses the same name.subName split and the same rejection of dotted names as
                // Parser.ParseAttribute.
                int dotIndex = name?.IndexOf('.') ?? -1;
                if (dotIndex >= 0)
                {
                    subName = name.Substring(dotIndex + 1);
                    name = name.Substring(0, dotIndex);
                }
                else subName = null;
                if (name == null) throw new ArgumentException("name");
                
            	switch (name)
            	{
            		case "Caption":
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			Caption = value; return true;
            		case "CaptionPlural":
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			CaptionPlural = value; return true;
            		case "Icon":
            			if (subName != null) throw new ArgumentException("Bad name: {0}", name);
            			Icon = value; return true;
            	}
                return false;
            }
            #endregion
            
            #region Protected members
            /// <summary>
            /// Base64 decoding happens inside the lambda, so it is deferred until the delegate is
            /// called and repeats on each call.
            /// </summary>
            protected override Metadata.Design.Icon GetIcon() => new Metadata.Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAcElEQVR4XqWTwQqAIBBER9nP81J9Z3Xx27xuEIXiBkO77zIgOPM8mFprigACAKUUeKi1QvBw7Cf+sG7LnRlBZG7tdLN+bm3l48JYSJ8n4BADAjUga9yALFGDPC2ZZGSzZJIVBJFR34O8n8JLUlVEuADU2zFBPCpgEQAAAABJRU5ErkJggg=="));
            #endregion
        }
        #endregion
    }
}
