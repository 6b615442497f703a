// NB: Этот файл сгенерирован автоматически. Любые ручные изменения приведут к его перезаписи.

using System;
using System.Diagnostics;
using System.Linq;
using Ragtime.Dev;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
	[DebuggerDisplay("FullName: {FullName}")]
	[DataContract]
	public partial class RmXQuery : Item, ILinkable, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// Whatever this returns is what GetFields walks when its children argument is true.
		/// </summary>
		ICollection<ITableLike> ITableLike.Children
		{
			get => EmptyChildren;
		}

		IReadOnlyList<FieldGroup> ITableLike.FieldGroups
		{
			get => EmptyFieldGroups;
		}
		/// <summary>
		/// A link counts as assigned only when the Key field list does not report itself empty, so
		/// a query with no key fields reads as unassigned.
		/// </summary>
		bool ILinkable.Assigned => !Key.IsEmpty;
		
		
		
		/// <summary>
		/// Backing store for PresentationField, filled on first read through Ragtime.Utils.Cached.
		/// </summary>
		Field _PresentationField;
		
		/// <summary>
		/// Picks the first field flagged IsDescription, and if there is none, the first key field;
		/// with neither it yields null. Fields and Key are only set by Builder.Populate, so this is
		/// meant to be read on a built object.
		/// </summary>
		public Field PresentationField => Ragtime.Utils.Cached(ref _PresentationField, 
			() => Fields.FirstOrDefault(b => b.IsDescription)
			?? Key.GetFields().FirstOrDefault());
		
		/// <summary>
		/// Protected, so instances come from Builder.Build, which creates the object and then fills
		/// every property through Populate.
		/// </summary>
		protected RmXQuery(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index)
		{
		}
		
		string IMetadataObjectBase.FileName { get; set; }
		string IMetadataObjectBase.MetadataTypeName => GetType().Name;
		
		string IMetadataObject.NameRu => Name;
		
		
		/// <summary>
		/// When the owner is itself a metadata object the name is chained onto it: an owner named
		/// "Sales.Orders" and Name "Q" give "Sales.Orders.Q". Otherwise it is built from Namespace,
		/// optional Class and Name.
		/// </summary>
		[DataMember]
		public string FullName => (GetOwner() is IMetadataObject metaOwner) 
			? metaOwner.FullName + "." + Name
			: Namespace + Ragtime.Utils.IfAssigned(Class, "." + Class, "") + "." + Name;
		

		
		/// <summary>
		/// Same shape as FullName, but an owned query is joined to the owner's EntityType with '+',
		/// the separator .NET uses in nested type names, and a standalone one puts '+' only after
		/// Class.
		/// </summary>
		public string EntityTypeName => (GetOwner() is IMetadataObject metaOwner) 
			? metaOwner.EntityType + "+" + Name
			: Namespace + Ragtime.Utils.IfAssigned(Class, "." + Class + "+", ".") + Name;
		
		/// <summary>
		/// Cached XML form of this object. It is marked NonSerialized, so a deserialized copy
		/// starts with null and serializes itself again on demand.
		/// </summary>
		[NonSerialized]
		byte[] ΞAsXmlBytes;
		
		/// <summary>
		/// Returns the bytes handed in by IMetadataObjectBuilder.Build when there were any,
		/// otherwise serializes this object once with the nested Serializer under the runtime type
		/// name.
		/// </summary>
		byte[] IMetadataObject.AsXmlBytes
		{
			get
			{
				// Computed only on the first read; later reads return the same array even if
				// nested parts have changed since.
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize (new Serializer(), GetType().Name, this);
				return ΞAsXmlBytes;
			}
		}
		
		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;
		
		IMetadataUi IMetadataObject.Ui => Ui;
		
		IMetadataUiBase IMetadataObjectBase.Ui => Ui;
		
		
		IDocumentation IMetadataObject.Doc => Doc;
		
		IDocumentationBase IMetadataObjectBase.Doc => Doc;
		

		/// <summary>
		/// The header is built from this object, so it is created afresh on each call.
		/// </summary>
		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);
		
		public bool Draft => MetadataObject.IsDraft(this);		
		public bool HasClass => Class.IsNotNullOrEmpty();
		
		/// <summary>
		/// This type has no base table, never uses full-text lookup or traits and is not internal;
		/// these members report that to ITableLike consumers.
		/// </summary>
		string ITableLike.Extends => null;
		ITableLike ITableLike.Base => null;
		bool ITableLike.UseFulltextLookup => false;
		bool ITableLike.Internal => false;
		bool ITableLike.UseTraits => false;
		ITableStorage ITableLike.Storage => Storage;
		IUi ITableLike.Ui => Ui;
		Documentation ITableLike.Doc => Doc;
		ICollection<Field> ITableLike.Fields => Fields;

		/// <summary>
		/// Only IHasType.SetType fills this; EntityType throws until then.
		/// </summary>
		[NonSerialized]
		Type	ΞEntityType; // Type must be restored after deserialization

		
		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
			foreach (var f in ((ITableLike)this).Fields)
				yield return f;
			
			if (children)
				foreach (ITableLike child in ((ITableLike)this).Children)
					foreach (FieldBase field in child.GetFields(@base, children, false))
						yield return field;
		}
		
		/// <summary>
		/// Throws an OperationError naming this item's path when SetType has not been called yet,
		/// rather than returning null.
		/// </summary>
		public Type EntityType 
		{
			get
			{
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", 
					() => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}
		
		/// <summary>
		/// The stored Type comes from the TypeInfo passed in; a second call replaces the first.
		/// </summary>
		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;
	}

	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.CommonMembers
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Each scalar below is a DataMember with a protected setter; Builder.Populate sets them
		/// from inside the nested Builder class.
		/// </summary>
		[DataMember]
		public Guid Id
		{
			get
			{
				return ΞId;
			}
			protected set => ΞId = value;
		}
		
		[DataMember]
		public string DbName
		{
			get
			{
				return ΞDbName;
			}
			protected set => ΞDbName = value;
		}
		
		[DataMember]
		public string Namespace
		{
			get
			{
				return ΞNamespace;
			}
			protected set => ΞNamespace = value;
		}
		
		[DataMember]
		public string Class
		{
			get
			{
				return ΞClass;
			}
			protected set => ΞClass = value;
		}
		
		[DataMember]
		public string Name
		{
			get
			{
				return ΞName;
			}
			protected set => ΞName = value;
		}
		
		[DataMember]
		public string NamePlural
		{
			get
			{
				return ΞNamePlural;
			}
			protected set => ΞNamePlural = value;
		}
		
		[DataMember]
		public string Group
		{
			get
			{
				return ΞGroup;
			}
			protected set => ΞGroup = value;
		}
		
		[DataMember]
		public MetadataUi Ui { get; protected set; }
		
		[DataMember]
		public TableStorage Storage { get; protected set; }
		
		[DataMember]
		public Documentation Doc { get; protected set; }
		
		/// <summary>
		/// The setter is private, but the nested Builder can still assign it in Populate.
		/// </summary>
		[DataMember]
		public RmField.Collection Fields { get; private set; }
		
		[DataMember]
		public FieldNames Key { get; protected set; }
		
		/// <summary>
		/// Holds per-property information recorded by Builder.Populate. Serializer reads it through
		/// the indexer below to decide which attributes to write.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		/// <summary>
		/// Looks up a property by selector, for example value[_ =&gt; _.Id], and returns what ΞInfo
		/// recorded for it.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<RmXQuery, object>> propertySelector] => ΞInfo.Get(propertySelector);
		private Guid	ΞId;
		private string	ΞDbName;
		private string	ΞNamespace;
		private string	ΞClass;
		private string	ΞName;
		private string	ΞNamePlural;
		private string	ΞGroup;
		
		/// <summary>
		/// Produces an editable Builder carrying this object's current values and remembers the
		/// source in BasedOn. Owner defaults to null here, whereas Builder.Clone defaults to the
		/// builder itself.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var result = new Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}
		
		/// <summary>
		/// init runs after the copy, so it can override any copied value.
		/// </summary>
		public Builder Clone(ItemBuilder owner, System.Action<Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}
		
		/// <summary>
		/// Scalars are copied as values. Ui, Storage, Doc, Fields and Key then copy themselves into
		/// the matching sub-builders, which the Builder constructor has already created.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = Id;
			value.DbName.Value = DbName;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.NamePlural.Value = NamePlural;
			value.Group.Value = Group;
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			Fields.CopyTo(value.Fields);
			Key.CopyTo(value.Key);
		}
	}

	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.Helpers
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Resolves single child items by name. Fields is missing here because it is a collection
		/// and is served by GetChildCollection; any other name gives null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui": return Ui;
				case "Storage": return Storage;
				case "Doc": return Doc;
				case "Key": return Key;
				default:
					return null;
			}
		}

		/// <summary>
		/// Only "Fields" names a child collection; anything else gives null.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "Fields": return Fields;
				default:
					return null;
			}
		}
	}

	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.Builder
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Mutable counterpart of RmXQuery. Values go in through Property&lt;T&gt; members and
		/// sub-builders, and Build turns them into one RmXQuery after Setup, Populate and Validate.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, RmXQuery>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
		{
		/// <summary>
		/// Set by RmXQuery.Clone to the object the builder was copied from; Builder.Clone and
		/// CopyTo leave it unset.
		/// </summary>
		public RmXQuery BasedOn;
		
		/// <summary>
		/// Each Property carries the same name the parser and serializer use for the attribute.
		/// </summary>
		public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			
		public Property<string> DbName { get; private set; } = new Property<string>("DbName");
			
		public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			
		public Property<string> Class { get; private set; } = new Property<string>("Class");
			
		public Property<string> Name { get; private set; } = new Property<string>("Name");
			
		public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			
		public Property<string> Group { get; private set; } = new Property<string>("Group");
			
			/// <summary>
			/// Sub-builders are created with this builder as owner, so every later Setup, Populate
			/// and CopyTo can rely on them being non-null.
			/// </summary>
			public Builder(ItemBuilder owner) : base (owner)
			{				
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Fields = new RmField.Collection.Builder(this, "Fields");
				Key = new FieldNames.Builder(this);
			}

			/// <summary>
			/// init runs after the sub-builders exist, so it may configure Ui, Fields and the rest.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init) : this (owner)
			{
				init(this);
			}
			
			public MetadataUi.Builder Ui { get; private set; }
			public TableStorage.Builder Storage { get; private set; }
			public Documentation.Builder Doc { get; private set; }
			public RmField.Collection.Builder Fields { get; private set; }
			public FieldNames.Builder Key { get; private set; }
			protected override string GetTitle() => "RmXQuery(" + Name.Value + ")";
			/// <summary>
			/// The key is the Name value, and Build passes it to the RmXQuery constructor.
			/// </summary>
			public override string GetKey() => Name.Value;
			/// <summary>
			/// Memoized result: once set, Build returns this same instance and ignores the owner,
			/// collection and index of later calls.
			/// </summary>
			RmXQuery	ΞResult;
			
			// IItemBuilder<RmXQuery>
			public RmXQuery Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				// Setup runs before Populate so that defaults such as NamePlural and DbName are in
				// place when Populate reads each Value. Validate runs last, on the fully populated
				// object.
				if (ΞResult == null)
				{
					Setup();
				
					ΞResult = new RmXQuery(owner, collection, GetKey(), index);
					// Carries the builder's position over to the built item.
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Builds as a top-level object with no owner or collection and int.MinValue as index.
			/// When source XML is given, its bytes are stored so AsXmlBytes returns them instead of
			/// serializing.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				var result = Build(null, null, int.MinValue);
				if (source != null)
					result.ΞAsXmlBytes = source.SaveToBytes();
				return result;
			}
			
			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder) this).Build(source);

			/// <summary>
			/// These flags make Setup and Validate run at most once per builder.
			/// </summary>
			bool	ΞSetUp;
			bool	ΞValidated;

			/// <summary>
			/// For each scalar the resolved Value is copied and the Property itself is recorded in
			/// ΞInfo; Serializer later asks ΞInfo whether it was Explicit. Nested parts are built
			/// with the new object as owner.
			/// </summary>
			public void Populate(RmXQuery result)
			{
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.DbName = DbName.Value;
				result.ΞInfo.Set(DbName);
				result.Namespace = Namespace.Value;
				result.ΞInfo.Set(Namespace);
				result.Class = Class.Value;
				result.ΞInfo.Set(Class);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.NamePlural = NamePlural.Value;
				result.ΞInfo.Set(NamePlural);
				result.Group = Group.Value;
				result.ΞInfo.Set(Group);
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Storage = Storage.Build(result, null, int.MinValue);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Fields = Fields.Build(result);
				result.Key = Key.Build(result, null, int.MinValue);
			}
			
			/// <summary>
			/// Sub-builders are set up first, then defaults are installed. The default lambdas read
			/// Name.Value, Doc.Summary.Value and Ui.Caption.Value when they are invoked, not when
			/// they are installed, so a later change to Name still shows up.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp)
					return;
				ΞSetUp = true;
				
				Ui.Setup();
				Storage.Setup();
				Doc.Setup();
				Fields.Setup();
				Key.Setup();
				// Example: Name "Order" with no NamePlural gives "Orders".
				NamePlural.GetDefaultValue = p => Name.Value + "s";
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
				// Queries with no explicit DbName get "Main".
				DbName.DefaultValue = "Main";
				// The plural caption falls back to the singular caption, which in turn comes from
				// Doc.Summary or Name.
				Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;
			}
			
			/// <summary>
			/// Requires Name, NamePlural and Namespace and forbids equal singular and plural names.
			/// For example, Name "Sheep" with an explicit NamePlural "Sheep" fails, while the
			/// default plural "Sheeps" passes. Id, DbName, Class and Group are not checked.
			/// </summary>
			public void Validate(RmXQuery value)
			{
				if (ΞValidated)
					return;
				ΞValidated = true;

				
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
			}
			
			/// <summary>
			/// Unlike RmXQuery.Clone, the owner defaults to this builder and BasedOn is not copied.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}
			
			/// <summary>
			/// Copies builder state property by property, then delegates each sub-builder to its
			/// own CopyTo.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NamePlural.CopyTo(to.NamePlural);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Storage.CopyTo(to.Storage);
				Doc.CopyTo(to.Doc);
				Fields.CopyTo(to.Fields);
				Key.CopyTo(to.Key);
			}
			
			/// <summary>
			/// Refines each property and sub-builder of this builder with the matching one from by,
			/// in the same order as CopyTo.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				DbName.Refine(by.DbName);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				NamePlural.Refine(by.NamePlural);
				Group.Refine(by.Group);
				Ui.Refine(by.Ui);
				Storage.Refine(by.Storage);
				Doc.Refine(by.Doc);
				Fields.Refine(by.Fields);
				Key.Refine(by.Key);
			}
			
			/// <summary>
			/// Same rule as RmXQuery.FullName, read from builder values. With Namespace "Ns", an
			/// empty Class and Name "Q" the result is "Ns.Q"; with Class "C" it is "Ns.C.Q".
			/// </summary>
			string IMetadataObjectBuilder.FullName => (GetOwner() is IMetadataObjectBuilder metaOwner)
				? metaOwner.FullName + "." + Name.Value
				: Namespace.Value + (Class.Value.IsNotNullOrEmpty() ? "." + Class.Value : "") + "." + Name.Value;
			
			IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;
			
			/// <summary>
			/// Exposes the field builders held in the Fields collection builder.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
		}
		
		public class Collection : Collection<RmXQuery>
		{
			/// <summary>
			/// Private, so only Collection.Builder.Build creates collections.
			/// </summary>
			Collection(Item owner, Builder builder) : base(owner, builder)
			{
			}
			
	        /// <summary>
	        /// Every item is cloned into a new builder owned by the target's owner and added there;
	        /// each clone carries its source in BasedOn.
	        /// </summary>
	        public void CopyTo(RmXQuery.Collection.Builder value)
	        {
	        	var owner = value.GetOwner();
	        	foreach (var item in this)
	        		value.Add(item.Clone(owner));
	        }

			public class Builder : CollectionBuilder<RmXQuery.Builder, RmXQuery>
			{
				public Builder(ItemBuilder owner, string name) : base (owner, name) {}			
			
				public override void Setup()
				{
					base.Setup();
				}
			
				public override void Validate(Collection<RmXQuery> value)
				{
					base.Validate(value);
				}
			
				/// <summary>
				/// Unlike the item Builder.Build, every call creates a new Collection.
				/// </summary>
				public Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}
			}
		}
	}
	
	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.Parser
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Fills a Builder from XML; target and owner may both be null, and then a fresh ownerless
		/// Builder is used.
		/// </summary>
		public class Parser : Ragtime.Metadata.Parser<Builder>
		{
			public Parser() : this(null, null) { }
			
			public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{
			}

			/// <summary>
			/// Child element names are matched in the XML namespace of the parent element. Scalars
			/// set builder values, and Ui, Storage, Doc and Key are parsed into their existing
			/// sub-builders. Each RmField element adds a new field builder. Unknown names return
			/// false.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
			 var ns = value.Name.Namespace;
				
			if (e.Name == ns + "Id")
			{
				_Target.Id.Value = ParseGuid(e.Value);
				return true;	
			}
			else if (e.Name == ns + "DbName")
			{
				_Target.DbName.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "Namespace")
			{
				_Target.Namespace.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "Class")
			{
				_Target.Class.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "Name")
			{
				_Target.Name.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "NamePlural")
			{
				_Target.NamePlural.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "Group")
			{
				_Target.Group.Value = e.Value;
				return true;	
			}
			else if (e.Name == ns + "Ui")
			{
				(new MetadataUi.Parser(_Target.Ui, _Target)).Parse(e);
				return true;
			}
			else if (e.Name == ns + "Storage")
			{
				(new TableStorage.Parser(_Target.Storage, _Target)).Parse(e);
				return true;
			}
			else if (e.Name == ns + "Doc")
			{
				(new Documentation.Parser(_Target.Doc, _Target)).Parse(e);
				return true;
			}
			else if (e.Name == ns + "RmField")
			{
				// Passing a null target makes the field parser create a new builder, so repeated
				// RmField elements add fields rather than overwrite one.
				_Target.Fields.Add((new RmField.Parser(null, _Target)).Parse(e));
				return true;	
			}
			else if (e.Name == ns + "Key")
			{
				(new FieldNames.Parser(_Target.Key, _Target)).Parse(e);
				return true;
			}
				
			return false;
			}
			
			/// <summary>
			/// Attribute names may be dotted: "Ui.Caption" splits at the first dot into name "Ui"
			/// and subName "Caption", which is forwarded to the Ui parser, and "Ui.A.B" forwards
			/// "A.B". A dotted scalar such as "Name.x" throws, a null name throws, and fields have
			/// no attribute form, so "Fields" returns false.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
			
			// Парсинг имени свойства со сложным именем (name.subname)
			string subName = null;
			var dotIndex = name?.IndexOf('.') ?? -1;
			if (dotIndex >= 0)
			{
				subName = name.Substring(dotIndex + 1);
				name = name.Substring(0, dotIndex);
			} else
				subName = null; // все элементы с именем "name"
			
			if (name == null)
				throw new ArgumentException("name");
			
			if (name == "Id")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Id.Value = ParseGuid(value);
				return true;
			}
			else if (name == "DbName")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.DbName.Value = value;
				return true;
			}
			else if (name == "Namespace")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Namespace.Value = value;
				return true;
			}
			else if (name == "Class")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Class.Value = value;
				return true;
			}
			else if (name == "Name")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Name.Value = value;
				return true;
			}
			else if (name == "NamePlural")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.NamePlural.Value = value;
				return true;
			}
			else if (name == "Group")
			{
				if (subName != null)
					throw new ArgumentException("Bad name: {0}", name);
				_Target.Group.Value = value;
				return true;
			}
			else if (name == "Ui")
			{
				(new MetadataUi.Parser(_Target.Ui, _Target)).ParseAttribute(subName, value);
				return true;
			}
			else if (name == "Storage")
			{
				(new TableStorage.Parser(_Target.Storage, _Target)).ParseAttribute(subName, value);
				return true;
			}
			else if (name == "Doc")
			{
				(new Documentation.Parser(_Target.Doc, _Target)).ParseAttribute(subName, value);
				return true;
			}
			else if (name == "Key")
			{
				(new FieldNames.Parser(_Target.Key, _Target)).ParseAttribute(subName, value);
				return true;
			}
			
			return false;
			}
		}
	}
	
	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.Serializer
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Writes one element per query: attributes for scalars, then child elements. The parser
		/// dispatches by name, so the child order written here does not matter when reading back.
		/// </summary>
		public class Serializer : ISerializer<RmXQuery>
		{		
			public void Serialize(string name, RmXQuery value, System.Xml.XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}
			
			/// <summary>
			/// A scalar is written only when ΞInfo marks it Explicit. Defaulted values such as a
			/// derived NamePlural or DbName "Main" are left out and are derived again by Setup on
			/// load.
			/// </summary>
			protected void SerializeAttributes(RmXQuery value, System.Xml.XmlWriter w)
			{
				// Id is written with XmlConvert so the parser's ParseGuid can read it back.
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", System.Xml.XmlConvert.ToString(value.Id));
				if (value[_ => _.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
				if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
				if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
				if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
				if (value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group);
			}

			/// <summary>
			/// Ui, Storage, Doc and Key are always written; then each field becomes an RmField
			/// element, matching the element name the parser expects.
			/// </summary>
			protected void SerializeElements(RmXQuery value, System.Xml.XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new FieldNames.Serializer().Serialize("Key", value.Key, w);
				foreach (var x in value.Fields)
				new RmField.Serializer().Serialize("RmField", x, w);
			}
		}
	}
	
	// ©Кодогенератор: Ragtime.Schema.Schema.Reference.Designer
	public partial class RmXQuery : Item, ILinkable, IMetadataObject
	{
		/// <summary>
		/// Editable property-grid view of a query, loaded from Microsoft.Language.Xml elements.
		/// Unlike Parser, element names are compared as plain strings with no XML namespace.
		/// </summary>
		public class Designer : Metadata.Design.DesignerBase, Metadata.Design.IDesignObject
        {
        	public Designer() : this(null) {}
			/// <summary>
			/// Field initializers run before this body, so the child designers already exist when
			/// they are added. The order added here is the order of the child nodes.
			/// </summary>
			public Designer(string caption) : base()
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞFields);
				_Children.Add(ΞKey);
			}
			
		
			/// <summary>
			/// Shows "RmXQuery: ?" while Name is still null.
			/// </summary>
			protected override string GetCaption() => "RmXQuery: " + (Name ?? "?");
			private MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			private TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			private RmField.CollectionDesigner ΞFields = new RmField.CollectionDesigner("Fields");
			private FieldNames.Designer ΞKey = new FieldNames.Designer("Key");
			
			Metadata.Design.IDesignNode Metadata.Design.IDesignObject.Node => this;
			
						
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Id")]
			public Guid Id { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Имя БД")]
			public string DbName { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Пространство имен")]
			public string Namespace { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Класс (как часть пространства имен)")]
			public string Class { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Наименование")]
			public string Name { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }	
			
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }

			
			/// <summary>
			/// Mirrors Parser.ParseElement, but writes into designer properties and child designers
			/// instead of a Builder.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
							
				if (e.Name == "Id")
				{
					Id = Parser<RmXQuery.Builder>.ParseGuid(e.Value);
					return true;	
				}
				else

				if (e.Name == "DbName")
				{
					DbName = e.Value;
					return true;	
				}
				else

				if (e.Name == "Namespace")
				{
					Namespace = e.Value;
					return true;	
				}
				else

				if (e.Name == "Class")
				{
					Class = e.Value;
					return true;	
				}
				else

				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;	
				}
				else

				if (e.Name == "NamePlural")
				{
					NamePlural = e.Value;
					return true;	
				}
				else

				if (e.Name == "Group")
				{
					Group = e.Value;
					return true;	
				}
				else

				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				else

				if (e.Name == "Storage")
				{
					ΞStorage.Load(e);
					return true;
				}
				else

				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else

				if (e.Name == "RmField")
				{
					// Each RmField element appends a new field designer node and loads into it.
					ΞFields.Append().Load(e);
					return true;
				}
				else

				if (e.Name == "Key")
				{
					ΞKey.Load(e);
					return true;
				}
				
				return false;
			}
			
			/// <summary>
			/// Uses the same dotted-name split and the same errors as Parser.ParseAttribute;
			/// subName goes to the matching child designer.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
			
			// Парсинг имени свойства со сложным именем (name.subname)
			string subName = null;
			var dotIndex = name?.IndexOf('.') ?? -1;
			if (dotIndex >= 0)
			{
				subName = name.Substring(dotIndex + 1);
				name = name.Substring(0, dotIndex);
			} else
				subName = null; // все элементы с именем "name"
			
			if (name == null)
				throw new ArgumentException("name");
			
				if (name == "Id")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Id = Parser<RmXQuery.Builder>.ParseGuid(value);
					return true;
				}
				else if (name == "DbName")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				else if (name == "Namespace")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				else if (name == "Class")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				else if (name == "Name")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else if (name == "NamePlural")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
					return true;
				}
				else if (name == "Group")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				else
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(subName, value);
					return true;
				}
				else
				if (name == "Storage")
				{
					ΞStorage.LoadAttribute(subName, value);
					return true;
				}
				else
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(subName, value);
					return true;
				}
				else
				if (name == "Key")
				{
					ΞKey.LoadAttribute(subName, value);
					return true;
				}
				
				return false;
			}
		}
	}
}
