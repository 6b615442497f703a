using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ragtime.BusinessAnalisys.Schema;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

#pragma warning disable 219, 612, 618



// <META>
// <METADATA>
//   <DATABASE>Ragtime.BusinessAnalisys</DATABASE>
//   <NAMESPACE>Ragtime.BusinessAnalisys</NAMESPACE>
//   <CLASS>Role</CLASS>
//   <HANDLERS>
//     <ASSEMBLY>Ragtime.BusinessAnalisys</ASSEMBLY>
//   </HANDLERS>
// </METADATA>
// </META>

namespace Ragtime.BusinessAnalisys
{
	[MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Role", "Ragtime.BusinessAnalisys.Role", @"C:\Work\Ragtime\Ragtime.PG\Main\BusinessAnalisys\Ragtime.BusinessAnalisys\Src\Role\Role.metadata")]
	[MetadataItem(typeof(Role), "a1b1973d-0a4f-4413-bf70-807ede1ab144", "")]
	[GeneratedCode("Ragtime", "0")]
	[Table("Ragtime_BusinessAnalisys_Role", IsColumnAttributeRequired = true)]
	
	/// <summary>
	///  БизнесАнализ.Роль 
	///  Справочник. Роль 
	///  Тип хранения: Группы
	///  
	///  Создаёт пользователь с ролью Администратор
	///  Данные о создании записи: 02.09.2016 16:15:10 ;
	///  Данные о последнем изменении: 24.02.2020 11:36:32 
	/// </summary>
	[MetadataAttribute("H4sIAAAAAAAACn1Sy04CMRT9laZrZmBkCJjwCAgkbMTwWJMycyE1wwyZzii4QhJdmfAFGj/BEIkoAr/Q+RJ/wTs8FFm4aHt77uk957b9WqzTuUHPIlfgCu7YGaqpMUrANhyT290M9b2OkqK5bLoGnWr7EgyPVMwMzWsF7TQZLyqxvF5WdF2LK4VyMqakYslSsaTlC5quU3LOeiD6zIAMrbGux3ugFnzBbRAibzOLi6HYkjDvWECz6SYnZ6zvbZzIZ7mSi+CB7qELy3eZtU/IOSXRbLoOhu9yb0iKXLC2BWjOc33Y5jzHZV3YS2wttI4ttDbaIb/MwTJ37GofXBaqYuOUFB0DdZ/kWs6CkXwJ7uU8mESInJJwKz/lB4J3BJdVMMYxQofvRC5DFMNXpI+D22AS0ndNYd2Gc6CzQ9SKqF7b4B60cWirYlLSGPYxEp6LL0TJrkm1zm8QTeDrHR0JZ0qaXP292Uf0/CanOC/lXM7+L3mSSGxqVmwTBnsbKLPREH9vKhL6Q27057tkvwHcTg83YwIAAA==", true)]
	public class Role : IElement, IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, ISlave, IExportable, IImportable
	{		
		[MetadataAttribute(typeof(Role), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static new Ragtime.Metadata.Parameter.Collection Metadata { get { return Role.Metadata.Parameters; } }
			public bool WithKilled {get; set;}
			public static Ragtime.Metadata.Parameter	WithKilledMetadata {get { return Metadata.Get("WithKilled"); }}
			public override void Complete ()
				{
					if (!HasValue("WithKilled")) WithKilled = false;
				}
			public override void Validate ()
				{
					ValidateRequired (Metadata);
				}
			public new TableFilter GetFilter<T> ()
				{
					return GetFilter<T>(Metadata);
				}

		}
		
		// Implementing IElement
		ElementType IElement.Type { get { return ElementType.Lane; } }
		
		public Role ParentRole;
		
		public string _Type {get; set; }
		
		public List<Flow> InFlows {get; set;}
		
		public List<Flow> OutFlows {get; set;}
		
		public IReadOnlyList<IDocState> InData { get { return new IDocState[0]; } }
		
		public IReadOnlyList<IDocAction> DocActions { get { return new IDocAction[0]; } }
		
		public IReadOnlyList<IDocState> OutData { get { return new IDocState[0]; } }
		
		IElement IElement.Container { get { return null; } }
		
		public string Key {get; set;}
		
		Role IElement.Role { get { return ParentRole; } set { ParentRole = value; } }
		
		
		[Client.Ui]
		public static Role TryGet(Guid operationRef, string id)
		{
			var result = Records().Where(_ => _.OperationRef == operationRef && _.Id == id).FirstOrDefault();
			if (result == null) result = new Role{ OperationRef = operationRef, Id = id};
			return result;
		}

	
		private System.Guid ΞRef;
		private System.Guid ΞFamilyRef;
		private System.String ΞPresentation;
		private System.Boolean ΞHidden;
		private List<Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private System.Guid ΞVer;
		private System.Boolean ΞKilled;
		private System.String ΞLookupText;
		private System.Guid ΞOperationRef;
		private Operation ΞOperation;
		private System.String ΞId;
		private System.String ΞName;
		private Traits ΞTraits;

	///<GENERATED/>
		public static Ragtime.Metadata.RefObject Metadata { get { return Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Role), true); } }
		public Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }
		
