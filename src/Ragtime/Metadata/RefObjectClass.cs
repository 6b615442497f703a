/*
 * Describes a built reference-object type: its name parts, storage, UI, security, fields, table
 * parts, indexes, state model, motions and feature flags. The Builder creates it and fills it
 * through protected setters. ΞInfo records which settings were explicit, and the Serializer reads
 * that through the indexer. Convenience accessors find well-known fields by name, and several
 * derived values are computed from the Fields collection. MasterRefField, the field-group list and
 * the XML bytes are cached on first use, so they assume the object no longer changes by then.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PropertyInfo = Ragtime.Metadata.PropertyInfo;
using IPropertyInfo = Ragtime.Metadata.IPropertyInfo;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.ObjectModel;

namespace Ragtime.Metadata
{
	[DataContract]
	public partial class RefObject : Item, IReferencable, IHierarchical, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName, IHasParameters
	{
		/// <summary>
		/// Names of the built-in and well-known fields. The builder creates fields under these
		/// names and the accessors below look them up by them.
		/// </summary>
		public const string EXTERNAL_REF="ExternalRef";
		public const string DRAFT_REF="DraftRef";
		public const string HAS_DRAFT="HasDraft";
		public const string PRESENTATION="Presentation";
		public const string VER="Ver";
		public const string KILLED="Killed";
		public const string EDITION="Edition";
		public const string CREATE_EDITION_DATE="CreateEditionDate";
		public const string CREATE_EDITION_USER_REF="CreateEditionUserRef";
		public const string IS_OLD_EDITION="IsOldEdition";
		public const string PARENT_REF="ParentRef";
		public const string IS_FOLDER="IsFolder";
		public const string CAN_HAVE_CHILDREN="CanHaveChildren";
		public const string CREATE_USER_REF="CreateUserRef";
		public const string CREATE_DATE="CreateDate";
		public const string MODIFY_USER_REF="ModifyUserRef";
		public const string MODIFY_DATE="ModifyDate";
		public const string CODE="Code";
		public const string DOC_NO="DocNo";
		public const string DOC_DATE="DocDate";
		public const string COMMENT="Comment";
		public const string LOG="Log";
		public const string SLAVES="Slaves";
		public const string LAST_DISCUSSION_MESSAGE="LastDiscussionMessage";
		public const string DISCUSSION_MESSAGE_COUNT="DiscussionMessageCount";
		public const string ATTACHMENTS_COUNT="AttachmentsCount";
		

		/// <summary>
		/// A type counts as hierarchical for every hierarchy mode except None (a flat list). The builder
		/// uses the same test to decide whether to add ParentRef, IsFolder and CanHaveChildren.
		/// </summary>
		public bool Hierarchical { get => Hierarchy!=HierarchyType.None; }

		ICollection<ITableLike> ITableLike.Children { get => TableParts; }

		bool IReferencable.Referencable { get => true; }
		
		/// <summary>
		/// Each accessor below is a by-name lookup through Fields.TryGet. A field that the feature
		/// flags did not add yields whatever TryGet returns for a missing name.
		/// </summary>
		public Field RefField { get=> Fields.TryGet("Ref"); }
		
		public Field ParentRefField { get=> Fields.TryGet(PARENT_REF); }

		public Field ExternalRefField { get=> Fields.TryGet(EXTERNAL_REF); }
		
		public Field VerField { get=> Fields.TryGet(VER); }

		public Field KilledField { get=> Fields.TryGet(KILLED); }

		public Field EditionField { get=> Fields.TryGet(EDITION); }

		public Field CreateEditionDateField { get=> Fields.TryGet(CREATE_EDITION_DATE); }
		
		public Field CreateEditionUserRefField { get=> Fields.TryGet(CREATE_EDITION_USER_REF); }
		
		public Field LookupTextField { get=> Fields.TryGet("LookupText"); }
		
		public Field PresentationField { get=> Fields.TryGet(PRESENTATION); }

		public Field StateField { get=> Fields.TryGet("_State"); }
		
		public Field SlavesField { get=> Fields.TryGet(SLAVES); }
		
		/// <summary>
		/// MasterRefField takes the first reference field whose RefTo is the owner and caches it, a
		/// null result included. Validation allows at most one such field.
		/// </summary>
		bool _MasterRefFieldCalculated;
		Field _MasterRefField;
		public Field MasterRefField {
			get {
				if(!_MasterRefFieldCalculated) {
					_MasterRefField =
						Fields.FirstOrDefault(f => f.IsReference && f.RefTo.IsOwner);
					_MasterRefFieldCalculated=true;
				}
				return _MasterRefField;
			}
		}

		public FieldNames Key { get; private set; }
		
		/// <summary>
		/// A field counts as numerated when its Numerator is assigned.
		/// </summary>
		public bool HasNumerators { get => Fields.Any(b=>b.Numerator.Assigned); }
		
		public IEnumerable<Field> NumeratedFields { get=>Fields.Where(b=>b.Numerator.Assigned); }
		
		public bool HasStateModel { get => StateModel.Assigned; }
		
		public IEnumerable<Field> ReferenceFields { get => Fields.Where(b=>b.IsReference); }
		
		/// <summary>
		/// Secured only when security is not disabled and a Guard expression is set.
		/// </summary>
		public bool Secured { get
				=> !Security.Disabled && Security.Guard.IsNotNullOrEmpty(); }
		
		public bool HasTableParts { get => TableParts.Count>0; }

		/// <summary>
		/// Uses Fields.Has, whereas Builder.IsDocument uses HasExplicit.
		/// </summary>
		[DataMember]
		public bool IsDocument { get => Fields.Has(DOC_NO) && Fields.Has(DOC_DATE); }
			
		public bool IsSlave { get => MasterRefField!=null; }
		
		public bool HasComment { get => Fields.Has(COMMENT); }


		Field IReferencable.FindField(string name)
			=> Fields.TryGet(name);


		/// <summary>
		/// Hides the base class ΞInfo. Populate records into this instance and the indexer reads
		/// from it.
		/// </summary>
		protected new PropertyInfo ΞInfo=new PropertyInfo();
		
		/// <summary>
		/// Protected, so instances come from Builder.Build.
		/// </summary>
		protected RefObject(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) {
		}

		/// <summary>
		/// Holds either the source XML saved by the builder or the result of the first lazy
		/// serialization.
		/// </summary>
		private byte[] ΞAsXmlBytes;

		string IMetadataObjectBase.FileName { get; set; }
		
		string IMetadataObjectBase.MetadataTypeName => GetType().Name;
		string IMetadataObject.NameRu => this.Name;
		
		/// <summary>
		/// Same naming rule as the builder's FullName, using IfAssigned for the optional Class
		/// segment.
		/// </summary>
		[DataMember]
		public string FullName { get {
			if(GetOwner() is not IMetadataObject owner) {
				return Namespace+Class.IfAssigned("."+Class, "")+"."+Name;
			} else {
				return owner.FullName+"."+Name;
			}
		} }
		
		/// <summary>
		/// The CLR-style type name. "Sales", "Docs" and "Order" give "Sales.Docs+Order", and
		/// without a class the result is "Sales.Order". A nested object joins its owner's
		/// EntityType and its Name with "+".
		/// </summary>
		public string EntityTypeName { get {
			if(GetOwner() is not IMetadataObject owner) {
				return Namespace+Class.IfAssigned("."+Class+"+", ".")+Name;
			} else {
				return $"{owner.EntityType}+{Name}";
			}
		} }


		/// <summary>
		/// Serializes the object with its own Serializer on first access when no source bytes were
		/// saved.
		/// </summary>
		byte[] IMetadataObject.AsXmlBytes { get {
			if(ΞAsXmlBytes==null)
				ΞAsXmlBytes=this.Serialize(new Serializer(), this.GetType().Name, this);
			return ΞAsXmlBytes;
		} }
		
		IMetadataObject IMetadataObject.Owner { get => GetOwner() as IMetadataObject; }
		
		IMetadataUi IMetadataObject.Ui { get => Ui; }
		IMetadataUiBase IMetadataObjectBase.Ui { get => Ui; }
		
		IDocumentation IMetadataObject.Doc { get => Doc; }
		IDocumentationBase IMetadataObjectBase.Doc { get => Doc; }
		
		MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);
		
		public bool Draft { get => MetadataObject.IsDraft(this); }

		public bool HasClass { get => Class.IsNotNullOrEmpty(); }

		string ITableLike.Extends => null;
		ITableLike ITableLike.Base => null;
		bool ITableLike.UseTraits => true;

		ITableStorage ITableLike.Storage => Storage;
		IUi ITableLike.Ui => Ui;
		Documentation ITableLike.Doc => Doc;
		ICollection<Field> ITableLike.Fields => Fields;

		/// <summary>
		/// Field groups flattened from the root groups on first request and then reused.
		/// </summary>
		private FieldGroup[] _FieldGroups;
		IReadOnlyList<FieldGroup> ITableLike.FieldGroups => Ragtime.Utils.Cached(ref _FieldGroups,
			() => FieldGroup.GetAll(RootFieldGroups).ToArray());

		/// <summary>
		/// Yields this object's fields, then its parameters when aux is set, then the fields of
		/// each table part when children is set. Table parts are asked with aux false, so
		/// parameters come only from this level.
		/// </summary>
		public IEnumerable<FieldBase> GetFields(bool @base=false, bool children=false, bool aux=false) {
			foreach(var field in (this as ITableLike).Fields) {
				yield return field;
			}
			
			if(aux) {
				foreach(var p in Parameters) {
					yield return p;
				}
			}

			if(children)
				foreach(var child in (this as ITableLike).Children)
					foreach(var field in child.GetFields(@base, children, false))
						yield return field;
		}
		
		private Type ΞEntityType;
		/// <summary>
		/// Throws an operation error that includes the item path until IHasType.SetType has
		/// supplied the type.
		/// </summary>
		public Type EntityType {	get {
			Ragtime.OperationError.ThrowIf(ΞEntityType==null, "EA077A37365B",	()
				=> GetPath()+": EntityType не установлен");
			return ΞEntityType;
		} }
		void IHasType.SetType(Ragtime.TypeInfo value)
			=> ΞEntityType=value.Type;

		
		/// <summary>
		/// The backing fields below keep the public setters protected, so only the builder path and
		/// derived classes assign them.
		/// </summary>
		private Guid ΞId;
		[DataMember]
		public Guid Id {
			get {
				return ΞId;
			}
			protected set => ΞId=value;
		}
		
		private string ΞDbName;
		[DataMember]
		public string DbName {
			get {
				return ΞDbName;
			}
			protected set => ΞDbName=value;
		}
		
		private string ΞNamespace;
		[DataMember]
		public string Namespace {
			get {
				return ΞNamespace;
			}
			protected set => ΞNamespace=value;
		}
		
		private string ΞClass;
		[DataMember]
		public string Class {
			get {
				return ΞClass;
			}
			protected set => ΞClass=value;
		}
		
		private string ΞName;
		[DataMember]
		public string Name {
			get {
				return ΞName;
			}
			protected set => ΞName=value;
		}
		
		private string ΞNamePlural;
		[DataMember]
		public string NamePlural {
			get {
				return ΞNamePlural;
			}
			protected set => ΞNamePlural=value;
		}
		
		private string ΞGroup;
		[DataMember]
		public string Group {
			get {
				return ΞGroup;
			}
			protected set => ΞGroup=value;
		}
		
		[DataMember]
		public RefObjectUi Ui { get; protected set; }

		private HierarchyType ΞHierarchy;
		[DataMember]
		public HierarchyType Hierarchy {
			get {
				return ΞHierarchy;
			}
			protected set => ΞHierarchy=value;
		}
		
		[DataMember]
		public FieldNames Folder { get; protected set; }
		
		[DataMember]
		public TableStorage Storage { get; protected set; }
		
		[DataMember]
		public Documentation Doc { get; protected set; }
		
		private bool ΞInternal;
		[DataMember]
		public bool Internal {
			get {
				return ΞInternal;
			}
			protected set => ΞInternal=value;
		}
		
		[DataMember]
		public Security Security { get; protected set; }
		
		[DataMember]
		public Parameter.Collection Parameters { get; private set; }
		
		[DataMember]
		public FieldGroup.Collection RootFieldGroups { get; private set; }
		
		[DataMember]
		public Field.Collection Fields { get; private set; }
		
		[DataMember]
		public TablePart.Collection TableParts { get; private set; }
		
		[DataMember]
		public Index.Collection Indexes { get; private set; }
		
		[DataMember]
		public StateModel StateModel { get; protected set; }
		
		private bool ΞTrackHistory;
		[DataMember]
		public bool TrackHistory {
			get {
				return ΞTrackHistory;
			}
			protected set => ΞTrackHistory=value;
		}
		
		private bool ΞUseAttachments;
		[DataMember]
		public bool UseAttachments {
			get {
				return ΞUseAttachments;
			}
			protected set => ΞUseAttachments=value;
		}
		
		private bool ΞUseDiscussion;
		[DataMember]
		public bool UseDiscussion {
			get {
				return ΞUseDiscussion;
			}
			protected set => ΞUseDiscussion=value;
		}
		
		private bool ΞUseEditions;
		[DataMember]
		public bool UseEditions {
			get {
				return ΞUseEditions;
			}
			protected set => ΞUseEditions=value;
		}
		
		private bool ΞUseFulltextLookup;
		[DataMember]
		public bool UseFulltextLookup {
			get {
				return ΞUseFulltextLookup;
			}
			protected set => ΞUseFulltextLookup=value;
		}
		
		[DataMember]
		public Motion.Collection Motions { get; private set; }
		
		private bool ΞUseExternalRef;
		[DataMember]
		public bool UseExternalRef {
			get {
				return ΞUseExternalRef;
			}
			protected set => ΞUseExternalRef=value;
		}

		/// <summary>
		/// Returns the recorded property info for the selected member, for example value[_ =&gt;
		/// _.Name].Explicit in the serializer.
		/// </summary>
		public IPropertyInfo this[Expression<Func<RefObject, object>> propertySelector] => ΞInfo.Get<RefObject>(propertySelector);

		/// <summary>
		/// Creates a builder seeded from this object, with BasedOn pointing back here.
		/// </summary>
		public Builder Clone(ItemBuilder owner=null) {
			var r=new Builder(owner);
			r.BasedOn=this;
			CopyTo(r);
			return r;
		}

		public Builder Clone(ItemBuilder owner, Action<Builder> init) {
			var r=Clone(owner);
			init(r);
			return r;
		}

		/// <summary>
		/// Assigns every scalar through Value and copies nested parts into the builder's existing
		/// sub-builders.
		/// </summary>
		public void CopyTo(Builder value) {
			value.Id.Value=Id;
			value.DbName.Value=DbName;
			value.Namespace.Value=Namespace;
			value.Class.Value=Class;
			value.Name.Value=Name;
			value.NamePlural.Value=NamePlural;
			value.Group.Value=Group;
			Ui.CopyTo(value.Ui);
			value.Hierarchy.Value=Hierarchy;
			Folder.CopyTo(value.Folder);
			Storage.CopyTo(value.Storage);
			Doc.CopyTo(value.Doc);
			value.Internal.Value=Internal;
			Security.CopyTo(value.Security);
			Parameters.CopyTo(value.Parameters);
			RootFieldGroups.CopyTo(value.RootFieldGroups);
			Fields.CopyTo(value.Fields);
			TableParts.CopyTo(value.TableParts);
			Indexes.CopyTo(value.Indexes);
			StateModel.CopyTo(value.StateModel);
			value.TrackHistory.Value=TrackHistory;
			value.UseAttachments.Value=UseAttachments;
			value.UseDiscussion.Value=UseDiscussion;
			value.UseEditions.Value=UseEditions;
			value.UseFulltextLookup.Value=UseFulltextLookup;
			Motions.CopyTo(value.Motions);
			value.UseExternalRef.Value=UseExternalRef;
		}

		/// <summary>
		/// Maps a child name to the matching nested item for path-based lookup. Unknown names give
		/// null.
		/// </summary>
		protected override Item GetChildItem(string name) {
			switch(name) {
				case "Ui":
					return Ui;
				case "Folder":
					return Folder;
				case "Storage":
					return Storage;
				case "Doc":
					return Doc;
				case "Security":
					return Security;
				case "StateModel":
					return StateModel;
				default:
					return null;
			}
		}

		/// <summary>
		/// Same as GetChildItem, for collections. The names match those given to the collection
		/// builders.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name) {
			switch(name) {
				case "Parameters":
					return Parameters;
				case "RootFieldGroups":
					return RootFieldGroups;
				case "Fields":
					return Fields;
				case "TableParts":
					return TableParts;
				case "Indexes":
					return Indexes;
				case "Motions":
					return Motions;
				default:
					return null;
			}
		}

	}
}
