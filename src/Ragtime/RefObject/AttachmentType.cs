using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

using LinqToDB;

using Ragtime;
using Ragtime.ViewModel;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Data;
using _Metadata = Ragtime.Metadata;
using Ragtime.Doc;
using Ragtime.RefObject;
using Ragtime.Serialization;

using Document = System.Xml.Linq.XDocument;
using Converter = System.ComponentModel.TypeConverter;
using Dev = Ragtime.Dev;

namespace Ragtime.RefObject
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACqVTzU7bQBB+ldXe7dhJXIpkB6UmgUgVREnoFS32Jmxle6P1GhFOCLWn3Dgi9R2iFiR+k1dYPwmv0LGdEJGWiKqyNPJ+npnv+2a8zw8ze+s0DNAJFTHjkYNN3cCIRh73WTRwcCL72ke8VbM7tL9/9JV6ErV8BzdMY+OTYW5q1Y16VauarqXVK1Zds8rNhmtWXMv8AG32SEjjIfGogztkIFlI9Zc2xVcH16Uk3nFII9kbDSlGXe+YhuTLQk4Z1+xt7tXUpbpV10jN0nN4uYd4o2bqAeITPFP1S01R+k1N1B2AE7uU1dhdyQUZ0DnTXMLhKmMJEqmXCCZHaCchAuy9TsnBPO+AIZcMZa7s3xThRWE7SAQJFuXp+I0G6Tj9viyfqp85f5PRwJ/bcbkP4jN9Do6lgG3B8ArDepedAWrBCg6YvlR8BY2uMeokAY31Vr8RDuUIdikEF0u0x/lnnq1+jq/QZnE9bdmyVnh/gI1b9Zg7AytweoLzzX8qcXmYbWi9GNMw/jaFx0JNeqEm+fTv3s3aFjQGVpI1W09dMYo57DLfp0DcEwlM7g8agCOPyOJHLL3cj9pvK/BOwpsDAAA=", true)]
	[LinqToDB.Mapping.TableAttribute("Ragtime_AttachmentType", IsColumnAttributeRequired = true)]
	[Ragtime.Metadata.MetadataLocationAttribute("Ragtime", "Ragtime.RefObject.AttachmentType", "Ragtime.RefObject.AttachmentType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\RefObject\\Attachments\\AttachmentType.metadata")]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(AttachmentType), "e107b019-47a4-41c5-a35a-52fec13c5160", "")]
	

	public class AttachmentType
	:
	Ragtime.Security.IAny, IRefObject, IReferencable, IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	
	{
	
	public static Ragtime.Metadata.RefObject Metadata
	{
		get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(AttachmentType), true); }
	}
	
	public Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }
	
	
	
	// -------------------------------------------------------------------------
	// Реквизиты
	// -------------------------------------------------------------------------
	
	
	private System.Guid ΞRef;
	[LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Guid, Name = "Ref")]
	
	public System.Guid Ref
	
	{
		get { return ΞRef; }
		set
		{
			ΞRef = value;
			DoAfterChangeRef(value);
		}
	}
	private void DoAfterChangeRef(System.Guid value) { LinkTableParts(false); }
	
	public static Ragtime.Metadata.Field RefMetadata
	{
		get { return Metadata.Fields.Get("Ref"); }
	}
	
	
	private System.Guid ΞFamilyRef;
	[LinqToDB.Mapping.ColumnAttribute("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Guid, Name = "FamilyRef")]
	
	public System.Guid FamilyRef
	
	{
		get { return ΞFamilyRef; }
		set
		{
			ΞFamilyRef = value;
		}
	}
	
	public static Ragtime.Metadata.Field FamilyRefMetadata
	{
		get { return Metadata.Fields.Get("FamilyRef"); }
	}
	
	
	private string ΞPresentation;
	[LinqToDB.Mapping.ColumnAttribute("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.NVarChar, Length = 305, Name = "Presentation", Null = true)]
	
	public string Presentation
	
	{
		get { return ΞPresentation; }
		set
		{
			ΞPresentation = value;
		}
	}
	
	public static Ragtime.Metadata.Field PresentationMetadata
	{
		get { return Metadata.Fields.Get("Presentation"); }
	}
	
	
	private bool ΞHidden;
	[LinqToDB.Mapping.ColumnAttribute("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Boolean, Name = "Hidden")]
	
	public bool Hidden
	
	{
		get { return ΞHidden; }
		set
		{
			ΞHidden = value;
		}
	}
	
	public static Ragtime.Metadata.Field HiddenMetadata
	{
		get { return Metadata.Fields.Get("Hidden"); }
	}
	
	
	private List<Ragtime.Log> ΞLog;
	
	public List<Ragtime.Log> Log
	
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
	
	public static Ragtime.Metadata.Field LogMetadata
	{
		get { return Metadata.Fields.Get("Log"); }
	}
	
	
	private List<IRefObject> ΞSlaves;
	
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
	private void DoLoadSlaves(ref List<IRefObject> value)
	{
		value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
	}
	
	public static Ragtime.Metadata.Field SlavesMetadata
	{
		get { return Metadata.Fields.Get("Slaves"); }
	}
	
	
	private System.Guid ΞVer;
	[LinqToDB.Mapping.ColumnAttribute("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Guid, Name = "Ver")]
	
	public System.Guid Ver
	
	{
		get { return ΞVer; }
		set
		{
			ΞVer = value;
		}
	}
	
	public static Ragtime.Metadata.Field VerMetadata
	{
		get { return Metadata.Fields.Get("Ver"); }
	}
	
	
	private bool ΞKilled;
	[LinqToDB.Mapping.ColumnAttribute("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Boolean, Name = "Killed")]
	
	public bool Killed
	
	{
		get { return ΞKilled; }
		set
		{
			ΞKilled = value;
		}
	}
	
	public static Ragtime.Metadata.Field KilledMetadata
	{
		get { return Metadata.Fields.Get("Killed"); }
	}
	
	
	private System.Guid ΞLabelThumbprint;
	[LinqToDB.Mapping.ColumnAttribute("LabelThumbprint", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.Guid, Name = "LabelThumbprint")]
	
	public System.Guid LabelThumbprint
	
	{
		get { return ΞLabelThumbprint; }
		set
		{
			ΞLabelThumbprint = value;
		}
	}
	
	public static Ragtime.Metadata.Field LabelThumbprintMetadata
	{
		get { return Metadata.Fields.Get("LabelThumbprint"); }
	}
	
	
	private string ΞLookupText;
	[LinqToDB.Mapping.ColumnAttribute("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.NVarChar, Length = 1000, Name = "LookupText", Null = true)]
	
	public string LookupText
	
	{
		get { return ΞLookupText; }
		set
		{
			ΞLookupText = value;
		}
	}
	
	public static Ragtime.Metadata.Field LookupTextMetadata
	{
		get { return Metadata.Fields.Get("LookupText"); }
	}
	
	
	private string ΞCode;
	[LinqToDB.Mapping.ColumnAttribute("Code", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.NVarChar, Length = 50, Name = "Code", Null = true)]
	
	public string Code
	
	{
		get { return ΞCode; }
		set
		{
			ΞCode = value;
		}
	}
	
	public static Ragtime.Metadata.Field CodeMetadata
	{
		get { return Metadata.Fields.Get("Code"); }
	}
	
	
	private string ΞName;
	[LinqToDB.Mapping.ColumnAttribute("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.NVarChar, Length = 255, Name = "Name", Null = true)]
	
	public string Name
	
	{
		get { return ΞName; }
		set
		{
			ΞName = value;
		}
	}
	
	public static Ragtime.Metadata.Field NameMetadata
	{
		get { return Metadata.Fields.Get("Name"); }
	}
	
	
	private string ΞComment;
	[LinqToDB.Mapping.ColumnAttribute("Comment", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
	[Ragtime.Data.ColumnDeclarationAttribute(DataType = LinqToDB.DataType.NVarChar, Length = 1000, Name = "Comment", Null = true)]
	
	public string Comment
	
	{
		get { return ΞComment; }
		set
		{
			ΞComment = value;
		}
	}
	
	public static Ragtime.Metadata.Field CommentMetadata
	{
		get { return Metadata.Fields.Get("Comment"); }
	}
	
	
	private BitVector32 ΞHasValue;
	
	private bool GetHasValue(int flag)
	{
		return ΞHasValue[1 << flag];
	}
	
	private void SetHasValue(int flag, bool value = true)
	{
		ΞHasValue[1 << flag] = value;
	}
	

  // ---------------------------------------------------------------------------
  // Конструкторы
  // ---------------------------------------------------------------------------
  
	public AttachmentType() { }
	
	
	// ---------------------------------------------------------------------------
  // Устаревшее
  // ---------------------------------------------------------------------------
  
  
  public void MakeNew()
  {
		BeforeMakeNew.Delegate?.Invoke(this);
		
		var sourceRef = this.Ref;
		this.Ref = System.Guid.Empty;
		FamilyRef = System.Guid.Empty;
		Killed = false;
		
		OnMakeNew.Delegate?.Invoke(this, sourceRef);
  }
	
	
		// -------------------------------------------------------------------------
		// Записи
		// -------------------------------------------------------------------------
		
		public static LinqToDB.ITable<AttachmentType> Table()
		{
			return Database.GetTable<AttachmentType>();
		}
		
		public static LinqToDB.ITable<T> Table<T>() where T : AttachmentType
		{
			return Database.GetTable<T>();
		}
		
		public static LinqToDB.ITable<AttachmentType> Table(bool withCalculatedFields)
		{
			return Database.GetTable<AttachmentType>();
		}
		
		public static IQueryable<AttachmentType> ApplyParameters(IQueryable<AttachmentType> data, AttachmentType.Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			
			data = Ragtime.TableViewer.TableFilterExtensions.Where(data, parameters.GetFilter<AttachmentType>());
			if(!parameters.WithKilled) data = data.Where(@_ => !@_.Killed);
			
			return data;
		}
		
		public static IQueryable<AttachmentType> Records(
			bool withKilled, 
			bool withHidden
		) {
			
			IQueryable<AttachmentType> data;
			
			
			data = Table(true);
			if(!withKilled) data = data.Where(@_ => !@_.Killed);
			if(!withHidden) data = data.Where(@_ => !@_.Hidden);
			
			
			return data;
		}
		
		public static IQueryable<AttachmentType> Records()
		{
			return Records(false, false);
		}
		
		public static IQueryable<AttachmentType> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}
		
		
	
  // ---------------------------------------------------------------------------
  // Реквизит Presentation
  // ---------------------------------------------------------------------------


public void GeneratePresentation()
{
this.Presentation = null;
if (Presentation == null || Presentation == "") this.Presentation = Name != null ? Name : ""; 
}

		
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("e107b019-47a4-41c5-a35a-52fec13c5160"), @ref) ?? defaultValue;
		}
		
		[InitAttribute]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("e107b019-47a4-41c5-a35a-52fec13c5160");
			OnMakeNew.Add((AttachmentType e, Guid sourceRef) => { e.Presentation = null; }, "Presentation", new[]{"Numerator"});
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[]{"Numerator"});
			Ragtime.Presentation.Service.RegisterProvider(typeId, RefObject.Presentation.Provider);
			
			AfterStore.Add(e => Record.Update(e), "Presentation", new[]{"Numerator"});
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", new[]{"Numerator"});
		}
		
		

	// ---------------------------------------------------------------------------
	// Чтение и запись
	// ---------------------------------------------------------------------------
	
	

		// -------------------------------------------------------------------------
		// Чтение
		// -------------------------------------------------------------------------
		
		public static AttachmentType Get(System.Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			
			
			// Если не создан
			OperationError.ThrowIf(result == null, "C549B6378222.AttachmentType", String.Format("AttachmentType не найден.Ref={0}", @ref));
			
			
			return result;
		}
		
		public static AttachmentType TryGet(System.Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).Where(@_ => @_.Ref == @ref).FirstOrDefault();
			
			if(result != null && withTableParts) result.LoadTableParts();
			
			return result;
		}
		
		
		// -------------------------------------------------------------------------
		// Запись
		// -------------------------------------------------------------------------
		
		public void Write()
		{
			using(var tx = Database.Current.EnterTransaction())
			{
				
				Complete();
				
				Calculate();
				Validate();
				
				Store();
				
				
				
				tx.Commit();
			}
		}
		
		public static void Write(IEnumerable<AttachmentType> records)
		{
			using(var tx = Database.Current.EnterTransaction())
			{
				
				foreach(var _rec in records)
				{
					_rec.Complete();
					
					_rec.Calculate();
					_rec.Validate();
				}
				
				Store(records);
				
				
				
				tx.Commit();
			}
		}
		
		
		// -------------------------------------------------------------------------
		// Заполнение
		// -------------------------------------------------------------------------
		
		public void Complete()
		{
			Ver = Guid.NewGuid();
			
			
			OnComplete.Delegate?.Invoke(this);
			
			
			ApplyRules();
			
			
			if(FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}
		
		
		// -------------------------------------------------------------------------
		// Вычисление
		// -------------------------------------------------------------------------
		
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();

			Action<IEnumerable<string>> setResult = value => { foreach(var _ in value) { result.Add(_); } };
			
			
			OnCalculate.Delegate?.Invoke(this, sources, setResult);
			
			return result;
		}
		
		
		// -------------------------------------------------------------------------
		// Валидация
		// -------------------------------------------------------------------------
		
		public void Validate()
		{
			AttachmentType old = null;
			System.Func<AttachmentType> getOld = () =>
			{
				if(old == null && Ref != Guid.Empty)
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
				if(diff == null) diff = (new Diff()).Get(getOld(), this);
			
				return diff;
			};
			
			
			var _rules = GetRuleSet(this);
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			
			
			if(_rules.Ref.Required == true) ApplicationError.ThrowIf(Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
			if(_rules.FamilyRef.Required == true) ApplicationError.ThrowIf(FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
			if(_rules.Presentation.Required == true) ApplicationError.ThrowIf((Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
			if(_rules.Hidden.Required == true) ApplicationError.ThrowIf(Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			if(_rules.Ver.Required == true) ApplicationError.ThrowIf(Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
			if(_rules.Killed.Required == true) ApplicationError.ThrowIf(Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
			if(_rules.LabelThumbprint.Required == true) ApplicationError.ThrowIf(LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
			if(_rules.LookupText.Required == true) ApplicationError.ThrowIf((LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
			if(_rules.Code.Required == true) ApplicationError.ThrowIf((Code?.Trim() ?? "") == "", () => "Поле 'Код': значение не указано. Расположение: " + location);
			if(_rules.Name.Required == true) ApplicationError.ThrowIf((Name?.Trim() ?? "") == "", () => "Поле 'Наименование': значение не указано. Расположение: " + location);
			if(_rules.Comment.Required == true) ApplicationError.ThrowIf((Comment?.Trim() ?? "") == "", () => "Поле 'Комментарий': значение не указано. Расположение: " + location);
			
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}
		
		
		// -------------------------------------------------------------------------
		// Применение правил
		// -------------------------------------------------------------------------
		
		public void ApplyRules()
		{
			if(Ref.IsNullOrEmpty()) Ref = DbId.New();
			
			if(Presentation != null && Presentation.Length > 305) Presentation = Presentation.Substring(0, 305);
			if(LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			
			LabelThumbprint = Guard.CreateLabel(this);
			
			
			OnApplyRules.Delegate?.Invoke(this);
		}
		
	
	
public void Store()
{
	using(var tx = Database.Current.EnterTransaction())
	{
		ΞPreStore();
		BeforeStore.Delegate?.Invoke(this);
		
		
		Database.InsertOrReplace(this);
		WriteLog();
		
		
		AfterStore.Delegate?.Invoke(this);
		
		
		tx.Commit();
	}
	
	Signal.Notify(Metadata.Id, FamilyRef, Ver);
}
	
	public static void Store(IEnumerable<AttachmentType> records)
	{
		using(var tx = Database.Current.EnterTransaction())
		{
			
			foreach(var rec in records)
			{
				rec.ΞPreStore();
				BeforeStore.Delegate?.Invoke(rec);
			}
			
			
			Database.Merge(records);
			WriteLog(records);
			
			foreach(var rec in records)
			{
				AfterStore.Delegate?.Invoke(rec);
			}
			
			tx.Commit();
		}
		
		foreach(var rec in records) Signal.Notify(Metadata.Id, rec.FamilyRef, rec.Ver);
	}
	
	private void ΞPreStore()
	{
		var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
		
		if(Presentation != null && Presentation.Length > 305) Presentation = Presentation.Substring(0, 305);
		if(LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
		ApplicationError.ThrowIf(Code != null && Code.Length > 50, () => "Поле 'Код' слишком длинное. Расположение: " + location);
		ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Наименование' слишком длинное. Расположение: " + location);
		ApplicationError.ThrowIf(Comment != null && Comment.Length > 1000, () => "Поле 'Комментарий' слишком длинное. Расположение: " + location);
	}
	
	public static void Delete(Guid @ref)
	{
		AttachmentType old;
		using(Database.UseMarsClone())
		{
			old = TryGet(@ref);
		}
		
		Delete(@ref, () => old);
	}
	
	private static void Delete(Guid @ref, Func<AttachmentType> getOld)
	{
		using(var tx = Database.Current.EnterTransaction())
		{
			
			BeforeDelete.Delegate?.Invoke(@ref, getOld);
			
			_Delete(@ref);
			
			AfterDelete.Delegate?.Invoke(@ref, getOld);
			
			
			tx.Commit();
		}
	}
	
	private static void _Delete(Guid @ref)
	{
		Table().Where(@_ => @_.Ref == @ref).Delete();
	}
	
	void IRefObject._Delete()
	{
		_Delete(this.Ref);
	}
	
	public void Delete()
	{
		AttachmentType.Delete(Ref, () => this);
	}
	
	public void Kill()
	{
		using(var tx = Database.Current.EnterTransaction())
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
		OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
		
		using(var tx = Database.Current.EnterTransaction())
		{
			BeforeRevive.Delegate?.Invoke(this);
			
			Killed = false;
			Write();
			
			AfterRevive.Delegate?.Invoke(this);
			
			
			tx.Commit();
		}
	}
	
	
	// ---------------------------------------------------------------------------
	// Представление в рабочей среде
	// ---------------------------------------------------------------------------
	
	
	public void Present()
	{
	}
	
	// ---------------------------------------------------------------------------
	// Регистрация
	// ---------------------------------------------------------------------------
	
	public void WriteLog() { Ragtime.RefObject.Log.CodeHelper.WriteLog(this); }
	
	public static void WriteLog(IEnumerable<AttachmentType> records) { Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata); }
	
	
		public void AddLog(Ragtime.Log logRecord) { Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord); }
		public Ragtime.Log AddLog(Action<Ragtime.Log> init) { return Ragtime.RefObject.Log.CodeHelper.AddLog(this, init); }
		public Ragtime.Log[] GetLog(string op = null) { return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op); }
		

	
	Guid IReferencable.TypeId { get { return GetMetadata().Id; } }
	
	
	public IEnumerable<object> GetTablePart(string name)
	{
		switch (name)
		{
			default: throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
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
	
	
	[InitAttribute]
	static void ΞApiInitΞ()
	{
		Ref<AttachmentType>.Initialize();
		Array<Ref<AttachmentType>>.Initialize();
		
		OnDeserialized += e => e.LinkTableParts(true);
	}
	
	public static EntityEventHandler<AttachmentType> OnDeserialized;
	[System.Runtime.Serialization.OnDeserialized]
	void ΞOnDeserializedΞ(StreamingContext context)
	{
		OnDeserialized?.Invoke(this);
	}
	
	// -------------------------------------------------------------------------
	// Охрана
	// -------------------------------------------------------------------------
	
	public static AttachmentTypeGuard Guard
	{
		get	{ return new AttachmentTypeGuard(); }
	}
	
	IGuard IRefObject.Guard
	{
		get { return Guard; }
	}
	
	public static IQueryable<AttachmentType> PermittedRecords(bool withKilled)
	{
		return Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);
	}
	
	public static IQueryable<AttachmentType> PermittedRecords()
	{
		return PermittedRecords(false);
	}
	
	// -------------------------------------------------------------------------
	// Устаревшее
	// -------------------------------------------------------------------------
	
	bool IRefObject.IsFolder { get { return false; } set { } }
	
	
  // ---------------------------------------------------------------------------
  // Полнотекстовый поиск
  // ---------------------------------------------------------------------------
  
  
  public void GenerateLookupText()
  {
    var bld = new FullTextBuilder();
    bld.Add(Presentation);
    bld.Add(Code, true);
    
    LookupText = bld.Build();
  }
  
  
  [Runtime.Init]
  public static void ΞFullTextLookupInitΞ()
  {
  	OnMakeNew.Add((e, sourceRef) => { e.LookupText = null; }, "FullText", new[]{"Presentation"});
    OnComplete.Add(e => { e.GenerateLookupText(); }, "FullText", new[]{"Presentation"});	
  }
  
  
	// ---------------------------------------------------------------------------
	// Признаки
	// ---------------------------------------------------------------------------
  
	private Traits ΞTraits;
	
	public T GetTrait<T>(bool create = false) where T : ITrait 
	{ 
		return ΞTraits.Get<T>(this, create);
	}
	
	public IEnumerable<ITrait> GetTraits() 
	{ 
		return ΞTraits.GetActive(this);
	}
	
	public void SetTrait<T>(T value) where T : ITrait
	{
		ΞTraits.Set(this, value);
	}
	
	public void RemoveTrait<T>()
	{
		ΞTraits.Remove<T>();
	}
	
	ref Traits IRefObject.Traits
	{ 
		get { return ref this.ΞTraits; }
	}
	
	public static void OnQueryTrait<T>(System.Func<AttachmentType, T> handler) where T : ITrait
	{
		Traits.SetQueryTraitHandle(
			ownerType: typeof(AttachmentType), 
			traitType: typeof(T), 
			value: a => handler(a as AttachmentType)
		);
	}
	
	[Ragtime.Runtime.InitAttribute]
	public static void ΞTraitsInitΞ()
	{
		var type = typeof(AttachmentType);
		
		if(!Trait.Exists(type)) return;
		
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
  
  
  
	// ---------------------------------------------------------------------------
	// Вложенные элементы
	// ---------------------------------------------------------------------------

	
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
		return new TypedRef
		{
			
		};
	}



 
	[Ragtime.Runtime.InitAttribute]
	private static void ΞSlavesInitΞ()
	{
			
		AfterStore.Add(e =>
		{
			if(e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
		});
		
		AfterDelete.Add((@ref, getOld) =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<AttachmentType>(Metadata.Id, @ref);
		});
		
		AfterKill.Add(e =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<AttachmentType>(Metadata.Id, e.Ref);
			e.ΞSlaves = null;
			e.SetHasValue(1, false);
		});
		
		AfterRevive.Add(e =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<AttachmentType>(Metadata.Id, e.Ref);
			e.ΞSlaves = null;
			e.SetHasValue(1, false);
		});

		BeforeMakeNew.Add(e =>
		{
			e.Slaves = e.Slaves;
		});
		
		OnMakeNew.Add((e, sourceRef) =>
		{
			foreach(var rec in e.Slaves)
			{
				rec.MakeNew();
			}
			
		});
	}
	
    
  // ---------------------------------------------------------------------------
  // Импорт-экспорт
  // ---------------------------------------------------------------------------
  
  Ragtime.Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata { get { return Metadata; } }
  string Ragtime.ImportExport.IExportable.GetKey() { return string.Format("{0}[{1}]", Metadata.FullName, this.Ref); }
  string Ragtime.ImportExport.IExportable.Title { get { return Metadata.Ui.Caption + " - " + this.Presentation; } }
  void Ragtime.ImportExport.IExportable.Validate() { ImportExport.CodeHelper.ExportValidate(this); }
  IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() { return this.Slaves.Cast<Ragtime.ImportExport.IExportable>(); }

  string Ragtime.ImportExport.IImportable.GetKey() { return string.Format("{0}[{1}]", Metadata.FullName, this.Ref); }
  string Ragtime.ImportExport.IImportable.Title { get { return Metadata.Ui.Caption + " - " + this.Presentation; } }
  bool Ragtime.ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) { return ImportExport.CodeHelper.ImportPrepare(this, data); }
  void Ragtime.ImportExport.IImportable.Write() { this.Write(); }
  void Ragtime.ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) { ImportExport.CodeHelper.ImportDelete(this, data); }
	
	

	#region DataService

	[Ragtime.DataService.ServiceAttribute("Ragtime.RefObject.AttachmentType")]
	internal class ΞDataServiceΞ
	{
		[Ragtime.DataService.MethodAttribute]
		public static void Querye107b01947a441c5a35a52fec13c5160(Ragtime.DataService.Call call)
		{
			var result = AttachmentType.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<AttachmentType>>("filter"))
                .ToArray();
			call.SetResult(result, new Serialization.SerializerSettings());
        }
	}

	#endregion
	
	// -------------------------------------------------------------------------
	// События
	// -------------------------------------------------------------------------

	
	
	public static Event<EntityEventHandler<AttachmentType>> BeforeMakeNew = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<NewEventHandler<System.Guid, AttachmentType>> OnMakeNew = new Event<NewEventHandler<System.Guid, AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> OnComplete = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<Ragtime.Calculation.CalculationEventHandler<AttachmentType>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<AttachmentType>>();
	public static Event<ValidateEventHandler<AttachmentType>> OnValidate = new Event<ValidateEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> OnApplyRules = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> BeforeStore = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> AfterStore = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<DeleteEventHandler<System.Guid, AttachmentType>> BeforeDelete = new Event<DeleteEventHandler<System.Guid, AttachmentType>>();
	public static Event<DeleteEventHandler<System.Guid, AttachmentType>> AfterDelete = new Event<DeleteEventHandler<System.Guid, AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> BeforeKill = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> AfterKill = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> BeforeRevive = new Event<EntityEventHandler<AttachmentType>>();
	public static Event<EntityEventHandler<AttachmentType>> AfterRevive = new Event<EntityEventHandler<AttachmentType>>();
	
	
	public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
 
    

// -------------------------------------------------------------------------
// Параметры
// -------------------------------------------------------------------------

[_Metadata.MetadataAttribute(typeof(Ragtime.RefObject.AttachmentType), "Parameters", true)]
public class Parameters : Ragtime.Data.Parameters
{
	public static _Metadata.Parameter.Collection Metadata
	{ 
		get { return AttachmentType.Metadata.Parameters; }
	}
	
	public bool WithKilled { get; set; }
	public static _Metadata.Parameter WithKilledMetadata
	{
		get { return AttachmentType.Metadata.Parameters.Get("WithKilled"); }
	}
	
	public override void Complete()
	{
		if(!HasValue("WithKilled")) WithKilled = false;
	}

	public override void Validate()
	{
		ValidateRequired(Metadata);
	}
	
	public Ragtime.TableViewer.TableFilter GetFilter<T>()
	{
		return GetFilter<T>(Metadata);
	}
	
}


	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
	public class RuleSet : Ragtime.ViewModel.IRuleSet
	{
		public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState{ ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState{ ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public Ragtime.ViewModel.FieldState LabelThumbprint = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false, };
		
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false, };
		public Ragtime.ViewModel.FieldState Code = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false, };
		public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false, };
		public Ragtime.ViewModel.FieldState Comment = new Ragtime.ViewModel.FieldState{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false, };

		public readonly Dictionary<System.Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<System.Guid, Ragtime.ViewModel.IRuleSet>();
		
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
			action(Comment);
			
			foreach(var trait in Traits.Values) trait.ForEach(action);
		}
		
		public void ReadOnly() => ForEach(a => a.ReadOnly = true);
		public void TurnRecommendedIntoRequired() => ForEach(a => { if(a.Recommended == true) a.Required = true; });
    }
	

	public static RuleSet GetRuleSet(object _entity)
	{
		var entity = _entity as AttachmentType;
		var result = new RuleSet() ;
		
		if(entity != null) 
			foreach(var trait in entity.ΞTraits.GetActive(entity))
				result.Traits[trait.TypeId] = trait.GetRuleSet();
		
		result.TurnRecommendedIntoRequired();
		if(entity?.Killed == true) result.ReadOnly();
		
		return result;
	}

    // -------------------------------------------------------------------------
	// Сравнение
	// -------------------------------------------------------------------------
    

	public class Diff
	{
		
		public EntityDiff Get(AttachmentType a, AttachmentType b)
		{
            CompareAttachmentType(a, b);
			return _Result.Build();
		}
		
		
		private bool CompareAttachmentType(AttachmentType a, AttachmentType b)
		{
			bool r = false;
			if (a == null || b == null) return _Result.Set(AttachmentType.Metadata, a != b);
			
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Code"), a.Code != b.Code);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
			r |= _Result.Set(AttachmentType.Metadata.Fields.GetGetter("Comment"), a.Comment != b.Comment);
			return r;
		}
		
		private EntityDiff.Builder _Result = new EntityDiff.Builder();
		
		private bool CompareAttachmentType(IReadOnlyList<AttachmentType> a, IReadOnlyList<AttachmentType> b)
		{
			bool r = false;
			
			if(a == b) { r = false; }
			else if(a == null || b == null) { r = true; }
			else if(a.Count != b.Count) { r = true; }
			else {
				
			    for(int i = 0; i < a.Count; i++)
			    {
			        if(CompareAttachmentType(a[i], b[i])) { r = true; break; }
			    }
			}
			
			return _Result.Set(AttachmentType.Metadata, r);
		}
	}

}
}
