using System;
using static System.FormattableString;
using System.Linq;

using System.Runtime.Serialization;

namespace Ragtime.Metadata
{
    using Design;

    /// <summary>
    /// Reference to another entity.
    /// </summary>
    [DataContract]
    public class LinkTo : Item, IHasType, IHasName
    {
        /// <summary>
        /// Flag, specifying the association is assigned to database entity.
        /// </summary>
        public bool Assigned => Type != null;

        /// <summary>
        /// Null means "not computed yet". Once read or set, the value is fixed and no longer
        /// follows later changes to Type or Items.
        /// </summary>
        internal bool? _Active = null;

        /// <summary>
        /// Activity flag. Would be set to false if the association omitted in the configuration.
        /// Automatically calculated by default.
        /// </summary>
        public bool Active { get { if (!_Active.HasValue) _Active = Assigned && Items.Any(_ => !_.Ignore); return _Active.Value; } set => _Active = value; }

        /// <summary>
        /// Owning field reference.
        /// </summary>
        public FieldBase Owner => GetOwner<FieldBase>();

        /// <summary>
        /// Associated entity type.
        /// </summary>
        [DataMember]
        public TypeInfo TargetType
        {
            get
            {
                // An unassigned link (Type is null) reports no target instead of throwing; an
                // assigned link must have received a TypeInfo through SetType.
                if (!Assigned) return null;
                OperationError.ThrowIf(_TargetType == null, "B78E6365DFB6", () => GetPath() + ": TargetType не установлен");
                return _TargetType;
            }
            private set => _TargetType = value;
        }

        private TypeInfo _TargetType;

        /// <summary>
        /// Flag: TargetType has assigned value.
        /// </summary>
        public bool HasTargetType => _TargetType != null;

        /// <summary>
        /// Explicit values win: TargetType and Type are filled only while still unset, so a
        /// configured Type string is never overwritten by the resolved type's name.
        /// </summary>
        void IHasType.SetType(TypeInfo value)
        {
            if (_TargetType == null)
                TargetType = value;
            if (Type == null)
                Type = value.FullName;
        }

        /// <summary>
        /// Associated entity.
        /// </summary>
        public ILinkable TargetObject
        {
            get
            {
                // The target entity is looked up from the target type's metadata and must be
                // ILinkable, because KeyItem reads its Key fields. Reading this on an unassigned
                // link fails, since TargetType is then null.
                var r = TargetType.GetMetadataItem<ILinkable>();
                OperationError.ThrowIf(r == null, "BFA5A3EEB103", () => GetPath() + ": TargetObject (" + TargetType.FullName + " as ILinkable) не найден");
                return r;
            }
        }

        /// <summary>
        /// Property info accessor.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Construct an instance.
        /// </summary>
        protected LinkTo(Item owner, Metadata.Collection collection, string key, int index)
            : base(owner, collection, key, index)
        {
        }

        /// <summary>
        /// Type of associated entity (database or runtime metadata).
        /// </summary>
        [DataMember]
        public string Type { get; protected set; }

        /// <summary>
        /// Marks if the reference should be regarded as required.
        /// The connection is considered as required when the associated row in database side table is required.
        /// </summary>
        [DataMember]
        public bool Required { get; protected set; }

        /// <summary>
        /// Optional referencing property name. If not specified the intermediate object name is derived from the target type.
        /// </summary>
        [DataMember]
        public string Name { get; protected set; }

