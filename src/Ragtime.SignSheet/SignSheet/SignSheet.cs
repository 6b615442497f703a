/*
 * Defines the sign sheet record and its node rows, together with their full persistence cycle.
 * Write runs Complete, Calculate, Validate and Store in one transaction. Complete renews Ver, runs
 * the completion handlers, cuts dates to the day and assigns Ref and FamilyRef. Store inserts or
 * replaces the row, rewrites node rows when they are loaded, writes the log and raises the static
 * events around each step. Node lists and slave records load lazily on first read; a null node
 * list or an unset slave bit leaves the stored rows as they are. Delete, Kill and Revive follow
 * the same pattern of Before and After events inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Ragtime.SignSheet
{
    // The type id in the item attribute is the one used for the presentation provider,
    // PresentationOf, Node.OwnerPresentation and, without dashes, the data-service query name.
    // With IsColumnAttributeRequired set, LINQ-to-DB maps only members that carry a Column
    // attribute, so Log, Slaves, the user lookups and the presentation strings are not columns.
    [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACrVY7W7bVBi+Fcu/Nom0SZawdko7tUm6VYKtSlskfk2nzmln5tjRsd1R0CTaDTZp1SahCRCID8EPfiGVbWGhXdNbsG+BG+AWeN7jj8SOk7ogKrV1ju3343mf93nPyd8nZ7XrH3cMZZcLW7fMBbU0U1QVbmpWWzd3FlTX2S7MqdcXay2+fXvrI645ymp7QV1ZbjSq5UqpUJ5v1AuV+pV6YakyN1d4d7nSvFJanr9aLa+oyi3W4XaXaXxBbbEdR+/wmXV9x1y/y7mjLtbo9mK8UJuVn2vrXHOF7uwpDd1mWwaHN0e4XFVmcc+xBNvh0nBs805s4k5gmZ7c1JU66zoyJe87r+/v+weKv+/97g38z7wjxTvzBt5r/MUdr+f9qUaPrxmuYMbwJf/p9Nfga0Mw7d5N3UZwe4sUa202sVRbYwIBO1yEga+7WzbFubHXHfm0qc8MQ/7WO/KOvb7XU7w3uAwc9gP/x1h44z/1XnpHiO9QxrCic6Mdmm9Y2i0rsm47AoVUlRA6FOATrFaLSX9/PfpKQV6w7T/03iKzU//AO1KVlmtwe2Z1e8Oy3rOID00hLEG1cztcMNiUdKhWlovN+cZyYb5ULRcq+CnMV4rNQrHSvHq1VCqDLXVVWTV1R2fGB8xwEUJJVZYMw7rf4q7NoxrLlU2bC9i3F9RtZthYrVumo5suD2/E6/LphtuNFxqgg0k8xruf3uDOh5yJS4CjwRx++YGqrFiiwxzcM93OFhfXGnMPkMtsnAyuJZBjeJKBCFG63oCjVMVeUDVGMWt2us5ehBg92+Ksfds09kYInXKDOEyHvKy2I283XB3XuCdJAfIp8NIHD44yCwY3N/V2m5uRk+xoprgOM0rzJ4jgZ3I9lSlJP0nWlavVPECgeVBECoI+ZwfyjffWf07t0ENf9vzPZVvmz3+8GybGMBWPFyQCJBNoRjRrfnd4HTB0mLhnj5t5hxA+ofyOoTsHUnsG3itvQFI0gBj1SYz8Z+j+/QCFoSj1L0I1iHoWzyZXOSe86ewSdv5jdhNSWRPcxj82rVaJMNJVKRWLGXq3IVxTk81/PqprdxmJUKjqGEpLWhBN4P83gtA7S6MTLk+bMtcCZF55J8CFrqD83mnAFP+hZA21wR94B6mFDOpDKGApT+C3LIfb2aCR5LwdMgBe+jT1ktBVioRdujBADUUh7RaWsWYwMy2g14eVkdKJaKmZkcXLwBMWe2DKIXIKCEKMoUAkY4hClwASQPFOL5/jH6VwmfF/ROA/olHtH1zO1Xhw3DTblrC5JG0eVLJrf37yI35yZj/Z04WTXOp2hbXL8tU9i8Pn5xe5yJvcBCcXSq3FaQuMh+xxlUnNOtkTiR3Cj5JRj9FBp0Q10r5jJAg+RdFM3HCNSc0UtUsPm+myRvtX2mZjj+rEctDmEXq/YPuJDlCT7iNhy5S6mXW3A3HbyxqPSekLNrkD2uS+Tj4JdFClPs10VCwcBACMqviY6IkHSeiwFc5VNsvgctbhz4YVRExrUZY/yWY+zCXywEnX9C4Lp+eIxZFbMXzJaHM5sIJ9x+QhdgJooEfydHI4YWd/jpN1UMeNJV8eoMKVCJAeCk+gPPO/CJj5L8dI1qSYOlpy6As3+A7ImwN/6cN/GPDrBL+v5O4i0rbBJHezcU/QoRO+3kdPGOF1FIZg23AUHmfSzf6rVBoaGy/jyuP4cZ8JnJdgRgTn1FGDq+aasDRuA8PhGSlh9MtgQA1Qkx7Kj82BfGAZh83AcIvvWvf4mOUlTeNdh7djw+WU4a8Bh9RG/wnVg9psX26unwQopewFMjhi70rK3g9JbcswQHEO369kvD8AA2WZokN2uCEfUpgwXBFWJ64FMWEExbEUzygvOj/F5+Yxs0Fqkd0RY2R7mPfEbEPTYxvlLF9BWSb4GtZsfIigY55fwE/Eikw/IXSbE+CfjFSdmRrH3A2sDsOdZlR2e4BR8MXGCOmyJsT32K9LsaNTr9RoGhjxAYJGKO0QXtN3JeneyDquUGuP9vNs/LXW4j9TUNPjCxMAAA==", true)]
    [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime.SignSheet", "Ragtime.SignSheet.SignSheet", "Ragtime.SignSheet.SignSheet", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.SignSheet\\Src\\SignSheet.metadata")]
    [global::Ragtime.Metadata.MetadataItemAttribute(typeof(global::Ragtime.SignSheet.SignSheet), "fbdd5241-29dc-4c3c-a488-6b4e31b9752f", "")]
    [global::LinqToDB.Mapping.TableAttribute("Ragtime_SignSheet_Sheet", IsColumnAttributeRequired = true)]
    public partial class SignSheet:
        global::Ragtime.RefObject.IRefObject,
        global::Ragtime.RefObject.IReferencable,
        global::Ragtime.RefObject.IDocument,
        global::Ragtime.Security.IAny,
        global::Ragtime.RefObject.IHasHistory,
        global::Ragtime.StateModel.IHasStateModel,
        global::Ragtime.ImportExport.IExportable,
        global::Ragtime.ImportExport.IImportable
    {
        #region Constructors
        // Leaves every field at its default: Ref and FamilyRef empty, dates unset, and neither the
        // node list nor the slave cache loaded.
        public SignSheet()
        {
        }
        public void MakeNew()
        {
            // BeforeMakeNew runs while Ref still holds the source sheet's id; the slaves handler
            // relies on this and reads Slaves here under that id.
            BeforeMakeNew.Delegate?.Invoke(this);
            var oldRef = Ref;
            // Clearing Ref relinks any loaded nodes. Node rows are carried into the copy only if
            // they were loaded before MakeNew; otherwise the Nodes getter later sees an empty Ref
            // and starts an empty list.
            Ref = Guid.Empty;
            FamilyRef = Guid.Empty;
            Killed = false;
            // OnMakeNew handlers receive the source id. They blank the number, the stamps, the
            // presentation and the state, and turn each slave into a new record.
            OnMakeNew.Delegate?.Invoke(this, oldRef);
        }
        #endregion
        #region Metadata
        public static global::Ragtime.Metadata.RefObject Metadata
        {
            // Looks the metadata up in the catalogue on every read; nothing is cached in this
            // class.
            get => global::Ragtime.Metadata.Cataloque.GetItem<global::Ragtime.Metadata.RefObject>(typeof(global::Ragtime.SignSheet.SignSheet), true);
        }
        public global::Ragtime.Metadata.RefObject GetMetadata() => Metadata;
        #endregion
        #region Properties
        // Ref
        private global::System.Guid ΞRef;
        // Primary key of the sheet table. It stays empty until ApplyRules assigns DbId.New()
        // during the first Complete.
        [global::LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Ref", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid Ref
        {
            get
            {
                return ΞRef;
            }
            // Every assignment, including those in ApplyRules and MakeNew, relinks the loaded node
            // rows to this sheet.
            set
            {
                ΞRef = value;
                DoAfterChangeRef(value);
            }
        }
        // Passes finalize = false, so a node list that was never loaded stays unloaded instead of
        // becoming an empty list.
        private void DoAfterChangeRef(global::System.Guid value)
        {
            LinkTableParts(false);
        }
        public static global::Ragtime.Metadata.Field RefMetadata
        {
            // Like every *Metadata accessor here, this looks the field up by name, so the string
            // must match the field's name in the metadata.
            get => Metadata.Fields.Get("Ref");
        }
        // FamilyRef
        private global::System.Guid ΞFamilyRef;
        // Set to Ref at the end of Complete when it is empty, so a new sheet heads its own family.
        // Signal.Notify announces this value after each store.
        [global::LinqToDB.Mapping.ColumnAttribute("FamilyRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "FamilyRef", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid FamilyRef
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
        public static global::Ragtime.Metadata.Field FamilyRefMetadata
        {
            get => Metadata.Fields.Get("FamilyRef");
        }
        // Presentation
        private string ΞPresentation;
        // Capped at 500 characters: ApplyRules and PreStore cut a longer value rather than reject
        // it, unlike DocNo or Notes.
        [global::LinqToDB.Mapping.ColumnAttribute("Presentation", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Presentation", DataType = global::LinqToDB.DataType.NVarChar, Length = 500, Null = true)]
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
        public static global::Ragtime.Metadata.Field PresentationMetadata
        {
            get => Metadata.Fields.Get("Presentation");
        }
        // Hidden
        private bool ΞHidden;
        // Hidden sheets are left out by Records() and PermittedRecords(). Get and TryGet read with
        // both filters off, so they still find hidden sheets.
        [global::LinqToDB.Mapping.ColumnAttribute("Hidden", CanBeNull = false, DataType = global::LinqToDB.DataType.Boolean)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Hidden", DataType = global::LinqToDB.DataType.Boolean)]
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
        public static global::Ragtime.Metadata.Field HiddenMetadata
        {
            get => Metadata.Fields.Get("Hidden");
        }
        // Log
        private global::System.Collections.Generic.List<Log> ΞLog;
        // Not a column. Reading it only sets bit 0 of the value flags and loads nothing, so it
        // stays null until a value is assigned.
        public global::System.Collections.Generic.List<Log> Log
        {
            get
            {
                if (GetHasValue(0)) return ΞLog;
                SetHasValue(0);
                return ΞLog;
            }
            set
            {
                ΞLog = value;
                SetHasValue(0);
            }
        }
        public static global::Ragtime.Metadata.Field LogMetadata
        {
            get => Metadata.Fields.Get("Log");
        }
        // Slaves
        private global::System.Collections.Generic.List<global::Ragtime.RefObject.IRefObject> ΞSlaves;
        // Not a column. The first read loads the slave records for the current Ref and sets bit 1.
        // AfterStore saves slaves only when that bit is set, so if the slaves were never read,
        // storing the sheet leaves them untouched.
        public global::System.Collections.Generic.List<global::Ragtime.RefObject.IRefObject> Slaves
        {
            get
            {
                if (GetHasValue(1)) return ΞSlaves;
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
        // Loads using the Ref that is current at the first read, which is why BeforeMakeNew reads
        // Slaves before Ref is cleared.
        private void DoLoadSlaves(ref global::System.Collections.Generic.List<global::Ragtime.RefObject.IRefObject> value)
        {
            value = global::Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
        }
        public static global::Ragtime.Metadata.Field SlavesMetadata
        {
            get => Metadata.Fields.Get("Slaves");
        }
        // Ver
        private global::System.Guid ΞVer;
        // Replaced with a new Guid by every Complete, so each Write stores a new version that
        // Signal.Notify sends with FamilyRef. Kill stores without Complete and keeps the old
        // value.
        [global::LinqToDB.Mapping.ColumnAttribute("Ver", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Ver", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid Ver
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
        public static global::Ragtime.Metadata.Field VerMetadata
        {
            get => Metadata.Fields.Get("Ver");
        }
        // Killed
        private bool ΞKilled;
        // Soft-delete flag: Kill sets it and stores the sheet, Revive clears it and writes the
        // sheet, and Records() filters on it unless told otherwise.
        [global::LinqToDB.Mapping.ColumnAttribute("Killed", CanBeNull = false, DataType = global::LinqToDB.DataType.Boolean)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Killed", DataType = global::LinqToDB.DataType.Boolean)]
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
        public static global::Ragtime.Metadata.Field KilledMetadata
        {
            get => Metadata.Fields.Get("Killed");
        }
        // _State
        private global::Ragtime.SignSheet.SignSheetState Ξ_State;
        // Mapped to the int column State. State() and the query mapping expose only the low byte,
        // while lookups in the state model use the whole value.
        [global::LinqToDB.Mapping.ColumnAttribute("State", CanBeNull = false, DataType = global::LinqToDB.DataType.Int32)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "State", DataType = global::LinqToDB.DataType.Int32)]
        public global::Ragtime.SignSheet.SignSheetState _State
        {
            get
            {
                return Ξ_State;
            }
            set
            {
                Ξ_State = value;
            }
        }
        public static global::Ragtime.Metadata.Field _StateMetadata
        {
            get => Metadata.Fields.Get("_State");
        }
        public string _StatePresentation
        {
            // Uses the provider that state-model init registers under this same id.
            get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("f190b97b-ba49-b0cc-c72c-997e547fe726"), _State);
        }
        // CreateUserRef
        private global::System.Guid ΞCreateUserRef;
        // Stamped from User.Current on a sheet's first completion and cleared on copies;
        // CreateUser reads through this reference.
        [global::LinqToDB.Mapping.ColumnAttribute("CreateUserRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "CreateUserRef", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid CreateUserRef
        {
            get
            {
                return ΞCreateUserRef;
            }
            set
            {
                ΞCreateUserRef = value;
            }
        }
        public static global::Ragtime.Metadata.Field CreateUserRefMetadata
        {
            get => Metadata.Fields.Get("CreateUserRef");
        }
        // CreateUser
        private global::Ragtime.Security.User ΞCreateUser;
        // The getter resolves the user for CreateUserRef through CodeHelper.GetCached; the setter
        // passes a lambda that writes CreateUserRef.
        [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
        public global::Ragtime.Security.User CreateUser
        {
            get
            {
                return global::Ragtime.CodeHelper.GetCached<global::Ragtime.Security.User>(CreateUserRef, ref ΞCreateUser);
            }
            set
            {
                global::Ragtime.CodeHelper.SetCached<global::Ragtime.Security.User>(ref ΞCreateUser, value, _ => CreateUserRef = _);
            }
        }
        public string CreateUserPresentation
        {
            get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef);
        }
        // CreateDate
        private global::System.DateTimeOffset ΞCreateDate;
        // Set from DateUtils.ClientNow together with CreateUserRef; being a DateTimeOffset, it
        // keeps the offset of that moment.
        [global::LinqToDB.Mapping.ColumnAttribute("CreateDate", CanBeNull = false, DataType = global::LinqToDB.DataType.DateTimeOffset)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "CreateDate", DataType = global::LinqToDB.DataType.DateTimeOffset)]
        public global::System.DateTimeOffset CreateDate
        {
            get
            {
                return ΞCreateDate;
            }
            set
            {
                ΞCreateDate = value;
            }
        }
        public static global::Ragtime.Metadata.Field CreateDateMetadata
        {
            get => Metadata.Fields.Get("CreateDate");
        }
        // ModifyUserRef
        private global::System.Guid ΞModifyUserRef;
        // Refreshed on every completion, so it names whoever last saved the sheet through Write;
        // the plain Store inside Kill does not change it.
        [global::LinqToDB.Mapping.ColumnAttribute("ModifyUserRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "ModifyUserRef", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid ModifyUserRef
        {
            get
            {
                return ΞModifyUserRef;
            }
            set
            {
                ΞModifyUserRef = value;
            }
        }
        public static global::Ragtime.Metadata.Field ModifyUserRefMetadata
        {
            get => Metadata.Fields.Get("ModifyUserRef");
        }
        // ModifyUser
        private global::Ragtime.Security.User ΞModifyUser;
        [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
        public global::Ragtime.Security.User ModifyUser
        {
            get
            {
                return global::Ragtime.CodeHelper.GetCached<global::Ragtime.Security.User>(ModifyUserRef, ref ΞModifyUser);
            }
            set
            {
                global::Ragtime.CodeHelper.SetCached<global::Ragtime.Security.User>(ref ΞModifyUser, value, _ => ModifyUserRef = _);
            }
        }
        public string ModifyUserPresentation
        {
            get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef);
        }
        // ModifyDate
        private global::System.DateTimeOffset ΞModifyDate;
        [global::LinqToDB.Mapping.ColumnAttribute("ModifyDate", CanBeNull = false, DataType = global::LinqToDB.DataType.DateTimeOffset)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "ModifyDate", DataType = global::LinqToDB.DataType.DateTimeOffset)]
        public global::System.DateTimeOffset ModifyDate
        {
            get
            {
                return ΞModifyDate;
            }
            set
            {
                ΞModifyDate = value;
            }
        }
        public static global::Ragtime.Metadata.Field ModifyDateMetadata
        {
            get => Metadata.Fields.Get("ModifyDate");
        }
        // DocNo
        private string ΞDocNo;
        // Filled by the numerator on completion and read-only in every rule set. PreStore rejects
        // values longer than 50 characters with an ApplicationError instead of cutting them.
        [global::LinqToDB.Mapping.ColumnAttribute("DocNo", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocNo", DataType = global::LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
        public string DocNo
        {
            get
            {
                return ΞDocNo;
            }
            set
            {
                ΞDocNo = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocNoMetadata
        {
            get => Metadata.Fields.Get("DocNo");
        }
        // DocNo_NumberRef
        private global::System.Guid ΞDocNo_NumberRef;
        // The column allows null, but the property is a plain Guid, so Guid.Empty is the "no
        // number registered" value that the numbering handler tests for.
        [global::LinqToDB.Mapping.ColumnAttribute("DocNo_NumberRef", CanBeNull = true, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocNo_NumberRef", DataType = global::LinqToDB.DataType.Guid, Null = true)]
        public global::System.Guid DocNo_NumberRef
        {
            get
            {
                return ΞDocNo_NumberRef;
            }
            set
            {
                ΞDocNo_NumberRef = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocNo_NumberRefMetadata
        {
            get => Metadata.Fields.Get("DocNo_NumberRef");
        }
        // DocDate
        private global::System.DateTime ΞDocDate;
        // A date-only column: DoComplete drops the time part before storing, and the default rule
        // set makes the field required.
        [global::LinqToDB.Mapping.ColumnAttribute("DocDate", CanBeNull = false, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocDate", DataType = global::LinqToDB.DataType.Date)]
        public global::System.DateTime DocDate
        {
            get
            {
                return ΞDocDate;
            }
            set
            {
                ΞDocDate = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocDateMetadata
        {
            get => Metadata.Fields.Get("DocDate");
        }
        // DocumentTypeId
        private global::System.Guid ΞDocumentTypeId;
        // Together with DocumentRef, identifies the document the sheet collects signatures for;
        // ExecuteDocumentTransition and DocExists load the document by this pair.
        [global::LinqToDB.Mapping.ColumnAttribute("DocumentTypeId", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocumentTypeId", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid DocumentTypeId
        {
            get
            {
                return ΞDocumentTypeId;
            }
            set
            {
                ΞDocumentTypeId = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocumentTypeIdMetadata
        {
            get => Metadata.Fields.Get("DocumentTypeId");
        }
        // DocumentTypeCaption
        private string ΞDocumentTypeCaption;
        [global::LinqToDB.Mapping.ColumnAttribute("DocumentTypeCaption", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocumentTypeCaption", DataType = global::LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
        public string DocumentTypeCaption
        {
            get
            {
                return ΞDocumentTypeCaption;
            }
            set
            {
                ΞDocumentTypeCaption = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocumentTypeCaptionMetadata
        {
            get => Metadata.Fields.Get("DocumentTypeCaption");
        }
        // TransitionName
        private string ΞTransitionName;
        // SignGathering derives the linked document's accept, reject and revoke transition names
        // from this value.
        [global::LinqToDB.Mapping.ColumnAttribute("TransitionName", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "TransitionName", DataType = global::LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
        public string TransitionName
        {
            get
            {
                return ΞTransitionName;
            }
            set
            {
                ΞTransitionName = value;
            }
        }
        public static global::Ragtime.Metadata.Field TransitionNameMetadata
        {
            get => Metadata.Fields.Get("TransitionName");
        }
        // TransitionCaption
        private string ΞTransitionCaption;
        [global::LinqToDB.Mapping.ColumnAttribute("TransitionCaption", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "TransitionCaption", DataType = global::LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
        public string TransitionCaption
        {
            get
            {
                return ΞTransitionCaption;
            }
            set
            {
                ΞTransitionCaption = value;
            }
        }
        public static global::Ragtime.Metadata.Field TransitionCaptionMetadata
        {
            get => Metadata.Fields.Get("TransitionCaption");
        }
        // DocumentRef
        private global::System.Guid ΞDocumentRef;
        [global::LinqToDB.Mapping.ColumnAttribute("DocumentRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocumentRef", DataType = global::LinqToDB.DataType.Guid)]
        public global::System.Guid DocumentRef
        {
            get
            {
                return ΞDocumentRef;
            }
            set
            {
                ΞDocumentRef = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocumentRefMetadata
        {
            get => Metadata.Fields.Get("DocumentRef");
        }
        // DocumentPresentation
        private string ΞDocumentPresentation;
        // Capped at 100 characters by cutting in ApplyRules and PreStore. It appears in the
        // sheet's presentation and in the subject of every reminder mail.
        [global::LinqToDB.Mapping.ColumnAttribute("DocumentPresentation", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DocumentPresentation", DataType = global::LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
        public string DocumentPresentation
        {
            get
            {
                return ΞDocumentPresentation;
            }
            set
            {
                ΞDocumentPresentation = value;
            }
        }
        public static global::Ragtime.Metadata.Field DocumentPresentationMetadata
        {
            get => Metadata.Fields.Get("DocumentPresentation");
        }
        // Phase
        private global::Ragtime.SignSheet.SignAction ΞPhase;
        // Stored as int. The workflow uses None while no phase is open, then PreliminaryControl,
        // Endorse and Approve; ClearPhase returns it to None.
        [global::LinqToDB.Mapping.ColumnAttribute("Phase", CanBeNull = false, DataType = global::LinqToDB.DataType.Int32)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Phase", DataType = global::LinqToDB.DataType.Int32)]
        public global::Ragtime.SignSheet.SignAction Phase
        {
            get
            {
                return ΞPhase;
            }
            set
            {
                ΞPhase = value;
            }
        }
        public static global::Ragtime.Metadata.Field PhaseMetadata
        {
            get => Metadata.Fields.Get("Phase");
        }
        public string PhasePresentation
        {
            // Uses the same provider id as Node.ActionPresentation, since both values are
            // SignAction.
            get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("53547daa-4c49-456a-af78-505b0a6e3a4a"), Phase);
        }
        // Notes
        private string ΞNotes;
        [global::LinqToDB.Mapping.ColumnAttribute("Notes", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Notes", DataType = global::LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
        public string Notes
        {
            get
            {
                return ΞNotes;
            }
            set
            {
                ΞNotes = value;
            }
        }
        public static global::Ragtime.Metadata.Field NotesMetadata
        {
            get => Metadata.Fields.Get("Notes");
        }
        // DatePreControlPlan
        private global::System.Nullable<global::System.DateTime> ΞDatePreControlPlan;
        // Planned dates are entered by users and shown in reminder mails through Due. The matching
        // actual dates are set by the workflow and are read-only in the rule set.
        [global::LinqToDB.Mapping.ColumnAttribute("DatePreControlPlan", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DatePreControlPlan", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DatePreControlPlan
        {
            get
            {
                return ΞDatePreControlPlan;
            }
            set
            {
                ΞDatePreControlPlan = value;
            }
        }
        public static global::Ragtime.Metadata.Field DatePreControlPlanMetadata
        {
            get => Metadata.Fields.Get("DatePreControlPlan");
        }
        // DatePreControlActual
        private global::System.Nullable<global::System.DateTime> ΞDatePreControlActual;
        // Set to today's date when no preliminary-control node is left waiting, either at Start or
        // after the last control answer.
        [global::LinqToDB.Mapping.ColumnAttribute("DatePreControlActual", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DatePreControlActual", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DatePreControlActual
        {
            get
            {
                return ΞDatePreControlActual;
            }
            set
            {
                ΞDatePreControlActual = value;
            }
        }
        public static global::Ragtime.Metadata.Field DatePreControlActualMetadata
        {
            get => Metadata.Fields.Get("DatePreControlActual");
        }
        // DateEndorsementPlan
        private global::System.Nullable<global::System.DateTime> ΞDateEndorsementPlan;
        [global::LinqToDB.Mapping.ColumnAttribute("DateEndorsementPlan", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DateEndorsementPlan", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DateEndorsementPlan
        {
            get
            {
                return ΞDateEndorsementPlan;
            }
            set
            {
                ΞDateEndorsementPlan = value;
            }
        }
        public static global::Ragtime.Metadata.Field DateEndorsementPlanMetadata
        {
            get => Metadata.Fields.Get("DateEndorsementPlan");
        }
        // DateEndorsementActual
        private global::System.Nullable<global::System.DateTime> ΞDateEndorsementActual;
        [global::LinqToDB.Mapping.ColumnAttribute("DateEndorsementActual", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DateEndorsementActual", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DateEndorsementActual
        {
            get
            {
                return ΞDateEndorsementActual;
            }
            set
            {
                ΞDateEndorsementActual = value;
            }
        }
        public static global::Ragtime.Metadata.Field DateEndorsementActualMetadata
        {
            get => Metadata.Fields.Get("DateEndorsementActual");
        }
        // DateApprovalPlan
        private global::System.Nullable<global::System.DateTime> ΞDateApprovalPlan;
        [global::LinqToDB.Mapping.ColumnAttribute("DateApprovalPlan", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DateApprovalPlan", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DateApprovalPlan
        {
            get
            {
                return ΞDateApprovalPlan;
            }
            set
            {
                ΞDateApprovalPlan = value;
            }
        }
        public static global::Ragtime.Metadata.Field DateApprovalPlanMetadata
        {
            get => Metadata.Fields.Get("DateApprovalPlan");
        }
        // DateApprovalActual
        private global::System.Nullable<global::System.DateTime> ΞDateApprovalActual;
        [global::LinqToDB.Mapping.ColumnAttribute("DateApprovalActual", CanBeNull = true, DataType = global::LinqToDB.DataType.Date)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DateApprovalActual", DataType = global::LinqToDB.DataType.Date, Null = true)]
        public global::System.Nullable<global::System.DateTime> DateApprovalActual
        {
            get
            {
                return ΞDateApprovalActual;
            }
            set
            {
                ΞDateApprovalActual = value;
            }
        }
        public static global::Ragtime.Metadata.Field DateApprovalActualMetadata
        {
            get => Metadata.Fields.Get("DateApprovalActual");
        }
        // RejectReason
        private string ΞRejectReason;
        // Filled from the Reject method's notes; PreStore rejects values longer than 2000
        // characters.
        [global::LinqToDB.Mapping.ColumnAttribute("RejectReason", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
        [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "RejectReason", DataType = global::LinqToDB.DataType.NVarChar, Length = 2000, Null = true)]
        public string RejectReason
        {
            get
            {
                return ΞRejectReason;
            }
            set
            {
                ΞRejectReason = value;
            }
        }
        public static global::Ragtime.Metadata.Field RejectReasonMetadata
        {
            get => Metadata.Fields.Get("RejectReason");
        }
        #endregion Properties
        #region HasValue
        // Per-instance load flags for the lazy members: bit 0 for Log and bit 1 for Slaves.
        private global::System.Collections.Specialized.BitVector32 ΞHasValue = default(global::System.Collections.Specialized.BitVector32);
        // The int indexer of BitVector32 takes a bit mask, so flag 1 becomes mask 2 and reads the
        // second bit.
        private bool GetHasValue(int flag)
        {
            return ΞHasValue[1 << flag];
        }
        // Passing value = false clears the bit; the kill and revive handlers do this so that the
        // next Slaves read reloads.
        private void SetHasValue(int flag, bool value = true)
        {
            ΞHasValue[1 << flag] = value;
        }
        #endregion HasValue
        #region Table Methods
        public static global::LinqToDB.ITable<global::Ragtime.SignSheet.SignSheet> Table()
            => global::Ragtime.Data.Database.GetTable<global::Ragtime.SignSheet.SignSheet>();
        public static global::LinqToDB.ITable<T> Table<T>() where T : SignSheet
            => global::Ragtime.Data.Database.GetTable<T>();
        public static global::LinqToDB.ITable<global::Ragtime.SignSheet.SignSheet> Table(bool withCalculatedFields)
            => global::Ragtime.Data.Database.GetTable<global::Ragtime.SignSheet.SignSheet>();
        // Starts from the full table and adds one filter for each false flag: Records() drops
        // killed and hidden sheets, while Records(true, true) returns every row.
        public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet> Records(bool withKilled, bool withHidden)
        {
            global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet> data = Table(true);
            if (!withKilled)
                data = data.Where(_ => !_.Killed);
            if (!withHidden)
                data = data.Where(_ => !_.Hidden);
            return data;
        }
        public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet> Records() => Records(false, false);
        public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet> Records(bool withKilled) => Records(withKilled, false);
        #endregion Table Methods
        #region GetRuleSet
        // Builds a fresh rule set from the defaults, then adjusts it to the sheet's traits, its
        // state, its killed flag and the numbering rule. A null entity is accepted: no traits are
        // added and a null state value is passed on.
        public static RuleSet GetRuleSet(object _entity)
        {
            var entity = _entity as global::Ragtime.SignSheet.SignSheet;
            var ruleSet = new RuleSet();
            if (entity != null)
            {
                // Each active trait adds its own rule set under its type id. ForEach walks these
                // too, so ReadOnly also reaches trait fields.
                foreach (var trait in entity.ΞTraits.GetActive(entity)) ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
            }
            var stateFieldState = global::Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)entity?._State, null, false);
            ruleSet._State = stateFieldState;
            // A state marked read-only in the state model locks every field, every node column and
            // every trait field through ForEach.
            if (stateFieldState.State?.ReadOnly ?? false) ruleSet.ReadOnly();
            // The state field itself is always shown and never editable here, whatever the state
            // model returned.
            ruleSet._State.Hidden = false;
            ruleSet._State.ReadOnly = true;
            // Outside draft states, recommended fields become required. In the default rule set
            // every recommended field is already required, so only recommendations set elsewhere
            // are affected.
            if (stateFieldState.State?.Draft == false) ruleSet.TurnRecommendedIntoRequired();
            // Killed sheets are read-only.
            if (entity?.Killed ?? false) ruleSet.ReadOnly();
            if (stateFieldState.State?.Draft == false) ruleSet.TurnRecommendedIntoRequired();
            // DocNo is never editable here, because the numerator fills it.
            ruleSet.DocNo.ReadOnly = true;
            return ruleSet;
        }
        #endregion GetRuleSet
        #region Presentation
        public void GeneratePresentation()
        {
            // Rebuilds the text from DocNo, the short form of DocDate and DocumentPresentation;
            // while DocNo is empty, the number part of the text is simply blank.
            Presentation = null;
            GetPresentation();
            if (Presentation == null || Presentation == "") Presentation = Ref.ToString();
        }
        private void GetPresentation()
        {
            Presentation = $"Сбор подписей №{DocNo} от {DocDate.ToShortDateString()} ({DocumentPresentation})";
        }
        // Returns defaultValue when the presentation service has nothing for the ref.
        public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
            => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("fbdd5241-29dc-4c3c-a488-6b4e31b9752f"), @ref) ?? defaultValue;
        [global::Ragtime.Runtime.InitAttribute]
        private static void ΞPresentationInitΞ()
        {
            var typeId = global::System.Guid.Parse("fbdd5241-29dc-4c3c-a488-6b4e31b9752f");
            // These handlers are named Presentation and list Numerator in their third argument.
            // GeneratePresentation reads DocNo, which the Numerator completion handler fills in.
            OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new[] { "Numerator" });
            OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" });
            global::Ragtime.Presentation.Service.RegisterProvider(typeId, global::Ragtime.RefObject.Presentation.Provider);
            // After each store and each delete, the sheet's presentation record is updated through
            // RefObject.Record.Update.
            AfterStore.Add(e => global::Ragtime.RefObject.Record.Update(e), "Presentation", new[] { "Numerator" });
            AfterDelete.Add((@ref, getOld) => global::Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new[] { "Numerator" });
        }
        #endregion Presentation
        #region Get
        public static SignSheet Get(Guid @ref, bool withTableParts = false)
        {
            // Throws OperationError when no row has the ref; killed and hidden sheets are found.
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, "C549B6378222.SignSheet", $"SignSheet не найден.Ref={@ref}");
            return result;
        }
        public static SignSheet TryGet(Guid @ref, bool withTableParts = false)
        {
            // Reads with Records(true, true), so no row is filtered out. Nodes are loaded at once
            // only when withTableParts is true; otherwise they load on first access to Nodes.
            var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
            if (result != null && withTableParts) result.LoadTableParts();
            return result;
        }
        #endregion Get
        #region Write
        // Complete runs first because it assigns Ref, the number, FamilyRef and the trimmed values
        // that Validate checks. Validate comes before Store so nothing is written when a rule
        // fails. The scope makes the row, its nodes and its log one unit.
        public void Write()
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                Complete();
                Calculate(null);
                Validate();
                Store();
                scope.Commit();
            }
        }
        // Every record is completed and validated before any is stored, so one invalid record
        // stops the batch before the database is touched.
        public static void Write(IEnumerable<SignSheet> records)
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                foreach (var record in records)
                {
                    record.Complete();
                    record.Calculate(null);
                    record.Validate();
                }
                Store(records);
                scope.Commit();
            }
        }
        #endregion Write
        #region Complete
        public void Complete()
        {
            // A new Ver is assigned on every completion, before the handlers run.
            Ver = Guid.NewGuid();
            // OnComplete runs before ApplyRules assigns Ref, so its handlers can recognise a sheet
            // that was never stored by its empty Ref.
            OnComplete.Delegate?.Invoke(this);
            DoComplete();
            ApplyRules();
            // Runs last so that a new sheet's FamilyRef takes the Ref that ApplyRules has just
            // assigned; a new sheet leaves Complete with Ref and FamilyRef equal.
            if (NullOrEmpty.IsNullOrEmpty(FamilyRef)) FamilyRef = Ref;
        }
        private void DoComplete()
        {
            // Drops the time of day from DocDate and from each plan and actual date that has a
            // value; a value with a time of day becomes midnight of the same day.
            DocDate = DocDate.Date;
            if (!NullOrEmpty.IsNullOrEmpty(DatePreControlPlan)) DatePreControlPlan = DatePreControlPlan.Value.Date;
            if (!NullOrEmpty.IsNullOrEmpty(DateEndorsementPlan)) DateEndorsementPlan = DateEndorsementPlan.Value.Date;
            if (!NullOrEmpty.IsNullOrEmpty(DateApprovalPlan)) DateApprovalPlan = DateApprovalPlan.Value.Date;
            if (!NullOrEmpty.IsNullOrEmpty(DatePreControlActual)) DatePreControlActual = (DatePreControlActual ?? DateTime.MinValue).Date;
            if (!NullOrEmpty.IsNullOrEmpty(DateEndorsementActual)) DateEndorsementActual = (DateEndorsementActual ?? DateTime.MinValue).Date;
            if (!NullOrEmpty.IsNullOrEmpty(DateApprovalActual)) DateApprovalActual = (DateApprovalActual ?? DateTime.MinValue).Date;
        }
        #endregion Complete
        #region Calculate
        // Collects the names that OnCalculate handlers report through addResult into a set, so a
        // name reported twice appears once. Write passes null as sources and ignores the result.
        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> addResult = value =>
            {
                foreach (var item in value)
                {
                    result.Add(item);
                }
            };
            OnCalculate.Delegate?.Invoke(this, sources, addResult);
            return result;
        }
        #endregion Calculate
        #region Validate
        public void Validate()
        {
            SignSheet old = null;
            // Loads the stored row lazily, only when a handler asks for it. Complete has already
            // assigned Ref, so for a sheet not yet stored, TryGet finds nothing, old stays null,
            // and every further call queries again.
            Func<SignSheet> getOld = () =>
            {
                if (old == null && Ref != Guid.Empty)
                {
                    using (global::Ragtime.Data.Database.UseMarsClone())
                    {
                        old = TryGet(Ref, false);
                    }
                }
                return old;
            };
            EntityDiff diff = null;
            // Built on first request from the stored row and this sheet, then reused.
            Func<EntityDiff> getDiff = () =>
            {
                if (diff == null) diff = new Diff().Get(getOld(), this);
                return diff;
            };
            // The rule set depends on the state, the traits and the killed flag, so a field can be
            // required in one state and optional in another.
            var ruleSet = GetRuleSet(this);
            // location identifies the sheet in every error message, adding its presentation on a
            // new line when there is one.
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            ApplicationError.ThrowIf(ruleSet.Ref.Required == true && NullOrEmpty.IsNullOrEmpty(Ref), () => $"Поле 'Ссылка': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && NullOrEmpty.IsNullOrEmpty(FamilyRef), () => $"Поле 'FamilyRef': значение не указано. Расположение: { location }");
            // A string field counts as missing when it is null or only whitespace: "  " trims to
            // "" and fails a required check.
            ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && NullOrEmpty.IsNullOrEmpty(Hidden), () => $"Поле 'Признак скрытой записи': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.Ver.Required == true && NullOrEmpty.IsNullOrEmpty(Ver), () => $"Поле 'Ver': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.Killed.Required == true && NullOrEmpty.IsNullOrEmpty(Killed), () => $"Поле 'Удалено': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.CreateUser.Required == true && NullOrEmpty.IsNullOrEmpty(CreateUserRef), () => $"Поле 'Кто создал': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.CreateDate.Required == true && NullOrEmpty.IsNullOrEmpty(CreateDate), () => $"Поле 'Дата создания': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.ModifyUser.Required == true && NullOrEmpty.IsNullOrEmpty(ModifyUserRef), () => $"Поле 'Кто изменил': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.ModifyDate.Required == true && NullOrEmpty.IsNullOrEmpty(ModifyDate), () => $"Поле 'Дата изменения': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocNo.Required == true && (DocNo?.Trim() ?? "") == "", () => $"Поле '№ документа': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocNo_NumberRef.Required == true && NullOrEmpty.IsNullOrEmpty(DocNo_NumberRef), () => $"Поле 'DocNo_NumberRef': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocDate.Required == true && NullOrEmpty.IsNullOrEmpty(DocDate), () => $"Поле 'Дата': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocumentTypeId.Required == true && NullOrEmpty.IsNullOrEmpty(DocumentTypeId), () => $"Поле 'Код типа документа': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocumentTypeCaption.Required == true && (DocumentTypeCaption?.Trim() ?? "") == "", () => $"Поле 'Тип документа': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.TransitionName.Required == true && (TransitionName?.Trim() ?? "") == "", () => $"Поле 'Имя перехода': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.TransitionCaption.Required == true && (TransitionCaption?.Trim() ?? "") == "", () => $"Поле 'Действие': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocumentRef.Required == true && NullOrEmpty.IsNullOrEmpty(DocumentRef), () => $"Поле 'Тип документа': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DocumentPresentation.Required == true && (DocumentPresentation?.Trim() ?? "") == "", () => $"Поле 'Документ': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.Notes.Required == true && (Notes?.Trim() ?? "") == "", () => $"Поле 'Комментарий': значение не указано. Расположение: { location }");
            // Nullable dates are checked with HasValue only.
            ApplicationError.ThrowIf(ruleSet.DatePreControlPlan.Required == true && !DatePreControlPlan.HasValue, () => $"Поле 'Дата предварительного контроля (план)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DatePreControlActual.Required == true && !DatePreControlActual.HasValue, () => $"Поле 'Дата предварительного контроля (факт)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DateEndorsementPlan.Required == true && !DateEndorsementPlan.HasValue, () => $"Поле 'Дата согласования (план)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DateEndorsementActual.Required == true && !DateEndorsementActual.HasValue, () => $"Поле 'Дата согласования (факт)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DateApprovalPlan.Required == true && !DateApprovalPlan.HasValue, () => $"Поле 'Дата утверждения (план)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.DateApprovalActual.Required == true && !DateApprovalActual.HasValue, () => $"Поле 'Дата утверждения (факт)': значение не указано. Расположение: { location }");
            ApplicationError.ThrowIf(ruleSet.RejectReason.Required == true && (RejectReason?.Trim() ?? "") == "", () => $"Поле 'Причина отклонения': значение не указано. Расположение: { location }");
            // Uses the field rather than Nodes, so node rows that were never loaded are neither
            // loaded nor validated here.
            Node.Validate(ΞNodes, ruleSet.Node.Columns);
            // OnValidate handlers run after the built-in checks and receive the lazy getters, so
            // the stored row and the diff are read only if a handler calls them.
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
        }
        #endregion Validate
        #region ApplyRules
        public void ApplyRules()
        {
            // The first Complete of a new sheet gives it its key here.
            if (NullOrEmpty.IsNullOrEmpty(Ref)) Ref = DbId.New();
            if (Presentation != null && Presentation.Length > 500) Presentation = Presentation.Substring(0, 500);
            if (DocumentPresentation != null && DocumentPresentation.Length > 100) DocumentPresentation = DocumentPresentation.Substring(0, 100);
            // Numbers loaded node rows 1, 2, 3 in list order and points them at this sheet; an
            // unloaded list is left alone.
            Node.Complete(this, ΞNodes);
            OnApplyRules.Delegate?.Invoke(this);
        }
        #endregion ApplyRules
        #region Store
        public void Store()
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                // Length checks come first, so a field that is too long aborts the store before
                // BeforeStore handlers or any database write.
                ΞPreStore();
                BeforeStore.Delegate?.Invoke(this);
                // Inserts the row, or replaces the existing row with the same key.
                global::Ragtime.Data.Database.InsertOrReplace(this);
                if (ΞNodes != null)
                {
                    // Node rows are replaced wholesale: every row for this Ref is deleted and the
                    // current list inserted. Rows removed from the list disappear, and the stored
                    // N values follow the list. With ΞNodes null, the stored rows stay as they
                    // are.
                    global::LinqToDB.LinqExtensions.Delete(Node.Table(Ref));
                    global::Ragtime.Data.Database.BulkCopy(ΞNodes);
                }
                WriteLog();
                // AfterStore handlers run inside the same transaction, including the presentation
                // update, slave storage and trait storage.
                AfterStore.Delegate?.Invoke(this);
                scope.Commit();
            }
            // Called after the scope has been left, with FamilyRef and the Ver of this store.
            global::Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
        }
        public static void Store(IEnumerable<SignSheet> records)
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                foreach (var record in records)
                {
                    record.ΞPreStore();
                    BeforeStore.Delegate?.Invoke(record);
                }
                // Merge writes all rows in one call. Node rows are then replaced only for records
                // whose node lists are loaded.
                global::Ragtime.Data.Database.Merge(records, 0);
                {
                    var refs = records.Where(r => r.ΞNodes != null).Select(a => a.Ref).ToArray();
                    global::LinqToDB.LinqExtensions.Delete(Node.Table().Where(_ => refs.Contains(_.OwnerRef)));
                    global::Ragtime.Data.Database.BulkCopy(records.Where(r => r.ΞNodes != null).SelectMany(a => a.ΞNodes));
                }
                WriteLog(records);
                foreach (var record in records)
                {
                    AfterStore.Delegate?.Invoke(record);
                }
                scope.Commit();
            }
            // One notification per record, each sent after the scope has been left.
            foreach (var record in records) global::Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
        }
        private void ΞPreStore()
        {
            // location is built before Presentation is cut, so messages quote the full text.
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            if (Presentation != null && Presentation.Length > 500) Presentation = Presentation.Substring(0, 500);
            // Only Presentation and DocumentPresentation are cut; any other over-long value throws
            // an ApplicationError naming the field.
            ApplicationError.ThrowIf(DocNo != null && DocNo.Length > 50, () => $"Поле '№ документа' слишком длинное. Расположение: { location }");
            ApplicationError.ThrowIf(DocumentTypeCaption != null && DocumentTypeCaption.Length > 255, () => $"Поле 'Тип документа' слишком длинное. Расположение: { location }");
            ApplicationError.ThrowIf(TransitionName != null && TransitionName.Length > 50, () => $"Поле 'Имя перехода' слишком длинное. Расположение: { location }");
            ApplicationError.ThrowIf(TransitionCaption != null && TransitionCaption.Length > 50, () => $"Поле 'Действие' слишком длинное. Расположение: { location }");
            if (DocumentPresentation != null && DocumentPresentation.Length > 100) DocumentPresentation = DocumentPresentation.Substring(0, 100);
            ApplicationError.ThrowIf(Notes != null && Notes.Length > 4000, () => $"Поле 'Комментарий' слишком длинное. Расположение: { location }");
            ApplicationError.ThrowIf(RejectReason != null && RejectReason.Length > 2000, () => $"Поле 'Причина отклонения' слишком длинное. Расположение: { location }");
            // Node rows are renumbered and length-checked as well.
            Node.ΞPreStore(this, ΞNodes);
        }
        #endregion Store
        #region Delete
        public static void Delete(Guid @ref)
        {
            // The stored row is read before the transaction opens and handed to the handlers
            // through getOld. It is null when no row has the ref, and the delete still runs.
            SignSheet old;
            using (global::Ragtime.Data.Database.UseMarsClone())
            {
                old = TryGet(@ref, false);
            }
            Delete(@ref, () => old);
        }
        private static void Delete(Guid @ref, Func<SignSheet> getOld)
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                // BeforeDelete handlers, such as number release and trait clean-up, run before the
                // rows are removed. AfterDelete handlers then update the presentation record and
                // delete slaves, all within one transaction.
                BeforeDelete.Delegate?.Invoke(@ref, getOld);
                _Delete(@ref);
                AfterDelete.Delegate?.Invoke(@ref, getOld);
                scope.Commit();
            }
        }
        private static void _Delete(Guid @ref)
        {
            // Node rows are removed before the sheet row; this is a hard delete, unlike Kill.
            global::LinqToDB.LinqExtensions.Delete(Node.Table(@ref));
            global::LinqToDB.LinqExtensions.Delete(Table().Where(_ => _.Ref == @ref));
        }
        // Removes the rows directly, without raising any delete events.
        void global::Ragtime.RefObject.IRefObject._Delete() => _Delete(Ref);
        // Passes the sheet itself as the old value, so handlers see the in-memory values,
        // including its DocNo_NumberRef, rather than the stored ones.
        public void Delete() => Delete(Ref, () => this);
        #endregion Delete
        #region Kill
        // BeforeKill handlers check that the state is Draft, log the kill, release the number and
        // notify traits. Killed is then set and the row saved with Store, which skips Complete and
        // Validate. Finally AfterKill kills the slaves and drops the slave cache.
        public void Kill()
        {
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                BeforeKill.Delegate?.Invoke(this);
                Killed = true;
                Store();
                AfterKill.Delegate?.Invoke(this);
                scope.Commit();
            }
        }
        // Throws unless the sheet is killed. BeforeRevive resets the state to Draft, logs the
        // revival and clears the number reference. Unlike Kill, a full Write follows, so the sheet
        // is completed, numbered again and validated before AfterRevive revives the slaves.
        public void Revive()
        {
            OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
            using (var scope = global::Ragtime.Data.Database.Current.EnterTransaction(global::System.Data.IsolationLevel.Unspecified))
            {
                BeforeRevive.Delegate?.Invoke(this);
                Killed = false;
                Write();
                AfterRevive.Delegate?.Invoke(this);
                scope.Commit();
            }
        }
        public void Present()
        {
        }
        #endregion Kill
        #region History
        public void WriteLog() => global::Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
        public static void WriteLog(IEnumerable<SignSheet> records) => global::Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
        public void AddLog(Log logRecord) => global::Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
        public Log AddLog(Action<Log> init) => global::Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
        public Log[] GetLog(string op = null) => global::Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
        #endregion History
        #region Table Parts Helpers
        Guid global::Ragtime.RefObject.IReferencable.TypeId
        {
            // The metadata id, which is also the id that Signal.Notify and the slave helpers
            // receive.
            get => GetMetadata().Id;
        }
        // Only the table part named Node exists, and any other name throws OperationError. Reading
        // it loads the nodes if they are not loaded yet.
        public IEnumerable<object> GetTablePart(string name)
        {
            switch (name)
            {
                case "Node":
                    return Nodes;
                default:
                    throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
            }
        }
        public void RemoveEmptyLinesFromTableParts()
        {
            if (Nodes != null)
            {
                // Walks backwards so that RemoveAt does not shift rows not yet visited; whether a
                // row is empty is decided by Node.IsEmpty.
                for (var i = Nodes.Count - 1; i >= 0; i--) if (Nodes[i].IsEmpty) Nodes.RemoveAt(i);
            }
        }
        public void LoadTableParts()
        {
            LoadNodes();
        }
        public void LinkTableParts(bool finalize)
        {
            // With finalize true, as after deserialization, a missing list becomes an empty one
            // before linking.
            LinkNodes(finalize);
        }
        #endregion Table Parts Helpers
        #region Traits
        #region Event Handlers
        // A plain static delegate rather than an Event like the others; the Api init adds the
        // relinking handler to it with +=.
        public static EntityEventHandler<global::Ragtime.SignSheet.SignSheet> OnDeserialized;
        #endregion Event Handlers
        #region Traits
        private global::Ragtime.RefObject.Traits ΞTraits;
        // A sheet is never a folder, and assignments to this property are ignored.
        bool global::Ragtime.RefObject.IRefObject.IsFolder
        {
            get => false;
            set
            {
            }
        }
        public T GetTrait<T>(bool create = false) where T : global::Ragtime.RefObject.ITrait => ΞTraits.Get<T>(this, create, false);
        public IEnumerable<global::Ragtime.RefObject.ITrait> GetTraits() => ΞTraits.GetActive(this);
        public void SetTrait<T>(T value) where T : global::Ragtime.RefObject.ITrait => ΞTraits.Set(this, value);
        public void RemoveTrait<T>() => ΞTraits.Remove<T>();
        ref global::Ragtime.RefObject.Traits global::Ragtime.RefObject.IRefObject.Traits
        {
            get
            {
                return ref ΞTraits;
            }
        }
        // Registers a factory for trait T on this type. The object passed in is cast with as, so
        // the handler receives null for anything that is not a SignSheet.
        public static void OnQueryTrait<T>(Func<SignSheet, T> handler) where T : global::Ragtime.RefObject.ITrait
            => global::Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(SignSheet), typeof(T), a => handler(a as SignSheet));
        [global::Ragtime.Runtime.InitAttribute]
        public static void ΞTraitsInitΞ()
        {
            var type = typeof(SignSheet);
            // When no traits are declared for the type, none of the trait hooks below are
            // attached.
            if (!global::Ragtime.RefObject.Trait.Exists(type)) return;
            BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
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
        #endregion Traits
        #endregion Traits
        #region Slaves
        public static IEnumerable<global::Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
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
        [global::Ragtime.Runtime.InitAttribute]
        private static void ΞSlavesInitΞ()
        {
            // Slaves are stored under the sheet's Ref only when bit 1 shows they were loaded or
            // assigned.
            AfterStore.Add(e =>
            {
                if (e.GetHasValue(1)) global::Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
            });
            AfterDelete.Add((@ref, getOld) =>
            {
                global::Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<SignSheet>(Metadata.Id, @ref);
            });
            // Kill and revive propagate to the slave records; the cached list is then dropped and
            // bit 1 cleared, so the next read of Slaves reloads them.
            AfterKill.Add(e =>
            {
                global::Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<SignSheet>(Metadata.Id, e.Ref);
                e.ΞSlaves = null;
                e.SetHasValue(1, false);
            });
            AfterRevive.Add(e =>
            {
                global::Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<SignSheet>(Metadata.Id, e.Ref);
                e.ΞSlaves = null;
                e.SetHasValue(1, false);
            });
            BeforeMakeNew.Add(e =>
            {
                // Reading Slaves loads them under the source Ref, and assigning them sets bit 1,
                // so the copy keeps the source's slaves. OnMakeNew then turns each slave into a
                // new record, and AfterStore stores them under the copy's Ref.
                e.Slaves = e.Slaves;
            });
            OnMakeNew.Add((e, sourceRef) =>
            {
                foreach (var slave in e.Slaves)
                {
                    slave.MakeNew();
                }
            });
        }
        #endregion Slaves
        #region ImportExport
        global::Ragtime.Metadata.IMetadataObject global::Ragtime.ImportExport.IExportable.Metadata
        {
            get => Metadata;
        }
        // The key is the metadata full name followed by the Ref in brackets; export and import use
        // the same form.
        string global::Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
        string global::Ragtime.ImportExport.IExportable.Title
        {
            get => Metadata.Ui.Caption + " - " + Presentation;
        }
        void global::Ragtime.ImportExport.IExportable.Validate() => global::Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
        // Every slave must implement IExportable; Cast throws InvalidCastException at the first
        // one that does not.
        IEnumerable<global::Ragtime.ImportExport.IExportable> global::Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<global::Ragtime.ImportExport.IExportable>();
        string global::Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
        string global::Ragtime.ImportExport.IImportable.Title
        {
            get => Metadata.Ui.Caption + " - " + Presentation;
        }
        bool global::Ragtime.ImportExport.IImportable.Prepare(global::Newtonsoft.Json.Linq.JObject data) => global::Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
        // Imported sheets go through the full Write, with numbering, validation and events.
        void global::Ragtime.ImportExport.IImportable.Write() => Write();
        void global::Ragtime.ImportExport.IImportable.Delete(global::Newtonsoft.Json.Linq.JObject data) => global::Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
        #endregion ImportExport
        #region Table Parts
        #region Nodes
        // null means the rows have not been loaded, which is different from an empty list.
        // ApplyRules, Validate and Store skip an unloaded list and leave the stored rows
        // unchanged, whereas an empty list makes Store delete every row.
        private global::System.Collections.Generic.List<global::Ragtime.SignSheet.SignSheet.Node> ΞNodes;
        public global::System.Collections.Generic.List<global::Ragtime.SignSheet.SignSheet.Node> Nodes
        {
            get
            {
                // Loads on demand, so any read of Nodes can run a query.
                LoadNodes();
                return ΞNodes;
            }
            // The setter does not link the rows; Owner and N are set when the sheet is completed
            // or stored.
            set => ΞNodes = value;
        }
        public void LoadNodes()
        {
            if (ΞNodes == null)
            {
                global::System.Collections.Generic.List<global::Ragtime.SignSheet.SignSheet.Node> items;
                // A sheet without a Ref has no stored rows, so it gets an empty list without a
                // query.
                if (Ref == Guid.Empty)
                    items = new global::System.Collections.Generic.List<global::Ragtime.SignSheet.SignSheet.Node>();
                else
                {
                    using (global::Ragtime.Data.Database.UseMarsClone())
                    {
                        // Node.Records(Ref) applies no killed or hidden filter, so a killed sheet
                        // still loads its rows.
                        items = Node.Records(Ref).ToList();
                    }
                }
                ΞNodes = items;
                LinkNodes(false);
            }
        }
        public void LinkNodes(bool finalize)
        {
            // With finalize, a missing list is replaced by an empty one; without it, an unloaded
            // list stays null.
            if (finalize) ΞNodes = ΞNodes ?? new global::System.Collections.Generic.List<global::Ragtime.SignSheet.SignSheet.Node>();
            if (ΞNodes != null)
            {
                foreach (var item in ΞNodes) item.Owner = this;
            }
        }
        #endregion Nodes
        #region Node
        #region Constructor
        #endregion Constructor
        // One participant row of a sheet, stored in its own table: the action the participant
        // performs, their role and position, their answer status, and the delegate when the row
        // was handed on.
        [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        [global::Ragtime.Metadata.MetadataAttribute(typeof(global::Ragtime.SignSheet.SignSheet), "TableParts[Node]", false)]
        [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime.SignSheet", "Ragtime.SignSheet.SignSheet", "Ragtime.SignSheet.SignSheet", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.SignSheet\\Src\\SignSheet.metadata")]
        [global::Ragtime.Metadata.MetadataItemAttribute(typeof(global::Ragtime.SignSheet.SignSheet), "d93be8cf-3d63-7cb5-4461-10f48dc15403", "TableParts[Node]")]
        [global::LinqToDB.Mapping.TableAttribute("Ragtime_SignSheet_Sheet_Node", IsColumnAttributeRequired = true)]
        public class Node
        {
            #region Metadata
            public static global::Ragtime.Metadata.TablePart Metadata
            {
                get => SignSheet.Metadata.TableParts.Get("Node");
            }
            public global::Ragtime.Metadata.TablePart GetMetadata() => Metadata;
            #endregion
            #region Properties
            // OwnerRef
            private global::System.Guid ΞOwnerRef;
            /// <summary>
            /// OwnerRef and N form the primary key, so N must be unique within a sheet; Complete
            /// and PreStore keep it unique by renumbering rows to their list position.
            /// </summary>
            [global::LinqToDB.Mapping.ColumnAttribute("OwnerRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "OwnerRef", DataType = global::LinqToDB.DataType.Guid)]
            public global::System.Guid OwnerRef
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
            public static global::Ragtime.Metadata.Field OwnerRefMetadata
            {
                get => Metadata.Fields.Get("OwnerRef");
            }
            // Owner
            private global::Ragtime.SignSheet.SignSheet ΞOwner;
            /// <summary>
            /// Association to the owning sheet; the Records filters on Owner.Killed and
            /// Owner.Hidden are translated through it.
            /// </summary>
            [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull = true)]
            public global::Ragtime.SignSheet.SignSheet Owner
            {
                get
                {
                    return global::Ragtime.CodeHelper.GetCached<global::Ragtime.SignSheet.SignSheet>(OwnerRef, ref ΞOwner);
                }
                set
                {
                    global::Ragtime.CodeHelper.SetCached<global::Ragtime.SignSheet.SignSheet>(ref ΞOwner, value, _ => OwnerRef = _);
                }
            }
            public string OwnerPresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("fbdd5241-29dc-4c3c-a488-6b4e31b9752f"), OwnerRef);
            }
            // N
            private int ΞN;
            [global::LinqToDB.Mapping.ColumnAttribute("N", CanBeNull = false, DataType = global::LinqToDB.DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "N", DataType = global::LinqToDB.DataType.Int32)]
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
            public static global::Ragtime.Metadata.Field NMetadata
            {
                get => Metadata.Fields.Get("N");
            }
            // Action
            private global::Ragtime.SignSheet.SignAction ΞAction;
            [global::LinqToDB.Mapping.ColumnAttribute("Action", CanBeNull = false, DataType = global::LinqToDB.DataType.Int32)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Action", DataType = global::LinqToDB.DataType.Int32)]
            public global::Ragtime.SignSheet.SignAction Action
            {
                get
                {
                    return ΞAction;
                }
                set
                {
                    ΞAction = value;
                }
            }
            public static global::Ragtime.Metadata.Field ActionMetadata
            {
                get => Metadata.Fields.Get("Action");
            }
            public string ActionPresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("53547daa-4c49-456a-af78-505b0a6e3a4a"), Action);
            }
            // RoleRef
            private global::System.Guid ΞRoleRef;
            [global::LinqToDB.Mapping.ColumnAttribute("RoleRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "RoleRef", DataType = global::LinqToDB.DataType.Guid)]
            public global::System.Guid RoleRef
            {
                get
                {
                    return ΞRoleRef;
                }
                set
                {
                    ΞRoleRef = value;
                }
            }
            public static global::Ragtime.Metadata.Field RoleRefMetadata
            {
                get => Metadata.Fields.Get("RoleRef");
            }
            // Role
            private global::Ragtime.SignSheet.SignRole ΞRole;
            [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "RoleRef", OtherKey = "Ref", CanBeNull = true)]
            public global::Ragtime.SignSheet.SignRole Role
            {
                get
                {
                    return global::Ragtime.CodeHelper.GetCached<global::Ragtime.SignSheet.SignRole>(RoleRef, ref ΞRole);
                }
                set
                {
                    global::Ragtime.CodeHelper.SetCached<global::Ragtime.SignSheet.SignRole>(ref ΞRole, value, _ => RoleRef = _);
                }
            }
            public string RolePresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("2d574b57-aa82-4ed5-94c0-36263294cd72"), RoleRef);
            }
            // ParticipantRef
            private global::System.Guid ΞParticipantRef;
            /// <summary>
            /// Points to a SignParticipant. That participant's UserRef ties the row to a login user
            /// in the web methods.
            /// </summary>
            [global::LinqToDB.Mapping.ColumnAttribute("ParticipantRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "ParticipantRef", DataType = global::LinqToDB.DataType.Guid)]
            public global::System.Guid ParticipantRef
            {
                get
                {
                    return ΞParticipantRef;
                }
                set
                {
                    ΞParticipantRef = value;
                }
            }
            public static global::Ragtime.Metadata.Field ParticipantRefMetadata
            {
                get => Metadata.Fields.Get("ParticipantRef");
            }
            // Participant
            private global::Ragtime.SignSheet.SignParticipant ΞParticipant;
            [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "ParticipantRef", OtherKey = "Ref", CanBeNull = true)]
            public global::Ragtime.SignSheet.SignParticipant Participant
            {
                get
                {
                    return global::Ragtime.CodeHelper.GetCached<global::Ragtime.SignSheet.SignParticipant>(ParticipantRef, ref ΞParticipant);
                }
                set
                {
                    global::Ragtime.CodeHelper.SetCached<global::Ragtime.SignSheet.SignParticipant>(ref ΞParticipant, value, _ => ParticipantRef = _);
                }
            }
            public string ParticipantPresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("93b92288-d54d-455b-825c-5858abd7cb17"), ParticipantRef);
            }
            // Position
            private string ΞPosition;
            [global::LinqToDB.Mapping.ColumnAttribute("Position", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Position", DataType = global::LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
            public string Position
            {
                get
                {
                    return ΞPosition;
                }
                set
                {
                    ΞPosition = value;
                }
            }
            public static global::Ragtime.Metadata.Field PositionMetadata
            {
                get => Metadata.Fields.Get("Position");
            }
            // Status
            private global::Ragtime.SignSheet.SignStatus ΞStatus;
            /// <summary>
            /// Answer status: Await while it is this row's turn, Accept or Reject once answered,
            /// Delegated when handed on, and None otherwise.
            /// </summary>
            [global::LinqToDB.Mapping.ColumnAttribute("Status", CanBeNull = false, DataType = global::LinqToDB.DataType.Int32)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Status", DataType = global::LinqToDB.DataType.Int32)]
            public global::Ragtime.SignSheet.SignStatus Status
            {
                get
                {
                    return ΞStatus;
                }
                set
                {
                    ΞStatus = value;
                }
            }
            public static global::Ragtime.Metadata.Field StatusMetadata
            {
                get => Metadata.Fields.Get("Status");
            }
            public string StatusPresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("431ea4ec-842e-4997-9229-2fd19217d250"), Status);
            }
            // Notes
            private string ΞNotes;
            [global::LinqToDB.Mapping.ColumnAttribute("Notes", CanBeNull = true, DataType = global::LinqToDB.DataType.NVarChar)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "Notes", DataType = global::LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
            public string Notes
            {
                get
                {
                    return ΞNotes;
                }
                set
                {
                    ΞNotes = value;
                }
            }
            public static global::Ragtime.Metadata.Field NotesMetadata
            {
                get => Metadata.Fields.Get("Notes");
            }
            // DelegateRef
            private global::System.Guid ΞDelegateRef;
            /// <summary>
            /// Set to the new participant when the row is delegated. The column is not nullable, so
            /// Guid.Empty means the row was not delegated.
            /// </summary>
            [global::LinqToDB.Mapping.ColumnAttribute("DelegateRef", CanBeNull = false, DataType = global::LinqToDB.DataType.Guid)]
            [global::Ragtime.Data.ColumnDeclarationAttribute(Name = "DelegateRef", DataType = global::LinqToDB.DataType.Guid)]
            public global::System.Guid DelegateRef
            {
                get
                {
                    return ΞDelegateRef;
                }
                set
                {
                    ΞDelegateRef = value;
                }
            }
            public static global::Ragtime.Metadata.Field DelegateRefMetadata
            {
                get => Metadata.Fields.Get("DelegateRef");
            }
            // Delegate
            private global::Ragtime.SignSheet.SignParticipant ΞDelegate;
            [global::LinqToDB.Mapping.AssociationAttribute(ThisKey = "DelegateRef", OtherKey = "Ref", CanBeNull = true)]
            public global::Ragtime.SignSheet.SignParticipant Delegate
            {
                get
                {
                    return global::Ragtime.CodeHelper.GetCached<global::Ragtime.SignSheet.SignParticipant>(DelegateRef, ref ΞDelegate);
                }
                set
                {
                    global::Ragtime.CodeHelper.SetCached<global::Ragtime.SignSheet.SignParticipant>(ref ΞDelegate, value, _ => DelegateRef = _);
                }
            }
            public string DelegatePresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("93b92288-d54d-455b-825c-5858abd7cb17"), DelegateRef);
            }
            #endregion Properties
            #region Lookups
            #endregion Lookups
            #region Table Methods
            public static global::LinqToDB.ITable<global::Ragtime.SignSheet.SignSheet.Node> Table()
                => global::Ragtime.Data.Database.GetTable<global::Ragtime.SignSheet.SignSheet.Node>();
            public static global::LinqToDB.ITable<T> Table<T>() where T : Node
                => global::Ragtime.Data.Database.GetTable<T>();
            public static global::LinqToDB.ITable<global::Ragtime.SignSheet.SignSheet.Node> Table(bool withCalculatedFields)
                => global::Ragtime.Data.Database.GetTable<global::Ragtime.SignSheet.SignSheet.Node>();
            /// <summary>
            /// Filters through the Owner association, so the query joins the sheet table; rows of
            /// killed or hidden sheets are excluded unless asked for.
            /// </summary>
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> Records(bool withKilled, bool withHidden)
            {
                global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> data = Table(true);
                if (!withKilled)
                    data = data.Where(_ => !(_.Owner.Killed));
                if (!withHidden)
                    data = data.Where(_ => !(_.Owner.Hidden));
                return data;
            }
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> Records() => Records(false, false);
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> Records(bool withKilled) => Records(withKilled, false);
            /// <summary>
            /// Rows of one sheet with no owner filters; the sheet's node loading uses this.
            /// </summary>
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> Records(global::System.Guid ownerRef) => Records(true, true).Where(_ => (_.OwnerRef == ownerRef));
            /// <summary>
            /// Unfiltered rows of one sheet; Store and delete remove rows through this.
            /// </summary>
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> Table(global::System.Guid ownerRef) => Table().Where(_ => (_.OwnerRef == ownerRef));
            #endregion
            #region PermittedRecords
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> PermittedRecords(bool withKilled) => Records(withKilled);
            public static global::System.Linq.IQueryable<global::Ragtime.SignSheet.SignSheet.Node> PermittedRecords() => PermittedRecords(false);
            #endregion
            #region Clone
            /// <summary>
            /// Copies every column, then clears OwnerRef, so the copy belongs to no sheet until it
            /// is added to one and that sheet is completed.
            /// </summary>
            public global::Ragtime.SignSheet.SignSheet.Node Clone()
            {
                var item= new global::Ragtime.SignSheet.SignSheet.Node
                {
                    OwnerRef= OwnerRef,
                    N= N,
                    Action= Action,
                    RoleRef= RoleRef,
                    ParticipantRef= ParticipantRef,
                    Position= Position,
                    Status= Status,
                    Notes= Notes,
                    DelegateRef= DelegateRef
                };
                item.OwnerRef= Guid.Empty;
                return item;
            }
            #endregion
            #region Complete
            /// <summary>
            /// Numbers rows by list position and links them to the owner. Example: after the middle
            /// one of three rows is removed, the remaining rows get N = 1 and N = 2.
            /// </summary>
            public static void Complete(global::Ragtime.SignSheet.SignSheet owner, global::System.Collections.Generic.List<Node> items)
            {
                if (items != null)
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        item.N = i + 1;
                        item.Owner = owner;
                    }
                }
            }
            #endregion
            #region Validate
            #region RuleSet
            [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
            public class RuleSet : global::Ragtime.ViewModel.IRuleSet
            {
                /// <summary>
                /// Default node column states: Owner is hidden, N is editable, and the rest are
                /// read-only.
                /// </summary>
                public global::Ragtime.ViewModel.FieldState Owner = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState N = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Action = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Role = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Participant = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Position = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Status = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Notes = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public global::Ragtime.ViewModel.FieldState Delegate = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
                public readonly System.Collections.Generic.Dictionary<System.Guid, global::Ragtime.ViewModel.IRuleSet> Traits = new System.Collections.Generic.Dictionary<System.Guid, global::Ragtime.ViewModel.IRuleSet>();
                /// <summary>
                /// Visits the nine column states in a fixed order; ReadOnly and
                /// TurnRecommendedIntoRequired are built on it.
                /// </summary>
                public void ForEach(global::System.Action<global::Ragtime.ViewModel.FieldState> action)
                {
                    if (action == null) return;
                    action(Owner);
                    action(N);
                    action(Action);
                    action(Role);
                    action(Participant);
                    action(Position);
                    action(Status);
                    action(Notes);
                    action(Delegate);
                }
                public void ReadOnly() => ForEach(a => a.ReadOnly = true);
                public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
            }
            #endregion
            /// <summary>
            /// Checks required node fields row by row and reports the row's N in each message; a
            /// null list is skipped.
            /// </summary>
            public static void Validate(global::System.Collections.Generic.List<Node> items, RuleSet ruleSet)
            {
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        ApplicationError.ThrowIf(ruleSet.Owner.Required == true && NullOrEmpty.IsNullOrEmpty(item.OwnerRef), () => $"Поле 'Объект-владелец': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.N.Required == true && NullOrEmpty.IsNullOrEmpty(item.N), () => $"Поле '№': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.Role.Required == true && NullOrEmpty.IsNullOrEmpty(item.RoleRef), () => $"Поле 'Роль': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.Participant.Required == true && NullOrEmpty.IsNullOrEmpty(item.ParticipantRef), () => $"Поле 'Участник': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.Position.Required == true && (item.Position?.Trim() ?? "") == "", () => $"Поле 'Должность': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.Notes.Required == true && (item.Notes?.Trim() ?? "") == "", () => $"Поле 'Комментарий': значение не указано. Расположение: Узел, строка { item.N }");
                        ApplicationError.ThrowIf(ruleSet.Delegate.Required == true && NullOrEmpty.IsNullOrEmpty(item.DelegateRef), () => $"Поле 'Кому делегировано': значение не указано. Расположение: Узел, строка { item.N }");
                    }
                }
            }
            #endregion
            #region PreStore
            internal static void ΞPreStore(global::Ragtime.SignSheet.SignSheet owner, System.Collections.Generic.List<Node> items)
            {
                if (items != null)
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        var item = items[i];
                        // The location is captured before the row is renumbered, so a message
                        // quotes the row's previous N. Example: a row stored as N = 5 and now at
                        // index 2 is reported as row 5 but saved as N = 3.
                        var location = $"Узел, строка { item.N }";
                        item.N = i + 1;
                        item.Owner = owner;
                        ApplicationError.ThrowIf(item.Position != null && item.Position.Length > 50, () => $"Поле 'Должность' слишком длинное. Расположение: { location }");
                        ApplicationError.ThrowIf(item.Notes != null && item.Notes.Length > 4000, () => $"Поле 'Комментарий' слишком длинное. Расположение: { location }");
                    }
                }
            }
            #endregion
            #region IsEmpty
            /// <summary>
            /// True when every content field is empty. OwnerRef and N are ignored, so a numbered
            /// row with no data still counts as empty, and RemoveEmptyLinesFromTableParts drops it.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    bool? ΞIsEmpty = null;
                    if (ΞIsEmpty == null)
                    {
                        ΞIsEmpty = NullOrEmpty.IsNullOrEmpty(Action)
                            && NullOrEmpty.IsNullOrEmpty(RoleRef)
                            && NullOrEmpty.IsNullOrEmpty(ParticipantRef)
                            && NullOrEmpty.IsNullOrEmpty(Position)
                            && NullOrEmpty.IsNullOrEmpty(Status)
                            && NullOrEmpty.IsNullOrEmpty(Notes)
                            && NullOrEmpty.IsNullOrEmpty(DelegateRef);
                    }
                    return ΞIsEmpty.Value;
                }
            }
            #endregion
        }
        #endregion Node
        #endregion Table Parts
        #region Parameters
        // List parameters for sheets: WithKilled and the Subset choice, both read by
        // ApplyParameters.
        [global::Ragtime.Metadata.MetadataAttribute(typeof(global::Ragtime.SignSheet.SignSheet), "Parameters", true)]
        public class Parameters : global::Ragtime.Data.Parameters
        {
            #region Metadata
            public static global::Ragtime.Metadata.Parameter.Collection Metadata
            {
                get => SignSheet.Metadata.Parameters;
            }
            #endregion
            #region Properties
            // WithKilled
            public bool WithKilled { get; set; }
            public static global::Ragtime.Metadata.Parameter WithKilledMetadata
            {
                get => Metadata.Get("WithKilled");
            }
            // Subset
            public global::Ragtime.SignSheet.Subset Subset { get; set; }
            public string SubsetPresentation
            {
                get => global::Ragtime.Presentation.Service.Get(global::System.Guid.Parse("7a83186a-5ad4-4b74-8f1f-e1185c3c2ced"), Subset);
            }
            public static global::Ragtime.Metadata.Parameter SubsetMetadata
            {
                get => Metadata.Get("Subset");
            }
            #endregion Properties
            #region Complete
            public override void Complete()
            {
                // WithKilled defaults to false when the caller did not supply it.
                if (!HasValue("WithKilled")) WithKilled = false;
            }
            #endregion Complete
            #region Validate
            public override void Validate()
            {
                ValidateRequired(Metadata);
            }
            #endregion Validate
            #region GetFilter
            public global::Ragtime.TableViewer.TableFilter GetFilter<T>()
            {
                // Builds the generic table filter from the parameter metadata.
                return GetFilter<T>(Metadata);
            }
            #endregion GetFilter
        }
        #endregion Parameters
        #region RuleSet
        // Default field states. GetRuleSet starts every call from a new instance and adjusts it to
        // the sheet's state, traits and killed flag.
        [global::System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : global::Ragtime.ViewModel.IRuleSet
        {
            public global::Ragtime.ViewModel.FieldState Ref = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState FamilyRef = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Presentation = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Hidden = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Log = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            [Newtonsoft.Json.JsonIgnore]
            public global::Ragtime.ViewModel.FieldState Slaves = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Ver = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Killed = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState _State = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState CreateUser = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState CreateDate = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState ModifyUser = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState ModifyDate = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocNo = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocNo_NumberRef = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
            /// <summary>
            /// DocDate and the document link fields are required by default, and GetRuleSet never
            /// lowers Required, so Validate rejects a sheet that lacks them.
            /// </summary>
            public global::Ragtime.ViewModel.FieldState DocDate = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocumentTypeId = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocumentTypeCaption = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState TransitionName = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState TransitionCaption = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocumentRef = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DocumentPresentation = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Phase = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState Notes = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DatePreControlPlan = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DatePreControlActual = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DateEndorsementPlan = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DateEndorsementActual = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DateApprovalPlan = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState DateApprovalActual = new global::Ragtime.ViewModel.FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public global::Ragtime.ViewModel.FieldState RejectReason = new global::Ragtime.ViewModel.FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            /// <summary>
            /// Wraps the node rule set; Node.Validate reads the per-column states from its Columns.
            /// </summary>
            public global::Ragtime.ViewModel.TableFieldState<Node.RuleSet> Node = new global::Ragtime.ViewModel.TableFieldState<Node.RuleSet>(new Node.RuleSet()) { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
            public readonly System.Collections.Generic.Dictionary<System.Guid, global::Ragtime.ViewModel.IRuleSet> Traits = new System.Collections.Generic.Dictionary<System.Guid, global::Ragtime.ViewModel.IRuleSet>();
            /// <summary>
            /// Visits every field state except Slaves, then the node table state, its columns and
            /// each trait's rule set, so ReadOnly() locks all of them.
            /// </summary>
            public void ForEach(global::System.Action<global::Ragtime.ViewModel.FieldState> action)
            {
                if (action == null) return;
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                action(_State);
                action(CreateUser);
                action(CreateDate);
                action(ModifyUser);
                action(ModifyDate);
                action(DocNo);
                action(DocNo_NumberRef);
                action(DocDate);
                action(DocumentTypeId);
                action(DocumentTypeCaption);
                action(TransitionName);
                action(TransitionCaption);
                action(DocumentRef);
                action(DocumentPresentation);
                action(Phase);
                action(Notes);
                action(DatePreControlPlan);
                action(DatePreControlActual);
                action(DateEndorsementPlan);
                action(DateEndorsementActual);
                action(DateApprovalPlan);
                action(DateApprovalActual);
                action(RejectReason);
                action(Node);
                Node.Columns.ForEach(action);
                foreach (var traitRs in Traits.Values) traitRs.ForEach(action);
            }
            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }
        #endregion RuleSet
        #region ΞDataServiceΞ
        // Query endpoints of the data service. Each method name is a metadata type id without
        // dashes: the first matches the sheet's id and the second the node table part's id.
        [global::Ragtime.DataService.ServiceAttribute("Ragtime.SignSheet.SignSheet")]
        internal class ΞDataServiceΞ
        {
            [global::Ragtime.DataService.MethodAttribute]
            public static void Queryfbdd524129dc4c3ca4886b4e31b9752f(global::Ragtime.DataService.Call call)
            {
                // Applies the caller's optional filter to PermittedRecords(), which drops killed
                // and hidden sheets, and materializes the result before serializing it.
                var result = global::Ragtime.Data.DynamicFilterHelper.Where(PermittedRecords(), call.TryGetParam<global::Ragtime.Data.DynamicFilter<global::Ragtime.SignSheet.SignSheet>>("filter")).ToArray();
                call.SetResult(result, new global::Ragtime.Serialization.SerializerSettings());
            }
            [global::Ragtime.DataService.MethodAttribute]
            public static void Queryd93be8cf3d637cb5446110f48dc15403(global::Ragtime.DataService.Call call)
            {
                // Does the same for node rows; Node.PermittedRecords() drops rows of killed and
                // hidden sheets.
                var result = global::Ragtime.Data.DynamicFilterHelper.Where(Node.PermittedRecords(), call.TryGetParam<global::Ragtime.Data.DynamicFilter<global::Ragtime.SignSheet.SignSheet.Node>>("filter")).ToArray();
                call.SetResult(result, new global::Ragtime.Serialization.SerializerSettings());
            }
        }
        #endregion ΞDataServiceΞ
        #region Events
        // Static events shared by all sheets. The init methods in the partial files attach
        // handlers, and MakeNew, Complete, Calculate, Validate, ApplyRules, Store, Delete, Kill
        // and Revive raise their own events at fixed points.
        public static Event<EntityEventHandler<SignSheet>> BeforeMakeNew = new Event<EntityEventHandler<SignSheet>>();
        public static Event<global::Ragtime.RefObject.NewEventHandler<Guid, SignSheet>> OnMakeNew = new Event<global::Ragtime.RefObject.NewEventHandler<Guid, SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> OnComplete = new Event<EntityEventHandler<SignSheet>>();
        public static Event<global::Ragtime.Calculation.CalculationEventHandler<SignSheet>> OnCalculate = new Event<global::Ragtime.Calculation.CalculationEventHandler<SignSheet>>();
        public static Event<global::Ragtime.RefObject.ValidateEventHandler<SignSheet>> OnValidate = new Event<global::Ragtime.RefObject.ValidateEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> OnApplyRules = new Event<EntityEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> BeforeStore = new Event<EntityEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> AfterStore = new Event<EntityEventHandler<SignSheet>>();
        public static Event<global::Ragtime.RefObject.DeleteEventHandler<Guid, SignSheet>> BeforeDelete = new Event<global::Ragtime.RefObject.DeleteEventHandler<Guid, SignSheet>>();
        public static Event<global::Ragtime.RefObject.DeleteEventHandler<Guid, SignSheet>> AfterDelete = new Event<global::Ragtime.RefObject.DeleteEventHandler<Guid, SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> BeforeKill = new Event<EntityEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> AfterKill = new Event<EntityEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> BeforeRevive = new Event<EntityEventHandler<SignSheet>>();
        public static Event<EntityEventHandler<SignSheet>> AfterRevive = new Event<EntityEventHandler<SignSheet>>();
        // Raised by ExecuteTransition after the sheet is stored and before the commit.
        public static Event<global::Ragtime.RefObject.TransitionEventHandler<SignSheet>> OnTransition = new Event<global::Ragtime.RefObject.TransitionEventHandler<SignSheet>>();
        public static Event<global::Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<global::Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();
        #endregion Events
    }
}
