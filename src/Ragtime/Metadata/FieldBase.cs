/*
 * Describes one field of a metadata model and carries it through build, XML input and output, and
 * design-time editing. A mutable Builder gathers values from a Parser reading XML elements and
 * attributes, or from CopyTo, Clone and Refine. Build then runs Setup, which installs defaults and
 * forces the Type of reference and type-id fields to "Guid". Next Populate copies every value into
 * the FieldBase and records its property info, and Validate checks the field's naming rules.
 * Serializer writes a built field back to XML, and the Designer classes hold editable copies
 * loaded from an XML tree.
 */
namespace Ragtime.Metadata
{

	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Runtime.Serialization;
	using System.ComponentModel;

    #region <Using> Using directives <Using>
    using System.Xml.Linq;
    using Ragtime;
    using Ragtime.Metadata;
    using System.Linq.Expressions;
    using Ragtime.Metadata.Dev;
    using Ragtime.Metadata.Design;
    using Microsoft.Language.Xml;
    #endregion <Using>

	#region <ExtendingClasses> Extending classes <ExtendingClasses>
	#region <FieldBase> FieldBase
	[DataContract]
	public partial class FieldBase : Item, IHasType, IFieldDev, IHasName
	{

		#region <Protected> Protected
		/// <summary>
		/// Filled by Builder.Populate, which calls Set with each simple property, and read through
		/// the indexer; Serializer checks Explicit on these entries to decide which attributes to
		/// write.
		/// </summary>
		protected PropertyInfo ΞInfo = new PropertyInfo();
		#endregion <Protected>

        #region <FieldBase> FieldBase
		/// <summary>
		/// Instances are created by Builder.Build, which passes the builder's key (its Name) and
		/// the index in the owning collection.
		/// </summary>
		protected FieldBase(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) {}
        #endregion <FieldBase>

        #region <ValueType> ValueType
		private TypeInfo ΞValueType;
		[DataMember]
		public TypeInfo ValueType
		{
			get
			{
				return ΞValueType;
			}
			protected set
			{
				ΞValueType = value;
			}
		}
        #endregion <ValueType>

        #region <Name> Name
		private string ΞName;
		[DataMember]
		public string Name
		{
			get
			{
				return ΞName;
			}
			protected set
			{
				ΞName = value;
			}
		}
        #endregion <Name>

        #region <Type> Type
		/// <summary>
		/// Stays null until set or first read; the getter can fill it from ValueType.
		/// </summary>
		private string ΞType;
		[DataMember]
		public string Type
		{
			get
			{
				// Fills the backing field from ValueType on read when nothing was set; while
				// ValueType is also null the field stays null and is retried on the next read.
				DoGetType(ref ΞType);
				return ΞType;
			}
			protected set
			{
				ΞType = value;
			}
		}
        #endregion <Type>

        #region <RefTo> RefTo
		[DataMember]
		public RefTo RefTo { get; protected set; }
        #endregion <RefTo>

        #region <LinkTo> LinkTo
		[DataMember]
		public LinkTo LinkTo { get; protected set; }
        #endregion <LinkTo>

        #region <TypeId> TypeId
		private bool ΞTypeId;
		[DataMember]
		public bool TypeId
		{
			get
			{
				return ΞTypeId;
			}
			protected set
			{
				ΞTypeId = value;
			}
		}
        #endregion <TypeId>

        #region <Doc> Doc
		[DataMember]
		public Documentation Doc { get; protected set; }
        #endregion <Doc>

        #region <Ui> Ui
		[DataMember]
		public FieldUi Ui { get; protected set; }
        #endregion <Ui>

        #region <Internal> Internal
		private bool ΞInternal;
		[DataMember]
		public bool Internal
		{
			get
			{
				return ΞInternal;
			}
			protected set
			{
				ΞInternal = value;
			}
		}
        #endregion <Internal>

        #region <Secret> Secret
		private bool ΞSecret;
		[DataMember]
		public bool Secret
		{
			get
			{
				return ΞSecret;
			}
			protected set
			{
				ΞSecret = value;
			}
		}
        #endregion <Secret>

        #region <IsReference> IsReference
		/// <summary>
		/// Reads RefTo, which Populate assigns, so this and the other RefTo/LinkTo flags need a
		/// populated field.
		/// </summary>
		[DataMember]
		public bool IsReference { get => RefTo.Assigned; }
        #endregion <IsReference>

