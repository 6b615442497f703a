/*
 * The built Config metadata object, a DataContract whose properties are only set by
 * Builder.Populate. It implements metadata and table-like interfaces on top of those properties.
 * It derives FullName and EntityTypeName from its owner or Namespace/Class/Name, and serializes
 * itself to XML lazily with a cached result. Its indexer exposes per-property info, and
 * Clone/CopyTo turn it back into a Builder. GetChildItem and GetChildCollection resolve its parts
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Microsoft.Language.Xml;
using static Ragtime.Utils;

namespace Ragtime.Metadata
{
	// =========================================================================
	// Config
	// -------------------------------------------------------------------------
	[DataContract]
	public partial class Config : Item, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
	{
		// ---------------------------------------------------------------------
		// конструктор

		protected Config (Item owner, Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{
		}

		// ---------------------------------------------------------------------
		// IMetadataObjectBase

		string IMetadataObjectBase.FileName { get; set; }
		/// <summary>
		/// Uses the runtime type, so a derived class reports its own name.
		/// </summary>
		string IMetadataObjectBase.MetadataTypeName { get => this.GetType().Name; }
		string IMetadataObject.NameRu { get => Name; }

		[DataMember]
		public string FullName
		{
			get
			{
				// Example: Namespace "Ns", Class "Cls" and Name "C" give "Ns.Cls.C", or "Ns.C"
				// without a Class. Under an IMetadataObject owner, the owner's FullName is the
				// prefix instead.
				if(GetOwner() is IMetadataObject owner) return owner.FullName + "." + Name;
				else return Namespace + Utils.IfAssigned(Class, "." + Class, "") + "." + Name;
			}
		}

		public string EntityTypeName
		{
			get
			{
				// Uses the "+" separator for nested type names. Example: Namespace "Ns", Class
				// "Cls" and Name "C" give "Ns.Cls+C", or "Ns.C" without a Class. Under an owner,
				// the owner's EntityType is converted to a string and "+C" is appended.
				if(GetOwner() is IMetadataObject owner) return owner.EntityType + "+" + Name;
				else return Namespace + Utils.IfAssigned(Class, "." + Class + "+", ".") + Name;
			}
		}

		byte[] ΞAsXmlBytes;
		byte[] IMetadataObject.AsXmlBytes
		{
			get
			{
				// Serializes once, with the runtime type name as the root element, and caches the
				// bytes. Builder.Build(XElement) may already have stored source bytes here.
				if(ΞAsXmlBytes == null) ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner { get => GetOwner() as IMetadataObject; }
		IMetadataUi IMetadataObject.Ui { get => Ui; }
		IMetadataUiBase IMetadataObjectBase.Ui { get => Ui; }

		IDocumentation IMetadataObject.Doc { get => Doc; }
		IDocumentationBase IMetadataObjectBase.Doc { get => Doc; }

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		public bool Draft { get => MetadataObject.IsDraft(this); }
		public bool HasClass { get => Ragtime.Utils.IsNotNullOrEmpty(Class); }

		// ITableLike
		string ITableLike.Extends { get => null; }
		/// <summary>
		/// A Config presents itself as a table with no base, no full-text lookup and no traits.
		/// </summary>
		ITableLike ITableLike.Base { get => null; }
		bool ITableLike.UseFulltextLookup { get => false; }
		bool ITableLike.UseTraits { get => false; }
		ITableStorage ITableLike.Storage { get => Storage; }
		IUi ITableLike.Ui { get => Ui; }
		Documentation ITableLike.Doc { get => Doc; }
		ICollection<ITableLike> ITableLike.Children { get => Children; }
		ICollection<Field> ITableLike.Fields { get => Fields; }
		FieldGroup[] _FieldGroups;
		/// <summary>
		/// The flattened list of field groups is computed on first access by Cached, and
		/// _FieldGroups keeps it for later calls.
		/// </summary>
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups { get => Cached(ref _FieldGroups, () => FieldGroup.GetAll(RootFieldGroups).ToArray()); }

		public IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false)
		{
			foreach(var field in ((ITableLike)this).Fields) yield return field;
			if(children)
			{
				foreach(var child in ((ITableLike)this).Children)
					foreach(var field in child.GetFields(@base, children, false)) yield return field;
			}
		}

		public Type EntityType
		{
			get
			{
				// Throws OperationError until IHasType.SetType has been called, so SetType must
				// run before EntityType is read.
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}
		Type ΞEntityType;
		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		// ---------------------------------------------------------------------
		// свойства

		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Takes a selector such as _ =&gt; _.Id and returns the info that Builder.Populate
		/// recorded with ΞInfo.Set. The Serializer checks its Explicit flag.
		/// </summary>
		public IPropertyInfo this[Expression<Func<Config, object>> propertySelector] { get => ΞInfo.Get(propertySelector); }

		Guid ΞId;
		[DataMember]
		public Guid Id { get => ΞId; protected set => ΞId = value; }

		string ΞDbName;
		[DataMember]
		public string DbName { get => ΞDbName; protected set => ΞDbName = value; }

		string ΞNamespace;
		[DataMember]
		public string Namespace { get => ΞNamespace; protected set => ΞNamespace = value; }

		string ΞClass;
		[DataMember]
		public string Class { get => ΞClass; protected set => ΞClass = value; }

		string ΞName;
		[DataMember]
		public string Name { get => ΞName; protected set => ΞName = value; }

		string ΞNamePlural;
		[DataMember]
		public string NamePlural { get => ΞNamePlural; protected set => ΞNamePlural = value; }

		string ΞGroup;
		[DataMember]
		public string Group { get => ΞGroup; protected set => ΞGroup = value; }

		[DataMember]
		public MetadataUi Ui { get; protected set; }

		[DataMember]
		public TableStorage Storage { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		bool ΞInternal;
		[DataMember]
		public bool Internal { get => ΞInternal; protected set => ΞInternal = value; }

		[DataMember]
		public Security Security { get; protected set; }

		[DataMember]
		public FieldNames Key { get; protected set; }

		bool ΞCanBeUser;
		[DataMember]
		public bool CanBeUser { get => ΞCanBeUser; protected set => ΞCanBeUser = value; }

		[DataMember]
		public FieldGroup.Collection RootFieldGroups { get; private set; }

		[DataMember]
		public Field.Collection Fields { get; private set; }

		[DataMember]
		public DataClass.Collection Children { get; private set; }

		// ---------------------------------------------------------------------
		// копирование

		public Config.Builder Clone(ItemBuilder owner = null)
		{
			// The owner is passed through unchanged, even when it is null, unlike Builder.Clone,
			// which falls back to itself. BasedOn records this Config as the source.
			var result = new Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		public Config.Builder Clone(ItemBuilder owner, Action<Config.Builder> init)
		{
			// init runs after the values are copied, so it can override any of them.
			var result = Clone(owner);
			init(result);
			return result;
		}

		public void CopyTo(Config.Builder value)
		{
			// Scalars are assigned through Value, while the parts and collections copy themselves
			// into the builder's existing nested builders.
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
			Key.CopyTo(value.Key);
			value.CanBeUser.Value = CanBeUser;
			RootFieldGroups.CopyTo(value.RootFieldGroups);
			Fields.CopyTo(value.Fields);
			Children.CopyTo(value.Children);
		}

		// ---------------------------------------------------------------------
		// дочерние элементы

		protected override Item GetChildItem(string name)
		{
			// The names match the property names. Any other name, including a collection name,
			// returns null here.
			switch(name)
			{
				case "Ui": return Ui;
				case "Storage": return Storage;
				case "Doc": return Doc;
				case "Security": return Security;
				case "Key": return Key;
				default: return null;
			}
		}

		protected override Metadata.Collection GetChildCollection(string name)
		{
			// Collection names are resolved separately from single items. An unknown name returns
			// null.
			switch(name)
			{
				case "RootFieldGroups": return RootFieldGroups;
				case "Fields": return Fields;
				case "Children": return Children;
				default: return null;
			}
		}
	}
}
