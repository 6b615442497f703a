/*
 * Describes a register whose records carry dimensions and measures, together with its mutable
 * Builder, its XML Parser and Serializer, and its property-grid Designer. A Parser fills a Builder
 * from XML. Builder.Build runs Setup once, which installs defaults, built-in fields and default
 * indexes. It then creates the AccReg, copies every property into it with Populate, and checks the
 * result with Validate. From its Dimensions and Measures lists the built register lazily derives
 * three auxiliary DataClass records (balance, turnover, totals) and several key lists, and caches
 * each of them. The Serializer writes back only the scalar properties marked explicit, plus every
 * child element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Diagnostics;
using Ragtime;
using System.Xml;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Collections.Immutable;
using static Ragtime.Utils;
using static Ragtime.Utils;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Сущность "Остаток"
	/// </summary>
	[DebuggerDisplay("FullName: {FullName}")]
	[DataContract]
	public class AccReg : Item, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// Names of the built-in fields and generated records. DoSetup and the key builders use
		/// them, and DoGetChildItem uses them for lookups. ITEM_TYPE_TYPE is the type given to the
		/// ItemType field and is also spelled out inside the TypeAware expression text.
		/// </summary>
		public const string ID = "Id";
		public const string PERIOD = "Period";
		public const string ITEM_TYPE = "ItemType";
		public const string ITEM_TYPE_TYPE = "Ragtime.AccReg.ItemType";
		public const string OWNER = "Owner";
		public const string OWNER_REF = "OwnerRef";
		public const string OWNER_TYPE_ID = "OwnerTypeId";
		public const string OWNER_TYPE_CAPTION = "OwnerTypeCaption";
		public const string OWNER_EDITION = "OwnerEdition";
		public const string TRANSITION_REF = "TransitionRef";
		public const string DOC_NO = "DocNo";
		public const string DOC_DATE = "DocDate";
		public const string CREATE_DATE = "CreateDate";
		public const string CREATE_USER_REF = "CreateUserRef";
		public const string COMMENT = "Comment";
		public const string BALANCE_RECORD = "BalanceRecord";
		public const string TURNOVER_RECORD = "TurnoverRecord";
		public const string TOTALS_RECORD = "TotalsRecord";
		public const string OWNER_STATUS_NAME = "OwnerStatusName";

		/// <summary>
		/// Backing fields for the three generated records. They stay null until the matching
		/// property is first read, then Cached fills them and later reads reuse the same DataClass.
		/// </summary>
		private DataClass _BalanceRecord;
		private DataClass _TurnoverRecord;
		private DataClass _TotalsRecord;

		#region Serialization
		/// <summary>
		/// Serialized XML of this register. The IMetadataObjectBuilder.Build overload pre-fills it
		/// from the source XElement; otherwise the AsXmlBytes getter fills it on first request.
		/// </summary>
		byte[] ΞAsXmlBytes;

		/// <summary>
		/// A register never has child tables, so GetFields with children set adds nothing beyond
		/// the register's own Fields.
		/// </summary>
		ICollection<ITableLike> ITableLike.Children => EmptyChildren;

		/// <summary>
		/// The table key is MainKey, which DoPopulate builds from the single Id field.
		/// </summary>
		FieldNames ITableLike.Key => MainKey;
		#endregion

		#region Built-in fields

		/// <summary>
		/// These shortcuts find built-in fields by name in Fields. Those fields exist because
		/// DoSetup adds GetBuiltInFields as default items.
		/// </summary>
		public Field PeriodField => Fields.Get(PERIOD);

		public Field ItemTypeField => Fields.Get(ITEM_TYPE);

		public Field CommentField => Fields.Get(COMMENT);

		public Field TransitionRefField => Fields.Get(TRANSITION_REF);

		/// <summary>
		/// Поля создаваемые пользователем
		/// </summary>
		public IEnumerable<Field> UserFields => Fields.Where(b => !b.BuiltIn && b.IsStored).ToArray();

		#endregion

		#region Visuals

		/// <summary>
		/// Unlike UserFields, this filter is not materialized, so each enumeration re-scans Fields.
		/// </summary>
		public IEnumerable<Field> ReferenceFields => Fields.Where(b => b.IsReference);

		/// <summary>
		/// True only when security is enabled and a non-empty Guard is configured. Either condition
		/// alone is not enough.
		/// </summary>
		public bool Secured => !Security.Disabled && Security.Guard.IsNotNullOrEmpty();
		#endregion

		#region Extensions

		#region Keys

		/// <summary>
		/// Ключ по идентификатору записи
		/// </summary>
		public FieldNames MainKey { get; private set; }

		/// <summary>
		/// Ключ для регистра остатков
		/// </summary>
		public FieldNames TotalsKey { get; private set; }

		/// <summary>
		/// Ключ для записи оборотов
		/// </summary>
		public FieldNames TurnoverKey { get; private set; }

		/// <summary>
		/// Ключ для записи остатков
		/// </summary>
		public FieldNames BalanceKey { get; private set; }
		#endregion

		/// <summary>
		/// Membership tests delegate to the FieldNames lists, so a name counts as a dimension or
		/// measure only if it appears in the parsed list.
		/// </summary>
		public bool IsDimensionField(string fieldName) =>Dimensions.Has( fieldName);

		public bool IsMeasureField(string fieldName) => Measures.Has(fieldName);

		#region Records

		/// <summary>
		/// Автогенерирумая запись остатков
		/// </summary>
		public DataClass BalanceRecord => Cached(ref _BalanceRecord, () =>
		{
			// Builds the balance DataClass from scratch on first access. Its namespace and class
			// come from the register and its key is the comma-joined dimension names. Its fields
			// are clones of the dimensions, then the measures, then any register field whose
			// VirtualPathSource names a dimension. Example: Dimensions "Item,Store" and Measures
			// "Qty" give the key "Item,Store" and the fields Item, Store, Qty, followed by any
			// field sourced from Item or Store.
			var builder = new DataClass.Builder(null);
			builder.Namespace.Value = this.Namespace;
			builder.Class.Value = this.Name;
			builder.Name.Value = BALANCE_RECORD;
			// Derives the record Id from the register Id plus the record name by Murmur hashing.
			// Rebuilding the same register therefore gives the same record Id, and the three
			// records of one register get distinct Ids.
			builder.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(Id).Append(builder.Name.Value).Build());
			builder.Doc.Summary.Value = "Таблица остатков";
			builder.Key.Fields.Value = Utils.Join(Dimensions.GetFieldNames(), ",");
			builder.Ui.Caption.Value = Ui.Caption + ": Остатки";
			builder.Fields.AddRange(Dimensions.GetFields().Select(b => b.Clone(builder)));
			builder.Fields.AddRange(Measures.GetFields().Select(b => b.Clone(builder)));
			builder.Fields.AddRange(Fields.Where(SourceIsDimension).Select(b => b.Clone(builder)));
			// The register itself becomes the record's owner, with no collection and index 0.
			return builder.Build(this, null, 0);
		});

		/// <summary>
		/// Memo of SourceIsDimension results per Field. It lives as long as this AccReg, so later
		/// changes to the dimensions would not be reflected.
		/// </summary>
		Dictionary<Field, bool> _SourceIsDimension = new Dictionary<Field, bool>();

		/// <summary>
		/// Tells whether a field's VirtualPathSource equals the name of a dimension field.
		/// BalanceRecord and TurnoverRecord use this test to carry such derived fields into their
		/// records.
		/// </summary>
		private bool SourceIsDimension(Field field)
		{
			bool result;
			if (!_SourceIsDimension.TryGetValue(field, out result))
			{
				// The comparison ignores case, so a VirtualPathSource of "item" matches a
				// dimension named "Item".
				result = Dimensions.GetFields().Any(b => string.Compare(b.Name, field.VirtualPathSource, true) == 0);
				_SourceIsDimension[field] = result;
			}
			return result;
		}

		/// <summary>
		/// Автогенерируемая запись оборотов
		/// </summary>
		public DataClass TurnoverRecord => Cached(ref _TurnoverRecord, () =>
		{
			// Same layout as BalanceRecord, except that the Receipt and Expence pair for each
			// measure is inserted after the measures and before the dimension-sourced fields. The
			// record key is again the dimension list alone.
			var builder = new DataClass.Builder(null);
			builder.Namespace.Value = this.Namespace;
			builder.Class.Value = this.Name;
			builder.Name.Value = TURNOVER_RECORD;
			builder.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(Id).Append(builder.Name.Value).Build());
			builder.Doc.Summary.Value = "Таблица оборотов";
			builder.Key.Fields.Value = Utils.Join(Dimensions.GetFieldNames(), ",");
			builder.Ui.Caption.Value = Ui.Caption + ": Обороты";
			builder.Fields.AddRange(Dimensions.GetFields().Select(b => b.Clone(builder)));
			builder.Fields.AddRange(Measures.GetFields().Select(b => b.Clone(builder)));
			// TurnoverFields hands out freshly cloned builders that were created with a null
			// owner, not with this record builder, and they are added as they are.
			builder.Fields.AddRange(TurnoverFields);
			builder.Fields.AddRange(Fields.Where(SourceIsDimension).Select(b => b.Clone(builder)));
			return builder.Build(this, null, 0);
		});

		/// <summary>
		/// Автогенерируемая запись итогов
		/// </summary>
		public DataClass TotalsRecord => Cached(ref _TotalsRecord, () =>
		{
			// Unlike the other two records, the totals record is marked stored and gets its own
			// storage name: the register's storage name plus "_Totals". For example, "Stock"
			// becomes "Stock_Totals". Its key is the dimensions followed by Period, and it has no
			// dimension-sourced fields.
			var builder = new DataClass.Builder(null);
			builder.Namespace.Value = this.Namespace;
			builder.Class.Value = this.Name;
			builder.Name.Value = TOTALS_RECORD;
			builder.Storage.Stored.Value = true;
			builder.Storage.Name.Value = this.Storage.Name + "_Totals";
			builder.Id.Value = Utils.MurmurGuid(new BinaryKeyBuilder().Append(Id).Append(builder.Name.Value).Build());
			builder.Doc.Summary.Value = "Таблица итогов";
			// LINQ Append places Period last. Dimensions "Item,Store" therefore give the key
			// "Item,Store,Period", the same string DoPopulate builds for TotalsKey.
			builder.Key.Fields.Value = Utils.Join(Dimensions.GetFieldNames().Append(PERIOD), ",");
			builder.Ui.Caption.Value = Ui.Caption + ": Итоги";
			// Period comes first in the field order, ahead of the dimensions.
			builder.Fields.Add(PeriodField.Clone(builder));
			builder.Fields.AddRange(Dimensions.GetFields().Select(b => b.Clone(builder)));
			builder.Fields.AddRange(Measures.GetFields().Select(b => b.Clone(builder)));
			builder.Fields.AddRange(TurnoverFields);
			return builder.Build(this, null, 0);
		});

		/// <summary>
		/// Yields two cloned builders for each measure, receipt first and then expence. Each
		/// clone's name and storage name get a suffix, its summary is taken from the measure
		/// caption, and it is made non-nullable. Example: a measure Qty stored as QTY yields
		/// QtyReceipt, stored as QTYReceipt, then QtyExpence, stored as QTYExpence. Every
		/// enumeration produces new builders.
		/// </summary>
		public IEnumerable<Field.Builder> TurnoverFields
		{
			get
			{
				foreach (var p in this.Measures.GetFields())
				{
					var receipt = p.Clone(null);
					receipt.Name.Value = p.Name + "Receipt";
					receipt.Doc.Summary.Value = p.Ui.Caption + ": приход";
					receipt.Storage.Name.Value = p.Storage.Name + "Receipt";
					receipt.Storage.CanBeNull.Value = false;
					yield return receipt;

					var expence = p.Clone(null);
					expence.Name.Value = p.Name + "Expence";
					expence.Doc.Summary.Value = p.Ui.Caption + ": расход";
					expence.Storage.Name.Value = p.Storage.Name + "Expence";
					expence.Storage.CanBeNull.Value = false;
					yield return expence;

				}
			}
		}

		/// <summary>
		/// Yields only the names, in the same order and with the same suffixes as TurnoverFields,
		/// so the two sequences line up position by position.
		/// </summary>
		public IEnumerable<string> TurnoverFieldNames
		{
			get
			{
				foreach (var p in this.Measures.GetFields())
				{
					yield return p.Name + "Receipt";
					yield return p.Name + "Expence";
				}
			}
		}
		#endregion

		#endregion

		#region Properties
		/// <summary>
		/// Records, through Set calls in Populate, the state of each scalar property. The indexer
		/// reads it and the Serializer checks Explicit on it.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Builder.Build calls this constructor and then fills every property through Populate.
		/// </summary>
		protected AccReg(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index)
		{
		}

		#region IMetadataObject members

		string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName => GetType().Name;

		string IMetadataObject.NameRu => Name;

		/// <summary>
		/// With no IMetadataObject owner, the name is the Namespace, an optional Class segment
		/// added through Class.IfAssigned, and the Name. With such an owner, it is the owner's
		/// FullName plus "." and the Name.
		/// </summary>
		[DataMember]
		public string FullName
		{
			get
			{
				var owner = GetOwner() as IMetadataObject;
				if (owner == null)
					return Namespace + Class.IfAssigned("." + Class, "") + "." + Name;
				return owner.FullName + "." + Name;
			}
		}

		/// <summary>
		/// Without a metadata owner, the Class part is separated from the Name by "+", in
		/// nested-type style, through Class.IfAssigned. With an owner, the owner's EntityType text
		/// is followed by "+Name". If that EntityType is null, only "+Name" remains.
		/// </summary>
		public string EntityTypeName
		{
			get
			{
				var owner = GetOwner() as IMetadataObject;
				if (owner == null)
					return Namespace + Class.IfAssigned("." + Class + "+", ".") + Name;
				return owner.EntityType?.ToString() + "+" + Name;
			}
		}

		/// <summary>
		/// Returns the bytes captured at build time if there are any; otherwise it serializes this
		/// register with its Serializer on first request and keeps the result.
		/// </summary>
		byte[] IMetadataObject.AsXmlBytes
		{
			get
			{
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this); ;
				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		IMetadataUi IMetadataObject.Ui => Ui;

		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		IDocumentation IMetadataObject.Doc => Doc;

		IDocumentationBase IMetadataObjectBase.Doc => Doc;

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		#endregion

		#region IDraftable members

		/// <summary>
		/// Draft status is decided by MetadataObject.IsDraft, not stored on the register.
		/// </summary>
		public bool Draft => MetadataObject.IsDraft(this);

		#endregion

		#region ITableLike members
		public bool HasClass => Class.IsNotNullOrEmpty();

		/// <summary>
		/// A register has no base table and does not take part in full-text lookup or traits.
		/// </summary>
		string ITableLike.Extends => null;

		ITableLike ITableLike.Base => null;

		bool ITableLike.UseFulltextLookup => false;

		bool ITableLike.UseTraits => false;

		ITableStorage ITableLike.Storage => Storage;

		IUi ITableLike.Ui => Ui;

		Documentation ITableLike.Doc => Doc;

		ICollection<Field> ITableLike.Fields => Fields;

		/// <summary>
		/// Flattened copy of RootFieldGroups, computed once by FieldGroup.GetAll on first access.
		/// </summary>
		FieldGroup[] _FieldGroups;
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups => Cached(ref _FieldGroups, () => FieldGroup.GetAll(RootFieldGroups).ToArray());

		#endregion

		/// <summary>
		/// Yields the register's own fields first. When children is set it recurses into Children,
		/// passing aux as false, but Children is always empty here.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
			foreach (var e in ((ITableLike)this).Fields)
				yield return e;

			if (children)
				foreach (var e in ((ITableLike)this).Children)
				foreach (var f in e.GetFields(@base, children, aux: false))
					yield return f;
		}

		/// <summary>
		/// Filled by IHasType.SetType. Reading EntityType before that raises an OperationError
		/// whose message holds this item's path.
		/// </summary>
		System.Type ΞEntityType;
		public System.Type EntityType
		{
			get
			{
				// The message lambda runs only when the check fails, so GetPath is not called on
				// the normal path.
				OperationError.ThrowIf(this.ΞEntityType == null, "EA077A37365B", () =>
				{
					return GetPath() + ": EntityType не установлен";
				});
				return this.ΞEntityType;
			}
		}

		/// <summary>
		/// Stores only the System.Type carried by the TypeInfo.
		/// </summary>
		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		#region Базовые свойства (Основные)
		/// <summary>
		/// Builder.Populate assigns these base properties through their protected setters. Outside
		/// code can only read them.
		/// </summary>
		Guid _Id;
		[DataMember]
		public Guid Id
		{
			get
			{
				return this._Id;
			}
			protected set
			{
				this._Id = value;
			}
		}
		string _DbName;
		[DataMember]
		public string DbName
		{
			get
			{
				return this._DbName;
			}
			protected set
			{
				this._DbName = value;
			}
		}
		string _Namespace;
		[DataMember]
		public string Namespace
		{
			get
			{
				return this._Namespace;
			}
			protected set
			{
				this._Namespace = value;
			}
		}
		string _Class;
		[DataMember]
		public string Class
		{
			get
			{
				return this._Class;
			}
			protected set
			{
				this._Class = value;
			}
		}
		string _Name;
		[DataMember]
		public string Name
		{
			get
			{
				return this._Name;
			}
			protected set
			{
				this._Name = value;
			}
		}
		string _NamePlural;
		[DataMember]
		public string NamePlural
		{
			get
			{
				return this._NamePlural;
			}
			protected set
			{
				this._NamePlural = value;
			}
		}
		string _Group;
		[DataMember]
		public string Group
		{
			get
			{
				return this._Group;
			}
			protected set
			{
				this._Group = value;
			}
		}
		/// <summary>
		/// DoValidate rejects a register whose Type is AccRegType.None.
		/// </summary>
		AccRegType _Type;
		[DataMember]
		public AccRegType Type
		{
			get
			{
				return this._Type;
			}
			protected set
			{
				this._Type = value;
			}
		}
		MetadataUi _Ui;
		[DataMember]
		public MetadataUi Ui
		{
			get
			{
				return this._Ui;
			}
			protected set
			{
				this._Ui = value;
			}
		}
		/// <summary>
		/// Storage.Name also seeds the totals table name in TotalsRecord.
		/// </summary>
		TableStorage _Storage;
		[DataMember]
		public TableStorage Storage
		{
			get
			{
				return this._Storage;
			}
			protected set
			{
				this._Storage = value;
			}
		}
		Documentation _Doc;
		[DataMember]
		public Documentation Doc
		{
			get
			{
				return this._Doc;
			}
			protected set
			{
				this._Doc = value;
			}
		}
		bool _Internal;
		[DataMember]
		public bool Internal
		{
			get
			{
				return this._Internal;
			}
			protected set
			{
				this._Internal = value;
			}
		}
		/// <summary>
		/// Secured reads this object. The Builder's Security.Disabled flag decides whether the
		/// label thumbprint built-in field is added.
		/// </summary>
		Security _Security;
		[DataMember]
		public Security Security
		{
			get
			{
				return this._Security;
			}
			protected set
			{
				this._Security = value;
			}
		}
		/// <summary>
		/// Корневые группы полей
		/// </summary>
		[DataMember]
		public FieldGroup.Collection RootFieldGroups { get; private set; }
		/// <summary>
		/// Поля регистра
		/// </summary>
		[DataMember]
		public Field.Collection Fields { get; private set; }
		/// <summary>
		/// Поля измерений
		/// </summary>
		[DataMember]
		public FieldNames Dimensions { get; protected set; }
		/// <summary>
		/// Поля ресурсов
		/// </summary>
		[DataMember]
		public FieldNames Measures { get; protected set; }
		/// <summary>
		/// Индексы
		/// </summary>
		[DataMember]
		public Index.Collection Indexes { get; private set; }
		/// <summary>
		/// The builder's explicit value of this flag decides whether the TransitionRef field
		/// carries a DoNotUseReason.
		/// </summary>
		bool _UseTransitionRef;
		[DataMember]
		public bool UseTransitionRef
		{
			get
			{
				return this._UseTransitionRef;
			}
			protected set
			{
				this._UseTransitionRef = value;
			}
		}
		#endregion

		/// <summary>
		/// Looks up property state by expression, for example value[_ =&gt; _.Id]. The Serializer
		/// uses it to test whether a property was set explicitly.
		/// </summary>
		public IPropertyInfo this[Expression<Func<AccReg, object>> propertySelector] => this.ΞInfo.Get<AccReg>(propertySelector);
		#endregion

		#region IHasClone members
		/// <summary>
		/// Creates a builder that remembers this register as BasedOn and is pre-filled with all of
		/// its values, so it can be modified and rebuilt.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var result = new Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		/// <summary>
		/// The init callback runs after the copy, so it can overwrite any copied value.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}

		/// <summary>
		/// Copies scalar values directly and lets each child object and collection copy itself.
		/// Keys and generated records are not copied, because Build derives them again.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = this.Id;
			value.DbName.Value = this.DbName;
			value.Namespace.Value = this.Namespace;
			value.Class.Value = this.Class;
			value.Name.Value = this.Name;
			value.NamePlural.Value = this.NamePlural;
			value.Group.Value = this.Group;
			value.Type.Value = this.Type;
			this.Ui.CopyTo(value.Ui);
			this.Storage.CopyTo(value.Storage);
			this.Doc.CopyTo(value.Doc);
			value.Internal.Value = this.Internal;
			this.Security.CopyTo(value.Security);
			this.RootFieldGroups.CopyTo(value.RootFieldGroups);
			this.Fields.CopyTo(value.Fields);
			this.Dimensions.CopyTo(value.Dimensions);
			this.Measures.CopyTo(value.Measures);
			this.Indexes.CopyTo(value.Indexes);
			value.UseTransitionRef.Value = this.UseTransitionRef;
		}
		#endregion

		#region Attributes

		/// <summary>
		/// Resolves named child items for path lookups. The six fixed child objects are matched
		/// first, and other names go to DoGetChildItem, which knows the generated records. An
		/// unknown name yields null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui":
					return this.Ui;
				case "Storage":
					return this.Storage;
				case "Doc":
					return this.Doc;
				case "Security":
					return this.Security;
				case "Dimensions":
					return this.Dimensions;
				case "Measures":
					return this.Measures;
			}
			Item result = null;
			DoGetChildItem(name, ref result);
			return result;
		}

		/// <summary>
		/// Reading a record property here builds and caches that record if this is its first use.
		/// </summary>
		private void DoGetChildItem(string name, ref Item result)
		{
			switch (name)
			{
				case BALANCE_RECORD:
					result = this.BalanceRecord;
					break;
				case TURNOVER_RECORD:
					result = this.TurnoverRecord;
					break;
				case TOTALS_RECORD:
					result = this.TotalsRecord;
					break;
			}
		}

		/// <summary>
		/// Only the three collections can be looked up by name. Any other name gives null.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "RootFieldGroups":
					return RootFieldGroups;
				case "Fields":
					return Fields;
				case "Indexes":
					return Indexes;
			}
			return null;
		}
		#endregion

		#region Builder

		/// <summary>
		/// Mutable counterpart of AccReg. Each scalar is a Property&lt;T&gt;, and each child object
		/// or collection has its own builder owned by this one. Parser fills it, Setup supplies
		/// defaults, and Build produces a single AccReg.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, AccReg>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
		{
			/// <summary>
			/// Set by AccReg.Clone to the register this builder was copied from. It is not read
			/// within this class.
			/// </summary>
			public AccReg BasedOn;
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");

			public Property<string> DbName { get; private set; } = new Property<string>("DbName");

			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");

			public Property<string> Class { get; private set; } = new Property<string>("Class");

			public Property<string> Name { get; private set; } = new Property<string>("Name");

			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");

			public Property<string> Group { get; private set; } = new Property<string>("Group");

			public Property<AccRegType> Type { get; private set; } = new Property<AccRegType>("Type");

			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			public Property<bool> UseTransitionRef { get; private set; } = new Property<bool>("UseTransitionRef");

			/// <summary>
			/// Creates every child builder up front with this builder as owner. Parser and Setup
			/// therefore always find them non-null.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				RootFieldGroups = new FieldGroup.Collection.Builder(this, "RootFieldGroups");
				Fields = new Field.Collection.Builder(this, "Fields");
				Dimensions = new FieldNames.Builder(this);
				Measures = new FieldNames.Builder(this);
				Indexes = new Index.Collection.Builder(this, "Indexes");
			}

			/// <summary>
			/// init runs after the child builders exist, so it can set nested values such as
			/// Ui.Caption.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
			{
				init(this);
			}

			public MetadataUi.Builder Ui { get; private set; }
			public TableStorage.Builder Storage { get; private set; }
			public Documentation.Builder Doc { get; private set; }
			public Security.Builder Security { get; private set; }
			public FieldGroup.Collection.Builder RootFieldGroups { get; private set; }
			public Field.Collection.Builder Fields { get; private set; }
			public FieldNames.Builder Dimensions { get; private set; }
			public FieldNames.Builder Measures { get; private set; }
			public Index.Collection.Builder Indexes { get; private set; }

			protected override string GetTitle() => "AccReg(" + Name.Value + ")";

			#region  GetKey
			/// <summary>
			/// The register's Name serves as its key inside a collection and is passed to the
			/// AccReg constructor.
			/// </summary>
			public override string GetKey()
			{
				return Name.Value; ;
			}
			#endregion

			#region Build

			/// <summary>
			/// One-shot state: the single built result and flags that keep Setup and Validate from
			/// running twice.
			/// </summary>
			AccReg ΞResult;
			bool ΞSetUp;
			bool ΞValidated;

			/// <summary>
			/// The first call runs Setup, creates the AccReg, copies the position, populates it and
			/// validates it. Later calls return the same instance and ignore their arguments, so
			/// changes made to the builder after the first Build are not reflected.
			/// </summary>
			public AccReg Build(Item owner, Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();

					ΞResult = new AccReg(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				};
				return ΞResult;
			}

			/// <summary>
			/// Builds with no owner and index int.MinValue. When a source element is given, its
			/// bytes are stored so that AsXmlBytes returns them instead of re-serializing.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				var dest = Build(null, null, int.MinValue);
				if (source != null)
					dest.ΞAsXmlBytes = Utils.SaveToBytes(source);
				return dest;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

			/// <summary>
			/// Builds a FieldNames list owned by the register from a comma-separated field string.
			/// </summary>
			FieldNames NewFieldNames(AccReg owner, string fields)
			{
				return new FieldNames.Builder(this, b => b.Fields.Value = fields).Build(owner, null, 0);
			}

			/// <summary>
			/// Assigns each scalar and records its state in ΞInfo. Child objects are built with the
			/// new register as owner. DoPopulate runs last because the keys it builds read the
			/// already-built Dimensions.
			/// </summary>
			public void Populate(AccReg result)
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
				result.Type = Type.Value;
				result.ΞInfo.Set(Type);
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Storage = Storage.Build(result, null, int.MinValue);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);
				result.Security = Security.Build(result, null, int.MinValue);
				result.RootFieldGroups = RootFieldGroups.Build(result);
				result.Fields = Fields.Build(result);
				result.Dimensions = Dimensions.Build(result, null, int.MinValue);
				result.Measures = Measures.Build(result, null, int.MinValue);
				result.Indexes = Indexes.Build(result);
				result.UseTransitionRef = UseTransitionRef.Value;
				result.ΞInfo.Set(UseTransitionRef);
				DoPopulate(result);
			}

			/// <summary>
			/// Runs once. It sets up every child builder, then installs computed defaults, then
			/// calls DoSetup, which adds built-in fields and indexes. The defaults are given as
			/// functions, so they follow later changes to Name, Doc.Summary and Ui.Caption.
			/// </summary>
			public void Setup()
			{
				if (this.ΞSetUp) return;
				this.ΞSetUp = true;
				Ui.Setup();
				Storage.Setup();
				Doc.Setup();
				Security.Setup();
				RootFieldGroups.Setup();
				Fields.Setup();
				Dimensions.Setup();
				Measures.Setup();
				Indexes.Setup();
				// Default plural: Name plus "s", so a register named "Item" gets "Items" unless
				// NamePlural is set.
				NamePlural.GetDefaultValue = _ => this.Name.Value + "s";
				// Default caption: Utils.OneOf picks between Doc.Summary and Name. The default
				// plural caption below reuses whatever caption results.
				Ui.Caption.GetDefaultValue = _ => Utils.OneOf(this.Doc.Summary.Value, this.Name.Value);
				// Without an explicit DbName the register uses the "Main" database name.
				DbName.DefaultValue = "Main";
				Ui.CaptionPlural.GetDefaultValue = _ => this.Ui.Caption.Value;
				DoSetup();
			}

			/// <summary>
			/// Runs once. Name, NamePlural and Namespace must be assigned, and Name must differ
			/// from NamePlural; for example, an explicit NamePlural of "Sheep" for Name "Sheep"
			/// fails. DoValidate then requires a Type.
			/// </summary>
			public void Validate(AccReg value)
			{
				if (this.ΞValidated) return;
				this.ΞValidated = true;
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
				DoValidate(value);
			}
			#endregion
			#region Clone
			/// <summary>
			/// A null owner falls back to this builder as the owner, unlike AccReg.Clone, which
			/// passes null through.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			/// <summary>
			/// Each Property and child builder copies its own state into the counterpart, in the
			/// same order as Populate.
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
				Type.CopyTo(to.Type);
				Ui.CopyTo(to.Ui);
				Storage.CopyTo(to.Storage);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Security.CopyTo(to.Security);
				RootFieldGroups.CopyTo(to.RootFieldGroups);
				Fields.CopyTo(to.Fields);
				Dimensions.CopyTo(to.Dimensions);
				Measures.CopyTo(to.Measures);
				Indexes.CopyTo(to.Indexes);
				UseTransitionRef.CopyTo(to.UseTransitionRef);
			}
			#endregion

			#region Refine
			/// <summary>
			/// Each property and child builder refines itself from the matching member of the other
			/// builder, in the same order as CopyTo.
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
				Type.Refine(by.Type);
				Ui.Refine(by.Ui);
				Storage.Refine(by.Storage);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				Security.Refine(by.Security);
				RootFieldGroups.Refine(by.RootFieldGroups);
				Fields.Refine(by.Fields);
				Dimensions.Refine(by.Dimensions);
				Measures.Refine(by.Measures);
				Indexes.Refine(by.Indexes);
				UseTransitionRef.Refine(by.UseTransitionRef);
			}
			#endregion
			/// <summary>
			/// Makes both the dimension and the measure lists required. It then registers three
			/// sources of default fields: built-ins, TypeAware measure fields and fields flattened
			/// from field groups. Finally it adds the default indexes.
			/// </summary>
			private void DoSetup()
			{
				Dimensions.Required.Value = true;
				Measures.Required.Value = true;
				Fields.AddDefaultItems(GetBuiltInFields);
				Fields.AddDefaultItems(GetEffectiveMeasureFields);
				Fields.AddDefaultItems(RootFieldGroups.Flatten);
				Indexes.AddDefaultItems(GetDefaultIndexes);
			}

			/// <summary>
			/// Built-in fields in their display order. The label thumbprint field appears only when
			/// Security.Disabled is false at the moment this sequence is enumerated.
			/// </summary>
			private IEnumerable<Field.Builder> GetBuiltInFields()
			{
				yield return NewIdField();
				yield return NewItemTypeField();
				yield return NewOwnerRefField();
				yield return NewOwnerTypeCaptionField();
				yield return NewOwnerEditionField();
				yield return NewTransitionRefField();
				if (!this.Security.Disabled.Value)
					yield return Field.Builder.NewLabelThumbprintField(this);
				yield return NewPeriodField();
				yield return NewDocNoField();
				yield return NewDocDateField();
				yield return NewCreateDateField();
				yield return NewCreateUserRefField();
				yield return NewCommentField();
				yield return NewOwnerStatusNameField();
			}

			/// <summary>
			/// For each measure name that has an explicit field, yields a non-stored computed clone
			/// named with a TypeAware suffix. Its value is the measure for receipts, the negated
			/// measure for expences and 0 otherwise. Example: Qty = 5 gives 5 on a Receipt row and
			/// -5 on an Expence row. A measure without an explicit field is skipped.
			/// </summary>
			private IEnumerable<Field.Builder> GetEffectiveMeasureFields()
			{
				foreach (var f in this.Measures.GetFieldNames())
				{
					var source = this.Fields.TryGetExplicit(f);
					if (source == null)
						continue;
					var field = source.Clone(this);
					field.Name.Value = source.Name.Value + "TypeAware";
					field.Type.Value = source.Type.Value;
					field.Storage.Stored.Value = false;
					// The expression is C# lambda source text with the measure name spliced in
					// three times, once in each branch.
					field.Expression.Value = "_ => _.ItemType == Ragtime.AccReg.ItemType.Receipt? _." + f + ": _.ItemType == Ragtime.AccReg.ItemType.Expence? -_." + f + ": 0";
					field.Doc.Summary.Value = source.Doc.Summary.Value + "(эфф)";
					field.Ui.Caption.Value = source.Ui.Caption.Value + " (эфф)";
					yield return field;
				}
			}

			/// <summary>
			/// Two default indexes: one named Owner on OwnerRef, one named DocNo on DocNo.
			/// </summary>
			private IEnumerable<Index.Builder> GetDefaultIndexes()
			{
				yield return new Index.Builder(this, b =>
				{
					b.Name.Value = OWNER;
					b.Fields.Value = OWNER_REF;
				});

				yield return new Index.Builder(this, b =>
				{
					b.Name.Value = DOC_NO;
					b.Fields.Value = DOC_NO;
				});
			}

			/// <summary>
			/// Record identifier: a hidden Guid, filled automatically when empty.
			/// </summary>
			Field.Builder NewIdField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = ID;
				result.Type.Value = "Guid";
				result.Rules.IfEmpty.Value = FieldNoValueAction.Auto;
				result.Doc.Summary.Value = "Идентификатор записи";
				result.Ui.Hidden.Value = FieldHide.@true;
				return result;
			}

			/// <summary>
			/// Record type, typed as ITEM_TYPE_TYPE. It is required, so an empty value is an error,
			/// and it is the value that TypeAware expressions branch on.
			/// </summary>
			Field.Builder NewItemTypeField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = ITEM_TYPE;
				result.Type.Value = ITEM_TYPE_TYPE;
				result.Rules.IfEmpty.Value = FieldNoValueAction.Error;
				result.Doc.Summary.Value = "Тип записи";
				result.Default.DefaultValue = true;
				return result;
			}

			/// <summary>
			/// Owning document reference. RefTo type "*" lets it point to any type, and an empty
			/// value is an error.
			/// </summary>
			Field.Builder NewOwnerRefField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_REF;
				result.RefTo.Type.Value = "*";
				result.Rules.IfEmpty.Value = FieldNoValueAction.Error;
				result.Doc.Summary.Value = "Документ";
				result.Default.DefaultValue = true;
				return result;
			}

			/// <summary>
			/// String with storage parameter defaulting to 50. Over-long values are truncated, an
			/// empty value is an error, and its filter defaults to a value set.
			/// </summary>
			Field.Builder NewOwnerTypeCaptionField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_TYPE_CAPTION;
				result.Type.Value = "string";
				result.Storage.Param.DefaultValue = "50";
				result.Doc.Summary.Value = "Тип документа";
				result.Rules.IfEmpty.Value = FieldNoValueAction.Error;
				result.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
				result.FilterType.DefaultValue = "valueSet";
				return result;
			}

			/// <summary>
			/// Integer edition of the owning document, filtered by a value set.
			/// </summary>
			Field.Builder NewOwnerEditionField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_EDITION;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Ред.";
				result.Default.DefaultValue = true;
				result.FilterType.DefaultValue = "valueSet";
				return result;
			}

			/// <summary>
			/// Hidden Guid. Unless UseTransitionRef.ExplicitValue is true, the field carries a
			/// DoNotUseReason telling the user to set UseTransitionRef='true' in the register
			/// metadata.
			/// </summary>
			Field.Builder NewTransitionRefField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = TRANSITION_REF;
				result.Type.Value = "Guid";
				result.Doc.Summary.Value = "Переход";
				result.Ui.Hidden.Value = FieldHide.@true;
				if (!this.UseTransitionRef.ExplicitValue)
					result.DoNotUseReason.Value = "Чтобы разрешить использование TransitionRef укажите UseTransitionRef='true' в метаданных регистра накоплений";
				return result;
			}

			/// <summary>
			/// Operation date. It is non-nullable and required, and it is the extra key column of
			/// the totals record.
			/// </summary>
			Field.Builder NewPeriodField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = PERIOD;
				result.Storage.CanBeNull.Value = false;
				result.Rules.IfEmpty.Value = FieldNoValueAction.Error;
				result.Type.Value = "DateTime";
				result.Doc.Summary.Value = "Дата операции";
				result.Default.DefaultValue = true;
				return result;
			}

			/// <summary>
			/// String with storage parameter defaulting to 30 and truncation of over-long values.
			/// It is covered by the DocNo default index.
			/// </summary>
			Field.Builder NewDocNoField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = DOC_NO;
				result.Type.Value = "string";
				result.Storage.Param.DefaultValue = "30";
				result.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
				result.Doc.Summary.Value = "№ документа";
				result.Default.DefaultValue = true;
				result.FilterType.DefaultValue = "valueSet";
				return result;
			}

			/// <summary>
			/// Document date, a DateTime filtered by a value set.
			/// </summary>
			Field.Builder NewDocDateField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = DOC_DATE;
				result.Type.Value = "DateTime";
				result.Doc.Summary.Value = "Дата документа";
				result.Default.DefaultValue = true;
				result.FilterType.DefaultValue = "valueSet";
				return result;
			}

			/// <summary>
			/// Creation time, stored as DateTimeOffset.
			/// </summary>
			Field.Builder NewCreateDateField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = CREATE_DATE;
				result.Type.Value = "DateTimeOffset";
				result.Doc.Summary.Value = "Дата создания";
				return result;
			}

			/// <summary>
			/// Reference to Ragtime.Security.User. This method leaves BuiltIn unset, and UserFields
			/// selects stored fields whose BuiltIn is false.
			/// </summary>
			Field.Builder NewCreateUserRefField()
			{
				var result = new Field.Builder(this);
				result.Name.Value = CREATE_USER_REF;
				result.RefTo.Type.Value = "Ragtime.Security.User";
				result.Doc.Summary.Value = "Кто создал";
				return result;
			}

			/// <summary>
			/// String with storage parameter defaulting to 100 and truncation of over-long values.
			/// </summary>
			Field.Builder NewCommentField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = COMMENT;
				result.Type.Value = "string";
				result.Storage.Param.DefaultValue = "100";
				result.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
				result.Doc.Summary.Value = "Комментарий";
				return result;
			}

			/// <summary>
			/// String with storage parameter defaulting to 100 and truncation of over-long values.
			/// </summary>
			Field.Builder NewOwnerStatusNameField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_STATUS_NAME;
				result.Type.Value = "string";
				result.Storage.Param.DefaultValue = "100";
				result.Rules.IfTooLong.Value = FieldTooLongAction.Truncate;
				result.Doc.Summary.Value = "Статус документа";
				return result;
			}

			#region IMetadataObjectBuilder members

			/// <summary>
			/// Builder-side FullName. Without a metadata builder as owner it is Namespace, then
			/// ".Class" only if Class is non-empty, then ".Name". Example: "Shop", "Stock", "Goods"
			/// give "Shop.Stock.Goods", and with no Class "Shop.Goods". Under an owner it is the
			/// owner's FullName plus ".Goods".
			/// </summary>
			string IMetadataObjectBuilder.FullName
			{
				get
				{
					var owner = GetOwner() as IMetadataObjectBuilder;
					if (owner == null)
						return Namespace.Value + (Class.Value.IsNotNullOrEmpty() ? "." + Class.Value : "") + "." + Name.Value;
					return owner.FullName + "." + Name.Value;
				}
			}

			IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;

			/// <summary>
			/// Builds the key lists after Dimensions exists. MainKey is "Id", and TurnoverKey and
			/// BalanceKey are the dimension string. TotalsKey appends ",Period", so "Item,Store"
			/// becomes "Item,Store,Period".
			/// </summary>
			private void DoPopulate(AccReg value)
			{
				value.MainKey = NewFieldNames(value, ID);
				value.TotalsKey = NewFieldNames(value, value.Dimensions.Fields + ",Period");
				value.TurnoverKey = NewFieldNames(value, value.Dimensions.Fields);
				value.BalanceKey = NewFieldNames(value, value.Dimensions.Fields);
			}

			private void DoValidate(AccReg value)
			{
				// ErrorIf reports a register whose Type was left at None.
				ErrorIf(value.Type == AccRegType.None, "Не указан тип регистра (Type)");
			}

			#endregion

			/// <summary>
			/// ITableLikeBuilder callers see the current field builders through Fields.GetValues.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
		}
		#endregion

		#region Collection
		/// <summary>
		/// Runtime collection of registers. CopyTo clones each element into a collection builder,
		/// giving every clone the owner of that builder.
		/// </summary>
		public class Collection : Metadata.Collection<AccReg>
		{
			/// <summary>
			/// Private constructor, reached through Collection.Builder.Build.
			/// </summary>
			Collection(Item owner, Builder builder) : base(owner, builder)
			{
			}

			public void CopyTo(Builder value)
			{
				var owner = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(owner));
			}
			#region Builder

			public class Builder : CollectionBuilder<AccReg.Builder, AccReg>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name)
				{
				}

				/// <summary>
				/// Setup and Validate add nothing to the base collection behaviour.
				/// </summary>
				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Metadata.Collection<AccReg> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Wraps this builder's items in a new collection owned by the given item.
				/// </summary>
				public AccReg.Collection Build(Item owner)
				{
					return new AccReg.Collection(owner, this);
				}
			}
			#endregion
		}
		#endregion
		#region Parser
		/// <summary>
		/// Fills an AccReg.Builder from XML, either from child elements or from attributes of the
		/// register element.
		/// </summary>
		public class Parser : Metadata.Parser<Builder>
		{
			public Parser() : this(null, null)
			{
			}

			/// <summary>
			/// A null target gets a fresh Builder with the given owner, so the parameterless form
			/// parses into a new ownerless builder.
			/// </summary>
			public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{
			}

			/// <summary>
			/// Matches each child element by name in the parent element's namespace. Scalar
			/// elements set properties from text. Nested objects parse into the builder's existing
			/// child builders, while each FieldGroup, Field or Index element adds a new item, so
			/// repeated elements accumulate. Unknown names return false.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				// Element names must share the register element's XML namespace to match.
				var ns = value.Name.Namespace;
				if (e.Name == ns + AccReg.ID)
				{
					this._Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				if (e.Name == ns + "DbName")
				{
					this._Target.DbName.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Namespace")
				{
					this._Target.Namespace.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Class")
				{
					this._Target.Class.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Name")
				{
					this._Target.Name.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "NamePlural")
				{
					this._Target.NamePlural.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Group")
				{
					this._Target.Group.Value = e.Value;
					return true;
				}
				if (e.Name == ns + "Type")
				{
					this._Target.Type.Value = ParseEnum<AccRegType>(e.Value);
					return true;
				}
				if (e.Name == ns + "Ui")
				{
					new MetadataUi.Parser(this._Target.Ui, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "Storage")
				{
					new TableStorage.Parser(this._Target.Storage, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "Doc")
				{
					new Documentation.Parser(this._Target.Doc, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "Internal")
				{
					this._Target.Internal.Value = ParseBool(e.Value);
					return true;
				}
				if (e.Name == ns + "Security")
				{
					new Security.Parser(this._Target.Security, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "FieldGroup")
				{
					// Each element gets a new parser with a null target, so it builds a separate
					// item owned by this builder.
					this._Target.RootFieldGroups.Add(new FieldGroup.Parser(null, this._Target).Parse(e));
					return true;
				}
				if (e.Name == ns + "Field")
				{
					this._Target.Fields.Add(new Field.Parser(null, this._Target).Parse(e));
					return true;
				}
				if (e.Name == ns + "Dimensions")
				{
					new FieldNames.Parser(this._Target.Dimensions, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "Measures")
				{
					new FieldNames.Parser(this._Target.Measures, this._Target).Parse(e);
					return true;
				}
				if (e.Name == ns + "Index")
				{
					this._Target.Indexes.Add(new Index.Parser(null, this._Target).Parse(e));
					return true;
				}
				if (e.Name == ns + "UseTransitionRef")
				{
					this._Target.UseTransitionRef.Value = ParseBool(e.Value);
					return true;
				}
				return false;
			} // ParseElement

			/// <summary>
			/// A dotted name such as "Ui.Caption" is split into the name "Ui" and the suffix
			/// "Caption", and the suffix goes to the nested parser. Scalar names throw when any
			/// suffix is present. The collection elements have no attribute form here.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string suffix = null;
				// The null-conditional yields -1 for a null name. The split is skipped, and the
				// null check below throws.
				var p = name?.IndexOf('.') ?? -1;
				if (p >= 0)
				{
					suffix = name.Substring(p + 1);
					name = name.Substring(0, p);
				}
				else
					suffix = null;

#pragma warning disable CS0219
				bool isChild = false;
#pragma warning restore CS0219

				if (name == null) throw new ArgumentException(nameof(name));
				if (name == AccReg.ID)
				{
					// A scalar attribute with a suffix, such as "Id.X", throws.
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Id.Value = ParseGuid(value);
					return true;
				}
				if (name == "DbName")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.DbName.Value = value;
					return true;
				}
				if (name == "Namespace")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Namespace.Value = value;
					return true;
				}
				if (name == "Class")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Class.Value = value;
					return true;
				}
				if (name == "Name")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Name.Value = value;
					return true;
				}
				if (name == "NamePlural")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.NamePlural.Value = value;
					return true;
				}
				if (name == "Group")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Group.Value = value;
					return true;
				}
				if (name == "Type")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Type.Value = ParseEnum<AccRegType>(value);
					return true;
				}
				if (name == "Ui")
				{
					// Nested attributes are handled by a new parser over the existing Ui builder,
					// so they merge with Ui values from elements.
					new MetadataUi.Parser(this._Target.Ui, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "Storage")
				{
					new TableStorage.Parser(this._Target.Storage, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "Doc")
				{
					new Documentation.Parser(this._Target.Doc, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "Internal")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Internal.Value = ParseBool(value);
					return true;
				}
				if (name == "Security")
				{
					new Security.Parser(this._Target.Security, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "Dimensions")
				{
					new FieldNames.Parser(this._Target.Dimensions, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "Measures")
				{
					new FieldNames.Parser(this._Target.Measures, this._Target).ParseAttribute(suffix, value);
					return true;
				}
				if (name == "UseTransitionRef")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.UseTransitionRef.Value = ParseBool(value);
					return true;
				}
				// Unknown attribute names return false.
				return false;
			} // ParseAttribute
		}
		#endregion
		#region Serializer
		/// <summary>
		/// Writes the register as one element: attributes first, then child elements. Only scalars
		/// marked explicit become attributes, so computed defaults such as the plural name or the
		/// "Main" database name are not written out.
		/// </summary>
		public class Serializer : ISerializer<AccReg>
		{
			public void Serialize(string name, AccReg value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(AccReg value, XmlWriter w)
			{
				// Explicit comes from the ΞInfo state recorded in Populate.
				if (value[_ => _.Id].Explicit)
					w.WriteAttributeString(ID, XmlConvert.ToString(value.Id));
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
				if (value[_ => _.Type].Explicit)
					w.WriteAttributeString("Type", value.Type.ToString());
				if (value[_ => _.Internal].Explicit)
					w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				if (value[_ => _.UseTransitionRef].Explicit)
					w.WriteAttributeString("UseTransitionRef", XmlConvert.ToString(value.UseTransitionRef));
			}

			/// <summary>
			/// Child objects are always written, even when empty. Collections emit one element per
			/// item, named FieldGroup, Field and Index, as ParseElement expects.
			/// </summary>
			protected void SerializeElements(AccReg value, XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new Security.Serializer().Serialize("Security", value.Security, w);
				new FieldNames.Serializer().Serialize("Dimensions", value.Dimensions, w);
				new FieldNames.Serializer().Serialize("Measures", value.Measures, w);
				foreach (var e in value.RootFieldGroups)
					new FieldGroup.Serializer().Serialize("FieldGroup", e, w);
				foreach (var e in value.Fields)
					new Field.Serializer().Serialize("Field", e, w);
				foreach (var e in value.Indexes)
					new Index.Serializer().Serialize("Index", e, w);
			}
		}
		#endregion
		#region Designer

		/// <summary>
		/// Editing model for the designer. Scalar properties are plain auto-properties for a
		/// property grid, and child objects are separate designer nodes. It loads from the
		/// Microsoft.Language.Xml tree, not from XElement.
		/// </summary>
		public class Designer : Metadata.Design.DesignerBase, Metadata.Design.IDesignObject
		{
			/// <summary>
			/// The parameterless form passes a null caption.
			/// </summary>
			public Designer() : this(null)
			{
			}
			static Guid ΞIconId = Guid.Parse("f521022d-3e49-454f-a4ff-7a2c39a2cd19");

			/// <summary>
			/// The icon image is decoded from the embedded Base64 text only when the icon's
			/// delegate runs.
			/// </summary>
			protected override Metadata.Design.Icon GetIcon() => new Metadata.Design.Icon(ΞIconId, () => System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAA6ElEQVR4XpWSO66DMBBFWUKWkCVkCRE9Ulp6FvBWQU/PHlLQ82p6+tBTuDCfknAsjRVGkBhLV1yKOZ47nij0TNO07CmoyFr7wsdxrPUbQEGWZYDctygKPAoDVFXlIPi2bZ1vmsZDgvICqOva+bIslzRNnZ/n+fq1dSStJ0mCJwL/W8AwDDcZFDoC0DpQovgIxpjLakye51KwUdd1EoHWibAd4jiOf33fS059u7/16BkB/EOXAg3A093hImHIR049h89FWi96rEO7awEgmwfoCCE7/mSqUnAawBDVsoiCALvPGJ04epFOA953/AQU7YEhHwAAAABJRU5ErkJggg=="));

			/// <summary>
			/// Shows "AccReg: ?" while Name is null.
			/// </summary>
			protected override string GetCaption() => "AccReg: " + (this.Name ?? "?");

			Metadata.Design.IDesignNode Metadata.Design.IDesignObject.Node => this;

			/// <summary>
			/// One designer node per child object or collection. The captions match the XML element
			/// names.
			/// </summary>
			MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			Security.Designer ΞSecurity = new Security.Designer("Security");
			FieldGroup.CollectionDesigner ΞRootFieldGroups = new FieldGroup.CollectionDesigner("RootFieldGroups");
			Field.CollectionDesigner ΞFields = new Field.CollectionDesigner("Fields");
			FieldNames.Designer ΞDimensions = new FieldNames.Designer("Dimensions");
			FieldNames.Designer ΞMeasures = new FieldNames.Designer("Measures");
			Index.CollectionDesigner ΞIndexes = new Index.CollectionDesigner("Indexes");

			/// <summary>
			/// Adds the child nodes in a fixed order, which is the order in which they appear under
			/// this node.
			/// </summary>
			public Designer(string caption)
			{
				this._Caption = caption;

				this._Children.Add(ΞUi);
				this._Children.Add(ΞStorage);
				this._Children.Add(ΞDoc);
				this._Children.Add(ΞSecurity);
				this._Children.Add(ΞRootFieldGroups);
				this._Children.Add(ΞFields);
				this._Children.Add(ΞDimensions);
				this._Children.Add(ΞMeasures);
				this._Children.Add(ΞIndexes);
			}

			/// <summary>
			/// Идентификатор
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Id")]
			public System.Guid Id { get; set; }

			/// <summary>
			/// Имя БД (DbName)
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Имя БД")]
			public string DbName { get; set; }

			/// <summary>
			/// Пространство имен - Entity
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Пространство имен")]
			public string Namespace { get; set; }

			/// <summary>
			/// Класс в пространстве имен Entity
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Класс (как часть пространства имен)")]
			public string Class { get; set; }

			/// <summary>
			/// Наименование - Entity
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Наименование")]
			public string Name { get; set; }

			/// <summary>
			/// Наименование (множественное число)
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }

			/// <summary>
			/// Группа - визуальная группировка элементов в дереве объектов конфигурации
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }

			/// <summary>
			/// Тип регистра
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Вид регистра")]
			public AccRegType Type { get; set; }

			/// <summary>
			/// Только сервер
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Только на сервере")]
			public bool Internal { get; set; }

			/// <summary>
			/// Использовать идентификатор перехода
			/// </summary>
			[System.ComponentModel.Browsable(true), System.ComponentModel.Description("Использовать идентификатор перехода")]
			public bool UseTransitionRef { get; set; }
			/// <summary>
			/// Mirrors ParseElement but assigns designer properties and loads child designers.
			/// Names are compared without a namespace. FieldGroup, Field and Index elements each
			/// append a new entry before loading it.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				if (e.Name == AccReg.ID)
				{
					this.Id = Parser.ParseGuid(e.Value);
					return true;
				}
				if (e.Name == "DbName")
				{
					this.DbName = e.Value;
					return true;
				}
				if (e.Name == "Namespace")
				{
					this.Namespace = e.Value;
					return true;
				}
				if (e.Name == "Class")
				{
					this.Class = e.Value;
					return true;
				}
				if (e.Name == "Name")
				{
					this.Name = e.Value;
					return true;
				}
				if (e.Name == "NamePlural")
				{
					this.NamePlural = e.Value;
					return true;
				}
				if (e.Name == "Group")
				{
					this.Group = e.Value;
					return true;
				}
				if (e.Name == "Type")
				{
					this.Type = Parser.ParseEnum<AccRegType>(e.Value);
					return true;
				}
				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				if (e.Name == "Storage")
				{
					ΞStorage.Load(e);
					return true;
				}
				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				if (e.Name == "Internal")
				{
					this.Internal = Parser.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "Security")
				{
					ΞSecurity.Load(e);
					return true;
				}
				if (e.Name == "FieldGroup")
				{
					// Append adds a fresh designer entry to the collection, and the element is
					// loaded into it.
					ΞRootFieldGroups.Append().Load(e);
					return true;
				}
				if (e.Name == "Field")
				{
					ΞFields.Append().Load(e);
					return true;
				}
				if (e.Name == "Dimensions")
				{
					ΞDimensions.Load(e);
					return true;
				}
				if (e.Name == "Measures")
				{
					ΞMeasures.Load(e);
					return true;
				}
				if (e.Name == "Index")
				{
					ΞIndexes.Append().Load(e);
					return true;
				}
				if (e.Name == "UseTransitionRef")
				{
					this.UseTransitionRef = Parser.ParseBool(e.Value);
					return true;
				}
				return false;
			} // LoadElement

			/// <summary>
			/// Mirrors ParseAttribute: dotted names route the suffix to a child designer, and
			/// scalar names throw when given a suffix.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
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

#pragma warning disable CS0219
				bool isChild = false;
#pragma warning restore CS0219

				if (name == null) throw new ArgumentException(nameof(name));
				if (name == AccReg.ID)
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Id = Parser.ParseGuid(value);
					return true;
				}
				if (name == "DbName")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.DbName = value;
					return true;
				}
				if (name == "Namespace")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Namespace = value;
					return true;
				}
				if (name == "Class")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Class = value;
					return true;
				}
				if (name == "Name")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Name = value;
					return true;
				}
				if (name == "NamePlural")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.NamePlural = value;
					return true;
				}
				if (name == "Group")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Group = value;
					return true;
				}
				if (name == "Type")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Type = Parser.ParseEnum<AccRegType>(value);
					return true;
				}
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "Storage")
				{
					ΞStorage.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "Internal")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Internal = Parser.ParseBool(value);
					return true;
				}
				if (name == "Security")
				{
					ΞSecurity.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "Dimensions")
				{
					ΞDimensions.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "Measures")
				{
					ΞMeasures.LoadAttribute(suffix, value);
					return true;
				}
				if (name == "UseTransitionRef")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.UseTransitionRef = Parser.ParseBool(value);
					return true;
				}
				// Unknown attribute names return false.
				return false;
			} // LoadAttribute
		}
		#endregion
	}

}
