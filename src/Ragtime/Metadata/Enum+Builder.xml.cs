/*
 * Collects the settings of one enum description as Property values and child builders, then turns
 * them into an Enum. Build runs Setup to install defaults, creates the Enum once, copies values in
 * with Populate and checks them with Validate. Later calls return the same cached result. CopyTo
 * and Clone duplicate this builder's state into another builder, and Refine applies another
 * builder's values onto this one, member by member.
 */
using System;
using System.Xml.Linq;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public class Builder: ItemBuilder, IItemBuilder<Builder, Enum>, IMetadataObjectBuilder, IBuilder
		{
			#region Members

			/// <summary>
			/// Set by Enum.Clone to the Enum whose values were copied into this builder.
			/// </summary>
			public Enum BasedOn;

			#endregion // Members

			#region Properties

			/// <summary>
			/// Id: Уникальный идентификатор в базе данных
			/// </summary>
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			/// <summary>
			/// Имя БД: Наименование базы данных, если было указано в файле описания
			/// </summary>
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");
			/// <summary>
			/// Пространство имен: Наименование .NET-пространства из файла описания
			/// </summary>
			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			/// <summary>
			/// Класс: Наименование .NET-класса, в котором вложен класс, описанный в xml
			/// </summary>
			public Property<string> Class { get; private set; } = new Property<string>("Class");
			/// <summary>
			/// Наименование: Наименование
			/// </summary>
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			/// <summary>
			/// Визуальная группа: Члены разделены прямым слешом (/)
			/// </summary>
			public Property<string> Group { get; private set; } = new Property<string>("Group");
			/// <summary>
			/// UI-Описание: Описания различных аспектов пользовательского интерфейса
			/// </summary>
			public MetadataUi.Builder Ui { get; private set; }
			/// <summary>
			/// Техническая документация
			/// </summary>
			public Documentation.Builder Doc { get; private set; }
			/// <summary>
			/// Только на сервере: Доступ к перечислению разрешен только через сервер, но не напрямую из базы данных
			/// </summary>
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			/// <summary>Члены</summary>
			public EnumMember.Collection.Builder Members { get; private set; }

			#endregion // Properties

			#region Constructors

			/// <summary>
			/// The child builders are created here with this builder as their owner, so Populate,
			/// CopyTo and Refine can use Ui, Doc and Members directly.
			/// </summary>
			public Builder(ItemBuilder owner): base(owner)
			{
				Ui = new MetadataUi.Builder(this);
				Doc = new Documentation.Builder(this);
				Members = new EnumMember.Collection.Builder(this, "Members");
			}

			#endregion // Constructors

			#region Constructors

			public Builder(ItemBuilder owner
				, Action<Enum.Builder> init
				)
				: this(owner
				)
			{
				// Runs after the chained constructor has created the child builders, so init can
				// also set their values.
				init.Invoke(this);
			}

			#endregion // Constructors

			#region IItemBuilder implementation

			protected override string GetTitle() => $"Enum({Name.Value})";
			/// <summary>
			/// The key is the enum's Name, so it stays null until Name is assigned; Build passes it
			/// to the Enum constructor.
			/// </summary>
			public override string GetKey() => Name.Value;

			#endregion // IItemBuilder implementation

			#region Build

			/// <summary>
			/// ΞResult caches the first Enum built, so later calls ignore the owner, collection and
			/// index they are given. Setup runs before Populate so defaults are in place when
			/// values are read, and Validate checks the filled object last.
			/// </summary>
			public Enum Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new Enum(
						owner
						, collection
						, GetKey()
						, index
					);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Standalone build with no owner or collection and int.MinValue as index. When a
			/// source element is given, its saved bytes become the cached XML form, so AsXmlBytes
			/// returns them instead of serializing again.
			/// </summary>
			IMetadataObject
				IMetadataObjectBuilder.Build(XElement source)
			{
				var r = Build(null, null, int.MinValue);
				if (source != null)
					r.ΞAsXmlBytes = Utils.SaveToBytes(source);
				return r;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

			/// <summary>
			/// Each scalar value is copied and its Property recorded in ΞInfo, which the Enum
			/// indexer reads later. Ui, Doc and Members are built with the new Enum as their owner.
			/// </summary>
			public void Populate(Enum result)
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
				result.Group = Group.Value;
				result.ΞInfo.Set(Group);
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);
				result.Members = Members.Build(result);
			}
			Enum ΞResult = null;

			#endregion // Build
			#region Setup

			bool ΞSetUp = false;

			public void Setup()
			{
				// ΞSetUp makes repeated calls do nothing. The children are set up before the
				// defaults are attached.
				if (ΞSetUp) return;
				ΞSetUp = true;
				Ui.Setup();
				Doc.Setup();
				Members.Setup();
				// The lambda is evaluated only when a default is requested, so it sees the current
				// Doc.Summary and Name.
				Ui.Caption.GetDefaultValue =
					(p) => Utils.OneOf(Doc.Summary.Value, Name.Value)
				;
				DbName.DefaultValue = "Main";
				// The plural caption defaults to whatever the singular caption resolves to,
				// including its own default.
				Ui.CaptionPlural.GetDefaultValue =
					(p) => Ui.Caption.Value
				;
			}
			#endregion // Setup
			#region Validate

			bool ΞValidated = false;

			public void Validate(Enum value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.Namespace, Namespace);
			}
			#endregion // Validate
			#region ICloneable Members

			public Enum.Builder Clone(ItemBuilder owner = null)
			{
				var to = new Enum.Builder(owner ?? this);
				CopyTo(to);
				return to;
			}

			/// <summary>
			/// Copies every property and child builder. BasedOn and the cached build result stay
			/// with this builder.
			/// </summary>
			public void CopyTo(Enum.Builder to)
			{
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Members.CopyTo(to.Members);
			}

			#endregion // ICloneable Members

			#region Refine

			public void Refine(Enum.Builder by)
			{
				Id.Refine(by.Id);
				DbName.Refine(by.DbName);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				Group.Refine(by.Group);
				Ui.Refine(by.Ui);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				Members.Refine(by.Members);
			}
			#endregion // Refine
			#region IMetadataObjectBuilder implementation

			/// <summary>
			/// Полное имя: включая пространство имен
			/// </summary>
			string IMetadataObjectBuilder.FullName
			{
				get
				{
					// If the owner is also a metadata-object builder, the name nests under the
					// owner's FullName. Otherwise Namespace "App", Class "Orders" and Name
					// "Status" give "App.Orders.Status"; with no Class the result is "App.Status".
					var owner = GetOwner() as IMetadataObjectBuilder;
					if (owner == null)
						return Namespace.Value
							+ (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "")
							+ "."
							+ Name.Value
						;
					else
						return owner.FullName + "." + Name.Value
						;
				}
			}

			IMetadataUiBuilder IMetadataObjectBuilder.Ui { get => Ui; }

			#endregion // IMetadataObjectBuilder implementation
		} // Builder
	} // Enum
} // Ragtime.Metadata
