using System;
using LinqToDB.Mapping;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ragtime;
using System.Collections.Specialized;
using LinqToDB;
using Newtonsoft.Json.Linq;
using Ragtime.Metadata;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Serialization;
using Ragtime.Data;
using Ragtime.Dev;
using Ragtime.ViewModel;
using Ragtime.Client;
using Ragtime.RefObject;
using Ragtime.ImportExport;
using Ragtime.Security;
using Ragtime.Calculation;
using Utils = Ragtime.Utils;

namespace Ragtime.BusinessAnalisys
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Metadata.Metadata("H4sIAAAAAAAACp1VXU8aQRT9K5N5apuyoqlKE8AgCylJq43osxl3BzrNMkt2dlvwCTV9qSYkTV9rP96bqMFI/cC/MPNL+hd6ZwSsK7hpEyCzO3PPOffcO5ffF9fZpVbDQ+9oIJjPc3jWSmNEueO7jNdzOAprqQxeymfXaG116y11QlRxc7hcKGUW7OezqVJmrph6ViotpgpF206VFzPFdHqhnJ4rLmO0QhpUNIlDc3iN1EPWoNZyJBinQhQ48Zhoi5tDOWz7TsEJQQHOZzcYKpKmfshh+Vmeyl9qR+3KE9mXp0jtINmTA3mu9uQl7F3BzkBe4lHIay8KiBcPVN2JgUew6mNUcTRVjaAaSTUpTxEvxGgmn62GfkDqdChxmMJmPIXNW+0miDpRwMI2spkgWx4Ft8IgomavzKjnDuFW33MagKsYQTzoPZTH6iPoOle7T5E8h48c6NxUR+en9pC8hmVfnqiuPAPlV3KgE7rjDkYAuO7n8JPhyqoIwzPSsMGsF8x1KZ8iasUcuXX/i+aWp6oD7JoPflQHBPS0jRitt5sQxDjYZdMaibxwCq4+GIP+AYKvYxmo7ghz7OlN5MPo1Td+ENpUOAEz6DGmQ5DdVzvGM91Cj0B8Rx4BJVj8eMQowgA6HqNh0a0q24a3s+l0EvtLn9f/hRw8lD1T1WNdxAQBDdJKLtsaFaBvuohvYPIZ9P2FOtBdr3an+j7VhfQ9UiiRjjEtPLmyscs27k6IjBo0uWsqXISEO1Q/xTh+Qu3OAPgS7LxQXdV5OIG5+fnEFg0IF0zD38/oq74C8P2gSzdOY9pMs0b5WdWQhPSV71LvFj2xmXXMfQnf4ebpag3g9plO+i8ZZpVou1inQYNxMqGTPql9mFP7IMRIKLWaAVCaPYNtDUO9xDQdEseGFKGmPd2f6gDmNZQYbs2osFu+D6CAUuEubQ1RlttmvGFkoMXfU3XyyZtxcue0flVxTcDM+F8u/wec7vIxGgcAAA==", true)]
    [Metadata.MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.DocAction", "Ragtime.BusinessAnalisys.DocAction", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\DataFlow\\DocAction\\DocAction.metadata")]
    [Metadata.MetadataItem(typeof(DocAction), "fae86d91-e82c-4ee7-acdd-f78c006f02cb", "")]
    [Table("Ragtime_BusinessAnalisys_DocAction", IsColumnAttributeRequired = true)]
    public partial class DocAction:
        IDocInstance,
        IDocAction,
        IRefObject,
        Ragtime.RefObject.IReferencable,
        IAny,
        IHasFulltextLookup,
        ISlave,
        IExportable,
        IImportable
    {
        public static Metadata.RefObject Metadata { get { return Ragtime.Metadata.Cataloque.GetItem<Metadata.RefObject>(typeof(DocAction), true); } }
        public Metadata.RefObject GetMetadata() => Metadata;

        public static Event<EntityEventHandler<DocAction>> BeforeMakeNew = new Event<EntityEventHandler<DocAction>>();
        public static Event<NewEventHandler<Guid,DocAction>> OnMakeNew = new Event<NewEventHandler<Guid,DocAction>>();
        public static Event<EntityEventHandler<DocAction>> OnComplete = new Event<EntityEventHandler<DocAction>>();
        public static Event<CalculationEventHandler<DocAction>> OnCalculate = new Event<CalculationEventHandler<DocAction>>();
        public static Event<ValidateEventHandler<DocAction>> OnValidate = new Event<ValidateEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> OnApplyRules = new Event<EntityEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> BeforeStore = new Event<EntityEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> AfterStore = new Event<EntityEventHandler<DocAction>>();
        public static Event<DeleteEventHandler<Guid,DocAction>> BeforeDelete = new Event<DeleteEventHandler<Guid,DocAction>>();
        public static Event<DeleteEventHandler<Guid,DocAction>> AfterDelete = new Event<DeleteEventHandler<Guid,DocAction>>();
        public static Event<EntityEventHandler<DocAction>> BeforeKill = new Event<EntityEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> AfterKill = new Event<EntityEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> BeforeRevive = new Event<EntityEventHandler<DocAction>>();
        public static Event<EntityEventHandler<DocAction>> AfterRevive = new Event<EntityEventHandler<DocAction>>();
        public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

        public static EntityEventHandler<DocAction> OnDeserialized;

        private Guid ΞRef;
        private Guid ΞFamilyRef;
        private string ΞPresentation;
        private bool ΞHidden;
        private List<Log> ΞLog;
        private List<IRefObject> ΞSlaves;
        private Guid ΞVer;
        private bool ΞKilled;
        private string ΞLookupText;
        private Guid ΞOwnerRef;
        private Ragtime.RefObject.IReferencable ΞOwner;
        private Guid ΞOwnerTypeId;
        private int ΞN;
        private DocActionType ΞType;
        private string ΞShortDescription;
        private string ΞLongDescription;
        private string ΞResultDescription;
        private Guid ΞDocTypeRef;
        private Document ΞDocType;
        private string ΞInstanceName;
        private Guid ΞTransitionRef;
        private Document.StateModelTransition ΞTransition;
        private Guid ΞStateRef;
        private Document.StateModelState ΞState;
        private bool ΞIsTermination;
        private bool ΞScan;
        public DocInstanceKey Key { get { return new DocInstanceKey(this); } }

        string IDocAction.Description
        {
            get { return ShortDescription; }
        }

        [UiAttribute]
        void AutoFill()
        {
            DoComplete();
        }

        internal static DocAction[] GetList(Guid ownerRef)
        {
            return ownerRef == Guid.Empty ? new DocAction[] { } : Records().Where(_ => _.OwnerRef == ownerRef).ToArray();
        }

        [Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
        [ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
        public Guid Ref
        {
            get
            {
                return ΞRef;
            }
            set
            {
                ΞRef = value;
                DoAfterChangeRef(value);
            }
        }

        void DoAfterChangeRef(Guid value)
        {
            LinkTableParts(false);
        }

        public static Metadata.Field RefMetadata { get { return Metadata.Fields.Get("Ref"); } }

        [Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
        public Guid FamilyRef
        {
            get
            {
                return ΞFamilyRef;
            }
            set
            {
                ΞFamilyRef = value;
            }
        }

        public static Metadata.Field FamilyRefMetadata { get { return Metadata.Fields.Get("FamilyRef"); } }

        [Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
        public string Presentation
        {
            get
            {
                return ΞPresentation;
            }
            set
            {
                ΞPresentation = value;
            }
        }

        public static Metadata.Field PresentationMetadata { get { return Metadata.Fields.Get("Presentation"); } }

        [Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
        [ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
        public bool Hidden
        {
            get
            {
                return ΞHidden;
            }
            set
            {
                ΞHidden = value;
            }
        }

        public static Metadata.Field HiddenMetadata { get { return Metadata.Fields.Get("Hidden"); } }

        public List<Log> Log
        {
            get
            {
                if( GetHasValue(0) )
                    return ΞLog;
                SetHasValue(0);
                return ΞLog;
            }
            set
            {
                ΞLog = value;
                SetHasValue(0);
            }
        }

        public static Metadata.Field LogMetadata { get { return Metadata.Fields.Get("Log"); } }

        public List<IRefObject> Slaves
        {
            get
            {
                if( GetHasValue(1) )
                    return ΞSlaves;
                DoLoadSlaves(ref ΞSlaves);
                SetHasValue(1);
                return ΞSlaves;
            }
            set
            {
                ΞSlaves = value;
                SetHasValue(1);
            }
        }

        void DoLoadSlaves(ref List<IRefObject> value)
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
        }

        public static Metadata.Field SlavesMetadata { get { return Metadata.Fields.Get("Slaves"); } }

        [Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
        public Guid Ver
        {
            get
            {
                return ΞVer;
            }
            set
            {
                ΞVer = value;
            }
        }

        public static Metadata.Field VerMetadata { get { return Metadata.Fields.Get("Ver"); } }

        [Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
        [ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
        public bool Killed
        {
            get
            {
                return ΞKilled;
            }
            set
            {
                ΞKilled = value;
            }
        }

        public static Metadata.Field KilledMetadata { get { return Metadata.Fields.Get("Killed"); } }

        [Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true)]
        public string LookupText
        {
            get
            {
                return ΞLookupText;
            }
            set
            {
                ΞLookupText = value;
            }
        }

        public static Metadata.Field LookupTextMetadata { get { return Metadata.Fields.Get("LookupText"); } }

        [Column("OwnerRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)]
        public Guid OwnerRef
        {
            get
            {
                return ΞOwnerRef;
            }
            set
            {
                ΞOwnerRef = value;
            }
        }

        public static Metadata.Field OwnerRefMetadata { get { return Metadata.Fields.Get("OwnerRef"); } }

        [Association(ThisKey = "OwnerRef,OwnerTypeId", OtherKey = "Ref,TypeId", CanBeNull = true)]
        public Ragtime.RefObject.IReferencable Owner
        {
            get
            {
                return CodeHelper.GetCached (OwnerRef, OwnerTypeId, ref ΞOwner);
            }
            set
            {
                CodeHelper.SetCached
                (
                    ref ΞOwner, value,
                    a => OwnerRef = a, a => OwnerTypeId = a
                );
            }
        }

        public string OwnerPresentation { get { return Ragtime.Presentation.Service.Get(OwnerTypeId, OwnerRef); } }

        [Column("OwnerTypeId", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "OwnerTypeId", DataType = DataType.Guid)]
        public Guid OwnerTypeId
        {
            get
            {
                return ΞOwnerTypeId;
            }
            set
            {
                ΞOwnerTypeId = value;
            }
        }

        public static Metadata.Field OwnerTypeIdMetadata { get { return Metadata.Fields.Get("OwnerTypeId"); } }

        [Column("N", CanBeNull = false, DataType = DataType.Int32)]
        [ColumnDeclaration(Name = "N", DataType = DataType.Int32)]
        public int N
        {
            get
            {
                return ΞN;
            }
            set
            {
                ΞN = value;
            }
        }

        public static Metadata.Field NMetadata { get { return Metadata.Fields.Get("N"); } }

        [Column("Type", CanBeNull = false, DataType = DataType.Int16)]
        [ColumnDeclaration(Name = "Type", DataType = DataType.Int16)]
        public DocActionType Type
        {
            get
            {
                return ΞType;
            }
            set
            {
                ΞType = value;
            }
        }

        public static Metadata.Field TypeMetadata { get { return Metadata.Fields.Get("Type"); } }
        public string TypePresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("405261d5-7766-4996-b67c-77edd17621dc"), Type); } }

        [Column("ShortDescription", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "ShortDescription", DataType = DataType.NVarChar, Length = 100, Null = true)]
        public string ShortDescription
        {
            get
            {
                return ΞShortDescription;
            }
            set
            {
                ΞShortDescription = value;
            }
        }

        public static Metadata.Field ShortDescriptionMetadata { get { return Metadata.Fields.Get("ShortDescription"); } }

        [Column("LongDescription", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "LongDescription", DataType = DataType.NVarChar, Length = 2147483647, Null = true)]
        public string LongDescription
        {
            get
            {
                return ΞLongDescription;
            }
            set
            {
                ΞLongDescription = value;
            }
        }

        public static Metadata.Field LongDescriptionMetadata { get { return Metadata.Fields.Get("LongDescription"); } }

        [Column("ResultDescription", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "ResultDescription", DataType = DataType.NVarChar, Length = 1000, Null = true)]
        public string ResultDescription
        {
            get
            {
                return ΞResultDescription;
            }
            set
            {
                ΞResultDescription = value;
            }
        }

        public static Metadata.Field ResultDescriptionMetadata { get { return Metadata.Fields.Get("ResultDescription"); } }

        [Column("DocTypeRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "DocTypeRef", DataType = DataType.Guid)]
        public Guid DocTypeRef
        {
            get
            {
                return ΞDocTypeRef;
            }
            set
            {
                ΞDocTypeRef = value;
            }
        }

        public static Metadata.Field DocTypeRefMetadata { get { return Metadata.Fields.Get("DocTypeRef"); } }

        [Association(ThisKey = "DocTypeRef", OtherKey = "Ref", CanBeNull = true)]
        public Document DocType
        {
            get
            {
                return CodeHelper.GetCached (DocTypeRef, ref ΞDocType);
            }
            set
            {
                CodeHelper.SetCached
                (
                    ref ΞDocType, value,
                    a => DocTypeRef = a
                );
            }
        }

        public string DocTypePresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), DocTypeRef); } }

        [Column("InstanceName", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "InstanceName", DataType = DataType.NVarChar, Length = 255, Null = true)]
        public string InstanceName
        {
            get
            {
                return ΞInstanceName;
            }
            set
            {
                ΞInstanceName = value;
            }
        }

        public static Metadata.Field InstanceNameMetadata { get { return Metadata.Fields.Get("InstanceName"); } }

        [Column("TransitionRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "TransitionRef", DataType = DataType.Guid)]
        public Guid TransitionRef
        {
            get
            {
                return ΞTransitionRef;
            }
            set
            {
                ΞTransitionRef = value;
            }
        }

        public static Metadata.Field TransitionRefMetadata { get { return Metadata.Fields.Get("TransitionRef"); } }

        [Association(ThisKey = "TransitionRef", OtherKey = "Ref", CanBeNull = true)]
        public Document.StateModelTransition Transition
        {
            get
            {
                return CodeHelper.GetCached (TransitionRef, ref ΞTransition);
            }
            set
            {
                CodeHelper.SetCached
                (
                    ref ΞTransition, value,
                    a => TransitionRef = a
                );
            }
        }

        public string TransitionPresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("28085eb3-76a3-8c0e-a6a0-4966dfe6a545"), TransitionRef); } }

        [Column("StateRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "StateRef", DataType = DataType.Guid)]
        public Guid StateRef
        {
            get
            {
                return ΞStateRef;
            }
            set
            {
                ΞStateRef = value;
            }
        }

        public static Metadata.Field StateRefMetadata { get { return Metadata.Fields.Get("StateRef"); } }

        [Association(ThisKey = "StateRef", OtherKey = "Ref", CanBeNull = true)]
        public Document.StateModelState State
        {
            get
            {
                return CodeHelper.GetCached (StateRef, ref ΞState);
            }
            set
            {
                CodeHelper.SetCached
                (
                    ref ΞState, value,
                    a => StateRef = a
                );
            }
        }

        public string StatePresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("5e3e26fc-da32-b040-e5d4-50e892597917"), StateRef); } }

        [ExpressionMethodAttribute("ΞIsTerminationExpression")]
        [Metadata.VirtualField("State.Terminal","StateRef")]
        public bool IsTermination
        {
            get
            {
                if( GetHasValue(2) )
                    return ΞIsTermination;
                return ΞIsTerminationLambda(this);
            }
            set
            {
                ΞIsTermination = value;
                SetHasValue(2);
            }
        }
        static Expression<Func<DocAction, bool>> ΞIsTerminationExpression()
        {
            return _ => _.State.Terminal;
        }

        static Func<DocAction,bool> ΞIsTerminationLambda { get { return a => a.State?.Terminal ?? false; } }
        public static Metadata.Field IsTerminationMetadata { get { return Metadata.Fields.Get("IsTermination"); } }

        [Column("Scan", CanBeNull = false, DataType = DataType.Boolean)]
        [ColumnDeclaration(Name = "Scan", DataType = DataType.Boolean)]
        public bool Scan
        {
            get
            {
                return ΞScan;
            }
            set
            {
                ΞScan = value;
            }
        }

        public static Metadata.Field ScanMetadata { get { return Metadata.Fields.Get("Scan"); } }

        BitVector32 ΞHasValue = new BitVector32();

        bool GetHasValue(int flag)
        {
            return ΞHasValue[1 << flag];
        }

        void SetHasValue(int flag, bool value = true)
        {
            ΞHasValue[1 << flag] = value;
        }

        public static ITable<DocAction> Table()
        {
            return Database.GetTable<DocAction>();
        }

        public static ITable<T> Table<T>() where T: DocAction
        {
            return Database.GetTable<T>();
        }

        public static ITable<DocAction> Table( bool withCalculatedFields )
        {
            return Database.GetTable<DocAction>();
        }

        public static IQueryable<DocAction> ApplyParameters( IQueryable<DocAction> data, Parameters parameters )
        {
            parameters.Complete();
            parameters.Validate();
            data = data.Where( parameters.GetFilter<DocAction>() );
            if( !parameters.WithKilled )
                data = data.Where(_ => !_.Killed );
            return data;
        }

        public static RuleSet GetRuleSet( object _entity )
        {
            var entity = _entity as DocAction;
            var ruleSet = new RuleSet();
            if( entity != null )
                foreach( var trait in entity.ΞTraits.GetActive(entity) )
                    ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
            ruleSet.TurnRecommendedIntoRequired();
            entity?.DoGetRuleSet(ruleSet);
            if( entity?.Killed ?? false )
                ruleSet.ReadOnly();
            return ruleSet;
        }

        void DoGetRuleSet( RuleSet ruleSet )
        {
        }

        public void MakeNew()
        {
            BeforeMakeNew.Delegate?.Invoke(this);
            var sourceRef = Ref;
            Ref = Guid.Empty;
            FamilyRef = Guid.Empty;
            Killed = false;
            OnMakeNew.Delegate?.Invoke(this, sourceRef);
        }

        public static IQueryable<DocAction> Records( bool withKilled, bool withHidden )
        {
            IQueryable<DocAction> result = Table(true);
            if( !withKilled )
                result = result.Where(_ => !_.Killed);
            if( !withHidden )
                result = result.Where(_ => !_.Hidden);
            return result;
        }

        public static IQueryable<DocAction> Records()
        {
            return Records(false, false);
        }

        public static IQueryable<DocAction> Records( bool withKilled )
        {
            return Records(withKilled, false);
        }

        public void GeneratePresentation()
        {
            Presentation = null;
            GetPresentation();
            if( string.IsNullOrEmpty(Presentation) )
                Presentation = Ref.ToString();
        }

        void GetPresentation()
        {
            Presentation = ShortDescription ?? TransitionPresentation ?? DocTypePresentation ?? "(действие)";
        }

        public static string PresentationOf( Guid @ref, string defaultValue = "(неизвестно)" )
        {
            return Ragtime.Presentation.Service.Get(Guid.Parse("fae86d91-e82c-4ee7-acdd-f78c006f02cb"), @ref) ?? defaultValue;
        }

        [Runtime.Init]
        static void ΞPresentationInitΞ()
        {
            var typeId = Guid.Parse("fae86d91-e82c-4ee7-acdd-f78c006f02cb");
            OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", "Numerator");
            OnComplete.Add(e => e.GeneratePresentation(), "Presentation", "Numerator");
            Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", "Numerator");
            AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", "Numerator");
        }

        public static DocAction Get( Guid @ref, bool withTableParts = false )
        {
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, "C549B6378222.DocAction", string.Format("DocAction не найден.Ref={0}", @ref));
            return result;
        }

        public static DocAction TryGet( Guid @ref, bool withTableParts = false )
        {
            var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
            if( result != null && withTableParts )
                result.LoadTableParts();
            return result;
        }

        public void Write()
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                Complete();
                Calculate(null);
                Validate();
                Store();
                transaction.Commit();
            }
        }

        public static void Write( IEnumerable<DocAction> records )
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                foreach( var entity in records )
                {
                    entity.Complete();
                    entity.Calculate(null);
                    entity.Validate();
                }
                Store(records);
                transaction.Commit();
            }
        }

        public void Complete()
        {
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            DoComplete();
            ApplyRules();
            if( NullOrEmpty.IsNullOrEmpty(FamilyRef) )
                FamilyRef = Ref;
        }

        void DoComplete()
        {
            if( DocTypeRef == Guid.Empty )
            {
                TransitionRef = Guid.Empty;
                StateRef = Guid.Empty;
            }
            switch( Type )
            {
                case DocActionType.Manual:
                case DocActionType.Termination:
                    TransitionRef = Guid.Empty;
                    StateRef = Guid.Empty;
                    break;
                case DocActionType.Declaration:
                    TransitionRef = Guid.Empty;
                    break;
                case DocActionType.Transition:
                    var transition = Document.StateModelTransition.TryGet(TransitionRef, false);
                    StateRef = transition?.To?.Ref ?? StateRef;
                    break;
            }
            if( N == 0 )
            {
                using( Database.UseMarsClone() )
                {
                    N = Records().Where(_ => _.OwnerRef == OwnerRef && _.OwnerTypeId == OwnerTypeId).Count() + 1;
                }
            }
        }

        public IEnumerable<string> Calculate( IEnumerable<string> sources = null )
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> setResult = value =>
            {
                foreach( var path in value )
                    result.Add(path);
            };
            OnCalculate.Delegate?.Invoke(this, sources, setResult);
            return result;
        }

        public void Validate()
        {
            DocAction old = null;
            Func<DocAction> getOld = () =>
            {
                if( old == null && Ref != Guid.Empty )
                {
                    using( Database.UseMarsClone() )
                    {
                        old = TryGet(Ref, false);
                    }
                }
                return old;
            };
            EntityDiff diff = null;
            Func<EntityDiff> getDiff = () =>
            {
                if( diff == null )
                    diff = new Diff().Get(getOld(), this);
                return diff;
            };
            var ruleSet = GetRuleSet(this);
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

            void CheckRequired( FieldState state, bool isEmpty, string caption )
            {
                ApplicationError.ThrowIf(state.Required == true && isEmpty, () => "Поле '" + caption + "': значение не указано. Расположение: " + location);
            }

            CheckRequired(ruleSet.Ref, NullOrEmpty.IsNullOrEmpty(Ref), "Ссылка");
            CheckRequired(ruleSet.FamilyRef, NullOrEmpty.IsNullOrEmpty(FamilyRef), "FamilyRef");
            CheckRequired(ruleSet.Presentation, string.IsNullOrWhiteSpace(Presentation), "Заголовок");
            CheckRequired(ruleSet.Hidden, NullOrEmpty.IsNullOrEmpty(Hidden), "Признак скрытой записи");
            CheckRequired(ruleSet.Ver, NullOrEmpty.IsNullOrEmpty(Ver), "Ver");
            CheckRequired(ruleSet.Killed, NullOrEmpty.IsNullOrEmpty(Killed), "Удалено");
            CheckRequired(ruleSet.LookupText, string.IsNullOrWhiteSpace(LookupText), "LookupText");
            CheckRequired(ruleSet.Owner, NullOrEmpty.IsNullOrEmpty(OwnerRef), "Объект, к которому привязано действие");
            CheckRequired(ruleSet.OwnerTypeId, NullOrEmpty.IsNullOrEmpty(OwnerTypeId), "OwnerTypeId");
            CheckRequired(ruleSet.N, NullOrEmpty.IsNullOrEmpty(N), "Номер по порядку");
            CheckRequired(ruleSet.ShortDescription, string.IsNullOrWhiteSpace(ShortDescription), "Описание (кратко)");
            CheckRequired(ruleSet.LongDescription, string.IsNullOrWhiteSpace(LongDescription), "Описание (подробно)");
            CheckRequired(ruleSet.ResultDescription, string.IsNullOrWhiteSpace(ResultDescription), "Результат действия");
            CheckRequired(ruleSet.DocType, NullOrEmpty.IsNullOrEmpty(DocTypeRef), "Тип документа");
            CheckRequired(ruleSet.InstanceName, string.IsNullOrWhiteSpace(InstanceName), "Экземпляр");
            CheckRequired(ruleSet.Transition, NullOrEmpty.IsNullOrEmpty(TransitionRef), "Переход");
            CheckRequired(ruleSet.State, NullOrEmpty.IsNullOrEmpty(StateRef), "Состояние");
            CheckRequired(ruleSet.Scan, NullOrEmpty.IsNullOrEmpty(Scan), "Создать скан");

            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
            DoValidate(getOld, getDiff);
        }

        void DoValidate( Func<DocAction> getOld, Func<EntityDiff> getDiff )
        {
            OperationError.ThrowIf(NullOrEmpty.IsNullOrEmpty(OwnerTypeId), "C5FF75EF88D0", "Bad OwnerType");
        }

        public void ApplyRules()
        {
            if( NullOrEmpty.IsNullOrEmpty(Ref) )
                Ref = DbId.New();
            if( Presentation != null && Presentation.Length > 255 )
                Presentation = Presentation.Substring(0, 255);
            if( LookupText != null && LookupText.Length > 1000 )
                LookupText = LookupText.Substring(0, 1000);
            OnApplyRules.Delegate?.Invoke(this);
        }

        public void Store()
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                ΞPreStore();
                BeforeStore.Delegate?.Invoke(this);
                Database.InsertOrReplace(this);
                WriteLog();
                AfterStore.Delegate?.Invoke(this);
                transaction.Commit();
            }
            Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
        }

        public static void Store( IEnumerable<DocAction> records )
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                foreach( var entity in records )
                {
                    entity.ΞPreStore();
                    BeforeStore.Delegate?.Invoke(entity);
                }
                Database.Merge(records, 0);
                WriteLog(records);
                foreach( var entity in records )
                    AfterStore.Delegate?.Invoke(entity);
                transaction.Commit();
            }
            foreach( var entity in records )
                Ragtime.RefObject.Signal.Notify(Metadata.Id, entity.FamilyRef, entity.Ver);
        }

        void ΞPreStore()
        {
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            if( Presentation != null && Presentation.Length > 255 )
                Presentation = Presentation.Substring(0, 255);
            if( LookupText != null && LookupText.Length > 1000 )
                LookupText = LookupText.Substring(0, 1000);
            ApplicationError.ThrowIf(ShortDescription != null && ShortDescription.Length > 100, () => "Поле 'Описание (кратко)' слишком длинное. Расположение: " + location);
            ApplicationError.ThrowIf(ResultDescription != null && ResultDescription.Length > 1000, () => "Поле 'Результат действия' слишком длинное. Расположение: " + location);
            ApplicationError.ThrowIf(InstanceName != null && InstanceName.Length > 255, () => "Поле 'Экземпляр' слишком длинное. Расположение: " + location);
        }

        public static void Delete( Guid @ref )
        {
            DocAction old;
            using( Database.UseMarsClone() )
            {
                old = TryGet(@ref, false);
            }
            Delete(@ref, () => old);
        }

        static void Delete( Guid @ref, Func<DocAction> getOld )
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                BeforeDelete.Delegate?.Invoke(@ref, getOld);
                _Delete(@ref);
                AfterDelete.Delegate?.Invoke(@ref, getOld);
                transaction.Commit();
            }
        }

        static void _Delete( Guid @ref )
        {
            Table().Where(_ => _.Ref == @ref).Delete();
        }

        void IRefObject._Delete()
        {
            _Delete(Ref);
        }

        public void Delete()
        {
            Delete(Ref, () => this);
        }

        public void Kill()
        {
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                BeforeKill.Delegate?.Invoke(this);
                Killed = true;
                Store();
                AfterKill.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }

        public void Revive()
        {
            OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
            using( var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified) )
            {
                BeforeRevive.Delegate?.Invoke(this);
                Killed = false;
                Write();
                AfterRevive.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }

        public void Present()
        {
        }

        public void WriteLog()
        {
            Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
        }

        public static void WriteLog( IEnumerable<DocAction> records )
        {
            Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
        }

        public void AddLog( Log logRecord )
        {
            Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
        }

        public Log AddLog( Action<Log> init )
        {
            return Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
        }

        public Log[] GetLog( string op = null )
        {
            return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
        }

        Guid Ragtime.RefObject.IReferencable.TypeId
        {
            get { return GetMetadata().Id; }
        }

        public IEnumerable<object> GetTablePart( string name )
        {
            throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
        }

        public void RemoveEmptyLinesFromTableParts()
        {
        }

        public void LoadTableParts()
        {
        }

        public void LinkTableParts( bool finalize )
        {
        }
    }

    public partial class DocAction
    {
        [MetadataAttribute( typeof(DocAction), "Parameters", true )]
        public new class Parameters: Ragtime.Data.Parameters
        {
            public static Metadata.Parameter.Collection Metadata { get { return DocAction.Metadata.Parameters; } }

            /// <summary>
            /// 'в том числе удаленные'
            /// </summary>
            public bool WithKilled { get; set; }
            public static Metadata.Parameter WithKilledMetadata { get { return Metadata.Get("WithKilled"); } }

            public override void Complete()
            {
                if( !HasValue("WithKilled") )
                    WithKilled = false;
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
    }

    public partial class DocAction
    {
        public class Diff
        {
            EntityDiff.Builder _Result = new EntityDiff.Builder();

            public EntityDiff Get(DocAction a, DocAction b)
            {
                CompareDocAction(a, b);
                return _Result.Build();
            }

            bool CompareDocAction(DocAction a, DocAction b)
            {
                bool result = false;
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("OwnerTypeId"), a.OwnerTypeId != b.OwnerTypeId);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("N"), a.N != b.N);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Type"), a.Type != b.Type);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("ShortDescription"), a.ShortDescription != b.ShortDescription);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("LongDescription"), a.LongDescription != b.LongDescription);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("ResultDescription"), a.ResultDescription != b.ResultDescription);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("DocTypeRef"), a.DocTypeRef != b.DocTypeRef);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("InstanceName"), a.InstanceName != b.InstanceName);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("TransitionRef"), a.TransitionRef != b.TransitionRef);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("StateRef"), a.StateRef != b.StateRef);
                result |= _Result.Set(DocAction.Metadata.Fields.GetGetter("Scan"), a.Scan != b.Scan);
                return result;
            }

            bool CompareDocAction(IReadOnlyList<DocAction> a, IReadOnlyList<DocAction> b)
            {
                bool result = false;
                if( a == b )
                    result = false;
                else if( a == null || b == null )
                    result = true;
                else if( a.Count != b.Count )
                    result = true;
                else
                    for( int count = 0, n = a.Count; count < n; count++ )
                        if( CompareDocAction(a[count], b[count]) )
                        {
                            result = true;
                            break;
                        }
                return _Result.Set(DocAction.Metadata, result);
            }
        }
    }

    public partial class DocAction
    {
        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet: IRuleSet
        {
            public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnore]
            public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnore]
            public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Owner = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState OwnerTypeId = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState N = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Type = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState ShortDescription = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState LongDescription = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState ResultDescription = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState DocType = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState InstanceName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Transition = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState State = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState IsTermination = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Scan = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

            public readonly Dictionary<Guid,IRuleSet> Traits = new Dictionary<Guid,IRuleSet>();

            public void ForEach( Action<FieldState> action )
            {
                if( action == null )
                    return;
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                action(Owner);
                action(OwnerTypeId);
                action(N);
                action(Type);
                action(ShortDescription);
                action(LongDescription);
                action(ResultDescription);
                action(DocType);
                action(InstanceName);
                action(Transition);
                action(State);
                action(IsTermination);
                action(Scan);
                foreach( var trait in Traits.Values )
                    trait.ForEach(action);
            }

            public void ReadOnly()
            {
                ForEach(a => a.ReadOnly = true);
            }

            public void TurnRecommendedIntoRequired()
            {
                ForEach(a => { if( a.Recommended == true ) a.Required = true; });
            }
        }
    }

    public partial class DocAction
    {
        [DataService.Service("Ragtime.BusinessAnalisys.DocAction")]
        internal class ΞDataServiceΞ
        {
            [DataService.Method]
            public static void Queryfae86d91e82c4ee7acddf78c006f02cb(DataService.Call call)
            {
                DocAction[] result;
                result = DocAction.PermittedRecords(false).Where(call.TryGetParam<Ragtime.Data.DynamicFilter<DocAction>>("filter")).ToArray();
                call.SetResult(result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
            }
        }
    }

    public partial class DocAction
    {
        [Runtime.Init]
        static void ΞApiInitΞ()
        {
            Ref<DocAction>.Initialize();
            Array<Ref<DocAction>>.Initialize();
            // компенсация для десериализации
            OnDeserialized += e => e.LinkTableParts(true);
        }

        [System.Runtime.Serialization.OnDeserialized]
        void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }
    }

    public partial class DocAction: ISlave
    {
        Guid ISlave.OwnerRef
        {
            get { return OwnerRef; }
            set { OwnerRef = value; }
        }

        public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
        {
            return Table()
                .Where(_ => _.OwnerTypeId == masterTypeId && _.OwnerRef == masterRef)
                .AsEnumerable()
                .Cast<IRefObject>();
        }

        public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
        {
            return Table()
                .Where(_ => _.OwnerTypeId == masterTypeId && _.OwnerRef == masterRef)
                .Select(_ => _.Ref)
                .ToArray();
        }

        public static TypedRef GetMaster(Guid @ref)
        {
            return Table()
                .Where(_ => _.Ref == @ref)
                .Select(_ => new TypedRef(_.OwnerRef, _.OwnerTypeId))
                .FirstOrDefault();
        }
    }

    public partial class DocAction
    {
        [Runtime.Init]
        static void ΞSlavesInitΞ()
        {
            AfterStore.Add
            (
                e =>
                {
                    if( e.GetHasValue(1) )
                        Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
                }
            );
            AfterDelete.Add
            (
                (@ref, getOld) =>
                {
                    Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<DocAction>(Metadata.Id, @ref);
                }
            );
            AfterKill.Add
            (
                e =>
                {
                    Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<DocAction>(Metadata.Id, e.Ref);
                    e.ΞSlaves = null;
                    e.SetHasValue(1, false);
                }
            );
            AfterRevive.Add
            (
                e =>
                {
                    Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<DocAction>(Metadata.Id, e.Ref);
                    e.ΞSlaves = null;
                    e.SetHasValue(1, false);
                }
            );
            BeforeMakeNew.Add
            (
                e =>
                {
                    e.Slaves = e.Slaves;
                }
            );
            OnMakeNew.Add
            (
                (e, sourceRef) =>
                {
                    foreach( var slave in e.Slaves )
                        slave.MakeNew();
                }
            );
            AfterStore += e => Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave(e.OwnerTypeId, e.OwnerRef, e);
        }
    }

    public partial class DocAction
    {
        Metadata.IMetadataObject IExportable.Metadata
        {
            get { return Metadata; }
        }

        string IExportable.GetKey()
        {
            return string.Format("{0}[{1}]", Metadata.FullName, Ref);
        }

        string IExportable.Title
        {
            get { return Metadata.Ui.Caption + " - " + Presentation; }
        }

        void IExportable.Validate()
        {
            Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
        }

        IEnumerable<IExportable> IExportable.GetSlaves()
        {
            return Slaves.Cast<IExportable>();
        }

        string IImportable.GetKey()
        {
            return string.Format("{0}[{1}]", Metadata.FullName, Ref);
        }

        string IImportable.Title
        {
            get { return Metadata.Ui.Caption + " - " + Presentation; }
        }

        bool IImportable.Prepare(JObject data)
        {
            return Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
        }

        void IImportable.Write()
        {
            Write();
        }

        void IImportable.Delete(JObject data)
        {
            Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
        }
    }

    public partial class DocAction
    {
        public static UnsecuredGuard Guard { get { return new UnsecuredGuard(); } }
        IGuard IRefObject.Guard { get { return Guard; } }

        public static IQueryable<DocAction> PermittedRecords(bool withKilled)
        {
            return Records(withKilled);
        }

        public static IQueryable<DocAction> PermittedRecords()
        {
            return PermittedRecords(false);
        }
    }

    public partial class DocAction: IHasFulltextLookup
    {
        bool IRefObject.IsFolder
        {
            get { return false; }
            set { }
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
            OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", "Presentation");
            OnComplete.Add
            (
                e =>
                {
                    e.GenerateLookupText();
                }
                , "FullText", "Presentation"
            );
        }
    }

    public partial class DocAction
    {
        public class Calculation: Ragtime.Calculation.Record
        {
            DocAction _Value;

            public Calculation(DocAction value): base(Guid.Parse("fae86d91-e82c-4ee7-acdd-f78c006f02cb"))
            {
                _Value = value;
            }

            public Guid Ref { get { return GetValue<Calculation, Guid>(_RefProperty); } }
            public Guid FamilyRef { get { return GetValue<Calculation, Guid>(_FamilyRefProperty); } }
            public string Presentation { get { return GetValue<Calculation, string>(_PresentationProperty); } }
            public bool Hidden { get { return GetValue<Calculation, bool>(_HiddenProperty); } }
            public List<Log> Log { get { return GetValue<Calculation, List<Log>>(_LogProperty); } }
            public List<IRefObject> Slaves { get { return GetValue<Calculation, List<IRefObject>>(_SlavesProperty); } }
            public Guid Ver { get { return GetValue<Calculation, Guid>(_VerProperty); } }
            public bool Killed { get { return GetValue<Calculation, bool>(_KilledProperty); } }
            public string LookupText { get { return GetValue<Calculation, string>(_LookupTextProperty); } }
            public Guid OwnerRef { get { return GetValue<Calculation, Guid>(_OwnerRefProperty); } }
            public Ragtime.RefObject.IReferencable Owner { get { return GetReferenceValue<Calculation, Ragtime.RefObject.IReferencable>(_OwnerRefProperty, _OwnerProperty); } }
            public Guid OwnerTypeId { get { return GetValue<Calculation, Guid>(_OwnerTypeIdProperty); } }
            public int N { get { return GetValue<Calculation, int>(_NProperty); } }
            public DocActionType Type { get { return GetValue<Calculation, DocActionType>(_TypeProperty); } }
            public string ShortDescription { get { return GetValue<Calculation, string>(_ShortDescriptionProperty); } }
            public string LongDescription { get { return GetValue<Calculation, string>(_LongDescriptionProperty); } }
            public string ResultDescription { get { return GetValue<Calculation, string>(_ResultDescriptionProperty); } }
            public Guid DocTypeRef { get { return GetValue<Calculation, Guid>(_DocTypeRefProperty); } }
            public Document DocType { get { return GetReferenceValue<Calculation, Document>(_DocTypeRefProperty, _DocTypeProperty); } }
            public string InstanceName { get { return GetValue<Calculation, string>(_InstanceNameProperty); } }
            public Guid TransitionRef { get { return GetValue<Calculation, Guid>(_TransitionRefProperty); } }
            public Document.StateModelTransition Transition { get { return GetReferenceValue<Calculation, Document.StateModelTransition>(_TransitionRefProperty, _TransitionProperty); } }
            public Guid StateRef { get { return GetValue<Calculation, Guid>(_StateRefProperty); } }
            public Document.StateModelState State { get { return GetReferenceValue<Calculation, Document.StateModelState>(_StateRefProperty, _StateProperty); } }
            public bool IsTermination { get { return GetValue<Calculation, bool>(_IsTerminationProperty); } }
            public bool Scan { get { return GetValue<Calculation, bool>(_ScanProperty); } }

            protected override IProperties Properties { get { return Utils.Cached(ref _Properties, () => new Properties(_Index)); } }
            static Properties _Properties;
            protected override bool HasProperty(Ragtime.Calculation.Property p) => _Index.Contains(p);
            protected override ITables Tables { get { return _Tables; } }

            protected override Ragtime.Calculation.Record GetProbe() => new Calculation(new DocAction());

            static Property<Calculation, Guid> _RefProperty = new Property<Calculation,Guid>("Ref" ,"Ref", true, r => r._Value.Ref);
            static Property<Calculation, Guid> _FamilyRefProperty = new Property<Calculation,Guid>("FamilyRef" ,"FamilyRef", true, r => r._Value.FamilyRef);
            static Property<Calculation, string> _PresentationProperty = new Property<Calculation,string>("Presentation" ,"Presentation", true, r => r._Value.Presentation);
            static Property<Calculation, bool> _HiddenProperty = new Property<Calculation,bool>("Hidden" ,"Hidden", true, r => r._Value.Hidden);
            static Property<Calculation, List<Log>> _LogProperty = new Property<Calculation,List<Log>>("Log" ,"Log", false, r => r._Value.Log);
            static Property<Calculation, List<IRefObject>> _SlavesProperty = new Property<Calculation,List<IRefObject>>("Slaves" ,"Slaves", false, r => r._Value.Slaves);
            static Property<Calculation, Guid> _VerProperty = new Property<Calculation,Guid>("Ver" ,"Ver", true, r => r._Value.Ver);
            static Property<Calculation, bool> _KilledProperty = new Property<Calculation,bool>("Killed" ,"Killed", true, r => r._Value.Killed);
            static Property<Calculation, string> _LookupTextProperty = new Property<Calculation,string>("LookupText" ,"LookupText", true, r => r._Value.LookupText);
            static Property<Calculation, Guid> _OwnerRefProperty = new Property<Calculation,Guid>("OwnerRef" ,"OwnerRef", true, r => r._Value.OwnerRef);
            static Property<Calculation, Ragtime.RefObject.IReferencable> _OwnerProperty = new Property<Calculation,Ragtime.RefObject.IReferencable>("OwnerRef" ,"OwnerRef", false, r => r._Value.Owner, emptyValue: r => null);
            static Property<Calculation, Guid> _OwnerTypeIdProperty = new Property<Calculation,Guid>("OwnerTypeId" ,"OwnerTypeId", true, r => r._Value.OwnerTypeId);
            static Property<Calculation, int> _NProperty = new Property<Calculation,int>("N" ,"N", true, r => r._Value.N);
            static Property<Calculation, DocActionType> _TypeProperty = new Property<Calculation,DocActionType>("Type" ,"Type", true, r => r._Value.Type);
            static Property<Calculation, string> _ShortDescriptionProperty = new Property<Calculation,string>("ShortDescription" ,"ShortDescription", true, r => r._Value.ShortDescription);
            static Property<Calculation, string> _LongDescriptionProperty = new Property<Calculation,string>("LongDescription" ,"LongDescription", true, r => r._Value.LongDescription);
            static Property<Calculation, string> _ResultDescriptionProperty = new Property<Calculation,string>("ResultDescription" ,"ResultDescription", true, r => r._Value.ResultDescription);
            static Property<Calculation, Guid> _DocTypeRefProperty = new Property<Calculation,Guid>("DocTypeRef" ,"DocTypeRef", true, r => r._Value.DocTypeRef);
            static Property<Calculation, Document> _DocTypeProperty = new Property<Calculation,Document>("DocTypeRef" ,"DocTypeRef", false, r => r._Value.DocType, emptyValue: r => new Document());
            static Property<Calculation, string> _InstanceNameProperty = new Property<Calculation,string>("InstanceName" ,"InstanceName", true, r => r._Value.InstanceName);
            static Property<Calculation, Guid> _TransitionRefProperty = new Property<Calculation,Guid>("TransitionRef" ,"TransitionRef", true, r => r._Value.TransitionRef);
            static Property<Calculation, Document.StateModelTransition> _TransitionProperty = new Property<Calculation,Document.StateModelTransition>("TransitionRef" ,"TransitionRef", false, r => r._Value.Transition, emptyValue: r => new Document.StateModelTransition());
            static Property<Calculation, Guid> _StateRefProperty = new Property<Calculation,Guid>("StateRef" ,"StateRef", true, r => r._Value.StateRef);
            static Property<Calculation, Document.StateModelState> _StateProperty = new Property<Calculation,Document.StateModelState>("StateRef" ,"StateRef", false, r => r._Value.State, emptyValue: r => new Document.StateModelState());
            static Property<Calculation, bool> _IsTerminationProperty = new Property<Calculation,bool>("IsTermination" ,"IsTermination", false, r => r._Value.IsTermination, (r, v) => r._Value.IsTermination = v, a => a.State?.Terminal ?? false);
            static Property<Calculation, bool> _ScanProperty = new Property<Calculation,bool>("Scan" ,"Scan", true, r => r._Value.Scan);

            static HashSet<Ragtime.Calculation.Property> _Index = new HashSet<Ragtime.Calculation.Property>()
            {
                _RefProperty, _FamilyRefProperty, _PresentationProperty, _HiddenProperty, _LogProperty, _SlavesProperty, _VerProperty, _KilledProperty, _LookupTextProperty, _OwnerRefProperty, _OwnerProperty, _OwnerTypeIdProperty, _NProperty, _TypeProperty, _ShortDescriptionProperty, _LongDescriptionProperty, _ResultDescriptionProperty, _DocTypeRefProperty, _DocTypeProperty, _InstanceNameProperty, _TransitionRefProperty, _TransitionProperty, _StateRefProperty, _StateProperty, _IsTerminationProperty, _ScanProperty
            };
            static ITables _Tables = new Tables();
        }
    }

    public partial class DocAction
    {
        [DataService.Service("Ragtime.BusinessAnalisys.DocAction")]
        class ΞCalculationDataServiceΞ
        {
            [DataService.Method]
            static void Calculate(DataService.Call call)
            {
                var entity = call.GetThis<DocAction>();
                var sources = call.TryGetParam<string[]>("sources");
                var result = entity.Calculate(sources);
                call.SetResult(result);
                call.SetThis(entity);
            }
        }
    }

    public partial class DocAction
    {
        [Runtime.Init]
        static void ΞCalculationInitΞ()
        {
            OnCalculate +=
                (entity, sources, setResult) => setResult(new Calculation(entity).Invalidate(sources).Calculate().Calculator.SourcePathes);
        }
    }

    public partial class DocAction: IRefObject
    {
        Traits ΞTraits;

        ref Traits IRefObject.Traits { get { return ref ΞTraits; } }

        public T GetTrait<T>(bool create=false) where T: ITrait
        {
            return ΞTraits.Get<T>(this, create);
        }

        public IEnumerable<ITrait> GetTraits()
        {
            return ΞTraits.GetActive(this);
        }

        public void SetTrait<T>(T value) where T: ITrait
        {
            ΞTraits.Set(this, value);
        }

        public void RemoveTrait<T>()
        {
            ΞTraits.Remove<T>();
        }

        public static void OnQueryTrait<T>(Func<DocAction,T> handler) where T: ITrait
        {
            Traits.SetQueryTraitHandle
                (typeof(DocAction), typeof(T), a => handler(a as DocAction));
        }
    }

    public partial class DocAction
    {
        [Runtime.Init]
        public static void ΞTraitsInitΞ()
        {
            var traitsType = typeof(DocAction);
            if( !Ragtime.RefObject.Trait.Exists(traitsType) )
                return;
            BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
            OnMakeNew += (owner, sourceRef) =>
                Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
            OnComplete += owner =>
                Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
            OnCalculate += (owner, sources, result) =>
                Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
            OnValidate += (owner, getOld, getDiff) =>
                Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
            OnApplyRules += owner =>
                Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
            BeforeStore += owner =>
                Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
            AfterStore += owner =>
                Ragtime.RefObject.Trait.CodeHelper.Store(owner);
            BeforeDelete += (ownerRef, getOld) =>
                Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(traitsType, ownerRef, getOld);
            AfterDelete += (ownerRef, getOld) =>
                Ragtime.RefObject.Trait.CodeHelper.Delete(traitsType, ownerRef, getOld);
            BeforeKill += owner =>
                Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
            AfterKill += owner =>
                Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
            BeforeRevive += owner =>
                Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
            AfterRevive += owner =>
                Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
        }
    }
}
