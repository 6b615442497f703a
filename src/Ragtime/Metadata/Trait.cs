/*
 * Describes one trait: a table-like metadata object with fields, table parts and indexes, and a
 * built-in OwnerRef field that points at the owning object. Trait.Builder collects mutable values.
 * Its Build runs Setup (defaults and the built-in field), creates the Trait, runs Populate (copies
 * values and builds nested parts) and then Validate, and caches the result. Trait.Parser fills a
 * Builder from System.Xml.Linq elements and attributes, Trait.Serializer writes a built Trait back
 * out using the explicit-value flags Populate recorded, and Trait.Designer is a separate editable
 * model loaded from Microsoft.Language.Xml elements. Trait.Clone and CopyTo turn a built Trait
 * back into a Builder.
 */
using Microsoft.Language.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using IXmlElement = Microsoft.Language.Xml.IXmlElement;

namespace Ragtime.Metadata
{

	/// <summary>
	/// Immutable once built: every property has a private or protected setter and is assigned in
	/// Builder.Populate. As ITableLike it reports no base, no Extends, no fulltext lookup and no
	/// traits of its own.
	/// </summary>
	[DataContract]
	public class Trait : Item, IReferencable, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{

		#region Constants

		/// <summary>
		/// Name of the built-in field that Builder.DoSetup adds, that DoPopulate uses as the Key,
		/// and that RefField looks up.
		/// </summary>
		public const string OWNER_REF = "OwnerRef";

		#endregion

		#region Constructors

		/// <summary>
		/// Within this file only Builder.Build calls this, passing the builder's GetKey() (the
		/// Name) as the key.
		/// </summary>
		protected Trait(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set by Builder.DoPopulate to a FieldNames listing only the OwnerRef field.
		/// </summary>
		public FieldNames Key { get; private set; }

		/// <summary>
		/// Table parts act as child tables, so GetFields(children: true) descends into them.
		/// </summary>
		ICollection<ITableLike> ITableLike.Children => TableParts;

		IReadOnlyList<FieldGroup> ITableLike.FieldGroups => EmptyFieldGroups;

		#region IReferencable

		/// <summary>
		/// Looked up by name among Fields, which Builder.Setup seeds with the built-in OwnerRef
		/// field.
		/// </summary>
		public Field RefField => Fields.TryGet(OWNER_REF);

		public bool HasTableParts => TableParts.Count > 0;

		/// <summary>
		/// Traits are not reference targets themselves, so they expose no presentation or killed
		/// field.
		/// </summary>
		bool IReferencable.Referencable => false;

		Field IReferencable.PresentationField => null;

		Field IReferencable.KilledField => null;

		Field IReferencable.FindField(string name) => Fields.TryGet(name);

		#endregion

		#endregion

		#region IMetadataObject implementation

		/// <summary>
		/// Explicit auto-property; nothing in this file assigns it.
		/// </summary>
		string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName => GetType().Name;

		string IMetadataObject.DbName => "Main";

		string IMetadataObject.NameRu => Name;

		/// <summary>
		/// With a metadata owner, the owner's full name is the prefix, e.g. owner "Sales.Order" and
		/// Name "Line" give "Sales.Order.Line". Without one, Namespace is followed by "." + Class
		/// when Class is assigned, e.g. "Sales" + "Docs" + "Line" gives "Sales.Docs.Line".
		/// </summary>
		[DataMember]
		public string FullName => GetOwner() is IMetadataObject owner
			? owner.FullName + "." + Name
			: Namespace + Class.IfAssigned("." + Class, "") + "." + Name;

		/// <summary>
		/// Uses the nested-type separator "+": the owner's EntityType (a Type, turned into text by
		/// concatenation) + "+" + Name. Without an owner, Namespace "Sales", Class "Docs" and Name
		/// "Line" give "Sales.Docs+Line", and with no Class they give "Sales.Line". Reading
		/// owner.EntityType throws when the owner's type was never set.
		/// </summary>
		public string EntityTypeName => GetOwner() is IMetadataObject owner
			 ? owner.EntityType + "+" + Name
			 : Namespace + Class.IfAssigned("." + Class + "+", ".") + Name;

		/// <summary>
		/// Records, via Populate's Set calls, the builder Property behind each scalar value; the
		/// indexer reads it back so the Serializer can check Explicit.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		/// <summary>
		/// Lazily serialized once and cached. IMetadataObjectBuilder.Build can fill the cache
		/// beforehand with the source element's bytes, in which case the Serializer is never used
		/// here.
		/// </summary>
		byte[] IMetadataObject.AsXmlBytes => ΞAsXmlBytes ?? (ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this));
		byte[] ΞAsXmlBytes;

		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		IMetadataUi IMetadataObject.Ui => Ui;

		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		IDocumentation IMetadataObject.Doc => Doc;

