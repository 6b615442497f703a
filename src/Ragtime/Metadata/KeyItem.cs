using System;
using static System.FormattableString;
using System.Linq;

using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
    using Design;

    /// <summary>
    /// Pair of foreign keys by which entities related.
    /// Acts always in the context of `linkto` sub-element.
    /// </summary>
    [DataContract]
    public class KeyItem : Item
    {
        /// <summary>
        /// True when the target field is not found.
        /// </summary>
        public bool Ignore => ThatField == null;
        /// <summary>
        /// Current field.
        /// </summary>
        public Field ThisField { get { Initialize(); return _ThisField; } }
        /// <summary>
        /// Constant value on current side.
        /// </summary>
        public object ThisConst { get { Initialize(); return _ThisConst; } }
        /// <summary>
        /// Target field.
        /// </summary>
        public Field ThatField { get { Initialize(); return _ThatField; } }

        /// <summary>
        /// Resolution is lazy and runs on first access to ThisField, ThisConst or ThatField,
        /// because the owner chain and the target entity exist only once the whole tree is built.
        /// </summary>
        private void Initialize()
        {
            if (_Initialized) return;
            var owner = GetOwner<LinkTo>();
            // That must name a field of the target's key, not just any field of the target; the
            // first field whose name matches exactly (case-sensitive) wins.
            _ThatField = owner.TargetObject.Key.GetFields().FirstOrDefault(_ => _.Name == That);
            // An unmatched That name leaves _Initialized false, so every later access repeats the
            // lookup and Ignore stays true until a matching target key field appears.
            if (_ThatField == null) return;
            // GetOwner<ITableLike>() gives the nearest enclosing table, and the search for This
            // starts there.
            _ThisField = GetThisField(GetOwner<ITableLike>());
            // When This names no field in any enclosing table, it is treated as a literal and
            // formatted by the type of the matched target field.
            if (_ThisField == null)
                _ThisConst = FormatConst(This, _ThatField.Type);
            _Initialized = true;
        }

        /// <summary>
        /// Walks outward through nested tables: a field declared on an outer table can still
        /// satisfy This. Returns null once no owner table is left.
        /// </summary>
        private Field GetThisField(ITableLike table)
        {
            if (table == null) return null;
            var r = table.Fields.FirstOrDefault(_ => _.Name == This);
            if (r != null) return r;
            // The table is cast with `as Item`, so a table that is not an Item gives null here and
            // the call throws instead of ending the walk.
            return GetThisField((table as Item).GetOwner<ITableLike>());
        }

        /// <summary>
        /// Turns a literal into C# source text. For example, int 42 stays `42`, and string `a"b`
        /// becomes `@"a""b"`, since a verbatim literal escapes a quote by doubling it.
        /// </summary>
        private string FormatConst(string value, string type)
        {
            if (type == "int") return value;
            if (type == "string") return "@\"" + value.Replace("\"", "\"\"") + "\"";
            // Only "int" and "string" targets may be paired with a constant; any other field type
            // stops resolution here.
            throw new OperationError("84DB924CCD73", "Тип не поддерживается: " + type);
        }

        private bool _Initialized = false;
        private Field _ThisField = null;
        private string _ThisConst = null;
        private Field _ThatField = null;

        /// <summary>
        /// Property info accessor.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Construct an instance.
        /// </summary>
        protected KeyItem(Item owner, Metadata.Collection collection, string key, int index)
            : base(owner, collection, key, index)
        {
        }

        /// <summary>
        /// Referencing foreign key or constant of the object separated by `,`.
        /// </summary>
        [DataMember]
        public string This { get; protected set; }

        /// <summary>
        /// The referenced key of the foreign relation separated by `,`.
        /// </summary>
        [DataMember]
        public string That { get; protected set; }

        /// <summary>
        /// Indexer to access elements reflection info.
        /// </summary>
        public IPropertyInfo this[System.Linq.Expressions.Expression<Func<KeyItem, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Retrieves a modifiable builder initialized with the properties of current instance.
        /// </summary>
        public Builder Clone(ItemBuilder owner = null)
        {
            var result = new Builder(owner);
            result.BasedOn = this;
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// Implicit builder creation and initialization (for C#-based configs only).
        /// </summary>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var result = Clone(owner);
            init(result);
            return result;
        }

        /// <summary>
        /// Copies properties to another builder.
        /// </summary>
        public void CopyTo(Builder value)
        {
            value.This.Value = This;
            value.That.Value = That;
        }

        /// <inheritdoc />
        protected override Item GetChildItem(string name)
        {
            Item result;
            switch (name)
            {
                default:
                    result = null;
                    break;
            }
            return result;
        }

        /// <inheritdoc />
        protected override Metadata.Collection GetChildCollection(string name)
        {
            switch (name)
            {
                default:
                    return null;
            }
        }

        /// <summary>
        /// KeyItem element builder.
        /// </summary>
        public class Builder : ItemBuilder, Metadata.IItemBuilder<Builder, KeyItem>
        {
            /// <summary>
            /// Create new builder.
            /// </summary>
            public Builder(ItemBuilder owner) : base(owner)
            {
            }

            /// <summary>
            /// New builder initialized in place.
            /// </summary>
            public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
            {
                init(this);
            }

            /// <inheritdoc />
            protected override string GetTitle() => "KeyItem";

            /// <summary>
            /// Reference another instance to copy from, if required.
            /// </summary>
            public KeyItem BasedOn;

            /// <summary>
            /// Referencing foreign key or constant of the object separated by `,`.
            /// </summary>
            public Property<string> This { get; private set; } = new Property<string>("This");

            /// <summary>
            /// The referenced key of the foreign relation separated by `,`.
            /// </summary>
            public Property<string> That { get; private set; } = new Property<string>("That");

            private KeyItem _Result;

            /// <inheritdoc />
            public KeyItem Build(Item owner, Metadata.Collection collection, int index)
            {
                // The result is cached, so every later call returns the first instance, even when
                // given a different owner, collection or index.
                if (_Result == null)
                {
                    Setup();
                    _Result = new KeyItem(owner, collection, GetKey(), index);
                    // The source position is copied so errors found later can point back to the
                    // defining XML.
                    _Result._Position = _Position;
                    Populate(_Result);
                    Validate(_Result);
                }
                return _Result;
            }

            /// <summary>
            /// Populate result instance with properties.
            /// </summary>
            public void Populate(KeyItem result)
            {
                result.This = This.Value;
                // Besides the value, ΞInfo records the property state, which the serializer later
                // reads as Explicit to decide what to write.
                result.ΞInfo.Set(This);
                result.That = That.Value;
                result.ΞInfo.Set(That);
            }

            private bool _SetUp;

            /// <inheritdoc />
            public void Setup()
            {
                if (_SetUp) return;
                _SetUp = true;
            }
            private bool _Validated;

            /// <inheritdoc />
            public void Validate(KeyItem value)
            {
                if (_Validated) return;
                _Validated = true;
            }

            /// <summary>
            /// Create builder with copies of own properties.
            /// </summary>
            public Builder Clone(ItemBuilder owner = null)
            {
                // With no owner passed, the clone is owned by the builder it was cloned from.
                var result = new Builder(owner ?? this);
                CopyTo(result);
                return result;
            }

            /// <summary>
            /// Copies contents to specified instance.
            /// </summary>
            public void CopyTo(Builder to)
            {
                This.CopyTo(to.This);
                That.CopyTo(to.That);
            }

            /// <summary>
            /// Refines self using specified builder.
            /// </summary>
            public void Refine(Builder by)
            {
                This.Refine(by.This);
                That.Refine(by.That);
            }
        }

        /// <inheritdoc />
        public new class Collection : Metadata.Collection<KeyItem>
        {
            private Collection(Item owner, Builder builder) : base(owner, builder)
            {
            }

            /// <summary>
            /// Copies to builder.
            /// </summary>
            public void CopyTo(Collection.Builder value)
            {
                var valueOwner = value.GetOwner();
                foreach (var element in this)
                    value.Add(element.Clone(valueOwner));
            }

            /// <summary>
            /// KeyItem collection builder.
            /// </summary>
            public new class Builder : CollectionBuilder<KeyItem.Builder, KeyItem>
            {
                /// <summary>
                /// Creates new instance.
                /// </summary>
                public Builder(ItemBuilder owner, string name) : base(owner, name)
                {
                }

                /// <inheritdoc />
                public override void Setup()
                {
                    base.Setup();
                }

                /// <inheritdoc />
                public override void Validate(Metadata.Collection<KeyItem> value)
                {
                    base.Validate(value);
                }

                /// <summary>
                /// Retrieve built collection.
                /// </summary>
                public Collection Build(Item owner) { return new Collection(owner, this); }
            }
        }

        /// <summary>
        /// KeyItem collection and element parser.
        /// </summary>
        public class Parser : Metadata.Parser<Builder>
        {
            /// <summary>
            /// Initializes an instance.
            /// </summary>
            public Parser() : this(null, null)
            {
            }

            /// <summary>
            /// Initializes an instance.
            /// </summary>
            public Parser(Builder target, ItemBuilder owner) : base(target ?? new Builder(owner))
            {
            }

            /// <inheritdoc />
            public override bool ParseElement(System.Xml.Linq.XElement value, System.Xml.Linq.XElement e)
            {
                var ns = value.Name.Namespace;
                if (e.Name == ns + "This")
                {
                    _Target.This.Value = e.Value;
                    return true;
                }
                else
                    if (e.Name == ns + "That")
                {
                    _Target.That.Value = e.Value;
                    return true;
                }
                return false;
            }

            /// <inheritdoc />
            public override bool ParseAttribute(String name, String value)
            {
                String suffix = null;
                // A dotted name such as `This.x` is split into base name and suffix; neither
                // property accepts a suffix, so that form throws.
                int separatorIndex = name?.IndexOf('.') ?? -1;
                if (separatorIndex >= 0)
                {
                    suffix = name.Substring(separatorIndex + 1);
                    name = name.Substring(0, separatorIndex);
                }
                else
                    suffix = null;

                // Unlike LinkTo, a KeyItem has no default attribute, so a null name is rejected.
                if (name == null) throw new ArgumentException("name");

                switch (name)
                {
                    case "This":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        _Target.This.Value = value;
                        return true;

                    case "That":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        _Target.That.Value = value;
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// KeyItem serializer.
        /// </summary>
        public class Serializer : ISerializer<KeyItem>
        {
            /// <summary>
            /// Serialize value to writer.
            /// </summary>
            public void Serialize(String name, KeyItem value, System.Xml.XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Serialize attributes to writer.
            /// </summary>
            protected void SerializeAttributes(KeyItem value, System.Xml.XmlWriter w)
            {
                // Only values set explicitly are written back, so inherited or default values do
                // not end up in the saved XML.
                if (value[_ => _.This].Explicit) w.WriteAttributeString("This", value.This);
                if (value[_ => _.That].Explicit) w.WriteAttributeString("That", value.That);
            }

            /// <summary>
            /// Serialize elements to writer.
            /// </summary>
            protected void SerializeElements(KeyItem value, System.Xml.XmlWriter w)
            {
            }
        }

        /// <inheritdoc />
        public class Designer : DesignerBase
        {
            /// <summary>
            /// Default constructor.
            /// </summary>
            public Designer() : this(null)
            {
            }

            /// <summary>
            /// Designer for builder with specified name.
            /// </summary>
            public Designer(string caption)
            {
                _Caption = caption;
            }

            #region Properties

            /// <summary>
            /// Referencing foreign key or constant of the object separated by `,`.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Значение ключа на нашей стороне")]
            public string This { get; set; }

            /// <summary>
            /// The referenced key of the foreign relation separated by `,`.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Значение ключа на целевой стороне")]
            public string That { get; set; }

            #endregion

            /// <inheritdoc />
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "This")
                {
                    This = e.Value;
                    return true;
                }
                else
                    if (e.Name == "That")
                {
                    That = e.Value;
                    return true;
                }
                return false;
            }

            /// <inheritdoc />
            public override bool LoadAttribute(String name, String value)
            {
                String suffix = null;
                int separatorIndex = name?.IndexOf('.') ?? -1;
                if (separatorIndex >= 0)
                {
                    suffix = name.Substring(separatorIndex + 1);
                    name = name.Substring(0, separatorIndex);
                }
                else
                    suffix = null;

                if (name == null) throw new ArgumentException("name");

                switch (name)
                {
                    case "This":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        This = value;
                        return true;

                    case "That":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        That = value;
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <inheritdoc />
        public class CollectionDesigner : CollectionDesignerBase<Designer>
        {
            /// <summary>
            /// Default constructor.
            /// </summary>
            public CollectionDesigner() : this(null)
            {
            }

            /// <summary>
            /// Designer for collection with specified name.
            /// </summary>
            public CollectionDesigner(string caption)
            {
                _Caption = caption;
            }

            /// <inheritdoc />
            protected override Icon GetIcon() => ((IDesignNode)new Designer()).Icon;
        }
    }
}
