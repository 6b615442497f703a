/*
 * Describes one history register as metadata and moves it between XML, a mutable builder, an
 * immutable object and a property-grid designer. Parser reads XML elements and attributes into a
 * Builder. Builder.Build runs Setup once, which installs defaults, built-in fields and default
 * indexes, then constructs the HistoryReg, fills it in Populate and checks it in Validate.
 * Populate records which properties were given explicitly in ΞInfo, and Serializer writes only
 * those scalar attributes back out. Clone and CopyTo turn a built register back into a builder.
 * Last derives a second table from the dimensions, Period and measures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;
using Ragtime.Metadata.Design;
using Ragtime.Dev;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata {

/// <summary>
/// Регистр с историей с алгоритмом <see cref="Dev.Idea"/> "Регистр с историей"
/// </summary>
[DebuggerDisplay("FullName: {FullName}")]
[DataContract]
public class HistoryReg : Item
	, IMetadataObject
	, ITableLike
	, IHasType
	, IHasId
	, IHasName
{
	/// <summary>
	/// Names of the built-in fields, the two default indexes and the Last child item. Builders use
	/// them as field names, and Parser and Serializer use ID as the XML name of the Id property.
	/// </summary>
	public const string ID = "Id";
	public const string PERIOD = "Period";
	public const string OWNER = "Owner";
	public const string OWNER_REF = "OwnerRef";
	public const string OWNER_TYPE_CAPTION = "OwnerTypeCaption";
	public const string OWNER_EDITION = "OwnerEdition";
	public const string TRANSITION_REF = "TransitionRef";
	public const string DOC_NO = "DocNo";
	public const string DOC_DATE = "DocDate";
	public const string CREATE_DATE = "CreateDate";
	public const string CREATE_USER_REF = "CreateUserRef";
	public const string COMMENT = "Comment";
	public const string LAST = "Last";
	public const string OWNER_STATUS_NAME = "OwnerStatusName";

	#region ITableLike implementation

	/// <summary>
	/// Seen through ITableLike, a register has no child tables and no field groups, so any walk
	/// over children stops at this level.
	/// </summary>
	ICollection<ITableLike> ITableLike.Children => EmptyChildren;
	IReadOnlyList<FieldGroup> ITableLike.FieldGroups => EmptyFieldGroups;

	/// <summary>
	/// The ITableLike key is MainKey, which DoPopulate sets to the Id field alone.
	/// </summary>
	FieldNames ITableLike.Key => MainKey;
	/// <summary>
	/// Looks up a field by name in Fields. DoSetup adds Period, Comment and TransitionRef as
	/// default items, so these lookups normally find a field.
	/// </summary>
	public Field PeriodField => Fields.Get(PERIOD);
	public Field CommentField => Fields.Get(COMMENT);
	public Field TransitionRefField => Fields.Get(TRANSITION_REF);
	/// <summary>
	/// True only when security is not disabled and Guard is a non-empty string. A disabled Security
	/// returns false even when Guard is set.
	/// </summary>
	public bool Secured => !Security.Disabled && Ragtime.Utils.IsNotNullOrEmpty(Security.Guard);

	/// <summary>
	/// Имена полей основного ключа для индексов в БД
	/// </summary>
	public FieldNames MainKey
		{ get; private set; }

	/// <summary>
	/// Имена полей ключа для таблицы Last
	///	</summary> 
	public FieldNames LastKey
		{ get; private set; }

	/// <summary>
	/// Checks the name against the dimension list only, with no lookup in Fields.
	/// </summary>
	public bool IsDimensionField(string fieldName) => Dimensions.Has(fieldName);
	
	/// <summary>
	/// Checks the name against the measure list only, in the same way as IsDimensionField.
	/// </summary>
	public bool IsMeasureField(string fieldName) => Measures.Has(fieldName);
	
	#endregion // ITableLike implementation

	/// <summary>
	/// Описание таблицы внутри БД
	/// </summary>
	public DataClass Last => Utils.Cached(ref _Last, () =>
	{
		// Built on first access and cached in _Last through Utils.Cached. The builder has no owner
		// of its own, and the result becomes a child of this register through Build(this, …).
		// Namespace stays the register's Namespace and Class becomes the register's Name, which
		// places the Last table under the register.
		var bld = new DataClass.Builder(null);
		bld.Namespace.Value = Namespace;
		bld.Class.Value = Name;
		bld.Name.Value = LAST;
		// The Id is derived, not stored: register Id plus the name "Last" are hashed with
		// MurmurGuid. The same register therefore always gives the same Last Id across loads and
		// processes.
		bld.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(Id)
			.Append(bld.Name.Value).Build(true, false));
		bld.Doc.Summary.Value = "Последнее значение";
		// The key is the comma-joined dimension names. For example, dimensions Account and
		// Currency give the key "Account,Currency", so one row is kept per combination.
		bld.Key.Fields.Value = Dimensions.GetFieldNames().Join(",");
		bld.Ui.Caption.Value = Ui.Caption + ": Последние значения";
		// The storage name gets a suffix, so a register stored as "Rates" gets a Last table named
		// "Rates_Last".
		bld.Storage.Name.Value = Storage.Name + "_Last";
		// Column order is dimensions, then Period, then measures. Each field is cloned into bld so
		// that the register's own Field objects keep their owner.
		bld.Fields.AddRange(Dimensions.GetFields().Select(b => b.Clone(bld)));
		bld.Fields.Add(PeriodField.Clone(bld));
		bld.Fields.AddRange(Measures.GetFields().Select(b => b.Clone(bld)));
		// Index 0 and no collection. Reached by name through GetChildItem("Last") as well as
		// through this property.
		return bld.Build(this, null, 0);
	});
		/// <summary>
		/// Cache for Last, filled once by Utils.Cached.
		/// </summary>
		DataClass _Last;

	#region Construction	

		/// <summary>
		/// Holds the explicit flag of each scalar property, set by Builder.Populate. The indexer
		/// and Serializer read it.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Protected, so instances come from Builder.Build, which sets every property right after
		/// this constructor returns.
		/// </summary>
		protected HistoryReg(Item owner, Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
			{
			}

	#endregion // Construction	

	#region IMetadataObjectBase

		/// <summary>
		/// Stored only through the interface. Nothing in this class reads it.
		/// </summary>
		string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName => GetType().Name;

	#endregion // IMetadataObject

	#region IMetadataObject

		/// <summary>
		/// The Russian name is the plain Name.
		/// </summary>
		string IMetadataObject.NameRu => Name;

		/// <summary>
		/// Полное имя (для типа) без пробелов (с разделителями + или .)
		/// </summary>
		[DataMember]
		public string FullName
		{
			// Without a metadata owner, the name is Namespace, then the Class part chosen by
			// Ragtime.Utils.IfAssigned, then "." and Name. With an owner, it is the owner's
			// FullName + "." + Name.
			get
			{
			var owner = GetOwner() as IMetadataObject;
			if (null == owner)
				{
				return Namespace + Ragtime.Utils.IfAssigned(Class, @"." + Class, "") + @"." + Name;
				}
			else
				{
				return owner.FullName + "." + Name;
				}
			}
		}

		public string EntityTypeName
		{
			get
			{
			// Uses "+" as the nested-type separator. Without an owner it is Namespace, then the
			// Class part chosen by IfAssigned, then Name. With an owner it is the owner's
			// EntityType followed by "+" and Name.
			var owner = GetOwner() as IMetadataObject;
			if (null == owner)
				{
				return Namespace + Ragtime.Utils.IfAssigned(Class, @"." + Class + "+", ".") + Name;
				}
			else
				{
				return owner.EntityType + "+" + Name;
				}
			}
		}

		/// <summary>
		/// Serialized on first read with Serializer, using the runtime type name as the root
		/// element, then kept in ΞAsXmlBytes. When IMetadataObjectBuilder.Build was given a source
		/// element, the cache already holds that source's bytes and no serialization happens.
		/// </summary>
		byte[] IMetadataObject.AsXmlBytes => ΞAsXmlBytes
			?? (ΞAsXmlBytes = this.Serialize<HistoryReg>(new Serializer(), GetType().Name, this));
		byte[] ΞAsXmlBytes;

		/// <summary>
		/// Only an owner that is itself an IMetadataObject counts; any other owner gives null.
		/// </summary>
		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		/// <summary>
		/// Each Ui and Doc interface member returns the same object as the public property.
		/// </summary>
		IMetadataUi IMetadataObject.Ui => Ui;
		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		IDocumentation IMetadataObject.Doc => Doc;
		IDocumentationBase IMetadataObjectBase.Doc => Doc;
		
		/// <summary>
		/// Header creation is delegated to MetadataHeader.Create with this register.
		/// </summary>
		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);
		
		/// <summary>
		/// The draft state is decided by MetadataObject.IsDraft, not stored here.
		/// </summary>
		public bool Draft => MetadataObject.IsDraft(this);

		#endregion // IMetadataObject
		
		/// <summary>
		/// Class counts as present only when it is non-empty.
		/// </summary>
		public bool HasClass => Class.IsNotNullOrEmpty();

		#region ITableLike

		/// <summary>
		/// A register extends nothing, has no base table, and uses neither full-text lookup nor
		/// traits.
		/// </summary>
		string ITableLike.Extends => null;
		ITableLike ITableLike.Base => null;

		bool ITableLike.UseFulltextLookup => false;
		bool ITableLike.UseTraits => false;
		ITableStorage ITableLike.Storage => Storage;
		IUi ITableLike.Ui => Ui;
		Documentation ITableLike.Doc => Doc;

		/// <summary>
		/// Exposes the same Fields collection that Builder.Populate assigns.
		/// </summary>
		ICollection<Field> ITableLike.Fields => Fields;

		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
		foreach(var i in Fields)
			{
			yield return i;
			}

		if (children)
			{
			foreach(var i in (this as ITableLike).Children)
				{
				foreach(var j in i.GetFields(@base: @base, children: children, aux: false))
					{
					yield return j;
					}
				}
			}
		}

		#endregion // ITableLike

	#region HistoryReg

		#region IHasType

			public Type EntityType
			{
				get
				{
				// Reading the type before IHasType.SetType has run throws OperationError with
				// error code "EA077A37365B" and this item's path in the message.
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
				}
			}
			Type ΞEntityType;

			/// <summary>
			/// Keeps only the Type from the TypeInfo. Each later call replaces it.
			/// </summary>
			void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		#endregion // IHasType

		/// <summary>
		/// Уникальный идентификатор для идентификации в интерфейсе программистов и при межкомпонентном взаимодействии.
		/// </summary>
		[DataMember]
		public Guid Id
		{
			get
			{
				return ΞId;
			}
			// All the protected setters here are used by the nested Builder.Populate, which can
			// reach them because it is nested in this class.
			protected set => ΞId = value;
		}

		/// <summary>
		/// Backing fields such as this one are written only through the setters above.
		/// </summary>
		Guid ΞId;


		/// <summary>
		/// Name of DB in configuration file
		/// </summary>
		[DataMember]
		public string DbName
		{
			// Builder.Setup supplies "Main" as the default when the metadata names no database.
			get
			{
				return ΞDbName;
			}
			protected set => ΞDbName = value;
		}

		string ΞDbName;


		/// <summary>
		/// Builder.Validate requires Namespace, and FullName starts with it when there is no owner.
		/// </summary>
		[DataMember]
		public string Namespace
		{
			get
			{
				return ΞNamespace;
			}
			protected set => ΞNamespace = value;
		}

		string ΞNamespace;


		/// <summary>
		/// Optional. When present, it sits between Namespace and Name in FullName and
		/// EntityTypeName.
		/// </summary>
		[DataMember]
		public string Class
		{
			get
			{
				return ΞClass;
			}
			protected set => ΞClass = value;
		}

		string ΞClass;


		/// <summary>
		///  Наименование
		/// </summary>
		[DataMember]
		public string Name
		{
			// Builder.Validate requires it, and it must differ from NamePlural. Builder.GetKey
			// also uses it as the item key.
			get
			{
				return ΞName;
			}
			protected set => ΞName = value;
		}

		string ΞName;


		/// <summary>
		/// Наименование во множественном числе
		/// </summary>
		[DataMember]
		public string NamePlural
		{
			// Defaults to Name + "s" in the builder, so "Rate" gives "Rates" unless set
			// explicitly.
			get
			{
				return ΞNamePlural;
			}
			protected set => ΞNamePlural = value;
		}

		string ΞNamePlural;


		/// <summary>
		///  Визуальная группа в списке регистров GUI. Элементы группы разделяются прямым слэшем: /. Чтобы добавить корневую папку, начните список знаком прямого слэша /. Чтобы воспринимались ссылки типа o:/Panel1/SomeFormName строка представления метаданных должна вычисляться как @"/" + Group + '/' + Name. Здесь True здесь
		/// </summary>
		[DataMember]
		public string Group
		{
			get
			{
				return ΞGroup;
			}
			protected set => ΞGroup = value;
		}

		string ΞGroup;


		/// <summary>
		///  Параметры отображения для пользовательского интерфейса
		/// </summary>
		[DataMember]
		public MetadataUi Ui
			{ get; protected set; }


		/// <summary>
		/// Настройки хранения в БД
		/// </summary>
		[DataMember]
		public TableStorage Storage
			{ get; protected set; }


		/// <summary>
		///  Документация на объект
		/// </summary>
		[DataMember]
		public Documentation Doc
			{ get; protected set; }


		/// <summary>
		/// Серверный объект, не доступный для клиентского приложения
		/// </summary>
		[DataMember]
		public bool Internal
		{
			// Copied unchanged from the builder and written to XML only when given explicitly.
			get
			{
				return ΞInternal;
			}
			protected set => ΞInternal = value;
		}

		bool ΞInternal;


		/// <summary>
		/// Параметры безопасности к данным объекта
		/// </summary>
		[DataMember]
		public Security Security
			{ get; protected set; }


		/// <summary>
		/// Состав
		/// </summary>
		[DataMember]
		public Field.Collection Fields
			{ get; private set; }


		/// <summary>
		/// Измерения объекта, служат для индексации и поиска данных
		/// </summary>
		[DataMember]
		public FieldNames Dimensions
			{ get; protected set; }


		/// <summary>
		/// Собственно данные объекта
		/// </summary>
		[DataMember]
		public FieldNames Measures
			{ get; protected set; }


		/// <summary>
		/// Периодичность вычисления значения по умолчанию: DateGranularity.Day
		/// </summary>
		[DataMember]
		public DateGranularity DefaultGranularity
		{
			// Plain enum value. Serializer writes its ToString name, which Parser reads back with
			// ParseEnum.
			get
			{
				return ΞDefaultGranularity;
			}
			protected set => ΞDefaultGranularity = value;
		}

		DateGranularity ΞDefaultGranularity;


		/// <summary>
		/// Использовать идентификатор перехода (объекта, перевода документа в следующий статус...)
		/// </summary>
		[DataMember]
		public bool UseTransitionRef
		{
			// Only its explicit value matters to NewTransitionRefField, which marks the
			// TransitionRef field as not used unless it is set.
			get
			{
				return ΞUseTransitionRef;
			}
			protected set => ΞUseTransitionRef = value;
		}

		bool ΞUseTransitionRef;


		/// <summary>
		/// Always holds the built-in Owner and DocNo indexes after setup, plus any Index elements
		/// from the metadata.
		/// </summary>
		[DataMember]
		public Index.Collection Indexes
			{ get; private set; }

	#endregion


		
	/// <summary>
	/// Расширяет средства доступа к информации о некоторых членах класса. 
	/// Если свойство не было проинициализировано, считается что pi.Explicit == false.
	/// </summary>
	public IPropertyInfo this[Expression<Func<HistoryReg, object>> propertySelector]
	{
		// Looks up property info by selector expression, for example this[_ => _.Name].Explicit.
		// Serializer relies on it to skip properties that were never given.
		get	{ return ΞInfo.Get(propertySelector); }
	}
	
	/// <summary>
	/// Returns a fresh builder with BasedOn pointing back to this register and all properties
	/// copied into it. When owner is null, the builder has no owner.
	/// </summary>
	public Builder Clone(ItemBuilder owner = null)
	{
		var result = new Builder(owner);
		result.BasedOn = this;
		CopyTo(result);
		return result;
	}

	/// <summary>
	/// init runs after the copy, so anything it sets overrides the copied values.
	/// </summary>
	public Builder Clone(ItemBuilder owner, Action<Builder> init)
	{
		var result = Clone(owner);
		init(result);
		return result;
	}
	
	/// <summary>
	/// Scalars are assigned through Value, and nested items copy themselves into the matching
	/// builders. MainKey, LastKey and Last are not copied because building the target recomputes
	/// them.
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
		value.Internal.Value = Internal;
		Security.CopyTo(value.Security);
		Fields.CopyTo(value.Fields);
		Dimensions.CopyTo(value.Dimensions);
		Measures.CopyTo(value.Measures);
		value.DefaultGranularity.Value = DefaultGranularity;
		value.UseTransitionRef.Value = UseTransitionRef;
		Indexes.CopyTo(value.Indexes);
	}

	/// <summary>
	/// Resolves child items by name for the base Item class. Unmatched names go to DoGetChildItem,
	/// which knows only "Last"; any other name returns null. Fields and Indexes are collections and
	/// are resolved by GetChildCollection.
	/// </summary>
	protected override Item GetChildItem(string name)
		{
		switch (name)
			{
			case "Ui":
				return Ui;
			case "Storage":
				return Storage;
			case "Doc":
				return Doc;
			case "Security":
				return Security;
			case "Dimensions":
				return Dimensions;
			case "Measures":
				return Measures;
			default:
				Item result = null;
				DoGetChildItem(name, ref result);
				return result;
			}
		}

	/// <summary>
	/// The result passed in by ref stays null for every name except LAST.
	/// </summary>
	private void DoGetChildItem(string name, ref Item result)
		{
		switch (name)
			{
			// Touching Last here builds and caches the derived table if it was not built yet.
			case LAST: result = Last; break;
			}
		}

	/// <summary>
	/// Only "Fields" and "Indexes" are collections; every other name gives null.
	/// </summary>
	protected override Metadata.Collection GetChildCollection(string name)
		{
		switch (name)
			{
			case "Fields":
				return Fields;
			case "Indexes":
				return Indexes;
			}

		return null;
		}


		/// <summary>
		/// Mutable counterpart of HistoryReg. Each property is a Property or a nested builder that
		/// can hold an explicit value or a default, copy itself and be refined. Build turns it into
		/// a register only once.
		/// </summary>
		public class Builder : ItemBuilder
			, IItemBuilder<Builder, HistoryReg>
			, IMetadataObjectBuilder
			, ITableLikeBuilder
		{
			/// <summary>
			/// Every nested builder takes this builder as owner, so their defaults and lookups can
			/// reach back to the register builder.
			/// </summary>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				Fields = new Field.Collection.Builder(this, "Fields");
				Dimensions = new FieldNames.Builder(this);
				Measures = new FieldNames.Builder(this);
				Indexes = new Index.Collection.Builder(this, "Indexes");
			}

			/// <summary>
			/// init runs after all nested builders exist, so it can set nested values such as
			/// Ui.Caption.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			/// <summary>
			/// Уникальный идентификатор для идентификации в интерфейсе программистов и при межкомпонентном взаимодействии.
			/// </summary>
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");

			/// <summary>
			/// Name of DB in configuration file
			/// </summary>
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");

			/// <summary>
			/// Required by Validate, and the first part of FullName when there is no owner.
			/// </summary>
			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");

			/// <summary>
			/// Optional. When non-empty, it is inserted between Namespace and Name in FullName.
			/// </summary>
			public Property<string> Class { get; private set; } = new Property<string>("Class");

			/// <summary>
			///  Наименование
			/// </summary>
			public Property<string> Name { get; private set; } = new Property<string>("Name");

			/// <summary>
			/// Наименование во множественном числе
			/// </summary>
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");

			/// <summary>
			///  Визуальная группа в списке регистров GUI. Элементы группы разделяются прямым слэшем: /. Чтобы добавить корневую папку, начните список знаком прямого слэша /. Чтобы воспринимались ссылки типа o:/Panel1/SomeFormName строка представления метаданных должна вычисляться как @"/" + Group + '/' + Name. Здесь True здесь
			/// </summary>
			public Property<string> Group { get; private set; } = new Property<string>("Group");

			/// <summary>
			///  Параметры отображения для пользовательского интерфейса
			/// </summary>
			public MetadataUi.Builder Ui { get; private set; }

			/// <summary>
			/// Настройки хранения в БД
			/// </summary>
			public TableStorage.Builder Storage { get; private set; }

			/// <summary>
			///  Документация на объект
			/// </summary>
			public Documentation.Builder Doc { get; private set; }

			/// <summary>
			/// Серверный объект, не доступный для клиентского приложения
			/// </summary>
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");

			/// <summary>
			/// Параметры безопасности к данным объекта
			/// </summary>
			public Security.Builder Security { get; private set; }

			/// <summary>
			/// Состав
			/// </summary>
			public Field.Collection.Builder Fields { get; private set; }

			/// <summary>
			/// Измерения объекта, служат для индексации и поиска данных
			/// </summary>
			public FieldNames.Builder Dimensions { get; private set; }

			/// <summary>
			/// Собственно данные объекта
			/// </summary>
			public FieldNames.Builder Measures { get; private set; }

			/// <summary>
			/// Периодичность вычисления значения по умолчанию: DateGranularity.Day
			/// </summary>
			public Property<DateGranularity> DefaultGranularity { get; private set; } = new Property<DateGranularity>("DefaultGranularity");

			/// <summary>
			/// Использовать идентификатор перехода (объекта, перевода документа в следующий статус...)
			/// </summary>
			public Property<bool> UseTransitionRef { get; private set; } = new Property<bool>("UseTransitionRef");

			/// <summary>
			/// Created in the constructor. Parser appends one builder per Index element, and
			/// DoSetup adds the default indexes.
			/// </summary>
			public Index.Collection.Builder Indexes { get; private set; }

		/// <summary>
		/// Builds a standalone FieldNames item from a comma-separated list, owned by the finished
		/// register. DoPopulate uses it for MainKey and LastKey.
		/// </summary>
		private FieldNames NewFieldNames(HistoryReg owner, string fields) =>
				new FieldNames.Builder(this, b => b.Fields.Value = fields).Build(owner, null, 0);
			
			/// <summary>
			/// Set by HistoryReg.Clone to the register this builder was copied from. Builder.Clone
			/// does not set it.
			/// </summary>
			public HistoryReg BasedOn;

		/// <summary>
		/// Title shown for this builder, for example "HistoryReg(Rates)".
		/// </summary>
		protected override string GetTitle() => "HistoryReg(" + Name.Value + ")";
		
		/// <summary>
		/// The key is the Name, so a register in a collection is found by its name.
		/// </summary>
		public override string GetKey() => Name.Value;

		/// <summary>
		/// The single result of Build. Once set, later Build calls return it unchanged.
		/// </summary>
		HistoryReg ΞResult;

		/// <summary>
		/// Runs Setup, construction, _Position copy, Populate and Validate only on the first call.
		/// Later calls ignore their owner, collection and index arguments and return the same
		/// instance, so builder edits made after the first Build never reach the result.
		/// </summary>
		public HistoryReg Build(Item owner, Metadata.Collection collection, int index)
			{
			if (null == ΞResult)
				{
				Setup();
				ΞResult = new HistoryReg(owner, collection, GetKey(), index);
				ΞResult._Position = _Position;
				Populate(ΞResult);
				Validate(ΞResult);
				}

			return ΞResult;
			}

		#region IMetadataObjectBuilder

		IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
			// Builds with no owner or collection and index Int32.MinValue. When a source element
			// is given, its bytes fill the result's AsXmlBytes cache, so that property returns the
			// original XML instead of serializing again.
			var result = Build(null, null, Int32.MinValue);
			if (null != source)
				result.ΞAsXmlBytes = source.SaveToBytes();
			return result;
			}

		/// <summary>
		/// The untyped IBuilder entry point goes through the same path.
		/// </summary>
		IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

		string IMetadataObjectBuilder.FullName
			{
			get
			{
			// For an ownerless builder with Namespace "Acc", Class "Regs" and Name "Rates", the
			// result is "Acc.Regs.Rates"; with an empty Class it is "Acc.Rates". With an owner
			// builder it is the owner's FullName + ".Rates".
			var owner = GetOwner() as IMetadataObjectBuilder;
			if (null == owner)
				{
				return Namespace.Value + (Class.Value.IsNotNullOrEmpty() ? @"." + Class.Value : "") + @"." + Name.Value;
				}
			else
				{
				return owner.FullName + "." + Name.Value;
				}
			}
			}

		/// <summary>
		/// Exposes the same Ui builder through the interface.
		/// </summary>
		IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;

		#endregion // IMetadataObjectBuilder

		/// <summary>
		/// Each scalar is copied and then registered in ΞInfo, which is where the explicit flag
		/// that Serializer reads comes from. Nested items are built with the new register as owner
		/// and index int.MinValue. DoPopulate runs last because it reads result.Dimensions, which
		/// must already be built.
		/// </summary>
		public void Populate(HistoryReg result)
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
			result.Fields = Fields.Build(result);
			result.Dimensions = Dimensions.Build(result, null, int.MinValue);
			result.Measures = Measures.Build(result, null, int.MinValue);
			result.DefaultGranularity = DefaultGranularity.Value;
			result.ΞInfo.Set(DefaultGranularity);
			result.UseTransitionRef = UseTransitionRef.Value;
			result.ΞInfo.Set(UseTransitionRef);
			result.Indexes = Indexes.Build(result);
			DoPopulate(result);
			}

		/// <summary>
		/// Guard that keeps Setup to a single run even when Build or a caller invokes it again.
		/// </summary>
		bool ΞSetUp;

		/// <summary>
		/// Nested builders are set up first, then defaults are installed. The defaults are
		/// functions, so they are evaluated when read: NamePlural follows the current Name, Caption
		/// is picked by Utils.OneOf from the documentation summary and Name, and CaptionPlural
		/// follows Caption. DoSetup runs last to add required flags, built-in fields and indexes.
		/// </summary>
		public void Setup()
			{
			if (ΞSetUp) return;
			ΞSetUp = true;

			Ui.Setup();
			Storage.Setup();
			Doc.Setup();
			Security.Setup();
			Fields.Setup();
			Dimensions.Setup();
			Measures.Setup();
			Indexes.Setup();

			NamePlural.GetDefaultValue = _ => Name.Value + "s";
			Ui.Caption.GetDefaultValue = _ => Utils.OneOf(Doc.Summary.Value, Name.Value);
			DbName.DefaultValue = "Main";
			Ui.CaptionPlural.GetDefaultValue = _ => Ui.Caption.Value;
			DoSetup();
			}

		bool ΞValidated;

		/// <summary>
		/// Runs once per builder. Name, NamePlural and Namespace must be assigned, and Name must
		/// differ from NamePlural. With the default plural "Rate" and "Rates" pass, while an
		/// explicit NamePlural equal to Name fails.
		/// </summary>
		public void Validate(HistoryReg value)
			{
			if (ΞValidated) return;
			ΞValidated = true;

			MustBeAssigned(value.Name, Name);
			MustBeAssigned(value.NamePlural, NamePlural);
			MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
			MustBeAssigned(value.Namespace, Namespace);

			DoValidate(value);
			}

		/// <summary>
		/// Unlike HistoryReg.Clone, a null owner becomes this builder, so the copy is always owned.
		/// BasedOn is not set.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
			{
			var result = new Builder(owner ?? this);
			CopyTo(result);
			return result;
			}
		
		/// <summary>
		/// Each property and nested builder copies itself into its counterpart on the target, in
		/// the same order as the fields are declared.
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
			Internal.CopyTo(to.Internal);
			Security.CopyTo(to.Security);
			Fields.CopyTo(to.Fields);
			Dimensions.CopyTo(to.Dimensions);
			Measures.CopyTo(to.Measures);
			DefaultGranularity.CopyTo(to.DefaultGranularity);
			UseTransitionRef.CopyTo(to.UseTransitionRef);
			Indexes.CopyTo(to.Indexes);
			}
		
		/// <summary>
		/// Each property and nested builder is refined by its counterpart in by. How a value wins
		/// is decided by Refine on each property.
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
			Internal.Refine(by.Internal);
			Security.Refine(by.Security);
			Fields.Refine(by.Fields);
			Dimensions.Refine(by.Dimensions);
			Measures.Refine(by.Measures);
			DefaultGranularity.Refine(by.DefaultGranularity);
			UseTransitionRef.Refine(by.UseTransitionRef);
			Indexes.Refine(by.Indexes);
			}
		
		/// <summary>
		/// Dimensions and Measures are both marked required, so a register needs at least the lists
		/// to be given.
		/// </summary>
		void DoSetup()
			{
			// Измерения и данные обязаны быть указаны
			Dimensions.Required.Value = true;
			Measures.Required.Value = true;
			
			// Поля, которые присутствуют обязательно. Чтобы запретить их создание, укажите их аналоги с NotUsed=true
			Fields.AddDefaultItems(GetBuiltInFields);
			
			
			// Необходимые индексы
			Indexes.AddDefaultItems(GetDefaultIndexes);
			}
		
		/// <summary>
		/// Yields the built-in fields in column order. The label thumbprint field is yielded only
		/// when Security.Disabled is false at the moment the sequence is enumerated, which happens
		/// when AddDefaultItems reads it.
		/// </summary>
		IEnumerable<Field.Builder> GetBuiltInFields()
			{
			yield return NewIdField();
			yield return NewOwnerRefField();
			yield return NewOwnerTypeCaptionField();
			yield return NewOwnerEditionField();
			yield return NewTransitionRefField();
			if (!Security.Disabled.Value)
			{
			yield return Field.Builder.NewLabelThumbprintField(this);
			}
			yield return NewPeriodField();
			yield return NewDocNoField();
			yield return NewDocDateField();
			yield return NewCreateDateField();
			yield return NewCreateUserRefField();
			yield return NewCommentField();
			yield return NewOwnerStatusNameField();
			}

	/// <summary>
	/// Последовательность индексов, которые должны быть созданы для этого регистра
	/// </summary>
	IEnumerable<Index.Builder> GetDefaultIndexes()
		{
		// One index on OwnerRef named Owner and one on DocNo with the same name as its field.
		yield return new Index.Builder(this, b => { b.Name.Value = OWNER; b.Fields.Value = OWNER_REF; });
		yield return new Index.Builder(this, b => { b.Name.Value = DOC_NO; b.Fields.Value = DOC_NO; });
		}

		#region New... field		

		/// <summary>
		/// A Guid filled automatically when no value is given and hidden in the UI. MainKey points
		/// at it.
		/// </summary>
		Field.Builder NewIdField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = ID;
			bld.Type.Value = "Guid";
			bld.Rules.IfEmpty.Value = FieldNoValueAction.Auto;
			bld.Doc.Summary.Value = "Идентификатор записи";
			bld.Ui.Hidden.Value = FieldHide.@true;
			return bld;
			}

		/// <summary>
		/// A reference whose target type is "*". A missing value is an error, and it is marked as a
		/// default field.
		/// </summary>
		Field.Builder NewOwnerRefField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = OWNER_REF;
			bld.RefTo.Type.Value = "*";
			bld.Rules.IfEmpty.Value = FieldNoValueAction.Error;
			bld.Doc.Summary.Value = "Документ";
			bld.Default.DefaultValue = true;
			return bld;
			}

		/// <summary>
		/// A string with storage parameter "50". Longer values are truncated rather than rejected,
		/// an empty value is an error, and filters offer a value set.
		/// </summary>
		Field.Builder NewOwnerTypeCaptionField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = OWNER_TYPE_CAPTION;
			bld.Type.Value = "string";
			bld.Storage.Param.DefaultValue = "50";
			bld.Doc.Summary.Value = "Тип документа";
			bld.Rules.IfEmpty.Value = FieldNoValueAction.Error;
			bld.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
			bld.FilterType.DefaultValue = "valueSet";
			return bld;
			}

		/// <summary>
		/// An integer, marked as a default field and filtered by value set.
		/// </summary>
		Field.Builder NewOwnerEditionField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = OWNER_EDITION;
			bld.Type.Value = "int";
			bld.Doc.Summary.Value = "Ред.";
			bld.Default.DefaultValue = true;
			bld.FilterType.DefaultValue = "valueSet";
			return bld;
			}

		/// <summary>
		/// A hidden Guid. Unless UseTransitionRef has an explicit value of true in the metadata, a
		/// do-not-use reason naming the register is attached, telling the author how to enable it.
		/// </summary>
		Field.Builder NewTransitionRefField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = TRANSITION_REF;
			bld.Type.Value = "Guid";
			bld.Doc.Summary.Value = "Переход";
			bld.Ui.Hidden.Value = FieldHide.@true;
			if (!UseTransitionRef.ExplicitValue)
				bld.DoNotUseReason.Value = "Чтобы разрешить использование TransitionRef " +
					"укажите UseTransitionRef='true' в метаданных регистра " + Name.Value;
			return bld;
			}

		/// <summary>
		/// The date of the operation, stored as NOT NULL, and an error when empty. Last copies this
		/// field into its table between dimensions and measures.
		/// </summary>
		Field.Builder NewPeriodField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = PERIOD;
			bld.Storage.CanBeNull.Value = false;
			bld.Rules.IfEmpty.Value = FieldNoValueAction.Error;
			bld.Type.Value = "DateTime";
			bld.Doc.Summary.Value = "Дата операции";
			bld.Default.DefaultValue = true;
			return bld;
			}

		/// <summary>
		/// A string with storage parameter "30", truncated when too long, default and filtered by
		/// value set.
		/// </summary>
		Field.Builder NewDocNoField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = DOC_NO;
			bld.Type.Value = "string";
			bld.Storage.Param.DefaultValue = "30";
			bld.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
			bld.Doc.Summary.Value = "№ документа";
			bld.Default.DefaultValue = true;
			bld.FilterType.DefaultValue = "valueSet";
			return bld;
			}

		/// <summary>
		/// A plain DateTime, default and filtered by value set.
		/// </summary>
		Field.Builder NewDocDateField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = DOC_DATE;
			bld.Type.Value = "DateTime";
			bld.Doc.Summary.Value = "Дата документа";
			bld.Default.DefaultValue = true;
			bld.FilterType.DefaultValue = "valueSet";
			return bld;
			}

		/// <summary>
		/// DateTimeOffset rather than DateTime, so the creation moment carries its offset.
		/// </summary>
		Field.Builder NewCreateDateField()
			{
			var bld = new Field.Builder(this);
			// Используется встроенный триггер
			bld.BuiltIn.Value = true;
			bld.Name.Value = CREATE_DATE;
			bld.Type.Value = "DateTimeOffset";
			bld.Doc.Summary.Value = "Дата создания";
			return bld;
			}

		/// <summary>
		/// A reference to Ragtime.Security.User recording who created the entry.
		/// </summary>
		Field.Builder NewCreateUserRefField()
			{
			var bld = new Field.Builder(this);
			bld.Name.Value = CREATE_USER_REF;
			bld.RefTo.Type.Value = "Ragtime.Security.User";
			bld.Doc.Summary.Value = "Кто создал";
			return bld;
			}

		/// <summary>
		/// A string with storage parameter "100", truncated when too long.
		/// </summary>
		Field.Builder NewCommentField()
			{
			var bld = new Field.Builder(this);
			bld.BuiltIn.Value = true;
			bld.Name.Value = COMMENT;
			bld.Type.Value = "string";
			bld.Storage.Param.DefaultValue = "100";
			bld.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
			bld.Doc.Summary.Value = "Комментарий";
			return bld;
			}

		/// <summary>
		/// A string with storage parameter "100", truncated when too long.
		/// </summary>
		Field.Builder NewOwnerStatusNameField()
			{
			var bld = new Field.Builder(this);
			// Вычисляется в триггере BEFORE обновления регистра
			bld.BuiltIn.Value = true;
			bld.Name.Value = OWNER_STATUS_NAME;
			bld.Type.Value = "string";
			bld.Storage.Param.DefaultValue = "100";
			bld.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
			bld.Doc.Summary.Value = "Статус документа";
			return bld;
			}

		#endregion // New... field

		/// <summary>
		/// MainKey is the Id field alone. LastKey copies the dimension list, with an empty list
		/// when Dimensions.Fields is null; for example "Account,Currency" gives the same two names.
		/// </summary>
		private void DoPopulate(HistoryReg value)
			{
			value.MainKey = NewFieldNames(value, ID);
			value.LastKey = NewFieldNames(value, value.Dimensions.Fields ?? "");
			}

		private void DoValidate(HistoryReg value)
			{
			}

		#region ITableLikeBuilder
		/// <summary>
		/// Exposes the current field builders through the table-like builder interface.
		/// </summary>
		IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
		#endregion // ITableLikeBuilder

		}

	/// <summary>
	/// Typed collection of registers, created only through its nested Builder.
	/// </summary>
	public class Collection: Metadata.Collection<HistoryReg>
		{

		/// <summary>
		/// Private, so Builder.Build is the only way to create one.
		/// </summary>
		Collection(Item owner, Builder builder)
			: base(owner, builder)
			{
			}
		
		/// <summary>
		/// Each register is cloned with the target builder's owner, not the builder itself, and
		/// then added.
		/// </summary>
		public void CopyTo(Builder value)
			{
			var owner = value.GetOwner();
			foreach (var i in this)
				value.Add(i.Clone(owner));
			}
		
		/// <summary>
		/// Builder for the register collection. Setup and Validate add nothing beyond the base
		/// behaviour.
		/// </summary>
		public class Builder : Metadata.CollectionBuilder<HistoryReg.Builder, HistoryReg>
			{

			public Builder(ItemBuilder owner, string name)
				: base(owner, name)
				{
				}
			
			public override void Setup()
				{
				base.Setup();
				}
			
			public override void Validate(Metadata.Collection<HistoryReg> value)
				{
				base.Validate(value);
				}

			/// <summary>
			/// Each call creates a new Collection over this builder.
			/// </summary>
			public Collection Build(Item owner)
				{
				return new Collection(owner, this);
				}
			}
		}

	/// <summary>
	/// Reads register XML into a Builder. Recognised elements and attributes set builder properties
	/// or are handed to the nested parsers.
	/// </summary>
	public class Parser : Metadata.Parser<HistoryReg.Builder>
		{
		/// <summary>
		/// With no target and no owner, parsing fills a fresh ownerless builder.
		/// </summary>
		public Parser() : this(null, null) { }

		/// <summary>
		/// A null target is replaced by a new Builder with the given owner.
		/// </summary>
		public Parser(Builder target, ItemBuilder owner)
			: base(target ?? new Builder(owner)) { }
		
		/// <summary>
		/// Child element names are matched in the namespace of the parent element. Scalars take the
		/// element text, and a repeated element simply overwrites the value. Ui, Storage, Doc,
		/// Security, Dimensions and Measures are parsed into the existing nested builders. Each
		/// Field or Index element adds a newly parsed builder. An unknown name returns false so the
		/// caller can deal with it.
		/// </summary>
		public override bool ParseElement(XElement value, XElement e)
			{
			XNamespace ns = value.Name.Namespace;

			if (e.Name == ns + ID)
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
			else if (e.Name == ns + "Field")
				{
				_Target.Fields.Add(new Field.Parser(null, _Target).Parse(e));
				return true;
				}
			else if (e.Name == ns + "Dimensions")
				{
				new FieldNames.Parser(_Target.Dimensions, _Target).Parse(e);
				return true;
				}
			else if (e.Name == ns + "Measures")
				{
				new FieldNames.Parser(_Target.Measures, _Target).Parse(e);
				return true;
				}
			else if (e.Name == ns + "DefaultGranularity")
				{
				_Target.DefaultGranularity.Value = ParseEnum<DateGranularity>(e.Value);
				return true;
				}
			else if (e.Name == ns + "UseTransitionRef")
				{
				_Target.UseTransitionRef.Value = ParseBool(e.Value);
				return true;
				}
			else if (e.Name == ns + "Index")
				{
				_Target.Indexes.Add(new Index.Parser(null, _Target).Parse(e));
				return true;
				}
			else
				{
				return false;
				}
			}
			
		/// <summary>
		/// A dotted name is split at the first dot: "Ui.Caption" becomes name "Ui" and subname
		/// "Caption", and "Doc.A.B" becomes "Doc" and "A.B". The subname goes to the nested parser.
		/// A scalar property given with a subname, or a null name, throws ArgumentException. Fields
		/// and indexes have no attribute form, so their names return false.
		/// </summary>
		public override bool ParseAttribute(string name, string value)
			{
			string subname = null;
			var p = name == null ? -1 : name.IndexOf('.');
			if (p >= 0)
				{
				subname = name.Substring(p + 1);
				name = name.Substring(0, p);
				}
			else
				subname = null;

			if (name == null) throw new ArgumentException("name");

			if (name == ID)
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Id.Value = ParseGuid(value);
				return true;
				}
			else if (name == "DbName")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.DbName.Value = value;
				return true;
				}
			else if (name == "Namespace")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Namespace.Value = value;
				return true;
				}
			else if (name == "Class")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Class.Value = value;
				return true;
				}
			else if (name == "Name")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Name.Value = value;
				return true;
				}
			else if (name == "NamePlural")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.NamePlural.Value = value;
				return true;
				}
			else if (name == "Group")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Group.Value = value;
				return true;
				}
			else if (name == "Ui")
				{
				new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "Storage")
				{
				new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "Doc")
				{
				new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "Internal")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.Internal.Value = ParseBool(value);
				return true;
				}
			else if (name == "Security")
				{
				new Security.Parser(_Target.Security, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "Dimensions")
				{
				new FieldNames.Parser(_Target.Dimensions, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "Measures")
				{
				new FieldNames.Parser(_Target.Measures, _Target).ParseAttribute(subname, value);
				return true;
				}
			else if (name == "DefaultGranularity")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.DefaultGranularity.Value = ParseEnum<DateGranularity>(value);
				return true;
				}
			else if (name == "UseTransitionRef")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				_Target.UseTransitionRef.Value = ParseBool(value);
				return true;
				}
			
			return false;
			}
		}

	/// <summary>
	/// Writes a register as XML in the shape Parser reads.
	/// </summary>
	public class Serializer : ISerializer<HistoryReg>
		{

		/// <summary>
		/// Attributes are written before child elements, because XmlWriter accepts attributes only
		/// while the start tag is still open.
		/// </summary>
		public void Serialize(string name, HistoryReg value, XmlWriter w)
			{
			w.WriteStartElement(name);

			SerializeAttributes(value, w);

			SerializeElements(value, w);

			w.WriteEndElement();
			}

		/// <summary>
		/// Only properties marked explicit in ΞInfo are written, so derived defaults such as
		/// NamePlural "Rates" or DbName "Main" are left out and derived again on load. Guid and
		/// bool values go through XmlConvert, and the enum through its name.
		/// </summary>
		protected void SerializeAttributes(HistoryReg value, XmlWriter w)
			{
			if (value[_ => _.Id].Explicit) w.WriteAttributeString(ID, XmlConvert.ToString(value.Id));
			if (value[_ => _.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
			if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
			if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
			if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
			if (value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
			if (value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group);
			if (value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
			if (value[_ => _.DefaultGranularity].Explicit) w.WriteAttributeString("DefaultGranularity", value.DefaultGranularity.ToString());
			if (value[_ => _.UseTransitionRef].Explicit) w.WriteAttributeString("UseTransitionRef", XmlConvert.ToString(value.UseTransitionRef));
			}
		
		/// <summary>
		/// The nested items are always written, followed by one Field element per field and one
		/// Index element per index, in collection order. Last, MainKey and LastKey are not written
		/// because they are recomputed.
		/// </summary>
		protected void SerializeElements(HistoryReg value, XmlWriter w)
			{
			new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
			new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
			new Documentation.Serializer().Serialize("Doc", value.Doc, w);
			new Security.Serializer().Serialize("Security", value.Security, w);
			new FieldNames.Serializer().Serialize("Dimensions", value.Dimensions, w);
			new FieldNames.Serializer().Serialize("Measures", value.Measures, w);

			foreach(var i in value.Fields)
				new Field.Serializer().Serialize("Field", i, w);
			foreach(var i in value.Indexes)
				new Index.Serializer().Serialize("Index", i, w);
			}
		}

	/// <summary>
	/// Editable view of a register for the design surface. Its nested designers are listed as
	/// children in the constructor, in a fixed order.
	/// </summary>
	public class Designer : Design.DesignerBase, Design.IDesignObject
		{
		/// <summary>
		/// The caption stays null with this constructor.
		/// </summary>
		public Designer() : this(null) { }

		public Designer(string caption)
			{
			_Caption = caption;
			_Children.Add(Ui);
			_Children.Add(Storage);
			_Children.Add(Doc);
			_Children.Add(Security);
			_Children.Add(Fields);
			_Children.Add(Dimensions);
			_Children.Add(Measures);
			_Children.Add(Indexes);
			}

		/// <summary>
		/// Shows "?" while no Name has been loaded.
		/// </summary>
		protected override string GetCaption() => "HistoryReg: " + (Name ?? "?");

		IDesignNode Design.IDesignObject.Node => this;

		/// <summary>
		/// Field initializers run before the constructor body, so the nested designers already
		/// exist when the constructor adds them to _Children.
		/// </summary>
		MetadataUi.Designer Ui = new MetadataUi.Designer("Ui");
		TableStorage.Designer Storage = new TableStorage.Designer("Storage");
		Documentation.Designer Doc = new Documentation.Designer("Doc");
		Security.Designer Security = new Security.Designer("Security");
		Field.CollectionDesigner Fields = new Field.CollectionDesigner("Fields");
		FieldNames.Designer Dimensions = new FieldNames.Designer("Dimensions");
		FieldNames.Designer Measures = new FieldNames.Designer("Measures");
		Index.CollectionDesigner Indexes = new Index.CollectionDesigner("Indexes");
		
		/// <summary>
		/// Уникальный идентификатор для идентификации в интерфейсе программистов и при межкомпонентном взаимодействии.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Id")]
		public Guid Id { get; set; }
		
		/// <summary>
		/// Name of DB in configuration file
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Имя БД")]
		public string DbName { get; set; }
		
		/// <summary>
		/// Shown in the property grid with a Russian description, like every property below.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Пространство имен")]
		public string Namespace { get; set; }
		
		/// <summary>
		/// Class of the register, shown in the property grid with its own description.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Класс (как часть пространства имен)")]
		public string Class { get; set; }
		
		/// <summary>
		///  Наименование
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Наименование")]
		public string Name { get; set; }
		
		/// <summary>
		/// Наименование во множественном числе
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Наименование во множественном числе")]
		public string NamePlural { get; set; }
		
		/// <summary>
		///  Визуальная группа в списке регистров GUI. Элементы группы разделяются прямым слэшем: /. Чтобы добавить корневую папку, начните список знаком прямого слэша /. Чтобы воспринимались ссылки типа o:/Panel1/SomeFormName строка представления метаданных должна вычисляться как @"/" + Group + '/' + Name. Здесь True здесь
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
		public string Group { get; set; }
		
		/// <summary>
		/// Серверный объект, не доступный для клиентского приложения
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Только на сервере")]
		public bool Internal { get; set; }
		
		/// <summary>
		/// Периодичность вычисления значения по умолчанию: DateGranularity.Day
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Периодичность вычисления значения по умолчанию")]
		public DateGranularity DefaultGranularity { get; set; }
		
		/// <summary>
		/// Использовать идентификатор перехода (объекта, перевода документа в следующий статус...)
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Использовать идентификатор перехода")]
		public bool UseTransitionRef { get; set; }

		/// <summary>
		/// Follows the same mapping as Parser.ParseElement, but works on Microsoft.Language.Xml
		/// elements and compares bare names with no namespace. Each Field or Index element appends
		/// a new child designer and loads it. An unknown name returns false.
		/// </summary>
		public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
			if (e.Name == ID)
				{
				Id = Metadata.Parser<Builder>.ParseGuid(e.Value);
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
				Ui.Load(e);
				return true;
				}
			else if (e.Name == "Storage")
				{
				Storage.Load(e);
				return true;
				}
			else if (e.Name == "Doc")
				{
				Doc.Load(e);
				return true;
				}
			else if (e.Name == "Internal")
				{
				Internal = Metadata.Parser<Builder>.ParseBool(e.Value);
				return true;
				}
			else if (e.Name == "Security")
				{
				Security.Load(e);
				return true;
				}
			else if (e.Name == "Field")
				{
				Fields.Append().Load(e);
				return true;
				}
			else if (e.Name == "Dimensions")
				{
				Dimensions.Load(e);
				return true;
				}
			else if (e.Name == "Measures")
				{
				Measures.Load(e);
				return true;
				}
			else if (e.Name == "DefaultGranularity")
				{
				DefaultGranularity = Metadata.Parser<Builder>.ParseEnum<DateGranularity>(e.Value);
				return true;
				}
			else if (e.Name == "UseTransitionRef")
				{
				UseTransitionRef = Metadata.Parser<Builder>.ParseBool(e.Value);
				return true;
				}
			else if (e.Name == "Index")
				{
				Indexes.Append().Load(e);
				return true;
				}
			else
				{
				return false;
				}
			}
			
		/// <summary>
		/// Splits dotted names at the first dot like Parser.ParseAttribute and forwards the subname
		/// to the nested designer. Scalars given with a subname, or a null name, throw
		/// ArgumentException, and an unknown name returns false.
		/// </summary>
		public override bool LoadAttribute(string name, string value)
			{
			string subname = null;
			var p = name == null ? -1 : name.IndexOf('.');
			if (p >= 0)
				{
				subname = name.Substring(p + 1);
				name = name.Substring(0, p);
				}
			else
				subname = null;

			if (name == null) throw new ArgumentException("name");

			if (name == ID)
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Id = Metadata.Parser<Builder>.ParseGuid(value);
				return true;
				}
			else if (name == "DbName")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				DbName = value;
				return true;
				}
			else if (name == "Namespace")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Namespace = value;
				return true;
				}
			else if (name == "Class")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Class = value;
				return true;
				}
			else if (name == "Name")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Name = value;
				return true;
				}
			else if (name == "NamePlural")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				NamePlural = value;
				return true;
				}
			else if (name == "Group")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Group = value;
				return true;
				}
			else if (name == "Ui")
				{
				Ui.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "Storage")
				{
				Storage.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "Doc")
				{
				Doc.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "Internal")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				Internal = Metadata.Parser<Builder>.ParseBool(value);
				return true;
				}
			else if (name == "Security")
				{
				Security.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "Dimensions")
				{
				Dimensions.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "Measures")
				{
				Measures.LoadAttribute(subname, value);
				return true;
				}
			else if (name == "DefaultGranularity")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				DefaultGranularity = Metadata.Parser<Builder>.ParseEnum<DateGranularity>(value);
				return true;
				}
			else if (name == "UseTransitionRef")
				{
				if (subname != null) throw new ArgumentException("Bad name: {0}", name);
				UseTransitionRef = Metadata.Parser<Builder>.ParseBool(value);
				return true;
				}
			
			return false;
			}
		}
	}

}
