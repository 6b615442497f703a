/*
 * Describes a table-like metadata object that has a name, a namespace, storage, security, a key,
 * field groups, fields and indexes, and supplies the types that produce and consume it. A mutable
 * Builder collects values from the Parser reading XML, from cloning an existing object or from
 * Refine. Build then runs Setup once to install defaults and built-in fields, creates the object,
 * fills it through Populate, runs Validate once and caches the result. Populate records which
 * properties were set explicitly, and the Serializer writes back only those scalar attributes.
 * Designer is a separate editable model that loads the same XML shape for design tools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml;
using System.Runtime.Serialization;


namespace Ragtime.Metadata
{
	/// <summary>
	/// Instances come from Builder.Build through the protected constructor, and Builder.Populate
	/// fills the protected setters; the DataMember properties make up the data-contract shape.
	/// </summary>
	[DataContract]
	public class InfoReg : Item, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// Builder.Build passes the builder's Name value as the key; a standalone build through
		/// IMetadataObjectBuilder passes a null collection and int.MinValue as the index.
		/// </summary>
		protected InfoReg(Item owner, Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index) { }


		/// <summary>
		/// Held only behind the interface, with no DataMember, so it is not part of the data
		/// contract.
		/// </summary>
		string IMetadataObjectBase.FileName { get; set; }
		/// <summary>
		/// Reports the runtime type name, so a derived type reports its own name here.
		/// </summary>
		string IMetadataObjectBase.MetadataTypeName { get => GetType().Name; }


		/// <summary>
		/// Returns Name unchanged; no separate Russian name is stored.
		/// </summary>
		string IMetadataObject.NameRu { get => Name; }


		[DataMember]
		public string FullName { get
		{
			// When the owner is another metadata object, the name nests under the owner's
			// FullName; otherwise it is Namespace, then Class if assigned, then Name, in the same
			// way as the builder's FullName.
			return GetOwner() is IMetadataObject o ? o.FullName + "." + Name
				: Namespace + Utils.IfAssigned(Class, "." + Class, "") + "." + Name;
		} }


		public string EntityTypeName { get
		{
			// When a Class is assigned it is written as ".Class+", so the registry name follows it
			// the way CLR nested type names are written; under a metadata owner, "+" joins the
			// owner's EntityType and Name.
			return GetOwner() is IMetadataObject o ? o.EntityType + "+" + Name
				: Namespace + Utils.IfAssigned(Class, "." + Class + "+", ".") + Name;
		} }


		byte[] IMetadataObject.AsXmlBytes
		{ get
		{
			// Serialized lazily on first request and kept afterwards. A standalone build from an
			// XElement fills this cache beforehand, so that object returns its source XML instead
			// of re-serializing itself.
			if (ΞAsXmlBytes == null)
				ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
			
			return ΞAsXmlBytes;
		} }
			/// <summary>
			/// Written directly by Builder's IMetadataObjectBuilder.Build, besides the lazy getter.
			/// </summary>
			byte[] ΞAsXmlBytes;


		/// <summary>
		/// Null when the owner is missing or is not a metadata object.
		/// </summary>
		IMetadataObject IMetadataObject.Owner { get => GetOwner() as IMetadataObject; }
		IMetadataUi IMetadataObject.Ui { get => Ui; }
		IMetadataUiBase IMetadataObjectBase.Ui { get => Ui; }
		IDocumentation IMetadataObject.Doc { get => Doc; }
		IDocumentationBase IMetadataObjectBase.Doc { get => Doc; }
		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);


		/// <summary>
		/// Draft state is decided by MetadataObject.IsDraft, not stored here.
		/// </summary>
		public bool Draft => MetadataObject.IsDraft(this);


		/// <summary>
		/// Uses the same non-null, non-empty test as the builder's FullName uses for Class.
		/// </summary>
		public bool HasClass { get => Ragtime.Utils.IsNotNullOrEmpty(Class); }


		/// <summary>
		/// Reports EmptyChildren; the object declares no child tables of its own.
		/// </summary>
		ICollection<ITableLike> ITableLike.Children { get => EmptyChildren; }
		

		/// <summary>
		/// The ITableLike members that follow report fixed values: no Extends or Base table, no
		/// full-text lookup and no traits.
		/// </summary>
		string ITableLike.Extends { get => null; }
		ITableLike ITableLike.Base { get => null; }
		bool ITableLike.UseFulltextLookup { get => false; }
		bool ITableLike.UseTraits { get => false; }
		ITableStorage ITableLike.Storage { get => Storage; }
		IUi ITableLike.Ui { get => Ui; }
		Documentation ITableLike.Doc { get => Doc; }

		ICollection<Field> ITableLike.Fields { get => Fields; }
		/// <summary>
		/// The key field list comes from the Key definition, not from flags on the fields.
		/// </summary>
		public IEnumerable<Field> KeyFields { get => Key.GetFields(); }
		/// <summary>
		/// Each of these filtered views is lazy and re-filters Fields whenever it is enumerated.
		/// </summary>
		public IEnumerable<Field> NonKeyFields { get => Fields.Where(b => !Key.Has(b)); }
		public IEnumerable<Field> ReferenceFields { get => Fields.Where(b => b.IsReference); }
		public IEnumerable<Field> UserFields { get => Fields.Where(b => !b.BuiltIn); }


		/// <summary>
		/// Both conditions are needed: security must not be disabled and a non-empty Guard must be
		/// set.
		/// </summary>
		public bool Secured { get => !Security.Disabled && Ragtime.Utils.IsNotNullOrEmpty(Security.Guard); }


		/// <summary>
		/// The flattened array built from RootFieldGroups by FieldGroup.GetAll is kept in
		/// _FieldGroups through Utils.Cached.
		/// </summary>
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups
			{ get => Utils.Cached(ref _FieldGroups, () => FieldGroup.GetAll(RootFieldGroups).ToArray()); }
			FieldGroup[] _FieldGroups;
	

		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
			foreach (FieldBase b in Fields)
				yield return b;
			if (children)
				foreach (ITableLike c in ((ITableLike)this).Children)
					foreach (FieldBase b in c.GetFields(@base, children, false))
						yield return b;
		}


		/// <summary>
		/// Throws an OperationError carrying the object path until IHasType.SetType has supplied
		/// the CLR type.
		/// </summary>
		public Type EntityType
		{ get
		{
			OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
			return ΞEntityType;
		} }
			/// <summary>
			/// Stores only the Type taken from the given TypeInfo.
			/// </summary>
			void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;
			Type ΞEntityType;


		#region Serialized Surrogates


		/// <summary>
		/// Идентификатор объекта метаданных. Присваивается при разработке метаданных и не меняется при их дальнейшей модификации.
		/// </summary>
		[DataMember]
		public Guid Id { get { return ΞId; } protected set { ΞId = value; } }
			Guid ΞId;



		/// <summary>
		/// Имя таблицы в нижнем регистре в БД без префикса библиотеки метаданных.
		/// </summary>
		[DataMember]
		public string DbName { get { return ΞDbName; } protected set { ΞDbName = value; } }
			string ΞDbName;



		/// <summary>
		/// Validate requires a Namespace; it is also the first segment of FullName when the object
		/// has no metadata owner.
		/// </summary>
		[DataMember]
		public string Namespace { get { return ΞNamespace; } protected set { ΞNamespace = value; } }
			string ΞNamespace;



		/// <summary>
		/// Optional segment inserted between Namespace and Name in FullName and EntityTypeName.
		/// </summary>
		[DataMember]
		public string Class { get { return ΞClass; } protected set { ΞClass = value; } }
			string ΞClass;



		/// <summary>
		/// Наименование объекта метаданных (используется для доступа к объекту в приложении).
		/// </summary>
		[DataMember]
		public string Name { get { return ΞName; } protected set { ΞName = value; } }
			string ΞName;



		/// <summary>
		/// Множественное число наименования объекта метаданных (используется для доступа к объекту в приложении).
		/// </summary>
		[DataMember]
		public string NamePlural { get { return ΞNamePlural; } protected set { ΞNamePlural = value; } }
			string ΞNamePlural;



		/// <summary>
		/// Группа (используется при отображении объекта в дереве метаданных конфигурации).
		/// </summary>
		[DataMember]
		public string Group { get { return ΞGroup; } protected set { ΞGroup = value; } }
			string ΞGroup;



		/// <summary>
		/// Ui, Storage, Doc, Security and Key are each built by Populate from the matching nested
		/// builder, with this object as owner.
		/// </summary>
		[DataMember]
		public MetadataUi Ui { get; protected set; }


		[DataMember]
		public TableStorage Storage { get; protected set; }


		[DataMember]
		public Documentation Doc { get; protected set; }


		/// <summary>
		/// Запись для внутренних целей
		/// </summary>
		[DataMember]
		public bool Internal { get { return ΞInternal; } protected set { ΞInternal = value; } }
			bool ΞInternal;



		[DataMember]
		public Security Security { get; protected set; }


		/// <summary>
		/// The builder's DoSetup marks the key as required.
		/// </summary>
		[DataMember]
		public FieldNames Key { get; protected set; }



		/// <summary>
		/// During setup the fields of these groups, flattened, are also added to Fields as default
		/// items.
		/// </summary>
		[DataMember]
		public FieldGroup.Collection RootFieldGroups { get; private set; }


		/// <summary>
		/// Besides parsed fields, Setup can add a built-in label thumbprint field when security is
		/// not disabled, as well as the fields from the root groups.
		/// </summary>
		[DataMember]
		public Field.Collection Fields { get; private set; }


		[DataMember]
		public Index.Collection Indexes { get; private set; }


		#endregion



		#region Property Info


		/// <summary>
		/// Looks up the property state that Populate recorded with ΞInfo.Set; the Serializer reads
		/// its Explicit flag to decide which attributes to write.
		/// </summary>
		public IPropertyInfo this[Expression<Func<InfoReg, object>> propertySelector]
		{ get { return ΞInfo.Get(propertySelector); } }
		
			/// <summary>
			/// Filled once per scalar property during Builder.Populate.
			/// </summary>
			protected PropertyInfo ΞInfo = new PropertyInfo();

		#endregion



		#region Cloning


		/// <summary>
		/// Produces an editable builder seeded from this object, with BasedOn pointing back at it;
		/// owner may be null here, unlike Builder.Clone.
		/// </summary>
		public InfoReg.Builder Clone(ItemBuilder owner = null)
		{
			var value = new InfoReg.Builder(owner);
			value.BasedOn = this;
			CopyTo(value);
			return value;
		}


		/// <summary>
		/// init runs after the copy, so it can override any copied value.
		/// </summary>
		public InfoReg.Builder Clone(ItemBuilder owner, Action<InfoReg.Builder> init)
		{
			var b = Clone(owner);
			init(b);
			return b;
		}


		/// <summary>
		/// Scalar values go into the target's Property objects. Each nested part and each
		/// collection copies itself into the matching builder, which the Builder constructor
		/// already created.
		/// </summary>
		public void CopyTo(InfoReg.Builder value)
		{
			value.Id.Value = this.Id;
			value.DbName.Value = this.DbName;
			value.Namespace.Value = this.Namespace;
			value.Class.Value = this.Class;
			value.Name.Value = this.Name;
			value.NamePlural.Value = this.NamePlural;
			value.Group.Value = this.Group;
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			value.Internal.Value = this.Internal;
			Security.CopyTo(value.Security);
			Key.CopyTo(value.Key);
			RootFieldGroups.CopyTo(value.RootFieldGroups);
			Fields.CopyTo(value.Fields);
			Indexes.CopyTo(value.Indexes);
		}


		/// <summary>
		/// Resolves a child by property name; any other name, including the collection names, gives
		/// null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui": return Ui;
				case "Storage": return Storage;
				case "Doc": return Doc;
				case "Security": return Security;
				case "Key": return Key;
			}
			return null;
		}


		/// <summary>
		/// The names match those given to the collection builders in the Builder constructor; an
		/// unknown name gives null.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "RootFieldGroups": return RootFieldGroups;
				case "Fields": return Fields;
				case "Indexes": return Indexes;
			}
			return null;
		}


		#endregion



		/// <summary>
		/// Mutable counterpart of InfoReg. Values are gathered here and turned into an immutable
		/// object once by Build.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<InfoReg.Builder, InfoReg>, IMetadataObjectBuilder, ITableLikeBuilder
		{
			/// <summary>
			/// Set by InfoReg.Clone to the object the copy came from; Builder.Clone leaves it
			/// unset.
			/// </summary>
			public InfoReg BasedOn;


			#region Building


			/// <summary>
			/// Every nested builder is created up front with this builder as owner, so the Parser,
			/// CopyTo and Refine can write into them directly.
			/// </summary>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				Key = new FieldNames.Builder(this);
				RootFieldGroups = new FieldGroup.Collection.Builder(this, "RootFieldGroups");
				Fields = new Field.Collection.Builder(this, "Fields");
				Indexes = new Index.Collection.Builder(this, "Indexes");
			}


			/// <summary>
			/// init runs after all nested builders exist.
			/// </summary>
			public Builder(ItemBuilder owner, Action<InfoReg.Builder> init) : this(owner) { init(this); }


			public MetadataUi.Builder Ui { get; private set; }


			public TableStorage.Builder Storage { get; private set; }


			public Documentation.Builder Doc { get; private set; }


			public Security.Builder Security { get; private set; }


			public FieldNames.Builder Key { get; private set; }


			public FieldGroup.Collection.Builder RootFieldGroups { get; private set; }


			public Field.Collection.Builder Fields { get; private set; }


			public Index.Collection.Builder Indexes { get; private set; }


			#endregion


			#region Property Builders


			/// <summary>
			/// Each Property is named after the XML attribute or element that carries it.
			/// </summary>
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");



			/// <summary>
			/// Имя таблицы в нижнем регистре в БД без префикса библиотеки метаданных.
			/// </summary>
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");



			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");



			public Property<string> Class { get; private set; } = new Property<string>("Class");



			/// <summary>
			/// Наименование объекта метаданных (используется для доступа к объекту в приложении).
			/// </summary>
			public Property<string> Name { get; private set; } = new Property<string>("Name");



			/// <summary>
			/// Множественное число наименования объекта метаданных (используется для доступа к объекту в приложении).
			/// </summary>
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");



			/// <summary>
			/// Группа (используется при отображении объекта в дереве метаданных конфигурации).
			/// </summary>
			public Property<string> Group { get; private set; } = new Property<string>("Group");



			/// <summary>
			/// Запись для внутренних целей
			/// </summary>
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");



			#endregion



			/// <summary>
			/// Shows "InfoReg()" when Name is not set yet.
			/// </summary>
			protected override string GetTitle() => "InfoReg(" + Name.Value + ")";
			/// <summary>
			/// The builder is keyed by its Name, which also becomes the built object's key.
			/// </summary>
			public override string GetKey() => Name.Value;


			#region Lifecycle


			/// <summary>
			/// Only the first call does the work; later calls return the cached object and ignore
			/// their arguments. Setup comes first so that defaults and built-in fields exist before
			/// Populate reads them. Validate comes last because it checks the values of the built
			/// object.
			/// </summary>
			public InfoReg Build(Item owner, Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new InfoReg(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}
				InfoReg ΞResult;


			/// <summary>
			/// Builds without owner or collection. When source XML is given, its bytes become the
			/// object's AsXmlBytes cache.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				var r = Build(null, null, int.MinValue);
				if (source != null)
				{
					r.ΞAsXmlBytes = source.SaveToBytes();
				}
				return r;
			}


			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);
		

			/// <summary>
			/// After each scalar is assigned, ΞInfo.Set stores that property's state, including
			/// whether it was explicit, for the indexer. Nested parts are built with the result as
			/// owner, a null collection and int.MinValue, and collections are built with the result
			/// as owner.
			/// </summary>
			public void Populate(InfoReg result)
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
				result.Internal = Internal.Value;
					result.ΞInfo.Set(Internal);
				result.Security = Security.Build(result, null, int.MinValue);
				result.Key = Key.Build(result, null, int.MinValue);
				result.RootFieldGroups = RootFieldGroups.Build(result);
				result.Fields = Fields.Build(result);
				result.Indexes = Indexes.Build(result);
			}


			/// <summary>
			/// ΞSetUp is set before any work, so a repeated or re-entrant call returns at once.
			/// Nested builders are set up first, then the defaults are registered, then DoSetup
			/// adds the key rule and default fields.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;

				Ui.Setup();
				Storage.Setup();
				Doc.Setup();
				Security.Setup();
				Key.Setup();
				RootFieldGroups.Setup();
				Fields.Setup();
				Indexes.Setup();

				// <DefaultValue>
					NamePlural.GetDefaultValue = p => Name.Value + "s";
					// These defaults are computed from other properties when asked for. The
					// NamePlural default above turns Name "Price" into "Prices". Caption comes
					// from Utils.OneOf over Doc.Summary and Name, and CaptionPlural copies
					// Caption.
					Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
					// A fixed value, unlike the computed defaults around it.
					DbName.DefaultValue = "Main";
					Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;
				// </DefaultValue>

				DoSetup();
			}
			bool ΞSetUp;


			/// <summary>
			/// Runs once, guarded by ΞValidated. Name, NamePlural and Namespace must be assigned,
			/// and Name and NamePlural must differ. For example, Name "Series" with an explicit
			/// NamePlural "Series" fails, while the default plural "Seriess" passes.
			/// </summary>
			public void Validate(InfoReg value)
			{
				if (ΞValidated) return;
				ΞValidated = true;

				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
			}
			bool ΞValidated;


			#endregion



			#region Cloning


			/// <summary>
			/// Without an owner, the copy is owned by this builder; BasedOn is not set.
			/// </summary>
			public InfoReg.Builder Clone(ItemBuilder owner = null)
			{
				var value = new InfoReg.Builder(owner ?? this);
				CopyTo(value);
				return value;
			}


			/// <summary>
			/// Copies property by property; nested builders and collections copy into the target's
			/// own nested builders.
			/// </summary>
			public void CopyTo(InfoReg.Builder to)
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
				Internal.CopyTo(to.Internal);
				Security.CopyTo(to.Security);
				Key.CopyTo(to.Key);
				RootFieldGroups.CopyTo(to.RootFieldGroups);
				Fields.CopyTo(to.Fields);
				Indexes.CopyTo(to.Indexes);
			}


			/// <summary>
			/// Passes each property, nested builder and collection of by to the Refine of its
			/// counterpart here, in the same order as CopyTo.
			/// </summary>
			public void Refine(InfoReg.Builder by)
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
				Internal.Refine(by.Internal);
				Security.Refine(by.Security);
				Key.Refine(by.Key);
				RootFieldGroups.Refine(by.RootFieldGroups);
				Fields.Refine(by.Fields);
				Indexes.Refine(by.Indexes);
			}


			#endregion



			/// <summary>
			/// Built-in fields are added to Fields before the fields from the flattened root
			/// groups.
			/// </summary>
			void DoSetup()
			{
				Key.Required.Value = true;
				Fields.AddDefaultItems(GetBuiltInFields);
				Fields.AddDefaultItems(RootFieldGroups.Flatten);
			}


			#region ITableLikeBuilder


			#region IMetadataObjectBuilder


			/// <summary>
			/// Namespace "App", Class "Reg" and Name "Prices" give "App.Reg.Prices"; with an empty
			/// Class the result is "App.Prices". Under another builder the result is the owner's
			/// FullName followed by ".Prices".
			/// </summary>
			string IMetadataObjectBuilder.FullName
			{
				get
				{
					return GetOwner() is IMetadataObjectBuilder o ? o.FullName + "." + Name.Value
						: Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "") + "." + Name.Value;
				}
			}
			IMetadataUiBuilder IMetadataObjectBuilder.Ui { get => Ui; }


			#endregion



			/// <summary>
			/// Exposes the field builders held by the Fields collection builder.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields { get => Fields.GetValues(); }
			/// <summary>
			/// Being an iterator, the Security.Disabled check runs only when AddDefaultItems
			/// enumerates it, not when DoSetup hands it over.
			/// </summary>
			private IEnumerable<Field.Builder> GetBuiltInFields()
			{
				if (!Security.Disabled.Value)
					yield return Field.Builder.NewLabelThumbprintField(this);
			}


			#endregion
		}



		/// <summary>
		/// Runtime collection of built InfoReg objects.
		/// </summary>
		public class Collection : Metadata.Collection<InfoReg>
		{
			/// <summary>
			/// Created through Collection.Builder.Build.
			/// </summary>
			private Collection(Item owner, InfoReg.Collection.Builder builder)
				: base(owner, builder) { }


			/// <summary>
			/// Clones each item, in iteration order, into a new builder owned by the target
			/// collection's owner.
			/// </summary>
			public void CopyTo(InfoReg.Collection.Builder value)
			{
				var parent = value.GetOwner();
				foreach (var importItem in this)
					value.Add(importItem.Clone(parent));
			}


			public class Builder : CollectionBuilder<InfoReg.Builder, InfoReg>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name) { }


				/// <summary>
				/// Setup and Validate only defer to the base collection builder.
				/// </summary>
				public override void Setup()
				{
					base.Setup();
				}


				public override void Validate(Metadata.Collection<InfoReg> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Returns a new Collection on each call; it does not cache one.
				/// </summary>
				public Collection Build(Item owner)
				{
					return new Collection(owner, this);
				}
			}
		}



		/// <summary>
		/// Fills an InfoReg.Builder from XML; the parameterless form creates a fresh builder with
		/// no owner.
		/// </summary>
		public class Parser : Parser<InfoReg.Builder>
		{
			public Parser() : this(null, null) { }
			public Parser(InfoReg.Builder target, ItemBuilder owner) : base(target ?? new InfoReg.Builder(owner)) { }


			/// <summary>
			/// Element names are matched in the namespace of the parent element. Scalars set
			/// builder properties, and single parts are parsed into the existing nested builders.
			/// Each FieldGroup, Field or Index element adds one newly parsed builder, so repeated
			/// elements accumulate. Unknown names return false.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				XNamespace ns = value.Name.Namespace;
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
					new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}
				else if (e.Name == ns + "Storage")
				{
					new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
					return true;
				}
				else if (e.Name == ns + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}
				else if (e.Name == ns + "Internal")
				{
					_Target.Internal.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "Security")
				{
					new Security.Parser(_Target.Security, _Target).Parse(e);
					return true;
				}
				else if (e.Name == ns + "Key")
				{
					new FieldNames.Parser(_Target.Key, _Target).Parse(e);
					return true;
				}
				else if (e.Name == ns + "FieldGroup")
				{
					_Target.RootFieldGroups.Add(new FieldGroup.Parser(null, _Target).Parse(e));
					return true;
				}
				else if (e.Name == ns + "Field")
				{
					_Target.Fields.Add(new Field.Parser(null, _Target).Parse(e));
					return true;
				}
				else if (e.Name == ns + "Index")
				{
					_Target.Indexes.Add(new Index.Parser(null, _Target).Parse(e));
					return true;
				}
				return false;
			}


			/// <summary>
			/// The name is split at its first dot: "Ui.Caption" becomes name "Ui" and aname
			/// "Caption", and "Ui.A.B" keeps "A.B" as aname. A null name throws. Scalar properties
			/// reject any dotted suffix, and nested parts receive the suffix through their own
			/// parser.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				// Разбор атрибутов:
				string aname = null;
				var p = name?.IndexOf('.') ?? -1;
				if (p >= 0)
				{
					aname = name.Substring(p + 1); // переходный атрибут вида Name.Attr
					name = name.Substring(0, p);
				}
				else
					aname = null;
				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				else if (name == "DbName")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value = value;
					return true;
				}
				else if (name == "Namespace")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				else if (name == "Class")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				else if (name == "Name")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else if (name == "NamePlural")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
					return true;
				}
				else if (name == "Group")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
					return true;
				}
				else if (name == "Ui")
				{
					// aname is null here when the attribute is a bare "Ui"; it is passed on
					// unchanged.
					new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(aname, value);
					return true;
				}
				else if (name == "Storage")
				{
					new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(aname, value);
					return true;
				}
				else if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(aname, value);
					return true;
				}
				else if (name == "Internal")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
					return true;
				}
				else if (name == "Security")
				{
					new Security.Parser(_Target.Security, _Target).ParseAttribute(aname, value);
					return true;
				}
				else if (name == "Key")
				{
					new FieldNames.Parser(_Target.Key, _Target).ParseAttribute(aname, value);
					return true;
				}
				return false;
			}
		}



		/// <summary>
		/// Writes an InfoReg as one element whose name the caller chooses: attributes first, then
		/// child elements.
		/// </summary>
		public class Serializer : ISerializer<InfoReg>
		{
			public void Serialize(string name, InfoReg value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}


			/// <summary>
			/// Only scalars recorded as explicit are written, so derived values such as the default
			/// NamePlural or DbName are left out. Guid and bool values go through XmlConvert.
			/// </summary>
			protected void SerializeAttributes(InfoReg value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit)
					w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if (value[_ => _.DbName].Explicit)
					w.WriteAttributeString("DbName", value.DbName);
				if (value[_ => _.Namespace].Explicit)
					w.WriteAttributeString("Namespace", value.Namespace);
				if (value[_ => _.Class].Explicit)
					w.WriteAttributeString("Class", value.Class);
				if (value[_ => _.Name].Explicit)
					w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.NamePlural].Explicit)
					w.WriteAttributeString("NamePlural", value.NamePlural);
				if (value[_ => _.Group].Explicit)
					w.WriteAttributeString("Group", value.Group);
				if (value[_ => _.Internal].Explicit)
					w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
			}


			/// <summary>
			/// Nested parts are always written. Each collection item becomes a repeated FieldGroup,
			/// Field or Index element, the same names that Parser.ParseElement reads.
			/// </summary>
			protected void SerializeElements(InfoReg value, XmlWriter w)
			{
				// value.Ui as MetadataUi
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				// value.Storage as TableStorage
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				// value.Doc as Documentation
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				// value.Security as Security
				new Security.Serializer().Serialize("Security", value.Security, w);
				// value.Key as FieldNames
				new FieldNames.Serializer().Serialize("Key", value.Key, w);
				// value.RootFieldGroups as FieldGroup.Collection
				foreach (var it in value.RootFieldGroups)
					new FieldGroup.Serializer().Serialize("FieldGroup", it, w);
				// value.Fields as Field.Collection
				foreach (var it in value.Fields)
					new Field.Serializer().Serialize("Field", it, w);
				// value.Indexes as Index.Collection
				foreach (var it in value.Indexes)
					new Index.Serializer().Serialize("Index", it, w);
			}
		}



		/// <summary>
		/// Editable design-time model with plain settable properties and child designers for the
		/// nested parts; it loads the same element and attribute names as the Parser.
		/// </summary>
		public class Designer : Design.DesignerBase, Design.IDesignObject
		{
			private static Guid ΞIconId = Guid.Parse("1c61cb7a-5b2a-4d58-8216-bab58b679f53");


			public Designer() : this(null) { }
			/// <summary>
			/// The child designers are registered in a fixed order that matches the serialized
			/// element order.
			/// </summary>
			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞSecurity);
				_Children.Add(ΞKey);
				_Children.Add(ΞRootFieldGroups);
				_Children.Add(ΞFields);
				_Children.Add(ΞIndexes);
			}


			MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			Security.Designer ΞSecurity = new Security.Designer("Security");
			FieldNames.Designer ΞKey = new FieldNames.Designer("Key");
			FieldGroup.CollectionDesigner ΞRootFieldGroups = new FieldGroup.CollectionDesigner("RootFieldGroups");
			Field.CollectionDesigner ΞFields = new Field.CollectionDesigner("Fields");
			Index.CollectionDesigner ΞIndexes = new Index.CollectionDesigner("Indexes");


			/// <summary>
			/// The Base64 image text is decoded inside a delegate, so decoding happens only when
			/// the Icon invokes it.
			/// </summary>
			protected override Design.Icon GetIcon() => new Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAfUlEQVR4Xr2S0QqAIAxF+6S+wV8r9qXVqwVjr9YNBskUNazBxYdxzgZu6FrMPIqIvxJqkoSJKDjnSlGBhadpvoHdHybrsqFvBQ8YAAQ5GG9SULM2YMiyAjRz0X5RYKYawV8bvBZovhPgK4kIAt8qiGAcX+sdGDgSVEXhnnUCqDdOFRX+jigAAAAASUVORK5CYII="));


			/// <summary>
			/// A null Name shows as "?".
			/// </summary>
			protected override string GetCaption() => "InfoReg: " + (Name ?? "?");
			Design.IDesignNode Design.IDesignObject.Node { get => this; }



			#region Parameters


			/// <summary>
			/// Browsable properties appear in a property grid with their Description text as the
			/// label.
			/// </summary>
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



			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Только на сервере")]
			public bool Internal { get; set; }



			#endregion



			#region Loading


			/// <summary>
			/// Uses the same element names as Parser.ParseElement but compares bare names with no
			/// XML namespace. Each collection element appends a new child designer and loads into
			/// it.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				if (e.Name == "Id")
				{
					Id = Parser.ParseGuid(e.Value);
					return true;
				}
				else if (e.Name == "DbName")
				{
					DbName = e.Value;
					return true;
				}
				else if (e.Name == "Namespace")
				{
					Namespace = e.Value;
					return true;
				}
				else if (e.Name == "Class")
				{
					Class = e.Value;
					return true;
				}
				else if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else if (e.Name == "NamePlural")
				{
					NamePlural = e.Value;
					return true;
				}
				else if (e.Name == "Group")
				{
					Group = e.Value;
					return true;
				}
				else if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				else if (e.Name == "Storage")
				{
					ΞStorage.Load(e);
					return true;
				}
				else if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else if (e.Name == "Internal")
				{
					Internal = Parser.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == "Security")
				{
					ΞSecurity.Load(e);
					return true;
				}
				else if (e.Name == "Key")
				{
					ΞKey.Load(e);
					return true;
				}
				else if (e.Name == "FieldGroup")
				{
					var x = ΞRootFieldGroups.Append();
					x.Load(e);
					return true;
				}
				else if (e.Name == "Field")
				{
					var x = ΞFields.Append();
					x.Load(e);
					return true;
				}
				else if (e.Name == "Index")
				{
					var x = ΞIndexes.Append();
					x.Load(e);
					return true;
				}
				return false;
			}


			/// <summary>
			/// Splits dotted attribute names the same way as Parser.ParseAttribute, and routes the
			/// suffix to the child designer's LoadAttribute.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				// Разбор атрибутов:
				string aname = null;
				var p = name?.IndexOf('.') ?? -1;
				if (p >= 0)
				{
					aname = name.Substring(p + 1); // переходный атрибут вида Name.Attr
					name = name.Substring(0, p);
				}
				else
					aname = null;
				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Id = Parser.ParseGuid(value);
					return true;
				}
				else if (name == "DbName")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				else if (name == "Namespace")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				else if (name == "Class")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				else if (name == "Name")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else if (name == "NamePlural")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
					return true;
				}
				else if (name == "Group")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				else if (name == "Ui")
				{
					ΞUi.LoadAttribute(aname, value);
					return true;
				}
				else if (name == "Storage")
				{
					ΞStorage.LoadAttribute(aname, value);
					return true;
				}
				else if (name == "Doc")
				{
					ΞDoc.LoadAttribute(aname, value);
					return true;
				}
				else if (name == "Internal")
				{
					if (aname != null) throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
					return true;
				}
				else if (name == "Security")
				{
					ΞSecurity.LoadAttribute(aname, value);
					return true;
				}
				else if (name == "Key")
				{
					ΞKey.LoadAttribute(aname, value);
					return true;
				}
				return false;
			}


			#endregion
		}
	}
}
