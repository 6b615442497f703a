/*
 * Holds the editable settings of a RefObject and turns them into a built RefObject. A parser or
 * caller fills the Property values and sub-builders. Build then does four things, once. Setup
 * wires defaults and registers the built-in parameters, fields and field inspectors. The RefObject
 * is created, Populate copies every value onto it, and Validate checks the result. The built-in
 * fields come from an iterator, so the feature flags are read when the Fields collection
 * enumerates its defaults, not when Setup registers them. Clone, CopyTo and Refine move settings
 * between builders member by member.
 */
using System;
using System.Collections.Generic;
using Property=Ragtime.Metadata.Property;
using System.Xml.Linq;
using System.Linq;

namespace Ragtime.Metadata
{
	public partial class RefObject {

		/// <summary>
		/// Owns one sub-builder or collection builder per nested part of the RefObject, and one
		/// Property per scalar setting.
		/// </summary>
		public class Builder : ItemBuilder, IItemBuilder<Builder, RefObject>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder {

			/// <summary>
			/// Set by RefObject.Clone to the object this builder was copied from.
			/// </summary>
			public RefObject BasedOn;
			/// <summary>
			/// Cached result of the first Build call. Later calls return it whatever arguments they
			/// pass.
			/// </summary>
			private RefObject ΞResult;
			/// <summary>
			/// Guard that makes Setup run its wiring only once, even when Build and callers both
			/// invoke it.
			/// </summary>
			private bool ΞSetUp;
			/// <summary>
			/// Guard that makes Validate check only the first object it is given.
			/// </summary>
			private bool ΞValidated;
			
			/// <summary>
			/// True only when the builder's Fields explicitly hold both DocNo and DocDate.
			/// RefObject.IsDocument uses Fields.Has instead. DoSetup uses this value to turn off
			/// the default full-text lookup for documents.
			/// </summary>
			public bool IsDocument => Fields.HasExplicit(DOC_NO) && Fields.HasExplicit(DOC_DATE);

			/// <summary>
			/// Every sub-builder is created with this builder as its owner. The collection names
			/// passed here match the keys RefObject.GetChildCollection answers to.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner) {
				Ui		=new RefObjectUi.Builder(this);
				Folder		=new FieldNames.Builder(this);
				Storage		=new TableStorage.Builder(this);
				Doc		=new Documentation.Builder(this);
				Security		=new Security.Builder(this);
				Parameters=new Parameter.Collection.Builder(this, "Parameters");
				RootFieldGroups=new FieldGroup.Collection.Builder(this, "RootFieldGroups");
				Fields=new Field.Collection.Builder(this, "Fields");
				TableParts=new TablePart.Collection.Builder(this, "TableParts");
				Indexes=new Index.Collection.Builder(this, "Indexes");
				StateModel		=new StateModel.Builder(this);
				Motions=new Motion.Collection.Builder(this, "Motions");
			}
			
			/// <summary>
			/// The init callback runs after the base constructor, so every sub-builder already
			/// exists and nested settings can be assigned in it.
			/// </summary>
			public Builder(ItemBuilder owner, System.Action<Builder> init) : this(owner) => init(this);
			
			/// <summary>
			/// Each Property carries its own name together with its value and default handling.
			/// Populate copies both the value and the Property itself onto the built object.
			/// </summary>
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			
			
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");
			
			
			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			
			
			public Property<string> Class { get; private set; } = new Property<string>("Class");
			
			
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			
			
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			
			
			public Property<string> Group { get; private set; } = new Property<string>("Group");
			
		    public RefObjectUi.Builder Ui { get; private set; }
			
			public Property<HierarchyType> Hierarchy { get; private set; } = new Property<HierarchyType>("Hierarchy");
			
		    public FieldNames.Builder Folder { get; private set; }
		    public TableStorage.Builder Storage { get; private set; }
		    public Documentation.Builder Doc { get; private set; }
			
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			
		    public Security.Builder Security { get; private set; }
		    public Parameter.Collection.Builder Parameters { get; private set; }
		    public FieldGroup.Collection.Builder RootFieldGroups { get; private set; }
		    public Field.Collection.Builder Fields { get; private set; }
		    public TablePart.Collection.Builder TableParts { get; private set; }
		    public Index.Collection.Builder Indexes { get; private set; }
		    public StateModel.Builder StateModel { get; private set; }
			
