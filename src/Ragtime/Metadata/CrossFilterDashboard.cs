/*
 * Defines a metadata item for a cross-filter dashboard, along with the types that build, read,
 * write and edit it. A Parser fills a Builder from XML elements and attributes. Calling Build on
 * the Builder runs Setup to install defaults, creates the object, and runs Populate to copy in
 * each value and record per-property info in ΞInfo. Validate then checks Name and Namespace. The
 * Serializer reads that recorded info to decide which scalar attributes to write. A Designer keeps
 * separate editable copies of the same members. Clone and CopyTo turn a built object back into a
 * Builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Language.Xml;
using System.ComponentModel;
using Newtonsoft.Json;

using Ragtime.Metadata;







namespace Ragtime.Metadata
{
    /// <summary>
    /// Панель перекрестных фильтров.
    /// </summary>
    [DataContract]
    public class CrossFilterDashboard : Item, IMetadataObject, IHasType, IHasId, IHasName, IHasParameters
    {
        #region ' Build '
            #region ' Builder '
        /// <summary>
        /// Mutable counterpart of CrossFilterDashboard that collects values before a single build.
        /// The built object is cached, so changes made to the builder after the first Build never
        /// reach the returned object.
        /// </summary>
        public class Builder : ItemBuilder, IItemBuilder<Builder, CrossFilterDashboard>, IMetadataObjectBuilder, IBuilder
        {
            /// <summary>
            /// CrossFilterDashboard.Clone sets this to the object the builder was copied from.
            /// Builder.Clone leaves it null.
            /// </summary>
            public CrossFilterDashboard BasedOn;

            /// <summary>
            /// Holds the object from the first Build. Later calls return this same instance, even
            /// when they pass a different owner, collection or index.
            /// </summary>
            private CrossFilterDashboard ΞResult;
            /// <summary>
            /// Makes Setup run only once, so defaults and child setup are not applied twice.
            /// </summary>
            private bool ΞSetUp;
            /// <summary>
            /// Makes Validate check only the first value it receives. Every later call returns at
            /// once.
            /// </summary>
            private bool ΞValidated;



            #region ' Свойства '
            public Property<System.Guid> Id { get; private set; } = new Property<System.Guid>("Id");
            public Property<string> DbName { get; private set; } = new Property<string>("DbName");
            public Property<string> Namespace { get; private set; } = new Property<string>("Namespace");
            public Property<string> Class { get; private set; } = new Property<string>("Class");
            public Property<string> Name { get; private set; } = new Property<string>("Name");
            public Property<string> Group { get; private set; } = new Property<string>("Group");
            public Property<string> Description { get; private set; } = new Property<string>("Description");
            public Property<string> Layout { get; private set; } = new Property<string>("Layout");


            /// <summary>
            /// Each child builder gets this builder as its owner, so nested builders can resolve
            /// back to the dashboard. The collection builders also receive the name of the
            /// collection they fill.
            /// </summary>
            public Builder(ItemBuilder owner) : base(owner)
            {

                Ui = new ReportUi.Builder(owner: this);
                Doc = new Documentation.Builder(owner: this);
                Parameters = new Parameter.Collection.Builder(this, "Parameters");
                Record = new DataClass.Builder(owner: this);
                Charts = new Chart.Collection.Builder(this, "Charts");

            }

            /// <summary>
            /// init runs after the other constructor has created every child builder, so it can
            /// safely set nested values such as Ui or Record members.
            /// </summary>
            public Builder(ItemBuilder owner, System.Action<Builder> init) : this(owner) { init(this); }


            public ReportUi.Builder Ui { get; private set; }
            public Documentation.Builder Doc { get; private set; }
            public Parameter.Collection.Builder Parameters { get; private set; }
            public DataClass.Builder Record { get; private set; }
            public Chart.Collection.Builder Charts { get; private set; }




            #endregion


            #region ' Заголовок '



            /// <summary>
            /// If Name has not been set yet, this gives "CrossFilterDashboard()".
            /// </summary>
            protected override string GetTitle() => $"CrossFilterDashboard({Name.Value})";

            /// <summary>
            /// The key is Name alone. Build passes it to the constructor.
            /// </summary>
            public override string GetKey() => Name.Value;



            #endregion


            #region ' IItemBuilder '

            /// <summary>
            /// All the work happens on the first call only, in this order: Setup installs defaults,
            /// the object is created, Populate copies values, and Validate checks the populated
            /// object. Validate has to come after Populate because it reads Name and Namespace from
            /// the result.
            /// </summary>
            public CrossFilterDashboard Build(Item owner, Metadata.Collection collection, System.Int32 index)
            {
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new CrossFilterDashboard(owner, collection, this.GetKey(), index);
                    // Copies the builder's _Position onto the built object.
                    ΞResult._Position = this._Position;

                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;


            }

            /// <summary>
            /// Standalone build with no owner, no collection and the placeholder index
            /// Int32.MinValue. When a source element is given, its bytes are stored on the result
            /// so AsXmlBytes returns them instead of serializing again. Because Build caches, this
            /// also overwrites the bytes on a result that was built earlier.
            /// </summary>
            IMetadataObject IMetadataObjectBuilder.Build(XElement source)
            {
                var result = Build(null, null, Int32.MinValue);
                if (source != null) result.ΞAsXmlBytes = Ragtime.Utils.SaveToBytes(source);
                return result;
            }

            /// <summary>
            /// Forwards to the IMetadataObjectBuilder implementation, so both interfaces produce
            /// the same cached object.
            /// </summary>
            IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

            /// <summary>
            /// Each scalar is copied, and then the Property itself is handed to ΞInfo.Set. The info
            /// recorded there is what the indexer later returns and what the Serializer checks for
            /// Explicit. Child items are built with result as their owner, so they hang under the
            /// new dashboard rather than under the builder.
            /// </summary>
            public void Populate(CrossFilterDashboard result)
            {
                result.Id = Id.Value;
                result.ΞInfo.Set(this.Id);

                result.DbName = DbName.Value;
                result.ΞInfo.Set(this.DbName);

                result.Namespace = Namespace.Value;
                result.ΞInfo.Set(this.Namespace);

                result.Class = Class.Value;
                result.ΞInfo.Set(this.Class);

                result.Name = Name.Value;
                result.ΞInfo.Set(this.Name);

                result.Group = Group.Value;
                result.ΞInfo.Set(this.Group);

                // Ui gets no collection and the placeholder index Int32.MinValue, the same values
                // used for the other single child items below.
                result.Ui = Ui.Build(result, null, Int32.MinValue);

                result.Description = Description.Value;
                result.ΞInfo.Set(this.Description);

                result.Doc = Doc.Build(result, null, Int32.MinValue);

                // Collection builders need only the owner. Their Build makes a new collection on
                // every call.
                result.Parameters = Parameters.Build(result);

                result.Record = Record.Build(result, null, Int32.MinValue);

                result.Charts = Charts.Build(result);

                result.Layout = Layout.Value;
                result.ΞInfo.Set(this.Layout);

            }


            #endregion


            #region ' Построение '

            /// <summary>
            /// Child builders are set up first, then this item's defaults. Caption's default is a
            /// lambda, so Ragtime.Utils.OneOf over Doc.Summary and Name is worked out when the
            /// caption is read, not at setup time. CaptionPlural falls back to whatever Caption
            /// gives at the time it is read.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp) return;
                ΞSetUp = true;

                Ui.Setup();
                Doc.Setup();
                Parameters.Setup();
                Record.Setup();
                Charts.Setup();

                Ui.Caption.GetDefaultValue = p => Ragtime.Utils.OneOf(Doc.Summary.Value, Name.Value);
                // DbName becomes "Main" when nothing else supplies a value.
                DbName.DefaultValue = "Main";
                Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;

	    // This has to come after the Caption default is installed above, because DoSetup reads
	    // Ui.Caption.Value.
	    DoSetup();
            }

            /// <summary>
            /// Only Name and Namespace are required. MustBeAssigned is given both the built value
            /// and the Property.
            /// </summary>
            public void Validate(CrossFilterDashboard value)
            {
                if (ΞValidated) return;
                ΞValidated = true;

                MustBeAssigned(value.Name, Name);
                MustBeAssigned(value.Namespace, Namespace);
            }
            #endregion


            #region ' Методы '

            /// <summary>
            /// When owner is null, the copy is owned by this builder itself. Values move over
            /// through CopyTo, and BasedOn is not set.
            /// </summary>
            public Builder Clone(ItemBuilder owner = null)
            {
                var result = new Builder(owner ?? this);
                CopyTo(result);
                return result;
            }

            /// <summary>
            /// Copies every scalar Property and every child builder into the matching member of to.
            /// </summary>
            public void CopyTo(Builder to)
            {
                Id.CopyTo(to.Id);
                DbName.CopyTo(to.DbName);
                Namespace.CopyTo(to.Namespace);
                Class.CopyTo(to.Class);
                Name.CopyTo(to.Name);
                Group.CopyTo(to.Group);
                Ui.CopyTo(to.Ui);
                Description.CopyTo(to.Description);
                Doc.CopyTo(to.Doc);
                Parameters.CopyTo(to.Parameters);
                Record.CopyTo(to.Record);
                Charts.CopyTo(to.Charts);
                Layout.CopyTo(to.Layout);
            }

            /// <summary>
            /// Applies by's members onto this builder through each member's own Refine, over the
            /// same members as CopyTo.
            /// </summary>
            public void Refine(Builder by)
            {
                Id.Refine(by.Id);
                DbName.Refine(by.DbName);
                Namespace.Refine(by.Namespace);
                Class.Refine(by.Class);
                Name.Refine(by.Name);
                Group.Refine(by.Group);
                Ui.Refine(by.Ui);
                Description.Refine(by.Description);
                Doc.Refine(by.Doc);
                Parameters.Refine(by.Parameters);
                Record.Refine(by.Record);
                Charts.Refine(by.Charts);
                Layout.Refine(by.Layout);
            }

	    /// <summary>
	    /// Forces the record's name to "Record", overwriting any parsed value. The record caption
	    /// default is a one-time snapshot of the dashboard caption, not a lambda, so later caption
	    /// changes do not follow it. Each chart present at this point gets the record's fields as
	    /// its field source, so a chart's fields pick from the record. Charts added after Setup are
	    /// not given this source.
	    /// </summary>
	    private void DoSetup()
	    {
		Record.Name.Value = "Record";
		Record.Ui.Caption.DefaultValue = Ui.Caption.Value;
		foreach (var c in Charts.GetValues()) 
		    c.Fields.FieldSource = Record.Fields.GetValues();
	    }

            /// <summary>
            /// Nested under another metadata builder, the name is the owner's FullName plus "." and
            /// Name. Otherwise it is built from Namespace, Class and Name: for example Namespace
            /// "Sales", Class "Reports", Name "Top" gives "Sales.Reports.Top", and with an empty
            /// Class it gives "Sales.Top".
            /// </summary>
            string IMetadataObjectBuilder.FullName => GetOwner() is IMetadataObjectBuilder owner ? owner.FullName + "." + Name.Value : $"{Namespace.Value}{(Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ?  "." + Class.Value : "")}.{Name.Value}";
            IMetadataUiBuilder IMetadataObjectBuilder.Ui => this.Ui;


     
            #endregion

        }
            #endregion


            #region ' Collection '

        /// <summary>
        /// Typed collection of dashboards. Its constructor is private, so instances come only from
        /// Collection.Builder.Build.
        /// </summary>
        public class Collection : Ragtime.Metadata.Collection<CrossFilterDashboard>
        {
            private Collection(Item owner, Builder builder) : base(owner, builder) { }

            /// <summary>
            /// Turns each dashboard back into a builder using the target's owner and adds it to the
            /// collection builder.
            /// </summary>
            public void CopyTo(Builder value)
            {
                var owner = value.GetOwner();
                foreach (var item in this) value.Add(item.Clone(owner));
            }

            /// <summary>
            /// Collection builder whose Setup and Validate add nothing beyond the base behaviour.
            /// </summary>
            public class Builder : CollectionBuilder<CrossFilterDashboard.Builder, CrossFilterDashboard>
            {

                public Builder(ItemBuilder owner, string name) : base(owner, name) { }

                public override void Setup()
                {
                    base.Setup();
                }

                public override void Validate(Collection<CrossFilterDashboard> value)
                {
                    base.Validate(value);
                }

                /// <summary>
                /// Makes a new Collection on every call. Unlike the item Builder, nothing is cached
                /// here.
                /// </summary>
                public Collection Build(Item owner) { return new Collection(owner, this); }
            }
        }

            #endregion

        #endregion


        #region ' Parser '

        /// <summary>
        /// Fills a Builder from XML. The parameterless form creates a fresh builder that has no
        /// owner.
        /// </summary>
        public class Parser : Parser<Builder>
        {
            public Parser() : this(null, null) {}
            public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner)) {}

            /// <summary>
            /// Element names are matched in the parent element's XML namespace. Scalar elements set
            /// values, and a repeated element overwrites the earlier one. Ui, Doc and Record parse
            /// into the child builders that already exist. Each Parameter or Chart element adds one
            /// new item, parsed with a null target so the child parser creates a builder owned by
            /// _Target. Unknown names return false so the base parser can handle them.
            /// </summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                XNamespace ns = value.Name.Namespace;

                if (e.Name == ns + "Id") { _Target.Id.Value = ParseGuid(e.Value); return true; }
                else if (e.Name == ns + "DbName") { _Target.DbName.Value = e.Value; return true; }
                else if (e.Name == ns + "Namespace") { _Target.Namespace.Value = e.Value; return true; }
                else if (e.Name == ns + "Class") { _Target.Class.Value = e.Value; return true; }
                else if (e.Name == ns + "Name") { _Target.Name.Value = e.Value; return true; }
                else if (e.Name == ns + "Group") { _Target.Group.Value = e.Value; return true; }
                else if (e.Name == ns + "Ui") { new ReportUi.Parser(_Target.Ui, _Target).Parse(e); return true; }
                else if (e.Name == ns + "Description") { _Target.Description.Value = e.Value; return true; }
                else if (e.Name == ns + "Doc") { new Documentation.Parser(_Target.Doc, _Target).Parse(e); return true; }
                else if (e.Name == ns + "Parameter") { _Target.Parameters.Add(new Parameter.Parser(null, _Target).Parse(e)); return true; }
                else if (e.Name == ns + "Record") { new DataClass.Parser(_Target.Record, _Target).Parse(e); return true; }
                else if (e.Name == ns + "Chart") { _Target.Charts.Add(new Chart.Parser(null, _Target).Parse(e)); return true; }
                else if (e.Name == ns + "Layout") { _Target.Layout.Value = e.Value; return true; }
                else return false;
            }

            /// <summary>
            /// A dotted name is split at the first dot. For example "Ui.Caption" becomes name "Ui"
            /// and pname "Caption", and the remainder goes to the child parser. Plain scalars
            /// reject any dotted form with an exception, and a null name throws. Parameter and
            /// Chart have no attribute form here, so they return false.
            /// </summary>
            public override bool ParseAttribute(string name, string value)
            {
				string pname = null;
				var	dot = name?.IndexOf('.') ?? -1;
				if (dot >= 0) { pname = name.Substring(dot + 1); name = name.Substring(0, dot); }
                else pname = null;
				if (name == null) throw new ArgumentException("name");

                if (name == "Id") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Id.Value = ParseGuid(value); return true; }
                else if (name == "DbName") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.DbName.Value = value; return true; }
                else if (name == "Namespace") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Namespace.Value = value; return true; }
                else if (name == "Class") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Class.Value = value; return true; }
                else if (name == "Name") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Name.Value = value; return true; }
                else if (name == "Group") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Group.Value = value; return true; }
                else if (name == "Ui") { new ReportUi.Parser(_Target.Ui, _Target).ParseAttribute(pname, value); return true; }
                else if (name == "Description") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Description.Value = value; return true; }
                else if (name == "Doc") { new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(pname, value); return true; }
                else if (name == "Record") { new DataClass.Parser(_Target.Record, _Target).ParseAttribute(pname, value); return true; }
                else if (name == "Layout") { if (pname != null) throw new ArgumentException("Bad name: {0}", name); _Target.Layout.Value = value; return true; }
                else return false;
            }
        }

        #endregion


        #region ' Serializer '

        /// <summary>
        /// Writes a built dashboard as one XML element: scalar values as attributes, and child
        /// items and collections as nested elements.
        /// </summary>
        public class Serializer : ISerializer<CrossFilterDashboard>
        {
			/// <summary>
			/// Attributes have to be written before any child element, which is why
			/// SerializeAttributes runs first.
			/// </summary>
			public void Serialize(string name, CrossFilterDashboard value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
            }

			/// <summary>
			/// A scalar is written only when the info recorded for it in Populate is Explicit. Each
			/// value is read through the indexer with a selector, for example value[_ =&gt; _.Id].
			/// </summary>
			protected void SerializeAttributes(CrossFilterDashboard value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
                if (value[_ => _.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
                if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
                if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
                if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
                if (value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group);
                if (value[_ => _.Description].Explicit) w.WriteAttributeString("Description", value.Description);
                if (value[_ => _.Layout].Explicit) w.WriteAttributeString("Layout", value.Layout);
            }

			/// <summary>
			/// Ui, Doc and Record are always written, followed by one element per parameter and per
			/// chart. This order differs from the Parser's, but the Parser matches by name, so the
			/// order does not matter on read.
			/// </summary>
			protected void SerializeElements(CrossFilterDashboard value, XmlWriter w)
			{
                new ReportUi.Serializer().Serialize("Ui", value.Ui, w);
                new Documentation.Serializer().Serialize("Doc", value.Doc, w);
                new DataClass.Serializer().Serialize("Record", value.Record, w);
                foreach (var x in value.Parameters) new Parameter.Serializer().Serialize("Parameter", x, w);
                foreach (var x in value.Charts) new Chart.Serializer().Serialize("Chart", x, w);
            }
        }

        #endregion


        #region ' Designer '

        /// <summary>
        /// Editable mirror for the design surface. Scalars live in plain properties and child parts
        /// live in child designers.
        /// </summary>
        public class Designer : Ragtime.Metadata.Design.DesignerBase, Ragtime.Metadata.Design.IDesignObject
        {
            public Designer() : this(null) { }

            #region ' Members[] '

            private ReportUi.Designer ΞUi = new ReportUi.Designer("Ui");
            private Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
            private Parameter.CollectionDesigner ΞParameters = new Parameter.CollectionDesigner("Parameters");
            private DataClass.Designer ΞRecord = new DataClass.Designer("Record");
            private Chart.CollectionDesigner ΞCharts = new Chart.CollectionDesigner("Charts");


            /// <summary>
            /// The child designers are registered in this fixed order: Ui, Doc, Parameters, Record,
            /// Charts.
            /// </summary>
            public Designer(string caption)
            {
                _Caption = caption;

                _Children.Add(ΞUi);
                _Children.Add(ΞDoc);
                _Children.Add(ΞParameters);
                _Children.Add(ΞRecord);
                _Children.Add(ΞCharts);
            }
            #endregion

            /// <summary>
            /// Shows "?" when Name is null.
            /// </summary>
            protected override string GetCaption() => "CrossFilterDashboard: " + (this.Name ?? "?");
            Ragtime.Metadata.Design.IDesignNode Ragtime.Metadata.Design.IDesignObject.Node => this;




            #region ' Свойства '

            [Browsable(true), Description("Id")]
            public System.Guid Id { get; set; }
            [Browsable(true), Description("Имя БД")]
            public string DbName { get; set; }
            [Browsable(true), Description("Пространство имен")]
            public string Namespace { get; set; }
            [Browsable(true), Description("Класс (как часть пространства имен)")]
            public string Class { get; set; }
            [Browsable(true), Description("Наименование")]
            public string Name { get; set; }
            [Browsable(true), Description("Визуальная группа. Члены разделены прямым слешом (/)")]
            public string Group { get; set; }
            [Browsable(true), Description("Описание")]
            public string Description { get; set; }
            [Browsable(true), Description("Макет")]
            public string Layout { get; set; }
            #endregion


            #region ' Load '

            /// <summary>
            /// Element names are compared without an XML namespace, unlike Parser.ParseElement.
            /// Each Parameter or Chart element appends a new child designer and loads into it.
            /// </summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                if (e.Name == "Id") { Id = Parser.ParseGuid(e.Value); return true; }
                else if (e.Name == "DbName") { DbName = e.Value; return true; }
                else if (e.Name == "Namespace") { Namespace = e.Value; return true; }
                else if (e.Name == "Class") { Class = e.Value; return true; }
                else if (e.Name == "Name") { Name = e.Value; return true; }
                else if (e.Name == "Group") { Group = e.Value; return true; }
                else if (e.Name == "Ui") { ΞUi.Load(e); return true; }
                else if (e.Name == "Description") { Description = e.Value; return true; }
                else if (e.Name == "Doc") { ΞDoc.Load(e); return true; }
                else if (e.Name == "Parameter") { ΞParameters.Append().Load(e); return true; }
                else if (e.Name == "Record") { ΞRecord.Load(e); return true; }
                else if (e.Name == "Chart") { ΞCharts.Append().Load(e); return true; }
                else if (e.Name == "Layout") { Layout = e.Value; return true; }
                else return false;
            }

            /// <summary>
            /// Splits dotted names the same way as Parser.ParseAttribute. Ui, Doc and Record
            /// receive the part after the dot, and plain scalars throw if a dot is present.
            /// </summary>
            public override bool LoadAttribute(string name, string value)
            {
                string pname = null;
                var dot = name?.IndexOf('.') ?? -1;
                if (dot >= 0) { pname = name.Substring(dot + 1); name = name.Substring(0, dot); }
                else pname = null;
                if (name == null) throw new ArgumentException("name");

                if (name == "Id") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Id = Parser.ParseGuid(value); return true; }
                else if (name == "DbName") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  DbName = value; return true; }
                else if (name == "Namespace") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Namespace = value; return true; }
                else if (name == "Class") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Class = value; return true; }
                else if (name == "Name") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Name = value; return true; }
                else if (name == "Group") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Group = value; return true; }
                else if (name == "Ui") { ΞUi.LoadAttribute(pname, value); return true; }
                else if (name == "Description") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Description = value; return true; }
                else if (name == "Doc") { ΞDoc.LoadAttribute(pname, value); return true; }
                else if (name == "Record") { ΞRecord.LoadAttribute(pname, value); return true; }
                else if (name == "Layout") { if (pname != null) throw new ArgumentException("Bad name: {0}", name);  Layout = value; return true; }
                else return false;
            }
            #endregion

        }

        #endregion


        #region ' Items '
        /// <summary>
        /// Cached XML of this object. It is filled either by IMetadataObjectBuilder.Build from the
        /// source element or lazily by AsXmlBytes.
        /// </summary>
        byte[] ΞAsXmlBytes;
        /// <summary>
        /// Set only through IHasType.SetType. Reading EntityType before it is set throws.
        /// </summary>
        System.Type ΞEntityType;
        System.Guid ΞId;
        string ΞDbName;
        string ΞNamespace;
        string ΞClass;
        string ΞName;
        string ΞGroup;
        string ΞDescription;
        string ΞLayout;

        #region ' GetFields '

        /// <summary>
        /// Parameters are yielded first, and only when aux is true. The record's fields follow,
        /// with all three flags passed through unchanged.
        /// </summary>
        public IEnumerable<FieldBase> GetFields(bool @base, bool children, bool aux)
        {
            if (aux) foreach (var x in this.Parameters) yield return x;
            foreach (var x in this.Record?.GetFields(@base, children, aux)) yield return x;
        }

        #endregion

        /// <summary>
        /// Per-property info recorded by Builder.Populate and read back through the indexer.
        /// </summary>
        protected PropertyInfo ΞInfo = new Metadata.PropertyInfo();

        /// <summary>
        /// Protected, so instances come from Builder.Build, which supplies owner, collection, key
        /// and index.
        /// </summary>
        protected CrossFilterDashboard(Item owner, Metadata.Collection collection, System.String key, System.Int32 index)
            : base(owner, collection, key, index) { }

        #endregion


        #region ' IMetadataObject '



        string IMetadataObjectBase.FileName { get; set; }

        string IMetadataObjectBase.MetadataTypeName => this.GetType().Name;

        string IMetadataObject.NameRu => this.Name;
        /// <summary>
        /// The plural just appends "s" to Name, so "Chart" gives "Charts".
        /// </summary>
        string IMetadataObject.NamePlural => this.Name + "s";

        /// <summary>
        /// Mirrors the builder's FullName. IfAssigned inserts "." plus Class only when Class is
        /// assigned.
        /// </summary>
        [DataMember]
        public string FullName => GetOwner() is IMetadataObject owner ? owner.FullName + "." + Name : Namespace + Ragtime.Utils.IfAssigned(Class, "." + Class, "") + "." + Name;


        /// <summary>
        /// A nested item uses "+" after its owner's EntityType, following the CLR nested-type form.
        /// At top level the name is Namespace.Class+Name, or Namespace.Name when there is no Class;
        /// for example "Sales.Reports+Top" or "Sales.Top".
        /// </summary>
        public string EntityTypeName => GetOwner() is IMetadataObject owner ? owner.EntityType?.ToString() + "+" + Name : Namespace + Ragtime.Utils.IfAssigned(Class, "." + Class + "+", ".") + Name;


        /// <summary>
        /// On first read the object is serialized under its runtime type name, and the bytes are
        /// kept. Later reads, or bytes already set from a source element, skip serializing.
        /// </summary>
        byte[] IMetadataObject.AsXmlBytes
        {
            get
            {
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

        MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);
        #endregion


        #region ' Свойства '
        public bool Draft => MetadataObject.IsDraft(this);
        public bool HasClass => Ragtime.Utils.IsNotNullOrEmpty(Class);

        public System.Type EntityType
        {
            get
            {
                // Throws an OperationError that includes this item's path when SetType has not
                // been called.
                OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => GetPath() + ": EntityType не установлен");
                return ΞEntityType;
            }
        }

        /// <summary>
        /// Stores only the Type from the TypeInfo that is passed in.
        /// </summary>
        void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;

        #region ' Id '


        /// <summary>
        /// Like the other scalar properties, this has a protected setter and is assigned by
        /// Builder.Populate, which also records its info in ΞInfo.
        /// </summary>
        [DataMember]
        public System.Guid Id
        {
            get { return ΞId; }
            protected set { ΞId = value; }
        }

        #endregion


        #region ' DbName '


        [DataMember]
        public string DbName
        {
            get { return ΞDbName; }
            protected set { ΞDbName = value; }
        }

        #endregion


        #region ' Namespace '


        [DataMember]
        public string Namespace
        {
            get { return ΞNamespace; }
            protected set { ΞNamespace = value; }
        }

        #endregion


        #region ' Class '


        [DataMember]
        public string Class
        {
            get { return ΞClass; }
            protected set { ΞClass = value; }
        }

        #endregion


        #region ' Name '


        [DataMember]
        public string Name
        {
            get { return ΞName; }
            protected set { ΞName = value; }
        }

        #endregion


        #region ' Group '


        [DataMember]
        public string Group
        {
            get { return ΞGroup; }
            protected set { ΞGroup = value; }
        }

        #endregion


        #region ' Ui '


        [DataMember]
        public Metadata.ReportUi Ui { get; protected set; }

        #endregion


        #region ' Description '


        [DataMember]
        public string Description
        {
            get { return ΞDescription; }
            protected set { ΞDescription = value; }
        }

        #endregion


        #region ' Doc '


        [DataMember]
        public Metadata.Documentation Doc { get; protected set; }

        #endregion


        #region ' Parameters '


        /// <summary>
        /// The private setter is reachable from the nested Builder, which assigns it in Populate.
        /// </summary>
        [DataMember]
        public Metadata.Parameter.Collection Parameters { get; private set; }

        #endregion


        #region ' Record '


        [DataMember]
        public Metadata.DataClass Record { get; protected set; }

        #endregion


        #region ' Charts '


        [DataMember]
        public Metadata.Chart.Collection Charts { get; private set; }

        #endregion


        #region ' Layout '


        [DataMember]
        public string Layout
        {
            get { return ΞLayout; }
            protected set { ΞLayout = value; }
        }

        #endregion

        #endregion



        #region ' Values '

        /// <summary>
        /// Selects one property by expression and returns the info recorded for it. The Serializer
        /// uses this to read the Explicit flag.
        /// </summary>
        public IPropertyInfo this[Expression<Func<CrossFilterDashboard, object>> propertySelector]
            => ΞInfo.Get(propertySelector);
        #endregion


        #region ' Clone '

        /// <summary>
        /// The new builder is owned by owner even when owner is null; there is no fallback like
        /// Builder.Clone has. BasedOn is set to this object.
        /// </summary>
        public Builder Clone(ItemBuilder owner = null)
        {
            var result = new Builder(owner);
            result.BasedOn = this;
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// init runs after all values are copied, so whatever it sets overrides the copied values.
        /// </summary>
        public Builder Clone(ItemBuilder owner, System.Action<Builder> init)
        {
            var result = Clone(owner);
            init(result);
            return result;
        }

        /// <summary>
        /// Scalars are assigned to the builder's Property values. Ui, Doc, Record and both
        /// collections copy themselves into the matching child builders.
        /// </summary>
        public void CopyTo(Builder value)
        {
            value.Id.Value = Id;
            value.DbName.Value = DbName;
            value.Namespace.Value = Namespace;
            value.Class.Value = Class;
            value.Name.Value = Name;
            value.Group.Value = Group;
            Ui.CopyTo(value.Ui);
            value.Description.Value = Description;
            Doc.CopyTo(value.Doc);
            Parameters.CopyTo(value.Parameters);
            Record.CopyTo(value.Record);
            Charts.CopyTo(value.Charts);
            value.Layout.Value = Layout;
        }

        #endregion


	/// <summary>
	/// Resolves a single child item by name and returns null for any other name. The collections
	/// are resolved separately in GetChildCollection.
	/// </summary>
	protected override Item GetChildItem(System.String name)
	{
		switch (name)
		{
			case "Ui": return Ui; 
			case "Doc": return Doc; 
			case "Record": return Record; 
			default: return null;
		}
	}

	/// <summary>
	/// Resolves Parameters or Charts by name and returns null for any other name.
	/// </summary>
	protected override Metadata.Collection GetChildCollection(System.String name)
	{
		switch (name)
		{
			case "Parameters": return Parameters; 
			case "Charts": return Charts; 
			default: return null;
		}
	}

    }
}