		///<summary>
		///Система присвоит уникальный идентификатор при записи документа
		///</summary>
		///<GENERATED/>
		[Column("Ref", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="Ref", DataType=DataType.Guid)]
		public System.Guid Ref 
		{
			get { return ΞRef; } 
			set { ΞRef = value; DoAfterChangeRef(value); } 
		}
		private void DoAfterChangeRef (System.Guid value)
				{
					LinkTableParts(false);
				}
		
		
		public static Ragtime.Metadata.Field RefMetadata { get { return Metadata.Fields.Get("Ref"); } }
		
		///<summary>
		///Помогает связать множество записей-версий
		///Нетронутые версии:
		///   У записей работы с документом одна FamilyRef. Каждая версия получает уникальный Ref и Ver.
		///   Время хранит только 2 версии, «последний» и «последний утвержденный».
		///После изменения и записи формируется новая запись (версия) и запись  работы с документом, но вместо Ref присваивается  записи FamilyRef. 
		///Равенство FamilyRef у записей работы означает, что это версии одного документа.
		///Клонированные версии:
		///При клонировании, созданной новой записи присваивается новый  FamilyRef. 
		///</summary>
		///<GENERATED/>
		[Column("FamilyRef", CanBeNull=false, DataType=DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="FamilyRef", DataType=DataType.Guid)]
		public System.Guid FamilyRef 
		{
			get { return ΞFamilyRef; } 
			set { ΞFamilyRef = value; } 
		}
		
		
		public static Ragtime.Metadata.Field FamilyRefMetadata { get { return Metadata.Fields.Get("FamilyRef"); } }
		
