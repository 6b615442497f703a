/*
 * Turns a mutable description of a Config into a built Config object. The constructor creates one
 * nested builder per composite part, each owned by this builder. Build must run in this order:
 * Setup installs defaults, the Config is constructed, Populate copies every value into it and
 * builds its parts, and Validate checks the required names. The result is cached, so later Build
 * calls return the same object. Clone, CopyTo and Refine move values between builders member by
 * member, in the same order as Populate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Builder
		// -------------------------------------------------------------------------
		public partial class Builder : ItemBuilder, IItemBuilder<Config.Builder, Config>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
		{
			/// <summary>
			/// Config.Clone sets this to the Config whose values were copied into this builder.
			/// </summary>
			public Config BasedOn;

			// ---------------------------------------------------------------------
			// конструктор

			public Builder (ItemBuilder owner) : base(owner)
			{
				// Each nested builder gets this builder as its owner. The collection builders also
				// get the name under which Config exposes them through GetChildCollection.
				Ui = new MetadataUi.Builder(this);
				Storage = new TableStorage.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				Key = new FieldNames.Builder(this);
				RootFieldGroups = new FieldGroup.Collection.Builder(this, "RootFieldGroups");
				Fields = new Field.Collection.Builder(this, "Fields");
				Children = new DataClass.Collection.Builder(this, "Children");
			}

			/// <summary>
			/// The init callback runs only after every nested builder exists, so it can set nested
			/// values such as Ui.Caption directly.
			/// </summary>
			public Builder (ItemBuilder owner, Action<Config.Builder> init) : this(owner)
			{
				init(this);
			}

			// ---------------------------------------------------------------------
			// свойства

			protected override string GetTitle() => "Config(" + Name.Value + ")";
			/// <summary>
			/// Each Property carries the same name string that the Parser and Serializer use for
			/// the matching XML attribute or element.
			/// </summary>
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");
			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			public Property<string> Class { get; private set; } = new Property<string>("Class");
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			public Property<string> Group { get; private set; } = new Property<string>("Group");
			public MetadataUi.Builder Ui { get; private set; }
			public TableStorage.Builder Storage { get; private set; }
			public Documentation.Builder Doc { get; private set; }
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			public Security.Builder Security { get; private set; }
			public FieldNames.Builder Key { get; private set; }
			public Property<bool> CanBeUser { get; private set; } = new Property<bool>("CanBeUser");
			public FieldGroup.Collection.Builder RootFieldGroups { get; private set; }
			public Field.Collection.Builder Fields { get; private set; }
			public DataClass.Collection.Builder Children { get; private set; }

			/// <summary>
			/// Build passes this key to the Config constructor before Validate has checked Name. A
			/// builder without a Name therefore builds with a null key and only fails afterwards.
			/// </summary>
			public override string GetKey() => Name.Value;

			/// <summary>
			/// Holds the cached result. Once it is set, Build ignores its owner, collection and
			/// index arguments and any later property edits.
			/// </summary>
			Config ΞResult;

			/// <summary>
			/// Setup must come before Populate, because the derived defaults such as NamePlural and
			/// the captions are installed there and are read when the values are copied.
			/// </summary>
			public Config Build(Item owner, Metadata.Collection collection, int index)
			{
				if(ΞResult == null)
				{
					Setup();
					ΞResult = new Config(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
				// Builds with no owner, no collection and index int.MinValue, the same sentinel
				// Populate uses for nested single items. Because of the cache, if Build already
				// ran, the earlier result gets the source bytes.
				var result = Build(null, null, int.MinValue);
				// The stored bytes make AsXmlBytes return this source XML. When source is null,
				// Config serializes itself lazily the first time AsXmlBytes is read.
				if(source != null) result.ΞAsXmlBytes = Ragtime.Utils.SaveToBytes(source);
				return result;
			}
			IMetadataObjectBase IBuilder.Build(XElement source) => (this as IMetadataObjectBuilder).Build(source);

			string IMetadataObjectBuilder.FullName
			{
				get
				{
					// Example: an owner with FullName "A.B" and Name "C" gives "A.B.C". Without
					// such an owner, Namespace "Ns", Class "Cls" and Name "C" give "Ns.Cls.C", or
					// "Ns.C" when Class is empty.
					if(GetOwner() is IMetadataObjectBuilder owner) return owner.FullName + "." + Name.Value;
					else return (Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "")) + "." + Name.Value;
				}
			}

			IMetadataUiBuilder IMetadataObjectBuilder.Ui { get => Ui; }

			/// <summary>
			/// Each scalar is copied and then ΞInfo.Set records that property's info on the result.
			/// The Serializer later reads this info through the Config indexer to decide which
			/// attributes to write.
			/// </summary>
			public void Populate(Config result)
			{
				result.Id = Id.Value; result.ΞInfo.Set(Id);
				result.DbName = DbName.Value; result.ΞInfo.Set(DbName);
				result.Namespace = Namespace.Value; result.ΞInfo.Set(Namespace);
				result.Class = Class.Value; result.ΞInfo.Set(Class);
				result.Name = Name.Value; result.ΞInfo.Set(Name);
				result.NamePlural = NamePlural.Value; result.ΞInfo.Set(NamePlural);
				result.Group = Group.Value; result.ΞInfo.Set(Group);
				// Nested single parts are built with the new Config as owner, a null collection
				// and index int.MinValue. The collections only get the owner.
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Storage = Storage.Build(result, null, int.MinValue);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Internal = Internal.Value; result.ΞInfo.Set(Internal);
				result.Security = Security.Build(result, null, int.MinValue);
				result.Key = Key.Build(result, null, int.MinValue);
				result.CanBeUser = CanBeUser.Value; result.ΞInfo.Set(CanBeUser);
				result.RootFieldGroups = RootFieldGroups.Build(result);
				result.Fields = Fields.Build(result);
				result.Children = Children.Build(result);
			}

			bool ΞSetUp;
			/// <summary>
			/// The ΞSetUp flag makes this run once. Nested parts are set up first, then this
			/// builder's own defaults are installed.
			/// </summary>
			public void Setup()
			{
				if(ΞSetUp) return;
				ΞSetUp = true;
				Ui.Setup();
				Storage.Setup();
				Doc.Setup();
				Security.Setup();
				Key.Setup();
				RootFieldGroups.Setup();
				Fields.Setup();
				Children.Setup();
				// The default is a function of the current Name. For example, Name "Order" yields
				// NamePlural "Orders" unless NamePlural is set.
				NamePlural.GetDefaultValue = (p) => Name.Value + "s";
				// The caption default is chosen by Ragtime.Utils.OneOf from Doc.Summary and Name.
				// The plural caption then defaults to whatever the caption resolves to.
				Ui.Caption.GetDefaultValue = (p) => Ragtime.Utils.OneOf(Doc.Summary.Value, Name.Value);
				DbName.DefaultValue = "Main";
				Ui.CaptionPlural.GetDefaultValue = (p) => Ui.Caption.Value;
				// DoSetup runs last, after Security.Setup, so its assignment to Security.Disabled
				// is made after the nested setup.
				DoSetup();
			}

			bool ΞValidated;
			/// <summary>
			/// The ΞValidated flag makes this run once. It checks the built values, so defaults
			/// count: Name "Order" with no NamePlural passes as "Order"/"Orders", while an explicit
			/// NamePlural equal to Name fails MustNotBeTheSame.
			/// </summary>
			public void Validate(Config value)
			{
				if(ΞValidated) return;
				ΞValidated = true;
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
			}

			/// <summary>
			/// The new builder is owned by the given owner, or by this builder itself when owner is
			/// null. CopyTo then fills its freshly created nested builders.
			/// </summary>
			public Config.Builder Clone(ItemBuilder owner = null)
			{
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			public void CopyTo(Config.Builder to)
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
				CanBeUser.CopyTo(to.CanBeUser);
				RootFieldGroups.CopyTo(to.RootFieldGroups);
				Fields.CopyTo(to.Fields);
				Children.CopyTo(to.Children);
			}

			/// <summary>
			/// Applies `by` onto this builder member by member. What each Refine keeps or overrides
			/// is decided by the Property and nested builder types.
			/// </summary>
			public void Refine(Config.Builder by)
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
				CanBeUser.Refine(by.CanBeUser);
				RootFieldGroups.Refine(by.RootFieldGroups);
				Fields.Refine(by.Fields);
				Children.Refine(by.Children);
			}

			void DoSetup()
			{
				Security.Disabled.Value = true;
			}

			/// <summary>
			/// Exposes the field builders through Fields.GetValues for code that handles Config
			/// generically as a table.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields { get => Fields.GetValues(); }
		}
	}
}