		IDocumentationBase IMetadataObjectBase.Doc => Doc;

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		/// <summary>
		/// Delegates to MetadataObject.IsDraft and is evaluated on each read.
		/// </summary>
		public bool Draft => MetadataObject.IsDraft(this);

		#endregion

		#region ITableLike implementation

		public bool HasClass => Class.IsNotNullOrEmpty();

		string ITableLike.Extends => null;

		ITableLike ITableLike.Base => null;

		bool ITableLike.UseFulltextLookup => false;

		bool ITableLike.UseTraits => false;

		ITableStorage ITableLike.Storage => Storage;

		IUi ITableLike.Ui => Ui;

		Documentation ITableLike.Doc => Doc;

		ICollection<Field> ITableLike.Fields => Fields;

		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
			foreach (var f in ((ITableLike)this).Fields)
				yield return f;

			if (children)
			{
				foreach (var c in ((ITableLike)this).Children)
				{
					foreach (var cf in c.GetFields(@base, children, false))
						yield return cf;
				}
			}
		}

		#endregion

		#region Reflection

		#region IHasType Members

		/// <summary>
		/// Throws an OperationError naming this item's path when IHasType.SetType has not been
		/// called yet.
		/// </summary>
		public Type EntityType
		{
			get
			{
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}

		protected Type ΞEntityType;

		/// <summary>
		/// Stores only value.Type; a null value throws a NullReferenceException.
		/// </summary>
		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		#endregion

		#endregion

		#region IHasId Members

		[DataMember]
		public Guid Id { get; protected set; }

		#endregion

		#region Ui

		/// <summary>
		/// Type name that the built-in OwnerRef field refers to; DoValidate requires it to be
		/// assigned.
		/// </summary>
		[DataMember]
		public string OwnerType { get; protected set; }

		#endregion

		#region IHasName Members

		#region Ui

		[DataMember]
		public string Namespace { get; protected set; }

		/// <summary>
		/// Optional; when assigned it is inserted between Namespace and Name in FullName and
		/// EntityTypeName.
		/// </summary>
		[DataMember]
		public string Class { get; protected set; }

		[DataMember]
		public string Name { get; protected set; }

		/// <summary>
		/// Defaults to Name + "s" through Builder.Setup, and Validate rejects it when it equals
		/// Name.
		/// </summary>
		[DataMember]
		public string NamePlural { get; protected set; }

		[DataMember]
		public string Group { get; protected set; }

		#endregion

		#endregion

		#region Ui

		[DataMember]
		public MetadataUi Ui { get; protected set; }

		[DataMember]
		public TableStorage Storage { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		[DataMember]
		public bool Internal { get; protected set; }

		#endregion

		#region Structure

		/// <summary>
		/// Ordered collection of traits under one owner, created only through Builder.Build.
		/// </summary>
		public class Collection : Collection<Trait>
		{

			private Collection(Item owner, Builder builder)
				: base(owner, builder)
			{
			}

			/// <summary>
			/// Clones each trait with the target builder's owner, so the new builders attach where
			/// the target lives rather than where this collection lives.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var owner = value.GetOwner();
				foreach (var e in this)
					value.Add(e.Clone(owner));
			}

			/// <summary>
			/// Setup and Validate add nothing to the base behaviour.
			/// </summary>
			public class Builder : CollectionBuilder<Trait.Builder, Trait>
			{

				public Builder(ItemBuilder owner, string name)
					: base(owner, name)
				{
				}

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<Trait> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Builds the collection for owner, with this builder as its source of items.
				/// </summary>
				public Trait.Collection Build(Item owner)
				{
					return new Trait.Collection(owner, this);
				}

			}

		}

		/// <summary>
		/// Fields, TableParts and Indexes are built from the builder's collections in Populate,
		/// with this trait as their owner.
		/// </summary>
		[DataMember]
		public Field.Collection Fields { get; private set; }

		[DataMember]
		public TablePart.Collection TableParts { get; private set; }

		[DataMember]
		public Index.Collection Indexes { get; private set; }

		#endregion

		#region Indexer

		/// <summary>
		/// Selects a property by expression, e.g. value[_ =&gt; _.Name], and returns its recorded
		/// info from ΞInfo.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<Trait, object>> propertySelector]
			=> ΞInfo.Get(propertySelector);

		#endregion
		#region Clone

		/// <summary>
		/// Returns a fresh Builder holding this trait's values, with BasedOn pointing back here;
		/// owner may be null.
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
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}