        #region <IsStaticReference> IsStaticReference
		/// <summary>
		/// A reference is static when its RefTo is not marked IsVar, and variable otherwise;
		/// IsVarReference below is the other half.
		/// </summary>
		[DataMember]
		public bool IsStaticReference { get => RefTo.Assigned && !RefTo.IsVar; }
        #endregion <IsStaticReference>

        #region <IsVarReference> IsVarReference
		[DataMember]
		public bool IsVarReference { get => RefTo.Assigned && RefTo.IsVar; }
        #endregion <IsVarReference>

        #region <IsLink> IsLink
		[DataMember]
		public bool IsLink { get => LinkTo.Assigned; }
        #endregion <IsLink>

        #region <IsActiveLink> IsActiveLink
		[DataMember]
		public bool IsActiveLink { get => LinkTo.Active; }
        #endregion <IsActiveLink>

        #region <Id> Id
		[DataMember]
		public Guid Id { get; protected set; }
        #endregion <Id>

        #region <OwnerId> OwnerId
		/// <summary>
		/// Takes the Id of the owner that GetOwner&lt;ITableLike&gt; returns, or Guid.Empty when
		/// there is none.
		/// </summary>
		[DataMember]
		public Guid OwnerId { get => GetOwner<ITableLike>()?.Id ?? Guid.Empty; }
        #endregion <OwnerId>

        #region <ColName> ColName
		/// <summary>
		/// Reference fields drop their trailing "ref" through GetColName, so "CustomerRef" gives
		/// "Customer"; other fields use Name unchanged.
		/// </summary>
		[DataMember]
		public string ColName { get => IsReference ? GetColName(Name) : Name; }
        #endregion <ColName>

        #region <TypeIdFieldName> TypeIdFieldName
		/// <summary>
		/// Only variable references get a companion type-id column, e.g. "OwnerRef" gives
		/// "OwnerTypeId"; every other field gives null.
		/// </summary>
		public string TypeIdFieldName { get => IsVarReference ? ColName + "TypeId" : null; }
        #endregion <TypeIdFieldName>

        #region <PresentationFieldName> PresentationFieldName
		/// <summary>
		/// Built from ColName, so reference "CustomerRef" gives "CustomerPresentation" and plain
		/// "Status" gives "StatusPresentation".
		/// </summary>
		public string PresentationFieldName { get => ColName + "Presentation"; }
        #endregion <PresentationFieldName>

        #region <IsRequired> IsRequired
		[DataMember]
		public virtual bool IsRequired { get => false; }
        #endregion <IsRequired>

        #region <IsRecommended> IsRecommended
		/// <summary>
		/// Defaults to IsRequired, so a subclass that overrides only IsRequired changes both.
		/// </summary>
		[DataMember]
		public virtual bool IsRecommended { get => IsRequired; }
        #endregion <IsRecommended>

        #region <IsCalculated> IsCalculated
		[DataMember]
		public virtual bool IsCalculated { get => false; }
        #endregion <IsCalculated>

        #region <IsPresentable> IsPresentable
		private bool? _IsPresentable;
		public bool IsPresentable
		{
			// Computed once and cached; the conditions are tested left to right and stop at the
			// first true one, so ValueType is read only when the field is no reference, no TypeId
			// and no active link. Later changes to these values don't update the cached result.
			get => Utils.Cached(ref _IsPresentable, () => IsReference || TypeId || IsActiveLink || (ValueType.IsEnum && ValueType.IsMetadataItem) || ValueType.IsRefArray || (ValueType.IsArray && ValueType.ElementType.IsEnum));
		}
        #endregion <IsPresentable>

        #region <SetType> SetType
		/// <summary>
		/// Routes the interface call to the virtual DoSetType so subclasses can change how a type
		/// is taken.
		/// </summary>
		void IHasType.SetType(TypeInfo value) => DoSetType(value);
		protected virtual void DoSetType(TypeInfo value)
		{
			// First value wins: once ValueType is set, for example by Populate, later calls are
			// ignored.
			if (ValueType == null) ValueType = value;
		}
        #endregion <SetType>

        #region <HasValueType> HasValueType
		public bool HasValueType
		{
			get => ValueType != null;
		}
        #endregion <HasValueType>

        #region <SetCodeInfo> SetCodeInfo
		void IFieldDev.SetCodeInfo(Ragtime.Dev.CodeInfo.Field value) => DoSetCodeInfo(value);
		/// <summary>
		/// Applies type information from code: the field's own type first, then the RefTo and
		/// LinkTo types when given, then hands the UI part to the Ui item. Each goes through
		/// SetType, which leaves an already set ValueType unchanged.
		/// </summary>
		protected virtual void DoSetCodeInfo(Ragtime.Dev.CodeInfo.Field value)
		{
			((IHasType)this).SetType(TypeInfo.Get(value.Type));
			if (value.RefToType != null) ((IHasType)RefTo).SetType(TypeInfo.Get(value.RefToType));
			if (value.LinkToType != null) ((IHasType)LinkTo).SetType(TypeInfo.Get(value.LinkToType));
			((IFieldUiDev)Ui)?.SetCodeInfo(value?.Ui);
		}
        #endregion <SetCodeInfo>