		///<summary>
		///Не обязательное.
		///</summary>
		///<GENERATED/>
		[Column("Presentation", CanBeNull=true, DataType=DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Presentation", DataType=DataType.NVarChar, Length=255, Null=true)]
		public System.String Presentation 
		{
			get { return ΞPresentation; } 
			set { ΞPresentation = value; } 
		}
		
		
		public static Ragtime.Metadata.Field PresentationMetadata { get { return Metadata.Fields.Get("Presentation"); } }
		
		///<summary>
		///Скрытые записи не доступны через выборки и запросы в прикладном слое клиента и на сервере.
		///</summary>
		///<GENERATED/>
		[Column("Hidden", CanBeNull=false, DataType=DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name="Hidden", DataType=DataType.Boolean)]
		public System.Boolean Hidden 
		{
			get { return ΞHidden; } 
			set { ΞHidden = value; } 
		}
		
		
		public static Ragtime.Metadata.Field HiddenMetadata { get { return Metadata.Fields.Get("Hidden"); } }
		
		public List<Log> Log 
		{
			get { if (GetHasValue(0)) return ΞLog; else { SetHasValue(0, true); return ΞLog; } } 
			set { ΞLog = value; SetHasValue(0, true); } 
		}
		
		
		public static Ragtime.Metadata.Field LogMetadata { get { return Metadata.Fields.Get("Log"); } }
		
		///<summary>
		///Подчиненные документы зависят от родительского документа и могут существовать только вместе с ним. Если удалить документ - то все подчиненные документы удаляются вместе с ним. Если отменить проведение документа, то все подчиненные документы помечаются на удаление.
		///</summary>
		///<GENERATED/>
		public List<IRefObject> Slaves 
		{
			get
			{ 
				if (GetHasValue(1)) return ΞSlaves; else 
				{
					DoLoadSlaves(ref ΞSlaves);
					SetHasValue(1, true);
					return ΞSlaves; 
				}
			} 
			set { ΞSlaves = value; SetHasValue(1, true); } 
		}	



		private void DoLoadSlaves (ref List<IRefObject> value)
		{
			value = RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}

		
		
		public static Ragtime.Metadata.Field SlavesMetadata { get { return Metadata.Fields.Get("Slaves"); } }
		
		///<summary>
		///Создаёт пользователь с ролью Администратор
		///Данные о создании записи: 02.09.2016 16:15:10 ;
		///Редактируют: 
		///1. Система при редактировании для отличия версий
		///2. Редактируют: 
		///БизнесАнализ.Роль (Справочник).Администратор
		///Модели: 
		///БизнесАнализ.ПользовательВПроекте (Документ).
		///Данные о последней записи: 08.09.2016 16:01:47
		///</summary>
		///<GENERATED/>
		[Column("Ver", CanBeNull=false, DataType=DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="Ver", DataType=DataType.Guid)]
		public System.Guid Ver 
		{
			get { return ΞVer; } 
			set { ΞVer = value; } 
		}
		
		
		public static Ragtime.Metadata.Field VerMetadata { get { return Metadata.Fields.Get("Ver"); } }
		
		///<summary>
		///Создаёт пользователь с ролью Администратор
		///Данные о создании записи: 02.09.2016 16:15:10 ;
		///Редактируют: 
		///Не указано
		///Модели: 
		///Не указано
		///Данные о последней записи: 02.09.2016 16:15:10
		///</summary>
		///<GENERATED/>
		[Column("Killed", CanBeNull=false, DataType=DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name="Killed", DataType=DataType.Boolean)]
		public System.Boolean Killed 
		{
			get { return ΞKilled; } 
			set { ΞKilled = value; } 
		}
		
		
		public static Ragtime.Metadata.Field KilledMetadata { get { return Metadata.Fields.Get("Killed"); } }
		
		///<summary>
		///Атрибут нужен для работы механизма полнотекстового поиска.
		///Правила заполнения атрибута:
		///1. При записи элемента справочника в него должны быть записаны все строковые атрибуты с возможностью ввода свыше 20 символов.
		///2. В атрибут записывается выборочное значение из связанных объектов (представление объекта и строковые атрибуты длиной более 20 символов)
		///</summary>
		///<GENERATED/>
		[Column("LookupText", CanBeNull=true, DataType=DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="LookupText", DataType=DataType.NVarChar, Length=1000, Null=true)]
		public System.String LookupText 
		{
			get { return ΞLookupText; } 
			set { ΞLookupText = value; } 
		}
		
		
		public static Ragtime.Metadata.Field LookupTextMetadata { get { return Metadata.Fields.Get("LookupText"); } }
		
		///<summary>
		///Операция, в рамках которой реализуется или находится данная роль
		///</summary>
		///<GENERATED/>
		[Column("OperationRef", CanBeNull=false, DataType=DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="OperationRef", DataType=DataType.Guid)]
		public System.Guid OperationRef 
		{
			get { return ΞOperationRef; } 
			set { ΞOperationRef = value; } 
		}
		
		
		public static Ragtime.Metadata.Field OperationRefMetadata { get { return Metadata.Fields.Get("OperationRef"); } }
		
		[Association(ThisKey="OperationRef", OtherKey="Ref", CanBeNull=true)]
		public Operation Operation
		{
			get {return CodeHelper.GetCached<Operation>(OperationRef, ref ΞOperation); }
			
			set {CodeHelper.SetCached<Operation> (ref ΞOperation, value, a => OperationRef = a ); }
		}	
		
		
		public string OperationPresentation { get{ return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), OperationRef); } }
		