        /// <summary>
        /// Key segments mapping between the sides of the relation.
        /// The key of the owner object comes first, then the key of target object.
        /// </summary>
        [DataMember]
        public KeyItem.Collection Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Indexer to access elements reflection info.
        /// </summary>
        public IPropertyInfo this[System.Linq.Expressions.Expression<Func<LinkTo, object>> propertySelector] => ΞInfo.Get(propertySelector);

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
            value.Type.Value = Type;
            value.Required.Value = Required;
            value.Name.Value = Name;
            // Key pairs are copied as clones owned by the receiving collection's owner, so the new
            // builder does not share KeyItem builders with this instance.
            Items.CopyTo(value.Items);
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
                // Items is the only child reachable by name, which lets path lookups reach
                // individual key pairs.
                case nameof(Items): return Items;
                default:
                    return null;
            }
        }

        /// <summary>
        /// LinkTo element builder.
        /// </summary>
        public class Builder : ItemBuilder, Metadata.IItemBuilder<Builder, LinkTo>
        {
            /// <summary>
            /// Create new builder.
            /// </summary>
            public Builder(ItemBuilder owner) : base(owner)
            {
                // The key-pair collection is created together with the builder, so Items is never
                // null on any builder.
                Items = new KeyItem.Collection.Builder(this, "Items");
            }

            /// <summary>
            /// New builder initialized in place.
            /// </summary>
            public Builder(ItemBuilder owner, Action<Builder> init) : this(owner)
            {
                init(this);
            }

            /// <inheritdoc />
            protected override string GetTitle() => "LinkTo(" + Name.Value + ")";

            /// <summary>
            /// Reference another instance to copy from, if required.
            /// </summary>
            public LinkTo BasedOn;

            /// <summary>
            /// Type of associated entity (database or runtime metadata).
            /// </summary>
            public Property<string> Type { get; private set; } = new Property<string>("Type");

            /// <summary>
            /// Marks if the reference should be regarded as required.
            /// The connection is considered as required when the associated row in database side table is required.
            /// </summary>
            public Property<bool> Required { get; private set; } = new Property<bool>("Required");

            /// <summary>
            /// Optional referencing property name. If not specified the intermediate object name is derived from the target type.
            /// </summary>
            public Property<string> Name { get; private set; } = new Property<string>("Name");

            /// <summary>
            /// Key segments mapping between the sides of the relation.
            /// The key of the owner object comes first, then the key of target object.
            /// </summary>
            public KeyItem.Collection.Builder Items { get; private set; }

            /// <summary>
            /// Flag, specifying the association is assigned to database entity.
            /// </summary>
            public bool Assigned => Type.Value != null;

            /// <inheritdoc />
            public override string GetKey() => Name.Value;

            private LinkTo _Result;

            /// <inheritdoc />
            public LinkTo Build(Item owner, Metadata.Collection collection, int index)
            {
                // Build runs only once per builder; later calls return the first result whatever
                // owner, collection or index they pass.
                if (_Result == null)
                {
                    Setup();
                    _Result = new LinkTo(owner, collection, GetKey(), index);
                    _Result._Position = _Position;
                    Populate(_Result);
                    Validate(_Result);
                }
                return _Result;
            }

            /// <summary>
            /// Populate result instance with properties.
            /// </summary>
            public void Populate(LinkTo result)
            {
                result.Type = Type.Value;
                result.ΞInfo.Set(Type);
                result.Required = Required.Value;
                result.ΞInfo.Set(Required);
                result.Name = Name.Value;
                result.ΞInfo.Set(Name);
                // Items are built with the new LinkTo as owner; KeyItem relies on that ownership
                // to find its LinkTo through GetOwner.
                result.Items = Items.Build(result);
            }

            private bool _SetUp;

            /// <inheritdoc />
            public void Setup()
            {
                if (_SetUp) return;
                _SetUp = true;
                // Setting up the parent also sets up its key-pair collection, so both are ready
                // before Build creates them.
                Items.Setup();
            }
            private bool _Validated;

            /// <inheritdoc />
            public void Validate(LinkTo value)
            {
                if (_Validated) return;
                _Validated = true;
            }

            /// <summary>
            /// Create builder with copies of own properties.
            /// </summary>
            public Builder Clone(ItemBuilder owner = null)
            {
                var result = new Builder(owner ?? this);
                CopyTo(result);
                return result;
            }

            /// <summary>
            /// Copies contents to specified instance.
            /// </summary>
            public void CopyTo(Builder to)
            {
                Type.CopyTo(to.Type);
                Required.CopyTo(to.Required);
                Name.CopyTo(to.Name);
                Items.CopyTo(to.Items);
            }

            /// <summary>
            /// Refines self using specified builder.
            /// </summary>
            public void Refine(Builder by)
            {
                Type.Refine(by.Type);
                Required.Refine(by.Required);
                Name.Refine(by.Name);
                // Refine is applied to every property and to the key-pair collection, so the
                // refining builder can change the key pairs as well as the scalar values.
                Items.Refine(by.Items);
            }
        }

        /// <inheritdoc />
        public class Designer : DesignerBase
        {
            /// <inheritdoc />
            protected override string GetCaption()
            {
                if (!String.IsNullOrEmpty(Type))
                    return "LinkTo: " + Type;
                return "LinkTo";
            }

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

                // The key-pair designer is registered as a child so the design tool shows the
                // pairs under the link node.
                _Children.Add(Items);
            }

            #region Properties

            /// <summary>
            /// Type of associated entity (database or runtime metadata).
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Тип сущности, на которую ссылаемся")]
            public string Type { get; set; }

            /// <summary>
            /// Marks if the reference should be regarded as required.
            /// The connection is considered as required when the associated row in database side table is required.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Ссылка обязательна ? Обязательность ссылки влияет на тип `join`-а при генерации запросов к БД")]
            public bool Required { get; set; }

            /// <summary>
            /// Optional referencing property name. If not specified the intermediate object name is derived from the target type.
            /// </summary>
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Description("Имя члена класса для представления ссылки")]
            public string Name { get; set; }

            private KeyItem.CollectionDesigner Items = new KeyItem.CollectionDesigner("Items");

            #endregion

            /// <inheritdoc />
            public override bool LoadElement(Microsoft.Language.Xml.IXmlElement value, Microsoft.Language.Xml.IXmlElement e)
            {
                if (e.Name == "Type")
                {
                    Type = e.Value;
                    return true;
                }
                else
                    if (e.Name == "Required")
                {
                    Required = Parser<Builder>.ParseBool(e.Value);
                    return true;
                }
                else
                    if (e.Name == "Name")
                {
                    Name = e.Value;
                    return true;
                }
                else
                    if (e.Name == "KeyItem")
                {
                    // Each `KeyItem` child element adds one new pair designer, so document order
                    // decides pair order.
                    Items.Append().Load(e);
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

                // A nameless attribute value is taken as Type, so a link can be written with only
                // its target type as content.
                if (name == null) name = "Type";

                switch (name)
                {
                    case "Type":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        Type = value;
                        return true;

                    case "Required":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        Required = Parser<Builder>.ParseBool(value);
                        return true;

                    case "Name":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        Name = value;
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <inheritdoc />
        public new class Collection : Metadata.Collection<LinkTo>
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
            /// LinkTo collection builder.
            /// </summary>
            public new class Builder : CollectionBuilder<LinkTo.Builder, LinkTo>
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
                public override void Validate(Metadata.Collection<LinkTo> value)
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
        /// LinkTo collection and element parser.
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
                if (e.Name == ns + "Type")
                {
                    _Target.Type.Value = e.Value;
                    return true;
                }
                else
                    if (e.Name == ns + "Required")
                {
                    _Target.Required.Value = Parser<Builder>.ParseBool(e.Value);
                    return true;
                }
                else
                    if (e.Name == ns + "Name")
                {
                    _Target.Name.Value = e.Value;
                    return true;
                }
                else
                    if (e.Name == ns + "KeyItem")
                {
                    // The child parser is given this builder as owner, so each parsed pair's
                    // builder is owned by the link's builder.
                    _Target.Items.Add(new KeyItem.Parser(null, _Target).Parse(e));
                    return true;
                }
                return false;
            }

            /// <inheritdoc />
            public override bool ParseAttribute(String name, String value)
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

                // Same default as the designer: a value without a name is read as Type.
                if (name == null) name = "Type";

                switch (name)
                {
                    case "Type":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        _Target.Type.Value = value;
                        return true;

                    case "Required":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        _Target.Required.Value = Parser<Builder>.ParseBool(value);
                        return true;

                    case "Name":
                        if (suffix != null) throw new ArgumentException("Bad name: {0}", name);
                        _Target.Name.Value = value;
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// LinkTo serializer.
        /// </summary>
        public class Serializer : ISerializer<LinkTo>
        {
            /// <summary>
            /// Serialize value to writer.
            /// </summary>
            public void Serialize(String name, LinkTo value, System.Xml.XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Serialize attributes to writer.
            /// </summary>
            protected void SerializeAttributes(LinkTo value, System.Xml.XmlWriter w)
            {
                if (value[_ => _.Type].Explicit) w.WriteAttributeString("Type", value.Type);
                // XmlConvert writes `true` or `false` in lowercase XML form, independent of
                // culture, so ParseBool reads the value back the same way.
                if (value[_ => _.Required].Explicit) w.WriteAttributeString("Required", System.Xml.XmlConvert.ToString(value.Required));
                if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
            }

            /// <summary>
            /// Serialize elements to writer.
            /// </summary>
            protected void SerializeElements(LinkTo value, System.Xml.XmlWriter w)
            {
                // Key pairs are always written as child elements named `KeyItem`, matching the
                // element name both parsers expect. They are written in collection order.
                foreach (var element in value.Items)
                    new KeyItem.Serializer().Serialize("KeyItem", element, w);
            }
        }
    }
}
