/*
 * Defines the WayBill document entity, stored in doc_WayBill with its goods lines in
 * doc_WayBill_MatLine, and its whole lifecycle. Write runs Complete, Calculate, Validate and Store
 * in one transaction, and Store replaces the child lines wholesale when they were loaded.
 * Numbering, presentation, editions, history, traits, slaves and the state model work through
 * static events that the [Ragtime.Runtime.Init] methods subscribe to. ExecuteTransition moves
 * _State along the state model and, for Execute and Unexecute, writes MatBalanceReg motions. The
 * nested Calculation classes derive each line's Summa and the document's TotalSumma.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Data;
using Ragtime.ImportExport;
using Newtonsoft.Json.Linq;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using System.Linq.Expressions;
using System.Collections;
using Ragtime.ViewModel;
using System.Transactions;
using System.Data;
using System.Collections.Specialized;
using Ragtime.TableViewer;
using RefBooks;
using Ragtime.StateModel;
using System.IO;
using Ex = System.Linq.Expressions.Expression;
using Ragtime.Calculation;
using System.Xml.XPath;
using Newtonsoft.Json;

namespace Docs
{
    [MetadataItem(typeof(WayBill), "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0", "")]
    [Table("doc_WayBill", IsColumnAttributeRequired = true)]
    [CodeGen(true)]
    public partial class WayBill : IAny, IDocsGuardKeys, IRefObject, Ragtime.RefObject.IReferencable, IDocument, IHasEditions, IHasHistory, IHasStateModel, IExportable, IImportable
    {
        /// <summary>
        /// Hooks raised by the lifecycle methods below; the Init methods near the end attach the
        /// numbering, edition, history, trait, slave and state-model behaviour to them.
        /// BeforeMakeNew runs while Ref still holds the source record, so handlers can still load
        /// data by it. OnMakeNew runs after Ref, FamilyRef and Killed are reset and receives the
        /// source Ref as its second argument.
        /// </summary>
        public static Event<EntityEventHandler<WayBill>> BeforeMakeNew = new Event<EntityEventHandler<WayBill>>();
        public static Event<NewEventHandler<Guid, WayBill>> OnMakeNew = new Event<NewEventHandler<Guid, WayBill>>();

        /// <summary>
        /// Raised by Complete right after Ver is renewed and before ApplyRules, so handlers see an
        /// empty Ref on a record that has never been saved; the history handler relies on that to
        /// stamp the creator.
        /// </summary>
        public static Event<EntityEventHandler<WayBill>> OnComplete = new Event<EntityEventHandler<WayBill>>();

        /// <summary>
        /// Handlers receive the changed source paths and a callback; Calculate adds every path
        /// passed to that callback into its result set, so several handlers can report paths
        /// without producing duplicates.
        /// </summary>
        public static Event<CalculationEventHandler<WayBill>> OnCalculate = new Event<CalculationEventHandler<WayBill>>();

        /// <summary>
        /// Handlers receive lazy getters for the stored copy and for the field diff, so the
        /// database is only read when a handler actually asks for one of them.
        /// </summary>
        public static Event<ValidateEventHandler<WayBill>> OnValidate = new Event<ValidateEventHandler<WayBill>>();

        public static Event<EntityEventHandler<WayBill>> OnApplyRules = new Event<EntityEventHandler<WayBill>>();

        /// <summary>
        /// Both run inside Store's transaction: BeforeStore after ΞPreStore and before the row is
        /// written, AfterStore after the lines and the log are written but before the commit.
        /// </summary>
        public static Event<EntityEventHandler<WayBill>> BeforeStore = new Event<EntityEventHandler<WayBill>>();
        public static Event<EntityEventHandler<WayBill>> AfterStore = new Event<EntityEventHandler<WayBill>>();

        /// <summary>
        /// Delete handlers get the Ref and a function returning the record as it was before
        /// deletion; with the static Delete that function can return null when no row was found.
        /// </summary>
        public static Event<DeleteEventHandler<Guid, WayBill>> BeforeDelete = new Event<DeleteEventHandler<Guid, WayBill>>();
        public static Event<DeleteEventHandler<Guid, WayBill>> AfterDelete = new Event<DeleteEventHandler<Guid, WayBill>>();

        /// <summary>
        /// Raised inside Kill's transaction, before Killed is set and after the record has been
        /// stored.
        /// </summary>
        public static Event<EntityEventHandler<WayBill>> BeforeKill = new Event<EntityEventHandler<WayBill>>();
        public static Event<EntityEventHandler<WayBill>> AfterKill = new Event<EntityEventHandler<WayBill>>();

        /// <summary>
        /// Raised inside Revive's transaction, before Killed is cleared and after the full Write.
        /// </summary>
        public static Event<EntityEventHandler<WayBill>> BeforeRevive = new Event<EntityEventHandler<WayBill>>();
        public static Event<EntityEventHandler<WayBill>> AfterRevive = new Event<EntityEventHandler<WayBill>>();

        /// <summary>
        /// Raised at the end of ExecuteTransition, after the new state has been written and before
        /// the transaction commits, so a handler that throws undoes the transition.
        /// </summary>
        public static Event<TransitionEventHandler<WayBill>> OnTransition = new Event<TransitionEventHandler<WayBill>>();

        public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

        /// <summary>
        /// Backing fields for properties with custom getters or setters. The lazily loaded ones are
        /// tracked by bit flags in δHasValue rather than by null checks.
        /// </summary>
        private Guid δRef;
        private List<Ragtime.Log> δLog;
        private List<IRefObject> δSlaves;
        private Discussion δLastDiscussionMessage;
        private int δDiscussionMessageCount;
        private int δAttachmentsCount;
        /// <summary>
        /// Caches for the user associations, read and written through CodeHelper.GetCached and
        /// SetCached together with the matching CreateEditionUserRef, CreateUserRef and
        /// ModifyUserRef columns.
        /// </summary>
        private User δCreateEditionUser;
        private bool δIsOldEdition;
        private User δCreateUser;
        private User δModifyUser;
        private decimal δTotalSumma;
        private Ragtime.RefObject.Traits δTraits;
        /// <summary>
        /// Null means the goods lines have not been loaded or set. Store, Validate and ApplyRules
        /// then leave the stored lines untouched, while an empty list means all stored lines are
        /// removed on the next Store.
        /// </summary>
        private List<MatLine> δMatLines;

        /// <summary>
        /// Looked up in the metadata catalogue on every access; each field metadata property and
        /// the Parameters metadata go through it.
        /// </summary>
        public static Ragtime.Metadata.RefObject Metadata
        {
            get
            {
                return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(WayBill), true);
            }
        }

        public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

        /// <summary>
        /// Primary key of the document row. Setting it re-links already loaded goods lines to this
        /// instance, so a Ref assigned by ApplyRules on a first save also reaches the lines before
        /// they are written.
        /// </summary>
        [ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
        [Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true)]
        public Guid Ref
        {
            get
            {
                return δRef;
            }
            set
            {
                δRef = value;
                DoAfterChangeRef(value);
            }
        }

        private void DoAfterChangeRef(Guid value)
        {
            // Passing false never creates the line list; it only re-points lines that are already
            // in memory, so an unloaded document stays unloaded.
            LinkTableParts(false);
        }

        public static global::Ragtime.Metadata.Field RefMetadata
        {
            get
            {
                return Metadata.Fields.Get("Ref");
            }
        }

        /// <summary>
        /// Complete copies Ref into it when it is empty, so a record saved for the first time
        /// starts its own family. Store passes it to Signal.Notify together with Ver.
        /// </summary>
        [ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
        [Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
        public Guid FamilyRef {get;set;}

        public static global::Ragtime.Metadata.Field FamilyRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("FamilyRef");
            }
        }

        /// <summary>
        /// At most 255 characters: ApplyRules and ΞPreStore both cut longer text to that length
        /// before the row is stored.
        /// </summary>
        [ColumnDeclaration(Name = "Presentation", Length = 255, DataType = DataType.NVarChar, Null = true)]
        [Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
        public string Presentation {get;set;}

        public static global::Ragtime.Metadata.Field PresentationMetadata
        {
            get
            {
                return Metadata.Fields.Get("Presentation");
            }
        }

        [ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
        [Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
        public bool Hidden {get;set;}

        public static global::Ragtime.Metadata.Field HiddenMetadata
        {
            get
            {
                return Metadata.Fields.Get("Hidden");
            }
        }

        /// <summary>
        /// Flag 0 only records that the list was read or assigned; no loader runs, so the getter
        /// returns whatever was assigned, or null.
        /// </summary>
        public List<Ragtime.Log> Log
        {
            get
            {
                if (GetHasValue(0)) return δLog;
                else
                {
                    SetHasValue(0, true);
                    return δLog;
                }
            }
            set
            {
                δLog = value;
                SetHasValue(0, true);
            }
        }
 
        public static global::Ragtime.Metadata.Field LogMetadata
        {
            get
            {
                return Metadata.Fields.Get("Log");
            }
        }

        /// <summary>
        /// Loaded on first read from the slave registry by Metadata.Id and Ref, then marked with
        /// flag 1. AfterStore saves slaves only when that flag is set, and AfterKill and
        /// AfterRevive clear it so the next read reloads the list.
        /// </summary>
        public List<IRefObject> Slaves
        {
            get
            {
                if (GetHasValue(1)) return δSlaves;
                else
                {
                    DoLoadSlaves(ref δSlaves);
                    SetHasValue(1, true);
                    return δSlaves;
                }
            }
            set
            {
                δSlaves = value;
                SetHasValue(1, true);
            }
        }

        private void DoLoadSlaves(ref List<IRefObject> value)
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
        }

        public static global::Ragtime.Metadata.Field SlavesMetadata
        {
            get
            {
                return Metadata.Fields.Get("Slaves");
            }
        }

        [ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
        [Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
        public Guid Ver {get;set;}

        public static global::Ragtime.Metadata.Field VerMetadata
        {
            get
            {
                return Metadata.Fields.Get("Ver");
            }
        }

        [ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
        [Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
        public bool Killed {get;set;}

        public static global::Ragtime.Metadata.Field KilledMetadata
        {
            get
            {
                return Metadata.Fields.Get("Killed");
            }
        }

        /// <summary>
        /// Shares one Discussion.GetInfo query with DiscussionMessageCount. Reading this property
        /// first calls the loader, which also assigns the count through its setter and so raises
        /// flag 3; a later read of DiscussionMessageCount then returns the cached count without
        /// another query.
        /// </summary>
        public Discussion LastDiscussionMessage
        {
            get
            {
                if (GetHasValue(2)) return δLastDiscussionMessage;
                else
                {
                    DoLoadLastDiscussionMessage(ref δLastDiscussionMessage);
                    SetHasValue(2, true);
                    return δLastDiscussionMessage;
                }
            }
            set
            {
                δLastDiscussionMessage = value;
                SetHasValue(2, true);
            }
        }

        /// <summary>
        /// Fills both values from one info object; the count goes through the public setter so that
        /// its flag is raised as well.
        /// </summary>
        private void DoLoadLastDiscussionMessage(ref Discussion value)
        {
            var info = Discussion.GetInfo(Ref);
            value = info.Last;
            DiscussionMessageCount = info.Count;
        }

        public static global::Ragtime.Metadata.Field LastDiscussionMessageMetadata
        {
            get
            {
                return Metadata.Fields.Get("LastDiscussionMessage");
            }
        }

        public int DiscussionMessageCount
        {
            get
            {
                if (GetHasValue(3)) return δDiscussionMessageCount;
                else
                {
                    DoLoadDiscussionMessageCount(ref δDiscussionMessageCount);
                    SetHasValue(3, true);
                    return δDiscussionMessageCount;
                }
            }
            set
            {
                δDiscussionMessageCount = value;
                SetHasValue(3, true);
            }
        }

        /// <summary>
        /// Mirror of DoLoadLastDiscussionMessage: it assigns LastDiscussionMessage through its
        /// setter, raising flag 2, so a later read of that property skips the query.
        /// </summary>
        private void DoLoadDiscussionMessageCount(ref int value)
        {
            var info = Discussion.GetInfo(Ref);
            LastDiscussionMessage = info.Last;
            value = info.Count;
        }

        public static global::Ragtime.Metadata.Field DiscussionMessageCountMetadata
        {
            get
            {
                return Metadata.Fields.Get("DiscussionMessageCount");
            }
        }

        /// <summary>
        /// Counted on first read from the attachment store by Ref and cached under flag 4 until it
        /// is set again.
        /// </summary>
        public int AttachmentsCount
        {
            get
            {
                if (GetHasValue(4)) return δAttachmentsCount;
                else
                {
                    DoLoadAttachmentsCount(ref δAttachmentsCount);
                    SetHasValue(4, true);
                    return δAttachmentsCount;
                }
            }
            set
            {
                δAttachmentsCount = value;
                SetHasValue(4, true);
            }
        }

        private void DoLoadAttachmentsCount(ref int value)
        {
            value = Attachment.GetCount(Ref);
        }

        public static global::Ragtime.Metadata.Field AttachmentsCountMetadata
        {
            get
            {
                return Metadata.Fields.Get("AttachmentsCount");
            }
        }

        /// <summary>
        /// Recomputed by ApplyRules from the guard on every Complete. PermittedRecords and
        /// MatLine.PermittedRecords filter rows through the guard by this value.
        /// </summary>
        [ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
        [Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid)]
        public Guid LabelThumbprint {get;set;}

        public static global::Ragtime.Metadata.Field LabelThumbprintMetadata
        {
            get
            {
                return Metadata.Fields.Get("LabelThumbprint");
            }
        }

        /// <summary>
        /// The column defaults to 1. MakeNew sets it to 0, and the edition OnComplete handler turns
        /// 0 into 1 and stamps the current user and client time.
        /// </summary>
        [ColumnDeclaration(Name = "Edition", DataType = DataType.Int32, ExplicitDefault = "1")]
        [Column("Edition", CanBeNull = false, DataType = DataType.Int32)]
        public int Edition {get;set;}

        public static global::Ragtime.Metadata.Field EditionMetadata
        {
            get
            {
                return Metadata.Fields.Get("Edition");
            }
        }

        [ColumnDeclaration(Name = "CreateEditionDate", DataType = DataType.DateTimeOffset)]
        [Column("CreateEditionDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
        public DateTimeOffset CreateEditionDate {get;set;}

        public static global::Ragtime.Metadata.Field CreateEditionDateMetadata
        {
            get
            {
                return Metadata.Fields.Get("CreateEditionDate");
            }
        }

        [ColumnDeclaration(Name = "CreateEditionUserRef", DataType = DataType.Guid)]
        [Column("CreateEditionUserRef", CanBeNull = false, DataType = DataType.Guid)]
        public Guid CreateEditionUserRef {get;set;}

        public static global::Ragtime.Metadata.Field CreateEditionUserRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("CreateEditionUserRef");
            }
        }

        [Association(ThisKey = "CreateEditionUserRef", OtherKey = "Ref", CanBeNull = true)]
        public User CreateEditionUser
        {
            get { return Ragtime.CodeHelper.GetCached(CreateEditionUserRef, ref δCreateEditionUser); }
            set { Ragtime.CodeHelper.SetCached(ref δCreateEditionUser, value, a => CreateEditionUserRef = a); }
        }

        public string CreateEditionUserPresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateEditionUserRef);
            }
        }

        /// <summary>
        /// Not a stored column. Flag 5 only marks it as read, so it stays false until something
        /// sets it. When true, GetRuleSet makes every visited field read-only and the edition
        /// OnValidate handler throws an OperationError.
        /// </summary>
        public bool IsOldEdition
        {
            get
            {
                if (GetHasValue(5)) return δIsOldEdition;
                else
                {
                    SetHasValue(5, true);
                    return δIsOldEdition;
                }
            }
            set
            {
                δIsOldEdition = value;
                SetHasValue(5, true);
            }
        }
 
        public static global::Ragtime.Metadata.Field IsOldEditionMetadata
        {
            get
            {
                return Metadata.Fields.Get("IsOldEdition");
            }
        }

        /// <summary>
        /// HasDraft is recalculated on every Complete as whether DraftRef is non-empty, and a
        /// non-empty DraftRef on both the record and its stored copy blocks changes in Validate.
        /// </summary>
        [ColumnDeclaration(Name = "DraftRef", DataType = DataType.Guid)]
        [Column("DraftRef", CanBeNull = false, DataType = DataType.Guid)]
        public Guid DraftRef {get;set;}

        public static global::Ragtime.Metadata.Field DraftRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("DraftRef");
            }
        }

        [ColumnDeclaration(Name = "HasDraft", DataType = DataType.Boolean)]
        [Column("HasDraft", CanBeNull = false, DataType = DataType.Boolean)]
        public bool HasDraft {get;set;}

        public static global::Ragtime.Metadata.Field HasDraftMetadata
        {
            get
            {
                return Metadata.Fields.Get("HasDraft");
            }
        }

        /// <summary>
        /// Stored as Int16. State() keeps only its low eight bits. GetRuleSet always makes it
        /// read-only; it changes through ExecuteTransition, and BeforeRevive and OnMakeNew set it
        /// to Draft.
        /// </summary>
        [ColumnDeclaration(Name = "State", DataType = DataType.Int16)]
        [Column("State", CanBeNull = false, DataType = DataType.Int16)]
		public WayBillState _State {get;set;}

        public static global::Ragtime.Metadata.Field _StateMetadata
        {
            get
            {
                return Metadata.Fields.Get("_State");
            }
        }

        public string _StatePresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(new Guid("f6072d03-b86b-2fdf-c51c-358ab96b6826"), _State);
            }
        }

        [ColumnDeclaration(Name = "CreateUserRef", DataType = DataType.Guid)]
        [Column("CreateUserRef", CanBeNull = false, DataType = DataType.Guid)]
        public Guid CreateUserRef {get;set;}

        public static global::Ragtime.Metadata.Field CreateUserRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("CreateUserRef");
            }
        }

        [Association(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
        public User CreateUser
        {
            get { return Ragtime.CodeHelper.GetCached(CreateUserRef, ref δCreateUser); }
            set { Ragtime.CodeHelper.SetCached(ref δCreateUser, value, a => CreateUserRef = a); }
        }

        public string CreateUserPresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef);
            }
        }

        [ColumnDeclaration(Name = "CreateDate", DataType = DataType.DateTimeOffset)]
        [Column("CreateDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
        public DateTimeOffset CreateDate {get;set;}

        public static global::Ragtime.Metadata.Field CreateDateMetadata
        {
            get
            {
                return Metadata.Fields.Get("CreateDate");
            }
        }

        [ColumnDeclaration(Name = "ModifyUserRef", DataType = DataType.Guid)]
        [Column("ModifyUserRef", CanBeNull = false, DataType = DataType.Guid)]
        public Guid ModifyUserRef {get;set;}

        public static global::Ragtime.Metadata.Field ModifyUserRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("ModifyUserRef");
            }
        }

        [Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
        public User ModifyUser
        {
            get { return Ragtime.CodeHelper.GetCached(ModifyUserRef, ref δModifyUser); }
            set { Ragtime.CodeHelper.SetCached(ref δModifyUser, value, a => ModifyUserRef = a); }
        }

        public string ModifyUserPresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef);
            }
        }

        [ColumnDeclaration(Name = "ModifyDate", DataType = DataType.DateTimeOffset)]
        [Column("ModifyDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
        public DateTimeOffset ModifyDate {get;set;}

        public static global::Ragtime.Metadata.Field ModifyDateMetadata
        {
            get
            {
                return Metadata.Fields.Get("ModifyDate");
            }
        }

        /// <summary>
        /// Up to 50 characters, enforced by ΞPreStore with an ApplicationError. Normally filled by
        /// the numerator in OnComplete; GetRuleSet always marks it read-only.
        /// </summary>
        [ColumnDeclaration(Name = "DocNo", Length = 50, DataType = DataType.NVarChar, Null = true)]
        [Column("DocNo", CanBeNull = true, DataType = DataType.NVarChar)]
        public string DocNo {get;set;}

        public static global::Ragtime.Metadata.Field DocNoMetadata
        {
            get
            {
                return Metadata.Fields.Get("DocNo");
            }
        }

        /// <summary>
        /// Ref of the number registered for DocNo. While it is empty, the numerator OnComplete
        /// handler registers a number and fills both fields; UnregisterNumbers releases it and
        /// empties it again.
        /// </summary>
        [ColumnDeclaration(Name = "DocNo_NumberRef", DataType = DataType.Guid, Null = true)]
        [Column("DocNo_NumberRef", CanBeNull = true, DataType = DataType.Guid)]
        public Guid DocNo_NumberRef {get;set;}

        public static global::Ragtime.Metadata.Field DocNo_NumberRefMetadata
        {
            get
            {
                return Metadata.Fields.Get("DocNo_NumberRef");
            }
        }

        /// <summary>
        /// Used as the Period of the register records the Execute transition posts, and its year is
        /// returned by NumberPostfix.
        /// </summary>
        [ColumnDeclaration(Name = "DocDate", DataType = DataType.DateTime2)]
        [Column("DocDate", CanBeNull = false, DataType = DataType.DateTime2)]
        public DateTime DocDate {get;set;}

        public static global::Ragtime.Metadata.Field DocDateMetadata
        {
            get
            {
                return Metadata.Fields.Get("DocDate");
            }
        }

        /// <summary>
        /// On Execute, Buy posts Receipt records and every other value posts Expence records; Buy
        /// and Sale also get their own caption in GetPresentation.
        /// </summary>
        [ColumnDeclaration(Name = "Type", DataType = DataType.Int16)]
        [Column("Type", CanBeNull = false, DataType = DataType.Int16)]
		public WayBillType Type {get;set;}

        public static global::Ragtime.Metadata.Field TypeMetadata
        {
            get
            {
                return Metadata.Fields.Get("Type");
            }
        }

        public string TypePresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(new Guid("f515abdd-d008-4d4f-bef2-640d8bcfe754"), Type);
            }
        }

        /// <summary>
        /// Calculated by WayBill.Calculation as the sum of the line Summa values; flag 6 records
        /// that a value has been set.
        /// </summary>
        [ColumnDeclaration(Name = "TotalSumma", DataType = DataType.Money)]
        [Column("TotalSumma", CanBeNull = false, DataType = DataType.Money)]
        public decimal TotalSumma
        {
            get
            {
                if (GetHasValue(6)) return δTotalSumma;
                else
                {
                    return δTotalSumma;
                }
            }
            set
            {
                δTotalSumma = value;
                SetHasValue(6, true);
            }
        }

        public static global::Ragtime.Metadata.Field TotalSummaMetadata
        {
            get
            {
                return Metadata.Fields.Get("TotalSumma");
            }
        }

        /// <summary>
        /// Flag n maps to BitVector32 mask 1 &lt;&lt; n, so flag 3 reads the bit with value 8.
        /// Flags 0 to 6 are used by the properties above.
        /// </summary>
        private bool GetHasValue(int flag)
        {
            return δHasValue[1 << flag];
        }

        private void SetHasValue(int flag, bool value = true)
        {
            δHasValue[1 << flag] = value;
        }

        /// <summary>
        /// All flags start cleared, so each lazily loaded property runs its loader on its first
        /// read.
        /// </summary>
        private BitVector32 δHasValue = new BitVector32();
        public static ITable<WayBill> Table()
        {
            return Database.GetTable<WayBill>();
        }

        public static ITable<T> Table<T>() where T : WayBill
        {
            return Database.GetTable<T>();
        }

        /// <summary>
        /// Returns the same table as Table(); the argument does not change the result.
        /// </summary>
        public static ITable<WayBill> Table(bool withCalculatedFields)
        {
            return Database.GetTable<WayBill>();
        }

        /// <summary>
        /// Query parameters consumed by ApplyParameters. Values not supplied are defaulted by
        /// Complete, and Validate checks the required ones against the parameter metadata.
        /// </summary>
        [CodeGen(true)]
        [Metadata(typeof(WayBill), "Parameters", true)]
        public class Parameters : Ragtime.Data.Parameters
        {
            public static Ragtime.Metadata.Parameter.Collection Metadata
            {
                get
                {
                    return WayBill.Metadata.Parameters;
                }
            }

            public bool WithKilled { get; set; }
            public static global::Ragtime.Metadata.Parameter WithKilledMetadata
            {
                get
                {
                    return Metadata.Get("WithKilled");
                }
            }

            public override void Complete()
            {
                // Without an explicit value, killed records are excluded.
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

        /// <summary>
        /// Completes and validates the parameters first, so missing values get their defaults and
        /// missing required ones fail before the query is built. It then applies the
        /// metadata-driven filter and excludes killed rows unless WithKilled is true.
        /// </summary>
        public static IQueryable<WayBill> ApplyParameters(IQueryable<WayBill> data, Parameters parameters)
        {
            parameters.Complete();
            parameters.Validate();
            
            data = data.Where(parameters.GetFilter<WayBill>());

            if (!parameters.WithKilled) data = data.Where(_ => ! _.Killed);
            
            return data;
        }

        /// <summary>
        /// Per-field flags (read-only, hidden, required, recommended, disabled) with their
        /// defaults. GetRuleSet adjusts a fresh instance for a given record, and Validate throws
        /// for every field marked Required whose value is missing.
        /// </summary>
        [CodeGen(true)]
        public class RuleSet : IRuleSet
        {
            public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            /// <summary>
            /// Slaves and LabelThumbprint are left out of JSON, and ForEach does not visit them
            /// either.
            /// </summary>
            [JsonIgnore]
            public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public Discussion.RuleSet LastDiscussionMessage = new Discussion.RuleSet { };
            public FieldState DiscussionMessageCount = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState AttachmentsCount = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            [JsonIgnore]
            public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState Edition = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateEditionDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateEditionUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState IsOldEdition = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState DraftRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState HasDraft = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState _State = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState CreateDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState ModifyUser = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState ModifyDate = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState DocNo = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState DocNo_NumberRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public FieldState DocDate = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState Type = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public FieldState TotalSumma = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

            /// <summary>
            /// State of the goods table part as a whole, holding a MatLine.RuleSet for its columns.
            /// </summary>
            public TableFieldState<MatLine.RuleSet> MatLine = new TableFieldState<MatLine.RuleSet>(new MatLine.RuleSet { }) { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

            /// <summary>
            /// Rule sets of active traits keyed by trait type id; GetRuleSet fills it for a
            /// concrete record.
            /// </summary>
            public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

            public RuleSet() { }

            /// <summary>
            /// Applies the action to each document field state, to the discussion rule set, to the
            /// table part and its columns, and to each trait rule set; a null action does nothing.
            /// Slaves and LabelThumbprint are not visited, so ReadOnly and
            /// TurnRecommendedIntoRequired never change them.
            /// </summary>
            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                LastDiscussionMessage.ForEach(action);
                action(DiscussionMessageCount);
                action(AttachmentsCount);
                action(Edition);
                action(CreateEditionDate);
                action(CreateEditionUser);
                action(IsOldEdition);
                action(DraftRef);
                action(HasDraft);
                action(_State);
                action(CreateUser);
                action(CreateDate);
                action(ModifyUser);
                action(ModifyDate);
                action(DocNo);
                action(DocNo_NumberRef);
                action(DocDate);
                action(Type);
                action(TotalSumma);
                action(MatLine);
                MatLine.Columns.ForEach(action);
                foreach (var a in Traits.Values) a.ForEach(action);
            }

            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            /// <summary>
            /// Upgrades Recommended to Required, which Validate then enforces. The goods column Mat
            /// is recommended, so outside draft states every line needs a Mat.
            /// </summary>
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        /// <summary>
        /// Builds fresh rules for a record, or the defaults for null or a non-WayBill object. The
        /// order matters: the state's field state replaces _State, a read-only state locks every
        /// visited field, _State is then forced visible and read-only, killed, old-edition and
        /// draft-holding records are locked, and finally DocNo is made read-only whatever happened
        /// before.
        /// </summary>
        public static RuleSet GetRuleSet(object _entity)
        {
            var entity = _entity as WayBill;
            var result = new RuleSet();
            if (entity != null)
            {
                result.LastDiscussionMessage = Discussion.GetRuleSet(entity.LastDiscussionMessage);
                foreach (var a in entity.δTraits.GetActive(entity)) result.Traits[a.TypeId] = a.GetRuleSet();
            }
            // The entity may be null here; the null-conditional reads then pass a null state and
            // treat the record as not being an old edition.
            var stateFieldState = Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)entity?._State, Guard, entity?.IsOldEdition ?? false);
            result._State = stateFieldState;
            if (stateFieldState.State?.ReadOnly == true) result.ReadOnly();
            result._State.Hidden = false;
            result._State.ReadOnly = true;
            // A state that is not a draft turns recommended fields into required ones.
            if (stateFieldState.State?.Draft == false) result.TurnRecommendedIntoRequired();
            // Only the first matching condition applies, and each has the same effect: every
            // visited field becomes read-only.
            if (entity?.Killed == true) result.ReadOnly();
            else if (entity?.IsOldEdition == true) result.ReadOnly();
            else if (entity?.HasDraft == true) result.ReadOnly();
            if (stateFieldState.State?.Draft == false) result.TurnRecommendedIntoRequired();
            // DocNo is filled by the numerator, so it is never editable.
            result.DocNo.ReadOnly = true;
            return result;
        }

        public WayBill()
        {
        }

        /// <summary>
        /// Turns the loaded record into an unsaved copy. BeforeMakeNew runs while Ref still points
        /// at the source, so slaves and traits can load from it. Ref, FamilyRef and Killed are then
        /// reset, and OnMakeNew handlers reset numbers, editions, history, state and presentation,
        /// receiving the source Ref.
        /// </summary>
        public void MakeNew()
        {
            BeforeMakeNew.Delegate?.Invoke(this);

            var sourceRef = Ref;

            Ref = Guid.Empty;
            FamilyRef = Guid.Empty;
            Killed = false;

            OnMakeNew.Delegate?.Invoke(this, sourceRef);

            DoMakeNew(sourceRef);
        }

        /// <summary>
        /// Clearing DocNo and its number ref makes the numerator OnComplete handler register a
        /// fresh automatic number for the copy on its first Write.
        /// </summary>
        private void DoMakeNew(Guid sourceRef)
        {
            DocNo = "";
            DocNo_NumberRef = Guid.Empty;
        }

        /// <summary>
        /// Excludes killed and hidden rows unless the matching argument is true; the shorter
        /// overloads pass false for the arguments they omit.
        /// </summary>
        public static IQueryable<WayBill> Records(bool withKilled, bool withHidden)
        {
            IQueryable<WayBill> result = Table(true);

            if (!withKilled) result = result.Where(_ => ! _.Killed);
            if (!withHidden) result = result.Where(_ => ! _.Hidden);

            return result;
        }

        public static IQueryable<WayBill> Records()
        {
            return Records(false, false);
        }

        public static IQueryable<WayBill> Records(bool withKilled)
        {
            return Records(withKilled, false);
        }

        public void GeneratePresentation()
        {
			// Cleared first so the fallback below applies whenever GetPresentation produces
			// nothing.
			this.Presentation = null;
			GetPresentation();
			if (this.Presentation == null || this.Presentation == "")
			{
                // When the built text is null or empty, the Ref's text is used instead.
                this.Presentation = Ref.ToString();
            }
        }

		/// <summary>
		/// Buy and Sale get fixed captions and any other Type an empty one; the caption, DocNo and
		/// DocDate are then joined through the format string.
		/// </summary>
		private void GetPresentation()
		{
			string typePresentation = "";
			switch (this.Type)
			{
				case WayBillType.Buy:
				typePresentation = "Покупка";
				break;
				case WayBillType.Sale:
				typePresentation = "Продажа";
				break;
			}
			this.Presentation = "{0} {1} от {2}".F(typePresentation, this.DocNo, this.DocDate);
		}

        /// <summary>
        /// Reads the registered presentation for this document type and falls back to defaultValue
        /// when the service returns null.
        /// </summary>
        public static String PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
        {
            return Ragtime.Presentation.Service.Get(new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"), @ref) ?? defaultValue;
        }

        /// <summary>
        /// Wires presentation upkeep: the presentation is cleared when copying, rebuilt on every
        /// Complete, and the presentation record is refreshed after each store and each delete.
        /// </summary>
        [Ragtime.Runtime.Init]
        private static void ΞPresentationInitΞ()
        {
            var typeId = new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0");
            OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", "Numerator");
            OnComplete.Add(e => e.GeneratePresentation(), "Presentation", "Numerator");
            global::Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", "Numerator");
            AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", "Numerator");
        }
        
        /// <summary>
        /// Same lookup as TryGet, but a missing record raises an OperationError carrying the Ref.
        /// </summary>
        public static WayBill Get(Guid @ref, bool withTableParts = false)
        {
			var result = TryGet(@ref, withTableParts);
            
			OperationError.ThrowIf(result == null, "C549B6378222.WayBill", "WayBill не найден.Ref={0}".F(@ref));
            
            return result;
        }

        /// <summary>
        /// Finds the record whether killed or hidden. Goods lines are loaded only on request;
        /// otherwise they load on the first read of MatLines.
        /// </summary>
        public static WayBill TryGet(Guid @ref, bool withTableParts = false)
        {
            var result = Records(true, true).Where(_=>_.Ref == @ref).FirstOrDefault();
            
            if (result != null && withTableParts) result.LoadTableParts();
            
            return result;
        }

        /// <summary>
        /// Full save. Complete assigns Ref, FamilyRef, Ver and the document number before Validate
        /// checks them, Calculate refreshes Summa and TotalSumma, and Store writes. If any step
        /// throws, Commit is never reached.
        /// </summary>
        public void Write()
        {
            using (var transaction = Database.Current.EnterTransaction())
            {
                Complete();
                Calculate();
                Validate();
                Store();
                transaction.Commit();
            }
        }

        /// <summary>
        /// Every record is completed, calculated and validated before any is stored, so one invalid
        /// record stops the whole batch before anything is written.
        /// </summary>
        public static void Write(IEnumerable<WayBill> records)
        {
            using (var transaction = Database.Current.EnterTransaction())
            {
                foreach (var record in records)
                {
                    record.Complete();
                    record.Calculate();
                    record.Validate();
                }

                Store(records);
                transaction.Commit();
            }
        }

		/// <summary>
		/// Заполняет автоматически вычисляемые поля
		/// </summary>
        public void Complete()
        {
            // A new Ver on every save; Store passes it to Signal.Notify together with FamilyRef.
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            // OnComplete runs before ApplyRules, so the history and edition handlers still see an
            // empty Ref on a first save; ApplyRules then assigns it.
            ApplyRules();
            // Must follow ApplyRules: on a first save Ref is only assigned there, and FamilyRef
            // then takes that new value.
            if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
        }

        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
			// Sources are the paths that changed, and null is passed to the handlers unchanged.
			// The set keeps each reported path once, even when several handlers report it.
			var result = new HashSet<string>();
            
            Action<IEnumerable<string>> setResult = value =>
            {
                foreach (var a in value) { result.Add(a); }
            };
            
            OnCalculate.Delegate?.Invoke(this, sources, setResult);

			return result;
        }

		/// <summary>
		/// Проверяет значения полей на соответсвие заданным правилам
		/// </summary>
        public void Validate()
        {
            WayBill old = null;
            
            // Loads the stored copy on first use, inside Database.UseMarsClone, and keeps it once
            // found. With an empty Ref no query runs and null is returned, which is the case for a
            // record never saved.
            Func<WayBill> getOld = () =>
            {
                if (old == null && Ref != Guid.Empty)
                {
                    using (Database.UseMarsClone())
                    {
                        old = TryGet(Ref);
                    }
                }

                return old;
            };

            EntityDiff diff = null;
            
            // The diff against the stored copy is built on the first request only and reused
            // afterwards.
            Func<EntityDiff> getDiff = () =>
            {
                if (diff == null) diff = new WayBill.Diff().Get(getOld(), this);
                return diff;
            };
            
            // The rule set reflects the current state, so fields marked Recommended are already
            // Required here once the record is outside a draft state.
            var ruleSet = GetRuleSet(this);
            // Appended to every error message; the Presentation is added on a new line in brackets
            // when present.
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

            // Each check runs only when the rule marks the field Required, and the IsNullOrEmpty
            // extension decides what counts as missing for each value type.
            if (ruleSet.Ref.Required == true) ApplicationError.ThrowIf(Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
            if (ruleSet.FamilyRef.Required == true) ApplicationError.ThrowIf(FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
            if (ruleSet.Presentation.Required == true) ApplicationError.ThrowIf((Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
            if (ruleSet.Hidden.Required == true) ApplicationError.ThrowIf(Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
            if (ruleSet.Ver.Required == true) ApplicationError.ThrowIf(Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
            if (ruleSet.Killed.Required == true) ApplicationError.ThrowIf(Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
            if (ruleSet.LabelThumbprint.Required == true) ApplicationError.ThrowIf(LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
            if (ruleSet.Edition.Required == true) ApplicationError.ThrowIf(Edition.IsNullOrEmpty(), () => "Поле 'Редакция': значение не указано. Расположение: " + location);
            if (ruleSet.CreateEditionDate.Required == true) ApplicationError.ThrowIf(CreateEditionDate.IsNullOrEmpty(), () => "Поле 'Дата создания редакции': значение не указано. Расположение: " + location);
            if (ruleSet.CreateEditionUser.Required == true) ApplicationError.ThrowIf(CreateEditionUserRef.IsNullOrEmpty(), () => "Поле 'Кто создал редакцию': значение не указано. Расположение: " + location);
            if (ruleSet.DraftRef.Required == true) ApplicationError.ThrowIf(DraftRef.IsNullOrEmpty(), () => "Поле 'Ссылка на черновик': значение не указано. Расположение: " + location);
            if (ruleSet.HasDraft.Required == true) ApplicationError.ThrowIf(HasDraft.IsNullOrEmpty(), () => "Поле 'Есть черновик': значение не указано. Расположение: " + location);
            if (ruleSet.CreateUser.Required == true) ApplicationError.ThrowIf(CreateUserRef.IsNullOrEmpty(), () => "Поле 'Кто создал': значение не указано. Расположение: " + location);
            if (ruleSet.CreateDate.Required == true) ApplicationError.ThrowIf(CreateDate.IsNullOrEmpty(), () => "Поле 'Дата создания': значение не указано. Расположение: " + location);
            if (ruleSet.ModifyUser.Required == true) ApplicationError.ThrowIf(ModifyUserRef.IsNullOrEmpty(), () => "Поле 'Кто изменил': значение не указано. Расположение: " + location);
            if (ruleSet.ModifyDate.Required == true) ApplicationError.ThrowIf(ModifyDate.IsNullOrEmpty(), () => "Поле 'Дата изменения': значение не указано. Расположение: " + location);
            // Strings count as missing when null or made of whitespace only.
            if (ruleSet.DocNo.Required == true) ApplicationError.ThrowIf((DocNo?.Trim() ?? "") == "", () => "Поле '№ документа': значение не указано. Расположение: " + location);
            if (ruleSet.DocNo_NumberRef.Required == true) ApplicationError.ThrowIf(DocNo_NumberRef.IsNullOrEmpty(), () => "Поле 'DocNo_NumberRef': значение не указано. Расположение: " + location);
			if (ruleSet.DocDate.Required == true) ApplicationError.ThrowIf(DocDate.IsNullOrEmpty(), () => "Поле 'Дата документа': значение не указано. Расположение: " + location);
			if (ruleSet.TotalSumma.Required == true) ApplicationError.ThrowIf(TotalSumma.IsNullOrEmpty(), () => "Поле 'Сумма': значение не указано. Расположение: " + location);

            // Uses the backing list, so lines that were never loaded are not validated.
            MatLine.Validate(δMatLines, ruleSet.MatLine.Columns);
            // Runs last, so handlers such as the edition check only see records that passed the
            // required-field checks.
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
        }

        /// <summary>
        /// Применяет бизнес-правила
        /// </summary>
        public void ApplyRules()
        {
            // First-save identity: DbId.New supplies the Ref, and the Ref setter re-links any
            // lines already loaded.
            if (this.Ref.IsNullOrEmpty()) this.Ref = DbId.New();
            // A 300-character Presentation is cut to its first 255 characters.
            if (this.Presentation != null && this.Presentation.Length > 255) this.Presentation = this.Presentation.Substring(0, 255);

            // Recomputed from the record through the guard on every call.
            this.LabelThumbprint = Guard.CreateLabel(this);

            MatLine.Complete(this, δMatLines);            
            
            OnApplyRules.Delegate?.Invoke(this);
        }
		
		partial void ΞPreStore();

        /// <summary>
        /// Сохраняет и публикует запись. По умолчанию проверка не выполняется
        /// </summary>
        public void Store()
        {
			// Store itself calls neither Complete nor Validate. ΞPreStore, BeforeStore, the row
			// write, the line replacement, the log and AfterStore all happen in this one
			// transaction.
			using(var transaction = Database.Current.EnterTransaction())
			{
				ΞPreStore();

				BeforeStore.Delegate?.Invoke(this);

				// InsertOrReplace covers both a first save and an update keyed by Ref.
				Database.InsertOrReplace(this);
				// With unloaded lines (null) the stored lines stay as they are. With a loaded
				// list, even an empty one, every stored line of the document is deleted and the
				// list is copied back, so removed lines disappear.
				if (δMatLines != null)
				{
					MatLine.Table(Ref).Delete();
					Database.BulkCopy(δMatLines);
				}

				this.WriteLog();
				AfterStore.Delegate?.Invoke(this);
                transaction.Commit();
			}

            // Sent after the commit, so notified parties only learn about data that has been
            // written.
            Signal.Notify(Metadata.Id, FamilyRef, Ver);
        }

        /// <summary>
        /// Сохраняет и публикует записи. По умолчанию проверка не выполняется
        /// </summary>
        public static void Store(IEnumerable<WayBill> records)
        {
			// Batch form: one transaction, one Merge for all rows, and one delete plus one bulk
			// copy covering the lines of every record whose lines are loaded.
			using(var transaction = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke(record);
				}

				Database.Merge(records);
				{
					// Records with unloaded lines are left out of both the delete and the copy, so
					// their stored lines survive.
					var refs = records.Where(r => r.δMatLines != null).Select(a => a.Ref).ToArray();
					MatLine.Table().Where(_ => refs.Contains(_.OwnerRef)).Delete();
					Database.BulkCopy(records.Where(r => r.δMatLines != null).SelectMany(a => a.δMatLines));
				}
				
				WriteLog(records);
				foreach (var record in records) 
				{
					AfterStore.Delegate?.Invoke(record);
				}

                transaction.Commit();
			}

            // One notification per record, sent only after the commit.
            foreach (var record in records) Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
        }

        partial void ΞPreStore()
        {
            // Runs inside Store before BeforeStore. It truncates Presentation, rejects a DocNo
            // over 50 characters with an ApplicationError, and renumbers the lines again in case
            // they changed after Complete.
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

            if (this.Presentation != null && this.Presentation.Length > 255)
            {
                this.Presentation = this.Presentation.Substring(0, 255);
            }
            ApplicationError.ThrowIf(this.DocNo != null && this.DocNo.Length > 50, () => "Поле '№ документа' слишком длинное. Расположение: " + location);
            MatLine.ΞPreStore(this, δMatLines);
        }

        /// <summary>
        /// Удаляет запись
        /// </summary>
        public static void Delete(Guid @ref)
        {
            // The old copy is read before the delete, since BeforeDelete handlers such as number
            // unregistering and trait cleanup need it.
            WayBill old;
            
            using (Database.UseMarsClone())
            {
                old = TryGet(@ref);
            }
            
            Delete(@ref, () => old);
        }

        private static void Delete(Guid @ref, Func<WayBill> getOld)
        {
            using (var transaction = Database.Current.EnterTransaction())
            {
                // BeforeDelete, the row removal and AfterDelete share one transaction, so a
                // failing handler undoes the delete.
                BeforeDelete.Delegate?.Invoke(@ref, getOld);

                _Delete(@ref);

                AfterDelete.Delegate?.Invoke(@ref, getOld);
                transaction.Commit();
            }
        }

        private static void _Delete(Guid @ref)
        {
			// Lines first, then the document row.
			MatLine.Table(@ref).Delete();
            Table().Where(_ => _.Ref == @ref).Delete();
        }

        void IRefObject._Delete() => _Delete(Ref);

        /// <summary>
        /// Удаляет запись
        /// </summary>
        public void Delete()
        {
            // Uses this instance as the old copy instead of reading it again.
            Delete(Ref, () => this);
        }

        /// <summary>
        /// Помечает запись на удаление
        /// </summary>
        public void Kill()
        {
            // BeforeKill handlers check that the state is a draft, free the document number and
            // add a log entry. Kill then calls Store directly, skipping Complete and Validate, so
            // no new number is registered for the killed record.
            using (var transaction = Database.Current.EnterTransaction())
            {
                BeforeKill.Delegate?.Invoke(this);

                Killed = true;

                Store();

                AfterKill.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Снимает пометку на удаление записи. Метод фиксирует сделанные изменения в базу данных
        /// </summary>
        public void Revive()
        {
            // Only a killed record can be revived.
            OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
           
            using (var transaction = Database.Current.EnterTransaction())
            {
                BeforeRevive.Delegate?.Invoke(this);

                Killed = false;
                // BeforeRevive has already set _State to Draft and cleared DocNo_NumberRef, so
                // this Write runs OnComplete and registers a number again: DocNo as a user number
                // if it is still set, otherwise the next automatic one.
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
            // Writes the entries collected through AddLog for this record.
            global::Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
        }

        public static void WriteLog(IEnumerable<WayBill> records)
        {
            global::Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
        }

        public void AddLog(Ragtime.Log logRecord)
        {
            global::Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
        }

        public Ragtime.Log AddLog(Action<Ragtime.Log> init)
        {
            return global::Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
        }

        public Ragtime.Log[] GetLog(string op = null)
        {
            return global::Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
        }

        Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;

        /// <summary>
        /// Возвращает одну из табличных частей документа
        /// </summary>
        public IEnumerable<object> GetTablePart(string name)
        {
            // Only MatLine is known; any other name raises an OperationError.
            switch (name)
            {
                case "MatLine":
                return MatLines;
            }
            
            throw new global::Ragtime.OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
        }

        /// <summary>
        /// Удаляет пустые строки из табличных частей
        /// </summary>
        public void RemoveEmptyLinesFromTableParts()
        {
            if (MatLines != null)
            {
                // Walks backwards so that RemoveAt does not shift lines that have not been checked
                // yet.
                for (int i = MatLines.Count - 1; i >= 0; i--) if (MatLines[i].IsEmpty) MatLines.RemoveAt(i);
            }
        }

        /// <summary>
        /// Загружает табличные части
        /// </summary>
        public void LoadTableParts()
        {
            // Only the goods lines exist as a table part, so this loads them if they are not in
            // memory yet.
            LoadMatLines();
        }

        /// <summary>
        /// Привязывает владельца к табличным частям
        /// </summary>
        /// <param name="finalize">Окончательная привязка (если <code>true</code>, то отсутствующие табличные части создаются пустыми)</param>
        public void LinkTableParts(bool finalize)
        {
            // Forwards the flag to the goods lines.
            LinkMatLines(finalize);
        }

        /// <summary>
        /// Reading loads the lines on demand. Setting replaces the list without linking the owner,
        /// which ApplyRules and ΞPreStore do later.
        /// </summary>
        public List<MatLine> MatLines
        {
            get
            {
                LoadMatLines();
                return δMatLines;
            }

            set
            {
                δMatLines = value;
            }
        }

        /// <summary>
        /// Does nothing when lines are already in memory. An unsaved record (empty Ref) gets an
        /// empty list without a query; otherwise the lines of this owner are read whatever its
        /// killed or hidden flags are.
        /// </summary>
        public void LoadMatLines()
        {
            if (δMatLines == null)
            {
                List<MatLine> result;
                if (Ref == Guid.Empty) result = new List<MatLine>();
                else
                {
                    using (Database.UseMarsClone())
                    {
                        result = MatLine.Records(this.Ref).ToList();
                    }
                }

                δMatLines = result;

                LinkMatLines(false);
            }
        }

        public void LinkMatLines(bool finalize)
        {
            // With finalize, a missing list becomes empty, which Store then treats as loaded and
            // writes back as an empty set of lines.
            if (finalize) δMatLines = δMatLines ?? new List<MatLine>();

            if (δMatLines != null)
            {
                foreach (var a in δMatLines) a.Owner = this;
            }
        }

        [Ragtime.Runtime.Init]
        private static void ΞApiInitΞ()
        {
            // Registers the reference and array types for WayBill with the framework.
            Ref<WayBill>.Initialize();
            Array<Ref<WayBill>>.Initialize();
            
            OnTransition += Attachment.ProcessTransition;

            // After deserialization the line list always exists, so a deserialized record replaces
            // the stored lines on Store.
            OnDeserialized += e => e.LinkTableParts(true);
        }

        // Вызывается при формировании объекта из сериализованных данных
        public static EntityEventHandler<WayBill> OnDeserialized;
        [OnDeserialized]
        private void ΞOnDeserializedΞ(StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }

        public static WayBill_Guard Guard
        {
            get
            {
                // A new guard object on every read.
                return new WayBill_Guard();
            }
        }

        IGuard IRefObject.Guard => Guard;

        public static IQueryable<WayBill> PermittedRecords(bool withKilled)
        {
            // Filters Records through the guard by LabelThumbprint. Hidden rows are always
            // excluded, and killed rows unless withKilled is true.
            return Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);
        }

        public static IQueryable<WayBill> PermittedRecords()
        {
            return PermittedRecords(false);
        }

        /// <summary>
        /// Возвращает родословную нумератора поля
        /// </summary>
        /// <param name="fieldName">Имя поля</param>
        public static Ragtime.Metadata.Numerator GetNumerator(string fieldName)
        {
            // Resolves the numerator metadata of the named field through Numerator.Extend;
            // OnComplete uses it for DocNo.
            return Ragtime.RefObject.Numerator.Extend(Metadata.Fields.Get(fieldName).Numerator);
        }

        /// <summary>
        /// Frees the registered number and clears both DocNo fields, so a later Complete assigns a
        /// fresh number. A null entity, as from a failed lookup before deletion, is ignored.
        /// </summary>
        private static void UnregisterNumbers(WayBill entity)
        {
            if (entity != null)
            {
                var numerator = new Ragtime.RefObject.Numerator(Metadata.Fields.Get("DocNo").Numerator);
                numerator.UnregisterNumber(entity.DocNo_NumberRef);
                entity.DocNo_NumberRef = Guid.Empty;
                entity.DocNo = null;
            }
        }

        [Ragtime.Runtime.Init]
        public static void ΞNumeratorInitΞ()
        {
            // Numbering works through events: delete and kill release numbers, revive and copy
            // drop the number ref, and Complete assigns a number when the ref is empty.
            BeforeDelete.Add((@ref, getOld) => UnregisterNumbers(getOld()), "Numerator");
            BeforeKill.Add(e => UnregisterNumbers(e), "Numerator");
            BeforeRevive.Add(e =>
            {
                e.DocNo_NumberRef = Guid.Empty;
            }, "Numerator");
            OnComplete.Add(e =>
            {
                // Killed records get no number.
                if (e.Killed) return;
                if (e.DocNo_NumberRef.IsNullOrEmpty())
                {
                    var numerator = new Ragtime.RefObject.Numerator(GetNumerator("DocNo")).WithContext(Metadata, e);
                    NumeratorData number;
                    // A DocNo typed by the user is registered as it is; otherwise the numerator
                    // issues the next number, whose FullNumber becomes DocNo.
                    if (e.DocNo.IsNotNullOrEmpty()) number = numerator.RegisterUserNumber(e.DocNo);
                    else number = numerator.GetAndRegisterNumber();
                    e.DocNo_NumberRef = number.Ref;
                    e.DocNo = number.FullNumber;
                }
            }, "Numerator");
            OnMakeNew.Add((e, sourceRef) =>
            {
                // Не копируем номера. Обнуляем ссылку на номер нумератора
                e.DocNo_NumberRef = Guid.Empty;
            }, "Numerator");
        }
        
        public void NewEdition()
        {
            // Edition.CodeHelper.Create and the following Write share one transaction.
            using (var transaction = Database.Current.EnterTransaction())
            {
				var data = global::Ragtime.RefObject.Edition.CodeHelper.Create(this);

				this.Write();
                transaction.Commit();
            }
        }

		public WayBill DeleteEdition()
		{
			// Removes the current edition and saves the record returned for the previous one,
			// which is also what the method returns; both steps share the transaction.
			using (var transaction = Database.Current.EnterTransaction())
			{
				var prevEdition = global::Ragtime.RefObject.Edition.CodeHelper.GetPrevEdition(this);
                var record = global::Ragtime.RefObject.Edition.CodeHelper.Delete(this, prevEdition);
                record.Write();
                transaction.Commit();
                return record;
			}
		}

        IRefObject IHasEditions.DeleteEdition() => DeleteEdition();

        [Ragtime.Client.Ui]
        public static Guid PrintEdition(Guid @ref, int edition)
        {
            var result = Guid.Empty;
            
            return result;
        }

        /// <summary>
        /// Both read edition n through Data.GetEdition and return null when the result is not a
        /// WayBill.
        /// </summary>
        public static WayBill TryGetEdition(Guid @ref, int n) => Ragtime.RefObject.Data.GetEdition(new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"), @ref, n) as WayBill;
        public static WayBill GetEdition(Guid @ref, int n) => Ragtime.RefObject.Data.GetEdition(new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"), @ref, n) as WayBill;
        public static WayBill GetEditionAt(Guid @ref, DateTimeOffset date) => global::Ragtime.RefObject.Edition.CodeHelper.TryGetAt<WayBill>(@ref, date);
        /// <summary>
        /// Asks for edition Edition - 1; for edition 1 that is edition 0.
        /// </summary>
        public WayBill TryGetPrevEdition() => TryGetEdition(Ref, Edition - 1);

        [Ragtime.Runtime.Init]
        public static void ΞEditionInitΞ()
        {
            OnMakeNew += (e, sourceRef) =>
            {
                // Не копируем редакции. Обнуляем все реквизиты редакций
                e.DraftRef = Guid.Empty;
                e.HasDraft = false;
                e.Edition = 0;
                e.CreateEditionUserRef = Guid.Empty;
                e.CreateEditionDate = default(DateTimeOffset);
            };
            // Edition 0 marks a record never given an edition, such as a fresh copy; it becomes
            // edition 1, stamped with the current user and client time.
            OnComplete += e =>
            {
                if (e.Edition == 0)
                {
                    e.Edition = 1;
                    e.CreateEditionUserRef = User.Current.Ref;
                    e.CreateEditionDate = Ragtime.DateUtils.ClientNow;
                }
                e.HasDraft = e.DraftRef.IsNotNullOrEmpty();
            };
            OnValidate += (e, getOld, getDiff) =>
            {
                // Old editions can never be saved.
                OperationError.ThrowIf(e.IsOldEdition, "A582CF1EECB2.WayBill", "IsOldEdition==true");
                if (e.DraftRef.IsNotNullOrEmpty())
                {
                    var old = getOld();
                    // When both this record and its stored copy point at a draft, any change that
                    // the diff reports after IgnoreUnstable is refused with an ApplicationError.
                    if (old.DraftRef.IsNotNullOrEmpty())
                    {
                        var modified = getDiff().GetQuery().IgnoreUnstable().Modified();
                        ApplicationError.ThrowIf(modified, "У документа имеется черновик следущей редакции, поэтому его изменения запрещены. Документ: " + old.Presentation);
                    }
                }
            };
        }

        [Ragtime.Runtime.Init]
        private static void ΞCalculationInitΞ()
        {
            // Builds a Calculation over the record, invalidates the changed sources, recalculates,
            // and reports the source paths the calculator used.
            OnCalculate += (entity, sources, setResult) => setResult(new Calculation(entity).Invalidate(sources).Calculate().Calculator.SourcePathes);
        }

        [Ragtime.Runtime.Init]
        public static void ΞHistoryInitΞ()
        {
            // Kill and revive each add a log entry before the record is stored.
            BeforeKill += e => e.AddLog(Ragtime.RefObject.Log.Killed());
            BeforeRevive += e => e.AddLog(Ragtime.RefObject.Log.Revived());

            OnMakeNew += (e, sourceRef) =>
            {
                e.CreateUserRef = Guid.Empty;
                e.CreateDate = default(DateTimeOffset);
                e.ModifyUserRef = Guid.Empty;
                e.ModifyDate = default(DateTimeOffset);
            };

            // Runs inside Complete before ApplyRules assigns Ref, so an empty Ref marks a first
            // save and stamps the creator; the modifier is stamped on every save.
            OnComplete += e =>
            {
                if (e.Ref.IsNullOrEmpty())
                {
                    e.CreateUserRef = User.Current.Ref;
                    e.CreateDate = Ragtime.DateUtils.ClientNow;
                }
                e.ModifyUserRef = User.Current.Ref;
                e.ModifyDate = Ragtime.DateUtils.ClientNow;
            };
        }
        /// <summary>
        /// Runs a named transition. Validity, the optional permission and the caller's filter are
        /// checked before the transaction. Inside it, the draft is left when moving from a draft to
        /// a non-draft state, motions are written for built-in transitions, _State is set and the
        /// record saved through Write, and a draft is entered when moving back into one.
        /// </summary>
        public void ExecuteTransition(string name, string comment = null, bool checkPermission = false, Func<Ragtime.Metadata.Transition, bool> checkTransition = null)
        {
            var stateModel = GetStateModel(this);
            var state = stateModel.GetState((int)this._State);
            var transition = stateModel.GetTransition(name, true);
            var transitionInstance = new TransitionInstance(transition);
            var newState = transition.ToState;
            var result = new TransitionResult(transition);
            stateModel.IsValidTransition(state, transition, true);
            if (checkPermission) Guard.CheckPermission(this, Ragtime.Security.Action.For(transition));
            // A filter returning false ends the call silently, before any change is made.
            if (checkTransition != null && !checkTransition(transition)) return;
            using (var transaction = Database.Current.EnterTransaction())
            {
                // Leaving a draft happens before the motions and the save.
                if (state.Draft && !newState.Draft)
                {
                    global::Ragtime.RefObject.Edition.CodeHelper.LeaveDraft(this);
                }
                var builtInTransition = stateModel.GetBuiltInTransition(transition);
                if (builtInTransition != null)
                {
                    // Only Execute and Unexecute fill the motion; for the other built-in
                    // transitions an empty motion is still written.
                    var motions = new Motions(this, transitionInstance);
                    switch (builtInTransition.Name)
                    {
                        case "CheckMat":
                        break;
                        case "CheckPrice":
                        break;
                        case "Sign":
                        break;
                        case "Execute":
                        DoMotionForExecuteTransition(motions, comment);
                        break;
                        case "Unexecute":
                        DoMotionForUnexecuteTransition(motions, comment);
                        break;
                        case "MatCheckedToDraft":
                        break;
                        case "PriceCheckedToDraft":
                        break;
                        case "SignedToDraft":
                        break;
                        case "PriceCheckedToMatChecked":
                        break;
                        case "SignedToMatChecked":
                        break;
                        case "SignedToPriceChecked":
                        break;
                    }

                    // Written inside the same transaction as the state change, so register records
                    // and state commit or fail together.
                    motions.Write();
                }
                if (transition.IsUser)
                {
                }
                // Set before Write, so GetRuleSet inside Validate already applies the new state's
                // rules.
                this._State = (WayBillState)newState.Value;
                AddLog(Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, builtInTransition, User.Current.Ref, comment));

                this.Write();
                if (builtInTransition != null)
                {
                    switch (builtInTransition.Name)
                    {
                        case "CheckMat":
                        break;
                        case "CheckPrice":
                        break;
                        case "Sign":
                        break;
                        case "Execute":
                        break;
                        case "Unexecute":
                        break;
                        case "MatCheckedToDraft":
                        break;
                        case "PriceCheckedToDraft":
                        break;
                        case "SignedToDraft":
                        break;
                        case "PriceCheckedToMatChecked":
                        break;
                        case "SignedToMatChecked":
                        break;
                        case "SignedToPriceChecked":
                        break;
                    }
                }

                // Entering a draft happens after the record is saved in its new state.
                if (!state.Draft && newState.Draft)
                {
                    global::Ragtime.RefObject.Edition.CodeHelper.EnterDraft(this, false);
                }
                if (!result.Success) throw new TransitionFailedException(result.ErrorMessage, transition);
                OnTransition.Delegate?.Invoke(this, transition);
                transaction.Commit();
            }
        }

        public void ProcessFailedTransition(TransitionFailedException error)
        {
            var rethrow = true;
            if (rethrow) throw error;
        }

        // --- StateModel ---
        int IHasStateModel._State { get => (int)_State; set => _State = (WayBillState)value; }

        Ragtime.Metadata.StateModel IHasStateModel.GetStateModel() => GetStateModel(this);

        /// <summary>
        /// Masks _State to its low eight bits: a stored value of 0x0102 gives 0x02.
        /// </summary>
        public WayBillState State() => _State & (WayBillState)0xFF;

        /// <summary>
        /// False when the current value has no state in the model.
        /// </summary>
        public bool IsDraft => GetStateModel().GetState((int)_State)?.Draft ?? false;

        public string StateCaption => GetStateModel().States.Get((int)_State).Ui.Caption;

        public static Ragtime.Metadata.StateModel GetStateModel() => GetStateModel(null);

        public static Ragtime.Metadata.StateModel GetStateModel(WayBill entity)
        {
            // Extends the type's state model metadata; the entity argument does not change the
            // result.
            var result = Ragtime.StateModel.Metadata.Extend(Metadata.Id, Metadata.StateModel);
            if (entity != null)
            {
            }
            return result;
        }

        public bool CheckState(WayBillState state, bool strict = true, bool throwException = true) => Ragtime.RefObject.Data.CheckState<WayBill>(this, (int)state, strict, throwException);

        /// <summary>
        /// Shortcuts that run each transition by name with no comment, no permission check and no
        /// filter.
        /// </summary>
        public void ExecuteCheckMatTransition() => ExecuteTransition("CheckMat");
        public void ExecuteCheckPriceTransition() => ExecuteTransition("CheckPrice");
        public void ExecuteSignTransition() => ExecuteTransition("Sign");
        public void ExecuteExecuteTransition() => ExecuteTransition("Execute");
        public void ExecuteUnexecuteTransition() => ExecuteTransition("Unexecute");
        public void ExecuteMatCheckedToDraftTransition() => ExecuteTransition("MatCheckedToDraft");
        public void ExecutePriceCheckedToDraftTransition() => ExecuteTransition("PriceCheckedToDraft");
        public void ExecuteSignedToDraftTransition() => ExecuteTransition("SignedToDraft");
        public void ExecutePriceCheckedToMatCheckedTransition() => ExecuteTransition("PriceCheckedToMatChecked");
        public void ExecuteSignedToMatCheckedTransition() => ExecuteTransition("SignedToMatChecked");
        public void ExecuteSignedToPriceCheckedTransition() => ExecuteTransition("SignedToPriceChecked");

        partial void DoMotionForExecuteTransition(IMotions motions, string comment = null);
        partial void DoMotionForUnexecuteTransition(IMotions motions, string comment = null);

        [Ragtime.Runtime.Init]
        public static void ΞStateModelInitΞ()
        {
            Array<WayBillState>.Initialize();
            // Lets queries call State(): LINQ to DB translates it to the same bit mask applied to
            // the _State column.
            global::LinqToDB.Linq.Expressions.MapMember<WayBill>
            (
                _ => _.State(),
                (System.Linq.Expressions.Expression<Func<WayBill, int>>)(r => (int)r._State & 0xFF)
            );
            BeforeKill += e =>
            {
                // Only records in a draft state can be killed; others raise an ApplicationError.
                ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии 'Черновик'");
            };
            BeforeRevive += e =>
			{
				e._State = WayBillState.Draft;
			};
			OnMakeNew += (e, sourceRef) =>
			{
				e._State = WayBillState.Draft;
			};
            Ragtime.Presentation.Service.RegisterProvider(new Guid("f6072d03-b86b-2fdf-c51c-358ab96b6826"), Ragtime.Enum.Presentation.Provider);
            Ragtime.Presentation.Service.RegisterProvider(new Guid("51d44559-bcbb-e180-9655-84de771377a4"), Ragtime.Enum.Presentation.Provider);
        }

        [Ragtime.Runtime.InitContent]
        public static void ΞStateModelInitContentΞ()
        {
            // Runs against the Main database and updates the stored state and transition enums
            // from the state model.
            using (Database.Use("Main"))
            {
                Ragtime.Enum.Record.Update(GetStateModel().StateEnum);
                Ragtime.Enum.Record.Update(GetStateModel().TransitionEnum);
            }
        }

        /// <summary>
        /// Rebuilds the register motions of one record by replaying its transitions. Each DoMotion
        /// reads earlier results from the motions already produced in the replay, and Write
        /// rewrites them all in one call, optionally without totals.
        /// </summary>
        private class Reposter : ReposterBase<WayBill, Motions>
        {
            private bool _IgnoreTotals;
            
            public Reposter(Guid @ref, bool ignoreTotals) : base(@ref) { _IgnoreTotals = ignoreTotals; }

            protected override Motions DoMotion
            (
                WayBill instance,
                string transitionName,
                DateTimeOffset moment,
                Guid userRef,
                Guid transitionRef,
                IEnumerable<Motions> written
            )
            {
                var sm = WayBill.GetStateModel(instance);
                var ti = new TransitionInstance(sm.GetTransition(transitionName));
                // Uses the replayed moment, user and transition, and earlier motions as its data
                // source.
                var motions = new Motions(instance, moment, userRef, ti, written);
                
                switch (transitionName)
                {
                    case "CheckMat":
                    break;
                    case "CheckPrice":
                    break;
                    case "Sign":
                    break;
                    case "Execute":
                    instance.DoMotionForExecuteTransition(motions);
                    break;
                    case "Unexecute":
                    instance.DoMotionForUnexecuteTransition(motions);
                    break;
                    case "MatCheckedToDraft":
                    break;
                    case "PriceCheckedToDraft":
                    break;
                    case "SignedToDraft":
                    break;
                    case "PriceCheckedToMatChecked":
                    break;
                    case "SignedToMatChecked":
                    break;
                    case "SignedToPriceChecked":
                    break;
                }

                return motions;
            }
            
            protected override void Write(IEnumerable<Motions> motions)
            {
                // One _Rewrite call for all replayed motions, passing the ignoreTotals choice
                // given to the constructor.
                Regs.MatBalanceReg._Rewrite(motions.Select(a => new global::Regs.MatBalanceReg.Mutation { Owner = a.Owner, Records = a.MatBalanceReg.Records, Delete = a.MatBalanceReg.DeletePredicates, Moment = a.Moment, UserRef = a.UserRef, Transition = a.Transition }), _IgnoreTotals);
            }
        }

        private class Motions : IMotions
        {
            public global::Ragtime.RefObject.Motion<Regs.MatBalanceReg> MatBalanceReg { get; private set; } = new global::Ragtime.RefObject.Motion<Regs.MatBalanceReg>();

            /// <summary>
            /// Live posting: the moment comes from the data-service context, the user is the
            /// current one, and Load reads existing register records of the owner.
            /// </summary>
            public Motions(WayBill owner, TransitionInstance transition)
            {
                Transition = transition;
                Owner = owner;
                Moment = Ragtime.DataService.Context.GetMoment();
                UserRef = User.Current.Ref;
                MatBalanceReg.Load = predicate => MatBalanceReg.Records = Regs.MatBalanceReg.GetMotion(owner, predicate);
            }

            /// <summary>
            /// Reposting: moment, user and transition come from the replayed history, and Load
            /// reads from motions produced earlier in the same replay instead of the database.
            /// </summary>
            public Motions(WayBill instance, DateTimeOffset moment, Guid userRef, TransitionInstance transition, IEnumerable<Motions> written)
            {
                Owner = instance;
                Moment = moment;
                UserRef = userRef;
                Transition = transition;
                MatBalanceReg.Load = predicate => MatBalanceReg.Records = Regs.MatBalanceReg._Load(written.Select(a => new global::Regs.MatBalanceReg.Mutation { Owner = a.Owner, Records = a.MatBalanceReg.Records, Delete = a.MatBalanceReg.DeletePredicates, Moment = a.Moment, UserRef = a.UserRef }), predicate);
            }

            public WayBill Owner { get; set; }
            public DateTimeOffset Moment { get; set; }
            public Guid UserRef { get; set; }
            public TransitionInstance Transition { get; set; }
            public Guid TransitionRef => Transition.TransitionRef;

            public void Write()
            {
                // Sends the new records and the delete predicates together as one mutation.
                Regs.MatBalanceReg.Mutate(new global::Regs.MatBalanceReg.Mutation { Owner = Owner, Records = MatBalanceReg.Records, Delete = MatBalanceReg.DeletePredicates, Moment = Moment, UserRef = UserRef, Transition = Transition });
            }
        }

        [CodeGen(true)]
        public class Diff
        {
            /// <summary>
            /// Results accumulate across calls, which is why Validate creates a new Diff for each
            /// comparison.
            /// </summary>
            private EntityDiff.Builder _Result = new EntityDiff.Builder();

            public EntityDiff Get(WayBill a, WayBill b)
            {
                CompareWayBill(a, b);
                return _Result.Build();
            }

            private bool CompareWayBill(WayBill a, WayBill b)
            {
                var result = false;
                // Reads from both records, so neither may be null. The result is true if any field
                // or the goods lines differ.
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Edition"), a.Edition != b.Edition);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("CreateEditionDate"), a.CreateEditionDate != b.CreateEditionDate);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("CreateEditionUserRef"), a.CreateEditionUserRef != b.CreateEditionUserRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("DraftRef"), a.DraftRef != b.DraftRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("HasDraft"), a.HasDraft != b.HasDraft);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("_State"), a._State != b._State);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("CreateUserRef"), a.CreateUserRef != b.CreateUserRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("CreateDate"), a.CreateDate != b.CreateDate);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("ModifyUserRef"), a.ModifyUserRef != b.ModifyUserRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("ModifyDate"), a.ModifyDate != b.ModifyDate);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("DocNo"), a.DocNo != b.DocNo);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("DocNo_NumberRef"), a.DocNo_NumberRef != b.DocNo_NumberRef);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("DocDate"), a.DocDate != b.DocDate);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("Type"), a.Type != b.Type);
                result |= _Result.Set(WayBill.Metadata.Fields.GetGetter("TotalSumma"), a.TotalSumma != b.TotalSumma);
                // Reading MatLines loads the lines of both records if needed.
                result |= CompareMatLine(a.MatLines, b.MatLines);
                return result;
            }

            private bool CompareWayBill(IReadOnlyList<WayBill> a, IReadOnlyList<WayBill> b)
            {
                var result = false;
                if (Object.ReferenceEquals(a, b)) result = false;
                else if (a == null || b == null) result = true;
                else if (a.Count != b.Count) result = true;
                else
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        if (CompareWayBill(a[i], b[i]))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return _Result.Set(WayBill.Metadata, result);
            }

            private bool CompareMatLine(WayBill.MatLine a, WayBill.MatLine b)
            {
                var result = false;
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("N"), a.N != b.N);
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("MatRef"), a.MatRef != b.MatRef);
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("Quantity"), a.Quantity != b.Quantity);
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("Price"), a.Price != b.Price);
                result |= _Result.Set(WayBill.MatLine.Metadata.Fields.GetGetter("Summa"), a.Summa != b.Summa);
                return result;
            }

            private bool CompareMatLine(IReadOnlyList<WayBill.MatLine> a, IReadOnlyList<WayBill.MatLine> b)
            {
                var result = false;
                // Identical references are unchanged; a null list or a different length is a
                // change; otherwise lines are compared by position, so two swapped lines count as
                // changed, and the first difference stops the loop.
                if (Object.ReferenceEquals(a, b)) result = false;
                else if (a == null || b == null) result = true;
                else if (a.Count != b.Count) result = true;
                else
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        if (CompareMatLine(a[i], b[i]))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return _Result.Set(WayBill.MatLine.Metadata, result);
            }
        }

        [CodeGen(true)]
        [Metadata(typeof(WayBill), "TableParts[MatLine]")]
        [MetadataItem(typeof(WayBill), "ee3ce48d-f9cc-bbec-f7e5-56c2d8807297", "TableParts[MatLine]")]
        [Table("doc_WayBill_MatLine", IsColumnAttributeRequired = true)]
        public class MatLine
        {
            private WayBill δOwner;
            private RefBooks.ref_cmn_Mat δMat;
            private Guid δOkeiRef;
            private RefBooks.ref_cmn_OKEI δOkei;
            private decimal δSumma;

            public static Ragtime.Metadata.TablePart Metadata
            {
                get
                {
                    return WayBill.Metadata.TableParts.Get("MatLine");
                }
            }

            public Ragtime.Metadata.TablePart GetMetadata() => Metadata;

            [ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)]
            [Column("OwnerRef", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
            public Guid OwnerRef {get;set;}

            public static global::Ragtime.Metadata.Field OwnerRefMetadata
            {
                get
                {
                    return Metadata.Fields.Get("OwnerRef");
                }
            }

            [Association(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull = true)]
            public WayBill Owner
            {
                get { return Ragtime.CodeHelper.GetCached(OwnerRef, ref δOwner); }
                set { Ragtime.CodeHelper.SetCached(ref δOwner, value, a => OwnerRef = a); }
            }

            public string OwnerPresentation
            {
                get
                {
                    return Ragtime.Presentation.Service.Get(new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"), OwnerRef);
                }
            }

            [ColumnDeclaration(Name = "N", DataType = DataType.Int32)]
            [Column("N", CanBeNull = false, DataType = DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
            public int N {get;set;}

            public static global::Ragtime.Metadata.Field NMetadata
            {
                get
                {
                    return Metadata.Fields.Get("N");
                }
            }

            [ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)]
            [Column("MatRef", CanBeNull = false, DataType = DataType.Guid)]
            public Guid MatRef {get;set;}

            public static global::Ragtime.Metadata.Field MatRefMetadata
            {
                get
                {
                    return Metadata.Fields.Get("MatRef");
                }
            }

            [Association(ThisKey = "MatRef", OtherKey = "Ref", CanBeNull = true)]
            public RefBooks.ref_cmn_Mat Mat
            {
                get { return Ragtime.CodeHelper.GetCached(MatRef, ref δMat); }
                set { Ragtime.CodeHelper.SetCached(ref δMat, value, a => MatRef = a); }
            }

            public string MatPresentation
            {
                get
                {
                    return Ragtime.Presentation.Service.Get(new Guid("b183f792-a4e8-4b08-907b-267725d86457"), MatRef);
                }
            }

            /// <summary>
            /// Taken from the line's Mat unless a value was set explicitly (flag 0); in queries the
            /// expression method reads Mat.OkeiRef instead.
            /// </summary>
            [ExpressionMethod("ΞOkeiRefExpression")]
            [VirtualField("Mat.OkeiRef", "MatRef")]
            public Guid OkeiRef
            {
                get
                {
                    if (GetHasValue(0)) return δOkeiRef;
                    else
                    {
                        return ΞOkeiRefLambda(this);
                    }
                }
                set
                {
                    δOkeiRef = value;
                    SetHasValue(0, true);
                }
            }

            private static Expression<Func<WayBill.MatLine, Guid>> ΞOkeiRefExpression()
            {
                return _ => _.Mat.OkeiRef;
            }

            private static Func<WayBill.MatLine, Guid> ΞOkeiRefLambda => a => a.Mat.OkeiRef;

            public static global::Ragtime.Metadata.Field OkeiRefMetadata
            {
                get
                {
                    return Metadata.Fields.Get("OkeiRef");
                }
            }

            [ExpressionMethod("ΞOkeiExpression")]
            public RefBooks.ref_cmn_OKEI Okei
            {
                // Cached through CodeHelper by OkeiRef, so it follows the Mat's unit unless
                // OkeiRef was set.
                get { return Ragtime.CodeHelper.GetCached(OkeiRef, ref δOkei); }
                set { Ragtime.CodeHelper.SetCached(ref δOkei, value, a => OkeiRef = a); }
            }

            private static Expression<Func<WayBill.MatLine, RefBooks.ref_cmn_OKEI>> ΞOkeiExpression()
            {
                return _ => _.Mat.Okei;
            }

            public string OkeiPresentation
            {
                get
                {
                    return Ragtime.Presentation.Service.Get(new Guid("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef);
                }
            }

            [ColumnDeclaration(Name = "Quantity", DataType = DataType.Decimal, Precision = 18, Scale = 5)]
            [Column("Quantity", CanBeNull = false, DataType = DataType.Decimal)]
            public decimal Quantity {get;set;}

            public static global::Ragtime.Metadata.Field QuantityMetadata
            {
                get
                {
                    return Metadata.Fields.Get("Quantity");
                }
            }

            [ColumnDeclaration(Name = "Price", DataType = DataType.Money)]
            [Column("Price", CanBeNull = false, DataType = DataType.Money)]
            public decimal Price {get;set;}

            public static global::Ragtime.Metadata.Field PriceMetadata
            {
                get
                {
                    return Metadata.Fields.Get("Price");
                }
            }

            [ColumnDeclaration(Name = "Summa", DataType = DataType.Money)]
            [Column("Summa", CanBeNull = false, DataType = DataType.Money)]
            public decimal Summa
            {
                get
                {
                    // Flag 1 records an explicit value; the calculation fills it from Price ×
                    // Quantity.
                    if (GetHasValue(1)) return δSumma;
                    else
                    {
                        return δSumma;
                    }
                }
                set
                {
                    δSumma = value;
                    SetHasValue(1, true);
                }
            }

            public static global::Ragtime.Metadata.Field SummaMetadata
            {
                get
                {
                    return Metadata.Fields.Get("Summa");
                }
            }

            private bool GetHasValue(int flag)
            {
                return δHasValue[1 << flag];
            }

            private void SetHasValue(int flag, bool value = true)
            {
                δHasValue[1 << flag] = value;
            }

            private BitVector32 δHasValue = new BitVector32();
            public static ITable<MatLine> Table()
            {
                return Database.GetTable<MatLine>();
            }

            public static ITable<T> Table<T>() where T : MatLine
            {
                return Database.GetTable<T>();
            }

            public static ITable<MatLine> Table(bool withCalculatedFields)
            {
                return Database.GetTable<MatLine>();
            }

            public class Calculation : Ragtime.Calculation.Record
            {
                private WayBill.MatLine _Value;
                public readonly WayBill.Calculation Owner;
                private static Properties _Properties;

                /// <summary>
                /// Rounds Price × Quantity to two decimals with Decimal.Round's default banker's
                /// rounding: 1.25 × 0.5 = 0.625 gives 0.62, and 1.35 × 0.5 = 0.675 gives 0.68.
                /// </summary>
                private decimal calcSum()
                {
                    return Decimal.Round(Price * Quantity, 2);
                }

                public Calculation(WayBill.Calculation owner, WayBill.MatLine value) : base(owner != null ? owner.Calculator : null)
                {
                    Owner = owner;
                    // A null line becomes an empty one, which is how the Tables entry creates new
                    // rows.
                    _Value = value ?? new WayBill.MatLine();
                }

                protected override Ragtime.Calculation.Record GetProbe() => null;

                public Int32 N => GetValue(_NProperty);
                public Guid MatRef => GetValue(_MatRefProperty);
                public RefBooks.ref_cmn_Mat Mat => GetReferenceValue(_MatRefProperty, _MatProperty);
                public Guid OkeiRef => GetValue(_OkeiRefProperty);
                public RefBooks.ref_cmn_OKEI Okei => GetReferenceValue(_OkeiRefProperty, _OkeiProperty);
                public Decimal Quantity => GetValue(_QuantityProperty);
                public Decimal Price => GetValue(_PriceProperty);
                public Decimal Summa => GetValue(_SummaProperty);

                protected override Ragtime.Calculation.IProperties Properties => Ragtime.Utils.Cached(ref _Properties, () => new Properties(_Index));

                protected override bool HasProperty(Ragtime.Calculation.Property p) => _Index.Contains(p);

                private static Property<Calculation, Int32> _NProperty
                    = new Property<Calculation, Int32>("N", "MatLines.N", true, r => r._Value.N);
                private static Property<Calculation, Guid> _MatRefProperty
                    = new Property<Calculation, Guid>("MatRef", "MatLines.MatRef", true, r => r._Value.MatRef);
                private static Property<Calculation, RefBooks.ref_cmn_Mat> _MatProperty
                    = new Property<Calculation, RefBooks.ref_cmn_Mat>("MatRef", "MatLines.MatRef", false, r => r._Value.Mat, null, null, r => new RefBooks.ref_cmn_Mat());
                /// <summary>
                /// OkeiRef has a formula taken from Mat.OkeiRef and writes its result back into the
                /// line; Okei's setter ignores the value.
                /// </summary>
                private static Property<Calculation, Guid> _OkeiRefProperty
                    = new Property<Calculation, Guid>("OkeiRef", "MatLines.OkeiRef", false, r => r._Value.OkeiRef, (r, v) => r._Value.OkeiRef = v, a => a.Mat.OkeiRef);
                private static Property<Calculation, RefBooks.ref_cmn_OKEI> _OkeiProperty
                    = new Property<Calculation, RefBooks.ref_cmn_OKEI>("OkeiRef", "MatLines.OkeiRef", false, r => r._Value.Okei, (r, v) => { }, r => r._Value.Okei, r => new RefBooks.ref_cmn_OKEI());
                private static Property<Calculation, Decimal> _QuantityProperty
                    = new Property<Calculation, Decimal>("Quantity", "MatLines.Quantity", true, r => r._Value.Quantity);
                private static Property<Calculation, Decimal> _PriceProperty
                    = new Property<Calculation, Decimal>("Price", "MatLines.Price", true, r => r._Value.Price);
                /// <summary>
                /// Summa is the only goods column with a formula, calcSum, and the calculator
                /// writes its result back into the line.
                /// </summary>
                private static Property<Calculation, Decimal> _SummaProperty
                    = new Property<Calculation, Decimal>("Summa", "MatLines.Summa", true, r => r._Value.Summa, (r, v) => r._Value.Summa = v, a => a.calcSum());

                private static HashSet<Ragtime.Calculation.Property> _Index = new HashSet<Ragtime.Calculation.Property>
                {
                    _NProperty,
                    _MatRefProperty,
                    _MatProperty,
                    _OkeiRefProperty,
                    _OkeiProperty,
                    _QuantityProperty,
                    _PriceProperty,
                    _SummaProperty
                };
            }

            [CodeGen(true)]
            public class RuleSet : IRuleSet
            {
                public FieldState Owner = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
                public FieldState N = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                /// <summary>
                /// Recommended, so outside draft states a missing Mat fails validation.
                /// </summary>
                public FieldState Mat = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = true, Disabled = false };
                public FieldState Okei = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public FieldState Quantity = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public FieldState Price = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public FieldState Summa = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

                public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

                public RuleSet() { }

                public void ForEach(Action<FieldState> action)
                {
                    if (action == null) return;
                    action(Owner);
                    action(N);
                    action(Mat);
                    action(Okei);
                    action(Quantity);
                    action(Price);
                    action(Summa);
                }

                public void ReadOnly() => ForEach(a => a.ReadOnly = true);
                public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
            }

            public static IQueryable<MatLine> Records(bool withKilled, bool withHidden)
            {
                IQueryable<MatLine> result = Table(true);

                // Filters through the owner document, so lines of killed or hidden documents are
                // excluded unless asked for.
                if (!withKilled) result = result.Where(_ => ! _.Owner.Killed);
                if (!withHidden) result = result.Where(_ => ! _.Owner.Hidden);

                return result;
            }

            public static IQueryable<MatLine> Records()
            {
                return Records(false, false);
            }

            public static IQueryable<MatLine> Records(bool withKilled)
            {
                return Records(withKilled, false);
            }

            public static IQueryable<MatLine> Records(Guid ownerRef)
            {
                // Lines of one document regardless of its killed or hidden flags; LoadMatLines
                // reads them through this.
                return Records(true, true).Where(_ => _.OwnerRef == ownerRef);
            }

            public static IQueryable<MatLine> Table(Guid ownerRef)
            {
                // No join to the owner; Store and _Delete use it to remove a document's lines.
                return Table().Where(_ => _.OwnerRef == ownerRef);
            }

            public static IQueryable<MatLine> PermittedRecords(bool withKilled)
            {
                return WayBill.Guard.Permitted(Records(withKilled), _ => _.Owner.LabelThumbprint);
            }

            public static IQueryable<MatLine> PermittedRecords()
            {
                return PermittedRecords(false);
            }

            public MatLine Clone()
            {
                // Copies the stored columns and leaves OwnerRef empty, so the copy can be added to
                // another document; Okei comes again from Mat.
                var result = new MatLine
                {
                    OwnerRef = this.OwnerRef, N = this.N, MatRef = this.MatRef, Quantity = this.Quantity, Price = this.Price, Summa = this.Summa
                };
                result.OwnerRef = Guid.Empty;
                return result;
            }

            /// <summary>
            /// Numbers lines by position, so three lines get N = 1, 2 and 3 even after a middle
            /// line was removed.
            /// </summary>
            public static void Complete(WayBill owner, List<MatLine> items)
            {
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        var row = items[i];
                        row.N = i + 1;
                        row.Owner = owner;
                    }
                }
            }

            public static void Validate(List<MatLine> items, RuleSet ruleSet)
            {
                // A null list passes. Each message names the line by its N.
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        if (ruleSet.Owner.Required == true) ApplicationError.ThrowIf(item.OwnerRef.IsNullOrEmpty(), () => "Поле 'Объект-владелец': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                        if (ruleSet.N.Required == true) ApplicationError.ThrowIf(item.N.IsNullOrEmpty(), () => "Поле '№': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                        if (ruleSet.Mat.Required == true) ApplicationError.ThrowIf(item.MatRef.IsNullOrEmpty(), () => "Поле 'Товар': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                        if (ruleSet.Quantity.Required == true) ApplicationError.ThrowIf(item.Quantity.IsNullOrEmpty(), () => "Поле 'Количество': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                        if (ruleSet.Price.Required == true) ApplicationError.ThrowIf(item.Price.IsNullOrEmpty(), () => "Поле 'Цена': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                        if (ruleSet.Summa.Required == true) ApplicationError.ThrowIf(item.Summa.IsNullOrEmpty(), () => "Поле 'Сумма': значение не указано. Расположение: Товары, строка {0}".F(item.N));
                    }
                }
            }

            internal static void ΞPreStore(WayBill owner, List<MatLine> items)
            {
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        var row = items[i];
                        var location = "Товары, строка {0}".F(row.N);
                        // Renumbers again at store time, so lines added or removed after Complete
                        // still get keys 1..n.
                        row.N = i + 1;
                        row.Owner = owner;
                    }
                }
            }

            /// <summary>
            /// A line counts as empty when Mat, Quantity, Price and Summa all count as empty for
            /// IsNullOrEmpty; RemoveEmptyLinesFromTableParts drops such lines.
            /// </summary>
            public bool IsEmpty => MatRef.IsNullOrEmpty() && Quantity.IsNullOrEmpty() && Price.IsNullOrEmpty() && Summa.IsNullOrEmpty();
        }

        [global::Ragtime.DataService.Service("Docs.WayBill")]
        [CodeGen(true)]
        internal class ΞDataServiceΞ
        {
            [global::Ragtime.DataService.Method]
            public static void Query0a5c7cc152c3400ab0e8aed6cabfcdb0(global::Ragtime.DataService.Call call)
            {
                // Returns the permitted documents, without killed or hidden ones, narrowed by the
                // optional dynamic filter parameter.
                var collection = WayBill.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Docs.WayBill>>("filter")).ToArray();
                call.SetResult(collection, new Ragtime.Serialization.SerializerSettings());
            }
            [global::Ragtime.DataService.Method]
            public static void Queryee3ce48df9ccbbecf7e556c2d8807297(global::Ragtime.DataService.Call call)
            {
                // Same for goods lines, filtered through the owner's label and flags.
                var collection = global::Docs.WayBill.MatLine.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Docs.WayBill.MatLine>>("filter")).ToArray();
                call.SetResult(collection, new Ragtime.Serialization.SerializerSettings());
            }
        }

        /// <summary>
        /// Calculation view of a document: it wraps each goods line in a MatLine.Calculation and
        /// exposes each field as a calculation property; only TotalSumma has a formula.
        /// </summary>
        public class Calculation : Ragtime.Calculation.Record
        {
            readonly WayBill _Value;
            public Calculation(WayBill value) : base(new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"))
            {
                _Value = value;
                // MatLines is read here, so constructing a calculation loads the lines.
                MatLines = _Value.MatLines.Select(a => new Docs.WayBill.MatLine.Calculation(this, a)).ToArray();
            }

            public readonly IReadOnlyList<Docs.WayBill.MatLine.Calculation> MatLines;

            private decimal calcTotalSum()
            {
                // Sums the calculated line sums: lines of 10.00 and 2.50 give 12.50.
                return MatLines.Sum(a => a.Summa);
            }

            public Guid Ref => GetValue(_RefProperty);
            public Guid FamilyRef => GetValue(_FamilyRefProperty);
            public String Presentation => GetValue(_PresentationProperty);
            public Boolean Hidden => GetValue(_HiddenProperty);
            public List<Ragtime.Log> Log => GetValue(_LogProperty);
            public List<IRefObject> Slaves => GetValue(_SlavesProperty);
            public Guid Ver => GetValue(_VerProperty);
            public Boolean Killed => GetValue(_KilledProperty);
            public Discussion LastDiscussionMessage => GetValue(_LastDiscussionMessageProperty);
            public Int32 DiscussionMessageCount => GetValue(_DiscussionMessageCountProperty);
            public Int32 AttachmentsCount => GetValue(_AttachmentsCountProperty);
            public Guid LabelThumbprint => GetValue(_LabelThumbprintProperty);
            public Int32 Edition => GetValue(_EditionProperty);
            public DateTimeOffset CreateEditionDate => GetValue(_CreateEditionDateProperty);
            public Guid CreateEditionUserRef => GetValue(_CreateEditionUserRefProperty);
            public Ragtime.Security.User CreateEditionUser => GetReferenceValue(_CreateEditionUserRefProperty, _CreateEditionUserProperty);
            public Boolean IsOldEdition => GetValue(_IsOldEditionProperty);
            public Guid DraftRef => GetValue(_DraftRefProperty);
            public Boolean HasDraft => GetValue(_HasDraftProperty);
            public WayBillState _State => GetValue(__StateProperty);
            public Guid CreateUserRef => GetValue(_CreateUserRefProperty);
            public Ragtime.Security.User CreateUser => GetReferenceValue(_CreateUserRefProperty, _CreateUserProperty);
            public DateTimeOffset CreateDate => GetValue(_CreateDateProperty);
            public Guid ModifyUserRef => GetValue(_ModifyUserRefProperty);
            public Ragtime.Security.User ModifyUser => GetReferenceValue(_ModifyUserRefProperty, _ModifyUserProperty);
            public DateTimeOffset ModifyDate => GetValue(_ModifyDateProperty);
            public String DocNo => GetValue(_DocNoProperty);
            public Guid DocNo_NumberRef => GetValue(_DocNo_NumberRefProperty);
            public DateTime DocDate => GetValue(_DocDateProperty);
            public WayBillType Type => GetValue(_TypeProperty);
            public Decimal TotalSumma => GetValue(_TotalSummaProperty);

            protected override Ragtime.Calculation.IProperties Properties => Ragtime.Utils.Cached(ref _Properties, () => new Properties(_Index));

            private static Property<Calculation, Guid> _RefProperty
                = new Property<Calculation, Guid>("Ref", "Ref", true, r => r._Value.Ref);
            private static Property<Calculation, Guid> _FamilyRefProperty
                = new Property<Calculation, Guid>("FamilyRef", "FamilyRef", true, r => r._Value.FamilyRef);
            private static Property<Calculation, String> _PresentationProperty
                = new Property<Calculation, String>("Presentation", "Presentation", true, r => r._Value.Presentation);
            private static Property<Calculation, Boolean> _HiddenProperty
                = new Property<Calculation, Boolean>("Hidden", "Hidden", true, r => r._Value.Hidden);
            private static Property<Calculation, List<Ragtime.Log>> _LogProperty
                = new Property<Calculation, List<Ragtime.Log>>("Log", "Log", false, r => r._Value.Log);
            private static Property<Calculation, List<IRefObject>> _SlavesProperty
                = new Property<Calculation, List<IRefObject>>("Slaves", "Slaves", false, r => r._Value.Slaves);
            private static Property<Calculation, Guid> _VerProperty
                = new Property<Calculation, Guid>("Ver", "Ver", true, r => r._Value.Ver);
            private static Property<Calculation, Boolean> _KilledProperty
                = new Property<Calculation, Boolean>("Killed", "Killed", true, r => r._Value.Killed);
            private static Property<Calculation, Discussion> _LastDiscussionMessageProperty
                = new Property<Calculation, Discussion>("LastDiscussionMessage", "LastDiscussionMessage", false, r => r._Value.LastDiscussionMessage);
            private static Property<Calculation, Int32> _DiscussionMessageCountProperty
                = new Property<Calculation, Int32>("DiscussionMessageCount", "DiscussionMessageCount", false, r => r._Value.DiscussionMessageCount);
            private static Property<Calculation, Int32> _AttachmentsCountProperty
                = new Property<Calculation, Int32>("AttachmentsCount", "AttachmentsCount", false, r => r._Value.AttachmentsCount);
            private static Property<Calculation, Guid> _LabelThumbprintProperty
                = new Property<Calculation, Guid>("LabelThumbprint", "LabelThumbprint", true, r => r._Value.LabelThumbprint);
            private static Property<Calculation, Int32> _EditionProperty
                = new Property<Calculation, Int32>("Edition", "Edition", true, r => r._Value.Edition);
            private static Property<Calculation, DateTimeOffset> _CreateEditionDateProperty
                = new Property<Calculation, DateTimeOffset>("CreateEditionDate", "CreateEditionDate", true, r => r._Value.CreateEditionDate);
            private static Property<Calculation, Guid> _CreateEditionUserRefProperty
                = new Property<Calculation, Guid>("CreateEditionUserRef", "CreateEditionUserRef", true, r => r._Value.CreateEditionUserRef);
            private static Property<Calculation, Ragtime.Security.User> _CreateEditionUserProperty
                = new Property<Calculation, Ragtime.Security.User>("CreateEditionUserRef", "CreateEditionUserRef", false, r => r._Value.CreateEditionUser, null, null, r => new Ragtime.Security.User());
            private static Property<Calculation, Boolean> _IsOldEditionProperty
                = new Property<Calculation, Boolean>("IsOldEdition", "IsOldEdition", false, r => r._Value.IsOldEdition);
            private static Property<Calculation, Guid> _DraftRefProperty
                = new Property<Calculation, Guid>("DraftRef", "DraftRef", true, r => r._Value.DraftRef);
            private static Property<Calculation, Boolean> _HasDraftProperty
                = new Property<Calculation, Boolean>("HasDraft", "HasDraft", true, r => r._Value.HasDraft);
            private static Property<Calculation, WayBillState> __StateProperty
                = new Property<Calculation, WayBillState>("_State", "_State", true, r => r._Value._State);
            private static Property<Calculation, Guid> _CreateUserRefProperty
                = new Property<Calculation, Guid>("CreateUserRef", "CreateUserRef", true, r => r._Value.CreateUserRef);
            private static Property<Calculation, Ragtime.Security.User> _CreateUserProperty
                = new Property<Calculation, Ragtime.Security.User>("CreateUserRef", "CreateUserRef", false, r => r._Value.CreateUser, null, null, r => new Ragtime.Security.User());
            private static Property<Calculation, DateTimeOffset> _CreateDateProperty
                = new Property<Calculation, DateTimeOffset>("CreateDate", "CreateDate", true, r => r._Value.CreateDate);
            private static Property<Calculation, Guid> _ModifyUserRefProperty
                = new Property<Calculation, Guid>("ModifyUserRef", "ModifyUserRef", true, r => r._Value.ModifyUserRef);
            private static Property<Calculation, Ragtime.Security.User> _ModifyUserProperty
                = new Property<Calculation, Ragtime.Security.User>("ModifyUserRef", "ModifyUserRef", false, r => r._Value.ModifyUser, null, null, r => new Ragtime.Security.User());
            private static Property<Calculation, DateTimeOffset> _ModifyDateProperty
                = new Property<Calculation, DateTimeOffset>("ModifyDate", "ModifyDate", true, r => r._Value.ModifyDate);
            private static Property<Calculation, String> _DocNoProperty
                = new Property<Calculation, String>("DocNo", "DocNo", true, r => r._Value.DocNo);
            private static Property<Calculation, Guid> _DocNo_NumberRefProperty
                = new Property<Calculation, Guid>("DocNo_NumberRef", "DocNo_NumberRef", true, r => r._Value.DocNo_NumberRef);
            private static Property<Calculation, DateTime> _DocDateProperty
                = new Property<Calculation, DateTime>("DocDate", "DocDate", true, r => r._Value.DocDate);
            private static Property<Calculation, WayBillType> _TypeProperty
                = new Property<Calculation, WayBillType>("Type", "Type", true, r => r._Value.Type);
            private static Property<Calculation, Decimal> _TotalSummaProperty
                = new Property<Calculation, Decimal>
                (
					"TotalSumma",
					"TotalSumma",
					true,
					r => r._Value.TotalSumma,
					(r, v) => r._Value.TotalSumma = v,
					a => a.calcTotalSum()
                );

            protected override bool HasProperty(Ragtime.Calculation.Property p) => _Index.Contains(p);
            private static HashSet<Ragtime.Calculation.Property> _Index = new HashSet<Ragtime.Calculation.Property>
            {
				_RefProperty,
				_FamilyRefProperty,
				_PresentationProperty,
				_HiddenProperty,
				_LogProperty,
				_SlavesProperty,
				_VerProperty,
				_KilledProperty,
				_LastDiscussionMessageProperty,
				_DiscussionMessageCountProperty,
				_AttachmentsCountProperty,
				_LabelThumbprintProperty,
				_EditionProperty,
				_CreateEditionDateProperty,
				_CreateEditionUserRefProperty,
				_CreateEditionUserProperty,
				_IsOldEditionProperty,
				_DraftRefProperty,
				_HasDraftProperty,
				__StateProperty,
				_CreateUserRefProperty,
				_CreateUserProperty,
				_CreateDateProperty,
				_ModifyUserRefProperty,
				_ModifyUserProperty,
				_ModifyDateProperty,
				_DocNoProperty,
				_DocNo_NumberRefProperty,
				_DocDateProperty,
				_TypeProperty,
				_TotalSummaProperty
            };

            private static Properties _Properties;

            /// <summary>
            /// Lets the calculator reach the goods lines under the path MatLines and add new rows
            /// through CreateRow.
            /// </summary>
            private static ITables _Tables =
                new Tables
                {
                    ["MatLines"] = new Table
                    {
                        Rows = r => (r as WayBill.Calculation).MatLines,
                        CreateRow = o => new Docs.WayBill.MatLine.Calculation(o as Docs.WayBill.Calculation, null)
                    }
                };
            protected override ITables Tables => _Tables;

            /// <summary>
            /// The probe is a calculation over an empty document.
            /// </summary>
            protected override Ragtime.Calculation.Record GetProbe() => new Calculation(new WayBill());
        }

        /// <summary>
        /// Base for numerator formats: gives a subclass read-only access to the document's fields
        /// and to its NumberPostfix.
        /// </summary>
        public abstract class NumeratorContext : Ragtime.RefObject.INumeratorContext
        {
            WayBill _Data;
            public abstract string Format(int number);
            public abstract string Dimensions();
            public NumeratorContext(WayBill data) => _Data = data;
            protected Guid Ref => _Data.Ref;
            protected Guid FamilyRef => _Data.FamilyRef;
            protected String Presentation => _Data.Presentation;
            protected Boolean Hidden => _Data.Hidden;
            protected List<Ragtime.Log> Log => _Data.Log;
            protected List<IRefObject> Slaves => _Data.Slaves;
            protected Guid Ver => _Data.Ver;
            protected Boolean Killed => _Data.Killed;
            protected Discussion LastDiscussionMessage => _Data.LastDiscussionMessage;
            protected Int32 DiscussionMessageCount => _Data.DiscussionMessageCount;
            protected Int32 AttachmentsCount => _Data.AttachmentsCount;
            protected Guid LabelThumbprint => _Data.LabelThumbprint;
            protected Int32 Edition => _Data.Edition;
            protected DateTimeOffset CreateEditionDate => _Data.CreateEditionDate;
            protected Guid CreateEditionUserRef => _Data.CreateEditionUserRef;
            protected Ragtime.Security.User CreateEditionUser => _Data.CreateEditionUser;
            protected Boolean IsOldEdition => _Data.IsOldEdition;
            protected Guid DraftRef => _Data.DraftRef;
            protected Boolean HasDraft => _Data.HasDraft;
            protected WayBillState _State => _Data._State;
            protected Guid CreateUserRef => _Data.CreateUserRef;
            protected Ragtime.Security.User CreateUser => _Data.CreateUser;
            protected DateTimeOffset CreateDate => _Data.CreateDate;
            protected Guid ModifyUserRef => _Data.ModifyUserRef;
            protected Ragtime.Security.User ModifyUser => _Data.ModifyUser;
            protected DateTimeOffset ModifyDate => _Data.ModifyDate;
            protected String DocNo => _Data.DocNo;
            protected Guid DocNo_NumberRef => _Data.DocNo_NumberRef;
            protected DateTime DocDate => _Data.DocDate;
            protected WayBillType Type => _Data.Type;
            protected Decimal TotalSumma => _Data.TotalSumma;
            protected String NumberPostfix()
            {
                return this._Data.NumberPostfix();
            }
        }
        /// <summary>
        /// What the DoMotion partial methods can see: the owner, the posting moment, the user, the
        /// transition and the register motion to fill.
        /// </summary>
        public interface IMotions
        {
            WayBill Owner { get; }
            DateTimeOffset Moment { get; }
            Guid UserRef { get; }
            Guid TransitionRef { get; }

            global::Ragtime.RefObject.Motion<Regs.MatBalanceReg> MatBalanceReg { get; }

        }

        /// <summary>
        /// Replays the record's transitions and rewrites its register motions.
        /// </summary>
        public static void _Repost(Guid @ref, bool ignoreTotals) => new Reposter(@ref, ignoreTotals).Run();

        public static IEnumerable<global::Ragtime.DbService.Job> _GetRecalcTotalsJobs()
        {
            // The only register these motions touch is MatBalanceReg, so it is the only totals
            // job.
            yield return global::Ragtime.AccReg.RecalcTotalsJob.Create<global::Regs.MatBalanceReg>();
        }

        bool IRefObject.IsFolder { get => false; set {} }

        /// <summary>
        /// Traits are kept in δTraits; create asks for the trait to be made when missing.
        /// </summary>
        public T GetTrait<T>(bool create = false) where T : ITrait => δTraits.Get<T>(this, create, false);

        public IEnumerable<ITrait> GetTraits() => δTraits.GetActive(this);

        public void SetTrait<T>(T value) where T : ITrait => δTraits.Set(this, value);

        public void RemoveTrait<T>() => δTraits.Remove<T>();

        ref Ragtime.RefObject.Traits IRefObject.Traits => ref δTraits;

        public static void OnQueryTrait<T>(Func<WayBill, T> handler) where T : ITrait => Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(WayBill), typeof(T), a => handler(a as WayBill));

        [Ragtime.Runtime.Init]
        public static void ΞTraitsInitΞ()
        {
            var type = typeof(WayBill);
            // Skips all wiring when no trait exists for WayBill; otherwise every lifecycle event
            // is forwarded to the trait helpers.
            if (!global::Ragtime.RefObject.Trait.Exists(type)) return;
            // Loads all traits while Ref still points at the source record.
            BeforeMakeNew += e => e.δTraits.GetAll(e, true);
            OnMakeNew += (owner, sourceRef) => global::Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
            OnComplete += owner => global::Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
            OnCalculate += (owner, sources, result) => global::Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
            OnValidate += (owner, getOld, getDiff) => global::Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
            OnApplyRules += owner => global::Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
            BeforeStore += owner => global::Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
            AfterStore += owner => global::Ragtime.RefObject.Trait.CodeHelper.Store(owner);
            BeforeDelete += (ownerRef, getOld) => global::Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
            AfterDelete += (ownerRef, getOld) => global::Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
            BeforeKill += owner => global::Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
            AfterKill += owner => global::Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
            BeforeRevive += owner => global::Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
            AfterRevive += owner => global::Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
        }

        public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
        {
            return null;
        }

        public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
        {
            return null;
        }

        public static TypedRef GetMaster(Guid @ref)
        {
            return new TypedRef();
        }

        [Ragtime.Runtime.Init]
        private static void ΞSlavesInitΞ()
        {
            AfterStore.Add(e =>
            {
                // Slaves are saved only when the list was loaded or assigned, as flag 1 shows.
                if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
            });
            AfterDelete.Add((@ref, getOld) =>
            {
                Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<WayBill>(Metadata.Id, @ref);
            });
            AfterKill.Add(e =>
            {
                // Slaves are killed in the store, then the cached list is dropped so the next read
                // reloads it.
                Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<WayBill>(Metadata.Id, e.Ref);
                e.δSlaves = null;
                e.SetHasValue(1, false);
            });
            AfterRevive.Add(e =>
            {
                Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<WayBill>(Metadata.Id, e.Ref);
                e.δSlaves = null;
                e.SetHasValue(1, false);
            });
            BeforeMakeNew.Add(e =>
            {
                // Forces the slave list to load while Ref still identifies the source; after
                // MakeNew clears Ref, a lazy load would look for slaves of an empty Ref.
                e.Slaves = e.Slaves;
            });
            OnMakeNew.Add((e, sourceRef) =>
            {
                // Each slave is turned into an unsaved copy as well.
                foreach (var slave in e.Slaves)
                {
                    slave.MakeNew();
                }
            });
        }

        IMetadataObject IExportable.Metadata => Metadata;

        /// <summary>
        /// The key combines the metadata full name with the Ref in brackets; import uses the same
        /// form.
        /// </summary>
        string IExportable.GetKey() => "{0}[{1}]".F(Metadata.FullName, Ref);

        string IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;

        void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);

        IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();

        string IImportable.GetKey() => "{0}[{1}]".F(Metadata.FullName, Ref);

        string IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;

        bool IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

        void IImportable.Write() => this.Write();

        void IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

        [global::Ragtime.DataService.Service("Docs.WayBill")]
        private class ΞCalculationDataServiceΞ
        {
            [Ragtime.DataService.Method]
            private static void Calculate(Ragtime.DataService.Call call)
            {
                // Takes the client's record, recalculates it for the given sources, returns the
                // paths used and sends the updated record back.
                var entity = call.GetThis<WayBill>();
                var sources = call.TryGetParam<string[]>("sources");
                var result = entity.Calculate(sources);
                call.SetResult(result);
                call.SetThis(entity);
            }
        }
    }
}
