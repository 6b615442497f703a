/*
 * Defines a metadata UI item that adds one setting, DeleteSemantics, to MetadataUi, plus its
 * builder, collection, XML parser, serializer and designer. Values are gathered in a Builder, by
 * hand, by Parser or by cloning a built item. Build creates the item once, after Setup has given
 * DeleteSemantics its default of Kill. Serializer writes the setting only when it was set
 * explicitly, and Designer edits the same setting with the same default.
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
	/// Read-only from outside: the single setting has a protected setter and instances come from
	/// RefObjectUi.Builder.Build.
	/// </summary>
	[DataContract]
	public class RefObjectUi : MetadataUi
	{
        protected RefObjectUi(
            Item owner,
            Ragtime.Metadata.Collection collection,
            string key,
            int index
        ) : base(owner, collection, key, index) { }
        
        [DataMember]
        public DeleteSemantics DeleteSemantics { get => this.ΞDeleteSemantics; protected set => this.ΞDeleteSemantics = value; }
        private DeleteSemantics ΞDeleteSemantics;
        
        /// <summary>
        /// Property metadata lookup by lambda; Serializer reads its Explicit flag.
        /// </summary>
        public IPropertyInfo this[Expression<Func<RefObjectUi, object>> propertySelector] => ΞInfo.Get(propertySelector);
        
		/// <summary>
		/// Returns an editable builder whose BasedOn is this item and whose DeleteSemantics equals
		/// the current value.
		/// </summary>
		public RefObjectUi.Builder Clone(ItemBuilder owner = null)
		{
		    var result = new RefObjectUi.Builder(owner);
		    result.BasedOn = this;
		    this.CopyTo(result);
		    return result;
		}
		
		public RefObjectUi.Builder Clone(ItemBuilder owner, Action<RefObjectUi.Builder> init)
		{
		    var result = this.Clone(owner);
		    init(result);
		    return result;
        }
        
        /// <summary>
        /// Copies base values, then assigns DeleteSemantics to the builder property's Value.
        /// </summary>
        public void CopyTo(RefObjectUi.Builder value)
        {
            base.CopyTo(value);
            value.DeleteSemantics.Value = this.DeleteSemantics;
        }

        /// <summary>
        /// No named child items or collections exist; both lookups return null for every name.
        /// </summary>
        protected override Item GetChildItem(string name)
        {
            Item result;
            result = null;
            return result;
        }

        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            return null;
        }
        
        /// <summary>
        /// Mutable counterpart of RefObjectUi; DeleteSemantics is held as a Property named
        /// "DeleteSemantics".
        /// </summary>
        public class Builder : MetadataUi.Builder, IItemBuilder<RefObjectUi.Builder, RefObjectUi>
        {
            private RefObjectUi ΞResult;
            public Property<DeleteSemantics> DeleteSemantics { get; private set; } = new Property<DeleteSemantics>("DeleteSemantics");

            public Builder(ItemBuilder owner) : base(owner) { }
            
            public Builder(ItemBuilder owner, Action<RefObjectUi.Builder> init) : this(owner) { init(this); }
            
            public new RefObjectUi BasedOn
            {
                get { return base.BasedOn as RefObjectUi; }
                set { base.BasedOn = value; }
            }
            
            protected override string GetTitle() => "RefObjectUi";
            
            /// <summary>
            /// Creates and caches the item once: Setup, construct with this builder's key, copy
            /// _Position, Populate, Validate. Later calls return the cached item unchanged.
            /// </summary>
            public RefObjectUi Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if (this.ΞResult == null)
                {
                    this.Setup();
                    this.ΞResult = new RefObjectUi(owner, collection, this.GetKey(), index);
                    this.ΞResult._Position = this._Position;
                    this.Populate(this.ΞResult);
                    this.Validate(this.ΞResult);
                }
                return this.ΞResult;
            }
            
            /// <summary>
            /// Copies base values, then DeleteSemantics, and registers the Property with the item's
            /// ΞInfo for the indexer.
            /// </summary>
            public void Populate(RefObjectUi result)
            {
                base.Populate(result);
                result.DeleteSemantics = this.DeleteSemantics.Value;
result.ΞInfo.Set(DeleteSemantics);
            }

            private bool ΞSetUp = false;
            /// <summary>
            /// Runs once per builder. It sets the default to Kill after base.Setup, and Build calls
            /// Setup first, so an item built without an explicit value gets Kill through the
            /// Property's default.
            /// </summary>
            public void Setup()
            {
                if(ΞSetUp) return;
                ΞSetUp = true;
base.Setup();
this.DeleteSemantics.DefaultValue = Ragtime.Metadata.DeleteSemantics.Kill;
            }
            
            private bool ΞValidated = false;
            public void Validate(RefObjectUi value)
            {
                if(ΞValidated) return;
                ΞValidated = true;
base.Validate(value);
            }
            
            /// <summary>
            /// When no owner is given, this builder becomes the owner of the copy.
            /// </summary>
            public RefObjectUi.Builder Clone(ItemBuilder owner = null)
            {
                var result = new RefObjectUi.Builder(owner ?? this);
                this.CopyTo(result);
                return result;
            }
            
            public void CopyTo(RefObjectUi.Builder to)
            {
                base.CopyTo(to);
                this.DeleteSemantics.CopyTo(to.DeleteSemantics);
            }

            /// <summary>
            /// Refines base properties first, then DeleteSemantics with the matching Property of
            /// by.
            /// </summary>
            public void Refine(RefObjectUi.Builder by)
            {
base.Refine(by);
                this.DeleteSemantics.Refine(by.DeleteSemantics);
            }

        }
        
        /// <summary>
        /// Built collection; CopyTo clones each item under the target builder's owner and adds it.
        /// </summary>
        public class Collection : Ragtime.Metadata.Collection<RefObjectUi>
		{
		    private Collection(Item owner, RefObjectUi.Collection.Builder builder) : base(owner, builder) { }
		    
		    public void CopyTo(RefObjectUi.Collection.Builder value)
		    {
		        var owner = value.GetOwner();
		        foreach (var v in this) value.Add(v.Clone(owner));
		    }
		    
		    /// <summary>
		    /// Unlike the Parameter collection builder, this one keeps the base IsUnique.
		    /// </summary>
		    public new class Builder : CollectionBuilder<RefObjectUi.Builder, RefObjectUi>
			{
			    public Builder(ItemBuilder owner, string name) : base(owner, name) { }

                public override void Setup()
                {
                    base.Setup();
                }
                
				public override void Validate(Ragtime.Metadata.Collection<RefObjectUi> value)
				{
				    base.Validate(value);
				}
				
				/// <summary>
				/// Creates a new collection on every call.
				/// </summary>
				public new RefObjectUi.Collection Build(Item owner)
				{
				    return new RefObjectUi.Collection(owner, this);
				}
			}
		}
		
        /// <summary>
        /// Reads a RefObjectUi.Builder from LINQ to XML, letting a MetadataUi.Parser on the same
        /// builder try each node first.
        /// </summary>
        public class Parser : Parser<RefObjectUi.Builder>
        {
            MetadataUi.Parser _Base;

            public Parser() : this(null, null) { }
            public Parser(RefObjectUi.Builder target, ItemBuilder owner) : base(target ?? new RefObjectUi.Builder(owner))
            {
                this._Base = new MetadataUi.Parser(this._Target, owner);
            }
            
            /// <summary>
            /// A DeleteSemantics child in the parent's namespace is read as the enum through
            /// ParseEnum; other names return false.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                if (this._Base.ParseElement(value, e)) return true;
                else
                {
                var ns = value.Name.Namespace;
                if (e.Name == ns + "DeleteSemantics")
                {
                    _Target.DeleteSemantics.Value = ParseEnum<DeleteSemantics>(e.Value);
                    return true;
                    }
                else return false;
                }
            }
            
            /// <summary>
            /// "DeleteSemantics" is the only name taken here; a dotted form such as
            /// "DeleteSemantics.X" throws ArgumentException, as does a null name the base parser
            /// leaves.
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
                    if (name == "DeleteSemantics")
                    {
                    if (child != null) throw new ArgumentException($"Bad name: {name}");
                    _Target.DeleteSemantics.Value = ParseEnum<DeleteSemantics>(value);
                    return true;
                    }
                    else return false;
                }
            }
        }
        
        /// <summary>
        /// Writes one element with attributes before child elements, as XmlWriter requires.
        /// </summary>
        public class Serializer : MetadataUi.Serializer, ISerializer<RefObjectUi>
        {
            public void Serialize(string name, RefObjectUi value, XmlWriter w)
            {
                w.WriteStartElement(name);
                this.SerializeAttributes(value, w);this.SerializeElements(value, w);
                w.WriteEndElement();
            }
            
            protected void SerializeAttributes(RefObjectUi value, XmlWriter w)
            {
                // Written only when set explicitly, as the enum member's ToString text, which is
                // the form ParseEnum reads back.
                base.SerializeAttributes(value, w);if (value[_ => _.DeleteSemantics].Explicit) w.WriteAttributeString("DeleteSemantics", value.DeleteSemantics.ToString());
            }
            
            protected void SerializeElements(RefObjectUi value, XmlWriter w)
            {
                base.SerializeElements(value, w);
            }
            
        }
        
        /// <summary>
        /// Editor-side view with a plain DeleteSemantics property; it overrides no icon, so the
        /// base designer decides that.
        /// </summary>
        public class Designer : MetadataUi.Designer
        {
            
            public Designer() : this(null) { }
            
            public Designer(string caption)
            {
                _Caption = caption;
            }

            
            /// <summary>
            /// Kill is set both as the initializer and in the DefaultValue attribute, matching the
            /// default the Builder applies in Setup.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
[System.ComponentModel.Description("Смысл команды 'Удалить'")][System.ComponentModel.DefaultValue("Ragtime.Metadata.DeleteSemantics.Kill")]
public DeleteSemantics DeleteSemantics { get; set; } = Ragtime.Metadata.DeleteSemantics.Kill;

            /// <summary>
            /// Matches the element by plain name, with no namespace, and parses it with the static
            /// ParseEnum of the Parser base class.
            /// </summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                if (base.LoadElement(value, e)) return true;
                else if (e.Name == "DeleteSemantics")
                {
                    DeleteSemantics = Ragtime.Metadata.Parser<RefObjectUi.Builder>.ParseEnum<DeleteSemantics>(e.Value);
                    return true;
                    }
                else return false;
            }
            
            /// <summary>
            /// Same dotted-name rule as Parser.ParseAttribute: a child part throws, and unknown
            /// names return false.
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
                    if (name == "DeleteSemantics")
                    {
                        if (child != null) throw new System.ArgumentException($"Bad name: {name}");
                        DeleteSemantics = Ragtime.Metadata.Parser<RefObjectUi.Builder>.ParseEnum<DeleteSemantics>(value);
                        return true;
                    }
                    else return false;
                }
            }
            
        }
		
	}
}