			public Property<bool> TrackHistory { get; private set; } = new Property<bool>("TrackHistory");
			
			
			public Property<bool> UseAttachments { get; private set; } = new Property<bool>("UseAttachments");
			
			
			public Property<bool> UseDiscussion { get; private set; } = new Property<bool>("UseDiscussion");
			
			
			public Property<bool> UseEditions { get; private set; } = new Property<bool>("UseEditions");
			
			
			public Property<bool> UseFulltextLookup { get; private set; } = new Property<bool>("UseFulltextLookup");
			
		    public Motion.Collection.Builder Motions { get; private set; }
			
			public Property<bool> UseExternalRef { get; private set; } = new Property<bool>("UseExternalRef");
			
					
			/// <summary>
			/// For example, Name "Order" gives the title "RefObject(Order)".
			/// </summary>
			protected override string GetTitle() => "RefObject("+Name.Value+")";
		
			/// <summary>
			/// The name doubles as the key under which Build registers the object in its
			/// collection.
			/// </summary>
			public override string GetKey() => Name.Value;
			
			public RefObject Build(Item owner, Ragtime.Metadata.Collection collection, int index) {
				// Order matters here. Setup must add defaults before Populate builds the
				// collections, and Validate needs the fully populated object.
				if(ΞResult==null) {
					Setup();
					ΞResult=new RefObject(owner, collection, GetKey(), index);
					// Carries the builder's source position over so that later errors can point at
					// the definition.
					ΞResult._Position=_Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				
				return ΞResult;
			}
			
			/// <summary>
			/// Builds a standalone object with no owner, no collection and index int.MinValue. It
			/// keeps the source XML as bytes so that AsXmlBytes returns them instead of serializing
			/// again.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source) {
				var r=Build(null, null, int.MinValue);
				if(source!=null)
					r.ΞAsXmlBytes=Ragtime.Utils.SaveToBytes(source);
				return r;
			}

			/// <summary>
			/// Both Build interfaces route through the same cached Build, so they yield the same
			/// instance.
			/// </summary>
			IMetadataObjectBase IBuilder.Build(XElement source)
				=> ((IMetadataObjectBuilder)this).Build(source);
				
			/// <summary>
			/// Yields the one built-in parameter, WithKilled: a bool that is optional, not
			/// important and defaults to "false".
			/// </summary>
			private IEnumerable<Parameter.Builder> GetBuiltInParameters() {
				yield return new Parameter.Builder(this){
					Name={Value="WithKilled"},
					Type={Value="bool"},		
					Required={Value=false},		
					Important={Value=false},	
					DefaultValue={Value="false"},
					Ui={Caption={Value="Показывать удаленные"}}
				};
			}

			/// <summary>
			/// Yields the built-in fields in a fixed order. Eight are unconditional. Each feature
			/// flag adds its group. Example: no hierarchy, no editions, history, discussion or
			/// attachments, security enabled, no state model, and UseFulltextLookup left at its
			/// default for a non-document. That gives 8 fields, plus the label thumbprint, plus the
			/// lookup text field, for 10.
			/// </summary>
			private IEnumerable<Field.Builder> GetBuiltInFields() {
				var refField=Field.Builder.NewRefField(this);
				// For hierarchical objects the Ref field is hidden on the form.
				if(Hierarchy.Value!=HierarchyType.None)
					refField.Ui.Hidden.Value=FieldHide.Form;
				yield return refField;
				
				yield return Field.Builder.NewFamilyRefField(this);
				
				yield return Field.Builder.NewPresentationField(this);
				
				yield return Field.Builder.NewHiddenField(this);

				yield return this.NewLogField();

				yield return this.NewSlavesField();

				yield return this.NewVerField();

				yield return this.NewKilledField();

				if(UseExternalRef.Value) {
					yield return this.NewExternalRefField();
				}
				
				if(UseDiscussion.Value) {
					yield return this.NewLastDiscussionMessageField();
					yield return this.NewDiscussionMessageCountField();
				}
				
				if(UseAttachments.Value) {
					yield return this.NewAttachmentCountField();
				}

				if(Hierarchy.Value!=HierarchyType.None) {
					yield return this.NewParentRefField();
					yield return this.NewIsFolderField();
					yield return this.NewCanHaveChildrenField();
				}

				// The label thumbprint field is added unless security is explicitly disabled.
				if(!Security.Disabled.Value)
					yield return Field.Builder.NewLabelThumbprintField(this);
				
				if(UseEditions.Value) {
					yield return this.NewEditionField();
					yield return this.NewCreateEditionDateField();
					yield return this.NewCreateEditionUserRefField();
					yield return this.NewIsOldEditionField();
					yield return this.NewDraftRefField();
					yield return this.NewHasDraftField();
				}

				// The state field depends only on whether a state model is assigned, not on its
				// type.
				if(StateModel.Assigned) {
					yield return Ragtime.Metadata.StateModel.Builder.NewStateField(this);
				}

				if(TrackHistory.Value) {
					yield return this.NewCreateUserRefField();
					yield return this.NewCreateDateField();
					yield return this.NewModifyUserRefField();
					yield return this.NewModifyDateField();
				}

				if(UseFulltextLookup.Value) {
					yield return Field.Builder.NewLookupTextField(this);
				}
			}
					