        #region <this[propertySelector]> this[propertySelector]
		/// <summary>
		/// Looks up the recorded property info by a selector such as value[_ =&gt; _.Name];
		/// Serializer uses this to test Explicit.
		/// </summary>
		public IPropertyInfo this [Expression<Func<FieldBase, object>> propertySelector]
		{
			get => ΞInfo.Get(propertySelector);
		}
        #endregion <this[propertySelector]>

        #region <Clone> Clone
		/// <summary>
		/// Makes a new builder with BasedOn pointing back at this field and fills it through
		/// CopyTo; with no owner given, the builder has a null owner.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null) { var x = new Builder(owner); x.BasedOn = this; CopyTo(x); return x; }
        #endregion <Clone>

        #region <Clone(owner, init)> Clone(owner, init)
		/// <summary>
		/// Runs init after the copy, so init can override any copied value.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init) { var x = Clone(owner); init(x); return x; }
        #endregion <Clone(owner, init)>

        #region <CopyTo> CopyTo
		/// <summary>
		/// Simple values are assigned to the builder's properties; RefTo, LinkTo, Doc and Ui copy
		/// themselves into the matching child builders.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.ValueType.Value = ValueType;
			value.Name.Value = Name;
			value.Type.Value = Type;
			RefTo.CopyTo(value.RefTo);
			LinkTo.CopyTo(value.LinkTo);
			value.TypeId.Value = TypeId;
			Doc.CopyTo(value.Doc);
			Ui.CopyTo(value.Ui);
			value.Internal.Value = Internal;
			value.Secret.Value = Secret;
		}
        #endregion <CopyTo>

