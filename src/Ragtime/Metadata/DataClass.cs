/*
 * Describes one data class (a table-like metadata object with fields, field groups and nested
 * child classes), with tools to build it, read it from XML, write it back and edit it in a
 * designer. DataClass.Builder carries mutable values and produces the immutable DataClass. On its
 * first Build it runs Setup, which wires defaults, then Populate, which copies values and
 * sub-objects in, then Validate. Later Build calls return the same cached object. Parser fills a
 * Builder from XML elements and dotted attributes, and Serializer writes the built object back.
 * Designer loads the same XML shape into plain properties for a property grid.
 */
using Microsoft.Language.Xml;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	[DataContract()]
	public class DataClass: Item, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// An empty Extends string still counts as having a base, because only null is tested;
		/// GetFields relies on this to decide whether to walk into the base.
		/// </summary>
		public override Boolean HasBase => Extends != null;

		/// <summary>
		/// Populate records each scalar builder Property here with Set, and the indexer reads it
		/// back. Serializer uses the Explicit flag from this record to decide which attributes to
		/// write.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		protected DataClass(Item owner, Ragtime.Metadata.Collection collection, String key, Int32 index)
			: base(owner, collection, key, index)
		{
		}

		#region IMetadataObject

		/// <summary>
		/// Exists only through the interface, so callers must cast to IMetadataObjectBase to reach
		/// it.
		/// </summary>
		String IMetadataObjectBase.FileName { get; set; }

		String IMetadataObjectBase.MetadataTypeName => this.GetType().Name;

		String IMetadataObject.NameRu => Name;

		/// <summary>
		/// Without a metadata-object owner the name is Namespace, then Class when present, then
		/// Name, joined by dots. A nested class uses its owner's FullName followed by "." and its
		/// own Name.
		/// </summary>
		[DataMember()]
		public String FullName
		{
			get
			{
				IMetadataObject Owner = GetOwner() as IMetadataObject;

				if (Owner == null)
					return Namespace + (Class.IfAssigned("." + Class, "")) + "." + Name;
				else
					return Owner.FullName + "." + Name;
			}
		}

		/// <summary>
		/// The "+" separator matches how CLR nested types are written. With Namespace "App.Data",
		/// Class "Sales" and Name "Order", the result is "App.Data.Sales+Order". Without Class it
		/// is "App.Data.Order". A nested class gives the owner's EntityType text plus "+Order".
		/// </summary>
		public String EntityTypeName
		{
			get
			{
				IMetadataObject Owner = GetOwner() as IMetadataObject;

				if (Owner == null)
					return Namespace + (Class.IfAssigned("."+Class+"+", ".")) + Name;
				else
					return Owner.EntityType?.ToString() + "+" + Name;
			}
		}

		/// <summary>
		/// Filled lazily by AsXmlBytes, or set in advance by IMetadataObjectBuilder.Build from the
		/// source XML. In the second case the source bytes are returned instead of a re-serialized
		/// form.
		/// </summary>
		private byte[] ΞAsXmlBytes;

		Byte[] IMetadataObject.AsXmlBytes
		{
			get
			{
				// The object is serialized once, with the runtime type name as the root element.
				// Every later read returns the cached bytes.
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize(new Serializer(), this.GetType().Name, this);

				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		IMetadataUi IMetadataObject.Ui => Ui;

		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		IDocumentation IMetadataObject.Doc => Doc;

		IDocumentationBase IMetadataObjectBase.Doc => Doc;

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		public Boolean Draft => MetadataObject.IsDraft(this);
		public Boolean HasClass => Ragtime.Utils.IsNotNullOrEmpty(Class);

		#endregion

		#region ITableLike

		ITableLike ITableLike.Base => GetBase();

		/// <summary>
		/// Data classes always report no full-text lookup and no traits.
		/// </summary>
		Boolean ITableLike.UseFulltextLookup => false;

		Boolean ITableLike.UseTraits => false;

		ITableStorage ITableLike.Storage => Storage;

		IUi ITableLike.Ui => Ui;

		Documentation ITableLike.Doc => Doc;

		ICollection<ITableLike> ITableLike.Children => Children;

		ICollection<Field> ITableLike.Fields => Fields;

		/// <summary>
		/// Backing store for the flattened field-group list. It is computed once on first read and
		/// reused after that.
		/// </summary>
		private FieldGroup[] _FieldGroups;

		/// <summary>
		/// Built from RootFieldGroups by FieldGroup.GetAll on first access and cached as an array.
		/// </summary>
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups => Utils.Cached(ref _FieldGroups, () => FieldGroup.GetAll(RootFieldGroups).ToArray());

		/// <summary>
		/// A lazy iterator, so nothing runs until it is enumerated. It yields base fields first
		/// (recursively), then this class's own Fields, then each child's fields, passing the flags
		/// down. With base B holding f1, this class holding f2 and child C holding f3, and both
		/// flags true, the order is f1, f2, f3.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(Boolean @base = false, Boolean children = false, Boolean aux = false)
		{
			if (@base && HasBase)
				foreach (var F in ((ITableLike)this).Base.GetFields(@base, children))
					yield return F;

			foreach (var F in ((ITableLike)this).Fields)
				yield return F;

			if (children)
				foreach (var C in ((ITableLike)this).Children)
					foreach (var F in C.GetFields(@base, children))
						yield return F;
		}
		#endregion

		/// <summary>Хранит тип CLR.
		/// </summary>
		private Type ΞEntityType;

		/// <summary>
		/// Throws an OperationError with this item's path if IHasType.SetType has not yet stored a
		/// type.
		/// </summary>
		public Type EntityType
		{
			get
			{
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");

				return ΞEntityType;
			}
		}

		/// <summary>
		/// Only the CLR Type of the given TypeInfo is kept.
		/// </summary>
		void IHasType.SetType(Ragtime.TypeInfo value) => ΞEntityType = value.Type;

		private Guid ΞId;

		/// <summary>
		/// When not given explicitly, the builder derives this value from the owner's Id and Name
		/// (see DoSetup).
		/// </summary>
		[DataMember()]
		public Guid
			Id
		{
			get
			{
				return this.ΞId;
			}
			protected set
			{
				this.ΞId = value;
			}
		}

		private String ΞDbName;

		[DataMember()]
		public String 
			DbName
		{
			get
			{
				return this.ΞDbName;
			}
			protected set
			{
				this.ΞDbName = value;
			}
		}

		/// <summary>
		/// Inherited from the owning builder by default. A top-level class must set it, or Validate
		/// rejects it.
		/// </summary>
		private String ΞNamespace;

		[DataMember()]
		public String 
			Namespace
		{
			get
			{
				return this.ΞNamespace;
			}
			protected set
			{
				this.ΞNamespace = value;
			}
		}

		private String ΞClass;

		[DataMember()]
		public String 
			Class
		{
			get
			{
				return this.ΞClass;
			}
			protected set
			{
				this.ΞClass = value;
			}
		}

		private String ΞName;

		[DataMember()]
		public String 
			Name
		{
			get
			{
				return this.ΞName;
			}
			protected set
			{
				this.ΞName = value;
			}
		}

		private String ΞExtends;

		[DataMember()]
		public String 
			Extends
		{
			get
			{
				return this.ΞExtends;
			}
			protected set
			{
				this.ΞExtends = value;
			}
		}

		/// <summary>
		/// Defaults to Name plus "s" in Builder.Setup.
		/// </summary>
		private String ΞNamePlural;

		[DataMember()]
		public String 
			NamePlural
		{
			get
			{
				return this.ΞNamePlural;
			}
			protected set
			{
				this.ΞNamePlural = value;
			}
		}

		private String ΞGroup;

		[DataMember()]
		public String 
			Group
		{
			get
			{
				return this.ΞGroup;
			}
			protected set
			{
				this.ΞGroup = value;
			}
		}

		[DataMember()]
		public MetadataUi
			Ui { get; protected set; }

		[DataMember()]
		public TableStorage
			Storage { get; protected set; }

		[DataMember()]
		public Documentation
			Doc { get; protected set; }

		private Boolean ΞInternal;

		[DataMember()]
		public Boolean
			Internal
		{
			get
			{
				return this.ΞInternal;
			}
			protected set
			{
				this.ΞInternal = value;
			}
		}

		[DataMember()]
		public Security
			Security { get; protected set; }

		[DataMember()]
		public FieldNames
			Key { get; protected set; }

		/// <summary>
		/// Assigned only by Builder.Populate.
		/// </summary>
		[DataMember()]
		public FieldGroup.Collection
			RootFieldGroups { get; private set; }

		[DataMember()]
		public Field.Collection
			Fields { get; private set; }

		[DataMember()]
		public DataClass.Collection
			Children { get; private set; }

		/// <summary>
		/// Returns the recorded property info for the selected member. Serializer calls it as
		/// value[__ =&gt; __.Id].Explicit.
		/// </summary>
		public IPropertyInfo this[Expression<Func<DataClass, Object>> propertySelector]
		{
			get => ΞInfo.Get(propertySelector);
		}

		/// <summary>
		/// Creates a new builder whose BasedOn points back at this object, then copies every value
		/// and sub-object into it. The builder's scalar Properties therefore receive this object's
		/// current values, including values that came from defaults.
		/// </summary>
		public Ragtime.Metadata.DataClass.Builder Clone(ItemBuilder owner = null)
		{
			var v = new Ragtime.Metadata.DataClass.Builder(owner);
			v.BasedOn = this;

			this.CopyTo(v);

			return v;
		}

		/// <summary>
		/// init runs after the copy, so anything it sets overrides the copied values.
		/// </summary>
		public Ragtime.Metadata.DataClass.Builder Clone(ItemBuilder owner, Action<Ragtime.Metadata.DataClass.Builder> init)
		{
					Ragtime.Metadata.DataClass.Builder result = Clone(owner);
					init(result);

					return result;
		}

		/// <summary>
		/// Scalars are assigned directly. Sub-objects and collections copy themselves into the
		/// builder's existing sub-builders, and each collection clones its items into the target.
		/// </summary>
		public void CopyTo(Ragtime.Metadata.DataClass.Builder value)
		{
			value.Id.Value = Id;
			value.DbName.Value = DbName;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.Extends.Value = Extends;
			value.NamePlural.Value = NamePlural;
			value.Group.Value = Group;
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			value.Internal.Value = Internal;
			Security.CopyTo(value.Security);
			Key.CopyTo(value.Key);

			RootFieldGroups.CopyTo(value.RootFieldGroups);

			Fields.CopyTo(value.Fields);

			Children.CopyTo(value.Children);
		}

		/// <summary>
		/// Lets Item-level code find a single sub-object by member name. Any other name yields
		/// null.
		/// </summary>
		protected override Item GetChildItem(String name)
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
				case "Key":
					return Key;
			}

			return null;
		}

		/// <summary>
		/// Same as GetChildItem, but for the three collections. An unknown name yields null.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(String name)
		{
			switch (name)
			{
				case "RootFieldGroups":
					return RootFieldGroups;
				case "Fields":
					return Fields;
				case "Children":
					return Children;
			}

			return null;
		}

		#region DataClass.Builder
		/// <summary>
		/// Mutable counterpart of DataClass. Scalars are named Property&lt;T&gt; values, and the
		/// constructor creates every sub-builder with this builder as owner.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<DataClass.Builder, DataClass>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
		{
			/// <summary>
			/// Set by DataClass.Clone to the object the builder was copied from.
			/// </summary>
			public DataClass BasedOn;

			/// <summary>
			/// Cache of the first Build result. It makes later Build calls return the same
			/// instance.
			/// </summary>
			private DataClass ΞResult;

			/// <summary>
			/// Guards Setup so that defaults are wired only once.
			/// </summary>
			private Boolean ΞSetUp;

			/// <summary>
			/// Guards Validate so that checks run only once.
			/// </summary>
			private Boolean ΞValidated;

			#region Properties
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");

			public Property<string> DbName { get; private set; } = new Property<string>("DbName");

			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");

			public Property<string> Class { get; private set; } = new Property<string>("Class");

			public Property<string> Name { get; private set; } = new Property<string>("Name");

			public Property<string> Extends { get; private set; } = new Property<string>("Extends");

			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");

			public Property<string> Group { get; private set; } = new Property<string>("Group");

			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			#endregion

			public Builder(ItemBuilder owner) : base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				Key = new FieldNames.Builder(this);
				RootFieldGroups = new FieldGroup.Collection.Builder(this, $"RootFieldGroups");

				Fields = new Field.Collection.Builder(this, $"Fields");

				Children = new DataClass.Collection.Builder(this, $"Children");
			}

			#region Ctor
			/// <summary>
			/// init runs after the other constructor has created all sub-builders, so it can
			/// configure them directly.
			/// </summary>
			public Builder(ItemBuilder owner, Action<DataClass.Builder> init) : this(owner)
			{
				init(this);
			}
			#endregion

			public MetadataUi.Builder
				Ui { get; private set; }

			public TableStorage.Builder
				Storage { get; private set; }

			public Documentation.Builder
				Doc { get; private set; }

			public Security.Builder
				Security { get; private set; }

			public FieldNames.Builder
				Key { get; private set; }

			public FieldGroup.Collection.Builder
				RootFieldGroups { get; private set; }

			public Field.Collection.Builder
				Fields { get; private set; }

			public DataClass.Collection.Builder
				Children { get; private set; }

			#region IItemBuilder
			protected override String GetTitle() => $"DataClass({Name.Value})";

			/// <summary>
			/// The Name becomes the item key passed to the DataClass constructor.
			/// </summary>
			public override String GetKey() => Name.Value;

			/// <summary>
			/// The order matters. Setup must install the defaults before Populate reads each Value,
			/// and Validate checks the populated object. Once ΞResult is set, the owner, collection
			/// and index arguments of later calls are ignored.
			/// </summary>
			public DataClass Build(Item owner, Ragtime.Metadata.Collection collection, Int32 index)
			{
				if (ΞResult == null)
				{
					Setup();

					ΞResult = new DataClass(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;

					Populate(ΞResult);
					
					Validate(ΞResult);
				}

				return ΞResult;
			}

			/// <summary>
			/// Used for a root object, so there is no owner or collection, and the index is
			/// Int32.MinValue. When source XML is given, its bytes are stored so that AsXmlBytes
			/// returns them instead of re-serializing.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				var result = Build(null, null, Int32.MinValue);

				if (source != null)
					result.ΞAsXmlBytes = source.SaveToBytes();

				return result;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);
			#endregion

			/// <summary>
			/// Each scalar is copied, and its Property is recorded in ΞInfo for the Explicit
			/// checks. Single sub-objects are built with result as owner, a null collection and
			/// index int.MinValue. Collections are built with result as owner.
			/// </summary>
			public void Populate(DataClass result)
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

				result.Extends = Extends.Value;
				result.ΞInfo.Set(Extends);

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

				result.Children = Children.Build(result);
			}

			#region Setup

			/// <summary>
			/// Sub-builders are set up first, and then this builder's defaults are wired. The
			/// defaults are functions, so they read Name, Doc.Summary or Ui.Caption when they are
			/// evaluated rather than now. For example, Name "Order" gives NamePlural "Orders".
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp)
					return;

				ΞSetUp = true;

				Ui.Setup();
				
				Storage.Setup();
				
				Doc.Setup();
				
				Security.Setup();
				
				Key.Setup();
				
				RootFieldGroups.Setup();
				
				Fields.Setup();
				
				Children.Setup();

				NamePlural.GetDefaultValue = p => Name.Value + "s";

				// Caption is chosen from Doc.Summary and Name through Utils.OneOf.
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);

				// A fixed default rather than a function, so every class without an explicit
				// DbName gets "Main".
				DbName.DefaultValue = "Main";

				// The plural caption defaults to the singular caption unchanged; it is not
				// pluralized.
				Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;

				DoSetup();
			}
			
			/// <summary>
			/// Requires Name, NamePlural and Namespace, and that Name differs from NamePlural. For
			/// example, Name "News" with NamePlural explicitly set to "News" is rejected. Only the
			/// first call does any checking.
			/// </summary>
			public void Validate(DataClass value)
			{
				if (ΞValidated)
					return;

				ΞValidated = true;

				this.MustBeAssigned(value.Name, Name);

				this.MustBeAssigned(value.NamePlural, NamePlural);

				this.MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);

				this.MustBeAssigned(value.Namespace, Namespace);
			}

			#endregion Setup

			/// <summary>
			/// Without an owner, the clone is owned by this builder (unlike DataClass.Clone, which
			/// accepts null). The run-once flags and cached result are not copied, so the clone can
			/// be built fresh.
			/// </summary>
			public DataClass.Builder Clone(ItemBuilder owner = null)
			{
				var v = new DataClass.Builder(owner ?? this);

				this.CopyTo(v);

				return v;
			}

			public void CopyTo(DataClass.Builder to)
			{
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				Extends.CopyTo(to.Extends);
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
				Children.CopyTo(to.Children);
			}

			/// <summary>Дополняет этот билдер путем копирования недостающих свойств из другого билдера.</summary>
			/// <param name="by">Билдер, из которого будут браться недостающие значения.</param>
			public void Refine(DataClass.Builder by)
			{
				// What counts as missing is decided by each Property's or sub-builder's own
				// Refine; this method only forwards every member in turn.
				Id.Refine(by.Id);
				
				DbName.Refine(by.DbName);
				
				Namespace.Refine(by.Namespace);
				
				Class.Refine(by.Class);
				
				Name.Refine(by.Name);
				
				Extends.Refine(by.Extends);
				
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
				
				Children.Refine(by.Children);
			}

			/// <summary>
			/// Runs at the end of Setup. Storage defaults to not stored unless a Stored value is
			/// given.
			/// </summary>
			void DoSetup()
			{
				Storage.Stored.DefaultValue = false;
				// Inherits Namespace from an owning DataClass.Builder or any
				// IMetadataObjectBuilder. Any other owner gives null, which Validate then rejects.
				Namespace.GetDefaultValue = p =>
				{
					var Owner = GetOwner();

					if (Owner is DataClass.Builder)
						return (Owner as DataClass.Builder).Namespace.Value;
					else if (Owner is IMetadataObjectBuilder)
						return (Owner as IMetadataObjectBuilder).Namespace.Value;
					else
						return null;
				};
				// Under a metadata-object owner, the default Id is Utils.MurmurGuid over the
				// owner's Id bytes followed by Name, with null Name treated as "". Changing either
				// input therefore changes the default. Any other owner gets Guid.Empty.
				Id.GetDefaultValue = p =>
				{
					var Owner = GetOwner();

					if (Owner is IMetadataObjectBuilder)
					{
						return (Utils.MurmurGuid(new ByteArrayBuilder()
							.Append((Owner as IMetadataObjectBuilder).Id.Value)
							.Append(Name.Value ?? "")
							.Build()));
					}
					else
						return Guid.Empty;
				};

				// Gives the field collection RootFieldGroups.Flatten as the source of its default
				// items. This runs after RootFieldGroups.Setup, which Setup calls earlier.
				Fields.AddDefaultItems(RootFieldGroups.Flatten);
			}

			/// <summary>
			/// Same shape as DataClass.FullName, but built from builder values. With Namespace
			/// "App.Data", Class empty and Name "Order", the result is "App.Data.Order".
			/// </summary>
			String IMetadataObjectBuilder.FullName
			{
				get
				{
					IMetadataObjectBuilder Owner = GetOwner() as IMetadataObjectBuilder;

					if (Owner == null)
						return Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "") + "." + Name.Value;
					else
						return Owner.FullName + "." + Name.Value;
				}
			}

			IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;

			IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
		}
		#endregion
		
		#region DataClass.Collection
		/// <summary>
		/// The constructor is private, so instances come only from Collection.Builder.Build.
		/// </summary>
		public class Collection : Ragtime.Metadata.Collection<DataClass>
		{
			private Collection(Item owner, Collection.Builder builder) : base(owner, builder)
			{
			}

			/// <summary>
			/// Each item is cloned into a builder owned by the destination's owner, not by this
			/// collection's owner.
			/// </summary>
			public void CopyTo(Collection.Builder value)
			{
				var owner = value.GetOwner();

				foreach (var i in this)
					value.Add(i.Clone(owner));
			}

			#region DataClass.Collection.Builder

			public class Builder : CollectionBuilder<DataClass.Builder, DataClass>
			{
				/// <summary>
				/// Marks this collection builder as requiring unique items.
				/// </summary>
				public override bool IsUnique => true;

				public Builder(ItemBuilder owner, String name) : base(owner, name)
				{
				}

				#region Setup

				public override void Setup()
				{
					base.Setup();
				}

				#endregion Setup

				public override void Validate(Ragtime.Metadata.Collection<DataClass> value)
				{
					base.Validate(value);
				}

				public DataClass.Collection Build(Item owner)
				{
					return new DataClass.Collection(owner, this);
				}
			}

			#endregion
		}
		#endregion
		#region DataClass.Parser

		public class Parser : Ragtime.Metadata.Parser<DataClass.Builder>
		{
			public Parser() : this(null, null)
			{
			}

			/// <summary>
			/// Without a target, a fresh builder is created under the given owner. The
			/// parameterless form uses no owner at all.
			/// </summary>
			public Parser(DataClass.Builder target, ItemBuilder owner) : base(target ?? new DataClass.Builder(owner))
			{
			}

			/// <summary>
			/// Child element names are matched in the enclosing element's XML namespace. Scalars
			/// are assigned. Single sub-objects are parsed into the existing sub-builders, so a
			/// repeated Ui element writes into the same builder. Each FieldGroup, Field or
			/// DataClass element adds a new item, and nested DataClass elements get _Target as
			/// owner, which makes their Namespace and Id defaults derive from this builder.
			/// Returning false leaves unknown elements to the caller.
			/// </summary>
			public override Boolean ParseElement(XElement value, XElement e)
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
				else if (e.Name == ns + "Extends")
				{
					_Target.Extends.Value = e.Value;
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
					_Target.RootFieldGroups.Add(
						new FieldGroup.Parser(null, _Target).Parse(e)
						);
					return true;
				}
				else if (e.Name == ns + "Field")
				{
					_Target.Fields.Add(
						new Ragtime.Metadata.Field.Parser(null, _Target).Parse(e)
						);
					return true;
				}
				else if (e.Name == ns + "DataClass")
				{
					_Target.Children.Add(
						new DataClass.Parser(null, _Target).Parse(e)
						);
					return true;
				}


				return false;
			}

			/// <summary>
			/// A dotted name addresses a sub-object: "Ui.Caption" becomes name "Ui" and Subname
			/// "Caption", which is forwarded to the MetadataUi parser. Only the first dot splits,
			/// so "Ui.A.B" forwards "A.B". Scalar names with a dot and a null name throw
			/// ArgumentException. Unknown names return false.
			/// </summary>
			public override Boolean ParseAttribute(String name, String value)
			{
				String Subname = null;

				var dot = name?.IndexOf('.') ?? -1;

				if (dot >= 0)
				{
					Subname = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else
					Subname = null;

				if (name == null)
					throw new ArgumentException(nameof(name));

				if (name == "Id")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Id.Value = ParseGuid(value);

					return true;
				}
				else if (name == "DbName")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.DbName.Value = value;

					return true;
				}
				else if (name == "Namespace")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Namespace.Value = value;

					return true;
				}
				else if (name == "Class")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Class.Value = value;

					return true;
				}
				else if (name == "Name")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Name.Value = value;

					return true;
				}
				else if (name == "Extends")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Extends.Value = value;

					return true;
				}
				else if (name == "NamePlural")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.NamePlural.Value = value;

					return true;
				}
				else if (name == "Group")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Group.Value = value;

					return true;
				}
				else if (name == "Ui")
				{
					new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(Subname, value);
					return true;
				}
				else if (name == "Storage")
				{
					new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(Subname, value);
					return true;
				}
				else if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(Subname, value);
					return true;
				}
				else if (name == "Internal")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					_Target.Internal.Value = ParseBool(value);

					return true;
				}
				else if (name == "Security")
				{
					new Security.Parser(_Target.Security, _Target).ParseAttribute(Subname, value);
					return true;
				}
				else if (name == "Key")
				{
					new FieldNames.Parser(_Target.Key, _Target).ParseAttribute(Subname, value);
					return true;
				}

				return false;
			}
		}
		#endregion
		#region DataClass.Serializer
		/// <summary>
		/// Attributes are written only for scalars that were explicitly set, so defaults are not
		/// frozen into the XML. Sub-objects are always written as elements, followed by the
		/// collections in the element names that Parser recognises.
		/// </summary>
		public class Serializer : ISerializer<DataClass>
		{
			public void Serialize(String name, DataClass value, XmlWriter w)
			{
				w.WriteStartElement(name);

				SerializeAttributes(value, w);
				SerializeElements(value, w);

				w.WriteEndElement();

			}

			protected void SerializeAttributes(DataClass value, XmlWriter w)
			{
				// XmlConvert writes the Guid and Boolean values in XML form, such as "true" and
				// "false", independent of culture.
				if (value[__ => __.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if (value[__ => __.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
				if (value[__ => __.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
				if (value[__ => __.Class].Explicit) w.WriteAttributeString("Class", value.Class);
				if (value[__ => __.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if (value[__ => __.Extends].Explicit) w.WriteAttributeString("Extends", value.Extends);
				if (value[__ => __.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
				if (value[__ => __.Group].Explicit) w.WriteAttributeString("Group", value.Group);
				if (value[__ => __.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
			}

			protected void SerializeElements(DataClass value, XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new Security.Serializer().Serialize("Security", value.Security, w);
				new FieldNames.Serializer().Serialize("Key", value.Key, w);
				foreach (var i in value.RootFieldGroups)
					new FieldGroup.Serializer().Serialize("FieldGroup", i, w);
				foreach (var i in value.Fields)
					new Ragtime.Metadata.Field.Serializer().Serialize("Field", i, w);
				foreach (var i in value.Children)
					new DataClass.Serializer().Serialize("DataClass", i, w);
			}
		}
		#endregion
		/// <summary>
		/// Editable model for a property grid. It reads the same XML elements and dotted attributes
		/// as Parser, but stores values in plain properties and nested designers. The field
		/// initializers below run before the constructor body, so the children added there are
		/// never null.
		/// </summary>
		public class Designer: DesignerBase, IDesignObject
		{
			public Designer() : this(null)
			{
			}

			private MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			private TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			private Security.Designer ΞSecurity = new Security.Designer("Security");
			private FieldNames.Designer ΞKey = new FieldNames.Designer("Key");
			private FieldGroup.CollectionDesigner ΞRootFieldGroups = new FieldGroup.CollectionDesigner("RootFieldGroups");
			private Field.CollectionDesigner ΞFields = new Field.CollectionDesigner("Fields");
			private DataClass.CollectionDesigner ΞChildren = new DataClass.CollectionDesigner("Children");
			/// <summary>
			/// Children are registered in a fixed order, which sets the order of the nodes under
			/// this designer.
			/// </summary>
			public Designer(String caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞSecurity);
				_Children.Add(ΞKey);
				_Children.Add(ΞRootFieldGroups);
				_Children.Add(ΞFields);
				_Children.Add(ΞChildren);
			}

			private static Guid ΞIconId = Guid.Parse("c6d2e856-7d2a-474b-8a78-6363c45278d5");

			/// <summary>
			/// The image bytes are produced by the lambda, not when the Icon is constructed.
			/// </summary>
			protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAhklEQVR4XrWTwQ2AIBAEqcMqLMkGLMGGLMMibMMPgadmH5coOeZMjJdsgMcOYY9LbeWcx1LKIWmfuHzzvs6nBBA2b8sgASQ2dyFapZ4ZAW4+L8wPtfkAgGUQCk/S2W52Adi+BsDd8QIygPP+s9Y6ue008w3AIUIZAEMMARKF+PmL/z1k8ZhfVF3/7pBb/jcAAAAASUVORK5CYII="));

			/// <summary>
			/// Falls back to "?" only for a null Name; an empty Name gives "DataClass: ".
			/// </summary>
			protected override String GetCaption() => "DataClass: " + (Name ?? "?");

			IDesignNode IDesignObject.Node => this;

			[Browsable(true)]
			[Description("Id")]
			public Guid Id { get; set; }

			[Browsable(true)]
			[Description("Имя БД")]
			public String DbName { get; set; }

			[Browsable(true)]
			[Description("Пространство имен")]
			public String Namespace { get; set; }

			[Browsable(true)]
			[Description("Класс (как часть пространства имен)")]
			public String Class { get; set; }

			[Browsable(true)]
			[Description("Наименование")]
			public String Name { get; set; }

			[Browsable(true)]
			[Description("Имя базового класса")]
			public String Extends { get; set; }

			[Browsable(true)]
			[Description("Наименование во множественном числе. Если не указано - то сгенерируется автоматически прибавлением к наименованию буквы `s`")]
			public String NamePlural { get; set; }

			[Browsable(true)]
			[Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public String Group { get; set; }

			[Browsable(true)]
			[Description("Только на сервере")]
			public Boolean Internal { get; set; }

			/// <summary>
			/// Element names are compared as plain strings here, not in an XML namespace as Parser
			/// does. Each FieldGroup, Field or DataClass element appends a new child designer and
			/// loads the element into it.
			/// </summary>
			public override Boolean LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Id")
				{
					Id = Parser<Builder>.ParseGuid(e.Value);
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
				else if (e.Name == "Extends")
				{
					Extends = e.Value;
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
					Internal = Parser<Builder>.ParseBool(e.Value);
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
					ΞRootFieldGroups.Append().Load(e);
					return true;
				}
				else if (e.Name == "Field")
				{
					ΞFields.Append().Load(e);
					return true;
				}
				else if (e.Name == "DataClass")
				{
					ΞChildren.Append().Load(e);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Uses the same dotted-name split and the same errors as Parser.ParseAttribute, but
			/// assigns the designer's own properties.
			/// </summary>
			public override Boolean LoadAttribute(String name, String value)
			{
				String Subname = null;

				var dot = name?.IndexOf('.') ?? -1;

				if (dot >= 0)
				{
					Subname = name.Substring(dot + 1);
					name = name.Substring(0, dot);
				}
				else
					Subname = null;

				if (name == null)
					throw new ArgumentException(nameof(name));

				if (name == "Id")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Id = Parser<Builder>.ParseGuid(value);

					return true;
				}
				else if (name == "DbName")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					DbName = value;

					return true;
				}
				else if (name == "Namespace")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Namespace = value;

					return true;
				}
				else if (name == "Class")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Class = value;

					return true;
				}
				else if (name == "Name")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Name = value;

					return true;
				}
				else if (name == "Extends")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Extends = value;

					return true;
				}
				else if (name == "NamePlural")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					NamePlural = value;

					return true;
				}
				else if (name == "Group")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Group = value;

					return true;
				}
				else if (name == "Ui")
				{
					ΞUi.LoadAttribute(Subname, value);
					return true;
				}
				else if (name == "Storage")
				{
					ΞStorage.LoadAttribute(Subname, value);
					return true;
				}
				else if (name == "Doc")
				{
					ΞDoc.LoadAttribute(Subname, value);
					return true;
				}
				else if (name == "Internal")
				{
					if (Subname != null)
						throw new ArgumentException($"Bad name: {name}");

					Internal = Parser<Builder>.ParseBool(value);

					return true;
				}
				else if (name == "Security")
				{
					ΞSecurity.LoadAttribute(Subname, value);
					return true;
				}
				else if (name == "Key")
				{
					ΞKey.LoadAttribute(Subname, value);
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Designer node for a list of DataClass designers. The caption comes from the owning
		/// Designer, for example "Children".
		/// </summary>
		public class CollectionDesigner : CollectionDesignerBase<DataClass.Designer>
		{
			public CollectionDesigner() : this(null)
			{
			}

			public CollectionDesigner(String caption)
			{
				_Caption = caption;
			}

			private static Guid ΞIconId = Guid.Parse("149d1a1e-3dbf-47aa-9d09-43eac04cde74");

			protected override Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAABJElEQVR4Xp2SsWvCQBTGXw6nkCGiU0FooZMgOBScux+IunbwD7Cr0sG5tH+Bm4tTQbvcLnQrdBDETkKFrkodQrLlmm94Eu4kSfvB4x0v+X55+RJiBUHQDMPwB4UzFZBl/ny51yiG/Nn8Nr5AnSBRFPXztioJIZY7NfL367nJ9rXW0+QaQZfyaZm0sglwvt9n+ksNKU9X8plqrTvHnItKo3usNnoEod88bAniznPcdw4s4ji+TdY74gnoGKaMKMxPeVkAz/NWgPj19g49DYARhRyQE/KyMjAHSeL64/E6M4dcAJ8P6wVxwPwqppys/4M/MQaDycYyK6UYkA3BPyGlpMX8lVjdXgcAElkABOy6bjltMiWouLABIP8HsDkNKRU1I7Bz+gXQd6q6SQY1EQAAAABJRU5ErkJggg=="));
		}
	}
}