			/// <summary>
			/// Not stored and always hidden. It exists only as an in-memory list of Ragtime.Log
			/// entries.
			/// </summary>
			private Field.Builder NewLogField() {
				return new Field.Builder(this){
					Name={Value=LOG},
					Storage={Stored={Value=false}},	
					Type={Value="System.Collections.Generic.List<Ragtime.Log>"},			
					Ui={Hidden={Value=FieldHide.@true}}
				};
			}

			/// <summary>
			/// Not stored, internal and hidden. It holds a list of related IRefObject instances in
			/// memory.
			/// </summary>
			private Field.Builder NewSlavesField() {
				return new Field.Builder(this){
					Name={Value=SLAVES},
					Storage={Stored={Value=false}},	
					Internal={Value=true},	
					Type={Value="System.Collections.Generic.List<Ragtime.RefObject.IRefObject>"},			
					Ui={Hidden={Value=FieldHide.@true}}
				};
			}
			
			/// <summary>
			/// A hidden Guid marked Unstable, like the audit fields below.
			/// </summary>
			private Field.Builder NewVerField() {
				return new Field.Builder(this){
					Name={Value=VER},	
					Type={Value="Guid"},		
					Ui={Hidden={Value=FieldHide.@true}},	
					Unstable={Value=true}
				};
			}
			
			/// <summary>
			/// Read-only. Hidden is set only as a default here, unlike the fixed Value settings
			/// used for most other built-in fields.
			/// </summary>
			private Field.Builder NewKilledField() {
				return new Field.Builder(this){
					Name={Value=KILLED},	
					Type={Value="bool"},		
					Ui={
						Caption={Value="Удалено"},		
						ReadOnly={Value=true},	
						Hidden={DefaultValue=FieldHide.@true}},
				};
			}
			
			/// <summary>
			/// A string field whose storage parameter, caption and hidden state are all given only
			/// as defaults.
			/// </summary>
			private Field.Builder NewExternalRefField() {
				return new Field.Builder(this){
					Name={Value=EXTERNAL_REF},	
					Type={Value="string"},	
					Storage={Param={DefaultValue="100"}},	
					Ui={
						Caption={DefaultValue="Ссылка для внешних систем"},		
						Hidden={DefaultValue=FieldHide.@true}},
				};
			}
			
			/// <summary>
			/// Computed rather than stored, read-only, and hidden in lists.
			/// </summary>
			private Field.Builder NewLastDiscussionMessageField() {
				return new Field.Builder(this){
					Name={Value=LAST_DISCUSSION_MESSAGE},	
					Type={Value="Ragtime.RefObject.Discussion"},			
					Storage={Stored={Value=false}},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Последнее сообщение"},		
						Hidden={Value=FieldHide.List}}
				};
			}
			
