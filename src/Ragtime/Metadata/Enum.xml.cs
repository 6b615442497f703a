/*
 * The built, read-only description of an enum: its id, database name, .NET namespace and class,
 * display group, UI and documentation objects, and members. The setters are not public, so values
 * arrive through Enum.Builder.Populate, and ΞInfo keeps per-property information that the
 * serializer queries through the indexer. FullName and EntityTypeName nest under the owner when
 * the enum belongs to another metadata object. Clone works the other way, producing a builder
 * prefilled from this object. GetChildItem and GetChildCollection expose Ui, Doc and Members by
 * name.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;

//////////////////////
// Partial Enum class

namespace Ragtime.Metadata
{
	[DataContract]
	public partial class Enum: Item, IMetadataObject, IMetadataObjectBase, IHasType, IHasId, IHasName
	{
		/// <summary>
		/// Cached XML form. The builder sets it when the enum is built from a source element;
		/// otherwise it is filled on first access through AsXmlBytes.
		/// </summary>
		private byte[] ΞAsXmlBytes;
		/// <summary>
		/// Assigned through IHasType.SetType. EntityType throws until then.
		/// </summary>
		private Type ΞEntityType;
		private Guid ΞId;
		private string ΞDbName;
		private string ΞNamespace;
		private string ΞClass;
		private string ΞName;
		private string ΞGroup;
		private bool ΞInternal;

		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Создает экземпляр объекта
		/// </summary>
		protected Enum(Item owner
			, Ragtime.Metadata.Collection collection
			, string key
			, int index
			)
			: base(owner
				, collection
				, key
				, index
			)
		{
		}

		/// <summary>
		/// Enums expose no fields, so an empty array is returned whatever the flags.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(bool @base, bool children, bool aux) => new FieldBase[0];

		#region IMetadataObjectBase implementation

		string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName { get => this.GetType().Name; }

		string IMetadataObject.NameRu { get => this.Name; }
		/// <summary>
		/// The plural is Name with "s" appended, so "Color" gives "Colors".
		/// </summary>
		string IMetadataObject.NamePlural { get => this.Name + "s"; }

		/// <summary>
		/// Полное имя: включая пространство имен
		/// </summary>
		[DataMember]
		public string FullName
		{
			// Follows the same rule as the builder's FullName: the owner's FullName plus Name, or
			// Namespace, an optional Class and Name joined with dots.
			get
			{
				var owner = GetOwner() as IMetadataObject;
				if (owner == null)
					return Namespace
						+ Utils.IfAssigned(Class
							, "." + Class
							, ""
						)
						+ "."
						+ Name
					;
				else
					return owner.FullName + "." + Name
					;
			}
		}

		/// <summary>
		/// A class is separated with "+" here, unlike in FullName. Namespace "App", Class "Orders"
		/// and Name "Status" give "App.Orders+Status"; without Class the result is "App.Status".
		/// When nested, the result is the owner's EntityType as text, "+" and Name.
		/// </summary>
		public string EntityTypeName
		{
			get
			{
				var owner = GetOwner() as IMetadataObject;
				if (owner == null)
					return Namespace
						+ Utils.IfAssigned(Class
							, "." + Class + "+"
							, "."
						)
						+ Name
					;
				else
					return owner.EntityType + "+" + Name
					;
			}
		}

		byte[] IMetadataObject.AsXmlBytes
		{
			// Serialized once, with the type name as the root element name, and reused after that.
			get
			{
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize<Enum>(
						new Serializer()
						, GetType().Name
						, this
					);
				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner { get => GetOwner() as IMetadataObject; }

		IMetadataUi IMetadataObject.Ui { get => this.Ui; }

		IMetadataUiBase IMetadataObjectBase.Ui { get => this.Ui; }

		IDocumentation IMetadataObject.Doc { get => this.Doc; }

		IDocumentationBase IMetadataObjectBase.Doc { get => this.Doc; }

		/// <summary>Вернуть краткое описание для вывода в списках.</summary>
		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		public bool Draft => MetadataObject.IsDraft(this);

		public bool HasClass
		{
			get => Ragtime.Utils.IsNotNullOrEmpty(Class);
		}
		#endregion

		#region IHasType Members

		public Type EntityType
		{
			get
			{
				// Fails with the object's path in the message while no type has been set.
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}

		void IHasType.SetType(Ragtime.TypeInfo value) => ΞEntityType = value.Type;

		#endregion

		#region Properties

		/// <summary>
		/// Id: Уникальный идентификатор в базе данных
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

		/// <summary>
		/// Имя БД: Наименование базы данных, если было указано в файле описания
		/// </summary>
		[DataMember]
		public string DbName
		{
			get
			{
				return ΞDbName;
			}
			protected set => ΞDbName = value;
		}

		/// <summary>
		/// Пространство имен: Наименование .NET-пространства из файла описания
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

		/// <summary>
		/// Класс: Наименование .NET-класса, в котором вложен класс, описанный в xml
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

		/// <summary>
		/// Наименование: Наименование
		/// </summary>
		[DataMember]
		public string Name
		{
			get
			{
				return ΞName;
			}
			protected set => ΞName = value;
		}

		/// <summary>
		/// Визуальная группа: Члены разделены прямым слешом (/)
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

		/// <summary>
		/// UI-Описание: Описания различных аспектов пользовательского интерфейса
		/// </summary>
		[DataMember]
		public MetadataUi Ui { get; protected set; }

		/// <summary>
		/// Техническая документация
		/// </summary>
		[DataMember]
		public Documentation Doc { get; protected set; }

		/// <summary>
		/// Только на сервере: Доступ к перечислению разрешен только через сервер, но не напрямую из базы данных
		/// </summary>
		[DataMember]
		public bool Internal
		{
			get
			{
				return ΞInternal;
			}
			protected set => ΞInternal = value;
		}
		#endregion // Properties

		#region Members

		/// <summary>Члены</summary>
		[DataMember]
		public EnumMember.Collection Members { get; private set; }

		#endregion // Members

		#region Utils

		/// <summary>
		/// Returns the information recorded for one property, selected by lambda as in value[_
		/// =&gt; _.Name]. The serializer uses it to test Explicit.
		/// </summary>
		public IPropertyInfo this[Expression<Func<Enum, object>> propertySelector]
		{
			get => ΞInfo.Get<Enum>(propertySelector);
		}

		#endregion

		#region Clone

		/// <summary>
		/// Creates a builder prefilled from this enum, with BasedOn pointing back here. Unlike
		/// Enum.Builder.Clone, a null owner stays null.
		/// </summary>
		public Enum.Builder Clone(ItemBuilder owner = null)
		{
			var r = new Enum.Builder(owner);
			r.BasedOn = this;
			CopyTo(r);
			return r;
		}

		/// <summary>
		/// The initializer runs after the copy, so it can override copied values.
		/// </summary>
		public Enum.Builder Clone(ItemBuilder owner, Action<Enum.Builder> init)
		{
			var r = Clone(owner);
			init(r);
			return r;
		}

		/// <summary>
		/// Ui, Doc and Members copy themselves into the builder's existing child builders. Members
		/// are cloned one by one through Collection.CopyTo.
		/// </summary>
		public void CopyTo(Enum.Builder value)
		{
			value.Id.Value = Id;
			value.DbName.Value = DbName;
			value.Namespace.Value = Namespace;
			value.Class.Value = Class;
			value.Name.Value = Name;
			value.Group.Value = Group;
			Ui.CopyTo(value.Ui);
			Doc.CopyTo(value.Doc);
			value.Internal.Value = Internal;
			Members.CopyTo(value.Members);
		}

		#endregion // Clone

		#region Child implementation

		/// <summary>
		/// Only Ui and Doc resolve by name here; any other name yields null. Members is reached
		/// through GetChildCollection.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui": return Ui;
				case "Doc": return Doc;
				default:
					return null;
			}
		}

		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "Members": return Members;
				default:
					return null;
			}
		}

		#endregion // Child implementation
	} // Enum
} // Ragtime.Metadata