		///<summary>
		///Краткий идентификатор элемента
		///</summary>
		///<GENERATED/>
		[Column("Id", CanBeNull=true, DataType=DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Id", DataType=DataType.NVarChar, Length=50, Null=true)]
		public System.String Id 
		{
			get { return ΞId; } 
			set { ΞId = value; } 
		}
		
		
		public static Ragtime.Metadata.Field IdMetadata { get { return Metadata.Fields.Get("Id"); } }
		
		///<summary>
		///Длина значения ограничена и для сохранения на диск может быть обрезано.
		///</summary>
		///<GENERATED/>
		[Column("Name", CanBeNull=true, DataType=DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Name", DataType=DataType.NVarChar, Length=255, Null=true)]
		public System.String Name 
		{
			get { return ΞName; } 
			set { ΞName = value; } 
		}
		
		
		public static Ragtime.Metadata.Field NameMetadata { get { return Metadata.Fields.Get("Name"); } }
		
				
		/// <GENERATED/>
		private System.Collections.Specialized.BitVector32 ΞHasValue = new System.Collections.Specialized.BitVector32(0);
		private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
		private void SetHasValue(int flag, bool value = true) {	ΞHasValue[1 << flag] = value; }
		
	
		public static ITable<Role> Table()
		{
			return Database.GetTable<Role>();
		}
		
		public static ITable<T> Table<T>() where T : Role
		{
			return Database.GetTable<T>();
		}
		
		public static ITable<Role> Table(bool withCalculatedFields)
		{
			return Database.GetTable<Role>();
		}

		///<GENERATED/>
		public Role()
		{
		}
		
		// Implementing IRefObject
		
		public static Ragtime.Security.UnsecuredGuard Guard { get{ return new Ragtime.Security.UnsecuredGuard(); } }
		IGuard IRefObject.Guard { get { return Guard; } }
		
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;


			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		
		///<GENERATED/>
		public static IQueryable<Role> ApplyParameters(IQueryable<Role> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<Role>());
			if( !parameters.WithKilled) data = data.Where(_ => _.Killed == false);
			return data;
		}
		
		
		///<GENERATED/>
		public static IQueryable<Role> Records (bool withKilled, bool withHidden)
		{
			IQueryable<Role> result = Table(withCalculatedFields: true);
			if (!withKilled) result = result.Where(_ => _.Killed == false);
			if (!withHidden) result = result.Where(_ => _.Hidden == false);
			return result;
		}
		
		public static IQueryable<Role> Records()
		{
			return Records(false, false);
		}
		public static IQueryable<Role> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}
		public static IQueryable<Role> PermittedRecords(bool withKilled)
		{
			return Records(withKilled);
		}
		public static IQueryable<Role> PermittedRecords()
		{
			return PermittedRecords(false);
		}
		
		public void GeneratePresentation()
		{
			Presentation = null;
			if (Presentation == null || Presentation == "") Presentation = this.Name ?? "";
		}
		

		[Init]
		private static void PresentationInit()
		{
			Guid TypeId = Guid.Parse("a1b1973d-0a4f-4413-bf70-807ede1ab144");
			
			// Bind handlers
			OnMakeNew.Add(handler: (e, sourceRef) => {e.Presentation = null;}, name: "Presentation", after: new string[] { "Numerator" });

			OnComplete.Add(handler: _ => _.GeneratePresentation(), name: "Presentation", after: new string[] { "Numerator" });

			Ragtime.Presentation.Service.RegisterProvider(TypeId, RefObject.Presentation.Provider);
				// Register delegates
			AfterStore.Add(handler: _ => Ragtime.RefObject.Record.Update(_), name: "Presentation", after: new string[] { "Numerator" });
	
			AfterDelete.Add(handler: (@ref, getOld) => Ragtime.RefObject.Record.Update(TypeId, @ref), name: "Presentation", after: new string[] { "Numerator" });
		}
		
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("a1b1973d-0a4f-4413-bf70-807ede1ab144"), @ref) ?? defaultValue;
		}


