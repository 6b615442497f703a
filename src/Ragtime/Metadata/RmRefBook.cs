/*
 * Describes one reference-book table in the metadata model and carries it through its whole life
 * cycle. A Builder is filled in code or by the Parser from XML. Its Build runs Setup once, which
 * applies defaults and adds the built-in fields. Build then creates the RmRefBook, copies values
 * into it with Populate and checks them with Validate. The built object works out some values
 * lazily and caches them: the presentation field, the date-dependence flag and the XML bytes. The
 * Serializer writes the object back in the shape the Parser reads, and the Designer loads that
 * same shape into an editable tree of child designers.
 */
namespace Ragtime.Metadata
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Microsoft.Language.Xml;
    using System.Linq.Expressions;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    /// <summary>Справочник ведения</summary>
    [DebuggerDisplay("FullName: {FullName}")]
    [DataContract]
    public class RmRefBook : Item, ILinkable, IMetadataObject, IMetadataObjectBase, ITableLike, IHasType, IHasId, IHasName
    {
        /// <summary>
        /// Names of the built-in columns. Builder.DoSetup adds ID and ACTIVE to Fields, and adds
        /// ID, START_DATE and END_DATE to the DateDep table.
        /// </summary>
        public const string ID = "Id";
        public const string ACTIVE = "Active";
        public const string START_DATE = "StartDate";
        public const string END_DATE = "EndDate";
        /// <summary>
        /// Backing store passed by reference to Utils.Cached for PresentationField, so the search
        /// over Fields and Key runs when the property is first read.
        /// </summary>
        Field _PresentationField;
        /// <summary>
        /// Nullable so that a flag not yet computed can be told apart from a computed false. It is
        /// passed by reference to Utils.Cached for IsDateDependent.
        /// </summary>
        bool? _IsDateDependent;
        /// <summary>
        /// Serialized XML of this object. IMetadataObjectBuilder.Build fills it from the source
        /// element when one is given; otherwise AsXmlBytes serializes on first read. Once set, it
        /// is never recomputed.
        /// </summary>
        byte[] ΞAsXmlBytes;
        
        /// <summary>
        /// DateDep is reported as the only child table when some field depends on date; otherwise
        /// the list is empty. GetFields with children set therefore includes DateDep columns only
        /// for date-dependent books, although DateDep itself is always built.
        /// </summary>
        ICollection<ITableLike> ITableLike.Children => IsDateDependent ? new SingleItemCollection<ITableLike>(this, DateDep) : new EmptyCollection<ITableLike>(this);
        IReadOnlyList<FieldGroup> ITableLike.FieldGroups => EmptyFieldGroups;
        /// <summary>
        /// A book counts as assigned when its unique key names at least one column.
        /// </summary>
        bool ILinkable.Assigned => !Key.IsEmpty;
        
        /// <summary>Поле, представляющее запись: поле описания или первое поле ключа</summary>
        public Field PresentationField => Utils.Cached(ref _PresentationField, () =>
            Fields.FirstOrDefault(b => b.IsDescription)
            ?? Key.GetFields().FirstOrDefault()
        );
        
        /// <summary>
        ///     Это справочник с возможностью вернуться к прошлым данным?
        /// </summary>
        public bool IsDateDependent => Utils.Cached(ref _IsDateDependent, () => Fields.Any(f => f.DependsOnDate));
        
        /// <summary>Используется для реализации метаданных как объектов со свойствами</summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        
        /// <summary>Обязательный конструктор</summary>
        protected RmRefBook(Item owner, Ragtime.Metadata.Collection collection, string key, int index)
            : base(owner, collection, key, index)
        {
        }
        
        /// <summary>
        /// Settable slot kept only for the interface; nothing in this class reads it.
        /// </summary>
        string IMetadataObjectBase.FileName { get; set; }
        /// <summary>
        /// Uses the runtime type, so a derived class reports its own name rather than "RmRefBook".
        /// </summary>
        string IMetadataObjectBase.MetadataTypeName => GetType().Name;
        
        /// <summary>
        /// Returns the same value as Name.
        /// </summary>
        string IMetadataObject.NameRu => Name;

        /// <summary>Пространство имен + "." + РанговоеИмяТипа</summary>
        [DataMember] public string FullName
        {
            // A book nested in another metadata object takes its path from that owner. A top-level
            // book builds its name from Namespace, the optional Class and Name.
            get
            {
                var owner = GetOwner() as IMetadataObject;
                
                if (owner == null)
                    return Namespace + Class.IfAssigned("." + Class, "") + "." + Name;
                else
                    return owner.FullName + "." + Name;
            }
        }
        
        /// <summary>Имя выходного класса как тип сущности в форме как его выводит System.Type.ToString</summary>
        public string EntityTypeName
        {
            // The result follows System.Type.ToString, where nested types are joined with '+'. For
            // a nested book, the owner's EntityType is a Type, and string concatenation calls its
            // ToString.
            get
            {
                var owner = GetOwner() as IMetadataObject;
                
                if (owner == null)
                    return Namespace + Class.IfAssigned("." + Class + "+", ".") + Name;
                else
                    return owner.EntityType + "+" + Name;
            }
        }
        
        /// <summary>
        /// Lazily serializes with this class's Serializer under an element named after the runtime
        /// type, then keeps the bytes for later reads.
        /// </summary>
        byte[] IMetadataObject.AsXmlBytes { get {
            if (ΞAsXmlBytes == null)
                ΞAsXmlBytes = this.Serialize(new Serializer(), GetType().Name, this);
            
            return ΞAsXmlBytes;
        } }
        
        /// <summary>
        /// Yields null when the owner is absent or is not an IMetadataObject.
        /// </summary>
        IMetadataObject IMetadataObject.Owner => GetOwner() as IMetadataObject;
        IMetadataUi    IMetadataObject.Ui     => Ui;
        IMetadataUiBase IMetadataObjectBase.Ui => Ui;
        IDocumentation IMetadataObject.Doc     => Doc;
        IDocumentationBase  IMetadataObjectBase.Doc     => Doc;
        /// <summary>
        /// Builds a fresh header from this object on each call; nothing is cached.
        /// </summary>
        MetadataHeader IMetadataObject.GetHeader() => MetadataHeader.Create(this);

        /// <summary>Объект объявлен, как черновик и должен быть завершен</summary>
        public bool Draft => MetadataObject.IsDraft(this);
        
        /// <summary>Свойство Class установлено</summary>
        public bool HasClass => Ragtime.Utils.IsNotNullOrEmpty(Class);
		
        /// <summary>
        /// A reference book has no base table to extend, so both of these are null.
        /// </summary>
        string ITableLike.Extends => null;
        ITableLike ITableLike.Base => null;
        /// <summary>
        /// Fixed answers for this table kind: no full-text lookup, not internal and no traits,
        /// whatever the metadata says.
        /// </summary>
        bool ITableLike.UseFulltextLookup => false;
        bool ITableLike.Internal => false;
        bool ITableLike.UseTraits => false;
        /// <summary>
        /// These explicit members expose the public Storage, Ui, Doc and Fields values through the
        /// ITableLike interface types.
        /// </summary>
        ITableStorage ITableLike.Storage => Storage;
        IUi ITableLike.Ui => Ui;
        Documentation ITableLike.Doc => Doc;
        ICollection<Field> ITableLike.Fields => Fields;
        
        /// <summary>Обойти все поля таблицы</summary>
        /// <param name="base">Включая информацию об источнике поля</param>
        /// <param name="children">Включая поля родственных таблиц</param>
        public IEnumerable<FieldBase> GetFields(bool @base = default(bool), bool children = default(bool), bool aux = default(bool))
        {
            // Lazy iterator, so nothing runs until it is enumerated. It yields the book's own
            // Fields first, then, when children is true, the fields of each child table. The child
            // call passes the same base and children flags, so the walk can go deeper.
            foreach (var it in Fields)
                yield return it;
            
            // Children is read at enumeration time, so DateDep columns appear only if
            // IsDateDependent is true at that moment.
            if (children)
                foreach (var it in (this as ITableLike).Children)
                    foreach (var fit in it.GetFields(@base, children))
                        yield return fit;
        }
        
        /// <summary>
        /// Stays null until IHasType.SetType is called; until then the EntityType getter throws.
        /// </summary>
        Type ΞEntityType;
        
        /// <summary>Выходной тип</summary>
        public Type EntityType
        {
            get
            {
                // Reading the type before it is set raises an OperationError. The message carries
                // this item's path so the failing book can be found.
                OperationError.ThrowIf(ΞEntityType == null, "EA077A37365B", () => $"{GetPath()}: EntityType не установлен");
                
                return ΞEntityType;
            }
        }
        
        /// <summary>
        /// Only the Type part of the TypeInfo is kept.
        /// </summary>
        void IHasType.SetType(TypeInfo value) => ΞEntityType = value.Type;
        
        /// <summary>Id</summary>
        Guid ΞId;
        /// <summary>
        /// Like the other scalar properties below, the setter is protected. The nested Builder
        /// fills it in Populate, and the value is never changed on the built object.
        /// </summary>
        [DataMember] public Guid Id
        {
            get
            {
                return ΞId;
            }
            protected set => ΞId = value;
        }
        
        /// <summary>Имя БД</summary>
        string ΞDbName;
        /// <summary>
        /// Builder.Setup gives this the default "Main" when the metadata does not set it.
        /// </summary>
        [DataMember] public string DbName
        {
            get
            {
                return ΞDbName;
            }
            protected set => ΞDbName = value;
        }
        
        /// <summary>Пространство имен</summary>
        string ΞNamespace;
        /// <summary>
        /// Validate requires this to be assigned. It is the first part of FullName for a top-level
        /// book.
        /// </summary>
        [DataMember] public string Namespace
        {
            get
            {
                return ΞNamespace;
            }
            protected set => ΞNamespace = value;
        }
        
        /// <summary>Класс (как часть пространства имен)</summary>
        string ΞClass;
        /// <summary>
        /// Optional. When it is empty, FullName and EntityTypeName leave it out entirely.
        /// </summary>
        [DataMember] public string Class
        {
            get
            {
                return ΞClass;
            }
            protected set => ΞClass = value;
        }
        
        /// <summary>Наименование</summary>
        string ΞName;
        /// <summary>
        /// Builder.GetKey returns this value, so it becomes the item key in its collection.
        /// Validate requires it.
        /// </summary>
        [DataMember] public string Name
        {
            get
            {
                return ΞName;
            }
            protected set => ΞName = value;
        }
        
        /// <summary>Наименование (множественное число)</summary>
        string ΞNamePlural;
        /// <summary>
        /// When it is not given, it defaults to Name plus "s", for example "Country" gives
        /// "Countrys". Validate requires it to differ from Name.
        /// </summary>
        [DataMember] public string NamePlural
        {
            get
            {
                return ΞNamePlural;
            }
            protected set => ΞNamePlural = value;
        }
        
        /// <summary>Наименование краткое (без пробелов, разделители &quot;_&quot;)</summary>
        string ΞShortName;
        /// <summary>
        /// Builder.DoSetup reads this at Setup time to form both storage table names,
        /// "rb__&lt;ShortName&gt;_Main" and "rb__&lt;ShortName&gt;_DateDep".
        /// </summary>
        [DataMember] public string ShortName
        {
            get
            {
                return ΞShortName;
            }
            protected set => ΞShortName = value;
        }
        
        /// <summary>Визуальная группа. Члены разделены прямым слешом (/)</summary>
        string ΞGroup;
        [DataMember] public string Group
        {
            get
            {
                return ΞGroup;
            }
            protected set => ΞGroup = value;
        }
        
        /// <summary>Свойства интерфейса пользователя</summary>
        [DataMember] public MetadataUi Ui { get; protected set; }
        
        /// <summary>Место хранения табличных данных</summary>
        [DataMember] public TableStorage Storage { get; protected set; }
        
        /// <summary>Документация</summary>
        [DataMember] public Documentation Doc { get; protected set; }
        
        /// <summary>Столбцы</summary>
        [DataMember] public RmField.Collection Fields { get; private set; }

        /// <summary>Столбцы уникального ключа</summary>
        [DataMember] public FieldNames Key { get; protected set; }

        /// <summary>Выдержки столбцов из объекта, который описывает историю по текущему объекту</summary>
        [DataMember] public RmTable DateDep { get; protected set; }
        
        /// <summary>Фиктивное свойство для использования в лямбда-выражениях</summary>
        public IPropertyInfo this[Expression<Func<RmRefBook, object>> propertySelector] => ΞInfo.Get(propertySelector);
        
        /// <summary>Создает построитель, заполненный значениями этого объекта</summary>
        public RmRefBook.Builder Clone(ItemBuilder owner = null)
        {
            // The new builder records this object as BasedOn, then receives copies of every value
            // and child part.
            var result = new RmRefBook.Builder(owner);
            result.BasedOn = this;
            CopyTo(result);
            return result;
        }
        
        /// <summary>Создает построитель, заполненный значениями этого объекта, и дополнительно инициализирует его</summary>
        public RmRefBook.Builder Clone(ItemBuilder owner, Action<RmRefBook.Builder> init)
        {
            // init runs after the copy, so anything it sets overrides the copied values.
            var result = Clone(owner);
            init(result);
            return result;
        }
        
        /// <summary>Копирование значений объекта в построитель</summary>
        public void CopyTo(RmRefBook.Builder value)
        {
            // Scalars are copied by assigning each builder property's Value. Child parts copy
            // themselves into the builder's matching child builders, which the Builder constructor
            // has already created.
            value.Id.Value = Id;
            value.DbName.Value = DbName;
            value.Namespace.Value = Namespace;
            value.Class.Value = Class;
            value.Name.Value = Name;
            value.NamePlural.Value = NamePlural;
            value.ShortName.Value = ShortName;
            value.Group.Value = Group;
            
            Ui.CopyTo(value.Ui);
            
            Storage.CopyTo(value.Storage);
            
            Doc.CopyTo(value.Doc);
            
            Fields.CopyTo(value.Fields);

            Key.CopyTo(value.Key);

            DateDep.CopyTo(value.DateDep);
        }
        
        /// <summary>Получение дочернего элемента по имени</summary>
        protected override Item GetChildItem(string name)
        {
            // Maps a child item name to the matching part for name-based lookup. Fields is a
            // collection, so it is served by GetChildCollection. Unknown names give null.
            switch (name)
            {
                case "Ui":
                    return Ui;
                case "Storage":
                    return Storage;
                case "Doc":
                    return Doc;
                case "Key":
                    return Key;
                case "DateDep":
                    return DateDep;
                default:
                    return null;
            }
        }
        
        /// <summary>Получение дочерней коллекции по имени</summary>
        protected override Ragtime.Metadata.Collection GetChildCollection(string name)
        {
            // Fields is the only child collection; any other name gives null.
            switch (name)
            {
                case "Fields":
                    return Fields;
                default:
                    return null;
            }
        }
        
        /// <summary>Построитель, который породил этот объект</summary>
        public class Builder : ItemBuilder, IItemBuilder<RmRefBook.Builder, RmRefBook>, IMetadataObjectBuilder, IBuilder, ITableLikeBuilder
        {
            /// <summary>Элемент, служащий основой объекта. То есть, это тот же объект, но без учета изменений.</summary>
            public RmRefBook BasedOn;
            
            /// <summary>
            /// Holds the built object, so later Build calls return the same instance and ignore
            /// their owner, collection and index arguments.
            /// </summary>
            RmRefBook ΞResult;
            /// <summary>
            /// Run-once guards. Setup and Validate can be reached more than once, for example
            /// through Build, but do their work a single time per builder.
            /// </summary>
            bool ΞSetUp;
            bool ΞValidated;
            
            /// <summary>
            /// Each call makes a new built-in int "Id" column. DoSetup calls it twice, once owned
            /// by this builder for the main table and once owned by DateDep.
            /// </summary>
            RmField.Builder NewIdField(ItemBuilder owner)
            {
                return new RmField.Builder(owner) { 
                    Name = { Value = ID }, 
                    Type = { Value = "int" }, 
                    Doc = { Summary = { Value = "Идентификатор" } }, 
                    BuiltIn = { Value = true }, 
                };
            }

            /// <summary>
            /// Built-in int column added to the main table only.
            /// </summary>
            RmField.Builder NewActiveField(ItemBuilder owner)
            {
                return new RmField.Builder(owner) { 
                    Name = { Value = ACTIVE }, 
                    Type = { Value = "int" }, 
                    Doc = { Summary = { Value = "Запись активна?" } }, 
                    BuiltIn = { Value = true }, 
                };
            }

            /// <summary>
            /// Built-in DateTime column, added only to the DateDep table.
            /// </summary>
            RmField.Builder NewStartDateField(ItemBuilder owner)
            {
                return new RmField.Builder(owner) { 
                    Name = { Value = START_DATE }, 
                    Type = { Value = "DateTime" }, 
                    Doc = { Summary = { Value = "Дата начала действия" } }, 
                    BuiltIn = { Value = true }, 
                };
            }

            /// <summary>
            /// Unlike StartDate, the type here is the nullable "DateTime?". It is added only to the
            /// DateDep table.
            /// </summary>
            RmField.Builder NewEndDateField(ItemBuilder owner)
            {
                return new RmField.Builder(owner) { 
                    Name = { Value = END_DATE }, 
                    Type = { Value = "DateTime?" }, 
                    Doc = { Summary = { Value = "Дата конца действия" } }, 
                    BuiltIn = { Value = true }, 
                };
            }

            /// <summary>Id</summary>
            public Property<Guid> Id { get; private set; } = new Property<Guid>(nameof(Id));
            /// <summary>Имя БД</summary>
            public Property<string> DbName { get; private set; } = new Property<string>(nameof(DbName));
            /// <summary>Пространство имен</summary>
            public Property<string> Namespace { get; private set; } = new Property<string>(nameof(Namespace));
            /// <summary>Класс (как часть пространства имен)</summary>
            public Property<string> Class { get; private set; } = new Property<string>(nameof(Class));
            /// <summary>Наименование</summary>
            public Property<string> Name { get; private set; } = new Property<string>(nameof(Name));
            /// <summary>Наименование (множественное число)</summary>
            public Property<string> NamePlural { get; private set; } = new Property<string>(nameof(NamePlural));
            /// <summary>Наименование краткое (без пробелов, разделители &quot;_&quot;)</summary>
            public Property<string> ShortName { get; private set; } = new Property<string>(nameof(ShortName));
            /// <summary>Визуальная группа. Члены разделены прямым слешом (/)</summary>
            public Property<string> Group { get; private set; } = new Property<string>(nameof(Group));
            
            /// <summary>Конструктор по умолчанию</summary>
            public Builder(ItemBuilder owner)
                : base(owner)
            {
                // All child builders are created at once with this builder as owner. Setup,
                // CopyTo, Refine, Populate and the Parser can then use them without null checks.
                Ui = new MetadataUi.Builder(this);
                Storage = new TableStorage.Builder(this);
                Doc = new Documentation.Builder(this);
                Fields = new RmField.Collection.Builder(this, nameof(Fields));
                Key = new FieldNames.Builder(this);
                DateDep = new RmTable.Builder(this);
            }
            
            /// <summary>Конструктор, предусматривающий вызов init для iser-friendly инициализации</summary>
            public Builder(ItemBuilder owner, Action<RmRefBook.Builder> init)
                : this(owner)
            {
                // init runs after the child builders exist, so it can set nested values such as Ui
                // or Fields.
                init(this);
            }
            
            /// <summary>Свойства интерфейса пользователя</summary>
            public MetadataUi.Builder Ui { get; private set; }
            
            /// <summary>Место хранения табличных данных</summary>
            public TableStorage.Builder Storage { get; private set; }
            
            /// <summary>Документация</summary>
            public Documentation.Builder Doc { get; private set; }
            
            /// <summary>Столбцы</summary>
            public RmField.Collection.Builder Fields { get; private set; }

            /// <summary>Столбцы уникального ключа</summary>
            public FieldNames.Builder Key { get; private set; }

            /// <summary>Выдержки столбцов из объекта, который описывает историю по текущему объекту</summary>
            public RmTable.Builder DateDep { get; private set; }
            
            /// <summary>
            ///     Получение ключа построителя
            /// </summary>
            protected override string GetTitle() => "RmRefBook(" + Name.Value + ")";

            /// <summary>Получение идентификационного ключа</summary>
            public override string GetKey() => Name.Value;
            
            /// <summary>
            ///      Создает экземпляр результата
            /// </summary>
            public RmRefBook Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                // On first call the steps run in order. Setup applies defaults and adds the
                // built-in columns before anything is read. The object is constructed under the
                // key from Name and given this builder's position. Populate fills it, and Validate
                // checks the filled object. Later calls return the cached instance.
                if (ΞResult == null)
                {
                    Setup();
                    ΞResult = new RmRefBook(owner, collection, GetKey(), index);
                    ΞResult._Position = _Position;
                    
                    Populate(ΞResult);
                    Validate(ΞResult);
                }
                return ΞResult;
            }
            
            /// <summary>
            /// Builds a standalone book with no owner or collection and index int.MinValue. When
            /// source XML is given, its bytes are stored, so AsXmlBytes returns that XML rather
            /// than serializing again.
            /// </summary>
            IMetadataObject IMetadataObjectBuilder.Build(XElement source)
            {
                var result = Build(null, null, int.MinValue);
                if (source != null) result.ΞAsXmlBytes = source.SaveToBytes();
                return result;
			}
			
            /// <summary>
            /// The IBuilder route goes through the same path, so both interfaces produce the same
            /// cached object.
            /// </summary>
            IMetadataObjectBase IBuilder.Build(XElement source) => (this as IMetadataObjectBuilder).Build(source);
            
            /// <summary>Populates the result</summary>
            public void Populate(RmRefBook result)
            {
                // Each scalar is copied, and its builder property is registered in the result's
                // PropertyInfo. Serializer later queries this through the indexer to decide
                // whether to write the attribute.
                result.Id = Id.Value;
                result.ΞInfo.Set(Id);
            
                result.DbName = DbName.Value;
                result.ΞInfo.Set(DbName);
            
                result.Namespace = Namespace.Value;
                result.ΞInfo.Set(Namespace);
            
                result.Class = Class.Value;
                result.ΞInfo.Set(Class);
            
                result.Name = Name.Value;
                result.ΞInfo.Set(Name);
            
                result.NamePlural = NamePlural.Value;
                result.ΞInfo.Set(NamePlural);
            
                result.ShortName = ShortName.Value;
                result.ΞInfo.Set(ShortName);
            
                result.Group = Group.Value;
                result.ΞInfo.Set(Group);
            
                // Child parts are built with the result as owner, no collection and index
                // int.MinValue. Fields goes through its collection builder instead.
                result.Ui = Ui.Build(result, null, int.MinValue);
            
                result.Storage = Storage.Build(result, null, int.MinValue);
            
                result.Doc = Doc.Build(result, null, int.MinValue);
            
                result.Fields = Fields.Build(result);

                result.Key = Key.Build(result, null, int.MinValue);

                result.DateDep = DateDep.Build(result, null, int.MinValue);
            }
            
            /// <summary>
            ///     Инициализация свойств по умолчанию из главного локального метода.
            ///     Может вызываться несколько раз, независимо.
            /// </summary>
            public void Setup()
            {
                // The flag is set before any work, so a repeated or re-entrant call returns at
                // once.
                if (ΞSetUp) return;
                ΞSetUp = true;
            
                // Свойства интерфейса пользователя
                Ui.Setup();
                
                // Место хранения табличных данных
                Storage.Setup();
                
                // Документация
                Doc.Setup();
                
                // Столбцы
                Fields.Setup();

                // Столбцы уникального ключа
                Key.Setup();
                
                // Выдержки столбцов из объекта, который описывает историю по текущему объекту
                DateDep.Setup();
                
                // Наименование (множественное число)
                NamePlural.GetDefaultValue = p => Name.Value + "s";
                
                // Caption's default is picked by Utils.OneOf from Doc.Summary and then Name. As a
                // delegate, it reads them when the default is asked for, not at Setup.
                Ui.Caption.GetDefaultValue = p => Utils.OneOf(new[] { Doc.Summary.Value, Name.Value });
                // A fixed default value, not a delegate.
                DbName.DefaultValue = "Main";
                
                // CaptionPlural falls back to whatever Caption resolves to, so the chain goes
                // through Doc.Summary and Name.
                Ui.CaptionPlural.GetDefaultValue = p => Ui.Caption.Value;
                
                // Built-in columns and storage names are added last, after the child parts have
                // done their own Setup.
                DoSetup();
            }
            
            /// <summary>
            ///     Проверка корректности заполнения построителя
            /// </summary>
            public void Validate(RmRefBook value)
            {
                // Checks run once per builder. The checks receive the built object's values, and
                // this builder's properties are passed along with them.
                if (ΞValidated) return;
                ΞValidated = true;
                
                // Наименование
                MustBeAssigned(value.Name, this.Name);
                
                // Наименование (множественное число)
                MustBeAssigned(value.NamePlural, this.NamePlural);
                
                // Rejects a plural equal to the singular. The default "Country" to "Countrys"
                // passes, while an explicit NamePlural of "Series" beside Name "Series" is
                // reported.
                MustNotBeTheSame(value.Name, value.NamePlural, this.Name, this.NamePlural);

                // Namespace is required because a top-level FullName starts with it.
                MustBeAssigned(value.Namespace, this.Namespace);
                
                DoValidate(value);
            }
            
            /// <summary>
            ///     Клонирование построителя
            /// </summary>
            public RmRefBook.Builder Clone(ItemBuilder owner = null)
            {
                // With no owner given, the clone is owned by this builder. Unlike RmRefBook.Clone,
                // BasedOn is not set here.
                var result = new RmRefBook.Builder(owner ?? this);
                CopyTo(result);
                return result;
            }

            /// <summary>
            ///     Копирование построителя в другое место
            /// </summary>
            public void CopyTo(RmRefBook.Builder to)
            {
                // Only values and child builders are copied. The cached result and the Setup and
                // Validate flags stay fresh on the target, so it builds on its own.
                Id.CopyTo(to.Id);
                DbName.CopyTo(to.DbName);
                Namespace.CopyTo(to.Namespace);
                Class.CopyTo(to.Class);
                Name.CopyTo(to.Name);
                NamePlural.CopyTo(to.NamePlural);
                ShortName.CopyTo(to.ShortName);
                Group.CopyTo(to.Group);
                
                Ui.CopyTo(to.Ui);
                
                Storage.CopyTo(to.Storage);
                
                Doc.CopyTo(to.Doc);
                
                Fields.CopyTo(to.Fields);

                Key.CopyTo(to.Key);

                DateDep.CopyTo(to.DateDep);
            }
            
            /// <summary>
            ///     Уточнение построителя значениями из другого построителя
            /// </summary>
            public void Refine(RmRefBook.Builder by)
            {
                // Every property and child part is refined from the matching one in by, in the
                // same order as CopyTo.
                Id.Refine(by.Id);
                DbName.Refine(by.DbName);
                Namespace.Refine(by.Namespace);
                Class.Refine(by.Class);
                Name.Refine(by.Name);
                NamePlural.Refine(by.NamePlural);
                ShortName.Refine(by.ShortName);
                Group.Refine(by.Group);

                Ui.Refine(by.Ui);
                
                Storage.Refine(by.Storage);
                
                Doc.Refine(by.Doc);
                
                Fields.Refine(by.Fields);

                Key.Refine(by.Key);

                DateDep.Refine(by.DateDep);
            }
            
            private void DoSetup()
            {
                // Storage names are assigned outright, not defaulted, from ShortName as it stands
                // at Setup. For example, ShortName "Country" gives "rb__Country_Main" here and
                // "rb__Country_DateDep" below. Because Setup runs once, later ShortName changes
                // are not reflected.
                Storage.Name.Value = "rb__" + ShortName.Value + "_Main";
                
                // Built-in Id and Active columns go into the main field list, owned by this
                // builder.
                Fields.Add(NewIdField(this));
                Fields.Add(NewActiveField(this));
                
                // The history table always gets the fixed name "DateDep", whatever the metadata
                // says.
                DateDep.Name.Value = "DateDep";
                DateDep.Storage.Name.Value = "rb__"+ShortName.Value+"_DateDep";
                
                // Owned by the DateDep builder, so these three columns belong to the history table
                // rather than the book.
                DateDep.Fields.Add(NewIdField(DateDep));
                DateDep.Fields.Add(NewStartDateField(DateDep));
                DateDep.Fields.Add(NewEndDateField(DateDep));
            }
            
            private void DoValidate(RmRefBook value)
            {
                // Each key column is cast to RmField, and an error naming the column is reported
                // when that column depends on date.
                foreach (var it in value.Key.GetFields())
                    ErrorIf((it as RmField).DependsOnDate, "Ключевое поле " + it.Name + " не должно зависеть от даты");
            }

            /// <summary>
            /// The builder-side counterpart of RmRefBook.FullName, computed from the current
            /// property values.
            /// </summary>
            string IMetadataObjectBuilder.FullName {
                get {
                    var owner = GetOwner() as IMetadataObjectBuilder;
                    
                    // Namespace "Crm", Class "Ref" and Name "Country" give "Crm.Ref.Country". With
                    // an empty Class the result is "Crm.Country".
                    if (owner == null)
                        return Namespace.Value + (Ragtime.Utils.IsNotNullOrEmpty(Class.Value) ? "." + Class.Value : "") + "." + Name.Value;
                    else
                        return owner.FullName + "." + Name.Value;
                }
            }
            
            IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;
            /// <summary>
            /// Exposes the field builders themselves, not built fields.
            /// </summary>
            IEnumerable<Field.Builder> ITableLikeBuilder.Fields => Fields.GetValues();
        }
        
        /// <summary>Сбор элементов RmRefBook в коллекцию коллекций</summary>
        public class Collection : Collection<RmRefBook>
        {
            /// <summary>
            /// Private, so instances come only from the nested Builder.Build.
            /// </summary>
            Collection(Item owner, Builder builder)
                : base(owner, builder)
            {
            }
            
            /// <summary>
            ///     Копирование элементов коллекции в построитель коллекции
            /// </summary>
            public void CopyTo(RmRefBook.Collection.Builder value)
            {
                // Each element is cloned into a fresh builder owned by the target collection
                // builder's owner, then appended.
                var owner = value.GetOwner();
                foreach (var e in this)
                    value.Add(e.Clone(owner));
            }
            
            /// <summary>Построитель, который породил этот объект</summary>
            public new class Builder : CollectionBuilder<RmRefBook.Builder, RmRefBook>
            {
                /// <summary>Конструктор</summary>
                public Builder(ItemBuilder owner, string name)
                    : base(owner, name)
                {
                }
                
                /// <summary>Инициализация свойств по умолчанию из главного локального метода</summary>
                public override void Setup()
                {
                    // Adds nothing to the base behaviour.
                    base.Setup();
                }
                
                /// <summary>Проверка корректности заполнения построителя</summary>
                public override void Validate(Collection<RmRefBook> value)
                {
                    // No extra checks beyond the base collection rules.
                    base.Validate(value);
                }
                
                /// <summary>
                ///      Создает экземпляр результата
                /// </summary>
                public RmRefBook.Collection Build(Item owner)
                {
                    // Creates a new collection on each call; no instance is cached here.
                    return new RmRefBook.Collection(owner, this);
                }
            }
        }
        
        /// <summary>Парсер RmRefBook</summary>
        public class Parser : Parser<RmRefBook.Builder>
        {
            /// <summary>Конструктор по умолчанию</summary>
            public Parser() : this(null, null)
            {
            }
            
            /// <summary>Конструктор, который будет заполнять переданный построитель</summary>
            public Parser(RmRefBook.Builder target, ItemBuilder owner)
                : base(target ?? new RmRefBook.Builder(owner))
            {
            }
            
            /// <summary>Парсинг XML-элемента</summary>
            public override bool ParseElement(XElement value, XElement e)
            {
                // Child elements are matched in the parent element's XML namespace, so they must
                // share it to be recognised.
                XNamespace ns = value.Name.Namespace;
                
                if (e.Name == ns + "Id")
                {
                    // The element text goes through ParseGuid.
                    _Target.Id.Value = ParseGuid(e.Value);
                    return true;
                }
                if (e.Name == ns + "DbName")
                {
                    _Target.DbName.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "Namespace")
                {
                    _Target.Namespace.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "Class")
                {
                    _Target.Class.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "Name")
                {
                    _Target.Name.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "NamePlural")
                {
                    _Target.NamePlural.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "ShortName")
                {
                    _Target.ShortName.Value = e.Value;
                    return true;
                }
                if (e.Name == ns + "Group")
                {
                    _Target.Group.Value = e.Value;
                    return true;
                }
                // Nested parts are parsed into the target's existing child builders, so values
                // already set there are kept unless the XML overrides them.
                if (e.Name == ns + "Ui")
                {
                    new MetadataUi.Parser(_Target.Ui, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "Storage")
                {
                    new TableStorage.Parser(_Target.Storage, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "Doc")
                {
                    new Documentation.Parser(_Target.Doc, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "RmField")
                {
                    // Each RmField element creates a new field builder owned by the target, and
                    // the result is appended. Repeated elements therefore add columns one by one.
                    _Target.Fields.Add(new RmField.Parser(null, _Target).Parse(e));
                    return true;
                }
                if (e.Name == ns + "Key")
                {
                    new FieldNames.Parser(_Target.Key, _Target).Parse(e);
                    return true;
                }
                if (e.Name == ns + "DateDep")
                {
                    new RmTable.Parser(_Target.DateDep, _Target).Parse(e);
                    return true;
                }
                
                // False tells the base parser that this element name is not recognised.
                return false;
            }
            
            /// <summary>Парсинг XML-атрибута</summary>
            public override bool ParseAttribute(string name, string value)
            {
                // The name is split at the first dot. "Ui.Caption" gives name "Ui" and subName
                // "Caption", and "Doc.Summary.Text" gives "Doc" and "Summary.Text", which the
                // nested parser can split again.
                string subName = null;
                int subPos = name?.IndexOf('.') ?? -1;
                
                if (subPos >= 0)
                {
                    subName = name.Substring(subPos+1);
                    name = name.Substring(0, subPos);
                }
                else
                {
                    subName = null;
                }
                
                // A null name would otherwise fall through all branches silently, so it is
                // rejected here.
                if (name == null) throw new ArgumentException("name");
                
                if (name == "Id")
                {
                    // Scalar attributes take no dotted suffix. "Id.X" is rejected with an
                    // ArgumentException.
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Id.Value = ParseGuid(value);
                    return true;
                }
                if (name == "DbName")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.DbName.Value = value;
                    return true;
                }
                if (name == "Namespace")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Namespace.Value = value;
                    return true;
                }
                if (name == "Class")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Class.Value = value;
                    return true;
                }
                if (name == "Name")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Name.Value = value;
                    return true;
                }
                if (name == "NamePlural")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.NamePlural.Value = value;
                    return true;
                }
                if (name == "ShortName")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.ShortName.Value = value;
                    return true;
                }
                if (name == "Group")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    _Target.Group.Value = value;
                    return true;
                }
                // Dotted attributes go to a parser over the existing child builder with the rest
                // of the name. There is no attribute branch for fields.
                if (name == "Ui")
                {
                    new MetadataUi.Parser(_Target.Ui, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "Storage")
                {
                    new TableStorage.Parser(_Target.Storage, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "Doc")
                {
                    new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "Key")
                {
                    new FieldNames.Parser(_Target.Key, _Target).ParseAttribute(subName, value);
                    return true;
                }
                if (name == "DateDep")
                {
                    new RmTable.Parser(_Target.DateDep, _Target).ParseAttribute(subName, value);
                    return true;
                }
                
                // Unrecognised attribute names are left to the caller.
                return false;
            }
        }
        
        /// <summary>Сериализатор RmRefBook</summary>
        public class Serializer : ISerializer<RmRefBook>
        {
            /// <summary>Сериализация</summary>
            public void Serialize(string name, RmRefBook value, XmlWriter w)
            {
                // Attributes are written before any child element, as XmlWriter requires
                // attributes to come before an element's content.
                w.WriteStartElement(name);
                
                SerializeAttributes(value, w);
                
                SerializeElements(value, w);
                
                w.WriteEndElement();
            }
            
            /// <summary>Сериализация свойств-атрибутов</summary>
            protected void SerializeAttributes(RmRefBook value, XmlWriter w)
            {
                // Only explicitly set scalars are written, judged through the PropertyInfo filled
                // in Populate. Defaulted values such as DbName "Main" are not written out when
                // they were not given explicitly.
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

                if (value[_ => _.ShortName].Explicit)
                    w.WriteAttributeString("ShortName", value.ShortName);

                if (value[_ => _.Group].Explicit)
                    w.WriteAttributeString("Group", value.Group);
            }

            /// <summary>Сериализация свойств-элементов</summary>
            protected void SerializeElements(RmRefBook value, XmlWriter w)
            {
                // Child parts are always written, in the order Ui, Storage, Doc, Key and DateDep.
                new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
                
                new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
                
                new Documentation.Serializer().Serialize("Doc", value.Doc, w);

                new FieldNames.Serializer().Serialize("Key", value.Key, w);

                new RmTable.Serializer().Serialize("DateDep", value.DateDep, w);
                // Columns come last, one RmField element each. This matches the element name the
                // Parser and Designer read back.
                foreach (var it in value.Fields)
                    new RmField.Serializer().Serialize("RmField", it, w);
            }
        }
        
        /// <summary>
        ///     Конструктор конструкторов
        /// </summary>
        public class Designer : Ragtime.Metadata.Design.DesignerBase, Ragtime.Metadata.Design.IDesignObject
        {
            /// <summary>Конструктор по умолчанию</summary>
            public Designer() : this(null)
            {
            }

            /// <summary>
            /// One child designer per nested part, each captioned with the element name it loads.
            /// </summary>
            MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
            TableStorage.Designer ΞStorage = new TableStorage.Designer("Storage");
            Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
            RmField.CollectionDesigner ΞFields = new RmField.CollectionDesigner("Fields");
            FieldNames.Designer ΞKey = new FieldNames.Designer("Key");
            RmTable.Designer ΞDateDep = new RmTable.Designer("DateDep");
            
            /// <summary>Конструктор</summary>
            public Designer(string caption)
            {
                // Children are added in a fixed order. That order is the order they appear under
                // this node.
                _Caption = caption;
                _Children.Add(ΞUi);
                _Children.Add(ΞStorage);
                _Children.Add(ΞDoc);
                _Children.Add(ΞFields);
                _Children.Add(ΞKey);
                _Children.Add(ΞDateDep);
            }
            
            /// <summary>
            /// Shows "?" while no Name has been loaded.
            /// </summary>
            protected override string GetCaption() => "RmRefBook: " + (Name ?? "?");
            
            /// <summary>
            /// This designer is itself the tree node.
            /// </summary>
            Ragtime.Metadata.Design.IDesignNode Ragtime.Metadata.Design.IDesignObject.Node => this;
            
            /// <summary>Id</summary>
            [Browsable(true), Description("Id")]
            public Guid Id { get; set; }
            
            /// <summary>Имя БД</summary>
            [Browsable(true), Description("Имя БД")]
            public string DbName { get; set; }
            
            /// <summary>Пространство имен</summary>
            [Browsable(true), Description("Пространство имен")]
            public string Namespace { get; set; }
            
            /// <summary>Класс (как часть пространства имен)</summary>
            [Browsable(true), Description("Класс (как часть пространства имен)")]
            public string Class { get; set; }
            
            /// <summary>Наименование</summary>
            [Browsable(true), Description("Наименование")]
            public string Name { get; set; }
            
            /// <summary>Наименование (множественное число)</summary>
            [Browsable(true), Description("Наименование во множественном числе")]
            public string NamePlural { get; set; }
            
            /// <summary>Наименование краткое (без пробелов, разделители &quot;_&quot;)</summary>
            [Browsable(true), Description("Наименование краткое")]
            public string ShortName { get; set; }
            
            /// <summary>Визуальная группа. Члены разделены прямым слешом (/)</summary>
            [Browsable(true), Description("Визуальная группа. Члены разделены прямым слешом (/)")]
            public string Group { get; set; }
            
            /// <summary>Парсинг элемента</summary>
            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                // Elements are matched by name alone, with no XML namespace check, unlike
                // Parser.ParseElement.
                if (e.Name == "Id")
                {
                    // Uses the same static Guid parsing as the Parser.
                    Id = Parser<RmRefBook.Builder>.ParseGuid(e.Value);
                    return true;
                }
                if (e.Name == "DbName")
                {
                    DbName = e.Value;
                    return true;
                }
                if (e.Name == "Namespace")
                {
                    Namespace = e.Value;
                    return true;
                }
                if (e.Name == "Class")
                {
                    Class = e.Value;
                    return true;
                }
                if (e.Name == "Name")
                {
                    Name = e.Value;
                    return true;
                }
                if (e.Name == "NamePlural")
                {
                    NamePlural = e.Value;
                    return true;
                }
                if (e.Name == "ShortName")
                {
                    ShortName = e.Value;
                    return true;
                }
                if (e.Name == "Group")
                {
                    Group = e.Value;
                    return true;
                }
                // Nested parts load into the child designers created with this object, so repeated
                // elements load into the same child.
                if (e.Name == "Ui")
                {
                    ΞUi.Load(e);
                    return true;
                }
                if (e.Name == "Storage")
                {
                    ΞStorage.Load(e);
                    return true;
                }
                if (e.Name == "Doc")
                {
                    ΞDoc.Load(e);
                    return true;
                }
                if (e.Name == "RmField")
                {
                    // Each RmField element appends a new field designer and loads it, so columns
                    // accumulate in document order.
                    ΞFields.Append().Load(e);
                    return true;
                }
                if (e.Name == "Key")
                {
                    ΞKey.Load(e);
                    return true;
                }
                if (e.Name == "DateDep")
                {
                    ΞDateDep.Load(e);
                    return true;
                }
                
                // False tells the base designer that this element name is not recognised.
                return false;
            }
            
            /// <summary>Парсинг атрибута</summary>
            public override bool LoadAttribute(string name, string value)
            {
                // Same first-dot split as Parser.ParseAttribute. For example, "Storage.Name"
                // reaches the Storage designer as "Name".
                string subName = null;
                int subPos = name?.IndexOf('.') ?? -1;
                
                if (subPos >= 0)
                {
                    subName = name.Substring(subPos+1);
                    name = name.Substring(0, subPos);
                }
                else
                {
                    subName = null;
                }
                
                // A null name would otherwise fall through all branches silently, so it is
                // rejected here.
                if (name == null) throw new ArgumentException("name");
                
                if (name == "Id")
                {
                    // Scalar attributes take no dotted suffix, just as in the Parser.
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    Id = Parser<RmRefBook.Builder>.ParseGuid(value);
                    return true;
                }
                if (name == "DbName")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    DbName = value;
                    return true;
                }
                if (name == "Namespace")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    Namespace = value;
                    return true;
                }
                if (name == "Class")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    Class = value;
                    return true;
                }
                if (name == "Name")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    Name = value;
                    return true;
                }
                if (name == "NamePlural")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    NamePlural = value;
                    return true;
                }
                if (name == "ShortName")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    ShortName = value;
                    return true;
                }
                if (name == "Group")
                {
                    if (subName != null) throw new ArgumentException("Bad name: {0}", name);
                    Group = value;
                    return true;
                }
                // The remainder of a dotted name goes to the matching child designer. There is no
                // attribute branch for fields.
                if (name == "Ui")
                {
                    ΞUi.LoadAttribute(subName, value);
                    return true;
                }
                if (name == "Storage")
                {
                    ΞStorage.LoadAttribute(subName, value);
                    return true;
                }
                if (name == "Doc")
                {
                    ΞDoc.LoadAttribute(subName, value);
                    return true;
                }
                if (name == "Key")
                {
                    ΞKey.LoadAttribute(subName, value);
                    return true;
                }
                if (name == "DateDep")
                {
                    ΞDateDep.LoadAttribute(subName, value);
                    return true;
                }
                
                // Unrecognised attribute names are left to the caller.
                return false;
            }
        }
    }
}
