/*
 * Defines a metadata header item: an id, six name strings and two child items, documentation and
 * UI. Items are immutable from outside and are made by the nested Builder, whose Build runs Setup,
 * constructs the item, copies each Property value into it and records that Property in ΞInfo, then
 * runs Validate, caching the result. Parser fills a Builder from XML child elements or dotted
 * attribute names and hands Doc and Ui to their own parsers and builders. Serializer writes back
 * only the attributes whose recorded info is Explicit, then the Doc and Ui elements. Designer
 * keeps an editable copy of the same fields, loaded from a separate XML element interface.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace Ragtime.Metadata
{
	#region Item
	[DataContract]
	public partial class MetadataHeader : Item,IHasName
	{
		/// <summary>
		/// Copies every field of the source into a new ownerless Builder and builds it with no
		/// owner, no collection and index 0. Doc and Ui are filled through Populate on the
		/// builder's existing child builders rather than being assigned, because the builder
		/// created them in its constructor.
		/// </summary>
		public static MetadataHeader Create( IMetadataObject source )
		{
			return new Builder( null, b =>
			{
				b.Id.Value = source.Id;
				b.Namespace.Value = source.Namespace;
				b.Class.Value = source.Class;
				b.Name.Value = source.Name;
				b.NameRu.Value = source.NameRu;
				b.NamePlural.Value = source.NamePlural;
				b.FullName.Value = source.FullName;
				b.Doc.Populate( source.Doc );
				b.Ui.Populate( source.Ui );
			} ).Build( null, null, 0 );
		}
		/// <summary>
		/// These backing fields are written only through the protected setters, which
		/// Builder.Populate calls once per built item.
		/// </summary>
		private Guid ΞId;
		private string ΞNamespace;
		private string ΞClass;
		private string ΞName;
		private string ΞNameRu;
		private string ΞNamePlural;
		private string ΞFullName;
		/// <summary>
		/// Holds one IPropertyInfo per simple property, stored by Populate from the builder's
		/// Property objects; the indexer reads it and Serializer checks its Explicit flag.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		/// <summary>
		/// Protected, so items come from Builder.Build, which passes the builder's key (its Name
		/// value) as the item key.
		/// </summary>
		protected MetadataHeader( Item owner, Ragtime.Metadata.Collection collection, string key, int index )
			: base( owner, collection, key, index )
		{
		}
		/// <summary>
		/// Идентификатор объект
		/// </summary>
		[DataMember]
		public Guid Id { get { return ΞId; } protected set { ΞId = value; } }
		/// <summary>
		/// Пространство имен
		/// </summary>
		[DataMember]
		public string Namespace { get { return ΞNamespace; } protected set { ΞNamespace = value; } }
		/// <summary>
		/// Класс
		/// </summary>
		[DataMember]
		public string Class { get { return ΞClass; } protected set { ΞClass = value; } }
		/// <summary>
		/// Имя
		/// </summary>
		[DataMember]
		public string Name { get { return ΞName; } protected set { ΞName = value; } }
		/// <summary>
		/// Имя по-русски
		/// </summary>
		[DataMember]
		public string NameRu { get { return ΞNameRu; } protected set { ΞNameRu = value; } }
		/// <summary>
		/// Имя во множественном числе
		/// </summary>
		[DataMember]
		public string NamePlural { get { return ΞNamePlural; } protected set { ΞNamePlural = value; } }
		/// <summary>
		/// Полное имя (с пространством имен и классом)
		/// </summary>
		[DataMember]
		public string FullName { get { return ΞFullName; } protected set { ΞFullName = value; } }
		/// <summary>
		/// Документация
		/// </summary>
		[DataMember]
		public Documentation Doc { get; protected set; }
		/// <summary>
		/// Doc and Ui are built by Populate with this item as their owner; GetChildItem exposes
		/// them by name.
		/// </summary>
		[DataMember]
		public MetadataUi Ui { get; protected set; }
		/// <summary>
		/// The selector is a lambda such as _ =&gt; _.Name; the matching info recorded at build
		/// time is returned, which is how Serializer asks whether a property was set explicitly.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<MetadataHeader,Object>> propertySelector] { get { return ΞInfo.Get<MetadataHeader>(propertySelector); } }
		/// <param name="owner">Владелец создаваемого элемента</param>
		public Builder Clone(ItemBuilder owner = null)
		{
			// With the default null owner the new builder has no owner.
			var b = new Builder(owner);
			// BasedOn records the item this builder was cloned from; only this Clone sets it.
			b.BasedOn = this;
			CopyTo(b);
			return b;
		}
		/// <param name="owner">Владелец создаваемого элемента</param>
		/// <param name="init">Инициализатор создаваемого элемента</param>
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			// init runs after the copy, so anything it assigns overrides the copied values.
			var b = Clone(owner);
			init(b);
			return b;
		}
		public void CopyTo(Builder value)
		{
			// Every value is assigned through the target Property's Value setter, the same path
			// Parser and Create use.
			value.Id.Value = Id;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.NameRu.Value = NameRu;
			value.NamePlural.Value = NamePlural;
			value.FullName.Value = FullName;
			// Doc and Ui copy into the target's existing child builders instead of replacing them,
			// so those builders keep the target as owner.
			Doc.CopyTo(value.Doc);
			Ui.CopyTo(value.Ui);
		}
		protected override Item GetChildItem( string name )
		{
			// The string switch is exact and case-sensitive: "Doc" and "Ui" resolve, anything
			// else, including "doc", returns null.
			switch (name)
			{
				case "Doc": return Doc;
				case "Ui": return Ui;
			}
			return null;
		}
		protected override Ragtime.Metadata.Collection GetChildCollection( string name )
		{
			// This item has no child collections, so every name yields null.
			return null;
		}
	}
	#endregion
	#region Builder
	public partial class MetadataHeader
	{
		/// <summary>
		/// Mutable counterpart of MetadataHeader: each scalar field is a Property wrapper, the
		/// children are nested builders, and one builder yields at most one item.
		/// </summary>
		public class Builder : ItemBuilder,IItemBuilder<Builder, MetadataHeader>
		{
			/// <summary>
			/// Идентификатор объект
			/// </summary>
			public Property<Guid> Id  { get; private set; } = new Property<Guid>("Id"); 
			/// <summary>
			/// Пространство имен
			/// </summary>
			public Property<string> Namespace  { get; private set; } = new Property<string>("Namespace"); 
			/// <summary>
			/// Класс
			/// </summary>
			public Property<string> Class  { get; private set; } = new Property<string>("Class"); 
			/// <summary>
			/// Имя
			/// </summary>
			public Property<string> Name  { get; private set; } = new Property<string>("Name"); 
			/// <summary>
			/// Имя по-русски
			/// </summary>
			public Property<string> NameRu  { get; private set; } = new Property<string>("NameRu"); 
			/// <summary>
			/// Имя во множественном числе
			/// </summary>
			public Property<string> NamePlural  { get; private set; } = new Property<string>("NamePlural"); 
			/// <summary>
			/// Полное имя (с пространством имен и классом)
			/// </summary>
			public Property<string> FullName  { get; private set; } = new Property<string>("FullName"); 
			/// <summary>
			/// Set by MetadataHeader.Clone to the source item; Builder.Clone and the constructors
			/// leave it null.
			/// </summary>
			public MetadataHeader BasedOn;
			/// <summary>
			/// Документация
			/// </summary>
			public Documentation.Builder Doc { get; private set; }
			public MetadataUi.Builder Ui { get; private set; }
			/// <summary>
			/// The child builders are created here with this builder as owner, so Doc and Ui are
			/// never null on a constructed builder.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner)
			{
                Doc = new Documentation.Builder(this);
                Ui = new MetadataUi.Builder(this);
			}
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				// init runs after the children exist, so it may fill b.Doc and b.Ui, as Create
				// does.
				init(this);
			}
			protected override string GetTitle() { return "MetadataHeader(" + Name.Value + ")"; }
			/// <summary>
			/// The key is the Name value, null if Name was never set; for Name "Order" the key is
			/// "Order" and the title "MetadataHeader(Order)".
			/// </summary>
			public override string GetKey() { return Name.Value; }
			/// <summary>
			/// Caches the built item so every Build call on this builder returns the same instance.
			/// </summary>
			MetadataHeader ΞResult;
			/// <param name="owner">Владелец создаваемого элемента</param>
			public MetadataHeader Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				// Only the first call builds; later calls ignore their owner, collection and index
				// and any builder changes made since, and return the cached item.
				if ( ΞResult == null )
				{
					// Setup runs before construction and Populate before Validate, so Validate
					// sees a fully filled item.
					Setup();
					ΞResult = new MetadataHeader(owner, collection, GetKey(), index);
					// Carries the builder's _Position over to the built item.
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}
			public void Populate(MetadataHeader result)
			{
				// Each value is assigned and then its Property is recorded in ΞInfo, so the item
				// keeps the builder's per-property state next to the value.
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.Namespace = Namespace.Value;
				result.ΞInfo.Set(Namespace);
				result.Class = Class.Value;
				result.ΞInfo.Set(Class);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.NameRu = NameRu.Value;
				result.ΞInfo.Set(NameRu);
				result.NamePlural = NamePlural.Value;
				result.ΞInfo.Set(NamePlural);
				result.FullName = FullName.Value;
				result.ΞInfo.Set(FullName);
				// The children are built with the new item as owner, no collection and
				// Int32.MinValue as index.
				result.Doc = Doc.Build(result, null, Int32.MinValue);
				result.Ui = Ui.Build(result, null, Int32.MinValue);
			}
			/// <summary>
			/// Guards Setup so this builder and its child builders are set up once even if Setup is
			/// called again directly.
			/// </summary>
			private bool ΞSetUp = false;
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;
				Doc.Setup();
				Ui.Setup();
			}
			/// <summary>
			/// Guards Validate so it runs once per builder; apart from setting this flag it does no
			/// checks of its own.
			/// </summary>
			private bool ΞValidated = false;
			public void Validate(MetadataHeader value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
			}
			/// <param name="owner">Владелец создаваемого элемента</param>
			public Builder Clone(ItemBuilder owner = null)
			{
				// Unlike MetadataHeader.Clone, a null owner defaults to this builder, and BasedOn
				// is not carried over.
				var b = new Builder(owner ?? this);
				CopyTo(b);
				return b;
			}
			public void CopyTo(Builder to)
			{
				// Each Property copies into the matching Property of the target, and the child
				// builders copy into the target's child builders.
				Id.CopyTo(to.Id);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NameRu.CopyTo(to.NameRu);
				NamePlural.CopyTo(to.NamePlural);
				FullName.CopyTo(to.FullName);
				Doc.CopyTo(to.Doc);
				Ui.CopyTo(to.Ui);
			}
			public void Refine(Builder by)
			{
				// Each Property refines itself by the matching Property of the given builder,
				// field by field, and the child builders do the same with their counterparts.
				Id.Refine(by.Id);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				NameRu.Refine(by.NameRu);
				NamePlural.Refine(by.NamePlural);
				FullName.Refine(by.FullName);
				Doc.Refine(by.Doc);
				Ui.Refine(by.Ui);
			}
		}
	}
	#endregion
	#region Collection
	public partial class MetadataHeader
	{
		public partial class Collection : Ragtime.Metadata.Collection<MetadataHeader>
		{
			/// <summary>
			/// Builds a MetadataHeader collection; Setup and Validate only delegate to the base
			/// class.
			/// </summary>
			public class Builder : CollectionBuilder<MetadataHeader.Builder, MetadataHeader>
			{
				public Builder(ItemBuilder owner,string name) : base(owner,name)
				{
				}
				public override void Setup()
				{
					base.Setup();
				}
				public override void Validate(Ragtime.Metadata.Collection<MetadataHeader> value)
				{
					base.Validate(value);
				}
				public MetadataHeader.Collection Build(Item owner)
				{
					// The collection receives this builder and the owner item.
					return new MetadataHeader.Collection(owner,this);
				}
			}
			private Collection(Item owner,Builder builder) : base(owner,builder) { }
			public void CopyTo( Builder value )
			{
				// Clones are owned by the owner of the target collection builder, not by the
				// collection builder itself.
				var b = value.GetOwner();
				// Each item is cloned through MetadataHeader.Clone, so every clone's builder has
				// BasedOn set to its source item.
				foreach( var e in this ) value.Add( e.Clone( b ) );
			}
		}
	}
	#endregion
	#region Parser
	public partial class MetadataHeader
	{
		public partial class Parser : Ragtime.Metadata.Parser<MetadataHeader.Builder>
		{
			/// <summary>
			/// Parses into a new builder that has no owner.
			/// </summary>
			public Parser()
				: this(null, null)
			{
			}
			/// <summary>
			/// A null target makes the parser create its own builder under the given owner.
			/// </summary>
			public Parser(MetadataHeader.Builder target, ItemBuilder owner)
				: base(target ?? new MetadataHeader.Builder(owner))
			{
			}
			public override bool ParseElement( XElement value, XElement e )
			{
				// Child names are matched in the parent's XML namespace: under <Header xmlns="X">,
				// only X:Name sets Name, and an unqualified Name element does not match.
				var ns = value.Name.Namespace;
				if ( e.Name == ns + "Id" )
				{
					// The element text is converted by ParseGuid from the base parser.
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				if ( e.Name == ns + "Namespace" )
				{
					_Target.Namespace.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "Class" )
				{
					_Target.Class.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "Name" )
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "NameRu" )
				{
					_Target.NameRu.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "NamePlural" )
				{
					_Target.NamePlural.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "FullName" )
				{
					_Target.FullName.Value = e.Value;
					return true;
				}
				if ( e.Name == ns + "Doc" )
				{
					// Doc and Ui are parsed into the target's existing child builders with the
					// target as owner, so repeated elements keep filling the same child builders.
					new Metadata.Documentation.Parser(_Target.Doc,_Target).Parse(e);
					return true;
				}
				if ( e.Name == ns + "Ui" )
				{
					new Metadata.MetadataUi.Parser(_Target.Ui,_Target).Parse(e);
					return true;
				}
				// False tells the caller that this element was not handled here.
				return false;
			}
			public override bool ParseAttribute( string name, string value )
			{
				string subName = null;
				// A null name gives index -1 and is rejected below; otherwise the name splits at
				// the first dot, so "Doc.Summary" becomes "Doc" plus "Summary" and "Ui.A.B"
				// becomes "Ui" plus "A.B".
				var index = name?.IndexOf( '.' ) ?? -1;
				if (index >= 0)
				{
					subName = name.Substring(index + 1);
					name = name.Substring(0, index);
				}
				else subName = null;
				if ( name == null ) throw new ArgumentException("name");
				if ( name == "Id" )
				{
					// Scalar properties take no sub-name, so "Id.X" throws ArgumentException.
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				if ( name == "Namespace" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				if ( name == "Class" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				if ( name == "Name" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				if ( name == "NameRu" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NameRu.Value = value;
					return true;
				}
				if ( name == "NamePlural" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
					return true;
				}
				if ( name == "FullName" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.FullName.Value = value;
					return true;
				}
				if ( name == "Doc" )
				{
					// Doc and Ui forward the remainder after the dot to their own parsers, which
					// write into the target's child builders.
					new Metadata.Documentation.Parser(_Target.Doc,_Target).ParseAttribute(subName,value);
					return true;
				}
				if ( name == "Ui" )
				{
					new Metadata.MetadataUi.Parser(_Target.Ui,_Target).ParseAttribute(subName,value);
					return true;
				}
				// False tells the caller the attribute name is not one of this item's properties.
				return false;
			}
		}
	}
	#endregion
	#region Serializer
    public partial class MetadataHeader
    {
        public partial class Serializer : ISerializer<MetadataHeader>
        {
            /// <summary>
            /// The element is named by the caller; attributes are written before child elements
            /// because XmlWriter does not accept attributes after element content has started.
            /// </summary>
            public void Serialize(string name, MetadataHeader value, System.Xml.XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value,w);
                SerializeElements(value,w);
                w.WriteEndElement();
            }
            protected void SerializeAttributes(MetadataHeader value, System.Xml.XmlWriter w)
            {
                // Only properties whose recorded info is Explicit are written; the Guid is
                // formatted with XmlConvert.
                if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", System.Xml.XmlConvert.ToString(value.Id));
                if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
                if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
                if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
                if (value[_ => _.NameRu].Explicit) w.WriteAttributeString("NameRu", value.NameRu);
                if (value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
                if (value[_ => _.FullName].Explicit) w.WriteAttributeString("FullName", value.FullName);
            }
            protected void SerializeElements(MetadataHeader value, System.Xml.XmlWriter w)
            {
                // Doc and Ui are written as child elements every time, whether or not anything in
                // them was set.
                new Documentation.Serializer().Serialize("Doc",value.Doc,w);
                new MetadataUi.Serializer().Serialize("Ui",value.Ui,w);
            }
        }
	}
	#endregion
	#region Design
	public partial class MetadataHeader
	{
		public partial class Designer : Ragtime.Metadata.Design.DesignerBase
		{
			/// <summary>
			/// Editors for the child items, captioned with their element names.
			/// </summary>
			private Metadata.Documentation.Designer ΞDoc = new Metadata.Documentation.Designer( "Doc" );
			private Metadata.MetadataUi.Designer ΞUi = new Metadata.MetadataUi.Designer( "Ui" );
			public Designer()
				: this(null)
			{
            }
			/// <summary>
			/// Registers the child editors in the order Doc, Ui.
			/// </summary>
			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞDoc);
				_Children.Add(ΞUi);
			}
			/// <summary>
			/// Идентификатор объект
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Идентификатор объект")]
			public Guid Id { get; set; }
			/// <summary>
			/// Пространство имен
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Пространство имен")]
			public string Namespace { get; set; }
			/// <summary>
			/// Класс
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Класс")]
			public string Class { get; set; }
			/// <summary>
			/// Имя
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Имя")]
			public string Name { get; set; }
			/// <summary>
			/// Имя по-русски
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Имя по-русски")]
			public string NameRu { get; set; }
			/// <summary>
			/// Имя во множественном числе
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Имя во множественном числе")]
			public string NamePlural { get; set; }
			/// <summary>
			/// Полное имя (с пространством имен и классом)
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description( "Полное имя (с пространством имен и классом)")]
			public string FullName { get; set; }
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				// Unlike Parser.ParseElement, names are compared as plain strings with no
				// namespace.
				if ( e.Name == "Id" )
				{
					// Uses the same Guid parsing as the XML parser.
					Id = Parser.ParseGuid(e.Value);
					return true;
				}
				if ( e.Name == "Namespace" )
				{
					Namespace = e.Value;
					return true;
				}
				if ( e.Name == "Class" )
				{
					Class = e.Value;
					return true;
				}
				if ( e.Name == "Name" )
				{
					Name = e.Value;
					return true;
				}
				if ( e.Name == "NameRu" )
				{
					NameRu = e.Value;
					return true;
				}
				if ( e.Name == "NamePlural" )
				{
					NamePlural = e.Value;
					return true;
				}
				if ( e.Name == "FullName" )
				{
					FullName = e.Value;
					return true;
				}
				if ( e.Name == "Doc" )
				{
					// Child elements are loaded into the existing child editors.
					ΞDoc.Load(e);
					return true;
				}
				if ( e.Name == "Ui" )
				{
					ΞUi.Load(e);
					return true;
				}
				return false;
			}
			public override bool LoadAttribute( string name, string value )
			{
				string subName = null;
				// Splits at the first dot the same way as Parser.ParseAttribute; scalar names with
				// a sub-name throw, and Doc and Ui forward the remainder to their editors.
				var index = name?.IndexOf( '.' ) ?? -1;
				if (index >= 0)
				{
					subName = name.Substring(index + 1);
					name = name.Substring(0, index);
				}
				else subName = null;
				if ( name == null ) throw new ArgumentException("name");
				if ( name == "Id" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						Id = Parser.ParseGuid(value);
					return true;
				}
				if ( name == "Namespace" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						Namespace = value;
					return true;
				}
				if ( name == "Class" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						Class = value;
					return true;
				}
				if ( name == "Name" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						Name = value;
					return true;
				}
				if ( name == "NameRu" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						NameRu = value;
					return true;
				}
				if ( name == "NamePlural" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						NamePlural = value;
					return true;
				}
				if ( name == "FullName" )
				{
					if (subName != null) throw new ArgumentException("Bad name: {0}", name);
						FullName = value;
					return true;
				}
				if ( name == "Doc" )
				{
					ΞDoc.LoadAttribute( subName, value );
					return true;
				}
				if ( name == "Ui" )
				{
					ΞUi.LoadAttribute( subName, value );
					return true;
				}
				// False tells the caller the attribute name is not one of this item's properties.
				return false;
			}
		}
	}
	#endregion
}