		/// БизнесАнализ.Роль .Get (overload 1:1)
		/// <summary>
		/// Возвращает записи из Role по их ссылке (Ref)
		/// </summary>
		/// <example>var role = Role.Get ( 16936043-4ea8-124d-7174-2db40190148f);</example>
		public static Role Get (Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(result == null, "C549B6378222.Role", "Role не найден.Ref=" + @ref);
			return result;
		}

		/// БизнесАнализ.Роль .TryGet (overload 1:1)
		/// <summary>
		/// Возвращает записи из Role по их ссылке (Ref)
		/// </summary>
		/// <example>var role = Role.TryGet ( 16936043-4ea8-124d-7174-2db40190148f);</example>
		public static Role TryGet (Guid @ref, bool withTableParts = false)
		{
			var result = Records(withKilled: true, withHidden: true)
				.Where(_ => _.Ref == @ref)
				.FirstOrDefault();
			if (result != null & withTableParts)
				result.LoadTableParts();
			
			return result;
		}

		///<GENERATED/>
		public void Write()
		{
			using(var transaction = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate();
				Validate();
				Store();
				transaction.Commit();
			}
		}
		
		public static void Write(IEnumerable<Role> records)
		{
			using(var transaction = Database.Current.EnterTransaction())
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

		
		///<GENERATED/>
		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke (this);
			ApplyRules();
			if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}
		
		///<GENERATED/>
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();

			Action<IEnumerable<string>> resultCollector = value => { foreach(var o in value) result.Add(o); };
			
			OnCalculate.Delegate?.Invoke(this, sources, resultCollector);
			