		/// <summary>
		/// Key is not copied: DoPopulate regenerates it when the copy is built. Ui, Storage and Doc
		/// are always assigned by Populate, so copying them needs no null check.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = Id;
			value.OwnerType.Value = OwnerType;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.NamePlural.Value = NamePlural;
			value.Group.Value = Group;
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			value.Internal.Value = Internal;
			Fields.CopyTo(value.Fields);
			TableParts.CopyTo(value.TableParts);
			Indexes.CopyTo(value.Indexes);
		}

		#endregion

		#region Getting children

		/// <summary>
		/// Resolves nested single items by the same names the Parser and Serializer use; any other
		/// name gives null.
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
			}

			return null;
		}

		/// <summary>
		/// Same lookup for the three child collections; names match those given to the collection
		/// builders.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "Fields":
					return Fields;
				case "TableParts":
					return TableParts;
				case "Indexes":
					return Indexes;
			}

			return null;
		}

		#endregion
		#region Builder

		/// <summary>
		/// Mutable side of Trait. Values live in Property objects and nested builders until Build
		/// turns them into a Trait; Setup and Validate each run at most once per builder.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, Trait>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
		{

			/// <summary>
			/// Every nested builder gets this builder as owner, and the collection names match
			/// GetChildCollection.
			/// </summary>
			public Builder(ItemBuilder owner)
				: base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Fields = new Field.Collection.Builder(this, "Fields");
				TableParts = new TablePart.Collection.Builder(this, "TableParts");
				Indexes = new Index.Collection.Builder(this, "Indexes");
			}

			/// <summary>
			/// init runs after the nested builders exist, so it can set their values too.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			/// <summary>
			/// Set by Trait.Clone to the trait this builder was copied from.
			/// </summary>
			public Trait BasedOn;
			/// <summary>
			/// ΞResult caches the single built Trait; the two flags make Setup and Validate
			/// idempotent.
			/// </summary>
			Trait ΞResult;
			bool ΞSetUp, ΞValidated;

			protected override string GetTitle() => "Trait(" + Name.Value + ")";

			/// <summary>
			/// The Name doubles as the item key inside a collection.
			/// </summary>
			public override string GetKey() => Name.Value;

			/// <summary>
			/// Only the first call builds. Setup must come first so that defaults and the built-in
			/// OwnerRef field exist before Populate reads them, and Validate comes last because it
			/// checks the populated Trait. Later calls return the cached instance and ignore new
			/// owner, collection and index arguments.
			/// </summary>
			public Trait Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();

					ΞResult = new Trait(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;

					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Builds with no owner or collection. When a source element is given, its bytes
			/// replace the cached XML, so AsXmlBytes returns the source as read; because Build
			/// caches, an already built Trait receives the bytes too.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				var result = Build(null, null, int.MinValue);
				if (source != null)
					result.ΞAsXmlBytes = source.SaveToBytes();
				return result;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

			/// <summary>
			/// Each scalar is copied and then registered in ΞInfo so the Serializer can tell
			/// explicit values from defaults. Nested builders are built with result as owner, and
			/// DoPopulate runs last because the Key it builds is owned by the finished result.
			/// </summary>
			public void Populate(Trait result)
			{
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.OwnerType = OwnerType.Value;
				result.ΞInfo.Set(OwnerType);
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
				result.Fields = Fields.Build(result);
				result.TableParts = TableParts.Build(result);
				result.Indexes = Indexes.Build(result);

				DoPopulate(result);
			}

			/// <summary>
			/// The flag is set before any work, so a re-entrant call returns at once. The default
			/// functions run only when a value is requested: Name "Order" with no NamePlural gives
			/// "Orders". The caption default is taken from the Doc summary and the Name, and the
			/// plural caption falls back to the caption.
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
				TableParts.Setup();
				Indexes.Setup();

				NamePlural.GetDefaultValue = p => Name.Value + "s";
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
				Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;

				DoSetup();
			}

			/// <summary>
			/// Checks, in order, that Name, NamePlural and Namespace are assigned, that Name and
			/// NamePlural differ (Name "Sheep" with NamePlural "Sheep" is rejected), and finally
			/// that OwnerType is assigned.
			/// </summary>
			public void Validate(Trait value)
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

			#region Properties

			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			public Property<string> OwnerType { get; private set; } = new Property<string>("OwnerType");

			#region Ui

			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			public Property<string> Class { get; private set; } = new Property<string>("Class");
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			public Property<string> Group { get; private set; } = new Property<string>("Group");

			#endregion

			public MetadataUi.Builder Ui { get; private set; }
			public TableStorage.Builder Storage { get; private set; }
			public Documentation.Builder Doc { get; private set; }
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			public Field.Collection.Builder Fields { get; private set; }
			public TablePart.Collection.Builder TableParts { get; private set; }
			public Index.Collection.Builder Indexes { get; private set; }

			/// <summary>
			/// Handed to AddDefaultItems as a delegate, so the built-in field is created only when
			/// that enumeration runs.
			/// </summary>
			private IEnumerable<Field.Builder> GetBuiltInFields()
			{
				yield return NewOwnerRefField();
			}

			/// <summary>
			/// Reads OwnerType.Value when the field is created and falls back to "object" when it
			/// is null. The field is flagged built-in and hidden in the UI.
			/// </summary>
			private Field.Builder NewOwnerRefField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_REF;
				result.RefTo.Type.Value = OwnerType.Value ?? "object";
				result.Ui.Hidden.Value = FieldHide.@true;
				result.Doc.Summary.Value = "Объект-владелец";
				return result;
			}

			#endregion

			/// <summary>
			/// Unlike Trait.Clone, a null owner falls back to this builder, and BasedOn is not
			/// carried over.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			/// <summary>
			/// Copies each Property and nested builder into to, value by value.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				OwnerType.CopyTo(to.OwnerType);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NamePlural.CopyTo(to.NamePlural);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Storage.CopyTo(to.Storage);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Fields.CopyTo(to.Fields);
				TableParts.CopyTo(to.TableParts);
				Indexes.CopyTo(to.Indexes);
			}

			/// <summary>
			/// Applies by onto this builder, one Property or nested builder at a time, in the same
			/// order as CopyTo.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				OwnerType.Refine(by.OwnerType);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				NamePlural.Refine(by.NamePlural);
				Group.Refine(by.Group);
				Ui.Refine(by.Ui);
				Storage.Refine(by.Storage);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				Fields.Refine(by.Fields);
				TableParts.Refine(by.TableParts);
				Indexes.Refine(by.Indexes);
			}

			#region ITableLikeBuilder

			IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();

			#endregion

			#region IMetadataObjectBuilder Members


			/// <summary>
			/// Mirrors Trait.FullName, using builder values so it works before Build.
			/// </summary>
			string IMetadataObjectBuilder.FullName =>
				GetOwner() is IMetadataObjectBuilder owner
						? owner.FullName + "." + Name.Value
						: Namespace.Value + (Class.Value.IsNotNullOrEmpty() ? "." + Class.Value : "") + "." + Name.Value;

			IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;

			#endregion

			#region Overridable members

			/// <summary>
			/// Registers the built-in OwnerRef field generator with the Fields collection.
			/// </summary>
			private void DoSetup()
			{
				Fields.AddDefaultItems(GetBuiltInFields);
			}

			/// <summary>
			/// The Key lists OwnerRef only, is owned by the trait itself and is built at index 0.
			/// </summary>
			private void DoPopulate(Trait value)
			{
				value.Key = new FieldNames.Builder(this)
				{
					Fields = { Value = OWNER_REF }
				}.Build(value, null, 0);
			}

			private void DoValidate(Trait value)
			{
				MustBeAssigned(value.OwnerType, OwnerType);
			}

			#endregion

		}

		#endregion

		#region Parser

		/// <summary>
		/// Reads XML into a Builder; without a target it creates a new Builder for owner, which may
		/// be null.
		/// </summary>
		public class Parser : Ragtime.Metadata.Parser<Builder>
		{

			public Parser()
				: this(null, null)
			{
			}

			public Parser(Builder target, ItemBuilder owner)
				: base(target ?? new Builder(owner))
			{
			}

			#region Parser members

			/// <summary>
			/// Child names are matched in the parent element's namespace. A repeated scalar element
			/// overwrites the earlier one, while each Field, TablePart or Index element parses into
			/// a new builder that is appended. Ui, Storage and Doc parse into the existing nested
			/// builders. Unknown names return false.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;

				if (e.Name == ns + "Id")
					_Target.Id.Value = ParseGuid(e.Value);
				else if (e.Name == ns + "OwnerType")
					_Target.OwnerType.Value = e.Value;
				else if (e.Name == ns + "Namespace")
					_Target.Namespace.Value = e.Value;
				else if (e.Name == ns + "Class")
					_Target.Class.Value = e.Value;
				else if (e.Name == ns + "Name")
					_Target.Name.Value = e.Value;
				else if (e.Name == ns + "NamePlural")
					_Target.NamePlural.Value = e.Value;
				else if (e.Name == ns + "Group")
					_Target.Group.Value = e.Value;
				else if (e.Name == ns + "Ui")
					new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
				else if (e.Name == ns + "Storage")
					new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
				else if (e.Name == ns + "Doc")
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
				else if (e.Name == ns + "Internal")
					_Target.Internal.Value = ParseBool(e.Value);
				else if (e.Name == ns + "Field")
					_Target.Fields.Add(new Field.Parser(null, _Target).Parse(e));
				else if (e.Name == ns + "TablePart")
					_Target.TableParts.Add(new TablePart.Parser(null, _Target).Parse(e));
				else if (e.Name == ns + "Index")
					_Target.Indexes.Add(new Index.Parser(null, _Target).Parse(e));
				else
					return false;

				return true;
			}

			/// <summary>
			/// A dotted name splits at the first dot: "Ui.Caption" becomes "Ui" plus sub-name
			/// "Caption" and is forwarded to the MetadataUi parser, while "Doc.Summary.X" forwards
			/// "Summary.X". Scalar attributes reject any sub-name, a null name throws, and unknown
			/// names return false.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string subName = null;

				var i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					subName = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
					subName = null;

				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
				}
				else if (name == "OwnerType")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.OwnerType.Value = value;
				}
				else if (name == "Namespace")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
				}
				else if (name == "Class")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
				}
				else if (name == "Name")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
				}
				else if (name == "NamePlural")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
				}
				else if (name == "Group")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
				}
				else if (name == "Ui")
					new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(subName, value);
				else if (name == "Storage")
					new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(subName, value);
				else if (name == "Doc")
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(subName, value);
				else if (name == "Internal")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
				}
				else
					return false;

				return true;
			}

			#endregion

		}

		#endregion

		#region Serializer

		/// <summary>
		/// Writes a Trait as one element: attributes first, then child elements, using the names
		/// the Parser reads.
		/// </summary>
		public class Serializer : ISerializer<Trait>
		{

			public void Serialize(string name, Trait value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			/// <summary>
			/// Writes only values whose recorded Property is flagged Explicit. Guid and bool values
			/// go through XmlConvert for invariant formatting.
			/// </summary>
			protected void SerializeAttributes(Trait value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit)
					w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if (value[_ => _.OwnerType].Explicit)
					w.WriteAttributeString("OwnerType", value.OwnerType);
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
			/// Ui, Storage and Doc are always written. Collection items follow, one element per
			/// item with no wrapper element, in the order Fields, TableParts, Indexes.
			/// </summary>
			protected void SerializeElements(Trait value, XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				foreach (var i in value.Fields)
					new Field.Serializer().Serialize("Field", i, w);
				foreach (var i in value.TableParts)
					new TablePart.Serializer().Serialize("TablePart", i, w);
				foreach (var i in value.Indexes)
					new Index.Serializer().Serialize("Index", i, w);
			}

		}

		#endregion

		#region Designer

		/// <summary>
		/// Editable counterpart of a trait for designers, with Browsable and Description attributes
		/// for property grids. It loads from Microsoft.Language.Xml elements instead of the
		/// Builder, and exposes the nested designers as child nodes.
		/// </summary>
		public class Designer : Ragtime.Metadata.Design.DesignerBase, Ragtime.Metadata.Design.IDesignObject
		{

			public Designer()
				: this(null)
			{
			}

			/// <summary>
			/// Created with the designer; the constructor adds them to _Children in this fixed
			/// order.
			/// </summary>
			private MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			private TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			private Field.CollectionDesigner ΞFields = new Field.CollectionDesigner("Fields");
			private TablePart.CollectionDesigner ΞTableParts = new TablePart.CollectionDesigner("TableParts");
			private Index.CollectionDesigner ΞIndexes = new Index.CollectionDesigner("Indexes");

			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞFields);
				_Children.Add(ΞTableParts);
				_Children.Add(ΞIndexes);
			}

			/// <summary>
			/// Shows "Trait: ?" while Name is null.
			/// </summary>
			protected override string GetCaption() => "Trait: " + (Name ?? "?");

			Ragtime.Metadata.Design.IDesignNode Ragtime.Metadata.Design.IDesignObject.Node => this;

			#region Properties

			[Browsable(true)]
			[Description("Id")]
			public Guid Id { get; set; }

			[Browsable(true)]
			[Description("Тип хозяина")]
			public string OwnerType { get; set; }

			#region Caption

			[Browsable(true)]
			[Description("Пространство имен")]
			public string Namespace { get; set; }

			[Browsable(true)]
			[Description("Класс (как часть пространства имен)")]
			public string Class { get; set; }

			[Browsable(true)]
			[Description("Наименование")]
			public string Name { get; set; }

			[Browsable(true)]
			[Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }

			[Browsable(true)]
			[Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }

			#endregion

			[Browsable(true)]
			[Description("Только на сервере")]
			public bool Internal { get; set; }

			#endregion

			#region Parser

			/// <summary>
			/// Names are compared as plain strings, without a namespace. Collection elements append
			/// a new child designer and load it, and unknown names return false.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{

				if (e.Name == "Id")
					Id = Parser.ParseGuid(e.Value);
				else if (e.Name == "OwnerType")
					OwnerType = e.Value;
				else if (e.Name == "Namespace")
					Namespace = e.Value;
				else if (e.Name == "Class")
					Class = e.Value;
				else if (e.Name == "Name")
					Name = e.Value;
				else if (e.Name == "NamePlural")
					NamePlural = e.Value;
				else if (e.Name == "Group")
					Group = e.Value;
				else if (e.Name == "Ui")
					ΞUi.Load(e);
				else if (e.Name == "Storage")
					ΞStorage.Load(e);
				else if (e.Name == "Doc")
					ΞDoc.Load(e);
				else if (e.Name == "Internal")
					Internal = Parser.ParseBool(e.Value);
				else if (e.Name == "Field")
					ΞFields.Append().Load(e);
				else if (e.Name == "TablePart")
					ΞTableParts.Append().Load(e);
				else if (e.Name == "Index")
					ΞIndexes.Append().Load(e);
				else
					return false;

				return true;
			}

			/// <summary>
			/// Splits dotted names exactly as Parser.ParseAttribute does and forwards sub-names to
			/// the nested designers.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string subName = null;

				var i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					subName = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
					subName = null;

				if (name == null)
					throw new ArgumentException("name");

				if (name == "Id")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Id = Parser.ParseGuid(value);
				}
				else if (name == "OwnerType")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					OwnerType = value;
				}
				else if (name == "Namespace")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
				}
				else if (name == "Class")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Class = value;
				}
				else if (name == "Name")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Name = value;
				}
				else if (name == "NamePlural")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
				}
				else if (name == "Group")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Group = value;
				}
				else if (name == "Ui")
					ΞUi.LoadAttribute(subName, value);
				else if (name == "Storage")
					ΞStorage.LoadAttribute(subName, value);
				else if (name == "Doc")
					ΞDoc.LoadAttribute(subName, value);
				else if (name == "Internal")
				{
					if (subName != null)
						throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
				}
				else
					return false;

				return true;
			}

			#endregion

		}

		#endregion

	}

}
