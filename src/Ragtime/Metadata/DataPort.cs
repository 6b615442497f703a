/*
 * Holds one data port's metadata: identity, naming, database name, the Internal flag, and the
 * child items Ui, Doc, Security, Parameters and Record. Setters are protected or private, so
 * values are filled in by the nested Builder's Populate, which also records per-property info in
 * ΞInfo for the indexer and the serializer. Clone and CopyTo turn an instance back into a builder.
 * GetChildItem and GetChildCollection resolve child items by name. The XML form is serialized on
 * first request and then cached.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ragtime.Dev;

namespace Ragtime.Metadata {
	[DataContract]
	public partial class DataPort: Item, IMetadataObject, IMetadataObjectBase, IHasType, IHasId, IHasName, IHasParameters {

		/// <summary>
		/// Yields all parameters first, then the record's fields, passing the base and children
		/// flags through to the record.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(bool @base, bool children, bool aux) {
			foreach (var i in Parameters)
				yield return i;
			foreach (var i in Record.GetFields(@base, children, false))
				yield return i;
		}

		/// <summary>
		/// Filled by Builder.Populate through Set for each scalar property. The indexer reads it,
		/// for example when the serializer checks Explicit.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();

		/// <summary>
		/// Protected so that instances come from Builder.Build, which passes the builder's Name as
		/// the key.
		/// </summary>
		protected DataPort(Item owner, Metadata.Collection collection, String key, Int32 index): base(owner, collection, key, index) {
		}

		/// <summary>
		/// Stored only behind the interface, and not touched elsewhere in this class.
		/// </summary>
		String IMetadataObjectBase.FileName {
			get;
			set;
		}

		String IMetadataObjectBase.MetadataTypeName => GetType().Name;

		/// <summary>
		/// Under a metadata owner this is owner.FullName + "." + Name. Otherwise it is Namespace,
		/// then Class if present, then Name. For example, Namespace "A", Class "B" and Name "P"
		/// give "A.B.P"; with no Class the result is "A.P".
		/// </summary>
		[DataMember]
		public String FullName => GetOwner() is IMetadataObject owner ? owner.FullName + "." + Name : Namespace + (Class.IsNotNullOrEmpty() ? "." + Class : "") + "." + Name;

		/// <summary>
		/// Uses "+" as the nested-type separator. With an owner whose EntityType prints as "X.Y"
		/// this gives "X.Y+P". Without an owner it gives "A.B+P", or "A.P" when Class is empty. A
		/// null owner EntityType leaves just "+P".
		/// </summary>
		public String EntityTypeName => GetOwner() is IMetadataObject owner ? (owner.EntityType?.ToString() + "+" + Name) : (Namespace + (Class.IsNotNullOrEmpty() ? "." + Class + "+" : ".") + Name);

		/// <summary>
		/// Serialized once on first access and cached. Builder's IMetadataObjectBuilder.Build may
		/// preset the cache from source XML, in which case those bytes are returned instead.
		/// </summary>
		Byte[] IMetadataObject.AsXmlBytes {
			get {
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
				return ΞAsXmlBytes;
			}
		}
		private Byte[] ΞAsXmlBytes;

		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		IMetadataUi IMetadataObject.Ui => Ui;

		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		IDocumentation IMetadataObject.Doc => Doc;

		IDocumentationBase IMetadataObjectBase.Doc => Doc;

		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

		public Boolean Draft => MetadataObject.IsDraft(this);

		public Boolean HasClass => Class.IsNotNullOrEmpty();

		/// <summary>
		/// Throws an OperationError, with GetPath() in the message, until IHasType.SetType has
		/// assigned a type.
		/// </summary>
		public Type EntityType {
			get {
				OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
				return ΞEntityType;
			}
		}
		private Type ΞEntityType;

		void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

		/// <summary>
		/// This and the following scalar properties have protected setters and are assigned only by
		/// Builder.Populate from the matching builder Property values.
		/// </summary>
		[DataMember]
		public Guid Id {
			get => ΞId;
			protected set => ΞId = value;
		}
		private Guid ΞId;

		[DataMember]
		public String DbName {
			get => ΞDbName;
			protected set => ΞDbName = value;
		}
		private String ΞDbName;

		[DataMember]
		public String Namespace {
			get => ΞNamespace;
			protected set => ΞNamespace = value;
		}
		private String ΞNamespace;

		[DataMember]
		public String Class {
			get => ΞClass;
			protected set => ΞClass = value;
		}
		private String ΞClass;

		[DataMember]
		public String Name {
			get => ΞName;
			protected set => ΞName = value;
		}
		private String ΞName;

		[DataMember]
		public String NameRu {
			get => ΞNameRu;
			protected set => ΞNameRu = value;
		}
		private String ΞNameRu;

		[DataMember]
		public String NamePlural {
			get => ΞNamePlural;
			protected set => ΞNamePlural = value;
		}
		private String ΞNamePlural;

		[DataMember]
		public String Group {
			get => ΞGroup;
			protected set => ΞGroup = value;
		}
		private String ΞGroup;

		[DataMember]
		public DataPortUi Ui { get; protected set; }

		[DataMember]
		public Documentation Doc { get; protected set; }

		[DataMember]
		public Boolean Internal {
			get => ΞInternal;
			protected set => ΞInternal = value;
		}
		private Boolean ΞInternal;

		[DataMember]
		public Security Security { get; protected set; }

		/// <summary>
		/// The private setter is reachable from the nested Builder, whose Populate assigns it.
		/// </summary>
		[DataMember]
		public Parameter.Collection Parameters { get; private set; }
		[DataMember]
		public DataClass Record { get; protected set; }

		/// <summary>
		/// Looks up the info recorded in ΞInfo for the selected property. The serializer calls it
		/// as value[_ =&gt; _.Id].Explicit.
		/// </summary>
		public IPropertyInfo this[System.Linq.Expressions.Expression<Func<DataPort, Object>> propertySelector] => ΞInfo.Get(propertySelector);

		/// <summary>
		/// Returns a new builder that remembers this object in BasedOn and carries copies of all
		/// values. The owner parameter is optional.
		/// </summary>
		public DataPort.Builder Clone(ItemBuilder owner = null) {
			var result = new Builder(owner);
			result.BasedOn = this;
			CopyTo(result);
			return result;
		}

		/// <summary>
		/// Runs init after the copy, so init can override any of the copied values.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init) {
			var result = Clone(owner);
			init(result);
			return result;
		}

		/// <summary>
		/// Scalars are written into the builder's Property values, and each child item copies
		/// itself into the matching child builder.
		/// </summary>
		public void CopyTo(Builder value) {
				value.Id.Value = Id;
		
				value.DbName.Value = DbName;
		
				value.Namespace.Value = Namespace;
		
				value.Class.Value = Class;
		
				value.Name.Value = Name;
		
				value.NameRu.Value = NameRu;
		
				value.NamePlural.Value = NamePlural;
		
				value.Group.Value = Group;
				Ui.CopyTo(value.Ui);
				Doc.CopyTo(value.Doc);
		
				value.Internal.Value = Internal;
				Security.CopyTo(value.Security);
				Parameters.CopyTo(value.Parameters);
				Record.CopyTo(value.Record);
		}

		/// <summary>
		/// Maps the names of single child items to their objects. Any other name gives null,
		/// including "Parameters", which is a collection.
		/// </summary>
		protected override Item GetChildItem(String name) {
			switch (name) {
				
				case "Ui":
					return Ui;
				
				case "Doc":
					return Doc;
				
				case "Security":
					return Security;
				
				case "Record":
					return Record;
				
			}
			return null;
		}

		/// <summary>
		/// Only "Parameters" names a child collection here; any other name gives null.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(String name) {
			switch (name) {
				
				case "Parameters":
					return Parameters;
				
			}
			return null;
		}
	}
}
