using System;
using LinqToDB.Mapping;
using Ragtime.ViewModel;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.ImportExport;
using Ragtime.TableViewer;
using Ragtime.Calculation;
using Ragtime.Client;
using Guard = Ragtime.Security.SelfGuard;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Specialized;
using System.Collections.Generic;
using LinqToDB;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Ragtime.Security
{
  [System.CodeDom.Compiler.GeneratedCode("Ragtime", @"0")]
  [MetadataLocation("Ragtime", "Ragtime.Security.Role", "Ragtime.Security.Role", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\User\Role.metadata")]
  [MetadataAttribute("H4sIAAAAAAAACo1U224TMRD9FcvPzebSXKUkVUnTEglBlaXPldn1Roa9RF4vSnhqqRAPgPIILwg+oYoaCG0uv+D9En6BsTcbmqaivKzs45kzM2dm9vfNsr438Fz0mvKQBX4D540cRtS3Apv5vQaOhJOp4r1mvUudZy9eUkugjt3AhWq5cvBov5ipFXbbmWJpt5rZL1XymVqpUK6Ui/lqq1bG6CnxaNgnFm3gLukJ5lHDpFbEmRgmj4AHLsXN+kFgNeV3uZA38cd6Vt3qpgg46dHULvE/Tf1PtSPKgt0KQUcR4fZ2JDi4jn7T5icMtUhf6FrTiDiFjt2IEzd9kFOMOpYydAhySCYKQSRNcsioa68yO+Y0pL4gyh+j58M+YKHgoB5GqxoMk70BtFAqYQS1Af+3+ExO5FV8Hr+Vl3IMsSZyLqdyskWvvv9N+0XO4hFG3cilodFx2l5fDBu4zXnAt4gPI9d9mDyfKxTXSWtR5vCdIMhVh7qbbSBo+G/GYi6XSxk/Q/EzOQERrpXYd8haQX9oBhG31jkeRczWvoYZeR7hUBzMJQIxdbt2UHyOgGoBhAsN/gJEAXIppxoYQ8S5vETySh/gqKpQjF0KhK/CREVoB2SF5E9t8T7tDpJjJJeaSJn8iC906oDrKzT0At0TDjzlDCQDX6A9k+P4A9whs0X8Dq7KZBVAznYQoMlYwGSmao/1vIDiqlY1MPN4pDIEyxEMPrMN3WsDoxNmPGa2TWFqBY/oLfVFwCnsh0PcMNmc21qbgnBhWpzSB4bYIwMd5O8SfdUKrdKFykDzT/I6qWsjnycsFPesDwuSH0ISlflgs8GvdmWq+zkFWaBozdHxbTrY2BHNCv1LbmCSXf+zmn8A0EDV1ugEAAA=", true)]
  [MetadataItemAttribute(typeof(Role), "2867dba4-923e-4538-a571-952676418c96", "")]
  [Table(Name = "Ragtime_Security_Role", IsColumnAttributeRequired = true)]
  public partial class Role : IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, IExportable, IImportable
  {
    //===================================================
    //                   Начало записи
    //===================================================
    #region Данные записи

    //===================================================
    //                   Служебные данные записи
    //===================================================
    private Guid ΞRef;
    private Guid ΞFamilyRef;
    private string ΞPresentation;
    private Boolean ΞHidden;
    private List<Ragtime.Log> ΞLog;
    private List<IRefObject> ΞSlaves;
    private Guid ΞVer;
    private Boolean ΞKilled;
    private Guid ΞLabelThumbprint;
    
    private string ΞLookupText;

    /// <summary> 
    /// Имя
    /// </summary>
    
    private string ΞName;
    /// <summary> 
    /// Полное имя
    /// </summary>
    
    private string ΞFullName;
    /// <summary> 
    /// Заметки
    /// </summary>
    
    private string ΞNotes;
    /// <summary> 
    /// Скопировать из записи
    /// </summary>
    /// <remarks>
    /// Если указана ссылка на запись, будет скопирована вся конфигурация прав доступа.
    /// </remarks>
    
    private Guid ΞCopySource;
    /// <summary> 
    /// Начальный экран
    /// </summary>
    
    private string ΞStartScreen;
    /// <summary> 
    /// Приоритет
    /// </summary>
    
    private Int32 ΞPriority;
    #endregion
    //===================================================
    //                    Конец записи
    //===================================================


    public static EntityEventHandler<Role> OnDeserialized;

    private Traits ΞTraits;


    ///<summary>Получить доступные для редактирования роли</summary>
    [UiAttribute]
    public static Role[] GetEditableRoles ()
    {
      var records = Records(false);
      return Guard.Permitted(records, @_ => @_.LabelThumbprint, new UpdateAction()).ToArray();
    }

    /// <summary>
    /// Пытается найти роль по указанному имени
    /// </summary>
    /// <param name="name">Имя роли</param>
    /// <returns>null - если записи с таким именем не найдено</returns>
    public static Role TryGet (string name)
    {
      if (name.IsNullOrEmpty()) return null;
      return Records().FirstOrDefault(@_ => @_.Name == name);
    }
     
    /// <summary> 
    /// Посмотреть пользователей
    /// </summary>
    public IQueryable<User> GetUsers ()
    {
      var refs = GetUserRefs();
      return User.Records(true).Where(@_ => refs.Contains(@_.Ref));
    }

    //===================================================
    //             Метаданные и поля записи
    //===================================================
    public static Ragtime.Metadata.RefObject Metadata => Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Role), true);
    public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

    /// <summary> 
    /// Ref
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Ref", DataType=LinqToDB.DataType.Guid, CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
    [ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
    public Guid Ref
    {
      get { return ΞRef; }
      set { ΞRef = value;
        DoAfterChangeRef(value);
      }
    }
    private void DoAfterChangeRef (Guid value)
    {
        LinkTableParts(false);
      
    }
    /// <summary>
    /// Метаданные поля «Ref» записи Role
    /// </summary>
    public static Field RefMetadata => Metadata.Fields.Get("Ref");




    /// <summary> 
    /// Family Ref
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "FamilyRef", DataType=LinqToDB.DataType.Guid, CanBeNull = false)]
    [ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
    public Guid FamilyRef
    {
      get { return ΞFamilyRef; }
      set { ΞFamilyRef = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «FamilyRef» записи Role
    /// </summary>
    public static Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");



    /// <summary> 
    /// Заголовок
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Presentation", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
    public string Presentation
    {
      get { return ΞPresentation; }
      set { ΞPresentation = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Presentation» записи Role
    /// </summary>
    public static Field PresentationMetadata => Metadata.Fields.Get("Presentation");


        


    /// <summary> 
    /// Признак скрытой записи
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Hidden", DataType=LinqToDB.DataType.Boolean, CanBeNull = false)]
    [ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
    public Boolean Hidden
    {
      get { return ΞHidden; }
      set { ΞHidden = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Hidden» записи Role
    /// </summary>
    public static Field HiddenMetadata => Metadata.Fields.Get("Hidden");


        


    /// <summary> 
    /// Лог
    /// </summary>
    
    public List<Ragtime.Log> Log
    {
      get
      {
        if (GetHasValue(0)) return ΞLog;
        SetHasValue(0);
        return ΞLog;
      }
      set { ΞLog = value;
        SetHasValue(0);
      }
    }
    
    /// <summary>
    /// Метаданные поля «Log» записи Role
    /// </summary>
    public static Field LogMetadata => Metadata.Fields.Get("Log");


        

    /// <summary> 
    /// Подчиненные записи
    /// </summary>
    
    public List<IRefObject> Slaves
    {
      get
      {
        if (GetHasValue(1)) return ΞSlaves;
        DoLoadSlaves(ref ΞSlaves);
        SetHasValue(1);
        return ΞSlaves;
      }
      set { ΞSlaves = value;
        SetHasValue(1);
      }
    }
    private void DoLoadSlaves (ref List<IRefObject> value) 
    {
      value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();

    }
    /// <summary>
    /// Метаданные поля «Slaves» записи Role
    /// </summary>
    public static Field SlavesMetadata => Metadata.Fields.Get("Slaves");


        


    /// <summary> 
    /// Версия
    /// </summary>
    /// <remarks>
    /// Любое изменение записи изменяет Ver.
    /// </remarks>
    [LinqToDB.Mapping.Column(Name = "Ver", DataType=LinqToDB.DataType.Guid, CanBeNull = false)]
    [ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
    public Guid Ver
    {
      get { return ΞVer; }
      set { ΞVer = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Ver» записи Role
    /// </summary>
    public static Field VerMetadata => Metadata.Fields.Get("Ver");


        


    /// <summary> 
    /// Удалено
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Killed", DataType=LinqToDB.DataType.Boolean, CanBeNull = false)]
    [ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
    public Boolean Killed
    {
      get { return ΞKilled; }
      set { ΞKilled = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Killed» записи Role
    /// </summary>
    public static Field KilledMetadata => Metadata.Fields.Get("Killed");


        


    /// <summary> 
    /// Отпечаток ярлыка безопасности
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "LabelThumbprint", DataType=LinqToDB.DataType.Guid, CanBeNull = false)]
    [ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
    public Guid LabelThumbprint
    {
      get { return ΞLabelThumbprint; }
      set { ΞLabelThumbprint = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «LabelThumbprint» записи Role
    /// </summary>
    public static Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint");





    /// <summary>
    /// Текст полнотекстового поиска
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "LookupText", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Null = true, Length = 1000)]
    public string LookupText
    {
      get { return ΞLookupText; }
      set { ΞLookupText = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «LookupText» записи Role
    /// </summary>
    public static Field LookupTextMetadata => Metadata.Fields.Get("LookupText");


        


    /// <summary> 
    /// Имя
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Name", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 255, Null = true)]
    public string Name
    {
      get { return ΞName; }
      set { ΞName = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Name» записи Role
    /// </summary>
    public static Field NameMetadata => Metadata.Fields.Get("Name");


        


    /// <summary> 
    /// Полное имя
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "FullName", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "FullName", DataType = DataType.NVarChar, Length = 1024, Null = true)]
    public string FullName
    {
      get { return ΞFullName; }
      set { ΞFullName = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «FullName» записи Role
    /// </summary>
    public static Field FullNameMetadata => Metadata.Fields.Get("FullName");


        


    /// <summary> 
    /// Заметки
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Notes", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "Notes", DataType = DataType.NVarChar, Length = 4000, Null = true)]
    public string Notes
    {
      get { return ΞNotes; }
      set { ΞNotes = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Notes» записи Role
    /// </summary>
    public static Field NotesMetadata => Metadata.Fields.Get("Notes");



        


    /// <summary> 
    /// Copy Source
    /// </summary>
    /// <remarks>
    /// Если указана ссылка на запись, будет скопирована вся конфигурация прав доступа.
    /// </remarks>
    public Guid CopySource
    {
      get
      {
        if (GetHasValue(2)) return ΞCopySource;
        SetHasValue(2);
        return ΞCopySource;
      }
      set { ΞCopySource = value;
        SetHasValue(2);
      }
    }
    

    /// <summary>
    /// Метаданные поля «CopySource» записи Role
    /// </summary>
    public static Field CopySourceMetadata => Metadata.Fields.Get("CopySource");


    

    /// <summary> 
    /// Начальный экран
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "StartScreen", DataType=LinqToDB.DataType.NVarChar, CanBeNull = true)]
    [ColumnDeclaration(Name = "StartScreen", DataType = DataType.NVarChar, Length = int.MaxValue, Null = true)]
    public string StartScreen
    {
      get { return ΞStartScreen; }
      set { ΞStartScreen = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «StartScreen» записи Role
    /// </summary>
    public static Field StartScreenMetadata => Metadata.Fields.Get("StartScreen");


    

    /// <summary> 
    /// Приоритет
    /// </summary>
    [LinqToDB.Mapping.Column(Name = "Priority", DataType=LinqToDB.DataType.Int32, CanBeNull = false)]
    [ColumnDeclaration(Name = "Priority", DataType = DataType.Int32)]
    public Int32 Priority
    {
      get { return ΞPriority; }
      set { ΞPriority = value;
      }
    }
    

    /// <summary>
    /// Метаданные поля «Priority» записи Role
    /// </summary>
    public static Field PriorityMetadata => Metadata.Fields.Get("Priority");


    

    private BitVector32 ΞHasValue = new BitVector32();
    private bool GetHasValue (int flag) => ΞHasValue[1 << flag];
    private void SetHasValue (int flag, bool value = true) => ΞHasValue[1 << flag] = value;
    public static ITable<Role> Table()
      => Database.GetTable<Role>();
    public static ITable<T> Table<T>() where T : Role
      => Database.GetTable<T>();
    public static ITable<Role> Table(bool withCalculatedFields)
      => Database.GetTable<Role>();
    public static IQueryable<Role> ApplyParameters (IQueryable<Role> data, Parameters parameters)
    {
      parameters.Complete();
      parameters.Validate();
      data = data.Where(parameters.GetFilter<Role>());
      if (!parameters.WithKilled) data = data.Where(@_ => !@_.Killed);
      return data;
    }

    /// <summary>
    /// Все записи с учетом признаков удаления и скрытия.
    /// </summary>
    /// <param name="withKilled">Показать удаленные записи</param>
    /// <param name="withHidden">Показать скрытые записи</param>
    public static IQueryable<Role> Records (bool withKilled, bool withHidden)
    {
      IQueryable<Role> records = Table(true);
      if (!withKilled) records = records.Where(@_ => !@_.Killed);
      if (!withHidden) records = records.Where(@_ => !@_.Hidden);
      return records;
    }
    public static IQueryable<Role> Records () => Records(false, false);
    public static IQueryable<Role> Records (bool withKilled) => Records(withKilled, false);

    #region ️️Ограничения прав доступа

    public static RuleSet GetRuleSet(object _entity)
    {
      var _role = _entity as Role;
      var ruleSet = new RuleSet();
      if (_role != null)
      {
        foreach (var _trait in _role.ΞTraits.GetActive(_role))
          ruleSet.Traits[_trait.TypeId] = _trait.GetRuleSet();
      }
      
      ruleSet.TurnRecommendedIntoRequired();


      if (_role?.Killed == true)
        ruleSet.ReadOnly();

      return ruleSet;
    }

    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Описывает ограничения прав на редактирование для полей записи Role
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", @"0")]
    public class RuleSet : IRuleSet
    {
      public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [JsonIgnore]
      public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [JsonIgnore]
      public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [JsonIgnore]
      public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
      public FieldState FullName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Notes = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState CopySource = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState StartScreen = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Priority = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();
      public void ForEach (Action<FieldState> action)
      {
        if (action == null) return;
        action(Ref);
        action(FamilyRef);
        action(Presentation);
        action(Hidden);
        action(Log);
        action(Ver);
        action(Killed);
        action(Name);
        action(FullName);
        action(Notes);
        action(CopySource);
        action(StartScreen);
        action(Priority);
        foreach (var _trait in Traits.Values) _trait.ForEach(action);
      }

      /// <summary>Сделать поля редактируемыми только для чтения</summary>
      public void ReadOnly () => ForEach(a => a.ReadOnly = true);
      public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
    }

    #endregion

    //===================================================
    //             Конструкторы объектов Ragtime
    //===================================================
    #region Конструкторы объектов Ragtime

    /// <summary>
    /// При создании записи выполняется в самом начале.
    /// </summary>
    public static Event<EntityEventHandler<Role>> BeforeMakeNew = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// При создании новой записи.
    /// </summary>
    public static Event<NewEventHandler<Guid, Role>> OnMakeNew = new Event<NewEventHandler<Guid, Role>>();
    /// <summary>
    /// При подготовке записи к сохранению в базу приложения.
    /// </summary>
    public static Event<EntityEventHandler<Role>> OnComplete = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// При подготовке расчета данных до того, как они будут рассчитаны.
    /// </summary>
    public static Event<CalculationEventHandler<Role>> OnCalculate = new Event<CalculationEventHandler<Role>>();
    /// <summary>
    /// При проверке корректности записи перед сохранением.
    /// </summary>
    public static Event<ValidateEventHandler<Role>> OnValidate = new Event<ValidateEventHandler<Role>>();
    /// <summary>
    /// При применении правил к записи.
    /// </summary>
    public static Event<EntityEventHandler<Role>> OnApplyRules = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// Перед записью в базу приложения.
    /// </summary>
    public static Event<EntityEventHandler<Role>> BeforeStore = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// После записи в базу приложения.
    /// </summary>
    public static Event<EntityEventHandler<Role>> AfterStore = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// Перед удалением записи в хранилище приложения.
    /// </summary>
    public static Event<DeleteEventHandler<Guid, Role>> BeforeDelete = new Event<DeleteEventHandler<Guid, Role>>();
    /// <summary>
    /// После удаления записи из хранилища приложения.
    /// </summary>
    public static Event<DeleteEventHandler<Guid, Role>> AfterDelete = new Event<DeleteEventHandler<Guid, Role>>();
    /// <summary>
    /// Перед выполнением общих обработчиков удаления записи.
    /// </summary>
    public static Event<EntityEventHandler<Role>> BeforeKill = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// После выполнения общих обработчиков удаления записи.
    /// </summary>
    public static Event<EntityEventHandler<Role>> AfterKill = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// Перед выполнением общих обработчиков восстановления записи.
    /// </summary>
    public static Event<EntityEventHandler<Role>> BeforeRevive = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// После выполнения общих обработчиков восстановления записи.
    /// </summary>
    public static Event<EntityEventHandler<Role>> AfterRevive = new Event<EntityEventHandler<Role>>();
    /// <summary>
    /// После записи подчиненной записи.
    /// </summary>
    public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

    /// <summary>
    /// Превратить этот экземпляр в новую запись на основе текущей.
    /// </summary>
    public void MakeNew ()
    {
      BeforeMakeNew.Delegate?.Invoke(this);
      var sourceRef = Ref;
      Ref = Guid.Empty;
      FamilyRef = Guid.Empty;
      Killed = false;
      OnMakeNew.Delegate?.Invoke(this, sourceRef);
      DoMakeNew(sourceRef);
    }

    private void DoMakeNew (Guid sourceRef)
    {
      CopySource = sourceRef;
    }
    #endregion


    #region Инициализация методов
    /// <summary>
    /// Сформировать заголовок записи.
    /// </summary>
    public void GeneratePresentation ()
    {
      Presentation = null;
      if (Presentation == null || Presentation == "") Presentation = Name ?? "";
    }

    /// <summary>
    /// Получить заголовок записи по ссылке.
    /// </summary>
    public static string PresentationOf (Guid @ref, string defaultValue = "(неизвестно)")
      => Ragtime.Presentation.Service.Get(Guid.Parse("2867DBA4-923E-4538-A571-952676418C96"), @ref, null) ?? defaultValue;

    [Ragtime.Runtime.InitAttribute]
    static void ΞPresentationInitΞ()
    {
      var typeId = Guid.Parse("2867DBA4-923E-4538-A571-952676418C96");

      OnMakeNew.Add(
        (Role e, Guid sourceRef) => e.Presentation = null,
        "Presentation",
        "Numerator");
      OnComplete.Add(e => e.GeneratePresentation(),
        "Presentation",
        "Numerator");
      Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
      AfterStore.Add(e => Ragtime.RefObject.Record.Update(e),
        "Presentation",
        "Numerator");
      AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref),
        "Presentation",
        "Numerator");
    }
    #endregion

    #region Методы сущности

    /// <summary>
    ///  Получить существующую запись
    /// </summary>
    public static Role Get(Guid @ref, bool withTableParts = false)
    {
      var result = TryGet(@ref, withTableParts);
      OperationError.ThrowIf(result == null, "C549B6378222.Role", $"Role не найден.Ref={@ref}");
      return result;
    }

    /// <summary>
    /// Загрузить запись по Ref.
    /// </summary>
    /// <param name="ref">Ссылка на запись</param>
    /// <param name="withTableParts">Нужно ли читать табличные части.</param>
    /// <returns>Загруженная запись или null, если записи в базе нет</returns>
    public static Role TryGet(Guid @ref, bool withTableParts = false)
    {
      Role result = Records(true, true).Where(@_ => @_.Ref == @ref).FirstOrDefault();
      if (result != null & withTableParts)
        result.LoadTableParts();
      return result;
    }

    /// <summary>
    /// Записать этот экземпляр.
    /// </summary>
    public void Write()
    {
      using (var _transaction = Database.Current.EnterTransaction())
      {
        Complete();
        Calculate(null);
        Validate();
        Store();
        _transaction.Commit();
      }
    }

    public static void Write (IEnumerable<Role> records)
    {
      using (var _transaction = Database.Current.EnterTransaction())
      {
        foreach (var _record in records)
        {
          _record.Complete();
          _record.Calculate(null);
          _record.Validate();
        }

        Store(records);
        _transaction.Commit();
      }
    }

  
    /// <summary>
    /// Завершить экземпляр перед записью и дополнить его недостающими данными.
    /// Рассчитанные поля перезаписываются независимо от того, пустые они или нет.
    /// </summary>
    public void Complete()
    {

      Ver = Guid.NewGuid();
      OnComplete.Delegate?.Invoke(this);
      DoComplete();
      ApplyRules();
      if (FamilyRef.IsNullOrEmpty())
        FamilyRef = Ref;
     
    }

    private void DoComplete() 
    {
      if (FullName.IsNullOrEmpty())
        FullName = Name;
    }
    /// <summary>
    /// Рассчитывает поля на этой записи.
    /// </summary>
    /// <param name="sources">
    /// Перечисляет поля, которые изменились.
    /// </param>
    /// <returns>Список полей, которые были вычислены.</returns>
    public IEnumerable<string> Calculate (IEnumerable<string> sources = null)
    {
      var result = new HashSet<string>();
      Action<IEnumerable<string>> _result = value =>
      {
        foreach(var _item in value)
        {
          result.Add(_item);
        }
      };
      OnCalculate.Delegate?.Invoke(this, sources, _result);
      return result;
    }


    /// <summary>
    /// Проверить корректность этого экземпляра.
    /// </summary>
    public void Validate ()
    {
      Role old = null;
      Func<Role> getOld = () => {
        if (old == null && Ref != Guid.Empty) using (Database.UseMarsClone())
        {
          old = Role.TryGet(Ref);
        }
        return old;
      };
      EntityDiff diff = null;
      Func<EntityDiff> getDiff = () =>
      {
        if (diff == null) diff = new Diff().Get(getOld(), this);
        return diff;
      };
      var ruleSet = GetRuleSet(this);
      string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

      ApplicationError.ThrowIf(
        (ruleSet.Ref.Required == true) && Ref.IsNullOrEmpty(),
        () => "Поле 'Ссылка': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.FamilyRef.Required == true) && FamilyRef.IsNullOrEmpty(),
        () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Presentation.Required == true) && ((Presentation == null ? "": Presentation).Trim() == ""),
        () => "Поле 'Заголовок': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Hidden.Required == true) && Hidden.IsNullOrEmpty(),
        () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Ver.Required == true) && Ver.IsNullOrEmpty(),
        () => "Поле 'Ver': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Killed.Required == true) && Killed.IsNullOrEmpty(),
        () => "Поле 'Удалено': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.LabelThumbprint.Required == true) && LabelThumbprint.IsNullOrEmpty(),
        () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.LookupText.Required == true) && ((LookupText == null ? "": LookupText).Trim() == ""),
        () => "Поле 'LookupText': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Name.Required == true) && ((Name == null ? "": Name).Trim() == ""),
        () => "Поле 'Имя': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.FullName.Required == true) && ((FullName == null ? "": FullName).Trim() == ""),
        () => "Поле 'Полное имя': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Notes.Required == true) && ((Notes == null ? "": Notes).Trim() == ""),
        () => "Поле 'Заметки': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.StartScreen.Required == true) && ((StartScreen == null ? "": StartScreen).Trim() == ""),
        () => "Поле 'Начальный экран': значение не указано. Расположение: " + location);

      ApplicationError.ThrowIf(
        (ruleSet.Priority.Required == true) && Priority.IsNullOrEmpty(),
        () => "Поле 'Приоритет': значение не указано. Расположение: " + location);

      OnValidate.Delegate?.Invoke(this, getOld, getDiff);
      DoValidate(getOld, getDiff);
    }
    
    private void DoValidate (Func<Role> getOld, Func<EntityDiff> getDiff) 
    {
      var nameExists = Records().Any(@_ => @_.Ref != Ref && @_.Name==Name);
      ApplicationError.ThrowIf(nameExists, "Имя роли неуникально");
    }   

    #region Рассчет полей и проверка корректности этого экземпляра для внутреннего использования
    /// <summary>
    /// Применяет правила к записи: ссылку, ограничения длины и ярлык безопасности.
    /// </summary>
    public void ApplyRules ()
    {
      if (Ref.IsNullOrEmpty()) Ref = DbId.New();
      if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
      LabelThumbprint = Guard.CreateLabel(this);
      OnApplyRules.Delegate?.Invoke(this);
    }
    #endregion

    /// <summary>
    /// записать этот экземпляр
    /// </summary>
    public void Store ()
    {
      using (var _transaction = Database.Current.EnterTransaction())
      {
        ΞPreStore();
          BeforeStore.Delegate?.Invoke(this);
        Database.InsertOrReplace(this);
        WriteLog();
        AfterStore.Delegate?.Invoke(this);
        DoAfterStore();
        _transaction.Commit();
      }
      Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
    }

    private void DoAfterStore()
    {
      if (CopySource != Guid.Empty)
      {
        Permission.CopyAllFrom(CopySource, Ref);
        CopySource = Guid.Empty;
      }
    }

    /// <summary>Записать записи в базу</summary>
    /// <param name="records">Какие записи нужно положить в базу</param>
    public static void Store (IEnumerable<Role> records)
    {
      using (var _transaction = Database.Current.EnterTransaction())
      {
        foreach (var _record in records)
        {
          _record.ΞPreStore();
          BeforeStore.Delegate?.Invoke(_record);
        }
        Database.Merge(records);
        WriteLog(records);
        foreach (var r in records)
        {
          AfterStore.Delegate?.Invoke(r);
          r.DoAfterStore();
        }
        _transaction.Commit();
      }
      foreach (var r in records)
        Ragtime.RefObject.Signal.Notify(Metadata.Id, r.FamilyRef, r.Ver);
    }

    private void ΞPreStore()
    {
      string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

      if (Presentation != null && Presentation.Length > 255)
        Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000)
        LookupText = LookupText.Substring(0, 1000);

      ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Имя' слишком длинное. Расположение: " + location);
      ApplicationError.ThrowIf(FullName != null && FullName.Length > 1024, () => "Поле 'Полное имя' слишком длинное. Расположение: " + location);
      ApplicationError.ThrowIf(Notes != null && Notes.Length > 4000, () => "Поле 'Заметки' слишком длинное. Расположение: " + location);
    }
   
    /// <summary>
    /// Удалить запись и связанные данные, которые не могут существовать без этой записи.
    /// </summary>
    public static void Delete (Guid @ref)
    {
      Role old;
      using (Ragtime.Data.Database.UseMarsClone())
      {
        old = TryGet(@ref);
      }
      Delete(@ref, () => old);
    }
    /// <summary>
    /// Удалить запись и связанные данные, которые не могут существовать без этой записи.
    /// </summary>
    static void Delete (Guid @ref, Func<Role> getOld)
    {
      using (var _transaction = Database.Current.EnterTransaction())
      {
        BeforeDelete.Delegate?.Invoke(@ref, getOld);
        _Delete(@ref);
        AfterDelete.Delegate?.Invoke(@ref, getOld);
        _transaction.Commit();
      }
    }
    static void _Delete (Guid @ref)
    {
      Table().Where(@_ => @_.Ref == @ref).Delete();
    }
    void IRefObject._Delete () => _Delete(Ref);

    /// <summary>
    /// Удалить запись и связанные данные, которые не могут существовать без этой записи.
    /// </summary>
    public void Delete () => Role.Delete(Ref, () => this);

    /// <summary>
    /// Удалить запись, не удаляя ее с базы данных.
    /// </summary>
    public void Kill ()
    {
      using(var _scope = Database.Current.EnterTransaction())
      {
        BeforeKill.Delegate?.Invoke(this);
        Killed = true;
        Store();
        AfterKill.Delegate?.Invoke(this);
        _scope.Commit();
      }
    }

    /// <summary>
    /// Восстановить запись, помеченную как удаленная.
    /// </summary>
    public void Revive ()
    {
      OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
      using(var _scope = Database.Current.EnterTransaction())
      {
        BeforeRevive.Delegate?.Invoke(this);
        Killed = false;
        Write();
        AfterRevive.Delegate?.Invoke(this);
        _scope.Commit();
      }
    }

    /// <summary>
    /// Для этой записи не выполняет никаких действий.
    /// </summary>
    public void Present () {}

    /// <summary>
    /// См. описание метода Log.writeLog()
    /// </summary>
    public void WriteLog () => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
    public static void WriteLog (IEnumerable<Role> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
    public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
    public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
    public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

    Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;
    /// <summary>
    /// Получить контроллер табличной части для редактирования
    /// </summary>
    /// <param name="name">Имя табличной части</param>
    /// <returns>Контроллер</returns>
    public IEnumerable<object> GetTablePart (string name)
    {
      switch(name)
      {
        default:
          throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
      }
    }

    /// <summary>
    /// Очистка полностью пустых строк в табличных частях этого экземпляра.
    /// </summary>
    public void RemoveEmptyLinesFromTableParts () { }


    #region Вложенные объекты
    public void LoadTableParts () { }
    public void LinkTableParts (bool finalize) { }
    #endregion

    #endregion
    #region Иные методы сущности

    [Ragtime.Runtime.InitAttribute]
    private static void ΞApiInitΞ()
    {
      Ragtime.Ref<Role>.Initialize();
      Ragtime.Array<Ragtime.Ref<Role>>.Initialize();
      OnDeserialized += (e) => e.LinkTableParts(true);
      DoInitializeDatabase();
    }

    private static void DoInitializeDatabase ()
    {
      AfterStore += a => Cache.Invalidate();
    }

    [OnDeserialized]
    private void ΞOnDeserializedΞ(StreamingContext context)
    {
      OnDeserialized?.Invoke(this);
    }


    /// <summary>
    /// Метод проверки доступа для текущего пользователя
    /// к данным объекта.
    /// </summary>
    public static Guard Guard => new Guard();
    /// <summary>
    /// Метод проверки доступа для текущего пользователя
    /// к данным объекта.
    /// </summary>
    IGuard IRefObject.Guard => Guard;
    /// <summary>
    /// Все записи за исключением скрытых с учетом прав доступа
    /// текущего пользователя.
    /// </summary>
    /// <param name="withKilled">Показать удаленные записи</param>
    public static IQueryable<Role> PermittedRecords(bool withKilled)
      => Guard.Permitted(Records(withKilled), @_ => @_.LabelThumbprint);
    /// <summary>
    /// Все записи за исключением скрытых и удаленных с учетом прав доступа
    /// текущего пользователя.
    /// </summary>
    public static IQueryable<Role> PermittedRecords() => PermittedRecords(false);

    bool IRefObject.IsFolder {
      get => false;
      set {}
    }
    #endregion

    /// <summary>
    /// Метаданные параметров объекта Role.
    /// </summary>
    [MetadataAttribute(typeof(Role), "Parameters", true)]
    public class Parameters : Ragtime.Data.Parameters
    {
      public static Ragtime.Metadata.Parameter.Collection Metadata =>
        Role.Metadata.Parameters;

      public bool WithKilled { get; set; }

      /// <summary>
      /// WithKilled - Метаданные
      /// </summary>
      public static Parameter WithKilledMetadata => Metadata.Get("WithKilled");

      public override void Complete ()
      {
        if (!HasValue("WithKilled"))
          WithKilled = false;
      }

      public override void Validate ()
      {
        ValidateRequired(Metadata);
      }

      public TableFilter GetFilter<T> ()
      {
        return GetFilter<T>(Metadata);
      }

    }
    #region Вспомогательные методы
    [Ragtime.Runtime.InitAttribute]
    public static void ΞFullTextLookupInitΞ()
    {
      OnMakeNew.Add(
        (Role e, Guid sourceRef) => e.LookupText = null,
        "FullText",
        "Presentation");
      OnComplete.Add(e =>
      {
        e.GenerateLookupText();
        },
        "FullText",
        "Presentation");
    }
    /// <summary>
    /// Создать полнотекстовый поиск для этой записи
    /// </summary>
    public void GenerateLookupText ()
    {
      var builder = new FullTextBuilder();
      builder.Add(Presentation);
      LookupText = builder.Build();
    }
    #endregion

    #region Особенности записи
    public T GetTrait<T> (bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create, false);
    public IEnumerable<ITrait> GetTraits () => ΞTraits.GetActive(this);
    public void SetTrait<T> (T value) where T : ITrait => ΞTraits.Set(this, value);
    public void RemoveTrait<T> () => ΞTraits.Remove<T>();
    ref Traits IRefObject.Traits => ref ΞTraits;

    public static void OnQueryTrait<T> (Func<Role, T> handler) where T : ITrait
      => Traits.SetQueryTraitHandle(typeof(Role), typeof(T), owner => handler(owner as Role));

    [Ragtime.Runtime.InitAttribute]
    public static void ΞTraitsInitΞ()
    {
      var type = typeof(Role);
      if (!Ragtime.RefObject.Trait.Exists(type)) return;
      BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
      OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
      OnComplete += owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
      OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
      OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
      OnApplyRules += owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
      BeforeStore += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
      AfterStore += owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
      BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
      AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
      BeforeKill += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
      AfterKill += owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
      BeforeRevive += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
      AfterRevive += owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
    }
    #endregion

    #region Подчиненные записи
    public static IEnumerable<IRefObject> GetSlaves (Guid masterTypeId, Guid masterRef)
    {
      return null;
    }

    public static Guid[] GetSlaveRefs (Guid masterTypeId, Guid masterRef)
    {
      return null;
    }

    public static TypedRef GetMaster (Guid @ref)
    {
      return new TypedRef();
    }

    [Ragtime.Runtime.InitAttribute]
    private static void ΞSlavesInitΞ()
    {
      AfterStore.Add(e =>
      {
        if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
      });
      AfterDelete.Add((@ref, getOld) =>
      {
        Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Role>(Metadata.Id, @ref);
      });
      AfterKill.Add(e =>
      {
        Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Role>(Metadata.Id, e.Ref);
        e.ΞSlaves = null;
        e.SetHasValue(1, false);
      });
      AfterRevive.Add(e =>
      {
        Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Role>(Metadata.Id, e.Ref);
        e.ΞSlaves = null;
        e.SetHasValue(1, false);
      });
      BeforeMakeNew.Add(e =>
      {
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
    #endregion

    #region Импорт и экспорт
    IMetadataObject IExportable.Metadata => Metadata;
    string IExportable.GetKey () => $"{Metadata.FullName}[{Ref}]";
    string IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;
    void IExportable.Validate () => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
    IEnumerable<IExportable> IExportable.GetSlaves () => Slaves.Cast<IExportable>();
    string IImportable.GetKey () => $"{Metadata.FullName}[{Ref}]";
    string IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;
    bool IImportable.Prepare (JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
    void IImportable.Write () => Write();
    void IImportable.Delete (JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
    #endregion

    #region Сервис данных
    [Ragtime.DataService.ServiceAttribute("Ragtime.Security.Role")]
    internal class ΞDataServiceΞ
    {
      [Ragtime.DataService.MethodAttribute]
      public static void Query2867dba4923e4538a571952676418c96 (Call call)
      {
        var records = DynamicFilterHelper.Where(Role.PermittedRecords(), call.TryGetParam<DynamicFilter<Role>>("filter")).ToArray();
        call.SetResult(records, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
      }
    }
    #endregion
  }
  #region Diff
  public partial class Role
  {
    /// <summary>
    /// Класс для расчета изменения полей объекта Role.
    /// </summary>
    public class Diff
    {
      private EntityDiff.Builder _Result = new EntityDiff.Builder();
      /// <summary>
      /// Возвращает различия между двумя объектами.
      /// </summary>
      public EntityDiff Get (Role a, Role b)
      {
        CompareRole(a, b);
        return _Result.Build();
      }
      bool CompareRole (Role a, Role b)
      {
        bool _CompareResult = false;
        if (a == null || b == null) return _Result.Set(Role.Metadata, a != b);
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Ref"),              a.Ref              != b.Ref             );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("FamilyRef"),        a.FamilyRef        != b.FamilyRef       );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Presentation"),     a.Presentation     != b.Presentation    );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Hidden"),           a.Hidden           != b.Hidden          );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Ver"),              a.Ver              != b.Ver             );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Killed"),           a.Killed           != b.Killed          );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("LabelThumbprint"),  a.LabelThumbprint  != b.LabelThumbprint );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("LookupText"),       a.LookupText       != b.LookupText      );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Name"),             a.Name             != b.Name            );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("FullName"),         a.FullName         != b.FullName        );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Notes"),            a.Notes            != b.Notes           );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("StartScreen"),      a.StartScreen      != b.StartScreen     );
        _CompareResult |= _Result.Set(Role.Metadata.Fields.GetGetter("Priority"),         a.Priority         != b.Priority        );
        return _CompareResult;
      }
      bool CompareRole (IReadOnlyList<Role> a, IReadOnlyList<Role> b)
      {
        var result = false;
        if (a == b) result = false;
        else if (a == null || b == null) result = true;
        else if (a.Count != b.Count) result = true;
        else
        {
          for (int i = 0; i < a.Count; i++)
          {
            if (CompareRole(a[i], b[i]))
            {
              result = true;
              break;
            }
          }
        }
        return _Result.Set(Role.Metadata, result);
      }
    }
  }
  #endregion
  partial class Role
  {
    private bool HasRole(User entry) => RefExtensions.ToValues(entry.RoleRefs).Contains(Ref);

    /// <summary>
    /// Refs of the users, killed ones included, that hold this role. Role refs are stored as text,
    /// so the users are filtered after loading.
    /// </summary>
    public Guid[] GetUserRefs() => User.Records(true).ToArray().Where(HasRole).Select(a => a.Ref).ToArray();
  }

}
