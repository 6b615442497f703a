/*
 * Holds a report's metadata in several forms that share one property set: the built Report, its
 * mutable Builder, a Parser that fills a Builder from XML, a Serializer that writes a Report back
 * to XML, and a Designer with editable copies for component-model property editing. Data goes from
 * XML through Parser into Report.Builder, whose Build runs Setup for defaults, Populate to copy
 * values and record them in ΞInfo, and Validate, then keeps the result. Report.Clone and CopyTo go
 * the other way, turning a built Report back into a Builder. The Serializer reads ΞInfo, so only
 * properties reported as Explicit become attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;

namespace Ragtime.Metadata
{
	#region Report
	/// <summary>
	/// Report
	/// </summary>
	[DataContract]
	public class Report: Item, IMetadataObject, IMetadataObjectBase, IHasType, IHasId, IHasName, IHasParameters
	{
		#region IEnumerable<FieldBase> GetFields(bool base, bool children, bool aux)

        /// <summary>
        /// Поля отчета по параметрам.
        /// </summary>
		public IEnumerable<FieldBase> GetFields(bool @base, bool children, bool aux)
		{
			// With aux set, the report's own Parameters come first; records are always asked with
			// aux false, so their auxiliary fields never appear here.
			if (aux)
			{
				foreach (var field in Parameters)
					yield return field;
			}
			// Being an iterator, the body runs only when the sequence is enumerated, so Parameters
			// and Records are read then, not when GetFields is called.
			foreach (var item in Records)
			{
				foreach (var field in item.GetFields(@base, children, false))
					yield return field;
			}
		}

		#endregion

        /// <summary>
        /// Backing field handed by reference to Utils.Cached for AllParameters; null until the
        /// first read.
        /// </summary>
        private Parameter.Collection _AllParameters = null;

        /// <summary>
        /// Merges parameters by name: the ports of all data sources first, then the report's own
        /// Parameters. A later entry replaces an earlier one with the same Name, so if a port and
        /// the report both define "From", the report's "From" wins; if two data sources define it,
        /// the later data source wins.
        /// </summary>
        public Parameter.Collection AllParameters => Utils.Cached(ref _AllParameters, () =>
        {
            var all = new Dictionary<string, Parameter>();

            foreach (var ds in this.DataSources)
            {
                var port = ds.DataPort;
                foreach (var param in port.Parameters)
                {
                    all[param.Name] = param;
                }
            }
            foreach (var param in this.Parameters)
            {
                all[param.Name] = param;
            }

            // The merged items are cloned with no owner into a fresh builder and built with this
            // report as owner, so the result is a new collection rather than one of the existing
            // ones.
            var builder = new Parameter.Collection.Builder(null, "Parameters");

            foreach (var item in all.Values)
            {
                builder.Add(item.Clone(null));
            }

            return builder.Build(this);
        });

        /// <summary>
        /// Per-property records filled by Builder.Populate with the builder property that supplied
        /// each value; the indexer and the Serializer read it back.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

		#region Constructor (for Builder.Build only)
		/// <summary>
		/// Reached through Builder.Build, which fills the properties with Populate right after
		/// construction.
		/// </summary>
		protected Report(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
			: base(owner, collection, key, index)
		{
		}
		#endregion

		#region IMetadataObject

        string IMetadataObjectBase.FileName { get; set; }

		string IMetadataObjectBase.MetadataTypeName => this.GetType().Name;
		string IMetadataObject.NameRu => this.Name;


		/// <summary>
		/// With a metadata owner the name is nested under the owner's FullName; otherwise it is
		/// Namespace, then Class when assigned, then Name, the same shape the builder computes.
		/// </summary>
		[DataMember]
		public string FullName => GetOwner() is IMetadataObject owner
			? owner.FullName + "." + this.Name
			: this.Namespace + this.Class.IfAssigned("." + this.Class, "") + "." + this.Name
		;

		/// <summary>
		/// Uses "+" after the owner's EntityType or after Class, as .NET writes nested type names:
		/// Namespace "Sales", Class "Monthly", Name "Totals" gives "Sales.Monthly+Totals"; with no
		/// Class it gives "Sales.Totals".
		/// </summary>
		public string EntityTypeName => GetOwner() is IMetadataObject owner
			? owner.EntityType + "+" + this.Name
			: this.Namespace + this.Class.IfAssigned("." + this.Class + "+", ".") + this.Name
		;

		/// <summary>
		/// Cached XML form; Builder's IMetadataObjectBuilder.Build may preset it with the source
		/// element's bytes.
		/// </summary>
		private byte[] ΞAsXmlBytes;
		byte[] IMetadataObject.AsXmlBytes
		{
			get
			{
				// Serializes only on first access when no bytes were supplied; later calls return
				// the same array even if the report was built from different XML text.
				if (ΞAsXmlBytes == null)
					ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
				return ΞAsXmlBytes;
			}
		}

		IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;

		IMetadataUi IMetadataObject.Ui => this.Ui;

		IMetadataUiBase IMetadataObjectBase.Ui => this.Ui;


		IDocumentation IMetadataObject.Doc => this.Doc;

		IDocumentationBase IMetadataObjectBase.Doc => this.Doc;


		MetadataHeader IMetadataObject.GetHeader()
		{
			return MetadataHeader.Create(this);
		}


		public bool Draft => MetadataObject.IsDraft(this);

		public bool HasClass => Ragtime.Utils.IsNotNullOrEmpty(this.Class);


	    private Type ΞEntityType;
	    public Type EntityType
	    {
	        get
	        {
	            // EntityType has no default: reading it before IHasType.SetType has been called
	            // throws an OperationError naming this item's path.
	            OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");

	            return ΞEntityType;
	        }
	    }
	    void IHasType.SetType(TypeInfo value)
	    {
	        // Only the Type part of the TypeInfo is kept.
	        ΞEntityType = value.Type;
	    }
	    #endregion

		#region Id: Guid
		/// <summary>
		/// The scalar properties below have protected setters; Builder.Populate assigns each of
		/// them once while building, and nothing in this class changes them afterwards.
		/// </summary>
		private Guid ΞId;

		[DataMember]
		public Guid Id
		{
			get { return this.ΞId; }
			protected set { this.ΞId = value; }
		}


		#endregion

		#region DbName: String
		private string ΞDbName;

		[DataMember]
		public string DbName
		{
			get { return this.ΞDbName; }
			protected set { this.ΞDbName = value; }
		}


		#endregion

		#region Namespace: String
		private string ΞNamespace;

		[DataMember]
		public string Namespace
		{
			get { return this.ΞNamespace; }
			protected set { this.ΞNamespace = value; }
		}


		#endregion

		#region Class: String(32)
		private string ΞClass;

		[DataMember]
		public string Class
		{
			get { return this.ΞClass; }
			protected set { this.ΞClass = value; }
		}


		#endregion

		#region Name: String(64)
		private string ΞName;

		[DataMember]
		public string Name
		{
			get { return this.ΞName; }
			protected set { this.ΞName = value; }
		}


		#endregion

		#region NamePlural: String(64)
		private string ΞNamePlural;

		[DataMember]
		public string NamePlural
		{
			get { return this.ΞNamePlural; }
			protected set { this.ΞNamePlural = value; }
		}


		#endregion

		#region Group: String(96)
		private string ΞGroup;

		[DataMember]
		public string Group
		{
			get { return this.ΞGroup; }
			protected set { this.ΞGroup = value; }
		}


		#endregion

		#region Ui: Ui
		[DataMember]
		public ReportUi Ui
		{
			get;
			protected set;
		}


		#endregion

		#region Description: String(128)
		private string ΞDescription;

		[DataMember]
		public string Description
		{
			get { return this.ΞDescription; }
			protected set { this.ΞDescription = value; }
		}


		#endregion

		#region Doc: Documentation
		[DataMember]
		public Documentation Doc
		{
			get;
			protected set;
		}


		#endregion

		#region Internal: Boolean
		private bool ΞInternal;

		[DataMember]
		public bool Internal
		{
			get { return this.ΞInternal; }
			protected set { this.ΞInternal = value; }
		}


		#endregion

		#region Parameters: Parameter[]
		/// <summary>
		/// The three collections have private setters and are set only by Builder.Populate, each
		/// built with this report as owner.
		/// </summary>
		[DataMember]
		public Parameter.Collection Parameters
		{
			get;
			private set;
		}


		#endregion

		#region Records: DataClass[]
		[DataMember]
		public DataClass.Collection Records
		{
			get;
			private set;
		}


		#endregion

		#region DataSources: DataSource[]
		[DataMember]
		public DataSource.Collection DataSources
		{
			get;
			private set;
		}


		#endregion

		#region this[]
		/// <summary>
		/// Looks up the property record by a lambda such as _ =&gt; _.Name; the Serializer uses it
		/// to test Explicit before writing an attribute.
		/// </summary>
		public IPropertyInfo this[Expression<Func<Report, object>> propertySelector]
		{
			get { return ΞInfo.Get(propertySelector); }
		}
		#endregion

		#region Clone
		/// <summary>
		/// Goes back from a built report to an editable builder: BasedOn points at this report and
		/// every property and child is copied in.
		/// </summary>
		public Builder Clone(ItemBuilder owner = null)
		{
			var builder = new Builder(owner);
			builder.BasedOn = this;
			CopyTo(builder);
			return builder;
		}
		/// <summary>
		/// Same as Clone, then lets init adjust the copy before it is returned.
		/// </summary>
		public Builder Clone(ItemBuilder owner, Action<Builder> init)
		{
			var value = Clone(owner);
			init(value);
			return value;
		}
		/// <summary>
		/// Copies the report's final values, so a NamePlural that came from the default ("Order"
		/// becomes "Orders") reaches the builder as the value "Orders". Ui, Doc and the collections
		/// copy themselves into the builder's matching child builders.
		/// </summary>
		public void CopyTo(Builder value)
		{
			value.Id.Value = this.Id;
			value.DbName.Value = this.DbName;
			value.Namespace.Value = this.Namespace;
			value.Class.Value = this.Class;
			value.Name.Value = this.Name;
			value.NamePlural.Value = this.NamePlural;
			value.Group.Value = this.Group;
			this.Ui.CopyTo(value.Ui);
			value.Description.Value = this.Description;
			this.Doc.CopyTo(value.Doc);
			value.Internal.Value = this.Internal;
			this.Parameters.CopyTo(value.Parameters);
			this.Records.CopyTo(value.Records);
			this.DataSources.CopyTo(value.DataSources);
		}
		#endregion

		#region Children
		/// <summary>
		/// Resolves a single child by its member name; any name other than "Ui" or "Doc" gives
		/// null.
		/// </summary>
		protected override Item GetChildItem(string name)
		{
			switch (name)
			{
				case "Ui":
					return this.Ui;
				case "Doc":
					return this.Doc;
				default:
					return null;
			}
		}

		/// <summary>
		/// Resolves a child collection by its member name; unknown names give null.
		/// </summary>
		protected override Ragtime.Metadata.Collection GetChildCollection(string name)
		{
			switch (name)
			{
				case "Parameters":
					return this.Parameters;
				case "Records":
					return this.Records;
				case "DataSources":
					return this.DataSources;
				default:
					return null;
			}
		}
		#endregion

		#region Builder: ItemBuilder
		/// <summary>
		/// Mutable form of a Report. Property fields are initialized before the constructor body,
		/// and child builders are created in the constructor with this builder as owner.
		/// </summary>
		public class Builder: ItemBuilder, IItemBuilder<Builder, Report>, IMetadataObjectBuilder, IBuilder
		{
			/// <summary>
			/// Set by Report.Clone; Builder.Clone does not copy it.
			/// </summary>
			public Report BasedOn;

			public Builder(ItemBuilder owner)
				: base(owner)
			{
				Ui = new ReportUi.Builder(this);
				Doc = new Documentation.Builder(this);
				Parameters = new Parameter.Collection.Builder(this, "Parameters");
				Records = new DataClass.Collection.Builder(this, "Records");
				DataSources = new DataSource.Collection.Builder(this, "DataSources");
			}
			/// <summary>
			/// init runs after every child builder exists, so it may set Ui, Doc or collection
			/// contents directly.
			/// </summary>
			public Builder(ItemBuilder owner, Action<Builder> init)
				: this(owner)
			{
				init(this);
			}

			#region Id: Guid
			public Property<Guid> Id { get; private set; } = new Property<Guid>("Id");
			#endregion

			#region DbName: String
			public Property<string> DbName { get; private set; } = new Property<string>("DbName");
			#endregion

			#region Namespace: String
			public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
			#endregion

			#region Class: String(32)
			public Property<string> Class { get; private set; } = new Property<string>("Class");
			#endregion

			#region Name: String(64)
			public Property<string> Name { get; private set; } = new Property<string>("Name");
			#endregion

			#region NamePlural: String(64)
			public Property<string> NamePlural { get; private set; } = new Property<string>("NamePlural");
			#endregion

			#region Group: String(96)
			public Property<string> Group { get; private set; } = new Property<string>("Group");
			#endregion

			#region Ui: Ui
			public ReportUi.Builder Ui { get; private set; }
			#endregion

			#region Description: String(128)
			public Property<string> Description { get; private set; } = new Property<string>("Description");
			#endregion

			#region Doc: Documentation
			public Documentation.Builder Doc { get; private set; }
			#endregion

			#region Internal: Boolean
			public Property<bool> Internal { get; private set; } = new Property<bool>("Internal");
			#endregion

			#region Parameters: Parameter[]
			public Parameter.Collection.Builder Parameters { get; private set; }
			#endregion

			#region Records: DataClass[]
			public DataClass.Collection.Builder Records { get; private set; }
			#endregion

			#region DataSources: DataSource[]
			public DataSource.Collection.Builder DataSources { get; private set; }
			#endregion

			protected override string GetTitle() { return "Report(" + Name.Value + ")"; }
			/// <summary>
			/// The Name value is the key passed to the Report constructor in Build.
			/// </summary>
			public override string GetKey() { return Name.Value; }

			/// <summary>
			/// Builds at most once: the first call creates the report and later calls return that
			/// same instance, whatever owner, collection and index they pass.
			/// </summary>
			public Report Build(Item owner, Ragtime.Metadata.Collection collection, int index)
			{
				if (ΞResult == null)
				{
					// Setup must come before Populate because it installs the defaults that
					// Populate reads through .Value, and Validate comes last because it checks the
					// populated values.
					Setup();
					ΞResult = new Report(owner, collection, GetKey(), index);
					ΞResult._Position = this._Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}
			IMetadataObject IMetadataObjectBuilder.Build(XElement source)
			{
                // A top-level report has no owner or collection; int.MinValue is passed as its
                // index.
                var result = this.Build(null, null, int.MinValue);
                if (source != null)
                {
                    // Keeping the source bytes lets AsXmlBytes return the original XML instead of
                    // serializing the built report.
                    result.ΞAsXmlBytes = source.SaveToBytes();
                }
                return result;
			}

            /// <summary>
            /// Forwards to the IMetadataObjectBuilder.Build implementation above.
            /// </summary>
            IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

	        private Report ΞResult;

			/// <summary>
			/// Each scalar is copied and its builder property is recorded in ΞInfo so the
			/// Serializer can later ask whether it was Explicit.
			/// </summary>
			public void Populate(Report result)
			{
				result.Id = this.Id.Value;
				result.ΞInfo.Set(Id);

                result.DbName= this.DbName.Value;
				result.ΞInfo.Set(DbName);

                result.Namespace = this.Namespace.Value;
				result.ΞInfo.Set(Namespace);

                result.Class = this.Class.Value;
				result.ΞInfo.Set(Class);

                result.Name = this.Name.Value;
				result.ΞInfo.Set(Name);

                result.NamePlural = this.NamePlural.Value;
				result.ΞInfo.Set(NamePlural);

                result.Group = this.Group.Value;
				result.ΞInfo.Set(Group);

                // Ui and Doc are built with the new report as owner but get no ΞInfo record and
                // are always serialized.
                result.Ui = this.Ui.Build(result, null, int.MinValue);

                result.Description = this.Description.Value;
				result.ΞInfo.Set(Description);

                result.Doc = this.Doc.Build(result, null, int.MinValue);

                result.Internal = this.Internal.Value;
				result.ΞInfo.Set(Internal);

                result.Parameters = this.Parameters.Build(result);
                result.Records = this.Records.Build(result);
                result.DataSources = this.DataSources.Build(result);
			}

			/// <summary>
			/// Runs once per builder because of ΞSetUp: children are set up first, then the
			/// defaults for this report are installed.
			/// </summary>
			public void Setup()
			{
				if (ΞSetUp) return;
				ΞSetUp = true;

				Ui.Setup();
				Doc.Setup();
				Parameters.Setup();
				Records.Setup();
				DataSources.Setup();
				// The lambda reads Name.Value when the default is requested, not when Setup runs,
				// so Name "Order" with no NamePlural gives "Orders".
				this.NamePlural.GetDefaultValue = p => $"{Name.Value}s";
				// With no Caption given, Utils.OneOf picks between the Doc summary and the Name.
				this.Ui.Caption.GetDefaultValue = p => Utils.OneOf(Doc.Summary.Value, Name.Value);
				// DbName is the only default here that is a fixed value rather than a lambda.
				this.DbName.DefaultValue = "Main";
				// CaptionPlural falls back to the Caption value, which may itself be a default.
				this.Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;
			}

            private bool ΞSetUp = false;

			/// <summary>
			/// Checks once per builder: Name, NamePlural and Namespace are required, and Name and
			/// NamePlural must differ.
			/// </summary>
			public void Validate(Report value)
			{
				if (ΞValidated) return;
				ΞValidated = true;
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				// A default NamePlural always gets an extra "s", so this fails only when
				// NamePlural is set explicitly to the same text as Name, for example both "Data".
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
			}

            private bool ΞValidated = false;

			#region Clone
			/// <summary>
			/// Without an owner the copy is owned by this builder itself, unlike Report.Clone which
			/// leaves a null owner as is.
			/// </summary>
			public Builder Clone(ItemBuilder owner = null)
			{
				var builder = new Builder(owner ?? this);
				CopyTo(builder);
				return builder;
			}
			/// <summary>
			/// Copies builder to builder, property by property and child by child.
			/// </summary>
			public void CopyTo(Builder to)
			{
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NamePlural.CopyTo(to.NamePlural);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Description.CopyTo(to.Description);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Parameters.CopyTo(to.Parameters);
				Records.CopyTo(to.Records);
				DataSources.CopyTo(to.DataSources);
			}
			#endregion
			#region Refine
			/// <summary>
			/// Pairs each property and child builder with its counterpart in by; how each pair is
			/// refined is decided by that property or child builder.
			/// </summary>
			public void Refine(Builder by)
			{
				Id.Refine(by.Id);
				DbName.Refine(by.DbName);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				NamePlural.Refine(by.NamePlural);
				Group.Refine(by.Group);
				Ui.Refine(by.Ui);
				Description.Refine(by.Description);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				Parameters.Refine(by.Parameters);
				Records.Refine(by.Records);
				DataSources.Refine(by.DataSources);
			}
			#endregion

            #region IMetadataObject imlpementation
            /// <summary>
            /// Namespace "Sales", Class "Monthly", Name "Totals" gives "Sales.Monthly.Totals"; with
            /// an empty Class it gives "Sales.Totals"; inside a metadata owner it is the owner's
            /// FullName plus "." and Name.
            /// </summary>
            string IMetadataObjectBuilder.FullName => GetOwner() is IMetadataObjectBuilder owner
	            ? owner.FullName + "." + this.Name.Value
	            : this.Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(this.Class.Value) ? "." + this.Class.Value : "") + "." + this.Name.Value
	            ;

	        IMetadataUiBuilder IMetadataObjectBuilder.Ui => this.Ui;

            #endregion
        }
		#endregion

        #region Report.Collection

        public class Collection : Ragtime.Metadata.Collection<Report>
		{
			/// <summary>
			/// Private, so collections are made only through Collection.Builder.Build.
			/// </summary>
			private Collection(Item owner, Collection.Builder builder)
				: base(owner, builder)
			{
			}

			#region Clone
			/// <summary>
			/// Each report is cloned with the owner of the target builder, not with the builder
			/// itself.
			/// </summary>
			public void CopyTo(Collection.Builder value)
			{
				var owner = value.GetOwner();
				foreach (var item in this)
					value.Add(item.Clone(owner));
			}
			#endregion

			#region Builder : CollectionBuilder<Builder, Report>
			public class Builder : CollectionBuilder<Report.Builder, Report>
			{
				public Builder(ItemBuilder owner, string name) : base(owner, name) { }

				public override void Setup()
				{
					base.Setup();
				}
	            public override void Validate(Ragtime.Metadata.Collection<Report> value)
	            {
	                base.Validate(value);
	            }
	            /// <summary>
	            /// Creates a new collection on every call, unlike Report.Builder.Build which keeps
	            /// its first result.
	            /// </summary>
	            public Collection Build(Item owner)
				{
	                return new Collection(owner, this);
	            }

	        }
			#endregion
		}
		#endregion

		#region Parser
		public class Parser : Parser<Report.Builder>
		{
			public Parser()
				: this(null, null)
			{ }
			/// <summary>
			/// With no target a new builder is created for the given owner; all parsed values land
			/// in that builder.
			/// </summary>
			public Parser(Report.Builder target, ItemBuilder owner)
				: base(target ?? new Report.Builder(owner))
			{ }

			/// <summary>
			/// Returns false for an element it does not recognize, leaving it to the base parser.
			/// </summary>
			public override bool ParseElement(XElement value, XElement e)
			{
				// Children are matched in the namespace of the element being parsed, so a child
				// element in another namespace is not recognized.
				XNamespace xmlns = value.Name.Namespace;
				if (e.Name == xmlns + "Id")
				{
					this._Target.Id.Value = ParseGuid(e.Value);
				}
				else
				if (e.Name == xmlns + "DbName")
				{
					this._Target.DbName.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Namespace")
				{
					this._Target.Namespace.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Class")
				{
					this._Target.Class.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Name")
				{
					this._Target.Name.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "NamePlural")
				{
					this._Target.NamePlural.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Group")
				{
					this._Target.Group.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Ui")
				{
					// Ui and Doc are parsed into the builder's existing child builders rather than
					// replacing them.
					new ReportUi.Parser(this._Target.Ui, this._Target).Parse(e);
				}
				else
				if (e.Name == xmlns + "Description")
				{
					this._Target.Description.Value = e.Value;
				}
				else
				if (e.Name == xmlns + "Doc")
				{
					new Documentation.Parser(this._Target.Doc, this._Target).Parse(e);
				}
				else
				if (e.Name == xmlns + "Internal")
				{
					this._Target.Internal.Value = ParseBool(e.Value);
				}
				else
				if (e.Name == xmlns + "Parameter")
				{
					// Collection items use singular element names; each Parameter, DataClass or
					// DataSource element adds one item, parsed with the report builder as owner.
					this._Target.Parameters.Add(new Parameter.Parser(null, this._Target).Parse(e));
				}
				else
				if (e.Name == xmlns + "DataClass")
				{
					this._Target.Records.Add(new DataClass.Parser(null, this._Target).Parse(e));
				}
				else
				if (e.Name == xmlns + "DataSource")
				{
					this._Target.DataSources.Add(new DataSource.Parser(null, this._Target).Parse(e));
				}
				else
					return false;
				return true;
			}

			/// <summary>
			/// A dotted name is split at the first dot: "Ui.Caption" becomes name "Ui" with suffix
			/// "Caption" for the Ui parser. Scalar properties reject any suffix, collections cannot
			/// be set from attributes, and unknown names return false.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string suffix = null;
				var iDot = name?.IndexOf('.') ?? -1;
				if (iDot >= 0)
				{
					suffix = name.Substring(iDot + 1);
					name = name.Substring(0, iDot);
				}
				else suffix = null;
				// A null name leaves iDot at -1 and reaches this check with name still null, so it
				// throws.
				if (name == null) throw new ArgumentException("name");

				if (name == "Id")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Id.Value = ParseGuid(value);
				}
				else
				if (name == "DbName")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.DbName.Value = value;
				}
				else
				if (name == "Namespace")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Namespace.Value = value;
				}
				else
				if (name == "Class")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Class.Value = value;
				}
				else
				if (name == "Name")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Name.Value = value;
				}
				else
				if (name == "NamePlural")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.NamePlural.Value = value;
				}
				else
				if (name == "Group")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Group.Value = value;
				}
				else
				if (name == "Ui")
				{
					new ReportUi.Parser(this._Target.Ui, this._Target).ParseAttribute(suffix, value);
				}
				else
				if (name == "Description")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Description.Value = value;
				}
				else
				if (name == "Doc")
				{
					new Documentation.Parser(this._Target.Doc, this._Target).ParseAttribute(suffix, value);
				}
				else
				if (name == "Internal")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this._Target.Internal.Value = ParseBool(value);
				}
				else
					return false;
				return true;
			}
		}
		#endregion

		#region Serializer
		public class Serializer : ISerializer<Report>
		{
			public void Serialize(string name, Report value, XmlWriter w)
			{
				// Attributes must be written before any child element, so SerializeAttributes runs
				// before SerializeElements.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(Report value, XmlWriter w)
			{
				// Only values whose property record reports Explicit are written, so a default
				// such as DbName "Main" is omitted and comes back from Setup when parsed again.
				if (value[_ => _.Id].Explicit)
				w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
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
				if (value[_ => _.Group].Explicit)
				w.WriteAttributeString("Group", value.Group);
				if (value[_ => _.Description].Explicit)
				w.WriteAttributeString("Description", value.Description);
				if (value[_ => _.Internal].Explicit)
				w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
			}

			protected void SerializeElements(Report value, XmlWriter w)
			{
				// Ui and Doc are always written; collection items use the same singular element
				// names the Parser expects.
				new ReportUi.Serializer().Serialize("Ui", value.Ui, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				foreach (var item in value.Parameters)
					new Parameter.Serializer().Serialize("Parameter", item, w);
				foreach (var item in value.Records)
					new DataClass.Serializer().Serialize("DataClass", item, w);
				foreach (var item in value.DataSources)
					new DataSource.Serializer().Serialize("DataSource", item, w);
			}
		}
		#endregion
		#region Designer
		/// <summary>
		/// Editable mirror of a report for designer tools, loaded from a Microsoft.Language.Xml
		/// tree instead of building a Report.
		/// </summary>
		public class Designer : Metadata.Design.DesignerBase, Metadata.Design.IDesignObject
		{
			public Designer()
				: this(null) // тут можно локализовать
			{ }
			/// <summary>
			/// Static identifier paired with the icon image returned by GetIcon.
			/// </summary>
			private static Guid ΞIconId = Guid.Parse("ff51577b-4cb6-4682-b101-55a88afd188c");
			/// <summary>
			/// Child designers are created with the instance and added to _Children by the
			/// constructor in a fixed order: Ui, Doc, Parameters, Records, DataSources.
			/// </summary>
			private ReportUi.Designer ΞUi  = new ReportUi.Designer("Ui");
			private Documentation.Designer ΞDoc  = new Documentation.Designer("Doc");
			private Parameter.CollectionDesigner ΞParameters  = new Parameter.CollectionDesigner("Parameters");
			private DataClass.CollectionDesigner ΞRecords  = new DataClass.CollectionDesigner("Records");
			private DataSource.CollectionDesigner ΞDataSources  = new DataSource.CollectionDesigner("DataSources");
			public Designer(string caption)
			{
				_Caption = caption;
				this._Children.Add(ΞUi);
				this._Children.Add(ΞDoc);
				this._Children.Add(ΞParameters);
				this._Children.Add(ΞRecords);
				this._Children.Add(ΞDataSources);
			}
			protected override Metadata.Design.Icon GetIcon()
			{
				// The image text is decoded only when the lambda is invoked, not when the icon
				// object is created.
				return new Metadata.Design.Icon(ΞIconId,
					() => Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7DAAAOwwHHb6hkAAAAT0lEQVR4Xr2TQQoAIAgEe5v//0t18Vp4yQ4i1sIKe5xxQWw2qrp+YuwRiMhLYsHos5JUkG11AbPBDXIbRJCl3gAXOMQUOMQS4GfEnwl+5w0d76vd0niBfQAAAABJRU5ErkJggg=="));
			}
			protected override string GetCaption()
			{
				// Shows "Report: ?" while Name is null.
				return "Report: " + (this.Name ?? "?");
			}
			Metadata.Design.IDesignNode Metadata.Design.IDesignObject.Node { get { return this; } }

			/// <summary>
			/// The properties below are plain auto-properties shown in property editors;
			/// LoadElement and LoadAttribute fill them.
			/// </summary>
			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Id")]
			public Guid Id { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Имя БД")]
			public string DbName { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Пространство имен")]
			public string Namespace { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Класс (как часть пространства имен)")]
			public string Class { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Наименование")]
			public string Name { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Наименование во множественном числе")]
			public string NamePlural { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Описание отчета")]
			public string Description { get; set; }

			[System.ComponentModel.Browsable(true)]
			[System.ComponentModel.Description("Только на сервере")]
			public bool Internal { get; set; }
			/// <summary>
			/// Mirrors Parser.ParseElement but fills designer properties and compares element names
			/// without a namespace.
			/// </summary>
			public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
			{
				if (e.Name == "Id")
				{
					this.Id = Parser.ParseGuid(e.Value);
				}
				else
				if (e.Name == "DbName")
				{
					this.DbName = e.Value;
				}
				else
				if (e.Name == "Namespace")
				{
					this.Namespace = e.Value;
				}
				else
				if (e.Name == "Class")
				{
					this.Class = e.Value;
				}
				else
				if (e.Name == "Name")
				{
					this.Name = e.Value;
				}
				else
				if (e.Name == "NamePlural")
				{
					this.NamePlural = e.Value;
				}
				else
				if (e.Name == "Group")
				{
					this.Group = e.Value;
				}
				else
				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
				}
				else
				if (e.Name == "Description")
				{
					this.Description = e.Value;
				}
				else
				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
				}
				else
				if (e.Name == "Internal")
				{
					this.Internal = Parser.ParseBool(e.Value);
				}
				else
				if (e.Name == "Parameter")
				{
					// Each collection element appends a new child designer and loads the element
					// into it.
					ΞParameters.Append().Load(e);
				}
				else
				if (e.Name == "DataClass")
				{
					ΞRecords.Append().Load(e);
				}
				else
				if (e.Name == "DataSource")
				{
					ΞDataSources.Append().Load(e);
				}
				else
					return false;
				return true;
			}

			/// <summary>
			/// Mirrors Parser.ParseAttribute: splits a dotted name at its first dot, passes the
			/// suffix to the Ui or Doc designer, rejects a suffix on scalars and returns false for
			/// unknown names.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
			{
				string suffix = null;
				var iDot = name?.IndexOf('.') ?? -1;
				if (iDot >= 0)
				{
					suffix = name.Substring(iDot + 1);
					name = name.Substring(0, iDot);
				}
				else suffix = null;
				if (name == null) throw new ArgumentException("name");

				if (name == "Id")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Id = Parser.ParseGuid(value);
				}
				else
				if (name == "DbName")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.DbName = value;
				}
				else
				if (name == "Namespace")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Namespace = value;
				}
				else
				if (name == "Class")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Class = value;
				}
				else
				if (name == "Name")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Name = value;
				}
				else
				if (name == "NamePlural")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.NamePlural = value;
				}
				else
				if (name == "Group")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Group = value;
				}
				else
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(suffix, value);
				}
				else
				if (name == "Description")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Description = value;
				}
				else
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(suffix, value);
				}
				else
				if (name == "Internal")
				{
					if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
					this.Internal = Parser.ParseBool(value);
				}
				else
					return false;
				return true;
			} // ApplyProperty
		} // Designer
		#endregion
	} // Report
	#endregion
} // Ragtime.Metadata