			private Field.Builder NewDiscussionMessageCountField() {
				return new Field.Builder(this){
					Name={Value=DISCUSSION_MESSAGE_COUNT},	
					Type={Value="int"},
					Storage={Stored={Value=false}},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Количество сообщений"},		
						Hidden={Value=FieldHide.List}}
				};
			}
			
			private Field.Builder NewAttachmentCountField() {
				return new Field.Builder(this){
					Name={Value=ATTACHMENTS_COUNT},
					Type={Value="int"},
					Storage={Stored={Value=false}},
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Количество вложений"},		
						Hidden={Value=FieldHide.List}}
				};
			}

			/// <summary>
			/// The reference points back at this object's own FullName, which gives a
			/// self-referencing hierarchy. FoldersOnly is true only for
			/// HierarchyType.ItemsAndFolders, so in an items-only hierarchy any row can be a
			/// parent.
			/// </summary>
			private Field.Builder NewParentRefField() {
				return new Field.Builder(this){
					Name={Value=PARENT_REF},		
					RefTo={Type={Value=((IMetadataObjectBuilder)this).FullName}},
					Storage={CanBeNull={Value=false}},	
					Ui={Caption={DefaultValue="Родитель"}},		
					Rules={FoldersOnly={Value=(Hierarchy.Value==HierarchyType.ItemsAndFolders)}}
				};
			}
			
			/// <summary>
			/// Non-nullable, hidden and read-only. The same holds for CanHaveChildren below.
			/// </summary>
			private Field.Builder NewIsFolderField() {
				return new Field.Builder(this){
					Name={Value=IS_FOLDER},
					Type={Value="bool"},	
					Storage={CanBeNull={Value=false}},					
					Ui={Hidden={Value=FieldHide.@true}, ReadOnly={Value=true}}
				};
			}
			
			private Field.Builder NewCanHaveChildrenField() {
				
				return new Field.Builder(this){
					Name={Value=CAN_HAVE_CHILDREN},
					Type={Value="bool"},	
					Storage={CanBeNull={Value=false}},						
					Ui={Hidden={Value=FieldHide.@true}, ReadOnly={Value=true}}
				};
			}
			
			/// <summary>
			/// Stored with a storage default of "1". Read-only in the UI.
			/// </summary>
			private Field.Builder NewEditionField() {
				return new Field.Builder(this){
					Name={Value=EDITION},	
					Type={Value="int"},
					Storage={DefaultValue={Value="1"}},			
					Ui={
						Caption={DefaultValue="Редакция"},		
						ReadOnly={Value=true}}
				};
			}
			
			private Field.Builder NewCreateEditionDateField() {
				return new Field.Builder(this){
					Name={Value=CREATE_EDITION_DATE},	
					Type={Value="System.DateTimeOffset"},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Дата создания редакции"},		
						Format={Value=Format.shortDateShortTime}},	
					Unstable={Value=true}
				};
			}
			
			private Field.Builder NewCreateEditionUserRefField() {
				return new Field.Builder(this){
					Name={Value=CREATE_EDITION_USER_REF},		
					RefTo={Type={Value="Ragtime.Security.User"}},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Кто создал редакцию"}},	
					Unstable={Value=true}
				};
			}
			
			/// <summary>
			/// Not stored. It is read-only and hidden in lists, like the other computed fields.
			/// </summary>
			private Field.Builder NewIsOldEditionField() {
				return new Field.Builder(this){
					Name={Value=IS_OLD_EDITION},
					Type={Value="bool"},	
					Storage={Stored={Value=false}},						
					Ui={
						Caption={DefaultValue="Старая редакция"},		
						ReadOnly={Value=true},	
						Hidden={Value=FieldHide.List}}};
			}
			
			/// <summary>
			/// A hidden Guid with a documentation summary. It is not declared as a reference field.
			/// </summary>
			private Field.Builder NewDraftRefField() {
				return new Field.Builder(this){
					Name={Value=DRAFT_REF},		
					Doc={Summary={DefaultValue="Ссылка на черновик"}},	
					Type={Value="Guid"},	
					Ui={
						Hidden={Value=FieldHide.@true}}};			
			}
			
			private Field.Builder NewHasDraftField() {
				return new Field.Builder(this){
					Name={Value=HAS_DRAFT},
					Type={Value="bool"},	
					Ui={
						Caption={DefaultValue="Есть черновик"}}
				};
				
			}
			
			/// <summary>
			/// The four history fields are all read-only and Unstable. The user fields reference
			/// Ragtime.Security.User.
			/// </summary>
			private Field.Builder NewCreateUserRefField() {
				return new Field.Builder(this){
					Name={Value=CREATE_USER_REF},		
					RefTo={Type={Value="Ragtime.Security.User"}},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Кто создал"}},	
					Unstable={Value=true}
				};
			}
			
			private Field.Builder NewModifyUserRefField() {
				return new Field.Builder(this){
					Name={Value=MODIFY_USER_REF},		
					RefTo={Type={Value="Ragtime.Security.User"}},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Кто изменил"}},	
					Unstable={Value=true}
				};
			}
			
			private Field.Builder NewCreateDateField() {
				return new Field.Builder(this){
					Name={Value=CREATE_DATE},	
					Type={Value="System.DateTimeOffset"},	
					Ui={
						ReadOnly={Value=true},	
						Caption={Value="Дата создания"},	
						Format={DefaultValue=Format.shortDateShortTime}},	
					Unstable={Value=true}
				};
			}
			
			private Field.Builder NewModifyDateField() {
				return new Field.Builder(this){
					Name={Value=MODIFY_DATE},	
					Type={Value="System.DateTimeOffset"},	
					Ui={
						ReadOnly={Value=true},	
						Caption={DefaultValue="Дата изменения"},		
						Format={Value=Format.shortDateShortTime}},	
					Unstable={Value=true}
				};
			}
			
			/// <summary>
			/// Copies each scalar value and records its Property in ΞInfo. The serializer later
			/// checks ΞInfo through the indexer to decide which attributes are explicit. Nested
			/// parts are built with the new object as owner, a null collection and index
			/// int.MinValue.
			/// </summary>
			public void Populate(RefObject result) {
				result.Id=Id.Value;
				result.ΞInfo.Set(Id);
				result.DbName=DbName.Value;
				result.ΞInfo.Set(DbName);
				result.Namespace=Namespace.Value;
				result.ΞInfo.Set(Namespace);
				result.Class=Class.Value;
				result.ΞInfo.Set(Class);
				result.Name=Name.Value;
				result.ΞInfo.Set(Name);
				result.NamePlural=NamePlural.Value;
				result.ΞInfo.Set(NamePlural);
				result.Group=Group.Value;
				result.ΞInfo.Set(Group);
				result.Ui=Ui.Build(result, null, int.MinValue);
				result.Hierarchy=Hierarchy.Value;
				result.ΞInfo.Set(Hierarchy);
				result.Folder=Folder.Build(result, null, int.MinValue);
				result.Storage=Storage.Build(result, null, int.MinValue);
				result.Doc=Doc.Build(result, null, int.MinValue);
				result.Internal=Internal.Value;
				result.ΞInfo.Set(Internal);
				result.Security=Security.Build(result, null, int.MinValue);
				// Collection builders take only the owner, because each builds its own Collection
				// around itself.
				result.Parameters=Parameters.Build(result);
				result.RootFieldGroups=RootFieldGroups.Build(result);
				result.Fields=Fields.Build(result);
				result.TableParts=TableParts.Build(result);
				result.Indexes=Indexes.Build(result);
				result.StateModel=StateModel.Build(result, null, int.MinValue);
				result.TrackHistory=TrackHistory.Value;
				result.ΞInfo.Set(TrackHistory);
				result.UseAttachments=UseAttachments.Value;
				result.ΞInfo.Set(UseAttachments);
				result.UseDiscussion=UseDiscussion.Value;
				result.ΞInfo.Set(UseDiscussion);
				result.UseEditions=UseEditions.Value;
				result.ΞInfo.Set(UseEditions);
				result.UseFulltextLookup=UseFulltextLookup.Value;
				result.ΞInfo.Set(UseFulltextLookup);
				result.Motions=Motions.Build(result);
				result.UseExternalRef=UseExternalRef.Value;
				result.ΞInfo.Set(UseExternalRef);
				// Runs last so that the Key is attached after all fields exist.
				DoPopulate(result);
			}
			
			/// <summary>
			/// Sets up every child builder first, then installs lazy default-value lambdas. The
			/// lambdas read the current values when asked, so later changes to Name, Doc.Summary or
			/// Caption still flow into the defaults.
			/// </summary>
			public void Setup() {
				if(ΞSetUp)
					return;
				ΞSetUp=true;

				Ui.Setup();
				Folder.Setup();
				Storage.Setup();
				Doc.Setup();
				Security.Setup();
				Parameters.Setup();
				RootFieldGroups.Setup();
				Fields.Setup();
				TableParts.Setup();
				Indexes.Setup();
				StateModel.Setup();
				Motions.Setup();
				
				// For example, Name "Order" gives the default plural "Orders". No other
				// pluralisation rules apply.
				this.NamePlural.GetDefaultValue=p => this.Name.Value+"s";
				
				// The caption defaults to whichever of the documentation summary and the name
				// Utils.OneOf selects.
				this.Ui.Caption.GetDefaultValue=p
					=>Ragtime.Utils.OneOf(new[]{this.Doc.Summary.Value, this.Name.Value});
				
				this.DbName.DefaultValue = "Main";
				
				// The plural caption defaults to the singular caption unchanged.
				this.Ui.CaptionPlural.GetDefaultValue=p=>this.Ui.Caption.Value;
				
				// Runs after the generic defaults so the built-in items and inspectors see them.
				DoSetup();
			}
			
			/// <summary>
			/// Requires Name, NamePlural and Namespace to be assigned, and requires the two names
			/// to differ. The plural default appends "s", so the names can only collide when both
			/// are set explicitly.
			/// </summary>
			public void Validate(RefObject value) {
				if(ΞValidated)
					return;
				ΞValidated=true;

				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
				DoValidate(value);
			}
			
		    /// <summary>
		    /// With no owner given, the clone is owned by this builder.
		    /// </summary>
		    public Builder Clone(ItemBuilder owner=null) {
			    var r=new Builder(owner??this);
			    CopyTo(r);
			    return r;
		    }
		    
			/// <summary>
			/// Copies every Property and sub-builder in declaration order. The target keeps its own
			/// sub-builder instances and receives their contents.
			/// </summary>
			public void CopyTo(Builder to) {
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NamePlural.CopyTo(to.NamePlural);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Hierarchy.CopyTo(to.Hierarchy);
				Folder.CopyTo(to.Folder);
				Storage.CopyTo(to.Storage);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Security.CopyTo(to.Security);
				Parameters.CopyTo(to.Parameters);
				RootFieldGroups.CopyTo(to.RootFieldGroups);
				Fields.CopyTo(to.Fields);
				TableParts.CopyTo(to.TableParts);
				Indexes.CopyTo(to.Indexes);
				StateModel.CopyTo(to.StateModel);
				TrackHistory.CopyTo(to.TrackHistory);
				UseAttachments.CopyTo(to.UseAttachments);
				UseDiscussion.CopyTo(to.UseDiscussion);
				UseEditions.CopyTo(to.UseEditions);
				UseFulltextLookup.CopyTo(to.UseFulltextLookup);
				Motions.CopyTo(to.Motions);
				UseExternalRef.CopyTo(to.UseExternalRef);
			}
			
		/// <summary>
		/// Calls Refine with the matching member of the other builder for every member, in the same
		/// order as CopyTo.
		/// </summary>
		public void Refine(Builder by) {
			Id.Refine(by.Id);
			DbName.Refine(by.DbName);
			Namespace.Refine(by.Namespace);
			Class.Refine(by.Class);
			Name.Refine(by.Name);
			NamePlural.Refine(by.NamePlural);
			Group.Refine(by.Group);
			Ui.Refine(by.Ui);
			Hierarchy.Refine(by.Hierarchy);
			Folder.Refine(by.Folder);
			Storage.Refine(by.Storage);
			Doc.Refine(by.Doc);
			Internal.Refine(by.Internal);
			Security.Refine(by.Security);
			Parameters.Refine(by.Parameters);
			RootFieldGroups.Refine(by.RootFieldGroups);
			Fields.Refine(by.Fields);
			TableParts.Refine(by.TableParts);
			Indexes.Refine(by.Indexes);
			StateModel.Refine(by.StateModel);
			TrackHistory.Refine(by.TrackHistory);
			UseAttachments.Refine(by.UseAttachments);
			UseDiscussion.Refine(by.UseDiscussion);
			UseEditions.Refine(by.UseEditions);
			UseFulltextLookup.Refine(by.UseFulltextLookup);
			Motions.Refine(by.Motions);
			UseExternalRef.Refine(by.UseExternalRef);
		}

			/// <summary>
			/// Registers the built-in parameters and fields as default items. The fields from the
			/// root field groups are added after the built-in ones.
			/// </summary>
			private void DoSetup() {
				Parameters.AddDefaultItems(GetBuiltInParameters);
				// Full-text lookup defaults to on for ordinary objects and off for documents,
				// judged by the builder's IsDocument.
				UseFulltextLookup.GetDefaultValue=p=>!IsDocument;
				Fields.AddDefaultItems(GetBuiltInFields);
				Fields.AddDefaultItems(RootFieldGroups.Flatten);

				// The inspectors receive the field builders and adjust only defaults. The
				// well-known-fields inspector is registered before the full-text one.
				Fields.AddInspector(SetupWellKnownFields);
				Fields.AddInspector(SetupFulltextLookup);
			}
			
			/// <summary>
			/// The key is always a FieldNames built with the single field "Ref", whatever fields
			/// the object declares.
			/// </summary>
			private void DoPopulate(RefObject value) {
				var key=new FieldNames.Builder(this){Fields={Value="Ref"}};
				value.Key=key.Build(value, null, 0);
			}

			/// <summary>
			/// Editions require TrackHistory, an assigned state model and the TransitionFirst state
			/// model type. Motions require a state model. At most one reference field may point at
			/// an owner (RefTo.IsOwner).
			/// </summary>
			private void DoValidate(RefObject value) {
				if(value.UseEditions) {
					ErrorIf(!value.TrackHistory, "Использование редакций (UseEditions=true) требует отслеживание истории (TrackHistory=true)");
					ErrorIf(!value.StateModel.Assigned, "Использование редакций (UseEditions=true) требует наличия статусной модели");
					ErrorIf(value.StateModel.Type!=StateModelType.TransitionFirst, "Использование редакций (UseEditions=true) требует тип статусной модели 'TransitionFirst'");
				}
				
				if(value.Motions.Count>0)
				ErrorIf(!value.StateModel.Assigned, "Использование движение (Motion) требует наличия статусной модели");
				
				var refs=value.Fields.Where(f=>f.IsReference && f.RefTo.IsOwner).ToArray();
				ErrorIf(refs.Length>1, "Допускается не более одного поля, указывающего на мастер-запись (RefTo.IsOwner=true)");
			}

			/// <summary>
			/// Marks Code, DocNo, DocDate, _State and Presentation as default fields. Code, DocNo
			/// and DocDate also get the "valueSet" filter type. All of these are defaults, so a
			/// field that sets them explicitly keeps its own value.
			/// </summary>
			private void SetupWellKnownFields(IEnumerable<Field.Builder> fields) {
						foreach(var i in fields) {
							switch(i.Name.Value) {
								case CODE or DOC_NO or DOC_DATE:
									i.Default.DefaultValue=true;
									i.FilterType.DefaultValue="valueSet";
									break;
								case "_State":
									i.Default.DefaultValue=true;
									break;
								case PRESENTATION:
									i.Default.DefaultValue=true;
									break;
							}
						}
			}

			/// <summary>
			/// Does nothing when full-text lookup is off. Otherwise Presentation gets full lookup,
			/// and Code and DocNo get exact matching. DocDate is not included.
			/// </summary>
			private void SetupFulltextLookup(IEnumerable<Field.Builder> fields) {
						if(!UseFulltextLookup.Value)
							return;
							
						foreach(var i in fields) {
							switch(i.Name.Value) {
								case PRESENTATION:
									i.FulltextLookup.DefaultValue=FieldFulltextLookup.@true;
									break;
								case CODE or DOC_NO:
									i.FulltextLookup.DefaultValue=FieldFulltextLookup.Exact;
									break;
							}
						}
			}

			/// <summary>
			/// A top-level object is named Namespace[.Class].Name: for example "Sales" and "Order"
			/// give "Sales.Order", and with Class "Docs" the result is "Sales.Docs.Order". A nested
			/// object appends its Name to the owner builder's FullName.
			/// </summary>
			string IMetadataObjectBuilder.FullName { get {
				if(GetOwner() is not IMetadataObjectBuilder owner) {
					return Namespace.Value+(Class.Value.IsNotNullOrEmpty() ? "."+Class.Value : "")+"."+Name.Value;
				} else {
					return owner.FullName+"."+Name.Value;
				}
			} }

			IMetadataUiBuilder IMetadataObjectBuilder.Ui { get=>Ui; }
			
			/// <summary>
			/// Exposes the field builders as values for code that works on any table-like builder.
			/// </summary>
			IEnumerable<Field.Builder> ITableLikeBuilder.Fields { get => Fields.GetValues(); }
		}
	}
}
