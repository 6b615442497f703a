using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Data;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using Ragtime.Calculation;
using Ragtime.TableViewer;
using Newtonsoft.Json;
using LinqToDB;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
	partial class Flow : IRefObject, IReferencable
	{
		#region attributes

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
    private Guid ΞRef;

    private void DoAfterChangeRef(Guid value)
    {
      LinkTableParts(false); 
    }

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
    private Guid ΞFamilyRef;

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
    private string ΞPresentation;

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
    private bool ΞHidden;

		public List<Log> Log 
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
    private List<Log> ΞLog;

		public List<IRefObject> Slaves 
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
    private List<IRefObject> ΞSlaves;

    private void DoLoadSlaves(ref List<IRefObject> value)
    {
      value = global::Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
    }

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
    private Guid ΞVer;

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
    private bool ΞKilled;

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
    private string ΞLookupText;

    /// <summary>
    /// Операция, в рамках которой находится стрелка.
    /// </summary>
    [Column("OperationRef", CanBeNull = false, DataType = DataType.Guid)]
    [ColumnDeclaration(Name = "OperationRef", DataType = DataType.Guid)]
		public Guid OperationRef 
    { 
      get 
      {   
        return ΞOperationRef; 
      }
      set
      { 
        ΞOperationRef = value; 
      }
    }
    private Guid ΞOperationRef;

    [Association(ThisKey = "OperationRef", OtherKey = "Ref", CanBeNull=true)]
    public Operation Operation
    {
      get 
      {   
        return CodeHelper.GetCached(OperationRef, ref ΞOperation); 
      }
      set
      { 
        CodeHelper.SetCached(ref ΞOperation, value, (_)=>OperationRef=_); 
      }
    }
    private Operation ΞOperation;

		public string OperationPresentation 
    { 
      get 
      { 
        return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), OperationRef); 
      } 
    }

    [Column("Id", CanBeNull = true, DataType = DataType.NVarChar)]
    [ColumnDeclaration(Name = "Id", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string Id 
    { 
      get 
      {   
        return ΞId; 
      }
      set
      { 
        ΞId = value; 
      }
    }
    private string ΞId;

    [Column("Name", CanBeNull = true, DataType = DataType.NVarChar)]
    [ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Name 
    { 
      get 
      {   
        return ΞName; 
      }
      set
      { 
        ΞName = value; 
      }
    }
    private string ΞName;

    [Column("Type", CanBeNull = false, DataType = DataType.Int16)]
    [ColumnDeclaration(Name = "Type", DataType = DataType.Int16)]
		public FlowType Type 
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
    private FlowType ΞType;

		public string TypePresentation 
    { 
      get 
      { 
        return Ragtime.Presentation.Service.Get(Guid.Parse("0ce78c5d-6573-49f3-b3cf-ab3762357e78"), Type); 
      } 
    }

		public Route[] Route 
    { 
      get 
      {   
        if (GetHasValue(2)) return ΞRoute; 

        DoLoadRoute(ref ΞRoute);
        
        SetHasValue(2);
        return ΞRoute; 
      }
      set
      { 
        ΞRoute = value;
        SetHasValue(2);
      }
    }
    private Route[] ΞRoute;

    private void DoLoadRoute(ref Route[] value)
    {
      value = _Route == null ? new Route[0] : global::Ragtime.Serialization.Service.Deserialize<Route[]>(_Route);
    }

    [Column("_Route", CanBeNull = true, DataType = DataType.NVarChar)]
    [ColumnDeclaration(Name = "_Route", DataType = DataType.NVarChar, Length = 4000, Null = true)]
		public string _Route 
    { 
      get 
      {   
        return Ξ_Route; 
      }
      set
      { 
        Ξ_Route = value; 
      }
    }
    private string Ξ_Route;

    #region Metadata

    public static global::Ragtime.Metadata.RefObject Metadata { get { return global::Ragtime.Metadata.Cataloque.GetItem<global::Ragtime.Metadata.RefObject>(typeof(Flow), true); } }
    public global::Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }

    public static global::Ragtime.Metadata.Field RefMetadata
    {
      get { return Metadata.Fields.Get("Ref"); }
    }

    public static global::Ragtime.Metadata.Field FamilyRefMetadata
    {
      get { return Metadata.Fields.Get("FamilyRef"); }
    }

    public static global::Ragtime.Metadata.Field PresentationMetadata
    {
      get { return Metadata.Fields.Get("Presentation"); }
    }

    public static global::Ragtime.Metadata.Field HiddenMetadata
    {
      get { return Metadata.Fields.Get("Hidden"); }
    }

    public static global::Ragtime.Metadata.Field LogMetadata
    {
      get { return Metadata.Fields.Get("Log"); }
    }

    public static global::Ragtime.Metadata.Field SlavesMetadata
    {
      get { return Metadata.Fields.Get("Slaves"); }
    }

    public static global::Ragtime.Metadata.Field VerMetadata
    {
      get { return Metadata.Fields.Get("Ver"); }
    }

    public static global::Ragtime.Metadata.Field KilledMetadata
    {
      get { return Metadata.Fields.Get("Killed"); }
    }

    public static global::Ragtime.Metadata.Field LookupTextMetadata
    {
      get { return Metadata.Fields.Get("LookupText"); }
    }

    public static global::Ragtime.Metadata.Field OperationRefMetadata
    {
      get { return Metadata.Fields.Get("OperationRef"); }
    }

    public static global::Ragtime.Metadata.Field IdMetadata
    {
      get { return Metadata.Fields.Get("Id"); }
    }

    public static global::Ragtime.Metadata.Field NameMetadata
    {
      get { return Metadata.Fields.Get("Name"); }
    }

    public static global::Ragtime.Metadata.Field TypeMetadata
    {
      get { return Metadata.Fields.Get("Type"); }
    }

    public static global::Ragtime.Metadata.Field RouteMetadata
    {
      get { return Metadata.Fields.Get("Route"); }
    }

    public static global::Ragtime.Metadata.Field _RouteMetadata
    {
      get { return Metadata.Fields.Get("_Route"); }
    }

    #endregion Metadata
    #endregion attributes
    #region properties

		private BitVector32 ΞHasValue;

    private bool GetHasValue(int flag)
    {
      return ΞHasValue[1 << flag];
    }

    private void SetHasValue(int flag, bool value = true)
    {
      ΞHasValue[1 << flag] = value;
    }

		#endregion properties
    #region static table members

		public static ITable<Flow> Table()
		{
			return Database.GetTable<Flow>();
		}

		public static ITable<T> Table<T>() where T: Flow
		{
			return Database.GetTable<T>();
		}

    public static ITable<Flow> Table(bool withCalculatedFields)
    {
      return Database.GetTable<Flow>();
    }

	  public static IQueryable<Flow> ApplyParameters(IQueryable<Flow> data,  Parameters parameters)
	  {
	    parameters.Complete();
	    parameters.Validate();

      data = data.Where(parameters.GetFilter<Flow>());

      if (!parameters.WithKilled )
        data = data.Where(_ => !(_.Killed));

	    return data;
	  }

# region validation 

    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    public class RuleSet : IRuleSet
    {
      public FieldState Ref = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState FamilyRef = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Presentation = new FieldState() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Hidden = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Log = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [Newtonsoft.Json.JsonIgnore]
      public FieldState Slaves = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Ver = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      public FieldState Killed = new FieldState() { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [Newtonsoft.Json.JsonIgnore]
      public FieldState LookupText = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Operation = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Id = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Name = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Type = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Route = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
      [Newtonsoft.Json.JsonIgnore]
      public FieldState _Route = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };


      public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

      public void ForEach(Action<FieldState> action)
      {
        if (action == null)
          return;
        action(Ref);
        action(FamilyRef);
        action(Presentation);
        action(Hidden);
        action(Log);
        action(Ver);
        action(Killed);
        action(Operation);
        action(Id);
        action(Name);
        action(Type);
        action(Route);

        foreach (var trait in Traits.Values)
          trait.ForEach(action);
      }


      public void ReadOnly() => ForEach(_ => _.ReadOnly = true);
      public void TurnRecommendedIntoRequired() => ForEach(_ => { if (_.Recommended == true) _.Required = true; });
    }

    public static RuleSet GetRuleSet(object _entity)
    {
      var entity = _entity as Flow;

      var ruleSet = new RuleSet();

      if (entity != null)
        foreach (var trait in entity.ΞTraits.GetActive(entity))
          ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();

      ruleSet.TurnRecommendedIntoRequired();
      entity?.DoGetRuleSet(ruleSet);
      if (entity?.Killed ?? false)
        ruleSet.ReadOnly();

      return ruleSet;
    }

    private void DoGetRuleSet(RuleSet ruleSet)
    {
      var process = Operation?.Process;
      if (process != null && process.State() != BusinessProcessState.Draft)
        ruleSet.ForEach(_ => _.ReadOnly = true);
    }

# endregion validaton
    #endregion static table members
    #region public api

    public void MakeNew()
    {
      BeforeMakeNew.Delegate?.Invoke(this);
      var sourceRef = Ref;
      Ref = System.Guid.Empty;
      
      FamilyRef = System.Guid.Empty;
      Killed = false;
      
      OnMakeNew.Delegate?.Invoke(this, sourceRef);
    }

    public static IQueryable<Flow> Records(bool withKilled, bool withHidden)
    {
      IQueryable<Flow> records = Table(true);

      if (!withKilled) records = records.Where(_ => !_.Killed);
      if (!withHidden) records = records.Where(_ => !_.Hidden);

      return records;
    }

    public static IQueryable<Flow> Records()
    {
      return Records(false, false);
    }

    public static IQueryable<Flow> Records(bool withKilled)
    {
      return Records(withKilled, false);
    }

    public void GeneratePresentation()
    {
      Presentation = null;
      if (Presentation == null || Presentation == "")
        Presentation = Name ?? "";
    }

    public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
    {
      return Ragtime.Presentation.Service.Get(Guid.Parse("26236846-f738-4def-9182-43cdc570c53b"), @ref) ?? defaultValue;
    }

    [Init]
    private static void ΞPresentationInitΞ()
    {
      var typeId = Guid.Parse("26236846-f738-4def-9182-43cdc570c53b");
      
      OnMakeNew.Add((e, sourceRef) => 
      {
        e.Presentation = null;
      }, nameof(Presentation), "Numerator");

      OnComplete.Add(e => 
      {
        e.GeneratePresentation();
      }, nameof(Presentation), "Numerator");

      Ragtime.Presentation.Service.RegisterProvider(typeId, global::Ragtime.RefObject.Presentation.Provider);

      AfterStore.Add(e => 
      {
        Ragtime.RefObject.Record.Update(e);
      }, nameof(Presentation), "Numerator");

      AfterDelete.Add((@ref, getOld) => 
      {
        Ragtime.RefObject.Record.Update(typeId, @ref);
      }, nameof(Presentation), "Numerator");

    }

    public static Flow Get(Guid @ref, bool withTableParts = false)
    {
      var result = TryGet(@ref, withTableParts);
      OperationError.ThrowIf(result == null, "C549B6378222.Flow", $"Flow не найден.Ref={@ref}");
      return result;
    }


    public static Flow TryGet(Guid @ref, bool withTableParts = false)
    {
      var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
      if (result != null & withTableParts)
        result.LoadTableParts();
      return result;
    }

    public void Write()
    {
      using (var tx = Database.Current.EnterTransaction())
      {
        Complete();
        Calculate();
        Validate();
        Store();
        tx.Commit();
      }
    }

    /// <summary>
		/// Provides batch writing for collection of records.
		/// </summary>
		/// <param name="records">Records to write.</param>
		public static void Write(IEnumerable<Flow> records)
    {
      using (var tx = Database.Current.EnterTransaction())
      {
        foreach (var record in records)
        {
          record.Complete();
          record.Calculate();
          record.Validate();
        }
        Store(records);
        tx.Commit();
      }
    }


    public void Complete()
    {
      Ver = Guid.NewGuid();
      
      OnComplete.Delegate?.Invoke(this);

      ApplyRules();
      
      if (FamilyRef.IsNullOrEmpty())
        FamilyRef = Ref;
    }

    public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
    {
      var result = new HashSet<string>();
      Action<IEnumerable<string>> report = (value) => 
      {
        
        foreach (var item in value)
        {
          
          result.Add(item);
        }
      };

      OnCalculate.Delegate?.Invoke(this, sources, report);

      return result;
    }


    public void Validate()
    {
      Flow old = null;
      Func<Flow> getOld = () =>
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
      Func<EntityDiff> getDiff = () =>
      {
        if (diff == null)
          diff = new Diff().Get(getOld(), this);
        return diff;
      };

      var ruleSet = GetRuleSet(this);
      
      var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
      ApplicationError.ThrowIf(ruleSet.Ref.Required == true && Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Ver.Required == true && Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Killed.Required == true && Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Operation.Required == true && OperationRef.IsNullOrEmpty(), () => "Поле 'Операция, в рамках которой находится стрелка': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Id.Required == true && (Id?.Trim() ?? "") == "", () => "Поле 'Id': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Название': значение не указано. Расположение: " + location);
      ApplicationError.ThrowIf(ruleSet._Route.Required == true && (_Route?.Trim() ?? "") == "", () => "Поле '_Route': значение не указано. Расположение: " + location);
      
      OnValidate.Delegate?.Invoke(this, getOld, getDiff);
    }


    public void ApplyRules()
    {
      if (Ref.IsNullOrEmpty())
        Ref = DbId.New();
      if (Presentation != null && Presentation.Length > 255)
        Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000)
        LookupText = LookupText.Substring(0, 1000);
      
      OnApplyRules.Delegate?.Invoke(this);
    }

    public void Store()
    {
      using (var tx = Database.Current.EnterTransaction())
      {
        ΞPreStore();
        
        BeforeStore.Delegate?.Invoke(this);
        DoBeforeStore();
        
        Database.InsertOrReplace<Flow>(this);
        
        WriteLog();

        AfterStore.Delegate?.Invoke(this);
        
        tx.Commit();
      }
      
      global::Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
    }

    private void DoBeforeStore()
    {
      Route[] Route;
      if ((Route = this.Route) != null)
        _Route = global::Ragtime.Serialization.Service.Serialize(Route);
    }
    
    /// <summary>
		/// Provides batch writing for collection of records.
		/// </summary>
		/// <param name="records">Records to write.</param>
		public static void Store(IEnumerable<Flow> records)
    {
      using (var tx = Database.Current.EnterTransaction())
      {
        foreach (var record in records)
        {
          record.ΞPreStore();
          BeforeStore.Delegate?.Invoke(record);
          record.DoBeforeStore();
        }
        Database.Merge<Flow>(records);
        WriteLog(records);
        foreach (var record in records)
        {
          AfterStore.Delegate?.Invoke(record);
        }
        tx.Commit();
      }

      foreach (var record in records)
        global::Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
    }

    private void ΞPreStore()
    {
      var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
      if (Presentation != null && Presentation.Length > 255)
        Presentation = Presentation.Substring(0, 255);
      if (LookupText != null && LookupText.Length > 1000)
        LookupText = LookupText.Substring(0, 1000);
      ApplicationError.ThrowIf(Id != null && Id.Length > 50, () => "Поле 'Id' слишком длинное. Расположение: " + location);
      ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Название' слишком длинное. Расположение: " + location);
      ApplicationError.ThrowIf(_Route != null && _Route.Length > 4000, () => "Поле '_Route' слишком длинное. Расположение: " + location);
    }

    public static void Delete(Guid @ref)
    {
      Flow old;
      using (Database.UseMarsClone())
      {
        old = TryGet(@ref);
      }
      Delete(@ref, () => old);
    }

    private static void Delete(Guid @ref, Func<Flow> getOld)
    {
      using (var tx = Database.Current.EnterTransaction())
      {
        BeforeDelete.Delegate?.Invoke(@ref, getOld);
      
        _Delete(@ref);

        AfterDelete.Delegate?.Invoke(@ref, getOld);
      
        tx.Commit();
      }
    
    }

    private static void _Delete(Guid @ref)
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
      using (var tx = Database.Current.EnterTransaction())
      {
        BeforeKill.Delegate?.Invoke(this);

        Killed = true;
        
        Store();
        
        AfterKill.Delegate?.Invoke(this);
        tx.Commit();
      }
    }
    
    public void Revive()
    {
      OperationError.ThrowIf(Killed != true, "407823092DCC", "Запись не помечена как удаленная");

      using (var tx = Database.Current.EnterTransaction())
      {
        BeforeRevive.Delegate?.Invoke(this);

        Killed = false;
        
        Write();
        
        AfterRevive.Delegate?.Invoke(this);
        tx.Commit();
      }
    }

    public void Present()
    {
    }

    public void WriteLog() => RefObject.Log.CodeHelper.WriteLog(this);
    public static void WriteLog(IEnumerable<Flow> records) => RefObject.Log.CodeHelper.WriteLog(records, Metadata);
    public void AddLog(Log logRecord) => RefObject.Log.CodeHelper.AddLog(this, logRecord);
    public Log AddLog(Action<Log> init) => RefObject.Log.CodeHelper.AddLog(this, init);
    public Log[] GetLog(string op = null) => RefObject.Log.CodeHelper.GetLog(this, op);

    Guid Ragtime.RefObject.IReferencable.TypeId { get { return GetMetadata().Id; } }
    
    
    public IEnumerable<object> GetTablePart(string name)
    {
      switch (name)
      {
      }
      throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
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

    #region handlers

    public static Event<EntityEventHandler<Flow>> BeforeMakeNew = new Event<EntityEventHandler<Flow>>();
    public static Event<NewEventHandler<Guid, Flow>> OnMakeNew = new Event<NewEventHandler<Guid, Flow>>();
    public static Event<EntityEventHandler<Flow>> OnComplete = new Event<EntityEventHandler<Flow>>();
    public static Event<CalculationEventHandler<Flow>> OnCalculate = new Event<CalculationEventHandler<Flow>>();
    public static Event<ValidateEventHandler<Flow>> OnValidate = new Event<ValidateEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> OnApplyRules = new Event<EntityEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> BeforeStore = new Event<EntityEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> AfterStore = new Event<EntityEventHandler<Flow>>();
    public static Event<DeleteEventHandler<Guid, Flow>> BeforeDelete = new Event<DeleteEventHandler<Guid, Flow>>();
    public static Event<DeleteEventHandler<Guid, Flow>> AfterDelete = new Event<DeleteEventHandler<Guid, Flow>>();
    public static Event<EntityEventHandler<Flow>> BeforeKill = new Event<EntityEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> AfterKill = new Event<EntityEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> BeforeRevive = new Event<EntityEventHandler<Flow>>();
    public static Event<EntityEventHandler<Flow>> AfterRevive = new Event<EntityEventHandler<Flow>>();
    public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

    public static EntityEventHandler<Flow> OnDeserialized;

    [Init]
    private static void ΞApiInitΞ()
    {
      Ref<Flow>.Initialize();
      Array<Ref<Flow>>.Initialize();
      OnDeserialized += e => e.LinkTableParts(true);
    }

    [System.Runtime.Serialization.OnDeserialized]
    private void ΞOnDeserializedΞ(StreamingContext context)
    {
      OnDeserialized?.Invoke(this);
    }

    #endregion
    #endregion public api
  }
}
