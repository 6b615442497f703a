#pragma warning disable CS1591, CS0162, CS0169, CS0108, CS0414

namespace Ragtime.Settings
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Collections.Specialized;
    using System.Linq;
    using LinqToDB;
    using LinqToDB.Mapping;
    using Ragtime.TableViewer;
    using Ragtime.RefObject;
    using Data = Ragtime.Data;
    using ImportExport = Ragtime.ImportExport;
    using Log = Ragtime.Log;
    using Newtonsoft.Json;
    ///<summary><ru>Таблица с персональными настройками пользователя</ru></summary>
    [GeneratedCode("Ragtime", "0")]
    [Metadata.Metadata("H4sIAAAAAAAACqVUy27TQBT9ldGsseOWpk0l21UaO6oloFUe62qwr8MgP6LxGBJWlAUbFkiIBRtgxT5CjRRaQn9h/CX8Atdp0kZ5SEjdjK07c88598yx/17fmEeDOCKvQGQ8TSy6oxuUQOKnAU96Fs1lqNXokW22IDx9/hJ8SbzAoo2DunNoHNe03cMdV9vbd2ra8YHraG6t3mzsP3ZrVaNJyTMWQ9ZnPli0xXqSx6C3QUoEzm43LdqWqYDgrmqbTurb6kfxVo3UVE3U7+KDGhN8HRUXxTss/1G/1JWamJXyoFm2sx7MweYk5wu48xV0UrHNEw6CCf/F0PYkxFk9CZppFOD0ZuV+y+xy0mB9OXNEfV0lp4vNsygXLNp8xPPL5pBlJGSaZL0Ze5NDFMzVPmUJShdeQEln2MdCJgXKpGQ+lN7mb7C6W61S0uX6CQ8CQEQpcljDOn2dgMArogSXTrrst58LLod6NwNBCZqGaj+pa7T3Uo3xOS7er6GV66qo284veCEfNyps5RFkuhe6cV8OLeoKkZZ8ELI8kltUnwnIIJGstHIz33d0dKwuS29R8c9S7ywW4/9zaSGqk6ZP0jLOHZEnPpPrUhzIfMH725V8UzdqUlzMY7nGv2cYxoMEeBiXbZ5fYaqmuI5WWasP43SYZJs5P8/mnJYf3ypnzAab8+glAQyW80jJjCxbivqj+6BiR+Xup2L/A+wkseuJBAAA", true)]
    [Metadata.MetadataLocation("Ragtime", "Ragtime.Settings.StoredSettings", "Ragtime.Settings.StoredSettings", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Settings\\StoredSettings.metadata")]
    [Metadata.MetadataItem(typeof(StoredSettings), "c7ad90b8-291e-46d8-b7ed-e8afc63e850f", "")]
    [Table("Ragtime_Settings_StoredSettings", IsColumnAttributeRequired = true)]
    public class StoredSettings: IRefObject, Data.IHasHierarchy, Data.IHasHierarchy<StoredSettings>, IHasFulltextLookup, ImportExport.IExportable, ImportExport.IImportable, Ragtime.Security.IAny
    {
        [Metadata.MetadataAttribute(typeof(StoredSettings), "Parameters", true)]
        public class Parameters : Data.Parameters
        {
            public static new Metadata.Parameter.Collection Metadata
            {
                get { return StoredSettings.Metadata.Parameters; }
            }
            /// <summary>WithKilled</summary>
            public bool WithKilled { get; set; }
            public static Metadata.Parameter WithKilledMetadata
            {
                get { return Metadata.Get("WithKilled"); }
            }
            public override void Complete()
            {
                if (!HasValue("WithKilled")) WithKilled = false;
            }
            public override void Validate()
            {
                ValidateRequired(Metadata);
            }
            public TableFilter GetFilter<T>()
            {
                return GetFilter<T>(Metadata);
            }
        }
        [GeneratedCode("Ragtime", "0")]
        public class RuleSet: ViewModel.IRuleSet
        {
            public ViewModel.FieldState Ref = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState FamilyRef = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Presentation = new ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Hidden = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Log = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

            [JsonIgnore]
            public ViewModel.FieldState Slaves = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Ver = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Killed = new ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Parent = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState IsFolder = new ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState CanHaveChildren = new ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };

            [JsonIgnore]
            public ViewModel.FieldState LabelThumbprint = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [JsonIgnore]
            public ViewModel.FieldState LookupText = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState ManagerId = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Owner = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Name = new ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
            public ViewModel.FieldState Description = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Icon = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public ViewModel.FieldState Data = new ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

            public readonly Dictionary<Guid, ViewModel.IRuleSet> Traits = new Dictionary<Guid, ViewModel.IRuleSet>();
            public void ForEach(Action<ViewModel.FieldState> action)
            {
                if (action == null) return;
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                action(Parent);
                action(IsFolder);
                action(CanHaveChildren);
                action(ManagerId);
                action(Owner);
                action(Name);
                action(Description);
                action(Icon);
                action(Data);
                foreach (var trait in Traits.Values) trait.ForEach(action);
           }
            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });

        }
        private Guid ΞRef;
        private Guid ΞFamilyRef;
        private string ΞPresentation;
        private bool ΞHidden;
        private List<Log> ΞLog;
        private List<IRefObject> ΞSlaves;
        private Guid ΞVer;
        private bool ΞKilled;
        private Guid ΞParentRef;
        private StoredSettings ΞParent;
        private bool ΞIsFolder;
        private bool ΞCanHaveChildren;
        private Guid ΞLabelThumbprint;
        private string ΞLookupText;
        private string ΞManagerId;
        private Guid ΞOwnerRef;
        private Security.User ΞOwner;
        private string ΞName;
        private string ΞDescription;
        private string ΞIcon;
        private string ΞData;

        public static Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Metadata.RefObject>(typeof(StoredSettings), true);
        public Metadata.RefObject GetMetadata() => Metadata;
        /// <summary><ru>Ссылка</ru><en>Ref</en></summary>
        [Column("Ref", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"Ref", DataType = DataType.Guid)]
        public Guid Ref
        {
            get { return ΞRef; }
            set
            {
                ΞRef = value;
                DoAfterChangeRef(value);
            }
        }
        private void DoAfterChangeRef(Guid value)
        {
            LinkTableParts(false);
        }
        public static Metadata.Field RefMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Ref"));
            }
        }
        /// <summary><ru>Родовой элемент</ru><en>FamilyRef</en></summary>
        [Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"FamilyRef", DataType = DataType.Guid)]
        public Guid FamilyRef
        {
            get { return ΞFamilyRef; }
            set { ΞFamilyRef = value; }
        }
        public static Metadata.Field FamilyRefMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("FamilyRef"));
            }
        }
        /// <summary><ru>Заголовок</ru><en>Presentation</en></summary>
        [Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"Presentation", DataType = DataType.NVarChar, Length = 0xFF, Null = true)]
        public string Presentation
        {
            get { return ΞPresentation; }
            set { ΞPresentation = value; }
        }
        public static Metadata.Field PresentationMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Presentation"));
            }
        }
        /// <summary><ru>Признак скрытой записи</ru><en>Hidden</en></summary>
        [Column("Hidden", CanBeNull = false, DataType = DataType.Boolean), Data.ColumnDeclaration(Name = @"Hidden", DataType = DataType.Boolean)]
        public bool Hidden
        {
            get { return ΞHidden; }
            set { ΞHidden = value; }
        }
        public static Metadata.Field HiddenMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Hidden"));
            }
        }
        /// <summary><ru>Состав объекта изменений</ru></summary>
        public List<Log> Log
        {
            get { if (GetHasValue(0)) return ΞLog; SetHasValue(0); return ΞLog; }
            set { ΞLog = value; SetHasValue(0); }
        }
        public static Metadata.Field LogMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Log"));
            }
        }
        /// <summary><ru>Ведомые</ru><en>Slaves</en></summary>
        public List<IRefObject> Slaves
        {
            get { if (GetHasValue(1)) return ΞSlaves; DoLoadSlaves(ref ΞSlaves); SetHasValue(1); return ΞSlaves; }
            set { ΞSlaves = value; SetHasValue(1); }
        }
        private void DoLoadSlaves(ref List<IRefObject> value)
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList<IRefObject>();
        }
        public static Metadata.Field SlavesMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Slaves"));
            }
        }
        /// <summary><ru>Версия записи</ru><en>Ver</en></summary>
        [Column("Ver", CanBeNull = false, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"Ver", DataType = DataType.Guid)]
        public Guid Ver
        {
            get { return ΞVer; }
            set { ΞVer = value; }
        }
        public static Metadata.Field VerMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Ver"));
            }
        }
        /// <summary><ru>Удалено</ru><en>Killed</en></summary>
        [Column("Killed", CanBeNull = false, DataType = DataType.Boolean), Data.ColumnDeclaration(Name = @"Killed", DataType = DataType.Boolean)]
        public bool Killed
        {
            get { return ΞKilled; }
            set { ΞKilled = value; }
        }
        public static Metadata.Field KilledMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Killed"));
            }
        }
        /// <summary><ru>Родитель</ru><en>Parent</en></summary>
        [Column("ParentRef", CanBeNull = false, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"ParentRef", DataType = DataType.Guid)]
        public Guid ParentRef
        {
            get { return ΞParentRef; }
            set { ΞParentRef = value; }
        }
        public static Metadata.Field ParentRefMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("ParentRef"));
            }
        }
        /// <summary><ru>Родитель</ru><en>Parent</en></summary>
        [Association(ThisKey = @"ParentRef", OtherKey = @"Ref", CanBeNull = true)]
        public StoredSettings Parent
        {
            get { return CodeHelper.GetCached<StoredSettings>(ParentRef, ref ΞParent); }
            set { CodeHelper.SetCached<StoredSettings>(ref ΞParent, value, a => ParentRef = a); }
        }
        public string ParentPresentation => Ragtime.Presentation.Service.Get(new Guid("c7ad90b8-291e-46d8-b7ed-e8afc63e850f"), ParentRef);
        /// <summary><ru>Это папка?</ru><en>IsFolder</en></summary>
        [Column("IsFolder", CanBeNull = false, DataType = DataType.Boolean), Data.ColumnDeclaration(Name = @"IsFolder", DataType = DataType.Boolean)]
        public bool IsFolder
        {
            get { return ΞIsFolder; }
            set { ΞIsFolder = value; }
        }
        public static Metadata.Field IsFolderMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("IsFolder"));
            }
        }
        /// <summary><ru>Может иметь дочерние элементы</ru><en>CanHaveChildren</en></summary>
        [Column("CanHaveChildren", CanBeNull = false, DataType = DataType.Boolean), Data.ColumnDeclaration(Name = @"CanHaveChildren", DataType = DataType.Boolean)]
        public bool CanHaveChildren
        {
            get { return ΞCanHaveChildren; }
            set { ΞCanHaveChildren = value; }
        }
        public static Metadata.Field CanHaveChildrenMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("CanHaveChildren"));
            }
        }
        /// <summary><ru>Отпечаток ярлыка безопасности</ru></summary>
        [Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"LabelThumbprint", DataType = DataType.Guid)]
        public Guid LabelThumbprint
        {
            get { return ΞLabelThumbprint; }
            set { ΞLabelThumbprint = value; }
        }
        public static Metadata.Field LabelThumbprintMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("LabelThumbprint"));
            }
        }
        /// <summary><ru>Содержимое поиска</ru><en>LookupText</en></summary>
        [Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"LookupText", DataType = DataType.NVarChar, Length = 0x3E8, Null = true)]
        public string LookupText
        {
            get { return ΞLookupText; }
            set { ΞLookupText = value; }
        }
        public static Metadata.Field LookupTextMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("LookupText"));
            }
        }
        /// <summary><ru>Манагер, управляющий данными</ru><en>Манагер, управляющий данными</en></summary>
        [Column("ManagerId", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"ManagerId", DataType = DataType.NVarChar, Length = 0xFF, Null = true)]
        public string ManagerId
        {
            get { return ΞManagerId; }
            set { ΞManagerId = value; }
        }
        public static Metadata.Field ManagerIdMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("ManagerId"));
            }
        }
        /// <summary><ru>Владелец</ru></summary>
        [Column("OwnerRef", CanBeNull = false, DataType = DataType.Guid), Data.ColumnDeclaration(Name = @"OwnerRef", DataType = DataType.Guid)]
        public Guid OwnerRef
        {
            get { return ΞOwnerRef; }
            set { ΞOwnerRef = value; }
        }
        public static Metadata.Field OwnerRefMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("OwnerRef"));
            }
        }
        /// <summary><ru>Владелец</ru></summary>
        [Association(ThisKey = @"OwnerRef", OtherKey = @"Ref", CanBeNull = true)]
        public Security.User Owner
        {
            get { return CodeHelper.GetCached<Security.User>(OwnerRef, ref ΞOwner); }
            set { CodeHelper.SetCached<Security.User>(ref ΞOwner, value, a => OwnerRef = a); }
        }
        public string OwnerPresentation => Ragtime.Presentation.Service.Get(new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4"), OwnerRef);
        /// <summary><ru>Имя</ru><en>Name</en></summary>
        [Column("Name", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"Name", DataType = DataType.NVarChar, Length = 0xFF, Null = true)]
        public string Name
        {
            get { return ΞName; }
            set { ΞName = value; }
        }
        public static Metadata.Field NameMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Name"));
            }
        }
        /// <summary><ru>Описание</ru><en>Description</en></summary>
        [Column("Description", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"Description", DataType = DataType.NVarChar, Length = 0xFA0, Null = true)]
        public string Description
        {
            get { return ΞDescription; }
            set { ΞDescription = value; }
        }
        public static Metadata.Field DescriptionMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Description"));
            }
        }
        /// <summary><ru>Иконка</ru><en>Icon</en></summary>
        [Column("Icon", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"Icon", DataType = DataType.NVarChar, Length = 0x32, Null = true)]
        public string Icon
        {
            get { return ΞIcon; }
            set { ΞIcon = value; }
        }
        public static Metadata.Field IconMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Icon"));
            }
        }
        /// <summary><ru>Данные</ru><en>Data</en></summary>
        [Column("Data", CanBeNull = true, DataType = DataType.NVarChar), Data.ColumnDeclaration(Name = @"Data", DataType = DataType.NVarChar, Length = 0x7FFFFFFF, Null = true)]
        public string Data
        {
            get { return ΞData; }
            set { ΞData = value; }
        }
        public static Metadata.Field DataMetadata
        {
            get
            {
                return (StoredSettings.Metadata.Fields.Get("Data"));
            }
        }
        private BitVector32 ΞHasValue = new BitVector32();
        private bool GetHasValue(int flag)
        {
            return ΞHasValue[1 << flag];
        }
        private void SetHasValue(int flag, bool value = true)
        {
            ΞHasValue[1 << flag] = value;
        }
        public static ITable<StoredSettings> Table() => Ragtime.Data.Database.GetTable<StoredSettings>();
        public static ITable<T> Table<T>() where T: StoredSettings => Ragtime.Data.Database.GetTable<T>();
        public static ITable<StoredSettings> Table(bool withCalculatedFields) => Ragtime.Data.Database.GetTable<StoredSettings>();

        public static IQueryable<StoredSettings> ApplyParameters(IQueryable<StoredSettings> data, Parameters parameters)
        {
            parameters.Complete();
            parameters.Validate();

            data = data.Where(parameters.GetFilter<StoredSettings>());
            if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
            return data;
        }
        public static StoredSettings.RuleSet GetRuleSet(object _entity)
        {
            var entity = _entity as StoredSettings;
            var result = new StoredSettings.RuleSet();
            if (entity != null)
            {
                foreach (var trait in entity.ΞTraits.GetActive(entity))
                    result.Traits[trait.TypeId] = trait.GetRuleSet();
            }
            result.TurnRecommendedIntoRequired();
            if (entity?.Killed == true) result.ReadOnly();
            return result;
        }
        public static Event<EntityEventHandler<StoredSettings>> BeforeMakeNew = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<NewEventHandler<Guid,StoredSettings>> OnMakeNew = new Event<NewEventHandler<Guid,StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> OnComplete = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<Calculation.CalculationEventHandler<StoredSettings>> OnCalculate = new Event<Calculation.CalculationEventHandler<StoredSettings>>();
        public static Event<ValidateEventHandler<StoredSettings>> OnValidate = new Event<ValidateEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> OnApplyRules = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> BeforeStore = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> AfterStore = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<DeleteEventHandler<Guid, StoredSettings>> BeforeDelete = new Event<DeleteEventHandler<Guid, StoredSettings>>();
        public static Event<DeleteEventHandler<Guid, StoredSettings>> AfterDelete = new Event<DeleteEventHandler<Guid, StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> BeforeKill = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> AfterKill = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> BeforeRevive = new Event<EntityEventHandler<StoredSettings>>();
        public static Event<EntityEventHandler<StoredSettings>> AfterRevive = new Event<EntityEventHandler<StoredSettings>>();

        public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
        public StoredSettings()
        { }
        public void MakeNew()
        {
            BeforeMakeNew.Delegate?.Invoke(this);
            var sourceRef = Ref;
            Ref = default(Guid);
            FamilyRef = default(Guid);
            Killed = false;
            OnMakeNew.Delegate?.Invoke(this, sourceRef);
        }
        public static IQueryable<StoredSettings> Records(bool withKilled, bool withHidden)
        {
            IQueryable<StoredSettings> result = Table(true);
            if (!withKilled) result = result.Where(_ => !_.Killed);
            if (!withHidden) result = result.Where(_ => !_.Hidden);
            return result;
        }
        public static IQueryable<StoredSettings> Records() => Records(false, false);
        public static IQueryable<StoredSettings> Records(bool withKilled) => Records(withKilled, false);
        public void GeneratePresentation()
        {
            Presentation = null;
            if (Presentation == null || Presentation == "")
                Presentation = Name??"";
        }
        public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
        {
            return Ragtime.Presentation.Service.Get(new Guid("c7ad90b8-291e-46d8-b7ed-e8afc63e850f"), @ref) ?? defaultValue;
        }
        [Runtime.Init]
        private static void ΞPresentationInitΞ()
        {
            var typeId = new Guid("c7ad90b8-291e-46d8-b7ed-e8afc63e850f");
            OnMakeNew.Add(((_, s) => _.Presentation = null), "Presentation", new[] { "Numerator" });
            OnComplete.Add((e => e.GeneratePresentation()), "Presentation", new[] { "Numerator" });
            Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            AfterStore.Add((e => Record.Update(e)), "Presentation", new[] { "Numerator" });
            AfterDelete.Add(((@ref, getOld) => Record.Update(typeId , @ref)), "Presentation", new[] { "Numerator" });
        }
        public static StoredSettings Get(Guid @ref, bool withTableParts = false)
        {
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, "C549B6378222.StoredSettings", $"StoredSettings не найден.Ref={@ref}");
            return result;
        }
        public static StoredSettings TryGet(Guid @ref, bool withTableParts = false) {
            var result = Records(true, true).Where( _ => ((_.Ref==@ref))).FirstOrDefault();
            if (result != null & withTableParts) {
                result.LoadTableParts();
            }
            return result;
        }
        public void Write()
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                Complete();
                Calculate();
                Validate();
                Store();
                t.Commit();
            }
        }
        public static void Write(IEnumerable<StoredSettings> records)
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                foreach (var record in records)
                {
                    record.Complete();
                    record.Calculate();
                    record.Validate();
                }
                Store(records);
                t.Commit();
            }
        }
        public void Complete()
        {
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            ApplyRules();
            if (FamilyRef.IsNullOrEmpty()) FamilyRef = this.Ref;
        }
        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> r = (value) =>
            {
                foreach (var it in value) { result.Add(it); }

            };
            OnCalculate.Delegate?.Invoke(this, sources, r);
            return result;
        }
        public void Validate()
        {
            StoredSettings old = null;
            Func<StoredSettings> getOld = () =>
            {
                if (old == null && Ref != Guid.Empty)
                {
                    using (Ragtime.Data.Database.UseMarsClone())
                    {
                        old = StoredSettings.TryGet(Ref);
                    }
                }
                return old;
            };
            EntityDiff diff = null;
            Func<EntityDiff> getDiff = () =>
            {
                if (diff == null) diff = new Diff().Get(getOld(), this);
                return diff;
            };
            var ruleSet = StoredSettings.GetRuleSet(this);
            string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            ApplicationError.ThrowIf(ruleSet.Ref.Required == true && Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Ver.Required == true && Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Killed.Required == true && Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Parent.Required == true && ParentRef.IsNullOrEmpty(), () => "Поле 'Родитель': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.IsFolder.Required == true && IsFolder.IsNullOrEmpty(), () => "Поле 'IsFolder': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.CanHaveChildren.Required == true && CanHaveChildren.IsNullOrEmpty(), () => "Поле 'CanHaveChildren': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.LabelThumbprint.Required == true && LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.ManagerId.Required == true && (ManagerId?.Trim() ?? "") == "", () => "Поле 'ManagerId': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Owner.Required == true && OwnerRef.IsNullOrEmpty(), () => "Поле 'Владелец': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Имя': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Description.Required == true && (Description?.Trim() ?? "") == "", () => "Поле 'Описание': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Icon.Required == true && (Icon?.Trim() ?? "") == "", () => "Поле 'Иконка': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(ruleSet.Data.Required == true && (Data?.Trim() ?? "") == "", () => "Поле 'Данные': значение не указано. Расположение: " + location);
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
        }
        public void ApplyRules()
        {
            if (Ref.IsNullOrEmpty()) Ref = DbId.New();
            if (Presentation != null && Presentation.Length > 0xFF) Presentation = Presentation.Substring(0, 0xFF);
            if (LookupText != null && LookupText.Length > 0x3E8) LookupText = LookupText.Substring(0, 0x3E8);
            if (Description != null && Description.Length > 0xFA0) Description = Description.Substring(0, 0xFA0);
            if (Icon != null && Icon.Length > 0x32) Icon = Icon.Substring(0, 0x32);
            LabelThumbprint = Guard.CreateLabel(this);
            OnApplyRules.Delegate?.Invoke(this);
        }
        public void Store()
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                ΞPreStore();
                BeforeStore.Delegate?.Invoke(this);
                Ragtime.Data.Database.InsertOrReplace(this);
                this.WriteLog();
                AfterStore.Delegate?.Invoke(this);
                t.Commit();
            }
            RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
        }
        public static void Store(IEnumerable<StoredSettings> records)
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction()) 
            {
                foreach (var rec in records)
                {
			                    rec.ΞPreStore();
			                    BeforeStore.Delegate?.Invoke(rec);
			                }
                Ragtime.Data.Database.Merge<StoredSettings>(records);
                WriteLog(records);
                foreach (var rec in records)
                {
                    AfterStore.Delegate?.Invoke(rec);
                }
                t.Commit();
            }
            foreach (var rec in records) Signal.Notify(Metadata.Id, rec.FamilyRef, rec.Ver);
        }
        void ΞPreStore()
        {
            string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            if (Presentation != null && Presentation.Length > 0xFF) Presentation = Presentation.Substring(0, 0xFF);
            if (LookupText != null && LookupText.Length > 0x3E8) LookupText = LookupText.Substring(0, 0x3E8);
            ApplicationError.ThrowIf(ManagerId != null && ManagerId.Length > 0xFF, () => @"Поле 'ManagerId' слишком длинное. Расположение: " + location);
            ApplicationError.ThrowIf(Name != null && Name.Length > 0xFF, () => @"Поле 'Имя' слишком длинное. Расположение: " + location);
            if (Description != null && Description.Length > 0xFA0) Description = Description.Substring(0, 0xFA0);
            if (Icon != null && Icon.Length > 0x32) Icon = Icon.Substring(0, 0x32);
        }
        public static void Delete(Guid @ref)
        {
            StoredSettings old;
            using (Ragtime.Data.Database.UseMarsClone()) old = TryGet(@ref);
            Delete(@ref, () => old);
        }
        static void Delete(Guid @ref, Func<StoredSettings> getOld)
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                BeforeDelete.Delegate?.Invoke(@ref, getOld);
                _Delete(@ref);
                AfterDelete.Delegate?.Invoke(@ref, getOld);
                t.Commit();
            }
        }
        static void _Delete(Guid @ref)
        {
            Table().Where(_ => ((_.Ref==@ref))).Delete();
        }
        void IRefObject._Delete() => _Delete(Ref);
        public void Delete() => Delete(Ref, () => this);
        public void Kill()
        {
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                BeforeKill.Delegate?.Invoke(this);
                Killed = true;
                Store();
                AfterKill.Delegate?.Invoke(this);
                t.Commit();
            }
        }
        public void Revive()
        {
            OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
            using (var t = Ragtime.Data.Database.Current.EnterTransaction())
            {
                BeforeRevive.Delegate?.Invoke(this);
                Killed = false;
                Write();
                AfterRevive.Delegate?.Invoke(this);
                t.Commit();
            }
        }
        public void Present()
        {
        }
        public void WriteLog()=> RefObject.Log.CodeHelper.WriteLog(this);
        public static void WriteLog(IEnumerable<StoredSettings> records) => RefObject.Log.CodeHelper.WriteLog(records, Metadata);
        public void AddLog(Log logRecord)=> RefObject.Log.CodeHelper.AddLog(this, logRecord);
        public Log AddLog(Action<Log> init) => RefObject.Log.CodeHelper.AddLog(this, init);
        public Log[] GetLog(string op = null) => RefObject.Log.CodeHelper.GetLog(this, op);

        Guid IReferencable.TypeId => GetMetadata().Id;
        public IEnumerable<Object> GetTablePart(string name)
        {
            switch (name)
            {
                default: throw new OperationError("18E98E730B62", @"Табличная часть не найдена: " + name);
            }
        }
        public void RemoveEmptyLinesFromTableParts()
        {
        }
        public void LoadTableParts()
        {
        }
        public void LinkTableParts(bool finalize)
        {
        }
        [Runtime.Init]
        private static void ΞApiInitΞ()
        {
            Ragtime.Ref<StoredSettings>.Initialize();
            Array<Ref<StoredSettings>>.Initialize();
            OnDeserialized += e => e.LinkTableParts(true);
        }
        [System.Runtime.Serialization.OnDeserialized]
        private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }
        public static EntityEventHandler<StoredSettings> OnDeserialized;
        public static Security.UnsecuredGuard Guard => new Security.UnsecuredGuard();
        Security.IGuard IRefObject.Guard => Guard;


        public static IQueryable<StoredSettings> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);
        public static IQueryable<StoredSettings> PermittedRecords() => PermittedRecords(false);

        [Runtime.Init]
        public static void ΞHierarchyInitΞ()
        {
            var typeId = Metadata.Id;
            OnValidate += (e, getOld, getDiff) =>
            {
                var tree = Ragtime.RefObject.Data.GetTree<StoredSettings>(null, null);
                ApplicationError.ThrowIf(tree.IsSubtreePart(e.ParentRef, e.Ref), "Родитель указан неверно. Указанный родитель является ребенком этой записи или этой же записью");
                ApplicationError.ThrowIf(e.ParentRef != Guid.Empty && !tree.CanHaveChildren(e.ParentRef), "Указанный родитель не может иметь дочерних элементов");
                ApplicationError.ThrowIf(!e.IsFolder && tree.HasChildFolders(e.Ref), "Среди детей элемента имеются папки, что не допускается");
            };
            AfterStore += e => Ragtime.Data.Hierarchy.Service.Update(typeId, e.Ref, e.ParentRef, e.IsFolder, e.CanHaveChildren);
            AfterDelete += (@ref, getOld) => Ragtime.Data.Hierarchy.Service.Forget(typeId);
        }

        public void GenerateLookupText()
        {
            var builder = new FullTextBuilder();
            builder.Add(Presentation, false);
            LookupText = builder.Build();
        }
        [Runtime.Init]
        public static void ΞFullTextLookupInitΞ()
        {
            OnMakeNew.Add(((e, sourceRef) => e.LookupText = null), "FullText", new[] { "Presentation" });
            OnComplete.Add((e => e.GenerateLookupText()), "FullText", new[] { "Presentation" });
        }

        private Traits ΞTraits;
        public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);
        public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
        public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
        public void RemoveTrait<T>() => ΞTraits.Remove<T>();
        public static void OnQueryTrait<T>(Func<StoredSettings, T> handler) where T : ITrait => 
                Traits.SetQueryTraitHandle(typeof(StoredSettings), typeof(T), a => handler(a as StoredSettings));
        ref Traits IRefObject.Traits => ref ΞTraits;
        [Runtime.Init]
        public static void ΞTraitsInitΞ()
        {
            var type = typeof(StoredSettings);
            if (!Trait.Exists(type)) return;
            BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
            OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
            OnComplete += owner => Trait.CodeHelper.Complete(owner);
            OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
            OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
            OnApplyRules += owner => Trait.CodeHelper.ApplyRules(owner);
            BeforeStore += owner => Trait.CodeHelper.BeforeStore(owner);
            AfterStore += (owner) => Trait.CodeHelper.Store(owner);
            BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
            AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, getOld);
            BeforeKill += owner => Trait.CodeHelper.BeforeKill(owner);
            AfterKill += owner => Trait.CodeHelper.AfterKill(owner);
            BeforeRevive += owner => Trait.CodeHelper.BeforeRevive(owner);
            AfterRevive += owner => Trait.CodeHelper.AfterRevive(owner);
        }
        public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef) { return null; }
        public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef) { return null; }
        public static TypedRef GetMaster(Guid @ref) { return new TypedRef(); }
        [Runtime.Init]
        private static void ΞSlavesInitΞ()
        {
            AfterStore.Add(e => {
                            if (e.GetHasValue(1))
                                Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
                        });
            AfterDelete.Add((@ref, getOld) => {
                            Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<StoredSettings>(Metadata.Id, @ref);
                        });
            AfterKill.Add((e) => {
                            Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<StoredSettings>(Metadata.Id, e.Ref);
                            e.ΞSlaves = null;
                            e.SetHasValue(1, false);
                        });
            AfterRevive.Add((e) => {
                            Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<StoredSettings>(Metadata.Id, e.Ref);
                            e.ΞSlaves = null;
                            e.SetHasValue(1, false);
                        });

            BeforeMakeNew.Add(e => 
            {
	                e.Slaves = e.Slaves;
            });
            OnMakeNew.Add((e, sourceRef) => 
            {
	                foreach (var it in e.Slaves) { it.MakeNew(); }
            });
        }

        Metadata.IMetadataObject ImportExport.IExportable.Metadata => Metadata;
        string ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
        string ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;
        void ImportExport.IExportable.Validate() => RefObject.ImportExport.CodeHelper.ExportValidate(this);
        IEnumerable<ImportExport.IExportable> ImportExport.IExportable.GetSlaves() => Slaves.Cast<ImportExport.IExportable>();
        string ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
        string ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;
        bool ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
        void ImportExport.IImportable.Write() => Write();
        void ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
        [DataService.Service("Ragtime.Settings.StoredSettings")]
        internal class ΞDataServiceΞ
        {
            [DataService.Method]
            public static void Queryc7ad90b8291e46d8b7ede8afc63e850f(Ragtime.DataService.Call call)
            {
                var records = Ragtime.Data.DynamicFilterHelper.Where(StoredSettings.PermittedRecords(),
                        call.TryGetParam<Ragtime.Data.DynamicFilter<StoredSettings>>("filter"))
                    .ToArray();
                call.SetResult(records, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
            }
        }
        public class Diff
        {
            public EntityDiff Get(StoredSettings a, StoredSettings b)
            {
                CompareStoredSettings(a, b);
                return _Result.Build();
            }
            bool CompareStoredSettings(StoredSettings a, StoredSettings b)
            {
                bool result = false;
                if (a == null || b == null) return _Result.Set(Metadata, a != b);
                result |= _Result.Set(Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
                result |= _Result.Set(Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
                result |= _Result.Set(Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
                result |= _Result.Set(Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
                result |= _Result.Set(Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
                result |= _Result.Set(Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
                result |= _Result.Set(Metadata.Fields.GetGetter("ParentRef"), a.ParentRef != b.ParentRef);
                result |= _Result.Set(Metadata.Fields.GetGetter("IsFolder"), a.IsFolder != b.IsFolder);
                result |= _Result.Set(Metadata.Fields.GetGetter("CanHaveChildren"), a.CanHaveChildren != b.CanHaveChildren);
                result |= _Result.Set(Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
                result |= _Result.Set(Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
                result |= _Result.Set(Metadata.Fields.GetGetter("ManagerId"), a.ManagerId != b.ManagerId);
                result |= _Result.Set(Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
                result |= _Result.Set(Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
                result |= _Result.Set(Metadata.Fields.GetGetter("Description"), a.Description != b.Description);
                result |= _Result.Set(Metadata.Fields.GetGetter("Icon"), a.Icon != b.Icon);
                result |= _Result.Set(Metadata.Fields.GetGetter("Data"), a.Data != b.Data);
                return result;
            }
            bool CompareStoredSettings(IReadOnlyList<StoredSettings> a, IReadOnlyList<StoredSettings> b)
            {
                bool result = false;
                if (a == b) result = false;
                else if (a == null || b == null) result = true;
                else if (a.Count != b.Count) result = true;
                else
                {
                    for (var i = 0; i < a.Count; i++)
                    {
                        if (CompareStoredSettings(a[i], b[i]))
                        {
                            result = true; break;
                        }
                    }
                }
                return _Result.Set(Metadata, result);
            }
            EntityDiff.Builder _Result = new EntityDiff.Builder();
        }
    }
}
#pragma warning restore CS1591, CS0162, CS0169, CS0108, CS0414