			return result;
		}
		
		
		///<GENERATED/>
		public void Validate()
		{
			Role old = null;
			Func<Role> getOld = () => {if (old == null && Ref != Guid.Empty) {using (Database.UseMarsClone()) old=TryGet(Ref);} return old;};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () => diff ?? (diff = new Diff().Get(getOld(), this));
	
			var ruleSet = GetRuleSet(this);
			
			string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

			ApplicationError.ThrowIf(ruleSet.Ref.Required == true && this.Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && this.FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && this.Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Ver.Required == true && this.Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Killed.Required == true && this.Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Operation.Required == true && this.OperationRef.IsNullOrEmpty(), () => "Поле 'Операция, в рамках которой находится роль': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Id.Required == true && (Id?.Trim() ?? "") == "", () => "Поле 'Id': значение не указано. Расположение: " + location);
		
			ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Название': значение не указано. Расположение: " + location);
		
			OnValidate.Delegate?.Invoke(this,  getOld, getDiff);
		}
		
		///<GENERATED/>
		public void ApplyRules()
		{
			if (Ref.IsNullOrEmpty()) Ref = DbId.New();
			if (Presentation?.Length > 255) Presentation = Presentation.Substring(0, 255); // Right cut
			if (LookupText?.Length > 1000) LookupText = LookupText.Substring(0, 1000); // Right cut
			OnApplyRules.Delegate?.Invoke(this);
		}

		///<GENERATED/>
		public void Store()
		{
			using(var transaction = Database.Current.EnterTransaction())
			{
				this.ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace (this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				transaction.Commit();
			}
			RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}
		
		/// GENERATED
		public static void Store(IEnumerable<Role> records)
		{
			using(var transaction = Database.Current.EnterTransaction())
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
            foreach (var record in records) RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);

		}
		private void ΞPreStore()
		{
			string location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

			if (Presentation?.Length > 255) Presentation = Presentation.Substring(0, 255); // Right cut
			
			if (LookupText?.Length > 1000) LookupText = LookupText.Substring(0, 1000); // Right cut
			
			ApplicationError.ThrowIf(Id?.Length > 50, () => "Поле 'Id' слишком длинное. Расположение: " + location);

			ApplicationError.ThrowIf(Name?.Length > 255, () => "Поле 'Название' слишком длинное. Расположение: " + location);
		}

		public static void Delete(Guid @ref)
		{
			Role old;
			using (Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}

		private static void Delete(Guid @ref, Func<Role> getOld)
		{
			using(var transaction = Database.Current.EnterTransaction())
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

		///<GENERATED/>
		public void Delete() { Delete(Ref, () => this); }
		void IRefObject._Delete() { _Delete(Ref); }
		
		///<GENERATED/>
		public void Kill()
		{
			using(var transaction = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
		
		///<GENERATED/>
		public void Revive()
		{
			OperationError.ThrowIf( ! Killed, "407823092DCC", "Запись не помечена как удаленная");
			using(var transaction = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
		
		public void Present ()
		{
		}

		/// GENERATED
		public void WriteLog()
		{
            RefObject.Log.CodeHelper.WriteLog(this);
		}
		
		/// GENERATED
		public static void WriteLog(IEnumerable<Role> records)
		{
            RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		}
		
		///<GENERATED/>
		public void AddLog(Log logRecord)
		{
            RefObject.Log.CodeHelper.AddLog(this, logRecord);
		}
		
		///<GENERATED/>
		public Log AddLog(Action<Log> init)
		{
			return RefObject.Log.CodeHelper.AddLog(this, init);
		}
		
		///<GENERATED/>
		public Log[] GetLog(string op = null)
		{
			return RefObject.Log.CodeHelper.GetLog(this, op);
		}

		System.Guid Ragtime.RefObject.IReferencable.TypeId
		{
			get { return GetMetadata().Id; }
		}
		
		/// <summary>
		/// Возвращает табличную часть
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		/// <GENERATED/>
		public IEnumerable<object> GetTablePart (string name)
		{
			switch (name)
			{
			}
			throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
		}

		/// <summary>
		/// Удаляет пустые строки из всех табличных частей
		/// </summary>
		/// <GENERATED/>
		public void RemoveEmptyLinesFromTableParts ()
		{
		}
		
		/// <summary>
		/// Загружает все табличные части с диска
		/// </summary>
		/// <GENERATED/>
		public void LoadTableParts ()
		{
		}
		
		/// <GENERATED/>
		public void LinkTableParts(bool finalize)
		{
		}

		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> BeforeMakeNew = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<NewEventHandler<Guid, Role>> OnMakeNew = new Event<NewEventHandler<Guid, Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> OnComplete = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<CalculationEventHandler<Role>> OnCalculate = new Event<CalculationEventHandler<Role>>();
		///<GENERATED/>
		public static Event<ValidateEventHandler<Role>> OnValidate = new Event<ValidateEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> OnApplyRules = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> BeforeStore = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> AfterStore = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<DeleteEventHandler<Guid, Role>> BeforeDelete = new Event<DeleteEventHandler<Guid, Role>>();
		///<GENERATED/>
		public static Event<DeleteEventHandler<Guid, Role>> AfterDelete = new Event<DeleteEventHandler<Guid, Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> BeforeKill = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> AfterKill = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> BeforeRevive = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<EntityEventHandler<Role>> AfterRevive = new Event<EntityEventHandler<Role>>();
		///<GENERATED/>
		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

		///<GENERATED/>
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{
			///<GENERATED/>
			public FieldState Ref = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState FamilyRef = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Presentation = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Hidden = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Log = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			[JsonIgnore]
			public FieldState Slaves = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Ver = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Killed = new FieldState {ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			[JsonIgnore]
			public FieldState LookupText = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Operation = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Id = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public FieldState Name = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
			
			///<GENERATED/>
			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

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
				
				action(Operation);
				
				action(Id);
				
				action(Name);
				foreach (var trait in Traits.Values) trait.ForEach(action);
			}
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => {if (a.Recommended == true) a.Required = true;});
		}
		
		/// <GENERATED/>
		private void DoGetRuleSet(RuleSet ruleSet)
		{
			BusinessProcess business = Operation?.Process;

			if (business != null && business.State() != BusinessProcessState.Draft)	
				ruleSet.ForEach(a => a.ReadOnly = true);
		}
		public static RuleSet GetRuleSet (object _entity)
		{
			var entity = _entity as Role;
			var ruleSet = new RuleSet();
			if (entity != null)
			foreach (var trait in entity.ΞTraits.GetActive(entity))
				ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
			ruleSet.TurnRecommendedIntoRequired();
			entity?.DoGetRuleSet(ruleSet);
			if (entity?.Killed ?? false) ruleSet.ReadOnly();
			return ruleSet;
		}
		

		[Init]
		private static void ApiInit()
		{
			Ref<Role>.Initialize();
			Array<Ref<Role>>.Initialize();
			
			OnDeserialized += e =>e.LinkTableParts(true);
		}

		public static EntityEventHandler<Role> OnDeserialized;

		[Ragtime.DataService.Service("Ragtime.BusinessAnalisys.Role")]
		internal class DataService
		{
			[Ragtime.DataService.Method]
			public static void Querya1b1973d0a4f4413bf70807ede1ab144(Ragtime.DataService.Call call)
			{
				Role[] _data = Role.PermittedRecords().Where(call.TryGetParam<DynamicFilter<Role>>("filter")).ToArray();
				call.SetResult(_data, true);
			}
		}
		
		
		[System.Runtime.Serialization.OnDeserialized]
		private void HandleDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}
		
		[Init]
		public static void TraitsInit()
		{
			Type type = typeof(Role);
			if (!RefObject.Trait.Exists(type)) return;
			
			BeforeMakeNew																		+= e =>	e.ΞTraits.GetAll(e, true);
			OnMakeNew						+= (owner, sourceRef) =>								Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete						+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
			OnCalculate						+= (owner, sources, result) =>							Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate						+= (owner, getOld, getDiff) =>							Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
			OnApplyRules					+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
			BeforeStore						+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
			AfterStore						+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.Store(owner);
			BeforeDelete					+= (ownerRef, getOld) =>								Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete						+= (ownerRef, getOld) =>								Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill						+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
			AfterKill						+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			BeforeRevive													+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive														+= (owner) =>											Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}
		
		/// GENERATED
		public T GetTrait<T>(bool create = false) where T : ITrait { return ΞTraits.Get<T>(this, create); }
		/// GENERATED
		public IEnumerable<ITrait> GetTraits() { return ΞTraits.GetActive(this); }
		/// GENERATED
		public void SetTrait<T>(T value) where T : ITrait { ΞTraits.Set(this, value); }
		/// GENERATED
		public void RemoveTrait<T>() { ΞTraits.Remove<T>(); }
		/// GENERATED
		ref Traits IRefObject.Traits { get { return ref ΞTraits; } }
		/// GENERATED
		public static void OnQueryTrait<T>(Func<Role, T> handler) where T : ITrait
		{
			Traits.SetQueryTraitHandle(typeof(Role), typeof(T),
				a => handler(a as Role));
		}


		bool IRefObject.IsFolder { get { return false; } set { } }

		
		public void GenerateLookupText ()
		{
			var builder = new FullTextBuilder(); builder.Add(Presentation, false); LookupText = builder.Build();
			
		}
		
		[Init]
		public static void FullTextLookupInit()
		{
			OnMakeNew.Add(handler: (e, sourceRef) => {e.LookupText = null;}, name: "FullText", after: new string[] { "Presentation" });

			OnComplete.Add(handler: e => {e.GenerateLookupText();}, name: "FullText", after: new string[] { "Presentation" });

		}

		Guid ISlave.OwnerRef { get => OperationRef; set => OperationRef = value; }

		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).AsEnumerable().Cast<IRefObject>();
		}
		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).Select(_ => _.Ref).ToArray();
		}
		
		// IRefObject implemetation
		public static TypedRef GetMaster(Guid @ref)
		{
			return Table().Where(_ => _.Ref == @ref).Select(_ => new TypedRef(_.OperationRef, Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"))).FirstOrDefault();
		}
		
		[Init]
		private static void SlavesInit()
		{
			AfterStore						.Add((Role e)																										=>
			{
				if (e.GetHasValue(1))
					RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete						.Add((Guid @ref, Func<Role> getOld)																							=>
			{
				RefObject.Slaves.CodeHelper.DeleteSlaves<Role>(Role.Metadata.Id, @ref);
			});
			AfterKill						.Add((Role e)																										=>
			{
				RefObject.Slaves.CodeHelper.KillSlaves<Role>(Role.Metadata.Id, e.Ref);
				e.Slaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive						.Add((Role e)																										=>
			{
				RefObject.Slaves.CodeHelper.ReviveSlaves<Role>(Role.Metadata.Id, e.Ref);
				e.Slaves = null;
				e.SetHasValue(1, false);
			});
			
			 BeforeMakeNew			.Add((Role e)																										=>
			 {
			 	e.Slaves = e.Slaves;
			 });
			
			OnMakeNew					.Add((Role e, Guid sourceRef)																					=>
			{
				foreach( var slave in e.Slaves)
				{
					slave.MakeNew();
				}
			});
			Role.AfterStore += e => RefObject.Slaves.CodeHelper.AfterStoreSlave(Operation.Metadata.Id, e.OperationRef, e);
		}
		
		Ragtime.Metadata.IMetadataObject IExportable.Metadata { get { return Metadata; } }
		string IExportable.GetKey () { return string.Format ("{0}[{1}]", Metadata.FullName, Ref); }
		string IExportable.Title { get { return Metadata.Ui.Caption + " - " + Presentation; } }
		void IExportable.Validate () { RefObject.ImportExport.CodeHelper.ExportValidate (this); }
		IEnumerable<IExportable> IExportable.GetSlaves ()
		{
			return Slaves.Cast<IExportable>();
		}
		
		string IImportable.GetKey () { return string.Format ("{0}[{1}]", Metadata.FullName, Ref); }
		string IImportable.Title { get { return Metadata.Ui.Caption + " - " + Presentation; } }
		bool IImportable.Prepare (Newtonsoft.Json.Linq.JObject data) { return RefObject.ImportExport.CodeHelper.ImportPrepare (this, data); }
		void IImportable.Write () { Write (); }
		void IImportable.Delete (Newtonsoft.Json.Linq.JObject data) { RefObject.ImportExport.CodeHelper.ImportDelete (this, data); }

		public class Diff
		{
			private EntityDiff.Builder _Result = new EntityDiff.Builder();
			
			public EntityDiff Get(Role a, Role b)
			{
				CompareRole(a, b);
				return _Result.Build();
			}
			
			private bool CompareRole(Role a, Role b)
			{
				bool result = false;

				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("OperationRef"), a.OperationRef != b.OperationRef);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Id"), a.Id != b.Id);
	
				result |= _Result.Set(Role.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
	
				return result;
			}
			
			private bool CompareRole(IReadOnlyList<Role> a, IReadOnlyList<Role> b)
			{
				bool result = false;
				
				if (ReferenceEquals(a, b)) result = false;
				else if (a == null || b == null) result = true;
				else if (a.Count != b.Count) result = true;
				else
				{
					for(var i = 0; i < a.Count; i++)
					{
						if(CompareRole(a[i], b[i]))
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
}
