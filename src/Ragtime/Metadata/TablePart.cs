/*
 * Defines the metadata description of a table part: a named set of fields that belongs to an
 * owning metadata object, together with its UI, storage, documentation, field groups and indexes.
 * A mutable Builder collects values, either set in code or filled by the XML Parser, and Build
 * then runs Setup to install defaults and built-in fields, constructs the TablePart, copies values
 * in with Populate, and checks them with Validate. Clone and CopyTo turn a built TablePart back
 * into a Builder. Serializer writes a TablePart back to XML. Designer and CollectionDesigner are a
 * separate editable model loaded from the same element and attribute names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Language.Xml;
using static Ragtime.Utils;

namespace Ragtime.Metadata
{
	[DataContract]
	public class TablePart : Item, IReferencable, ITableLike, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// Names of the two built-in fields every table part gets. DoPopulate joins them into the
		/// default key "OwnerRef,N", and OwnerRefField and NField look them up by these names.
		/// </summary>
		public const string OWNER_REF = "OwnerRef";
		public const string N = "N";

		/// <summary>
		/// Lazily filled cache for ITableLike.FieldGroups. It is computed from RootFieldGroups on
		/// first access and then reused.
		/// </summary>
		private FieldGroup[] _FieldGroups;

		/// <summary>
		/// Per-property metadata that Builder.Populate registers from the builder's Property
		/// objects. The indexer exposes it, and Serializer reads its Explicit flag to decide which
		/// attributes to write.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Protected, so instances come from Builder.Build, which passes Name as the key.
		/// </summary>
		protected TablePart(
			Item owner,
			Ragtime.Metadata.Collection collection,
			string key,
			int index
			)
			: base (owner, collection, key, index)
		{
		}

		/// <summary>
		/// A table part has no base table, extends nothing and uses no traits. Its namespace is
		/// taken from the owner.
		/// </summary>
		string ITableLike.Namespace => Owner.Namespace;
		string ITableLike.Extends => null;
		ITableLike ITableLike.Base => null;
		bool ITableLike.UseTraits => false;
		ITableStorage ITableLike.Storage => Storage;
		IUi ITableLike.Ui => Ui;
		Documentation ITableLike.Doc => Doc;
		ICollection<Field> ITableLike.Fields => Fields;
		/// <summary>
		/// Cached evaluates the flattening through FieldGroup.GetAll only while _FieldGroups is
		/// unset.
		/// </summary>
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups => Cached(ref _FieldGroups,
			() => FieldGroup.GetAll(RootFieldGroups).ToArray()
			);

		/// <summary>
		/// Yields this table's own fields first. When children is true, it then yields each child
		/// table's fields recursively, passing aux as false to the children.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(
			bool @base = false,
			bool children = false,
			bool aux = false
			)
		{
			foreach (Field af in (this as ITableLike).Fields)
				yield return af;

			if (children)
				foreach (ITableLike atl in (this as ITableLike).Children)
					foreach (FieldBase afb in atl.GetFields(@base, children, false))
						yield return afb;
		}

		/// <summary>
		/// Backing field for EntityType, assigned only through IHasType.SetType.
		/// </summary>
		Type ΞEntityType;

		public Type EntityType
		{
			get
			{
				// Reading EntityType before SetType has run raises an OperationError whose message
				// includes this item's path.
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}

		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		public IMetadataObject Owner => GetOwner<IMetadataObject>();
		ICollection<ITableLike> ITableLike.Children => EmptyChildren;

		/// <summary>
		/// Composed from the owner's full name, e.g. owner "Doc.Order" and Name "Lines" give
		/// "Doc.Order.Lines".
		/// </summary>
		public string FullName => Owner.FullName + "." + Name;
		/// <summary>
		/// Ref and Presentation are added as built-in fields only when Referencable is set, so
		/// these two lookups may find nothing otherwise.
		/// </summary>
		public Field RefField => Fields.TryGet("Ref");
		public Field PresentationField => Fields.TryGet("Presentation");
		public Field OwnerRefField => Fields.TryGet(OWNER_REF);
		public Field NField => Fields.TryGet(N);
		public Field KilledField => null;
		/// <summary>
		/// Assigned once in Builder.DoPopulate from the OwnerRef and N field names.
		/// </summary>
		public FieldNames Key { get; private set; }

		public IEnumerable<Field> ReferenceFields => Fields.Where(b => b.IsReference);
		Field IReferencable.FindField(string name) => Fields.TryGet(name);

		[DataMember]
		public Guid Id { get; protected set; }
		[DataMember]
		public string Name { get; protected set; }
		[DataMember]
		public string NamePlural { get; protected set; }
		[DataMember]
		public TablePartUi Ui { get; protected set; }

		[DataMember]
		public TableStorage Storage { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		[DataMember]
		public bool Internal { get; protected set; }

		[DataMember]
		public FieldGroup.Collection RootFieldGroups { get; private set; }
		[DataMember]
		public Field.Collection Fields { get; private set; }
		[DataMember]
		public Index.Collection Indexes { get; private set; }

		[DataMember]
		public bool Referencable { get; protected set; }

		[DataMember]
		public bool UseFulltextLookup { get; protected set; }

		/// <summary>
		/// Takes a property selector such as _ =&gt; _.Name and returns the info registered for
		/// that property, for example value[_ =&gt; _.Name].Explicit.
		/// </summary>
		public IPropertyInfo this[Expression<Func<TablePart, object>> propertySelector] => ΞInfo.Get(propertySelector);

		/// <summary>
		/// Creates a new Builder that records this item as BasedOn and holds copies of all its
		/// values. A null owner is passed through unchanged.
		/// </summary>
		public TablePart.Builder Clone(ItemBuilder owner = null)
		{
			var result = new TablePart.Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		/// <summary>
		/// init runs after the copy, so whatever it sets overrides the copied values.
		/// </summary>
		public TablePart.Builder Clone(ItemBuilder owner, Action<TablePart.Builder> init)
		{
			var result = Clone(owner);
			init(result);
			return result;
		}

		/// <summary>
		/// Scalars are written into the builder's Property values. Nested parts and collections
		/// copy themselves into the builder's matching sub-builders.
		/// </summary>
		public void CopyTo(TablePart.Builder value)
		{
			value.Id.Value = Id;
			value.Name.Value = Name;
			value.NamePlural.Value = NamePlural;
			Ui.CopyTo(value.Ui);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			value.Internal.Value = Internal;
			RootFieldGroups.CopyTo(value.RootFieldGroups);
			Fields.CopyTo(value.Fields);
			Indexes.CopyTo(value.Indexes);
			value.Referencable.Value = Referencable;
			value.UseFulltextLookup.Value = UseFulltextLookup;
		}

		/// <summary>
		/// Resolves path segments to nested single items. Collections are resolved separately by
		/// GetChildCollection, and any other name returns null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui": return Ui;
				case "Storage": return Storage;
				case "Doc": return Doc;
			}
			return null;
		}

		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "RootFieldGroups": return RootFieldGroups;
				case "Fields": return Fields;
				case "Indexes": return Indexes;
			}
			return null;
		}

		/// <summary>
		/// Mutable counterpart of TablePart. Each scalar is wrapped in a Property&lt;T&gt;, which
		/// can carry an explicit value or a default-value delegate.
		/// </summary>
		public class Builder :
			ItemBuilder,
			IItemBuilder<TablePart.Builder, TablePart>,
			ITableLikeBuilder
		{
			/// <summary>
			/// Set by TablePart.Clone to the item the copy was made from.
			/// </summary>
			public TablePart BasedOn;

			/// <summary>
			/// Result of the first Build. Later Build calls return it without rebuilding, whatever
			/// owner, collection and index they pass.
			/// </summary>
			TablePart ΞResult;

			public Property<Guid> Id { get; private set; } = new Property<Guid>(nameof(Id));

			public Property<string> Name { get; private set; } = new Property<string>(nameof(Name));

			public Property<string> NamePlural { get; private set; } = new Property<string>(nameof(NamePlural));

			public TablePartUi.Builder Ui { get; private set; }

			public TableStorage.Builder Storage { get; private set; }

			public Documentation.Builder Doc { get; private set; }

			public Property<bool> Internal { get; private set; } = new Property<bool>(nameof(Internal));

			public FieldGroup.Collection.Builder RootFieldGroups { get; private set; }

			public Field.Collection.Builder Fields { get; private set; }

			public Index.Collection.Builder Indexes { get; private set; }

			public Property<bool> Referencable { get; private set; } = new Property<bool>(nameof(Referencable));

			public Property<bool> UseFulltextLookup { get; private set; } = new Property<bool>(nameof(UseFulltextLookup));

			/// <summary>
			/// Every nested builder gets this builder as its owner. The collection names match
			/// those used by GetChildCollection.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner)
			{
				Ui = new TablePartUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				RootFieldGroups = new FieldGroup.Collection.Builder(this, "RootFieldGroups");
				Fields = new Field.Collection.Builder(this, "Fields");
				Indexes = new Index.Collection.Builder(this, "Indexes");
			}

			/// <summary>
			/// init runs only after the nested builders exist, so it can fill them in.
			/// </summary>
			public Builder(ItemBuilder owner, Action<TablePart.Builder> init) : this(owner)
			{
				init(this);
			}

			protected override string GetTitle() => $"TablePart({Name.Value})";

			/// <summary>
			/// Name is the key. The collection builder declares keys unique, so two table parts
			/// under one owner cannot share a name.
			/// </summary>
			public override string GetKey() => Name.Value;

			/// <summary>
			/// Setup must run before Populate, because Populate reads Property values that may come
			/// from defaults installed in Setup. Validate then checks the finished object.
			/// </summary>
			public TablePart Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new TablePart(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Each scalar is copied and then registered in ΞInfo, so the item remembers whether
			/// the value was explicit. Nested items are built with no collection and index
			/// Int32.MinValue. DoPopulate runs last so it sees the finished fields.
			/// </summary>
			public void Populate(TablePart result)
			{
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.NamePlural = NamePlural.Value;
				result.ΞInfo.Set(NamePlural);
				result.Ui = Ui.Build(result, null, Int32.MinValue);
				result.Storage = Storage.Build(result, null, Int32.MinValue);
				result.Doc = Doc.Build(result, null, Int32.MinValue);
				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);
				result.RootFieldGroups = RootFieldGroups.Build(result);
				result.Fields = Fields.Build(result);
				result.Indexes = Indexes.Build(result);
				result.Referencable = Referencable.Value;
				result.ΞInfo.Set(Referencable);
				result.UseFulltextLookup = UseFulltextLookup.Value;
				result.ΞInfo.Set(UseFulltextLookup);
				DoPopulate(result);
			}

			/// <summary>
			/// Makes Setup idempotent, so defaults and built-in fields are installed only once.
			/// </summary>
			bool ΞSetUp;

			/// <summary>
			/// Built-in fields in order. Ref, FamilyRef and Presentation come only when
			/// Referencable is set, then always OwnerRef and N, then LookupText when
			/// UseFulltextLookup is set. Example: Referencable false, with UseFulltextLookup left
			/// at its default, gives just OwnerRef and N. Referencable true gives six fields.
			/// </summary>
			IEnumerable<Field.Builder> GetBuiltInFields()
			{
				if (Referencable.Value) yield return Field.Builder.NewRefField(this);
				if (Referencable.Value) yield return Field.Builder.NewFamilyRefField(this);

				if (Referencable.Value) yield return Field.Builder.NewPresentationField(this);

				yield return NewOwnerRefField();

				yield return NewRecNoField();

				if (UseFulltextLookup.Value) yield return Field.Builder.NewLookupTextField(this);
			}
			/// <summary>
			/// Nested builders set up first, then this builder's default delegates. The delegates
			/// read Name and Doc.Summary when they are evaluated, not here, so a later change to
			/// Name still reaches NamePlural and the caption.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;

				Ui.Setup();
				Storage.Setup();
				Doc.Setup();
				RootFieldGroups.Setup();
				Fields.Setup();
				Indexes.Setup();

				// Example: Name "Line" gives the default NamePlural "Lines".
				NamePlural.GetDefaultValue = p => Name.Value + "s";

				// The caption default is chosen by Utils.OneOf from the documentation summary and
				// the name.
				Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);

				DoSetup();
			}

			/// <summary>
			/// Hidden built-in field that references the owner. Its RefTo type is the FullName of
			/// the enclosing metadata-object builder.
			/// </summary>
			Field.Builder NewOwnerRefField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = OWNER_REF;

				result.RefTo.Type.Value = GetOwner<IMetadataObjectBuilder>().FullName;
				result.Ui.Hidden.Value = FieldHide.@true;
				result.Doc.Summary.Value = "Объект-владелец";
				return result;
			}

			/// <summary>
			/// Visible built-in int field marked RecNo. Together with OwnerRef it forms the default
			/// key.
			/// </summary>
			Field.Builder NewRecNoField()
			{
				var result = new Field.Builder(this);
				result.BuiltIn.Value = true;
				result.Name.Value = N;
				result.Type.Value = "int";
				result.Ui.Hidden.Value = FieldHide.@false;
				result.Ui.Caption.Value = "№";
				result.Ui.Description.Value = "Номер записи";
				result.Doc.Summary.Value = "Номер записи внутри владельца";
				result.RecNo.Value = true;
				result.NonClonable.Value = false;
				return result;
			}

			/// <summary>
			/// Runs once per builder. Name and NamePlural must both be assigned and must differ,
			/// e.g. Name "Series" with an explicit NamePlural "Series" is rejected.
			/// </summary>
			bool ΞValidated;
			public void Validate(TablePart value)
			{
				if (ΞValidated) return;
				ΞValidated = true;

				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);

				DoValidate(value);
			}

			/// <summary>
			/// Unlike TablePart.Clone, a null owner here falls back to this builder.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			/// <summary>
			/// Copies every property and nested builder into the target, in declaration order.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				Name.CopyTo(to.Name);
				NamePlural.CopyTo(to.NamePlural);
				Ui.CopyTo(to.Ui);
				Storage.CopyTo(to.Storage);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				RootFieldGroups.CopyTo(to.RootFieldGroups);
				Fields.CopyTo(to.Fields);
				Indexes.CopyTo(to.Indexes);
				Referencable.CopyTo(to.Referencable);
				UseFulltextLookup.CopyTo(to.UseFulltextLookup);
			}

			/// <summary>
			/// Refines each property and nested builder with its counterpart in by, in the same
			/// order as CopyTo.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				Name.Refine(by.Name);
				NamePlural.Refine(by.NamePlural);
				Ui.Refine(by.Ui);
				Storage.Refine(by.Storage);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				RootFieldGroups.Refine(by.RootFieldGroups);
				Fields.Refine(by.Fields);
				Indexes.Refine(by.Indexes);
				Referencable.Refine(by.Referencable);
				UseFulltextLookup.Refine(by.UseFulltextLookup);
			}

			/// <summary>
			/// Installs the remaining defaults. The Id default is a Murmur-based GUID over the
			/// owner's Id and this Name, so the same owner and name always give the same Id.
			/// </summary>
			void DoSetup()
			{
				Id.GetDefaultValue = p =>
				{
					var owner = GetOwner<ITableLikeBuilder>();
					return Utils.MurmurGuid(new BinaryKeyBuilder()
						.Append(owner.Id.Value)
						.Append(Name.Value)
						.Build(true, false));
				};
				// Example: owner storage name "Orders" and Name "Lines" give the default storage
				// name "Orders_Lines".
				Storage.Name.GetDefaultValue = p => GetOwner<ITableLikeBuilder>().Storage.Name.Value + "_" + Name.Value;

				// Built-in fields are registered as default items before the fields flattened from
				// the root field groups.
				Fields.AddDefaultItems(GetBuiltInFields);
				Fields.AddDefaultItems(RootFieldGroups.Flatten);

				// Full-text lookup defaults to following Referencable, so it is on for
				// referencable parts unless set otherwise.
				UseFulltextLookup.GetDefaultValue = p => Referencable.Value;
			}

			void DoPopulate(TablePart value)
			{
				// The key is always parsed from "OwnerRef,N", whatever the builder's other
				// settings.
				var defaultKeyFields = new FieldNames.Builder(this);
				defaultKeyFields.Fields.Value = OWNER_REF + "," + N;
				value.Key = defaultKeyFields.Build(value, null, 0);
			}

			/// <summary>
			/// Only an explicit UseFulltextLookup true combined with Referencable false fails here,
			/// since the default already follows Referencable.
			/// </summary>
			void DoValidate(TablePart value)
			{
				ErrorIf(UseFulltextLookup.Value && !Referencable.Value, "Указано UseFulltextLookup, но не указано Referencable");
			}

			/// <summary>
			/// Exposes the field builders to code that works through ITableLikeBuilder.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
		}

		/// <summary>
		/// Built only through Collection.Builder.Build, because the constructor is private.
		/// </summary>
		public class Collection: Collection<TablePart>
		{
			private Collection(Item owner, Builder builder) : base(owner, builder)
			{
			}

			/// <summary>
			/// Each item is cloned under the target builder's owner and added to it.
			/// </summary>
			public void CopyTo(Builder value)
			{
				ItemBuilder owner = value.GetOwner();
				foreach (var i in this) value.Add(i.Clone(owner));
			}

			public class Builder : CollectionBuilder<TablePart.Builder, TablePart>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name)
				{
				}

				/// <summary>
				/// Keys, which are the part names, must be unique within the collection.
				/// </summary>
				public override bool IsUnique => true;

				public override void Setup()
				{
					base.Setup();
				}

				public override void Validate(Collection<TablePart> value)
				{
					base.Validate(value);
				}

				public TablePart.Collection Build(Item owner)
				{
					return new TablePart.Collection(owner, this);
				}
			}
		}

		/// <summary>
		/// Fills a TablePart.Builder from XML. Without a target it creates a new Builder under the
		/// given owner.
		/// </summary>
		public class Parser : Ragtime.Metadata.Parser<TablePart.Builder>
		{
			public Parser() : this(null, null)
			{
			}

			public Parser(TablePart.Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{
			}

			/// <summary>
			/// Child elements are matched by name in the parent element's namespace. Scalars set
			/// values directly, while Ui, Storage and Doc reuse the target's nested builders. Each
			/// FieldGroup, Field or Index element adds one item. Returning false leaves unknown
			/// elements to the caller.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Id")
				{
					_Target.Id.Value = ParseGuid(e.Value);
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
				else if (e.Name == ns + "Ui")
				{
					new TablePartUi.Parser(_Target.Ui, _Target).Parse(e);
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
				else if (e.Name == ns + "Referencable")
				{
					_Target.Referencable.Value = ParseBool(e.Value);
					return true;
				}
				else if (e.Name == ns + "UseFulltextLookup")
				{
					_Target.UseFulltextLookup.Value = ParseBool(e.Value);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Dotted names are split at the first dot, e.g. "Ui.Caption" becomes name "Ui" and
			/// subname "Caption", which is forwarded to the UI parser. Scalar attributes reject any
			/// subname, and a null name throws.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string subname = null;
				int i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					subname = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else subname = null;
				if (name == null) throw new ArgumentException(nameof(name));
				if (name == "Id")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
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
				else if (name == "Ui")
				{
					new TablePartUi.Parser(_Target.Ui, _Target).ParseAttribute(subname, value);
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
				else if (name == "Referencable")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Referencable.Value = ParseBool(value);
					return true;
				}
				else if (name == "UseFulltextLookup")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.UseFulltextLookup.Value = ParseBool(value);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Attributes are written before child elements, as XmlWriter requires attributes to come
		/// before element content.
		/// </summary>
		public class Serializer : ISerializer<TablePart>
		{
			public void Serialize(string name, TablePart value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			/// <summary>
			/// Only properties marked Explicit are written, so defaults such as a derived
			/// NamePlural are left out. XmlConvert gives culture-independent text for the GUID and
			/// booleans.
			/// </summary>
			protected void SerializeAttributes(TablePart value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
				if (value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				if (value[_ => _.Referencable].Explicit) w.WriteAttributeString("Referencable", XmlConvert.ToString(value.Referencable));
				if (value[_ => _.UseFulltextLookup].Explicit) w.WriteAttributeString("UseFulltextLookup", XmlConvert.ToString(value.UseFulltextLookup));
			}

			/// <summary>
			/// The Ui, Storage and Doc serializers are called on every write. Collections produce
			/// one element per item. Element names match those ParseElement accepts.
			/// </summary>
			protected void SerializeElements(TablePart value, XmlWriter w)
			{
				new Ragtime.Metadata.TablePartUi.Serializer().Serialize("Ui", value.Ui, w);
				new Ragtime.Metadata.TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Ragtime.Metadata.Documentation.Serializer().Serialize("Doc", value.Doc, w);
				foreach (var i in value.RootFieldGroups) new Ragtime.Metadata.FieldGroup.Serializer().Serialize("FieldGroup", i, w);
				foreach (var i in value.Fields) new Ragtime.Metadata.Field.Serializer().Serialize("Field", i, w);
				foreach (var i in value.Indexes) new Ragtime.Metadata.Index.Serializer().Serialize("Index", i, w);
			}
		}

		/// <summary>
		/// Editable model of a table part, loaded from Microsoft.Language.Xml elements rather than
		/// XElement. It keeps plain properties and child designers, with no builder behind it.
		/// </summary>
		public class Designer : Ragtime.Metadata.Design.DesignerBase
		{
			public Designer() : this(null)
			{
			}

			/// <summary>
			/// Child designers are captioned with the matching property names, e.g. "Ui" and
			/// "Fields".
			/// </summary>
			TablePartUi.Designer ΞUi = new TablePartUi.Designer(nameof(Ui));
			TableStorage.Designer ΞStorage = new TableStorage.Designer(nameof(Storage));
			Documentation.Designer ΞDoc = new Documentation.Designer(nameof(Doc));
			FieldGroup.CollectionDesigner ΞRootFieldGroups = new FieldGroup.CollectionDesigner(nameof(RootFieldGroups));
			Field.CollectionDesigner ΞFields = new Field.CollectionDesigner(nameof(Fields));
			Index.CollectionDesigner ΞIndexes = new Index.CollectionDesigner(nameof(Indexes));
			static Guid ΞIconId = Guid.Parse("a0b0ad1f-f195-4e80-a82c-b4deb405500e");

			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞStorage);
				_Children.Add(ΞDoc);
				_Children.Add(ΞRootFieldGroups);
				_Children.Add(ΞFields);
				_Children.Add(ΞIndexes);
			}

			/// <summary>
			/// The icon bytes are decoded from base64 only when the delegate is invoked.
			/// </summary>
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new Ragtime.Metadata.Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAUElEQVR4Xu2TIQ6AQAwEF9Ln1dzxTsDs3ypLagjuAotAMG7MpCs6ZSYUrCQiUgoU7o67kMQMDT1gV9nW/ZS+tKG/f0FVB/7tCf8EkniC/M4HjRsy0aQxSvsAAAAASUVORK5CYII="));

			/// <summary>
			/// Falls back to "TablePart" while no name is loaded.
			/// </summary>
			protected override string GetCaption() => Name?.ToString() ?? "TablePart";

			[Browsable(true)]
			[Description("Идентификатор")]
			public Guid Id { get; set; }

			[Browsable(true)]
			[Description("Наименование")]
			public string Name { get; set; }

			[Browsable(true)]
			[Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }

			[Browsable(true)]
			[Description("Только на сервере")]
			public bool Internal { get; set; }

			[Browsable(true)]
			[Description("Можно ли ссылаться на табличную часть")]
			public bool Referencable { get; set; }

			[Browsable(true)]
			[Description("Используется для полнотекстовый поиск для форм выбора")]
			public bool UseFulltextLookup { get; set; }

			/// <summary>
			/// Compares element names directly, with no namespace, unlike Parser.ParseElement. Each
			/// repeated FieldGroup, Field or Index element appends a new child designer.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Id")
				{
					Id = Parser<TablePart.Builder>.ParseGuid(e.Value);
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
					Internal = Parser<TablePart.Builder>.ParseBool(e.Value);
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
				else if (e.Name == "Index")
				{
					ΞIndexes.Append().Load(e);
					return true;
				}
				else if (e.Name == "Referencable")
				{
					Referencable = Parser<TablePart.Builder>.ParseBool(e.Value);
					return true;
				}
				else if (e.Name == "UseFulltextLookup")
				{
					UseFulltextLookup = Parser<TablePart.Builder>.ParseBool(e.Value);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Splits dotted names the same way as Parser.ParseAttribute and forwards subnames to
			/// the Ui, Storage or Doc designer.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string subname = null;
				int i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					subname = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else subname = null;
				if (name == null) throw new ArgumentException(nameof(name));
				if (name == "Id")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					Id = Parser<TablePart.Builder>.ParseGuid(value);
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
				else if (name == "Ui")
				{
					ΞUi.LoadAttribute(subname, value);
					return true;
				}
				else if (name == "Storage")
				{
					ΞStorage.LoadAttribute(subname, value);
					return true;
				}
				else if (name == "Doc")
				{
					ΞDoc.LoadAttribute(subname, value);
					return true;
				}
				else if (name == "Internal")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser<TablePart.Builder>.ParseBool(value);
					return true;
				}
				else if (name == "Referencable")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					Referencable = Parser<TablePart.Builder>.ParseBool(value);
					return true;
				}
				else if (name == "UseFulltextLookup")
				{
					if (subname != null) throw new ArgumentException("Bad name: {0}", name);
					UseFulltextLookup = Parser<TablePart.Builder>.ParseBool(value);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Designer for a list of table parts, with its own icon id.
		/// </summary>
		public class CollectionDesigner : Ragtime.Metadata.Design.CollectionDesignerBase<TablePart.Designer>
		{
			public CollectionDesigner() : this(null)
			{
			}

			public CollectionDesigner(string caption)
			{
				_Caption = caption;
			}

			static Guid ΞIconId = Guid.Parse("5d3d4df6-7793-4d98-9275-6c9bdf23e539");
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new Ragtime.Metadata.Design.Icon(ΞIconId, () => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAAUElEQVR4Xu2TIQ6AQAwEF9Ln1dzxTsDs3ypLagjuAotAMG7MpCs6ZSYUrCQiUgoU7o67kMQMDT1gV9nW/ZS+tKG/f0FVB/7tCf8EkniC/M4HjRsy0aQxSvsAAAAASUVORK5CYII="));
		}
	}
}
