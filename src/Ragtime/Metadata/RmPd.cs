/*
 * Defines a metadata item made of scalar properties (Id, DbName, Namespace, Class, Name,
 * NamePlural, ShortName, Group) and three child items (Ui, Doc, Root). The nested Builder gathers
 * these values from code, from Parser (XML elements or dotted attribute names), from Clone or from
 * Refine. Its Build runs Setup, creates the item, then Populate and Validate, and caches the
 * result. Setup also adds built-in fields to Root and to every nested child table. Populate
 * records each property in ΞInfo, and Serializer reads that record back to decide which attributes
 * to write. Designer loads the same XML shape into editable, grid-browsable properties.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Language.Xml;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
#pragma warning disable 109, 1591

namespace Ragtime.Metadata
{
	/// <summary>
	/// Outside code cannot change these values because the setters are protected; Builder.Populate
	/// fills them in, and GetChildItem exposes Ui, Doc and Root by name.
	/// </summary>
	[DataContract]
	public class RmPd : Item, IMetadataObject, IMetadataObjectBase, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// These names are used for the built-in fields that Builder.SetupTable adds. ID is also
		/// the XML element and attribute name for Id in Parser, Serializer and Designer.
		/// </summary>
		public const string ID = "Id";
		public const string IS_NULLIFIED = "IsNullified";
		public const string IS_LAST_VERSION = "IsLastVersion";
		public const string DOC_ID = "DocId";
		public const string PARENT_ID = "ParentId";
		public const string DOC_VERSION = "DocVersion";

		#region Constructors

		/// <summary>
		/// Only Builder.Build creates instances, and it passes Builder.GetKey(), which is the Name
		/// value, as the key.
		/// </summary>
		protected RmPd(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index) { }

		#endregion Constructors

		#region Private and internal fields

		/// <summary>
		/// Holds the cached XML bytes. AsXmlBytes fills it lazily, or IMetadataObjectBuilder.Build
		/// sets it directly from the source element.
		/// </summary>
		private byte[] ΞAsXmlBytes;
		/// <summary>
		/// Populate calls Set for each scalar property. Serializer later reads each entry's
		/// Explicit flag through the expression indexer.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		/// <summary>
		/// Only IHasType.SetType assigns this; the EntityType getter throws while it is still null.
		/// </summary>
		private System.Type ΞEntityType;

		#endregion Private and internal fields

		#region IMetadataObject call implementations

		/// <summary>
		/// Passes all three flags unchanged to the Root table, so Root must already be built.
		/// </summary>
		IEnumerable<FieldBase> IMetadataObject.GetFields(bool @base, bool children, bool aux)
			=> Root.GetFields(@base, children, aux);

		#endregion IMetadataObject call implementations

		#region Programming interfaces

		string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName => GetType().Name;

		string IMetadataObject.NameRu => Name;

		[DataMember]
		public string FullName
		{
			// With an owning metadata object the result is the owner's FullName plus "." plus
			// Name, so names chain down through nested items. Without an owner the result is built
			// from Namespace, Class and Name.
			get
			{
				var owner = this.GetOwner() as IMetadataObject;
				return owner == null ?
					Namespace + Utils.IfAssigned(Class, "." + Class, "") + "." + Name :
					owner.FullName + "." + Name;
			}
		}

		public string EntityTypeName
		{
			// Nested levels are joined with "+", the separator reflection uses for nested types.
			// With no owner, Namespace "A", Class "B" and Name "C" give "A.B+C", and with no Class
			// they give "A.C".
			get
			{
				var owner = this.GetOwner() as IMetadataObject;
				return owner == null ?
					Namespace + Utils.IfAssigned(Class, "." + Class + "+", ".") + Name :
					owner.EntityType?.ToString() + "+" + Name;
			}
		}

		byte[] IMetadataObject.AsXmlBytes
		{
			// The bytes are serialized with this class's Serializer on first read and returned
			// from the cache after that.
			get
			{
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize(new Serializer(), this.GetType().Name, this);
				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner => this.GetOwner() as IMetadataObject;
		IMetadataUi IMetadataObject.Ui => this.Ui;
		IMetadataUiBase IMetadataObjectBase.Ui => this.Ui;
		IDocumentation IMetadataObject.Doc => this.Doc;
		IDocumentationBase IMetadataObjectBase.Doc => this.Doc;

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		public bool Draft => MetadataObject.IsDraft(this);

		public bool HasClass => Ragtime.Utils.IsNotNullOrEmpty(Class);

		/// <summary>
		/// Throws an OperationError carrying GetPath() when SetType has not been called yet.
		/// </summary>
		public System.Type EntityType
		{
			get
			{
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}

		/// <summary>
		/// Keeps only the System.Type taken from the TypeInfo.
		/// </summary>
		void IHasType.SetType(Ragtime.TypeInfo value) { ΞEntityType = value.Type; }

		#endregion Programming interfaces

		#region Members

		[DataMember]
		public Guid Id { get; protected set; }

		[DataMember]
		public string DbName { get; protected set; }

		[DataMember]
		public string Namespace { get; protected set; }

		[DataMember]
		public string Class { get; protected set; }

		[DataMember]
		public string Name { get; protected set; }

		[DataMember]
		public string NamePlural { get; protected set; }

		[DataMember]
		public string ShortName { get; protected set; }

		[DataMember]
		public string Group { get; protected set; }

		[DataMember]
		public MetadataUi Ui { get; protected set; }
		[DataMember]
		public Documentation Doc { get; protected set; }
		[DataMember]
		public RmTable Root { get; protected set; }

		#endregion Members

		#region Common

		/// <summary>
		/// Takes a selector such as _ =&gt; _.Name and returns the info recorded for that property
		/// in ΞInfo, including the Explicit flag that Serializer checks.
		/// </summary>
		public IPropertyInfo this[Expression<Func<RmPd,object>> propertySelector] => this.ΞInfo.Get(propertySelector);

		/// <summary>
		/// The returned Builder has BasedOn pointing back to this object and holds a copy of every
		/// value, including the Ui, Doc and Root builders. It is not built yet.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var result = new Builder(owner);
			result.BasedOn = this;
			this.CopyTo(result);
			return result;
		}

		/// <summary>
		/// init runs after copying, so it can override any copied value.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}

		/// <summary>
		/// Writes into each builder Property's Value and hands the child items to their own CopyTo;
		/// Ui, Doc and Root must be non-null.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = this.Id;
			value.DbName.Value = this.DbName;
			value.Namespace.Value = this.Namespace;
			value.Class.Value = this.Class;
			value.Name.Value = this.Name;
			value.NamePlural.Value = this.NamePlural;
			value.ShortName.Value = this.ShortName;
			value.Group.Value = this.Group;
			this.Ui.CopyTo(value.Ui);
			this.Doc.CopyTo(value.Doc);
			this.Root.CopyTo(value.Root);
		}

		/// <summary>
		/// Looks up a child item by its exact name; any unknown name gives null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui":
					return Ui;
				case "Doc":
					return Doc;
				case "Root":
					return Root;
				default:
					return null;
			}
		}

		/// <summary>
		/// This type has no child collections, so every name gives null.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				default:
					return null;
			}
		}

		#endregion Common

		#region Builder

		/// <summary>
		/// Mutable counterpart of the item. Each scalar is a Property&lt;T&gt; that can hold a
		/// value or a default, and the child builders are created in the constructor with this
		/// builder as their owner.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, RmPd>, IMetadataObjectBuilder, IBuilder
		{
			public new Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			public new Property<string> DbName { get; private set; } = new Property<string>("DbName");
			public new Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			public new Property<string> Class { get; private set; } = new Property<string>("Class");
			public new Property<string> Name { get; private set; } = new Property<string>("Name");
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			public Property<string> ShortName { get; private set; } = new Property<string>("ShortName");
			public Property<string> Group { get; private set; } = new Property<string>("Group");

			public MetadataUi.Builder Ui { get; private set; }
			public Documentation.Builder Doc { get; private set; }
			public RmTable.Builder Root { get; private set; }

			/// <summary>
			/// RmPd.Clone sets this to the object that was cloned.
			/// </summary>
			public RmPd BasedOn;
			/// <summary>
			/// The built item is cached, so later Build calls return the same instance and ignore
			/// their arguments. ΞSetUp and ΞValidated make Setup and Validate run at most once.
			/// </summary>
			private RmPd ΞResult;
			private bool ΞSetUp;
			private bool ΞValidated;

			public Builder(ItemBuilder owner)
				: base(owner)
			{
				this.Ui = new MetadataUi.Builder(this);
				this.Doc = new Documentation.Builder(this);
				this.Root = new RmTable.Builder(this);
			}

			/// <summary>
			/// init runs after the child builders exist, so it can set nested values such as
			/// Root.ShortName.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner) { init(this); }

			protected override string GetTitle() => "RmPd(" + Name.Value + ")";

			/// <summary>
			/// The key is the Name value, and Build passes it as the item key.
			/// </summary>
			public override string GetKey() => Name.Value;

			#region Methods

			public RmPd Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				// Setup has to run before Populate so that defaults and built-in Root fields are
				// in place when values are read. Validate runs last because it checks the built
				// values.
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new RmPd(owner, collection, this.GetKey(), index);
					ΞResult._Position = this._Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				// Builds without an owner or collection and with index int.MinValue. When source
				// is given, its bytes become the cached XML, so AsXmlBytes returns that XML
				// instead of serializing again.
				var result = Build(null, null, int.MinValue);
				if (source != null)
					result.ΞAsXmlBytes = Utils.SaveToBytes(source);
				return result;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) =>  ((IMetadataObjectBuilder)this).Build(source);

			public void Populate(RmPd result)
			{
				// Each value is copied and its Property is registered in ΞInfo. This record is
				// what the Serializer's Explicit checks depend on.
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
				result.ShortName = ShortName.Value;
				result.ΞInfo.Set(ShortName);
				result.Group = Group.Value;
				result.ΞInfo.Set(Group);
				// Child items are built with the new item as their owner, a null collection and
				// index int.MinValue.
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Root = Root.Build(result, null, int.MinValue);
			}

			public void Setup()
			{
				// The guard matters because each run of DoSetup adds built-in fields to the
				// tables.
				if (ΞSetUp) return;
				ΞSetUp = true;
				// Child builders are set up first; the default rules below come after them.
				this.Ui.Setup();
				this.Doc.Setup();
				this.Root.Setup();

				// These defaults are lambdas, so they read Name, Doc.Summary and Ui.Caption when
				// they are called rather than now. For example, Name "Order" gives NamePlural
				// "Orders" unless NamePlural is assigned.
				NamePlural.GetDefaultValue = (p) => Name.Value + "s";
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
				DbName.DefaultValue = "Main";
				Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;
				// Adding the built-in table fields is the last step of setup.
				DoSetup();
			}

			public void Validate(RmPd value)
			{
				// Runs once. Name, NamePlural and Namespace must be assigned, and Name and
				// NamePlural must differ, so setting both Name and NamePlural to "Data" fails.
				if (ΞValidated) return;
				ΞValidated = true;
				MustBeAssigned(value.Name, this.Name);
				MustBeAssigned(value.NamePlural, this.NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, this.Name, this.NamePlural);
				MustBeAssigned(value.Namespace, this.Namespace);
			}

			#endregion Methods

			#region Common

			public Builder Clone(ItemBuilder owner = null)
			{
				// When owner is null, this builder becomes the owner of the clone. The clone
				// starts with no cached result and no setup or validated flags, so it builds
				// afresh.
				var result = new Builder(owner ?? this);
				this.CopyTo(result);
				return result;
			}

			/// <summary>
			/// Copies property by property and lets each child builder copy recursively into its
			/// counterpart.
			/// </summary>
			public void CopyTo(Builder to)
			{
				this.Id.CopyTo(to.Id);
				this.DbName.CopyTo(to.DbName);
				this.Namespace.CopyTo(to.Namespace);
				this.Class.CopyTo(to.Class);
				this.Name.CopyTo(to.Name);
				this.NamePlural.CopyTo(to.NamePlural);
				this.ShortName.CopyTo(to.ShortName);
				this.Group.CopyTo(to.Group);
				this.Ui.CopyTo(to.Ui);
				this.Doc.CopyTo(to.Doc);
				this.Root.CopyTo(to.Root);
			}

			/// <summary>
			/// Applies `by` onto this builder property by property, and the child builders recurse.
			/// </summary>
			public void Refine(Builder by)
			{
				this.Id.Refine(by.Id);
				this.DbName.Refine(by.DbName);
				this.Namespace.Refine(by.Namespace);
				this.Class.Refine(by.Class);
				this.Name.Refine(by.Name);
				this.NamePlural.Refine(by.NamePlural);
				this.ShortName.Refine(by.ShortName);
				this.Group.Refine(by.Group);
				this.Ui.Refine(by.Ui);
				this.Doc.Refine(by.Doc);
				this.Root.Refine(by.Root);
			}

			void SetupTable(RmTable.Builder table, bool isRoot)
			{
				// The storage name is built from ShortName at setup time. ShortName "Inv" and
				// table ShortName "Main" give "pd__Inv_Doc_Main", and a null ShortName gives
				// "pd___Doc_Main".
				table.Storage.Name.Value = "pd__" + ShortName.Value + "_Doc_" + table.ShortName.Value;

				// Every table gets Id, DocId and DocVersion fields.
				table.Fields.Add(NewIdField(table));
				table.Fields.Add(NewDocIdField(table));
				table.Fields.Add(NewDocVersionField(table));
				// The root table also gets IsNullified and IsLastVersion, while every other table
				// gets ParentId instead.
				if (isRoot)
				{
					table.Fields.Add(NewIsNullifiedField(table));
					table.Fields.Add(NewIsLastVersionField(table));
				}
				else
				{
					table.Fields.Add(NewParentIdField(table));
				}
				// Recursion with isRoot false gives ParentId to child tables at every depth.
				foreach (var child in table.Children.GetValues())
					SetupTable(child, false);
			}

			/// <summary>
			/// The six field factories differ only in field name and summary text. Each field is
			/// typed "int" and marked BuiltIn, and each is owned by the table it is added to.
			/// </summary>
			RmField.Builder NewIdField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.ID;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Идентификатор строки";
				result.BuiltIn.Value = true;
				return result;
			}

			RmField.Builder NewDocIdField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.DOC_ID;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Идентификатор документа";
				result.BuiltIn.Value = true;
				return result;
			}

			RmField.Builder NewParentIdField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.PARENT_ID;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Идентификатор родительского узла";
				result.BuiltIn.Value = true;
				return result;
			}

			RmField.Builder NewDocVersionField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.DOC_VERSION;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Номер версии";
				result.BuiltIn.Value = true;
				return result;
			}

			/// <summary>
			/// Stored as "int" like the other built-in fields.
			/// </summary>
			RmField.Builder NewIsNullifiedField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.IS_NULLIFIED;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Документ аннулирован?";
				result.BuiltIn.Value = true;
				return result;
			}

			RmField.Builder NewIsLastVersionField(RmTable.Builder table)
			{
				var result = new RmField.Builder(table);
				result.Name.Value = RmPd.IS_LAST_VERSION;
				result.Type.Value = "int";
				result.Doc.Summary.Value = "Это последняя версия документа?";
				result.BuiltIn.Value = true;
				return result;
			}

			/// <summary>
			/// Called last from Setup and starts at Root with isRoot true.
			/// </summary>
			void DoSetup()
			{
				SetupTable(Root, true);
			}

			#endregion Common

			string IMetadataObjectBuilder.FullName
			{
				// Mirrors RmPd.FullName using the builder's values, so it works before Build.
				// Namespace "A", Class "" and Name "C" give "A.C"; with Class "B" the result is
				// "A.B.C".
				get
				{
					var owner = this.GetOwner() as IMetadataObjectBuilder;
					return owner == null ?
						Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "") + "." + Name.Value :
						owner.FullName + "." + Name.Value;
				}
			}
			IMetadataUiBuilder IMetadataObjectBuilder.Ui => this.Ui;

		}

		#endregion Builder

		#region Collection

		/// <summary>
		/// The constructor is private, so instances come from Collection.Builder.Build.
		/// </summary>
		public class Collection : Ragtime.Metadata.Collection<RmPd>
		{
			private Collection(Item owner, Builder builder)
				: base(owner, builder) { }

			/// <summary>
			/// Clones each item into the target builder under the builder's owner.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var owner = value.GetOwner();
				foreach (var i in this) value.Add(i.Clone(owner));
			}

			#region Builder

			/// <summary>
			/// Setup and Validate only call the base implementations.
			/// </summary>
			public class Builder : CollectionBuilder<RmPd.Builder, RmPd>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name) { }

				#region Methods

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Ragtime.Metadata.Collection<RmPd> value)
				{
					base.Validate(value);
				}

				/// <summary>
				/// Creates a new collection on every call; unlike RmPd.Builder.Build, nothing is
				/// cached.
				/// </summary>
				public RmPd.Collection Build(Item owner)
				{
					return new RmPd.Collection(owner, this);
				}
				#endregion Methods
			}

			#endregion Builder
		}

		#endregion Collection

		#region Parser

		/// <summary>
		/// Fills an RmPd.Builder from XML. The parameterless constructor creates a new builder with
		/// no owner.
		/// </summary>
		public class Parser : Ragtime.Metadata.Parser<RmPd.Builder>
		{

			public Parser() : this(null, null) { }

			public Parser(RmPd.Builder target, ItemBuilder owner)
				: base(target ?? new RmPd.Builder(owner)) { }

			/// <summary>
			/// Returns false for elements it does not recognize. Ui, Doc and Root are parsed by
			/// their own parsers straight into the existing child builders.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				// Child element names are matched in the parent element's namespace, so an element
				// in any other namespace does not match.
				var NS = value.Name.Namespace;
				if (e.Name == NS + ID)
				{
					_Target.Id.Value = ParseGuid(e.Value);
					return true;
				}
				else if (e.Name == NS + "DbName")
				{
					_Target.DbName.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "Namespace")
				{
					_Target.Namespace.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "Class")
				{
					_Target.Class.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "NamePlural")
				{
					_Target.NamePlural.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "ShortName")
				{
					_Target.ShortName.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "Group")
				{
					_Target.Group.Value = e.Value;
					return true;
				}
				else if (e.Name == NS + "Ui")
				{
					new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}
				else if (e.Name == NS + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}
				else if (e.Name == NS + "Root")
				{
					new RmTable.Parser(_Target.Root, _Target).Parse(e);
					return true;
				}
				else
					return false;
			}

			/// <summary>
			/// A dotted name is split at the first dot, so "Root.Storage.Name" sends "Storage.Name"
			/// to the Root table parser. A plain scalar name carrying a suffix throws, and a null
			/// name throws.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string suffix = null;
				var n = (name == null) ? -1 : name.IndexOf('.');
				if (n >= 0)
				{
					suffix = name.Substring(n + 1);
					name = name.Substring(0, n);
				}
				else
					suffix = null;
				if (name == null) throw new ArgumentException("name");
				if (name == ID)
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					// Id is parsed as a Guid through the base parser's ParseGuid.
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				else if (name == "DbName")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value = value;
					return true;
				}
				else if (name == "Namespace")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				else if (name == "Class")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				else if (name == "Name")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else if (name == "NamePlural")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.NamePlural.Value = value;
					return true;
				}
				else if (name == "ShortName")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.ShortName.Value = value;
					return true;
				}
				else if (name == "Group")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
					return true;
				}
				else if (name == "Ui")
				{
					new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(suffix, value);
					return true;
				}
				else if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(suffix, value);
					return true;
				}
				else if (name == "Root")
				{
					new RmTable.Parser(_Target.Root, _Target).ParseAttribute(suffix, value);
					return true;
				}
				else
					return false;
			}
		}

		#endregion Parser

		#region Serializer

		/// <summary>
		/// Writes a single element named by the caller. Attributes have to come before child
		/// elements because XmlWriter cannot add attributes once content has started.
		/// </summary>
		public class Serializer : ISerializer<RmPd>
		{
			#region ISerializer implementation

			public void Serialize(string name, RmPd value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			#endregion ISerializer implementation

			#region SerializeAttributes method

			protected void SerializeAttributes(RmPd value, XmlWriter w)
			{
				// Only properties whose recorded info reports Explicit are written. A value set
				// through Populate but not marked explicit is left out of the XML.
				if (value[_ => _.Id].Explicit)
					w.WriteAttributeString(RmPd.ID, XmlConvert.ToString(value.Id));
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
				if (value[_ => _.ShortName].Explicit)
					w.WriteAttributeString("ShortName", value.ShortName);
				if (value[_ => _.Group].Explicit)
					w.WriteAttributeString("Group", value.Group);
			}

			#endregion SerializeAttributes method

			#region SerializeElementObjects method

			protected void SerializeElements(RmPd value, XmlWriter w)
			{
				// The three child elements are always written, under the same names Parser and
				// Designer match.
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new RmTable.Serializer().Serialize("Root", value.Root, w);
			}

			#endregion SerializeElementObjects method
		}

		#endregion Serializer

		#region Designer

		/// <summary>
		/// Editable mirror of the item with plain properties. The System.ComponentModel attributes
		/// let a property grid show them with descriptions, and loading reads IXmlElement nodes
		/// from Microsoft.Language.Xml.
		/// </summary>
		public class Designer : DesignerBase, IDesignObject
		{
			public Designer()
				: this(null) { }

			/// <summary>
			/// The designer fields are initialized before this body runs, so they exist when they
			/// are added to _Children.
			/// </summary>
			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞDoc);
				_Children.Add(ΞRoot);
			}

			/// <summary>
			/// When Name is null the caption is "RmPd: ?".
			/// </summary>
			protected override string GetCaption() => "RmPd: " + (Name ?? "?");

			Ragtime.Metadata.Design.IDesignNode IDesignObject.Node { get { return this; } }


			[Browsable(true)]
			[System.ComponentModel.Description("Id")]
			public Guid Id { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Имя БД")]
			public string DbName { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Пространство имен")]
			public string Namespace { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Класс (как часть пространства имен)")]
			public string Class { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Наименование")]
			public string Name { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Наименование краткое")]
			public string ShortName { get; set; }

			[Browsable(true)]
			[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }

			MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			RmTable.Designer ΞRoot = new RmTable.Designer("Root");

			/// <summary>
			/// Names are compared as plain strings with no namespace, unlike Parser.ParseElement.
			/// Unknown elements give false.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == ID)
				{
					Id = Parser<RmPd.Builder>.ParseGuid(e.Value);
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
				else if (e.Name == "ShortName")
				{
					ShortName = e.Value;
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
				else if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else if (e.Name == "Root")
				{
					ΞRoot.Load(e);
					return true;
				}
				else
					return false;
			}

			/// <summary>
			/// Splits dotted names and throws exactly as Parser.ParseAttribute does, but writes
			/// into the designer's properties and child designers.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string suffix = null;
				var n = (name == null) ? -1 : name.IndexOf('.');
				if (n >= 0)
				{
					suffix = name.Substring(n + 1);
					name = name.Substring(0, n);
				}
				else
					suffix = null;
				if (name == null) throw new ArgumentException("name");
				if (name == ID)
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					Id = Parser<RmPd.Builder>.ParseGuid(value);
					return true;
				}
				else if (name == "DbName")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				else if (name == "Namespace")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				else if (name == "Class")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				else if (name == "Name")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else if (name == "NamePlural")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					NamePlural = value;
					return true;
				}
				else if (name == "ShortName")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					ShortName = value;
					return true;
				}
				else if (name == "Group")
				{
					if (suffix != null)
						throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				else if (name == "Ui")
				{
					ΞUi.LoadAttribute(suffix, value);
					return true;
				}
				else if (name == "Doc")
				{
					ΞDoc.LoadAttribute(suffix, value);
					return true;
				}
				else if (name == "Root")
				{
					ΞRoot.LoadAttribute(suffix, value);
					return true;
				}
				else
					return false;
			}
		}

		#endregion Designer
	}
}