        #region <GetChildItem> GetChildItem
		/// <summary>
		/// Resolves a child item by its XML/property name; any other name gives null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case @"RefTo": return RefTo;
				case @"LinkTo": return LinkTo;
				case @"Doc": return Doc;
				case @"Ui": return Ui;
				default: return null;
			}
		}
        #endregion <GetChildItem>

        #region <GetChildCollection> GetChildCollection
		/// <summary>
		/// This item has no child collections, so every name gives null.
		/// </summary>
		protected override Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				default: return null;
			}
		}
        #endregion <GetChildCollection>

        #region <GetColName> GetColName
		/// <summary>
		/// Strips a trailing "ref" in any case only when at least one character comes before it:
		/// "CustomerRef" gives "Customer", while "Ref", "Name" and null come back unchanged.
		/// </summary>
		public static string GetColName(string name)
		{
			const string ref_end = "ref";

			if (name != null && name.Length >= ref_end.Length + 1 && name.EndsWith(ref_end, StringComparison.InvariantCultureIgnoreCase))
				return name.Substring(0, name.Length - ref_end.Length);
			else
				return name;
		}
        #endregion <GetColName>

        #region <DoGetType> DoGetType
		private void DoGetType(ref string value)
		{
			// Only fills an unset value, so an explicit Type always takes precedence over the
			// derived name.
			if (value == null)
				value = ValueType?.GetFullName(false);
		}
        #endregion <DoGetType>
	}
	#endregion <FieldBase>

	#region <FieldBase.Builder> FieldBase.Builder
	public partial class FieldBase 
	{
		/// <summary>
		/// Mutable collector for one field; Parser, CopyTo and Refine write into its properties,
		/// and Build turns it into a FieldBase once.
		/// </summary>
		public class Builder : ItemBuilder
			, IItemBuilder<Builder, FieldBase>			{

			#region <BasedOn> BasedOn
			/// <summary>
			/// Set by FieldBase.Clone to the field this builder was copied from; Builder.Clone
			/// leaves it null.
			/// </summary>
			public FieldBase BasedOn;
			#endregion <BasedOn>

			#region <Fields> Fields
			/// <summary>
			/// Caches the built field so repeated Build calls return the same instance; ΞSetUp and
			/// ΞValidated make Setup and Validate run once each.
			/// </summary>
			private FieldBase ΞResult;
			private bool ΞSetUp;
			private bool ΞValidated;
			#endregion <Fields>

			#region <GetId> GetId
			/// <summary>
			/// Makes a stable Id from the field name and the ids of its owners. It walks up the
			/// owner chain; each owner that is a table-like or metadata-object builder with a
			/// non-empty Id adds that Id, and other owners are skipped. For field "CustomerRef" in
			/// table A inside object B the text is "CustomerRef.A.B", hashed as UTF-8 with Murmur3.
			/// The same name and owners always give the same Id, and renaming the field changes it.
			/// </summary>
			private Guid GetId()
			{
				var parts = new List<string>() { Name.Value };
				var it = (ItemBuilder)this;
				while (true)
				{
					var owner = it.GetOwner();
					if (owner == null) break;
					var ownerId = owner is ITableLikeBuilder ? ((ITableLikeBuilder)owner).Id.Value
						: ((owner is IMetadataObjectBuilder) ? ((IMetadataObjectBuilder)owner).Id.Value : Guid.Empty);
					if (ownerId != Guid.Empty) parts.Add(ownerId.ToString());
					it = owner;
				}
				// The Guid constructor needs exactly 16 bytes, so the hash result is used directly
				// as the Guid's bytes.
				return new Guid(new Murmur3().ComputeHash(Utils.Join(parts, ".").AsUtf8()));
			}
			#endregion <GetId>

			#region <ValueType> ValueType
			/// <summary>
			/// Each simple value is a named Property so that Refine, CopyTo and property info can
			/// treat it on its own; the name matches the XML name.
			/// </summary>
			public Property<TypeInfo> ValueType { get; private set; } = new Property<TypeInfo>("ValueType");
			#endregion <ValueType>

			#region <Name> Name
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			#endregion <Name>

			#region <Type> Type
			public Property<string> Type { get; private set; } = new Property<string>("Type");
			#endregion <Type>

			#region <RefTo> RefTo
			public RefTo.Builder RefTo { get; private set; }
			#endregion <RefTo>

			#region <LinkTo> LinkTo
			public LinkTo.Builder LinkTo { get; private set; }
			#endregion <LinkTo>

			#region <TypeId> TypeId
			public Property<bool> TypeId { get; private set; } = new Property<bool>("TypeId");
			#endregion <TypeId>

			#region <Doc> Doc
			public Documentation.Builder Doc { get; private set; }
			#endregion <Doc>

			#region <Ui> Ui
			public FieldUi.Builder Ui { get; private set; }
			#endregion <Ui>

			#region <Internal> Internal
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			#endregion <Internal>

			#region <Secret> Secret
			public Property<bool> Secret { get; private set; } = new Property<bool>("Secret");
			#endregion <Secret>

			#region <Builder(owner)> Builder(owner)
			/// <summary>
			/// Child builders are created here with this builder as owner, so parsers and CopyTo
			/// can write into them right away.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner)
			{
				RefTo = new RefTo.Builder(this);
				LinkTo = new LinkTo.Builder(this);
				Doc = new Documentation.Builder(this);
				Ui = new FieldUi.Builder(this);
			}
			#endregion <Builder(owner)>

			#region <Builder(owner, init)> Builder(owner, init)
			/// <summary>
			/// init runs after the child builders exist, so it can set nested values such as Ui or
			/// Doc.
			/// </summary>
			public Builder(ItemBuilder owner, Action<FieldBase.Builder> init) : this(owner) { init(this); }
			#endregion <Builder(owner, init)>

			#region <GetTitle> GetTitle
			protected override string GetTitle() => "FieldBase(" + Name.Value + ")";
			#endregion <GetTitle>

			#region <GetKey> GetKey
			/// <summary>
			/// The field name is the key; Build passes it to the FieldBase constructor.
			/// </summary>
			public override string GetKey() => Name.Value;
			#endregion <GetKey>

			#region <Build> Build
			/// <summary>
			/// Order matters: Setup installs defaults and fixes Type before Populate copies values,
			/// and Validate checks the finished field. After the first call the cached field is
			/// returned and new arguments are ignored.
			/// </summary>
			public FieldBase Build(Item owner, Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					Setup();
					ΞResult = new FieldBase(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}
			#endregion <Build>

			#region <Populate> Populate
			/// <summary>
			/// Copies each simple value and records its Property in ΞInfo so explicitness is kept.
			/// Child items are built with the new field as owner, no collection and index
			/// int.MinValue. DoPopulate runs last to compute the Id from the builder chain.
			/// </summary>
			public void Populate(FieldBase result)
			{
				result.ValueType = ValueType.Value;
				result.ΞInfo.Set(ValueType);
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				result.Type = Type.Value;
				result.ΞInfo.Set(Type);
				result.RefTo = RefTo.Build(result, null, int.MinValue);
				result.LinkTo = LinkTo.Build(result, null, int.MinValue);
				result.TypeId = TypeId.Value;
				result.ΞInfo.Set(TypeId);
				result.Doc = Doc.Build(result, null, int.MinValue);
				result.Ui = Ui.Build(result, null, int.MinValue);
				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);
				result.Secret = Secret.Value;
				result.ΞInfo.Set(Secret);
				DoPopulate(result);
			}
			#endregion <Populate>

			#region <Setup> Setup
			/// <summary>
			/// Child builders are set up before this builder's own DoSetup, and the flag makes
			/// repeated calls do nothing.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;
				RefTo.Setup();
				LinkTo.Setup();
				Doc.Setup();
				Ui.Setup();
				DoSetup();
			}
			#endregion <Setup>

			#region <Validate> Validate
			public void Validate(FieldBase value)
			{
				// Runs DoValidate at most once per builder, matching the single build that Build
				// caches.
				if (ΞValidated) return;
				ΞValidated = true;
				DoValidate(value);
			}
			#endregion <Validate>

			#region <Clone> Clone
			/// <summary>
			/// Unlike FieldBase.Clone, a missing owner falls back to this builder, and BasedOn is
			/// not set.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null) { var x = new Builder(owner ?? this); CopyTo(x); return x; }
			#endregion <Clone>

			#region <CopyTo> CopyTo
			public void CopyTo(Builder to)
			{
				ValueType.CopyTo(to.ValueType);
				Name.CopyTo(to.Name);
				Type.CopyTo(to.Type);
				RefTo.CopyTo(to.RefTo);
				LinkTo.CopyTo(to.LinkTo);
				TypeId.CopyTo(to.TypeId);
				Doc.CopyTo(to.Doc);
				Ui.CopyTo(to.Ui);
				Internal.CopyTo(to.Internal);
				Secret.CopyTo(to.Secret);
			}
			#endregion <CopyTo>

			#region <Refine> Refine
			/// <summary>
			/// Merges another builder into this one property by property and child by child, in the
			/// same order as CopyTo.
			/// </summary>
			public void Refine(Builder by)
			{
				ValueType.Refine(by.ValueType);
				Name.Refine(by.Name);
				Type.Refine(by.Type);
				RefTo.Refine(by.RefTo);
				LinkTo.Refine(by.LinkTo);
				TypeId.Refine(by.TypeId);
				Doc.Refine(by.Doc);
				Ui.Refine(by.Ui);
				Internal.Refine(by.Internal);
				Secret.Refine(by.Secret);
			}
			#endregion <Refine>

			#region <DoSetup> DoSetup
			private void DoSetup()
			{
				// Installs defaults only where none exist: the caption comes from Utils.OneOf over
				// the summary and the name, the summary from the caption, and the remarks from the
				// UI description.
				if (Ui.Caption.GetDefaultValue == null) Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
				if (Doc.Summary.GetDefaultValue == null) Doc.Summary.GetDefaultValue = p => Ui.Caption.Value;
				if (Doc.Remarks.GetDefaultValue == null) Doc.Remarks.GetDefaultValue = p => Ui.Description.Value;

				// The translation turns braces into angle brackets, so "List{int}" becomes
				// "List<int>"; braces let generic types be written inside XML attributes.
				Type.Translate = (p, value) => value?.Replace('{', '<').Replace('}', '>');

				// Reference fields and type-id fields store a Guid, so their Type is forced to
				// "Guid" over any parsed value.
				if (RefTo.Assigned)
					Type.Value = "Guid";

				if (TypeId.Value)
					Type.Value = "Guid";
			}
			#endregion <DoSetup>

			#region <DoPopulate> DoPopulate
			private void DoPopulate(FieldBase value)
			{
				value.Id = GetId();
			}
			#endregion <DoPopulate>

			#region <DoValidate> DoValidate
			/// <summary>
			/// Requires a Name. A reference field's name must end in "ref" with at least one
			/// character before it, the same rule GetColName uses: "OwnerRef" passes and "Ref"
			/// fails. A link must name its target.
			/// </summary>
			private void DoValidate(FieldBase value)
			{
				MustBeAssigned(value.Name, Name);
				if (value.RefTo.Assigned)
				{
					if (value.Name.Length < 4 || !value.Name.EndsWith("ref", StringComparison.InvariantCultureIgnoreCase))
						Error("Неправильное имя поля. Имя ссылочного поля обязано заканчиваться на 'Ref'. Поле: " + Name.Value);
				}
				if (value.LinkTo.Assigned)
				{
					MustBeAssigned(value.LinkTo.Name, LinkTo.Name);
				}
			}
			#endregion <DoValidate>
		}
		#endregion <FieldBase.Builder>
	}
	#endregion <ExtendingClasses>


	#region <GeneratedCode(CS)> Generated Code (CS)
	#region <FieldBase.Collection> FieldBase.Collection
	public partial class FieldBase 
	{
		public partial class Collection : Collection<FieldBase>
		{

			#region <Collection(owner,builder)> Collection(owner, builder)
			/// <summary>
			/// Private constructor, so collections are only made through Collection.Builder.Build.
			/// </summary>
			private Collection(Item owner, Builder builder) : base(owner, builder)
			{}
			#endregion <Collection(owner,builder)>

			#region <CopyTo> CopyTo
			/// <summary>
			/// Clones each field into a new builder owned by the target builder's owner and adds
			/// it, so the copies sit beside the collection rather than inside it.
			/// </summary>
			public void CopyTo(Builder value)
			{
				var b = value.GetOwner();
				foreach (var item in this)
					value.Add(item.Clone(b));
			}
			#endregion <CopyTo>

			#region <Builder> Builder
			public class Builder : CollectionBuilder<FieldBase.Builder, FieldBase>
			{

				#region <IsUnique> IsUnique
				/// <summary>
				/// Marks this collection as unique.
				/// </summary>
				public override bool IsUnique { get => true; }
				#endregion <IsUnique>

				#region <Builder(owner, name)> Builder(owner, name)
				public Builder(ItemBuilder owner, string name) : base(owner, name) {}
				#endregion <Builder(owner, name)>

				#region <Setup> Setup
				public override void Setup()
				{
					base.Setup();
				}
				#endregion <Setup>

				#region <Validate> Validate
				public override void Validate(Collection<FieldBase> value)
				{
					base.Validate(value);
				}
				#endregion <Validate>

				#region <Build> Build
				/// <summary>
				/// Hands this builder to the collection constructor, which builds the items.
				/// </summary>
				public Collection Build(Item owner) { return new Collection(owner, this); }
				#endregion <Build>
			}
			#endregion <Builder>
		}
		#endregion <FieldBase.Collection>
	}
	#endregion <Generated Code (CS)>


	#region <FieldBase.Parser> FieldBase.Parser
	public partial class FieldBase
	{
		/// <summary>
		/// Reads XML into a Builder; simple values go straight into properties and nested items go
		/// to the child parsers, which share the child builders.
		/// </summary>
		public class Parser : Parser<Builder>
		{

			#region <Parser> Parser
			public Parser() : this(target: null, owner: null) { }

			/// <summary>
			/// With no target a new Builder is made under the given owner, so the parameterless
			/// form gives a builder with no owner.
			/// </summary>
			public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
			{ }
			#endregion <Parser>

			#region <ParseElement> ParseElement
			/// <summary>
			/// Child element names are compared in the namespace of the parent element. Returning
			/// false for an unknown name lets the base parser handle or report it.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Name")
				{
					_Target.Name.Value = e.Value;
					return true;
				}
				else
				if (e.Name == ns + "Type")
				{
					_Target.Type.Value = e.Value;
					return true;
				}
				else
				if (e.Name == ns + "RefTo")
				{
					new RefTo.Parser(_Target.RefTo, _Target).Parse(e);
					return true;
				}
				else
				if (e.Name == ns + "LinkTo")
				{
					new LinkTo.Parser(_Target.LinkTo, _Target).Parse(e);
					return true;
				}
				else
				if (e.Name == ns + "TypeId")
				{
					_Target.TypeId.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).Parse(e);
					return true;
				}
				else
				if (e.Name == ns + "Ui")
				{
					new FieldUi.Parser(_Target.Ui, _Target).Parse(e);
					return true;
				}
				else
				if (e.Name == ns + "Internal")
				{
					_Target.Internal.Value = ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == ns + "Secret")
				{
					_Target.Secret.Value = ParseBool(e.Value);
					return true;
				}
				else
					return false;
			}
			#endregion <ParseElement>

			#region <ParseAttribute> ParseAttribute
			/// <summary>
			/// A dotted name is split at its first dot: "Ui.Caption" gives name "Ui" and key
			/// "Caption", and the key goes to FieldUi's parser. Simple properties reject any key,
			/// and a null name throws.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string key = null;
				var i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					key = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
					key = null;

				if (name == null) throw new ArgumentException("name");
		
				if (name == "Name")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				else
				if (name == "Type")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Type.Value = value;
					return true;
				}
				else
				if (name == "RefTo")
				{
					new RefTo.Parser(_Target.RefTo, _Target).ParseAttribute(key, value);
					return true;
				}
				else
				if (name == "LinkTo")
				{
					new LinkTo.Parser(_Target.LinkTo, _Target).ParseAttribute(key, value);
					return true;
				}
				else
				if (name == "TypeId")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.TypeId.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(key, value);
					return true;
				}
				else
				if (name == "Ui")
				{
					new FieldUi.Parser(_Target.Ui, _Target).ParseAttribute(key, value);
					return true;
				}
				else
				if (name == "Internal")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
					return true;
				}
				else
				if (name == "Secret")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Secret.Value = ParseBool(value);
					return true;
				}
				else
					return false;
			}
			#endregion <ParseAttribute>
		}
		#endregion <FieldBase.Parser>
	}


	#region <FieldBase.Serializer> FieldBase.Serializer
	public partial class FieldBase 
	{
		/// <summary>
		/// Writes a built field as one XML element shaped like the input Parser reads.
		/// </summary>
		public class Serializer : ISerializer<FieldBase>
		{

			#region <Serialize> Serialize
			public void Serialize(string name, FieldBase value, XmlWriter w)
			{
				// XmlWriter needs attributes before any child content, so attributes are written
				// before elements.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}
			#endregion <Serialize>

			#region <SerializeAttributes> SerializeAttributes
			/// <summary>
			/// Only values marked Explicit in the property info are written, so defaults and
			/// derived values such as a Type filled from ValueType are left out. Booleans are
			/// written with XmlConvert as "true" or "false".
			/// </summary>
			protected void SerializeAttributes(FieldBase value, XmlWriter w)
			{
				if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if (value[_ => _.Type].Explicit) w.WriteAttributeString("Type", value.Type);
				if (value[_ => _.TypeId].Explicit) w.WriteAttributeString("TypeId", XmlConvert.ToString(value.TypeId));
				if (value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				if (value[_ => _.Secret].Explicit) w.WriteAttributeString("Secret", XmlConvert.ToString(value.Secret));
			}
			#endregion <SerializeAttributes>

			#region <SerializeElements> SerializeElements
			/// <summary>
			/// Child items are always handed to their serializers as elements, whatever their
			/// contents.
			/// </summary>
			protected void SerializeElements(FieldBase value, XmlWriter w)
			{
				new RefTo.Serializer().Serialize("RefTo", value.RefTo, w);
				new LinkTo.Serializer().Serialize("LinkTo", value.LinkTo, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new FieldUi.Serializer().Serialize("Ui", value.Ui, w);
			}
			#endregion <SerializeElements>
		}
		#endregion <FieldBase.Serializer>
	}


	#region <FieldBase.Designer> FieldBase.Designer
	public partial class FieldBase 
	{
		public partial class Designer : DesignerBase
		{

			#region <Designer> Designer
			public Designer() : this(caption: null)
            { }
			#endregion <Designer>

			#region <Fields> Fields
			/// <summary>
			/// Child designers are created with their element names and added to _Children by the
			/// constructor.
			/// </summary>
			private RefTo.Designer ΞRefTo = new RefTo.Designer("RefTo");
			private LinkTo.Designer ΞLinkTo = new LinkTo.Designer("LinkTo");
			private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			private FieldUi.Designer ΞUi = new FieldUi.Designer("Ui");
			#endregion <Fields>

			#region <Designer$string> Designer
			public Designer(string caption)
			{
				_Caption = caption;
				_Children.Add(ΞRefTo);
				_Children.Add(ΞLinkTo);
				_Children.Add(ΞDoc);
				_Children.Add(ΞUi);
			}
			#endregion <Designer$string>

			#region <GetIcon> GetIcon
			static Guid ΞIconId = Guid.Parse("0d39f41f-4492-4485-aeb9-9f0c2b7c757b");
			/// <summary>
			/// The icon pairs a fixed id with a base64 image that is decoded only when the delegate
			/// runs.
			/// </summary>
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String(@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAOUlEQVR4Xu2TMQoAIBRCPZv3v8uvxbV2IQpcGr7w1jeIwiNp3YDHBSRPvAtGTedfQd5BC3oH6RtzNsBtiO+m0l4HAAAAAElFTkSuQmCC"));
			#endregion <GetIcon>

			#region <GetCaption> GetCaption
			/// <summary>
			/// Uses Name when set, otherwise the type name as caption.
			/// </summary>
			protected override string GetCaption() => Name?.ToString() ?? "FieldBase";
			#endregion <GetCaption>

			#region <Name> Name
			[Browsable(true), Description("Имя")]
			public string Name { get; set; }
			#endregion <Name>

			#region <Type> Type
			[Browsable(true), Description("C# - тип")]
			public string Type { get; set; }
			#endregion <Type>

			#region <TypeId> TypeId
			[Browsable(true), Description("Это поле содержит id типа метаданных?")]
			public bool TypeId { get; set; }
			#endregion <TypeId>

			#region <Internal> Internal
			[Browsable(true), Description("Internal-поля не публикуются на клиента, всегда остаются на сервере")]
			public bool Internal { get; set; }
			#endregion <Internal>

			#region <Secret> Secret
			[Browsable(true), Description("Секретные поля никогда не должны покидать систему")]
			public bool Secret { get; set; }
			#endregion <Secret>

			#region <LoadElement> LoadElement
			/// <summary>
			/// Same element mapping as Parser.ParseElement, but the names are matched as plain
			/// strings, and nested elements load into the child designers.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				else
				if (e.Name == "Type")
				{
					Type = e.Value;
					return true;
				}
				else
				if (e.Name == "RefTo")
				{
					ΞRefTo.Load(e);
					return true;
				}
				else
				if (e.Name == "LinkTo")
				{
					ΞLinkTo.Load(e);
					return true;
				}
				else
				if (e.Name == "TypeId")
				{
					TypeId = Parser.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				else
				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				else
				if (e.Name == "Internal")
				{
					Internal = Parser.ParseBool(e.Value);
					return true;
				}
				else
				if (e.Name == "Secret")
				{
					Secret = Parser.ParseBool(e.Value);
					return true;
				}
				else
					return false;
			}
			#endregion <LoadElement>

			#region <LoadAttribute> LoadAttribute
			/// <summary>
			/// Splits dotted names the same way as Parser.ParseAttribute and sends the key to the
			/// child designer; simple properties reject a key.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string key = null;
				var i = name?.IndexOf('.') ?? -1;
				if (i >= 0)
				{
					key = name.Substring(i + 1);
					name = name.Substring(0, i);
				}
				else
					key = null;

				if (name == null) throw new ArgumentException("name");
		
				if (name == "Name")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				else
				if (name == "Type")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					Type = value;
					return true;
				}
				else
				if (name == "RefTo")
				{
					ΞRefTo.LoadAttribute(key, value);
					return true;
				}
				else
				if (name == "LinkTo")
				{
					ΞLinkTo.LoadAttribute(key, value);
					return true;
				}
				else
				if (name == "TypeId")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					TypeId = Parser.ParseBool(value);
					return true;
				}
				else
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(key, value);
					return true;
				}
				else
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(key, value);
					return true;
				}
				else
				if (name == "Internal")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
					return true;
				}
				else
				if (name == "Secret")
				{
					if (key != null) throw new ArgumentException("Bad name: {0}", name);
					Secret = Parser.ParseBool(value);
					return true;
				}
				else
					return false;
			}
			#endregion <LoadAttribute>
		}
		#endregion <FieldBase.Designer>
	}


	#region <FieldBase.CollectionDesigner> FieldBase.CollectionDesigner
	public partial class FieldBase 
	{
		public partial class CollectionDesigner : CollectionDesignerBase<Designer>
		{

			#region <CollectionDesigner> CollectionDesigner
			public CollectionDesigner() : this(caption: null)
            { }
			#endregion <CollectionDesigner>

			#region <CollectionDesigner$string> CollectionDesigner
			public CollectionDesigner(string caption)
			{
				_Caption = caption;
			}
			#endregion <CollectionDesigner$string>

			#region <GetIcon> GetIcon
			/// <summary>
			/// Uses its own icon id, with the same embedded image as the single-field designer.
			/// </summary>
			static Guid ΞIconId = Guid.Parse("257b2c2f-e8fe-41b9-8009-85ebf395d4da");
			protected override Ragtime.Metadata.Design.Icon GetIcon() => new Icon(ΞIconId, () => Convert.FromBase64String(@"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAOUlEQVR4Xu2TMQoAIBRCPZv3v8uvxbV2IQpcGr7w1jeIwiNp3YDHBSRPvAtGTedfQd5BC3oH6RtzNsBtiO+m0l4HAAAAAElFTkSuQmCC"));
			#endregion <GetIcon>
		}
		#endregion <FieldBase.CollectionDesigner>
	}
}
