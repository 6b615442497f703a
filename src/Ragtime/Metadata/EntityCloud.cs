/*
 * Describes an entity cloud as read-only metadata and moves it between XML, a mutable builder, the
 * built object and a designer tree. A Parser reads XML elements and attributes into an
 * EntityCloud.Builder. The builder's Build runs Setup to register defaults, then creates the
 * object, Populate copies the values, and Validate checks them; the result is cached, so later
 * Build calls return the same instance. The Serializer writes the object back to XML, emitting
 * scalar attributes only where PropertyInfo marks them explicit. The Designer reads the same XML
 * shape into editable properties and child designers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

using static Ragtime.Utils;


namespace Ragtime.Metadata
{

[DataContract]
public partial
class EntityCloud
	: Item
	, IMetadataObject
	, IMetadataObjectBase
	, IHasType
	, IHasId
	, IHasName
{
	/// <summary>
	/// Cached XML form of this object, filled lazily by AsXmlBytes or set from the source element
	/// when built through IMetadataObjectBuilder.
	/// </summary>
	private byte [] ΞAsXmlBytes;
	/// <summary>
	/// Set only through IHasType.SetType; EntityType throws while it is still null.
	/// </summary>
	private Type ΞEntityType;

	private Guid ΞId;
	private string ΞDbName;
	private string ΞNamespace;
	private string ΞClass;
	private string ΞName;
	private string ΞNamePlural;
	private string ΞGroup;
	private bool ΞInternal;
	private string ΞSeedType;

	public IEnumerable<FieldBase> GetFields
		( bool @base
		, bool children
		, bool aux
		)
	{
		yield break;
	}

	/// <summary>
	/// Per-property records filled by Builder.Populate and read through the indexer; the Serializer
	/// uses their Explicit flag.
	/// </summary>
	protected PropertyInfo ΞInfo
		= new PropertyInfo();

	protected
	EntityCloud
		( Item owner
		, Metadata.Collection collection
		, string key
		, int index
		)
	:	base(owner, collection, key, index)
	{
	}

	string IMetadataObjectBase.FileName { get; set; }

	string IMetadataObjectBase.MetadataTypeName
	{
		get{ return GetType().Name; }
	}

	string IMetadataObject.NameRu { get{ return Name; } }

	/// <summary>
	/// With no metadata owner the name is Namespace, then Class when set, then Name, joined by
	/// dots, for example "App.Sales.Order". With an owner, the owner's full name is prefixed
	/// instead.
	/// </summary>
	[DataMember]
	public string FullName
	{ get
		{
			var owner = GetOwner() as IMetadataObject;
			if (owner == null)
				return Namespace
					+ Class.IfAssigned
						( "." + Class
						, ""
						)
					+ "." + Name;
			else
				return owner.FullName + "." + Name;
		}
	}

	/// <summary>
	/// Uses '+' before Name in nested-type style, for example Namespace "App", Class "Sales", Name
	/// "Order" gives "App.Sales+Order"; under an owner it is the owner's EntityType followed by
	/// "+Order".
	/// </summary>
	public string EntityTypeName
	{ get
		{ var owner = GetOwner() as IMetadataObject;
			if (owner == null)
				return Namespace + Class.IfAssigned("." + Class + "+", ".") + Name;
			else
				return owner.EntityType + "+" + Name;
		}
	}

	/// <summary>
	/// Serialized on first access with this type's Serializer, under an element named after the
	/// runtime type, then reused. If the builder already stored the source XML, that is returned
	/// instead.
	/// </summary>
	byte [] IMetadataObject.AsXmlBytes
	{ get
		{ if (ΞAsXmlBytes == null)
				ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
			return ΞAsXmlBytes;
		}
	}

	IMetadataObject IMetadataObject.Owner { get { return GetOwner() as IMetadataObject; } }

	IMetadataUi IMetadataObject.Ui { get { return Ui; } }
	IMetadataUiBase IMetadataObjectBase.Ui { get { return Ui; } }
	IDocumentation IMetadataObject.Doc { get { return Doc; } }
	IDocumentationBase IMetadataObjectBase.Doc { get { return Doc; } }

	MetadataHeader IMetadataObject.GetHeader()
	{
		return MetadataHeader.Create(this);
	}



	public bool Draft
	{ get{ return MetadataObject.IsDraft(this); } }

	public bool HasClass
	{ get{ return Class.IsNotNullOrEmpty(); } }

	public Type EntityType
	{ get
		{
			// Fails with the object's path in the message when SetType has not run yet.
			OperationError.ThrowIf
				( ΞEntityType == null
				, "EA077A37365B"
				, () => GetPath() + ": EntityType не установлен"
				);
			return ΞEntityType;
		}
	}

	void IHasType.SetType(TypeInfo value)
	{ ΞEntityType = value.Type;
	}

	[DataMember]
	public Guid Id
	{ get { return ΞId; }
		protected set { ΞId = value; }
	}

	[DataMember]
	public string DbName
	{ get { return ΞDbName; }
		protected set { ΞDbName = value; }
	}

	[DataMember]
	public string Namespace
	{ get { return ΞNamespace; }
		protected set { ΞNamespace = value; }
	}

	[DataMember]
	public string Class
	{ get { return ΞClass; }
		protected set { ΞClass = value; }
	}

	[DataMember]
	public string Name
	{ get { return ΞName; }
		protected set { ΞName = value; }
	}

	[DataMember]
	public string NamePlural
	{ get { return ΞNamePlural; }
		protected set { ΞNamePlural = value; }
	}

	[DataMember]
	public string Group
	{ get { return ΞGroup; }
		protected set { ΞGroup = value; }
	}

	[DataMember]
	public MetadataUi Ui
	{ get; protected set;
	}

	[DataMember]
	public Documentation Doc
	{ get; protected set;
	}

	[DataMember]
	public bool Internal
	{ get { return ΞInternal; }
		protected set { ΞInternal = value; }
	}

	[DataMember]
	public string SeedType
	{ get { return ΞSeedType; }
		protected set { ΞSeedType = value; }
	}

	[DataMember]
	public CloudPart.Collection Parts
	{ get; private set;
	}

	/// <summary>
	/// Looks up the record for the selected property, for example value[_ =&gt; _.Name]; only
	/// properties that Populate registered have entries.
	/// </summary>
	public IPropertyInfo this[Expression<Func<EntityCloud, object>> propertySelector]
	{ get{ return ΞInfo.Get(propertySelector); }
	}



	/// <summary>
	/// The new builder records this object in BasedOn and receives a copy of every value, including
	/// Ui, Doc and Parts.
	/// </summary>
	public Builder Clone(ItemBuilder owner = null)
	{
		var target = new Builder(owner) { BasedOn = this };
		CopyTo(target);
		return target;
	}

	/// <summary>
	/// The init callback runs after copying, so it can override any copied value.
	/// </summary>
	public Builder Clone(ItemBuilder owner, Action<Builder> init)
	{
		var target = Clone(owner);
		init(target);
		return target;
	}

	public void CopyTo(Builder value)
	{ value.Id.Value = Id;
		value.DbName.Value = DbName;
		value.Namespace.Value = Namespace;
		value.Class.Value = Class;
		value.Name.Value = Name;
		value.NamePlural.Value = NamePlural;
		value.Group.Value = Group;
		Ui.CopyTo(value.Ui);
		Doc.CopyTo(value.Doc);
		value.Internal.Value = Internal;
		value.SeedType.Value = SeedType;
		Parts.CopyTo(value.Parts);
	}

	/// <summary>
	/// Resolves child items by name for the base Item; only "Ui" and "Doc" are known, and any other
	/// name gives null.
	/// </summary>
	protected override Item GetChildItem(string name)
	{ switch (name)
		{ case "Ui": return Ui;
			case "Doc": return Doc;
			default: return default(Item);
		}
	}

	/// <summary>
	/// "Parts" is the only child collection; other names give null.
	/// </summary>
	protected override Metadata.Collection GetChildCollection(string name)
	{ switch (name)
		{ case "Parts": return Parts;
			default: return null;
		}
	}

} // class EntityCloud



public partial
class EntityCloud
{ // Builder

/// <summary>
/// Collects values in Property wrappers, fills in defaults, and turns them into a single
/// EntityCloud instance.
/// </summary>
public
	class
	Builder
	: ItemBuilder
	, IItemBuilder<Builder, EntityCloud>
	, IMetadataObjectBuilder
	, IBuilder
	{ // EntityCloud.Builder

		/// <summary>
		/// Set by EntityCloud.Clone to the object the builder was copied from.
		/// </summary>
		public EntityCloud BasedOn;

		/// <summary>
		/// Holds the built object so that every call to Build returns the same instance.
		/// </summary>
		private EntityCloud ΞResult;
		/// <summary>
		/// Guards so that Setup registers defaults only once.
		/// </summary>
		private bool ΞSetUp;
		/// <summary>
		/// Guards so that Validate checks only once.
		/// </summary>
		private bool ΞValidated;

		public Property<Guid> Id { get; private set; }
			= new Property<Guid>(nameof(EntityCloud.Id));

		public Property<string>
			DbName { get; private set; }
			= new Property<string>(nameof(EntityCloud.DbName));

		public Property<string>
			Namespace { get; private set; }
			= new Property<string>(nameof(EntityCloud.Namespace));

		public Property<string> Class { get; private set; }
			= new Property<string>(nameof(EntityCloud.Class));

		public Property<string> Name { get; private set; }
			= new Property<string>(nameof(EntityCloud.Name));

		public Property<string> NamePlural { get; private set; }
			= new Property<string>(nameof(EntityCloud.NamePlural));

		public Property<string> Group { get; private set; }
			= new Property<string>(nameof(EntityCloud.Group));

		public MetadataUi.Builder Ui { get; private set; }

		public Documentation.Builder Doc { get; private set; }

		public Property<bool> Internal { get; private set; }
			= new Property<bool>(nameof(EntityCloud.Internal));

		public Property<string>
			SeedType { get; private set; }
			= new Property<string>(nameof(EntityCloud.SeedType));


		public CloudPart.Collection.Builder
			Parts { get; private set; }

		/// <summary>
		/// Ui, Doc and Parts get child builders owned by this builder, so their values belong to
		/// this object's tree.
		/// </summary>
		public
		Builder
			( ItemBuilder owner
			)
		: base(owner)
		{ Ui = new MetadataUi.Builder(this);
			Doc = new Documentation.Builder(this);
			Parts = new CloudPart.Collection.Builder(this, "Parts");
		}

		/// <summary>
		/// Runs init after the child builders exist, so init may set nested values such as Ui or
		/// Parts.
		/// </summary>
		public
		Builder
			( ItemBuilder owner
			, Action<Builder> init
			)
		: this(owner)
		{ init(this);
		}

		protected override string GetTitle()
		{ return "EntityCloud(" + Name.Value + ")";
		}

		public override string GetKey()
		{ return Name.Value;
		}

		/// <summary>
		/// The arguments are used only on the first call; after that the cached result is returned
		/// unchanged. Setup comes first so that defaults are registered before Populate reads the
		/// values, and Validate runs last on the filled object.
		/// </summary>
		public EntityCloud Build(Item owner, Metadata.Collection collection, int index)
		{
			if (ΞResult == null)
			{
				Setup();

				ΞResult = new EntityCloud(owner, collection, GetKey(), index);
				ΞResult._Position = this._Position;
				Populate(ΞResult);

				Validate(ΞResult);
			}

			return ΞResult;
		}

		/// <summary>
		/// Builds a standalone object with no owner or collection and index int.MinValue. It keeps
		/// the source XML bytes so that AsXmlBytes returns them without serializing again.
		/// </summary>
		IMetadataObject IMetadataObjectBuilder.Build(XElement source)
		{ var result = Build(null, null, int.MinValue);
			if (source != null)
				result.ΞAsXmlBytes = source.SaveToBytes();
			return result;
		}

		IMetadataObjectBase IBuilder.Build(XElement source)
		{
			return ((IMetadataObjectBuilder)this).Build(source);
		}

		/// <summary>
		/// Each scalar is copied and its Property is recorded in ΞInfo for the Serializer. Ui and
		/// Doc are built with null collections and index int.MinValue, and Parts is built under the
		/// new object.
		/// </summary>
		public void Populate(EntityCloud result)
		{ result.Id = Id.Value; result.ΞInfo.Set(Id);
			result.DbName = DbName.Value; result.ΞInfo.Set(DbName);
			result.Namespace = Namespace.Value; result.ΞInfo.Set(Namespace);
			result.Class = Class.Value; result.ΞInfo.Set(Class);
			result.Name = Name.Value; result.ΞInfo.Set(Name);
			result.NamePlural = NamePlural.Value; result.ΞInfo.Set(NamePlural);
			result.Group = Group.Value; result.ΞInfo.Set(Group);
			result.Ui = Ui.Build(result, null, int.MinValue);
			result.Doc = Doc.Build(result, null, int.MinValue);
			result.Internal = Internal.Value; result.ΞInfo.Set(Internal);
			result.SeedType = SeedType.Value; result.ΞInfo.Set(SeedType);
			result.Parts = Parts.Build(result);
		}

		/// <summary>
		/// Child builders are set up before the defaults below, which read their values when
		/// evaluated.
		/// </summary>
		public void Setup()
		{
			if (ΞSetUp)
				return;
			ΞSetUp = true;


			Ui.Setup();
			Doc.Setup();
			Parts.Setup();

			// Plural defaults to Name plus 's', so Name "Order" gives "Orders".
			NamePlural.GetDefaultValue = p => Name.Value + 's';
			// The caption default is chosen by Utils.OneOf from the documentation summary and the
			// name.
			Ui.Caption.GetDefaultValue = p => Ragtime.Utils.OneOf(new[] { Doc.Summary.Value, Name.Value });
			DbName.DefaultValue = "Main";
			// The plural caption falls back to the caption, which may itself be a default.
			Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;

			// Runs after the shared defaults so it can add more, here the icon.
			DoSetup();
		}

		/// <summary>
		/// Requires Name, NamePlural and Namespace, and requires Name and NamePlural to differ. If
		/// NamePlural is set explicitly to "Series" and Name is also "Series", validation fails;
		/// the default "Seriess" would pass.
		/// </summary>
		public void Validate(EntityCloud value)
		{
			if (ΞValidated)
				return;
			ΞValidated = true;

			MustBeAssigned(value.Name, Name);
			MustBeAssigned(value.NamePlural, NamePlural);
			MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
			MustBeAssigned(value.Namespace, Namespace);

			DoValidate(value);
		}

		/// <summary>
		/// Without an owner, the copy is owned by this builder.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var target = new Builder(owner ?? this);
			CopyTo(target);
			return target;
		}

		public void CopyTo(Builder to)
		{ Id.CopyTo(to.Id);
			DbName.CopyTo(to.DbName);
			Namespace.CopyTo(to.Namespace);
			Class.CopyTo(to.Class);
			Name.CopyTo(to.Name);
			NamePlural.CopyTo(to.NamePlural);
			Group.CopyTo(to.Group);
			Ui.CopyTo(to.Ui);
			Doc.CopyTo(to.Doc);
			Internal.CopyTo(to.Internal);
			SeedType.CopyTo(to.SeedType);
			Parts.CopyTo(to.Parts);
		}

		/// <summary>
		/// Refines each property and child builder with the matching one from by, in the same order
		/// as CopyTo.
		/// </summary>
		public void Refine(Builder by)
		{ Id.Refine(by.Id);
			DbName.Refine(by.DbName);
			Namespace.Refine(by.Namespace);
			Class.Refine(by.Class);
			Name.Refine(by.Name);
			NamePlural.Refine(by.NamePlural);
			Group.Refine(by.Group);
			Ui.Refine(by.Ui);
			Doc.Refine(by.Doc);
			Internal.Refine(by.Internal);
			SeedType.Refine(by.SeedType);
			Parts.Refine(by.Parts);
		}

		private void DoSetup()
		{
			Ui.Icon.DefaultValue = "fas fa-sitemap";
		}

		/// <summary>
		/// Additional rules: SeedType must be assigned and Parts must contain at least one member.
		/// </summary>
		private void
		DoValidate
			( EntityCloud value
			)
		{
			MustBeAssigned(value.SeedType, SeedType);
			this.MustHasMembers(value.Parts, Parts);
		}

		#region IMetadataObjectBuilder

		/// <summary>
		/// Builder-side counterpart of EntityCloud.FullName, read from the current Property values;
		/// Class contributes only when not null or empty.
		/// </summary>
		string IMetadataObjectBuilder.FullName
		{ get
			{ var owner = GetOwner() as IMetadataObjectBuilder;
				if (owner == null)
					return Namespace.Value
						+ (Class.Value.IsNotNullOrEmpty() ? "." + Class.Value : "")
						+ "." + Name.Value;
				else
					return owner.FullName + "." + Name.Value;
			}
		}

		IMetadataUiBuilder IMetadataObjectBuilder.Ui { get { return Ui; } }

		#endregion

	} // class EntityCloud.Builder

	#region Collection
	public partial
	class
	Collection
	: Metadata.Collection<EntityCloud>
	{ // EntityCloud.Collection
		/// <summary>
		/// Private, so instances come only from Collection.Builder.Build.
		/// </summary>
		private
		Collection(Item owner, Builder builder)
		: base(owner, builder)
		{
		}

		/// <summary>
		/// Clones every element into a builder owned by the target's owner, which keeps the order
		/// of this collection.
		/// </summary>
		public void CopyTo(Builder value)
		{
			var owner = value.GetOwner();
			foreach (var e in this)
				value.Add(e.Clone(owner));
		}

		public new
		class
		Builder
		: CollectionBuilder<EntityCloud.Builder, EntityCloud>
		{
			public
			Builder
				( ItemBuilder owner
				, string name
				)
			: base(owner, name)
			{
			}

			public override
			void Setup()
			{
				base.Setup();
			}

			public override
			void Validate(Metadata.Collection<EntityCloud> value)
			{
				base.Validate(value);
			}

			/// <summary>
			/// Hides the base Build so the result is typed as this Collection.
			/// </summary>
			public new
			Collection Build(Item owner)
			{
				return new Collection(owner, this);
			}

		} // class Collection.Builder
	} // class Collection
	#endregion

	#region Parser
	public partial
	class
	Parser
	: Metadata.Parser<EntityCloud.Builder>
	{ // EntityCloud.Parser

		/// <summary>
		/// Creates a fresh builder with no owner as its target.
		/// </summary>
		public Parser(): this(null, null)
		{
		}

		public
		Parser
			( EntityCloud.Builder target
			, ItemBuilder owner
			)
		: base(target ?? new Builder(owner))
		{
		}

		/// <summary>
		/// Child elements are matched by local name within the parent's XML namespace. Returning
		/// false leaves unknown elements to the caller.
		/// </summary>
		public override
		bool
		ParseElement(XElement value, XElement e)
		{
			var ns = value.Name.Namespace;
			if (e.Name == ns + nameof(Id))
			{ _Target.Id.Value = ParseGuid(e.Value);
				return true;
			}
				else
			if (e.Name == ns + nameof(DbName))
			{ _Target.DbName.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(Namespace))
			{ _Target.Namespace.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(Class))
			{ _Target.Class.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(Name))
			{ _Target.Name.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(NamePlural))
			{ _Target.NamePlural.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(Group))
			{ _Target.Group.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(EntityCloud.Ui))
			{
				// Nested Ui content is parsed straight into the existing Ui builder.
				new MetadataUi.Parser(_Target.Ui, _Target)
					.Parse(e);
				return true;
			}
				else
			if (e.Name == ns + nameof(EntityCloud.Doc))
			{
				new Documentation.Parser(_Target.Doc, _Target)
					.Parse(e);
				return true;
			}
				else
			if (e.Name == ns + nameof(Internal))
			{
				_Target.Internal.Value = ParseBool(e.Value);
				return true;
			}
				else
			if (e.Name == ns + nameof(SeedType))
			{
				_Target.SeedType.Value = e.Value;
				return true;
			}
				else
			if (e.Name == ns + nameof(CloudPart))
			{
				_Target.Parts.Add
					( new CloudPart.Parser(null, _Target)
						.Parse(e)
					);
				return true;
			}
				else
			{
				return false;
			}
		}

		/// <summary>
		/// A dotted name is split at the first dot: "Ui.Caption" becomes name "Ui" and suffix
		/// "Caption", and the suffix is passed on to the nested parser. Scalar properties reject
		/// any suffix, so "Name.X" throws. Parts has no attribute form.
		/// </summary>
		public override
		bool
		ParseAttribute(string name, string value)
		{
			string suffix = null;
			var p = name?.IndexOf('.') ?? -1;
			if (p >= 0)
			{
				suffix = name.Substring(p + 1);
				name = name.Substring(0, p);
			}
			else
				suffix = null;
			// A null name reaches this point only when the incoming name was null, because p is -1
			// and no split happens.
			if(name==null)throw new ArgumentException("name");
			if(name == nameof(EntityCloud.Id))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Id.Value = ParseGuid(value);
				return true;
			}
			else
			if(name == nameof(DbName))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.DbName.Value = value;
				return true;
			}
			else
			if(name == nameof(Namespace))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Namespace.Value = value;
				return true;
			}
			else
			if(name == nameof(Class))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Class.Value = value;
				return true;
			}
			else
			if(name == nameof(Name))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Name.Value = value;
				return true;
			}
			else
			if(name == nameof(NamePlural))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.NamePlural.Value = value;
				return true;
			}
			else
			if(name == nameof(Group))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Group.Value = value;
				return true;
			}
			else
			if(name == nameof(EntityCloud.Ui))
			{
				new MetadataUi.Parser(_Target.Ui, _Target)
					.ParseAttribute(suffix, value);
				return true;
			}
			else
			if(name == nameof(EntityCloud.Doc))
			{
				new Documentation.Parser(_Target.Doc, _Target)
					.ParseAttribute(suffix, value);
				return true;
			}
			else
			if(name == nameof(Internal))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Internal.Value = ParseBool(value);
				return true;
			}
			else
			if(name == nameof(SeedType))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.SeedType.Value = value;
				return true;
			}
				else
			{
				return false;
			}
		}
	} // class EntityCloud.Parser
	#endregion

	#region Serializer
	public partial
	class
	Serializer
	: ISerializer<EntityCloud>
	{
		/// <summary>
		/// Writes one element containing explicit scalar attributes first and then the Ui, Doc and
		/// part child elements.
		/// </summary>
		public
		void Serialize
			( string name
			, EntityCloud value
			, XmlWriter w
			)
		{ w.WriteStartElement(name);
			SerializeAttributes(value, w);
			SerializeElements(value, w);
			w.WriteEndElement();
		}

		protected
		void SerializeAttributes
			( EntityCloud value
			, XmlWriter w
			)
		{
			// Only values recorded as explicit are written, so defaults supplied by the builder
			// are left out of the XML.
			if (value[_=>_.Id].Explicit) w.WriteAttributeString(nameof(EntityCloud.Id), XmlConvert.ToString(value.Id));
			if (value[_=>_.DbName].Explicit) w.WriteAttributeString(nameof(EntityCloud.DbName), value.DbName);
			if (value[_=>_.Namespace].Explicit) w.WriteAttributeString(nameof(EntityCloud.Namespace), value.Namespace);
			if (value[_=>_.Class].Explicit) w.WriteAttributeString(nameof(EntityCloud.Class), value.Class);
			if (value[_=>_.Name].Explicit) w.WriteAttributeString(nameof(EntityCloud.Name), value.Name);
			if (value[_=>_.NamePlural].Explicit) w.WriteAttributeString(nameof(EntityCloud.NamePlural), value.NamePlural);
			if (value[_=>_.Group].Explicit) w.WriteAttributeString(nameof(EntityCloud.Group), value.Group);
			if (value[_=>_.Internal].Explicit) w.WriteAttributeString(nameof(EntityCloud.Internal), XmlConvert.ToString(value.Internal));
			if (value[_=>_.SeedType].Explicit) w.WriteAttributeString(nameof(EntityCloud.SeedType), value.SeedType);
		}

		protected
		void SerializeElements
			( EntityCloud value
			, XmlWriter w
			)
		{
			// Ui and Doc are always written, whether or not they were set explicitly.
			new MetadataUi.Serializer()
				.Serialize(nameof(EntityCloud.Ui), value.Ui, w);
			new Documentation.Serializer()
				.Serialize(nameof(EntityCloud.Doc), value.Doc, w);
			// Parts are written as repeated CloudPart elements, the same name ParseElement looks
			// for.
			foreach (var e in value.Parts)
				new CloudPart.Serializer()
					.Serialize("CloudPart", e, w);
		}

	} // class EntityCloud.Serializer
	#endregion

} // partial class EntityCloud



public partial
class EntityCloud
{ // Design

/// <summary>
/// Mirrors the XML shape as editable properties for a design tree. Ui, Doc and the parts collection
/// are child designer nodes.
/// </summary>
public
	class
	Designer
	: Metadata.Design.DesignerBase
	, Metadata.Design.IDesignObject
	{ // EntityCloud.Designer

		/// <summary>
		/// The caption is left null; GetCaption then builds the caption from Name.
		/// </summary>
		public
		Designer()
		: this(null)
		{
		}

		public
		Designer(string caption)
		{ _Caption = caption;

			ΞUi = new MetadataUi.Designer(nameof(EntityCloud.Ui));
			ΞDoc = new Documentation.Designer(nameof(EntityCloud.Doc));
			ΞParts = new Metadata.CloudPart.CollectionDesigner(nameof(EntityCloud.Parts));

			// Registers the nested designers as child nodes in Ui, Doc, Parts order.
			_Children.Add(ΞUi);
			_Children.Add(ΞDoc);
			_Children.Add(ΞParts);
		}

		static Guid ΞIconId = Guid.Parse("5ea676ca-b1a5-4d2f-b2dc-cc9ea2aa7930");

		/// <summary>
		/// The image is decoded from embedded base64 only when the delegate is invoked.
		/// </summary>
		protected override Metadata.Design.Icon GetIcon()
		{
			return new Metadata.Design.Icon
				( ΞIconId
				, () => Convert.FromBase64String
					( "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABmUlEQVR4XsWTPWgaYRjHfycud1gQSgfFI9Al4KSbULQgFLoYpxt0aAc72MGCbYdUspilENvFtrgo5OSuQleHc3IurVIouKXQLlqpyXCgoNS+eQWHDIkIDv3Bu7wP/4f/86UIIdgFDzuicA2z2UwHysABcBv4DXwCjjVNO+cmpPCufIbrun/q9bowDEMkk0mRyWREq9US0+n0p4zvcQXvWrgPNCaTyb3RaES73WY8HvPi+UtCoRBnP85oNOrI+F4ul2sC91mjrOwul8t+rVa70+12CQaDLBYLTk4qaKrGGi4uzik8K1CtVgkEAk8AU5bzd5Xg1LKsx71en9KrEn6/n5t487aCoiik02nC4fBn4KEHOOh0OjzN5zeKAeLxOD6fj3K5jOM4MaCiyMaIVCqFbX1EVVW2YTAYrNxg27brkZZ+yUatPtkWXdeRkwK45QGa2WyW9x/e8bX3hfl8ziakELNpEo1GAb55gdeJROKBECJmmibD4ZBNSMdEIhGKxeI/4EhZ74EGlIBHgL5FFd+BQzlG578f0+4JLgE0vqf3w6PHOgAAAABJRU5ErkJggg=="
					)
				);
		}
		protected
		override
		string
		GetCaption()
		{
			// Shows "?" until a name is loaded.
			return "EntityCloud: " + (this.Name ?? "?");
		}

		Metadata.Design.IDesignNode Metadata.Design.IDesignObject.Node { get{ return this; } }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Id")]
		public System.Guid Id { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Имя БД")]
		public System.String DbName { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Пространство имен")]
		public System.String Namespace { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Класс (как часть пространства имен)")]
		public System.String Class { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Наименование")]
		public System.String Name { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Наименование во множественном числе")]
		public System.String NamePlural { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
		public System.String Group { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Только на сервере")]
		public System.Boolean Internal { get; set; }

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Корневой тип")]
		public System.String SeedType { get; set; }

		private MetadataUi.Designer
			ΞUi;

		private Documentation.Designer
			ΞDoc;

		private CloudPart.CollectionDesigner
			ΞParts;



		/// <summary>
		/// Matches element names directly against the property names, without the namespace check
		/// the Parser uses. Returns false for unknown elements.
		/// </summary>
		public
		override
		bool
		LoadElement
			( Microsoft.Language.Xml.IXmlElement value
			, Microsoft.Language.Xml.IXmlElement e
			)
		{
			if (e.Name == nameof(Id))
			{
				Id = Parser.ParseGuid(e.Value);
				return true;
			}
			if (e.Name == nameof(DbName))
			{
				DbName = e.Value;
				return true;
			}
			if (e.Name == nameof(Namespace))
			{
				Namespace = e.Value;
				return true;
			}
			if (e.Name == nameof(Class))
			{
				Class = e.Value;
				return true;
			}
			if (e.Name == nameof(Name))
			{
				Name = e.Value;
				return true;
			}
			if (e.Name == nameof(NamePlural))
			{
				NamePlural = e.Value;
				return true;
			}
			if (e.Name == nameof(Group))
			{
				Group = e.Value;
				return true;
			}
			if (e.Name == nameof(Ui))
			{
				ΞUi.Load(e);
				return true;
			}
			if (e.Name == nameof(Doc))
			{
				ΞDoc.Load(e);
				return true;
			}
			if (e.Name == nameof(Internal))
			{
				Internal = Parser.ParseBool(e.Value);
				return true;
			}
			if (e.Name == nameof(SeedType))
			{
				SeedType = e.Value;
				return true;
			}
			// Each CloudPart element appends a new part designer and loads into it.
			if (e.Name == "CloudPart")
			{
				ΞParts.Append().Load(e);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Follows the same dotted-name scheme as Parser.ParseAttribute: Ui and Doc receive the
		/// suffix, and scalar properties reject one.
		/// </summary>
		public
		override
		bool
		LoadAttribute
			( string name
			, string value
			)
		{
			string suffix = null;
			var p = name?.IndexOf('.') ?? -1;
			if (p >= 0)
			{
				suffix = name.Substring(p + 1);
				name = name.Substring(0, p);
			}
			else
				suffix = null;
			if(name==null)throw new ArgumentException("name");
			if(name == nameof(Id))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Id = Parser.ParseGuid(value);
				return true;
			}
			if(name == nameof(DbName))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				DbName = value;
				return true;
			}
			if(name == nameof(Namespace))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Namespace = value;
				return true;
			}
			if(name == nameof(Class))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Class = value;
				return true;
			}
			if(name == nameof(Name))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Name = value;
				return true;
			}
			if(name == nameof(NamePlural))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				NamePlural = value;
				return true;
			}
			if(name == nameof(Group))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Group = value;
				return true;
			}
			if(name == nameof(Ui))
			{
				ΞUi.LoadAttribute(suffix, value);
				return true;
			}
			if(name == nameof(Doc))
			{
				ΞDoc.LoadAttribute(suffix, value);
				return true;
			}
			if(name == nameof(Internal))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				Internal = Parser.ParseBool(value);
				return true;
			}
			if(name == nameof(SeedType))
			{
				if (suffix != null)
					throw new ArgumentException("Bad name: {0}", name);
				SeedType = value;
				return true;
			}
			return false;
		}
	} // class EntityCloud.Designer
} // partial class EntityCloud

} // namespace Ragtime.Metadata
