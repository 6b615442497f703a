using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.Serialization;
using Ragtime.ImportExport;
using Newtonsoft.Json.Linq;
using Ragtime.StateModel;
using Ragtime.TableViewer;

namespace Ragtime.Assignments
{
    [GeneratedCode("Ragtime", "0")]
    [Metadata.Metadata("H4sIAAAAAAAACo2Vy24TMRSGX8XyPtOkSaCLJFWUZESkQlGSskVmxokMk5nI40DLil7EhkqRKiRYgcqGJaUiUPWSvILnSXgFztwvudDFSBPb853//L/t/L2ZV7b3hwZ6TbnNLLOKC0oeI2pqls7MQRWPRT+3hbdrlQ7t7754STWB2noVPyiXy6VCsZVrqo2tXKm4WcjV86qaU8uNcrNeyj9sFUsYPSFDao+IRqu4QwaCDalSt202MIfUFLY/X8XxEK5VusLiZECDqeCr54klaKNW2WOoQUbC0ys/yQv5C547eSWnOJx4aow5MdLTzgSjtuZ+1Cc26pOcIPYr2yOqjBp6ULR3MKIY7TElrvEN2HOM3Bm3e8HH/ooOJfquaRyEQ01LC1crSP6Ql/LGmcipc+QcOhPU44SJto5RZ2xQW2n3W8ORgG9bnFt8QUbDMoXXcErJuZxBO1Pnnfwd9+zqqmJbcIgMo8BCpcvewmghv1mKK/Ysa8dyc+3xsakRQe8ppkltjTNPREbQRxA0h+fGc/hITqHlU3i/gIZB3Z1zImeg9hYG3vsRrFM7JPse/xHTdQr4HWaLBTF1TaMj0QTvDWZmozqHYjN5jeQcXtz6ExCVqNuEpnuwpxaorX2qjQX9H/bKOYz6nYa76l5oi8MZymA/J2iRe5AJhaTiQ9OFzzkTB8qeTfmaxLoCFDy2dGoE72F6nPTBxmfEGMOvfEbDd2873YGKSzDs2ptVLf6GcNjqDU69XRLSw83pDesRs7Bkm/4Jzt0sTfTTWyD6wwnkZgb5NZFnBhlEt8DsUPfCSjCLGeYXYF2D+bMgzNkCIkDHiFIGceZ8SO0HHwFH3bSZuyRlGEYqt4ZRIG7GkZPL/YOr43Q5MfTRJ0YYlxl7ucrBVVDfsaXQ2MyVFl6tBkcR+eRYoYuOTV5p7Rp0g5gaNdIGp5QHbi/Ivg0OMJARnMNZtGO9S3V1qbTz6VaWx5mtlr6c1lfLOBd7tSbpM/9IO8d+tUsEvy7kT7iJj5xjr9hG8q7YiP7ca/8AbZZxqBEIAAA=", true)]
    [MetadataLocation("Ragtime", "Ragtime.Assignments.Assignment", "Ragtime.Assignments.Assignment", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Assignments\Assignment.metadata")]
    [MetadataItem(typeof(Assignment), "6555413e-dfc8-4321-a0ff-f5c5da407e34", "")]
    [LinqToDB.Mapping.Table("Ragtime_Assignment", IsColumnAttributeRequired = true)]
    public class Assignment : IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasStateModel, IHasFulltextLookup, IExportable, IImportable
    {
        #region Свойства и поля объекта

        public static Ragtime.Metadata.RefObject Metadata
        {
            get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Assignment), true); }
        }
        public Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }
        #region Ref
        private Guid ΞRef;

        /// <summary>
        /// Ref
        /// </summary>
        [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
        [Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
        public
        Guid Ref
        {
            get
            {
                return ΞRef;
            }
            set
            {
                ΞRef = value;
                // Пересчет связанных полей
                DoAfterChangeRef(value);
            }
        }


        private void DoAfterChangeRef(Guid value)
        {
            LinkTableParts(false);
        }
        public static Ragtime.Metadata.Field RefMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Ref"); }
        }
        #endregion

        #region FamilyRef
        private Guid ΞFamilyRef;

        /// <summary>
        /// FamilyRef
        /// </summary>
        [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        [Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
        public
        Guid FamilyRef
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
        public static Ragtime.Metadata.Field FamilyRefMetadata
        {
            get { return Assignment.Metadata.Fields.Get("FamilyRef"); }
        }
        #endregion

        #region Presentation
        private string ΞPresentation;

        /// <summary>
        /// Presentation
        /// </summary>
        [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        [Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
        public
        string Presentation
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
        public static Ragtime.Metadata.Field PresentationMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Presentation"); }
        }
        #endregion

        #region Hidden
        private bool ΞHidden;

        /// <summary>
        /// Признак скрытой записи
        /// </summary>
        [LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
        [Data.ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
        public
        bool Hidden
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
        public static Ragtime.Metadata.Field HiddenMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Hidden"); }
        }
        #endregion

        #region Log

        private List<Log> ΞLog;

        /// <summary>
        /// Логнабор
        /// </summary>
        public List<Log> Log
        {
            get
            {
                if (GetHasValue(0))
                    return ΞLog;
                SetHasValue(0, true);
                return ΞLog;
            }
            set
            {
                ΞLog = value;
                SetHasValue(0, true);
            }
        }
        public static Ragtime.Metadata.Field LogMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Log"); }
        }

        #endregion

        #region Slaves

        private List<RefObject.IRefObject> ΞSlaves;

        /// <summary>
        /// Подчиненные объекты
        /// </summary>
        public List<RefObject.IRefObject> Slaves
        {
            get
            {
                if (GetHasValue(1))
                    return ΞSlaves;
                DoLoadSlaves(ref ΞSlaves);
                SetHasValue(1, true);
                return ΞSlaves;
            }
            set
            {
                ΞSlaves = value;
                SetHasValue(1, true);
            }
        }

        private void DoLoadSlaves(ref List<RefObject.IRefObject> value)
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Assignment.Metadata.Id, this.Ref).ToList();
        }
        public static Ragtime.Metadata.Field SlavesMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Slaves"); }
        }

        #endregion

        #region Ver
        private Guid ΞVer;

        /// <summary>
        /// Ver
        /// </summary>
        [LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        [Data.ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
        public
        Guid Ver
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
        public static Ragtime.Metadata.Field VerMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Ver"); }
        }
        #endregion

        #region Killed
        private bool ΞKilled;

        /// <summary>
        /// Удалено
        /// </summary>
        [LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
        [Data.ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
        public
        bool Killed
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
        public static Ragtime.Metadata.Field KilledMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Killed"); }
        }
        #endregion

        #region LabelThumbprint
        private Guid ΞLabelThumbprint;

        /// <summary>
        /// Отпечаток ярлыка безопасности
        /// </summary>
        [LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        [Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
        public
        Guid LabelThumbprint
        {
            get
            {
                return ΞLabelThumbprint;
            }
            set
            {
                ΞLabelThumbprint = value;
            }
        }
        public static Ragtime.Metadata.Field LabelThumbprintMetadata
        {
            get { return Assignment.Metadata.Fields.Get("LabelThumbprint"); }
        }
        #endregion

        #region _State
        private AssignmentState Ξ_State;

        /// <summary>
        /// Состояние
        /// </summary>

        [LinqToDB.Mapping.Column("State", CanBeNull = false, DataType = LinqToDB.DataType.Int16)]
        [Data.ColumnDeclaration(Name = "State", DataType = LinqToDB.DataType.Int16)]
        public
        AssignmentState _State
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
        public static Ragtime.Metadata.Field _StateMetadata
        {
            get { return Assignment.Metadata.Fields.Get("_State"); }
        }
        public string _StatePresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(
                    new Guid("411ed5aa-546e-47bd-0b7e-17b39202cae9"),
                    _State);
            }
        }
        #endregion

        #region LookupText
        private string ΞLookupText;

        /// <summary>
        /// Текст поиска по индексу
        /// </summary>
        [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        [Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
        public
        string LookupText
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
        public static Ragtime.Metadata.Field LookupTextMetadata
        {
            get { return Assignment.Metadata.Fields.Get("LookupText"); }
        }
        #endregion

        #region Type
        private Guid ΞType;

        /// <summary>
        /// Тип
        /// </summary>

        [LinqToDB.Mapping.Column("Type", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        [Data.ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Guid)]
        public
        Guid Type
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
        public static Ragtime.Metadata.Field TypeMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Type"); }
        }
        public string TypePresentation
        {
            get
            {
                return Ragtime.Presentation.Service.Get(
                    Ragtime.Metadata.PresentationProvider.TypeId,
                    Type);
            }
        }
        #endregion

        #region Content
        private string ΞContent;

        /// <summary>
        /// Содержание
        /// </summary>

        [LinqToDB.Mapping.Column("Content", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        [Data.ColumnDeclaration(Name = "Content", DataType = LinqToDB.DataType.NVarChar, Length = 1024, Null = true)]
        public
        string Content
        {
            get
            {
                return ΞContent;
            }
            set
            {
                ΞContent = value;
            }
        }
        public static Ragtime.Metadata.Field ContentMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Content"); }
        }
        #endregion

        #region Description
        private string ΞDescription;

        /// <summary>
        /// Дополнительная информация
        /// </summary>

        [LinqToDB.Mapping.Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        [Data.ColumnDeclaration(Name = "Description", DataType = LinqToDB.DataType.NVarChar, Length = int.MaxValue, Null = true)]
        public
        string Description
        {
            get
            {
                return ΞDescription;
            }
            set
            {
                ΞDescription = value;
            }
        }
        public static Ragtime.Metadata.Field DescriptionMetadata
        {
            get { return Assignment.Metadata.Fields.Get("Description"); }
        }
        #endregion

        #region AcceptDeadline
        private DateTime ΞAcceptDeadline;

        /// <summary>
        /// Срок принятия
        /// </summary>

        [LinqToDB.Mapping.Column("AcceptDeadline", CanBeNull = false, DataType = LinqToDB.DataType.DateTime2)]
        [Data.ColumnDeclaration(Name = "AcceptDeadline", DataType = LinqToDB.DataType.DateTime2)]
        public
        DateTime AcceptDeadline
        {
            get
            {
                return ΞAcceptDeadline;
            }
            set
            {
                ΞAcceptDeadline = value;
            }
        }
        public static Ragtime.Metadata.Field AcceptDeadlineMetadata
        {
            get { return Assignment.Metadata.Fields.Get("AcceptDeadline"); }
        }
        #endregion

        #region ExecuteDeadline
        private DateTime ΞExecuteDeadline;

        /// <summary>
        /// Срок исполнения
        /// </summary>

        [LinqToDB.Mapping.Column("ExecuteDeadline", CanBeNull = false, DataType = LinqToDB.DataType.DateTime2)]
        [Data.ColumnDeclaration(Name = "ExecuteDeadline", DataType = LinqToDB.DataType.DateTime2)]
        public
        DateTime ExecuteDeadline
        {
            get
            {
                return ΞExecuteDeadline;
            }
            set
            {
                ΞExecuteDeadline = value;
            }
        }
        public static Ragtime.Metadata.Field ExecuteDeadlineMetadata
        {
            get { return Assignment.Metadata.Fields.Get("ExecuteDeadline"); }
        }
        #endregion

        #region Executor

        private Guid ΞExecutorRef;

        private Ragtime.Security.User ΞExecutor;

        /// <summary>
        /// Слабая ссылка Executor
        /// </summary>
        [LinqToDB.Mapping.Column("ExecutorRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        [Data.ColumnDeclaration(Name = "ExecutorRef", DataType = LinqToDB.DataType.Guid)]
        public
        Guid ExecutorRef
        {
            get { return ΞExecutorRef; }
            set { ΞExecutorRef = value; }
        }
        public static Ragtime.Metadata.Field ExecutorRefMetadata
        {
            get { return Assignment.Metadata.Fields.Get("ExecutorRef"); }
        }

        /// <summary>
        /// Исполнитель
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "ExecutorRef", OtherKey = "Ref", CanBeNull = true)]
        public
        Ragtime.Security.User Executor
        {
            get { return CodeHelper.GetCached<Ragtime.Security.User>(ExecutorRef, ref ΞExecutor); }
            set { CodeHelper.SetCached<Ragtime.Security.User>(ref ΞExecutor, value, a => ExecutorRef = a); }
        }
        public string ExecutorPresentation
        {
            get
            {
                Guid typeId = new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4");
                return Ragtime.Presentation.Service.Get(typeId, ExecutorRef);
            }
        }
        #endregion
        #endregion // Свойства и поля объекта
        #region Флаги пустых значений
        private BitVector32 ΞHasValue = default(BitVector32);

        private bool GetHasValue(int flag)
        {
            return ΞHasValue[1 << flag];
        }
        private void SetHasValue(int flag, bool value = true)
        {
            ΞHasValue[1 << flag] = value;
        }
        #endregion
        #region Таблицы
        public static LinqToDB.ITable<Assignment> Table()
        {
            return Database.GetTable<Assignment>();
        }
        public static LinqToDB.ITable<T> Table<T>()
            where T : Assignment
        {
            return Database.GetTable<T>();
        }
        public static LinqToDB.ITable<Assignment> Table(bool withCalculatedFields)
        {
            return Assignment.Table();
        }
        #endregion
        #region Parameters
        [Metadata.Metadata(typeof(Assignment), "Parameters", true)]
        public class Parameters : Ragtime.Data.Parameters
        {
            public static Ragtime.Metadata.Parameter.Collection Metadata
            {
                get { return Assignment.Metadata.Parameters; }
            }
            /// <wiki>parameter</wiki>
            public bool WithKilled { get; set; }
            public static Ragtime.Metadata.Parameter WithKilledMetadata
            {
                get { return Assignment.Parameters.Metadata.Get("WithKilled"); }
            }
            public override void Complete()
            {
                if (!HasValue("WithKilled"))
                    WithKilled = false;
            }
            public override void Validate()
            {
                ValidateRequired(Assignment.Parameters.Metadata);
            }
            public Ragtime.TableViewer.TableFilter GetFilter<T>()
            {
                return GetFilter<T>(Assignment.Parameters.Metadata);
            }
        }
        public static IQueryable<Assignment> ApplyParameters(IQueryable<Assignment> data, Assignment.Parameters parameters)
        {
            parameters.Complete();
            parameters.Validate();
            data = data.Where(parameters.GetFilter<Assignment>());
            if (!parameters.WithKilled) data = data.Where(a => !a.Killed);
            return data;
        }
        #endregion
        #region Ограничения видимости и редактирования
        public static Ragtime.Security.UnsecuredGuard Guard { get { return new Ragtime.Security.UnsecuredGuard(); } }
        IGuard IRefObject.Guard { get { return Guard; } }

        public static RuleSet GetRuleSet(object _entity)
        {
            var entity = _entity as Assignment;
            var rules = new RuleSet();
            if (entity != null)
            {
                foreach (var trait in entity.ΞTraits.GetActive(entity))
                    rules.Traits[trait.TypeId] = trait.GetRuleSet();
            }
            var stateFieldState = Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)entity?._State, null, false);
            rules._State = stateFieldState;
            if (stateFieldState.State?.ReadOnly ?? false)
                rules.ReadOnly();
            rules._State.Hidden = false;
            rules._State.ReadOnly = true;
            if (stateFieldState.State?.Draft == false)
                rules.TurnRecommendedIntoRequired();
            if (entity?.Killed ?? false)
                rules.ReadOnly();
            if (stateFieldState.State?.Draft == false)
                rules.TurnRecommendedIntoRequired();
            return rules;
        }

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : Ragtime.ViewModel.IRuleSet
        {
            public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = true,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            [Newtonsoft.Json.JsonIgnore]
            public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = true,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            [Newtonsoft.Json.JsonIgnore]
            public Ragtime.ViewModel.FieldState LabelThumbprint = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState _State = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = true,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            [Newtonsoft.Json.JsonIgnore]
            public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Type = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = true,
                Hidden = false,
                Required = true,
                Recommended = true,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Content = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = true,
                Recommended = true,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Description = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState AcceptDeadline = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState ExecuteDeadline = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };
            public Ragtime.ViewModel.FieldState Executor = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = true,
                Recommended = true,
                Disabled = false
            };
            public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, ViewModel.IRuleSet>();

            public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
            {
                if (action == null)
                    return;

                action(this.Ref);
                action(this.FamilyRef);
                action(this.Presentation);
                action(this.Hidden);
                action(this.Log);
                action(this.Ver);
                action(this.Killed);
                action(this._State);
                action(this.Type);
                action(this.Content);
                action(this.Description);
                action(this.AcceptDeadline);
                action(this.ExecuteDeadline);
                action(this.Executor);

                foreach (var ruleSet in Traits.Values)
                    ruleSet.ForEach(action);
            }

            public void ReadOnly() => ForEach(a => a.ReadOnly = true);

            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        [DataService.Service("Ragtime.Assignments.Assignment")]
        internal class ΞDataServiceΞ
        {
            [DataService.Method]
            public static void Query6555413edfc84321a0fff5c5da407e34(Ragtime.DataService.Call call)
            {
                var rows = Data.DynamicFilterHelper.Where(Assignment.PermittedRecords(), call.TryGetParam<Data.DynamicFilter<Assignment>>("filter")).ToArray();
                call.SetResult(rows, new Serialization.SerializerSettings(false, true));
            }
        }

        #endregion // Ограничения видимости и редактирования
        public Assignment() { }
        #region Новая запись
        public void MakeNew()
        {
            BeforeMakeNew.Delegate?.Invoke(this);
            var sourceRef = this.Ref;
            this.Ref = Guid.Empty;
            this.FamilyRef = Guid.Empty;
            this.Killed = false;
            OnMakeNew.Delegate?.Invoke(this, sourceRef);
        }
        #endregion
        #region Выборки
        /// <summary>
        /// Источник данных объекта
        /// </summary>
        /// <param name="withKilled">признак учета удаленных записей</param>
        /// <param name="withHidden">признак учета скрытых записей</param>
        /// <returns></returns>
        public static IQueryable<Assignment> Records(bool withKilled, bool withHidden)
        {
            IQueryable<Assignment> records = Table(true);
            if (!withKilled) records = records.Where(_ => !_.Killed);
            if (!withHidden) records = records.Where(_ => !_.Hidden);
            return records;
        }
        public static IQueryable<Assignment> Records()
        {
            return Records(false, false);
        }
        public static IQueryable<Assignment> Records(bool withKilled)
        {
            return Records(withKilled, false);
        }
        #endregion
        #region PresentationFunction
        public void GeneratePresentation()
        {
            Presentation = null;
            GetPresentation();
            if (Presentation == null || Presentation == "")
                Presentation = Ref.ToString();
        }
        private void GetPresentation()
        {
            Presentation = Content;
        }
        #endregion // PresentationFunction
        #region PresentationOf
        public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
        {
            Guid typeId = new Guid("6555413e-dfc8-4321-a0ff-f5c5da407e34");
            return Ragtime.Presentation.Service.Get(typeId, @ref) ?? defaultValue;
        }
        #endregion // PresentationOf
        #region Presentation
        [InitAttribute]
        static void ΞPresentationInitΞ()
        {
            Guid typeId = new Guid("6555413e-dfc8-4321-a0ff-f5c5da407e34");
            // поколение
            OnMakeNew.Add((e, sourceRef) => { e.Presentation = null; }, "Presentation", "Numerator");
            // вычисление
            OnComplete.Add(e => { e.GeneratePresentation(); }, "Presentation", "Numerator");
            // регистрация поставщика в сервисе, который возвращает представление по ссылке
            Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            // запись представления
            AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", "Numerator");
            AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", "Numerator");
        }
        #endregion
        #region Получение единичного экземпляра
        public static Assignment Get(Guid @ref, bool withTableParts = false)
        {
            var item = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(item == null, "C549B6378222.Assignment", $"Assignment не найден.Ref={@ref}");
            return item;
        }
        public static Assignment TryGet(Guid @ref, bool withTableParts = false)
        {
            var item = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
            if (item != null && withTableParts)
                item.LoadTableParts();
            return item;
        }
        #endregion
        #region Запись

        public void Write()
        {
            using (var tr = Database.Current.EnterTransaction())
            {
                Complete();
                Calculate();
                Validate();
                Store();
                tr.Commit();
            }
        }

        public static void Write(IEnumerable<Assignment> records)
        {
            using (var tr = Database.Current.EnterTransaction())
            {
                foreach (var record in records)
                {
                    record.Complete();
                    record.Calculate();
                    record.Validate();
                }
                Store(records);
                tr.Commit();
            }
        }

        public void Complete()
        {
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            ApplyRules();
            if (FamilyRef.IsNullOrEmpty())
                FamilyRef = this.Ref;
        }

        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> callback = value => { foreach (string recordName in value) { result.Add(recordName); } };
            OnCalculate.Delegate?.Invoke(this, sources, callback);
            return result;
        }

        public void Validate()
        {
            Assignment old = null;
            Func<Assignment> getOld = () =>
            {
                if (old == null && this.Ref != Guid.Empty)
                    using (Database.UseMarsClone())
                        old = TryGet(this.Ref);
                return old;
            };
            EntityDiff diff = null;
            Func<EntityDiff> getDiff = () =>
            {
                if (diff == null)
                    diff = new Diff().Get(getOld(), this);
                return diff;
            };
            var rules = GetRuleSet((Assignment)this);
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            ApplicationError.ThrowIf(rules.Ref.Required.GetValueOrDefault() == true && this.Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.FamilyRef.Required.GetValueOrDefault() == true && this.FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Presentation.Required.GetValueOrDefault() == true && (this.Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Hidden.Required.GetValueOrDefault() == true && this.Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Ver.Required.GetValueOrDefault() == true && this.Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Killed.Required.GetValueOrDefault() == true && this.Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.LabelThumbprint.Required.GetValueOrDefault() == true && this.LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.LookupText.Required.GetValueOrDefault() == true && (this.LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Type.Required.GetValueOrDefault() == true && this.Type.IsNullOrEmpty(), () => "Поле 'Тип': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Content.Required.GetValueOrDefault() == true && (this.Content?.Trim() ?? "") == "", () => "Поле 'Содержание': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Description.Required.GetValueOrDefault() == true && (this.Description?.Trim() ?? "") == "", () => "Поле 'Дополнительная информация': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.AcceptDeadline.Required.GetValueOrDefault() == true && this.AcceptDeadline.IsNullOrEmpty(), () => "Поле 'Срок принятия': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.ExecuteDeadline.Required.GetValueOrDefault() == true && this.ExecuteDeadline.IsNullOrEmpty(), () => "Поле 'Срок исполнения': значение не указано. Расположение: " + location);
            ApplicationError.ThrowIf(rules.Executor.Required.GetValueOrDefault() == true && this.ExecutorRef.IsNullOrEmpty(), () => "Поле 'Исполнитель': значение не указано. Расположение: " + location);
            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
        }

        public void ApplyRules()
        {
            if (this.Ref.IsNullOrEmpty()) this.Ref = DbId.New();
            if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
            if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
            if (Content != null && Content.Length > 1024) Content = Content.Substring(0, 1024);
            LabelThumbprint = Guard.CreateLabel(this);
            OnApplyRules.Delegate?.Invoke(this);
        }

        public void Store()
        {
            using (var transaction = Database.Current.EnterTransaction())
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

        public static void Store(IEnumerable<Assignment> records)
        {
            using (var transaction = Database.Current.EnterTransaction())
            {
                foreach (var record in records)
                {
                    record.ΞPreStore();
                    BeforeStore.Delegate?.Invoke(record);
                }
                Database.Merge(records);
                WriteLog(records);
                foreach (var record in records)
                {
                    AfterStore.Delegate?.Invoke(record);
                }
                transaction.Commit();
            }
            foreach (var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
        }

        private void ΞPreStore()
        {
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
            if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
            if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
            if (Content != null && Content.Length > 1024) Content = Content.Substring(0, 1024);
        }
        #endregion // Запись
        #region Сравнение
        public class Diff
        {
            private EntityDiff.Builder _Result = new EntityDiff.Builder();

            public EntityDiff Get(Assignment oldValue, Assignment newValue)
            {
                CompareAssignment(oldValue, newValue);
                return _Result.Build();
            }

            private bool CompareAssignment(Assignment left, Assignment right)
            {
                bool changed = false;
                if (left == null || right == null) return _Result.Set(Assignment.Metadata, left != right);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Ref"), left.Ref != right.Ref);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("FamilyRef"), left.FamilyRef != right.FamilyRef);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Presentation"), left.Presentation != right.Presentation);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Hidden"), left.Hidden != right.Hidden);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Ver"), left.Ver != right.Ver);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Killed"), left.Killed != right.Killed);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("LabelThumbprint"), left.LabelThumbprint != right.LabelThumbprint);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("_State"), left._State != right._State);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("LookupText"), left.LookupText != right.LookupText);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Type"), left.Type != right.Type);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Content"), left.Content != right.Content);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("Description"), left.Description != right.Description);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("AcceptDeadline"), left.AcceptDeadline != right.AcceptDeadline);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("ExecuteDeadline"), left.ExecuteDeadline != right.ExecuteDeadline);
                changed |= _Result.Set(Assignment.Metadata.Fields.GetGetter("ExecutorRef"), left.ExecutorRef != right.ExecutorRef);
                return changed;
            }

            private bool CompareAssignment(IReadOnlyList<Assignment> left, IReadOnlyList<Assignment> right)
            {
                bool changed = false;
                if (ReferenceEquals(left, right))
                    changed = false;
                else if (left == null || right == null)
                    changed = true;
                else if (left.Count != right.Count)
                    changed = true;
                else
                {
                    for (int i = 0; i < left.Count; i++)
                    {
                        if (CompareAssignment(left[i], right[i]))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
                return _Result.Set((ITableLike)Assignment.Metadata, changed);
            }
        }
        #endregion // Сравнение
        #region Удаление
        public static void Delete(Guid @ref)
        {
            Assignment old;
            using (Database.UseMarsClone())
                old = TryGet(@ref);
            Delete(@ref, () => old);
        }
        private static void Delete(Guid @ref, Func<Assignment> getOld)
        {
            using (var transaction = Database.Current.EnterTransaction())
            {
                BeforeDelete.Delegate?.Invoke(@ref, getOld);
                _Delete(@ref);
                AfterDelete.Delegate?.Invoke(@ref, getOld);
                transaction.Commit();
            }
        }
        private static void _Delete(Guid @ref)
        {
            LinqToDB.LinqExtensions.Delete(Table().Where(_ => _.Ref == @ref));
        }
        void IRefObject._Delete()
        {
            _Delete(this.Ref);
        }
        public void Delete()
        {
            Delete(Ref, () => this);
        }
        #endregion // Удаление
        #region Пометка на удаление
        public void Kill()
        {
            using (var transaction = Database.Current.EnterTransaction())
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
            using (var transaction = Database.Current.EnterTransaction())
            {
                BeforeRevive.Delegate?.Invoke(this);
                Killed = false;
                Write();
                AfterRevive.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }
        #endregion // Пометка на удаление
        #region Проведение
        /// <summary>
        /// Проведение документа
        /// </summary>
        public void Present()
        {
        }
        #endregion // Проведение
        #region Логирование
        public void WriteLog()
        {
            Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
        }
        public static void WriteLog(IEnumerable<Assignment> records)
        {
            Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Assignment.Metadata);
        }
        public void AddLog(Log logRecord)
        {
            Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
        }
        public Log AddLog(Action<Log> init)
        {
            return Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
        }
        public Log[] GetLog(string op = null)
        {
            return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
        }
        #endregion // Логирование
        #region Методы IRefObject
        Guid Ragtime.RefObject.IReferencable.TypeId { get { return this.GetMetadata().Id; } }

        public IEnumerable<object> GetTablePart(string name)
        {
            switch (name)
            {
                default:
                    throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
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

        #endregion // Методы IRefObject
        #region Прочее
        [Runtime.Init]
        static void ΞApiInitΞ()
        {
            Ragtime.Ref<Assignment>.Initialize();
            Array<Ref<Assignment>>.Initialize();
            OnDeserialized += e => e.LinkTableParts(true);
        }
        #endregion

        #region Deserialization

        public static EntityEventHandler<Assignment> OnDeserialized;
        #region DerializationMethod
        [OnDeserialized]
        void ΞOnDeserializedΞ(StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }
        #endregion
        #endregion
        #region Events
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> BeforeMakeNew = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.NewEventHandler<Guid, Assignment>> OnMakeNew = new Event<RefObject.NewEventHandler<Guid, Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> OnComplete = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<CalculationEventHandler<Assignment>> OnCalculate = new Event<CalculationEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.ValidateEventHandler<Assignment>> OnValidate = new Event<RefObject.ValidateEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> OnApplyRules = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> BeforeStore = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> AfterStore = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.DeleteEventHandler<Guid, Assignment>> BeforeDelete = new Event<RefObject.DeleteEventHandler<Guid, Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.DeleteEventHandler<Guid, Assignment>> AfterDelete = new Event<RefObject.DeleteEventHandler<Guid, Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> BeforeKill = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> AfterKill = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> BeforeRevive = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<EntityEventHandler<Assignment>> AfterRevive = new Event<EntityEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.TransitionEventHandler<Assignment>> OnTransition = new Event<RefObject.TransitionEventHandler<Assignment>>();
        /// <wiki>delegates</wiki>
        public static Event<RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<RefObject.StoreSlaveEventHandler<Guid>>();
        #endregion // Events
        #region Устаревшие и удаленные конструкции языка
        public static IQueryable<Assignment> PermittedRecords(bool withKilled)
        {
            return Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint, null);
        }

        public static IQueryable<Assignment> PermittedRecords()
        {
            return PermittedRecords(false);
        }

        #endregion
        #region Статическая модель и состояния
        #region Состояния
        public interface IMotions
        {
            Assignment Owner { get; }
            System.DateTimeOffset Moment { get; }
            System.Guid UserRef { get; }
            System.Guid TransitionRef { get; }
        }

        public void ExecuteTransition(string name, string comment = null, bool checkPermission = false, Func<Ragtime.Metadata.Transition, bool> checkTransition = null)
        {
            var stateModel = GetStateModel(this);
            var state = stateModel.GetState((int)_State);
            var transition = stateModel.GetTransition(name, true);
            var transitionInstance = new Ragtime.StateModel.TransitionInstance(transition);
            var targetState = transition.ToState;
            var transitionResult = new Ragtime.StateModel.TransitionResult(transition);

            stateModel.IsValidTransition(state, transition, true);
            if (checkTransition != null && !checkTransition(transition))
                return;

            using (var tr = Ragtime.Data.Database.Current.EnterTransaction())
            {
                var transitionImplementation = stateModel.GetBuiltInTransition(transition);
                if (transitionImplementation != null)
                {
                    var motions = new Motions(this, transitionInstance);
                    switch (transitionImplementation.Name)
                    {
                        case "Create":
                            break;
                        case "Accept":
                            break;
                        case "Reject":
                            break;
                        case "Execute":
                            break;
                        case "CancelCreate":
                            break;
                        case "CancelAccept":
                            break;
                        case "CancelExecute":
                            break;
                    }
                    motions.Write();
                }
                if (transition.IsUser)
                {
                }
                _State = (AssignmentState)targetState.Value;
                AddLog(Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, transitionImplementation, Ragtime.Security.User.Current.Ref, comment));
                Write();
                if (transitionImplementation != null)
                {
                    switch (transitionImplementation.Name)
                    {
                        case "Create":
                            break;
                        case "Accept":
                            break;
                        case "Reject":
                            break;
                        case "Execute":
                            break;
                        case "CancelCreate":
                            break;
                        case "CancelAccept":
                            break;
                        case "CancelExecute":
                            break;
                    }
                }
                if (transitionResult.Success == false)
                    throw new Ragtime.StateModel.TransitionFailedException(transitionResult.ErrorMessage, transition);
                OnTransition.Delegate?.Invoke(this, transition);
                tr.Commit();
            }
        }

        public void ProcessFailedTransition(Ragtime.StateModel.TransitionFailedException error)
        {
            var process = true;
            if (process)
                throw error;
        }

        int Ragtime.StateModel.IHasStateModel._State
        {
            get { return (int)_State; }
            set { _State = (AssignmentState)value; }
        }

        Ragtime.Metadata.StateModel IHasStateModel.GetStateModel()
        {
            return GetStateModel(this);
        }
        public AssignmentState State()
        {
            return _State & (AssignmentState)255;
        }
        public bool IsDraft
        {
            get
            {
                return GetStateModel().GetState((int)_State, false)?.Draft == true;
            }
        }
        public string StateCaption
        {
            get
            {
                return GetStateModel().States.Get((int)_State).Ui.Caption;
            }
        }

        public static Ragtime.Metadata.StateModel GetStateModel()
        {
            return GetStateModel(null);
        }

        public static Metadata.StateModel GetStateModel(Assignment entity)
        {
            var value = StateModel.Metadata.Extend(Assignment.Metadata.Id, Assignment.Metadata.StateModel);
            if (entity != null)
            {
            }
            return value;
        }

        public bool CheckState(AssignmentState state, bool strict = true, bool throwException = true)
        {
            return RefObject.Data.CheckState(this, (int)state, strict, throwException);
        }
        public void ExecuteCreateTransition() => ExecuteTransition("Create");
        public void ExecuteAcceptTransition() => ExecuteTransition("Accept");
        public void ExecuteRejectTransition() => ExecuteTransition("Reject");
        public void ExecuteExecuteTransition() => ExecuteTransition("Execute");
        public void ExecuteCancelCreateTransition() => ExecuteTransition("CancelCreate");
        public void ExecuteCancelAcceptTransition() => ExecuteTransition("CancelAccept");
        public void ExecuteCancelExecuteTransition() => ExecuteTransition("CancelExecute");

        [InitAttribute]
        public static void ΞStateModelInitΞ()
        {
            Ragtime.Array<AssignmentState>.Initialize();
            // Свойство "State"
            LinqToDB.Linq.Expressions.MapMember<Assignment>(_ => _.State(), (System.Linq.Expressions.Expression<Func<Assignment, int>>)(r => (int)r._State & 255));
            // Пометка на удаление
            BeforeKill += e => { ApplicationError.ThrowIf(!Assignment.Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии 'Черновик'"); };
            // Отмена удаления
            BeforeRevive += e => { e._State = AssignmentState.Draft; };
            // Генератор первоначального состояния новой записи
            OnMakeNew += (e, sourceRef) => { e._State = AssignmentState.Draft; };
            Ragtime.Presentation.Service.RegisterProvider(new Guid("411ed5aa-546e-47bd-0b7e-17b39202cae9"), Ragtime.Enum.Presentation.Provider);
            Ragtime.Presentation.Service.RegisterProvider(new Guid("7d97389f-77c8-ad38-70e3-70abc783521d"), Ragtime.Enum.Presentation.Provider);
        }

        [InitContent]
        public static void ΞStateModelInitContentΞ()
        {
            using (Database.Use("Main", false, false, DbFlags.None))
            {
                Ragtime.Enum.Record.Update(GetStateModel().StateEnum);
                Ragtime.Enum.Record.Update(GetStateModel().TransitionEnum);
            }
        }
        #endregion // Состояния
        #region Перезапись движений
        public static void _Repost(Guid @ref, bool ignoreTotals) => new Reposter(@ref, ignoreTotals).Run();

        private class Reposter : Ragtime.RefObject.ReposterBase<Assignment, Motions>
        {
            private bool _IgnoreTotals;

            public Reposter(Guid @ref, bool ignoreTotals)
                : base(@ref)
            {
                _IgnoreTotals = ignoreTotals;
            }
            protected override Motions DoMotion(Assignment instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written)
            {
                var stateModel = GetStateModel(instance);
                var transition = new Ragtime.StateModel.TransitionInstance(stateModel.GetTransition(transitionName, false));
                var motions = new Motions(instance, moment, userRef, transition, written);
                switch (transitionName)
                {
                    case "Create":
                        break;
                    case "Accept":
                        break;
                    case "Reject":
                        break;
                    case "Execute":
                        break;
                    case "CancelCreate":
                        break;
                    case "CancelAccept":
                        break;
                    case "CancelExecute":
                        break;
                }
                return motions;
            }

            protected override void Write(IEnumerable<Motions> motions)
            {
            }
        }

        private class Motions : IMotions
        {
            public Motions(Assignment owner, Ragtime.StateModel.TransitionInstance transition)
            {
                Transition = transition;
                Owner = owner;
                Moment = Ragtime.DataService.Context.GetMoment();
                UserRef = Ragtime.Security.User.Current.Ref;
            }

            public Motions(Assignment instance, DateTimeOffset moment, Guid userRef, Ragtime.StateModel.TransitionInstance transition, IEnumerable<Motions> written)
            {
                Owner = instance;
                Moment = moment;
                UserRef = userRef;
                Transition = transition;
            }

            public Assignment Owner { get; set; }

            public System.DateTimeOffset Moment { get; set; }

            public System.Guid UserRef { get; set; }

            public Ragtime.StateModel.TransitionInstance Transition { get; set; }

            public System.Guid TransitionRef
            {
                get { return Transition.TransitionRef; }
            }

            public void Write()
            {
            }
        }
        public static IEnumerable<DbService.Job> _GetRecalcTotalsJobs()
        {
            yield break;
        }
        #endregion // Перезапись движений
        #endregion // Статическая модель и состояния
        #region FullTextLookup
        bool IRefObject.IsFolder { get { return false; } set { } }

        public void GenerateLookupText()
        {
            var textBuilder = new FullTextBuilder();
            textBuilder.Add(Presentation, false);
            LookupText = textBuilder.Build();
        }

        [InitAttribute]
        public static void ΞFullTextLookupInitΞ()
        {
            // поколение
            OnMakeNew.Add((e, sourceRef) => { e.LookupText = null; }, "FullText", "Presentation");
            // вычисление
            OnComplete.Add(e => { e.GenerateLookupText(); }, "FullText", "Presentation");
        }
        #endregion // FullTextLookup
        #region Traits
        private RefObject.Traits ΞTraits;

        public T GetTrait<T>(bool create = false)
            where T : ITrait
        {
            return ΞTraits.Get<T>(this, create);
        }

        public IEnumerable<ITrait> GetTraits()
        {
            return ΞTraits.GetActive(this);
        }

        public void SetTrait<T>(T value)
            where T : ITrait
        {
            ΞTraits.Set(this, value);
        }

        public void RemoveTrait<T>()
        {
            ΞTraits.Remove<T>();
        }

        ref Traits IRefObject.Traits
        {
            get { return ref ΞTraits; }
        }
        public static void OnQueryTrait<T>(Func<Assignment, T> handler)
            where T : ITrait
        {
            Traits.SetQueryTraitHandle(typeof(Assignment), typeof(T), a => handler(a as Assignment));
        }

        [Runtime.Init]
        public static void ΞTraitsInitΞ()
        {
            var myType = typeof(Assignment);
            if (!Ragtime.RefObject.Trait.Exists(myType))
                return;
            BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
            OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
            OnComplete += owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
            OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
            OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
            OnApplyRules += owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
            BeforeStore += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
            AfterStore += owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
            BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(myType, ownerRef, getOld);
            AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(myType, ownerRef, getOld);
            BeforeKill += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
            AfterKill += owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
            BeforeRevive += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
            AfterRevive += owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
        }
        #endregion // Traits
        #region Slaves
        public static IEnumerable<RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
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

        [Runtime.Init]
        private static void ΞSlavesInitΞ()
        {
            AfterStore.Add(e => { if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref); });
            AfterDelete.Add((@ref, getOld) => { Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Assignment>(Metadata.Id, @ref); });
            // Пометка на удаление подчиненных объектов одновременно с владельцем
            AfterKill.Add(e => { Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Assignment>(Metadata.Id, e.Ref); e.ΞSlaves = null; e.SetHasValue(1, false); });
            // Восстановление подчиненных объектов одновременно с владельцем
            AfterRevive.Add(e => { Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Assignment>(Metadata.Id, e.Ref); e.ΞSlaves = null; e.SetHasValue(1, false); });
            BeforeMakeNew.Add(e => { e.Slaves = e.Slaves; });
            OnMakeNew.Add((e, sourceRef) => { foreach (var slave in e.Slaves) { slave.MakeNew(); } });
        }
        #endregion
        #region Import/Export
        IMetadataObject IExportable.Metadata { get { return Metadata; } }
        string IExportable.GetKey() { return $"{Metadata.FullName}[{this.Ref}]"; }
        string IExportable.Title { get { return Metadata.Ui.Caption + " - " + this.Presentation; } }
        void IExportable.Validate() { RefObject.ImportExport.CodeHelper.ExportValidate(this); }
        IEnumerable<IExportable> IExportable.GetSlaves() { return Slaves.Cast<IExportable>(); }

        string IImportable.GetKey() { return $"{Metadata.FullName}[{this.Ref}]"; }
        string IImportable.Title { get { return Metadata.Ui.Caption + " - " + this.Presentation; } }
        bool IImportable.Prepare(JObject data) { return RefObject.ImportExport.CodeHelper.ImportPrepare(this, data); }
        void IImportable.Write() { this.Write(); }
        void IImportable.Delete(JObject data) { RefObject.ImportExport.CodeHelper.ImportDelete(this, data); }
        #endregion Import/Export
    }
}
