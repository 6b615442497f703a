using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using Record = Ragtime.RefObject.Record;
using Trait = Ragtime.RefObject.Trait;

namespace Ragtime.SignSheet
{
	[GeneratedCode("Ragtime", "0")]
	[Metadata("H4sIAAAAAAAACn1RTU7CUBC+ystbW9BCAZO2BCkmbDQBdUtKGaCm5ZH2YcQVaKIbT2Bi4hGQSESNcoXpSbyC86rBhBg3k/n9vvlmPt9WZvk8DNgZRLEvBhbfyWxzBgNPdPxBz+Ij2dVKvGybDegetk/Bk6zesbjuGMX8nlHUKpWSruVrjqHt5qvbWq6gF3I6uU5R5+zADSEeuh5YvOH2pB9Cpun3Bs0+gOTsSIggBnmyZt6ikabXh9D9zXF27Geq7lCmIT7gB74ltyy5Sm5wlkyTS3zHJb7ijNumorMVQUMEYGbT0HSEZ/8zxnDOcJVM8CO5xgVVprhgZB4pMVHlFY0+kV2qCr6YWQVoNsEbRb4cM8eP3XYAdBIZjYCzLNWkiNwepOrXwltr4S21Xdq470PQ+Wmrig4lj8ZD8mMZ0e05IyaSfKcWoMN8o9IBL6hlh560gaDs3wj3OMNnnJNVohebWLphcNYYBRBn6t1aOJRji9eiSEQpRXb9ePsLmN8jDi0CAAA=", true)]
	[MetadataLocation("Ragtime.SignSheet", "Ragtime.SignSheet.SignRole", "Ragtime.SignSheet.SignRole", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.SignSheet\\Src\\SignRole.metadata")]
	[MetadataItem(typeof(SignRole), "2d574b57-aa82-4ed5-94c0-36263294cd72", "")]
	[LinqToDB.Mapping.Table("Ragtime_SignSheet_Role", IsColumnAttributeRequired=true)]
	public partial class SignRole: IRefObject, RefObject.IReferencable, IAny, IHasFulltextLookup
	{
		private Guid ΞRef;
		private Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private List<Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private Guid ΞVer;
		private bool ΞKilled;
		private string ΞLookupText;
		private string ΞCode;
		private string ΞName;
		private Traits ΞTraits;

		public static Ragtime.Metadata.RefObject Metadata {
			get { return Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(SignRole), true);}
		}
	
		public Ragtime.Metadata.RefObject GetMetadata()
		{
			return Metadata;
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.Guid, Name = "Ref")]
		[LinqToDB.Mapping.Column("Ref", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder=0, DataType = LinqToDB.DataType.Guid)]
		public Guid Ref
		{ 
			get { return ΞRef; }
			set { 
				ΞRef = value; 
				DoAfterChangeRef(value);
			}
		}
		
		private void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}
	
	
		public static Ragtime.Metadata.Field RefMetadata {
			get { return Metadata.Fields.Get(nameof(Ref));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.Guid, Name = "FamilyRef")]
		[LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		public Guid FamilyRef
		{ 
			get { return ΞFamilyRef; }
			set { 
				ΞFamilyRef = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field FamilyRefMetadata {
			get { return Metadata.Fields.Get(nameof(FamilyRef));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.NVarChar, Name = "Presentation", Length = 255, Null = true)]
		[LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		public string Presentation
		{ 
			get { return ΞPresentation; }
			set { 
				ΞPresentation = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field PresentationMetadata {
			get { return Metadata.Fields.Get(nameof(Presentation));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.Boolean, Name = "Hidden")]
		[LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		public bool Hidden
		{ 
			get { return ΞHidden; }
			set { 
				ΞHidden = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field HiddenMetadata {
			get { return Metadata.Fields.Get(nameof(Hidden));}
		}
		
		public List<Log> Log
		{
			get { if(GetHasValue(0)) return ΞLog; else{ SetHasValue(0, true); return ΞLog;} }
			set { ΞLog = value; SetHasValue(0, true); }
		}
	
		public static Ragtime.Metadata.Field LogMetadata {
			get { return Metadata.Fields.Get(nameof(Log));}
		}
		
		public List<IRefObject> Slaves
		{
			get { if(GetHasValue(1)) return ΞSlaves; else{ DoLoadSlaves(ref ΞSlaves); SetHasValue(1, true); return ΞSlaves;} }
			set { ΞSlaves = value; SetHasValue(1, true); }
		}
		
		private void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}
	
		public static Ragtime.Metadata.Field SlavesMetadata {
			get { return Metadata.Fields.Get(nameof(Slaves));}
		}
		
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.Guid, Name = "Ver")]
		[LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		public Guid Ver
		{ 
			get { return ΞVer; }
			set { 
				ΞVer = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field VerMetadata {
			get { return Metadata.Fields.Get(nameof(Ver));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.Boolean, Name = "Killed")]
		[LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		public bool Killed
		{ 
			get { return ΞKilled; }
			set { 
				ΞKilled = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field KilledMetadata {
			get { return Metadata.Fields.Get(nameof(Killed));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.NVarChar, Name = "LookupText", Length = 1000, Null = true)]
		[LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		public string LookupText
		{ 
			get { return ΞLookupText; }
			set { 
				ΞLookupText = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field LookupTextMetadata {
			get { return Metadata.Fields.Get(nameof(LookupText));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.NVarChar, Name = "Code", Length = 10, Null = true)]
		[LinqToDB.Mapping.Column("Code", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		public string Code
		{ 
			get { return ΞCode; }
			set { 
				ΞCode = value; 
			}
		}
		
	
	
		public static Ragtime.Metadata.Field CodeMetadata {
			get { return Metadata.Fields.Get(nameof(Code));}
		}
		[Ragtime.Data.ColumnDeclaration(DataType = LinqToDB.DataType.NVarChar, Name = "Name", Length = 255, Null = true)]
		[LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		public string Name
		{ 
			get { return ΞName; }
			set { 
				ΞName = value; 
			}
		}
	
		public static Ragtime.Metadata.Field NameMetadata {
			get { return Metadata.Fields.Get(nameof(Name));}
		}
	
		private bool GetHasValue(int flag)
		{
            return ΞHasValue[1 << flag];
		}
		
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value; 
		}
	
		public static ITable<SignRole> Table() => Database.GetTable<SignRole>();
		public static ITable<T> Table<T>() where T : SignRole => Database.GetTable<T>();
		public static ITable<SignRole> Table(bool withCalculatedFields) => Database.GetTable<SignRole>();
	
		public static IQueryable<SignRole> ApplyParameters(IQueryable<SignRole> data, Parameters parameters)
	    {
	        parameters.Complete();
	        parameters.Validate();
			data = data.Where(parameters.GetFilter<SignRole>());
			if(!parameters.WithKilled) data = data.Where(_ => !_.Killed);
	    	return data;
	    }
		
	    /// <summary>
	    /// Возвращает наборы правил обработки для типа <see cref="SignRole"/>.
	    /// </summary>
	    public static RuleSet GetRuleSet(object _entity)
	    {
			var entity = _entity as SignRole;
	        var result = new RuleSet();
			if (entity != null)
			{
				foreach (var trait in entity.ΞTraits.GetActive(entity)) result.Traits[trait.TypeId] = trait.GetRuleSet();
			}
	        result.TurnRecommendedIntoRequired();
	        if (entity?.Killed ?? false) result.ReadOnly();
	        return result;
	    }
	}
	
	public partial class SignRole
	{
		BitVector32 ΞHasValue = new BitVector32();
	
		public SignRole ()
		{
		}
	
		/// <inheritdoc />
		public void MakeNew()
		{ 
        	BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
 			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		
		public static IQueryable<SignRole> Records(bool withKilled, bool withHidden)
		{
			IQueryable<SignRole> items = Table(true);
			if(!withKilled) items = items.Where(_ => !_.Killed);
			if(!withHidden) items = items.Where(_ => !_.Hidden);
			return items;
		}

		public static IQueryable<SignRole> Records() => Records(false, false);

		public static IQueryable<SignRole> Records(bool withKilled) => Records(withKilled, false);

		public void GeneratePresentation()
		{
			this.Presentation = null;
			if(this.Presentation == null || this.Presentation == "") this.Presentation = Name ?? "";
		}

		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") => Ragtime.Presentation.Service.Get(new Guid("2d574b57-aa82-4ed5-94c0-36263294cd72"), @ref, null) ?? defaultValue;

		[Runtime.Init]
		private static void ΞPresentationInitΞ()
		{
			var typeId = new Guid("2d574b57-aa82-4ed5-94c0-36263294cd72");
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new [] {"Numerator"});
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new [] {"Numerator"});
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Record.Update(e), "Presentation", new [] {"Numerator"});
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", new [] {"Numerator"});
		}
	}

	public partial class SignRole
	{
		public static SignRole Get(Guid @ref, bool withTableParts = false)
		{
			var entity = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(entity == null, "C549B6378222.SignRole", $"SignRole не найден.Ref={@ref}");
			return entity;
		}
		
		public static SignRole TryGet(Guid @ref, bool withTableParts = false)
		{
			var entity = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if(entity != null && withTableParts) entity.LoadTableParts();
			return entity;
		}
	}

	public partial class SignRole
	{
		public void Write()
		{
			using (var transaction = Database.Current.EnterTransaction())
			{
				this.Complete();
				this.Calculate();
				this.Validate();
				this.Store();
				transaction.Commit();
			}
		}
		
		public static void Write(IEnumerable<SignRole> records)
		{
			using (var transaction = Database.Current.EnterTransaction())
			{
               	foreach(var record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
               	Store(records);
               	transaction.Commit();
			}
		}
	}
	
	public partial class SignRole
	{
		public void Complete()
		{ 
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}
	}
	
	public partial class SignRole
	{
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new System.Collections.Generic.HashSet<string>();
			Action<IEnumerable<string>> results = value =>
			{
			    foreach (var item in value)
			    {
			        result.Add(item);
			    }
			};
			OnCalculate.Delegate?.Invoke(this, sources, results);
			return result;
		}
	}
	
	public partial class SignRole
	{
	    public void Validate()
	    {
	        SignRole old = null;
	        Func<SignRole> getOld = () =>
	        {
	            if (old == null && Ref != Guid.Empty)
	            {
	            	using(Database.UseMarsClone())
	            	{
		                old = TryGet(Ref);
		            }
	            }
	            return old; 
	        };
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if(diff == null) diff = new Diff().Get(getOld(), this);
				return diff;
			};
	        {
		        var ruleSet = GetRuleSet(this);
		        var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
				ApplicationError.ThrowIf(ruleSet.Ref.Required == true && (Ref.IsNullOrEmpty()), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && (FamilyRef.IsNullOrEmpty()), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && ((Presentation?.Trim() ?? "") == ""), () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => $"Поле 'Признак скрытой записи': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Ver.Required == true && (Ver.IsNullOrEmpty()), () => $"Поле 'Ver': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Killed.Required == true && Killed.IsNullOrEmpty(), () => $"Поле 'Удалено': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && ((LookupText?.Trim() ?? "") == ""), () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Code.Required == true && ((Code?.Trim() ?? "") == ""), () => $"Поле 'Код': значение не указано. Расположение: {location}");
				ApplicationError.ThrowIf(ruleSet.Name.Required == true && ((Name?.Trim() ?? "") == ""), () => $"Поле 'Название': значение не указано. Расположение: {location}");
		        OnValidate.Delegate?.Invoke(this, getOld, getDiff);
	        }
	    }
	}
	
	public partial class SignRole
	{
	    public void ApplyRules()
	    {
	        if (Ref.IsNullOrEmpty()) Ref = DbId.New();
			if ((Presentation != null) && (Presentation.Length > 255)) Presentation = Presentation.Substring(0, 255);
			if ((LookupText != null) && (LookupText.Length > 1000)) LookupText = LookupText.Substring(0, 1000);
	        OnApplyRules.Delegate?.Invoke(this);
	    }
	}
	
	public partial class SignRole
	{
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
		
		public static void Store(IEnumerable<SignRole> records)
		{
			using (var transaction = Database.Current.EnterTransaction())
			{
				foreach(var e in records)
				{
					e.ΞPreStore();
					BeforeStore.Delegate?.Invoke(e);
				}
				Database.Merge(records, 0);
				WriteLog(records);
				foreach(var e in records)
				{
					AfterStore.Delegate?.Invoke(e);
				}
				transaction.Commit();
			}
			foreach(var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		private void ΞPreStore()
		{
	        var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if ((Presentation != null) && (Presentation.Length > 255)) Presentation = Presentation.Substring(0, 255);
			if ((LookupText != null) && (LookupText.Length > 1000)) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(Code != null && Code.Length > 10, () => $"Поле 'Код' слишком длинное. Расположение: {location}");
			ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => $"Поле 'Название' слишком длинное. Расположение: {location}");
		}
	}
	public partial class SignRole
	{
		public static void Delete(Guid @ref)
		{
			SignRole old;
			using(Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}
		
		private static void Delete(Guid @ref, Func<SignRole> getOld)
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
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		
		void IRefObject._Delete() => _Delete(this.Ref);
		
		public void Delete() => Delete(this.Ref, () => this);
	}
	
	public partial class SignRole
	{
		/// <inheritdoc />
		public void Kill()
		{
			using(var transaction = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);
				this.Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
	}
	
	public partial class SignRole
	{
		/// <inheritdoc />
		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using(var transaction = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);
				this.Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
	}
	
	public partial class SignRole
	{
		/// <inheritdoc />
		public void Present()
		{
		}
	}
	
	public partial class SignRole
	{
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);

		public static void WriteLog(IEnumerable<SignRole> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		
		public void AddLog(Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		
		public Log AddLog(Action<Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		
		public Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
	}
	
	public partial class SignRole
	{
		Guid RefObject.IReferencable.TypeId => GetMetadata().Id;
		
		public IEnumerable<object> GetTablePart(string name)
		{
			switch(name)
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
		
		[Runtime.Init]
		private static void ΞApiInitΞ()
		{
			Ref<SignRole>.Initialize();
			Array<Ref<SignRole>>.Initialize();
			OnDeserialized += e => e.LinkTableParts(true);
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
		{
		    OnDeserialized?.Invoke(this);
		}
		public static UnsecuredGuard Guard {
			get { return new UnsecuredGuard(); }
		}
		
		IGuard IRefObject.Guard => Guard;
		
		/// <summary>
		/// Возвращает выборку записей на основе записей таблицы в БД, относящихся к разрешенным субъектам безопасности.
		/// </summary>
		/// <param name="withKilled">Флаг, указывающий, что нужно вернуть помеченные на удаление записи.</param>
		public static IQueryable<SignRole> PermittedRecords(bool withKilled)
		{
			return Records(withKilled);
		}

		public static IQueryable<SignRole> PermittedRecords() => PermittedRecords(false);
	 	
		bool Ragtime.RefObject.IRefObject.IsFolder { get { return false; } set {} }
	}

	public partial class SignRole
	{
		/// <inheritdoc />
		public void GenerateLookupText()
		{
			var builder = new FullTextBuilder();
			builder.Add(Presentation);
			builder.Add(Code, true);
			LookupText = builder.Build();
		}

		[Runtime.Init]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new string[] {"Presentation"});
			OnComplete.Add(e => { e.GenerateLookupText(); }, "FullText", new string[] {"Presentation"});
		}
	}
	
	public partial class SignRole
	{
		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);
		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		ref Traits IRefObject.Traits => ref ΞTraits;
		public static void OnQueryTrait<T>(Func<SignRole, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(SignRole), typeof(T), a => handler(a as SignRole));
		
		[ Runtime.Init]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(SignRole);
			if (!Trait.Exists(type)) return;
			
			BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += owner => Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
			OnApplyRules += owner => Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += owner => Trait.CodeHelper.BeforeStore(owner);
			AfterStore += owner => Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += owner => Trait.CodeHelper.BeforeKill(owner);
			AfterKill += owner => Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += owner => Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += owner => Trait.CodeHelper.AfterRevive(owner);
		}
	}

	public partial class SignRole
	{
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
		
		[Runtime.Init]
		private static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				if(e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<SignRole>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<SignRole>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<SignRole>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add(e =>
			{
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach(var slave in e.Slaves)
				{
					slave.MakeNew();
				}
			});
		}
	}

	public partial class SignRole: IExportable
	{
		IMetadataObject IExportable.Metadata => Metadata;
		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IExportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";
		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();
	}
	
	public partial class SignRole: IImportable
	{
		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IImportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";
		bool IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		void IImportable.Write() => Write();
		void IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
	}
	
	public partial class SignRole
	{
        /// <summary>
        /// Событие выполняется в начале создания новой записи (перед инициализацией полей).
        /// Позволяет выполнить пользовательские действия перед созданием новой записи.
        /// </summary>
		public static Event<EntityEventHandler<SignRole>> BeforeMakeNew = new Event<EntityEventHandler<SignRole>>();

        /// <summary>
        /// Событие выполняется после создания новой записи (наполнение полей выполнено).
        /// Позволяет выполнить дополнительные пользовательские действия после создания новой записи.
        /// </summary>
        public static Event<NewEventHandler<Guid, SignRole>> OnMakeNew = new Event<NewEventHandler<Guid, SignRole>>();
	
        /// <summary>
        /// Событие выполняется перед процедурами расчета и проверки.
        /// Позволяет выполнить дополнительные пользовательские действия перед расчетом и проверкой.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> OnComplete = new Event<EntityEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется в процессе расчета.
        /// Позволяет выполнить дополнительные пользовательские действия в процессе расчета.
        /// </summary>
        public static Event<CalculationEventHandler<SignRole>> OnCalculate = new Event<CalculationEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется в конце проверки.
        /// Позволяет выполнить дополнительные пользовательские действия после проверки.
        /// </summary>
        public static Event<ValidateEventHandler<SignRole>> OnValidate = new Event<ValidateEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется после установки значений полей по умолчанию.
        /// Позволяет выполнить дополнительные пользовательские действия с установленными значениями по умолчанию.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> OnApplyRules = new Event<EntityEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется до сохранения записи в БД.
        /// Позволяет выполнить пользовательские действия перед сохранением записи в БД.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> BeforeStore = new Event<EntityEventHandler<SignRole>>();

        /// <summary>
        /// Событие выполняется после сохранения записи в БД.
        /// Позволяет выполнить пользовательские действия после сохранения записи в БД.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> AfterStore = new Event<EntityEventHandler<SignRole>>();

        /// <summary>
        /// Событие выполняется до удаления записи из БД.
        /// Позволяет выполнить пользовательские действия перед удалением записи из БД.
        /// </summary>
        public static Event<DeleteEventHandler<Guid, SignRole>> BeforeDelete = new Event<DeleteEventHandler<Guid, SignRole>>();

        /// <summary>
        /// Событие выполняется после удаления записи из БД.
        /// Позволяет выполнить пользовательские действия после удаления записи из БД.
        /// </summary>
        public static Event<DeleteEventHandler<Guid, SignRole>> AfterDelete = new Event<DeleteEventHandler<Guid, SignRole>>();
	
        /// <summary>
        /// Событие выполняется перед пометкой записи на удаление.
        /// Позволяет выполнить пользовательские действия перед пометкой записи на удаление.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> BeforeKill = new Event<EntityEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется после пометки записи на удаление.
        /// Позволяет выполнить пользовательские действия после пометки записи на удаление.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> AfterKill = new Event<EntityEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется перед снятием пометки на удаление записи.
        /// Позволяет выполнить пользовательские действия перед снятием с записи пометки на удаление.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> BeforeRevive = new Event<EntityEventHandler<SignRole>>();
	
        /// <summary>
        /// Событие выполняется после снятия пометки на удаление записи.
        /// Позволяет выполнить пользовательские действия после снятия с записи пометки на удаление.
        /// </summary>
        public static Event<EntityEventHandler<SignRole>> AfterRevive = new Event<EntityEventHandler<SignRole>>();

        public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
	}

	public partial class SignRole
	{
		/// <summary>
		/// Параметры выборки данных для типа SignRole
		/// </summary>
		[Metadata(typeof(SignRole), "Parameters", true)]
		public partial class Parameters : Ragtime.Data.Parameters
		{
			public bool WithKilled { get; set; }

			public static Ragtime.Metadata.Parameter.Collection Metadata {
				get { return SignRole.Metadata.Parameters;}
			}
		
			public static Ragtime.Metadata.Parameter WithKilledMetadata {
				get { return Metadata.Get(nameof(WithKilled));}
			}
			
			public override void Complete()
			{
				if (!HasValue(nameof(WithKilled))) WithKilled = false;
			}
	
			public override void Validate()
			{
				base.ValidateRequired(Metadata);
			}
			
			public TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}
	}	
	public partial class SignRole
	{
		/// <summary>
		/// Класс, представляющий набор правил обработки типа SignRole.
		/// </summary>
		[GeneratedCode("Ragtime", "0")]
		public partial class RuleSet : IRuleSet
		{
			public FieldState Ref = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState FamilyRef = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Presentation = new FieldState
				{
					ReadOnly = true
					,
					Hidden = false
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Hidden = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Log = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
            [JsonIgnore]
			public FieldState Slaves = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Ver = new FieldState
				{
					ReadOnly = false
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Killed = new FieldState
				{
					ReadOnly = true
					,
					Hidden = true
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
            [JsonIgnore]
			public FieldState LookupText = new FieldState
				{
					ReadOnly = false
					,
					Hidden = false
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Code = new FieldState
				{
					ReadOnly = false
					,
					Hidden = false
					,
					Required = false
					,
					Recommended = false
					,
					Disabled = false
				};
			public FieldState Name = new FieldState
				{
					ReadOnly = false
					,
					Hidden = false
					,
					Required = true
					,
					Recommended = true
					,
					Disabled = false
				};

			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

			public void ForEach(Action<FieldState> action)
			{
				if(action == null) return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Code);
				action(Name);
				foreach (var item in Traits.Values) item.ForEach(action);
			}
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
	}
	
	public partial class SignRole
	{
		[Ragtime.DataService.Service("Ragtime.SignSheet.SignRole")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.Method]
			public static void Query2d574b57aa824ed594c036263294cd72(Ragtime.DataService.Call call)
			{
				var result = SignRole.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<SignRole>>("filter")).ToArray();
				call.SetResult(result, new SerializerSettings());
			}
		}
	}
	
	public partial class SignRole
	{
		public class Diff
		{
			private EntityDiff.Builder _Result = new EntityDiff.Builder();

			public EntityDiff Get(SignRole oldEntity, SignRole newEntity)
			{
				CompareSignRole(oldEntity, newEntity);
				return _Result.Build();
			}

			private bool CompareSignRole(SignRole left, SignRole right)
			{
				var changed = false;
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Ref"), left.Ref != right.Ref);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("FamilyRef"), left.FamilyRef != right.FamilyRef);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Presentation"), left.Presentation != right.Presentation);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Hidden"), left.Hidden != right.Hidden);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Ver"), left.Ver != right.Ver);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Killed"), left.Killed != right.Killed);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("LookupText"), left.LookupText != right.LookupText);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Code"), left.Code != right.Code);
				changed |= _Result.Set(SignRole.Metadata.Fields.GetGetter("Name"), left.Name != right.Name);
				return changed;
			}

			private bool CompareSignRole(IReadOnlyList<SignRole> left, IReadOnlyList<SignRole> right)
			{
				var changed = false;
				if (left == right) changed = false;
				else if (left == null || right == null) changed = true;
				else if (left.Count != right.Count) changed = true;
				else
				{
					for (var index = 0; index < left.Count; index++)
					{
						if (CompareSignRole(left[index], right[index]))
						{
							changed = true;
							break;
						}
					}
				}
				return _Result.Set(SignRole.Metadata, changed);
			}
		}
	}
}
