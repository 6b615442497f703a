using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using System.Collections;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using Newtonsoft.Json;
using LinqToDB.Data;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.Data;
using Ragtime.Dev;
using Ragtime.Client;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.RefObject;
using Ragtime.ViewModel;
using Ragtime.Calculation;
using Ragtime.ImportExport;
using Ragtime.BusinessAnalisys.Schema;
using Ragtime.Serialization;

namespace Ragtime.BusinessAnalisys
{
	/// <summary>
	/// Операция
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[Metadata("H4sIAAAAAAAACpVVzW7TQBB+lZUvvRCnfymt5Lhqk0ZEQqRK0nO1tTfB4NiR14aGU1Mol1aquCEkQAiJc4iIGpq/V9h9El6B2bWdH6ct4hCvd3bmm5lvvnX+DCba7mnDRq+IRy3XySpr6qqCiGO4puXUs0rg11Lbyq6ulUmtdPKCGL6uFU09t57bW89sPU4V8hsbqc397XxqZ2crl9rM7Bw8XiusrhX297Q0OGrPcIPQJjaIXsZ132oQdT+glkMo3XOwbdEW1dIzH+mul5rEwz6UEx7pWt41dPaFTViPn7EOf8/6/FpLC6t2ZKEcbgrnrJJ0UeKjQzvwsJ10YH0FFQ0RWMOohlOGW1dQWtcqxAg8y2+hvEXxiU3MrOJ7AQnPfNfDdYJEXVklaulYtHQy19LxtAMZVLCIbUYhRVNB1VYT3qjvAcUKiiDVivUGrBmg/8hSn1imSZwocUiAVgkaDey1dPadjaD6W9ZhA37FRvyS/Uasi9gEOuuxX/AbQIcXCLZj2Pb5uTDxK96GoDE48za/ANOQXyIAEgEj8OnzdyEsvI/5mZaOE8LwYX1JdfYRICYAIfLe8LfA5TlgXQNKmL0P512oqy+f09MuGIT7rOAhimrtsNswHaAOp4Vp6ThlNOa05HCRykOPUOL4Ec95UsOB7Yth2pQkaV3PZBRUDmxC1WKt6rpPXaHuqhc4BvbD0c5Dl147xAPJA6xrLAvrkaBbbNlQ8nWBBLHTPmAaI2GN2Q9JGCfFCfhVF3LNtCItapHK9HOqmy8t55pESmQm+08i0b9lNWXoTlzxTOB+hgZv5CSF3noPZ/hPhgXUstKjDPd9KtSK8Rx0oR7YpAGTDzESwKFLPLhvoZ5Y5+HiG/j0jmKSJWOvTnypigWaPgh1A0U93k7JWzCGCcOGt+Mqfsgr2QMqpTh+zgLQYgACwQxALOI2glw6aIV14bbcQFx3ZaqYe+mJDYeea8Cy1EFkly1EWEshC619XexmShqs4rMYXTUIKRNslhy7NUdd0THJ6dJ9kuXQeQu4wm2P/13+AuYT42SSBgAA", true)]
	[MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Operation", "Ragtime.BusinessAnalisys.Operation", @"C:\Work\Ragtime\Ragtime.PG\Main\BusinessAnalisys\Ragtime.BusinessAnalisys\Src\Operation\Operation.metadata")]
	[MetadataItem(typeof(Operation), "c2ca2567-fd33-4b8d-996c-459e71f01fba", "")]
	//$tableName: Ragtime_BusibessAnalisys_Operation
	[Table("Ragtime_BusibessAnalisys_Operation", IsColumnAttributeRequired=true)]
	public class Operation : IElement, _IElement, ISupportsDataFlow, IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, ISlave, IExportable, IImportable
	{

		#region Элементы схемы

		private IElement _Container;
		private List<Flow> _InFlows;
		private List<Flow> _OutFlows;
		public OrgUnit OrgUnit;
		public IElement Entry;
		public IElement Exit;
		private IReadOnlyList<IElement> _StartEvents;
		private IReadOnlyList<IElement> _EndEvents;
		private IReadOnlyList<IDocAction> _DocActions;
		private IReadOnlyList<IElement> _Terminals;
		private IReadOnlyList<IElement> _Elements;
		private bool _Analyzed;
		private bool _AnalyzedWithSubproceses;
		private bool _AnalyzedWithCalls;

		public static IQueryable<Operation> ChildRecords(Guid ownerRef) => Records().Where(_ => _.OwnerRef == ownerRef);

		public string Key { get; set; }

		public string _Type { get; set; }

		Guid IElement.OperationRef
		{
			get => OwnerRef;
			set => OwnerRef = value;
		}

		IElement _IElement.Container
		{
			get => _Container;
			set => _Container = value;
		}

		IElement IElement.Container => _Container;

		public List<Flow> InFlows
		{
			get
			{
				if (_InFlows == null) _InFlows = new List<Flow>();
				return _InFlows;
			}
			internal set => _InFlows = value;
		}

		public List<Flow> OutFlows
		{
			get
			{
				if (_OutFlows == null) _OutFlows = new List<Flow>();
				return _OutFlows;
			}
			internal set => _OutFlows = value;
		}

		internal DataFlow DataFlow { get; set; }

		DataFlow _IElement.DataFlow
		{
			set => this.DataFlow = value;
		}

		public IReadOnlyList<IDocState> InData => this.DataFlow?.GetInData(this) ?? new IDocState[0];

		public IReadOnlyList<IDocState> ResultData => this.DataFlow?.GetResultData(this) ?? new IDocState[0];

		public IReadOnlyList<IDocState> OutData => this.DataFlow?.GetOutData(this) ?? new IDocState[0];

		public Role Role { get; set; }

		public IReadOnlyList<IElement> GetTerminals(bool diveInSubproceses = false, bool diveInCalls = false)
		{
			Analyze(diveInSubproceses, diveInCalls);
			return _Terminals;
		}

		public IReadOnlyList<IElement> GetElements(bool diveInSubproceses = false, bool diveInCalls = false)
		{
			Analyze(diveInSubproceses, diveInCalls);
			if (_Elements == null)
			{
				var containers = _Terminals
					.OfType<_IElement>()
					.Select(a => a.Container)
					.Where(a => a != null)
					.Distinct()
					.ToArray();
				_Elements = _Terminals.Concat(containers).ToArray();
			}
			return _Elements;
		}

		public IReadOnlyList<IElement> StartEvents
		{
			get
			{
				if (_StartEvents == null) Analyze();
				return _StartEvents;
			}
		}

		public IReadOnlyList<IElement> EndEvents
		{
			get
			{
				if (_EndEvents == null) Analyze();
				return _EndEvents;
			}
		}

		IReadOnlyList<IDocAction> ISupportsDataFlow.DocActions => Utils.Cached<IReadOnlyList<IDocAction>>(ref _DocActions, () => DocAction.GetList(Ref));

		public void Analyze(bool diveInSubproceses = false, bool diveInCalls = false, bool force = false)
		{
			if (_Analyzed && _AnalyzedWithSubproceses == diveInSubproceses && _AnalyzedWithCalls == diveInCalls && !force)
				return;
			using (Database.UseMarsClone())
			{
				var analyzer = Ragtime.BusinessAnalisys.Schema.Schema.GetAnalyzer(Ref, Schema, diveInSubproceses, diveInCalls);
				analyzer.Analyze();
				_Terminals = analyzer.Terminals.ToArray();
				_Elements = null;
				_StartEvents = analyzer.StartEvents;
				_EndEvents = analyzer.EndEvents;
				_Analyzed = true;
				_AnalyzedWithSubproceses = diveInSubproceses;
				_AnalyzedWithCalls = diveInCalls;
			}
		}

		public string ConstructPresentation()
		{
			if (NullOrEmpty.IsNotNullOrWhiteSpace(Code))
				return "[" + Code + "] " + Name;
			return Name;
		}

		[Client.Ui]
		private static object[] GetPresentations(Guid @ref)
		{
			var operation = TryGet(@ref);
			if (operation == null)
				return new object[0];
			return operation.GetElements()
				.OfType<Operation>()
				.Select(a => new { a.Id, a.Presentation })
				.ToArray();
		}

		public static bool SetLabel(Guid ownerRef, string id, string label)
		{
			var operation = Table().FirstOrDefault(_ => _.OwnerRef == ownerRef && _.Id == id);
			if (operation == null || operation.Name == label)
				return false;
			operation.Name = label;
			operation.Write();
			return true;
		}

		public Guid GetRootRef()
		{
			// The owner leads to the root also before this operation is stored (its process is
			// looked up while it is written).
			var seed = OwnerRef;
			if (seed == Guid.Empty)
				seed = Ref;
			return GetRootRef(seed);
		}

		private static Guid GetOwnerRef(Guid @ref)
		{
			if (!_Owners.TryGetValue(@ref, out var ownerRef))
			{
				ownerRef = Table().Where(_ => _.Ref == @ref).Select(_ => _.OwnerRef).FirstOrDefault();
				_Owners[@ref] = ownerRef;
			}
			return ownerRef;
		}

		internal static Guid GetRootRef(Guid seed)
		{
			OperationError.ThrowIf(seed == Guid.Empty, "1F51BA9F54FE", "Bad operation");
			var current = seed;
			while (true)
			{
				var ownerRef = GetOwnerRef(current);
				if (ownerRef == Guid.Empty)
					return current;
				current = ownerRef;
			}
		}

		[Init]
		private static void InitTree()
		{
			AfterStore.Add(e => _Owners[e.Ref] = e.OwnerRef);
		}

		private static ConcurrentDictionary<Guid, Guid> _Owners = new ConcurrentDictionary<Guid, Guid>();

		#endregion

		#region Метаданные

		public static Ragtime.Metadata.RefObject Metadata
		{
			get { return Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Operation), true); }
		}

		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

		private Guid ΞRef;
		private Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private List<Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private Guid ΞVer;
		private bool ΞKilled;
		private string ΞLookupText;
		private string ΞId;
		private Guid ΞOwnerRef;
		private Operation ΞOwner;
		private string ΞCode;
		private string ΞName;
		private ElementType ΞType;
		private string ΞSchema;
		private Guid ΞTargetRef;
		private BusinessProcess ΞTarget;
		private Guid ΞProcessRef;
		private BusinessProcess ΞProcess;
		private Traits ΞTraits;

		/// <summary>
		/// Поле 'Ссылка'
		/// </summary>
		[Column("Ref", CanBeNull=false, DataType=LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
		[ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		public Guid Ref
		{
			get { return ΞRef; }
			set { ΞRef = value; DoAfterChangeRef(value); }
		}
		private void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}
		
		public static Field RefMetadata
		{
			get { return Metadata.Fields.Get("Ref"); }
		}

		/// <summary>
		/// Поле 'FamilyRef'
		/// </summary>
		[Column("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
		public Guid FamilyRef
		{
			get { return ΞFamilyRef; }
			set { ΞFamilyRef = value; }
		}
		
		public static Field FamilyRefMetadata
		{
			get { return Metadata.Fields.Get("FamilyRef"); }
		}

		/// <summary>
		/// Поле 'Заголовок'
		/// </summary>
		[Column("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation
		{
			get { return ΞPresentation; }
			set { ΞPresentation = value; }
		}
		
		public static Field PresentationMetadata
		{
			get { return Metadata.Fields.Get("Presentation"); }
		}

		/// <summary>
		/// Поле 'Признак скрытой записи'
		/// </summary>
		[Column("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
		public bool Hidden
		{
			get { return ΞHidden; }
			set { ΞHidden = value; }
		}
		
		public static Field HiddenMetadata
		{
			get { return Metadata.Fields.Get("Hidden"); }
		}

		/// <summary>
		/// Поле 'Log'
		/// </summary>
		public List<Log> Log
		{
			get { if (GetHasValue(0)) return ΞLog; SetHasValue(0); return ΞLog; }
			set { ΞLog = value; SetHasValue(0); }
		}
		
		public static Field LogMetadata
		{
			get { return Metadata.Fields.Get("Log"); }
		}

		/// <summary>
		/// Поле 'Slaves'
		/// </summary>
		public List<IRefObject> Slaves
		{
			get { if (GetHasValue(1)) return ΞSlaves; DoLoadSlaves(ref ΞSlaves); SetHasValue(1); return ΞSlaves; }
			set { ΞSlaves = value; SetHasValue(1); }
		}
		private void DoLoadSlaves(ref List<IRefObject> value) { value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList(); }
		
		public static Field SlavesMetadata
		{
			get { return Metadata.Fields.Get("Slaves"); }
		}

		/// <summary>
		/// Поле 'Ver'
		/// </summary>
		[Column("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
		public Guid Ver
		{
			get { return ΞVer; }
			set { ΞVer = value; }
		}
		
		public static Field VerMetadata
		{
			get { return Metadata.Fields.Get("Ver"); }
		}

		/// <summary>
		/// Поле 'Удалено'
		/// </summary>
		[Column("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
		public bool Killed
		{
			get { return ΞKilled; }
			set { ΞKilled = value; }
		}
		
		public static Field KilledMetadata
		{
			get { return Metadata.Fields.Get("Killed"); }
		}

		/// <summary>
		/// Поле 'LookupText'
		/// </summary>
		[Column("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText
		{
			get { return ΞLookupText; }
			set { ΞLookupText = value; }
		}
		
		public static Field LookupTextMetadata
		{
			get { return Metadata.Fields.Get("LookupText"); }
		}

		/// <summary>
		/// Поле 'Уникальный в пределах родительской схемы идентификатор'
		/// </summary>
		[Column("Id", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Id", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string Id
		{
			get { return ΞId; }
			set { ΞId = value; }
		}
		
		public static Field IdMetadata
		{
			get { return Metadata.Fields.Get("Id"); }
		}

		/// <summary>
		/// Поле 'Операция, в рамках которой находится операция'
		/// </summary>
		[Column("OwnerRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
		public Guid OwnerRef
		{
			get { return ΞOwnerRef; }
			set { ΞOwnerRef = value; }
		}
		
		public static Field OwnerRefMetadata
		{
			get { return Metadata.Fields.Get("OwnerRef"); }
		}

		/// <summary>
		/// Поле 'Операция, в рамках которой находится операция'
		/// </summary>
		[Association(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull=true)]
		public Operation Owner
		{
			get { return CodeHelper.GetCached<Operation>(OwnerRef, ref ΞOwner); }
			set { CodeHelper.SetCached<Operation>(ref ΞOwner, value, a => OwnerRef = a); }
		}
		public string OwnerPresentation
		{
			get { return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), OwnerRef); }
		}
		
		/// <summary>
		/// Поле 'Код'
		/// </summary>
		[Column("Code", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Code", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string Code
		{
			get { return ΞCode; }
			set { ΞCode = value; }
		}
		
		public static Field CodeMetadata
		{
			get { return Metadata.Fields.Get("Code"); }
		}

		/// <summary>
		/// Поле 'Название'
		/// </summary>
		[Column("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Name
		{
			get { return ΞName; }
			set { ΞName = value; }
		}
		
		public static Field NameMetadata
		{
			get { return Metadata.Fields.Get("Name"); }
		}

		/// <summary>
		/// Поле 'Тип'
		/// </summary>
		[Column("Type", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
		[ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Int16)]
		public ElementType Type
		{
			get { return ΞType; }
			set { ΞType = value; }
		}
		
		public static Field TypeMetadata
		{
			get { return Metadata.Fields.Get("Type"); }
		}
		public string TypePresentation
		{
			get { return Ragtime.Presentation.Service.Get(Guid.Parse("83b77c48-44cc-4ea5-834b-30639db5bc45"), Type); }
		}

		/// <summary>
		/// Поле 'Схема'
		/// </summary>
		[Column("Schema", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Schema", DataType = LinqToDB.DataType.NVarChar, Length = 2147483647, Null = true)]
		public string Schema
		{
			get { return ΞSchema; }
			set { ΞSchema = value; }
		}
		
		public static Field SchemaMetadata
		{
			get { return Metadata.Fields.Get("Schema"); }
		}

		/// <summary>
		/// Поле 'Бизнес-процесс'
		/// </summary>
		[Column("TargetRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "TargetRef", DataType = LinqToDB.DataType.Guid)]
		public Guid TargetRef
		{
			get { return ΞTargetRef; }
			set { ΞTargetRef = value; }
		}
		
		public static Field TargetRefMetadata
		{
			get { return Metadata.Fields.Get("TargetRef"); }
		}

		/// <summary>
		/// Поле 'Бизнес-процесс'
		/// </summary>
		[Association(ThisKey = "TargetRef", OtherKey = "Ref", CanBeNull=true)]
		public BusinessProcess Target
		{
			get { return CodeHelper.GetCached<BusinessProcess>(TargetRef, ref ΞTarget); }
			set { CodeHelper.SetCached<BusinessProcess>(ref ΞTarget, value, a => TargetRef = a); }
		}
		public string TargetPresentation
		{
			get { return Ragtime.Presentation.Service.Get(Guid.Parse("3a3a116d-f9eb-43df-b167-1450fddea4e0"), TargetRef); }
		}
		
		/// <summary>
		/// Поле 'Бизнес-процесс, к которому относится схема'
		/// </summary>
		public Guid ProcessRef
		{
			get { if (GetHasValue(2)) return ΞProcessRef; DoLoadProcessRef(ref ΞProcessRef); SetHasValue(2); return ΞProcessRef; }
			set { ΞProcessRef = value; SetHasValue(2); }
		}
		private void DoLoadProcessRef(ref Guid value) { value = BusinessProcess.GetDeep(this, false, false)?.Ref ?? Guid.Empty; }
		
		public static Field ProcessRefMetadata
		{
			get { return Metadata.Fields.Get("ProcessRef"); }
		}
		
		/// <summary>
		/// Поле 'Бизнес-процесс, к которому относится схема'
		/// </summary>
		public BusinessProcess Process
		{
			get { return CodeHelper.GetCached<BusinessProcess>(ProcessRef, ref ΞProcess); }
			set { CodeHelper.SetCached<BusinessProcess>(ref ΞProcess, value, a => ProcessRef = a); }
		}
		public string ProcessPresentation
		{
			get { return Ragtime.Presentation.Service.Get(Guid.Parse("3a3a116d-f9eb-43df-b167-1450fddea4e0"), ProcessRef); }
		}
		
		// boolean-array for internal use
		private BitVector32 ΞHasValue = default(BitVector32);

		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}

		/// <summary>
		/// Таблица объектов 'Операция'
		/// </summary>
		public static ITable<Operation> Table() { return Database.GetTable<Operation>(); }
		/// <summary>
		/// Таблица объектов 'Операция'
		/// </summary>
		public static ITable<T> Table<T>() where T: Operation { return Database.GetTable<T>(); }
		/// <summary>
		/// Таблица объектов 'Операция'
		/// </summary>
		public static ITable<Operation> Table(bool withCalculatedFields) { return Database.GetTable<Operation>(); }
		public static IQueryable<Operation> ApplyParameters(IQueryable<Operation> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<Operation>());
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			return data;
		}

		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as Operation;

			var ruleSet = new RuleSet();

			if (entity != null)
			{
				foreach (var trait in entity.ΞTraits.GetActive(entity))
					ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
			}

			ruleSet.TurnRecommendedIntoRequired();
			entity?.DoGetRuleSet(ruleSet);
			if (entity?.Killed ?? false)
				ruleSet.ReadOnly();

			return ruleSet;
		}

		private void DoGetRuleSet(RuleSet ruleSet)
		{
			var process = Process;
			if (process != null && process.State() != BusinessProcessState.Draft)
				ruleSet.ForEach(_ => _.ReadOnly = true);

			if (Type == ElementType.Call)
				ruleSet.Target.Recommended = true;
		}

		#endregion

		#region Работа с экземплярами

		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);

			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;

			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		
		#endregion

		#region Выборка экземпляров

		public static IQueryable<Operation> Records(bool withKilled, bool withHidden)
		{
			IQueryable<Operation> result = Table(true);
			if (!withKilled) result = result.Where(_ => !_.Killed);
			if (!withHidden) result = result.Where(_ => !_.Hidden);;
			return result;
		}
		public static IQueryable<Operation> Records()
		{
			return Records(false, false);
		}
		public static IQueryable<Operation> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}

		#endregion

		#region Presentation
		
		public void GeneratePresentation()
		{
			Presentation = null;
			GetPresentation();
			if (Presentation == null || Presentation == "") Presentation = Name ?? "";
		}
		/// <summary>
		/// Проверяет значение поля 'Заголовок' и при необходимости меняет его.
		/// </summary>
		private void GetPresentation()
		{
			Presentation = ConstructPresentation();
		}

		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), @ref) ?? defaultValue;
		}
		[Init]
		private static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba");
			
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new[] { "Numerator" });
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" });
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new[] { "Numerator" });
			AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new[] { "Numerator" });
		}

		#endregion

		#region Read

		public static Operation Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(result == null, "C549B6378222.Operation", $"Operation не найден.Ref={@ref}");
			return result;
		}
		public static Operation TryGet(Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).FirstOrDefault(_ => _.Ref == @ref);
			if (result != null & withTableParts)
				result.LoadTableParts();
			return result;
		}
		#endregion

		#region Write

		public void Write()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate(null);
				Validate();
				Store();
				scope.Commit();
			}
		}
		public static void Write(IEnumerable<Operation> records)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				foreach (var a in records)
				{
					a.Complete();
					a.Calculate(null);
					a.Validate();
				}
				Store(records);
				scope.Commit();
			}
		}

		#endregion

		#region Complete
		
		public static Event<EntityEventHandler<Operation>> BeforeMakeNew = new Event<EntityEventHandler<Operation>>();

		/// <summary>
		/// Инициализация экземпляра после создания перед первой записью
		/// </summary>
		public static Event<NewEventHandler<Guid, Operation>> OnMakeNew = new Event<NewEventHandler<Guid, Operation>>();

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
			if (Type == ElementType.Call && TargetRef != Guid.Empty)
				Name = BusinessProcess.PresentationOf(TargetRef);
		}

		/// <summary>
		/// Инициализация подчиненных (табличные части, слейвы) и зависимых данных (проводки, записи регистров)
		/// </summary>
		public static Event<EntityEventHandler<Operation>> OnComplete = new Event<EntityEventHandler<Operation>>();
		
		#endregion

		#region Calculate

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();

			Action<IEnumerable<string>> setResult = value =>
			{
				foreach (var s in value)
				{
					result.Add(s);
				}
			};
			OnCalculate.Delegate?.Invoke(this, sources, setResult);
			return result;
		}

		public static Event<CalculationEventHandler<Operation>> OnCalculate = new Event<CalculationEventHandler<Operation>>();

		#endregion

		#region Validate

		public void Validate()
		{
			Operation old = null;
			Func<Operation> getOld = () =>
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
			if (ruleSet.Ref.Required == true)
				ApplicationError.ThrowIf(
					Ref.IsNullOrEmpty(),
					() => "Поле 'Ссылка': значение не указано. Расположение: " + location);
			if (ruleSet.FamilyRef.Required == true)
				ApplicationError.ThrowIf(
					FamilyRef.IsNullOrEmpty(),
					() => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
			if (ruleSet.Presentation.Required == true)
				ApplicationError.ThrowIf(
					(Presentation?.Trim() ?? "") == "",
					() => "Поле 'Заголовок': значение не указано. Расположение: " + location);
			if (ruleSet.Hidden.Required == true)
				ApplicationError.ThrowIf(
					Hidden.IsNullOrEmpty(),
					() => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			if (ruleSet.Ver.Required == true)
				ApplicationError.ThrowIf(
					Ver.IsNullOrEmpty(),
					() => "Поле 'Ver': значение не указано. Расположение: " + location);
			if (ruleSet.Killed.Required == true)
				ApplicationError.ThrowIf(
					Killed.IsNullOrEmpty(),
					() => "Поле 'Удалено': значение не указано. Расположение: " + location);
			if (ruleSet.LookupText.Required == true)
				ApplicationError.ThrowIf(
					(LookupText?.Trim() ?? "") == "",
					() => "Поле 'LookupText': значение не указано. Расположение: " + location);
			if (ruleSet.Id.Required == true)
				ApplicationError.ThrowIf(
					(Id?.Trim() ?? "") == "",
					() => "Поле 'Уникальный в пределах родительской схемы идентификатор': значение не указано. Расположение: " + location);
			if (ruleSet.Owner.Required == true)
				ApplicationError.ThrowIf(
					OwnerRef.IsNullOrEmpty(),
					() => "Поле 'Операция, в рамках которой находится операция': значение не указано. Расположение: " + location);
			if (ruleSet.Code.Required == true)
				ApplicationError.ThrowIf(
					(Code?.Trim() ?? "") == "",
					() => "Поле 'Код': значение не указано. Расположение: " + location);
			if (ruleSet.Name.Required == true)
				ApplicationError.ThrowIf(
					(Name?.Trim() ?? "") == "",
					() => "Поле 'Название': значение не указано. Расположение: " + location);
			if (ruleSet.Schema.Required == true)
				ApplicationError.ThrowIf(
					(Schema?.Trim() ?? "") == "",
					() => "Поле 'Схема': значение не указано. Расположение: " + location);
			if (ruleSet.Target.Required == true)
				ApplicationError.ThrowIf(
					TargetRef.IsNullOrEmpty(),
					() => "Поле 'Бизнес-процесс': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		public static Event<ValidateEventHandler<Operation>> OnValidate = new Event<ValidateEventHandler<Operation>>();

		#endregion

		#region ApplyRules

		public void ApplyRules()
		{
			if (Ref.IsNullOrEmpty())
				Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 255)
				Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			if (Name != null && Name.Length > 255)
				Name = Name.Substring(0, 255);
			OnApplyRules.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<Operation>> OnApplyRules = new Event<EntityEventHandler<Operation>>();

		#endregion

		#region Store

		public void Store()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				scope.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}
		public static void Store(IEnumerable<Operation> records)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				foreach (var a in records)
				{
					a.ΞPreStore();
					BeforeStore.Delegate?.Invoke(a);
				}
				Database.Merge(records);
				WriteLog(records);
				foreach (var a in records)
				{
					AfterStore.Delegate?.Invoke(a);
				}
				scope.Commit();
			}
			foreach (var a in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, a.FamilyRef, a.Ver);
		}
		private void ΞPreStore()
		{
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255)
					Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
					LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(
				Id != null && Id.Length > 50,
				() => @"Поле 'Уникальный в пределах родительской схемы идентификатор' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(
				Code != null && Code.Length > 50,
				() => @"Поле 'Код' слишком длинное. Расположение: " + location);
			if (Name != null && Name.Length > 255)
					Name = Name.Substring(0, 255);
		}

		public static Event<EntityEventHandler<Operation>> AfterStore = new Event<EntityEventHandler<Operation>>();
		
		public static Event<EntityEventHandler<Operation>> BeforeStore = new Event<EntityEventHandler<Operation>>();

		#endregion

		#region Delete
		
		public static void Delete(Guid @ref)
		{
			Operation old;
			using (Database.UseMarsClone()) { old = TryGet(@ref); }
			Delete(@ref, () => old);
		}
		private static void Delete(Guid @ref, Func<Operation> getOld)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				scope.Commit();
			}
		}
		private static void _Delete(Guid @ref)
		{
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		void IRefObject._Delete() => _Delete(Ref);

		public void Delete() => Delete(Ref, () => this);

		public static Event<DeleteEventHandler<Guid, Operation>> BeforeDelete = new Event<DeleteEventHandler<Guid, Operation>>();

		public static Event<DeleteEventHandler<Guid, Operation>> AfterDelete = new Event<DeleteEventHandler<Guid, Operation>>();

		#endregion

		#region Kill Revive

		public void Kill()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				scope.Commit();
			}
		}
		public static Event<EntityEventHandler<Operation>> BeforeKill = new Event<EntityEventHandler<Operation>>();
		public static Event<EntityEventHandler<Operation>> AfterKill = new Event<EntityEventHandler<Operation>>();
		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				scope.Commit();
			}
		}
		public static Event<EntityEventHandler<Operation>> BeforeRevive = new Event<EntityEventHandler<Operation>>();
		public static Event<EntityEventHandler<Operation>> AfterRevive = new Event<EntityEventHandler<Operation>>();

		#endregion

		#region Present

		public void Present()
		{
		}

		#endregion

		#region Log

		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		public static void WriteLog(IEnumerable<Operation> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		public void AddLog(Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		public Log AddLog(Action<Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		public Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

		#endregion

		#region IRefObject

		Guid Ragtime.RefObject.IReferencable.TypeId { get { return GetMetadata().Id; } }
		#endregion

		#region Табличные части

		public IEnumerable<object> GetTablePart(string name)
		{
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

		#endregion

		#region ClientApi
		[Init]
        private static void ΞApiInitΞ()
        {
            Ref<Ragtime.BusinessAnalisys.Operation>.Initialize();
            Array<Ref<Ragtime.BusinessAnalisys.Operation>>.Initialize();
            OnDeserialized += e => e.LinkTableParts(true);
        }
		#endregion

		[OnDeserialized]
		private void ΞOnDeserializedΞ(StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}

		public static EntityEventHandler<Operation> OnDeserialized;

		#region IRefObject
		public static UnsecuredGuard Guard
		{
			get { return new UnsecuredGuard(); }
		}
		IGuard IRefObject.Guard
		{
			get { return Guard; }
		}

		public static IQueryable<Operation> PermittedRecords(bool withKilled)
		{
			return Records(withKilled);
		}
		public static IQueryable<Operation> PermittedRecords()
		{
			return PermittedRecords(false);
		}
		
		bool IRefObject.IsFolder { get { return false; } set { } }

		public void GenerateLookupText()
		{
			var b = new FullTextBuilder();
			b.Add(Presentation, false);
			b.Add(Code, true);
			LookupText = b.Build();
		}

		[Init]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new[] { "Presentation" });
			OnComplete.Add(e =>
			{
				e.GenerateLookupText();
			}, "FullText", new[] { "Presentation" });
		}

		#endregion

		#region Traits

        public T GetTrait<T>(bool create = false)
            where T : ITrait => ΞTraits.Get<T>(this, create);

        public IEnumerable<ITrait> GetTraits()
			=> ΞTraits.GetActive(this);

		public void SetTrait<T>(T value) where T : ITrait
			=> ΞTraits.Set(this, value);

		public void RemoveTrait<T>() => ΞTraits.Remove<T>();

		ref Traits IRefObject.Traits => ref ΞTraits;

        public static void OnQueryTrait<T>(Func<Operation, T> handler) where T : ITrait
			=> Traits.SetQueryTraitHandle(
				typeof(Operation),
				typeof(T),
				a => handler(a as Operation));

		#endregion

		#region Traits

		[Init]
		public static void ΞTraitsInitΞ()
		{
			var tWithTraits = typeof(Operation);

			if (!Ragtime.RefObject.Trait.Exists(tWithTraits))
				return;

			BeforeMakeNew += e =>
				e.ΞTraits.GetAll(e, true);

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
				Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(tWithTraits, ownerRef, getOld);

			AfterDelete += (ownerRef, getOld) =>
				Ragtime.RefObject.Trait.CodeHelper.Delete(tWithTraits, ownerRef, getOld);

			BeforeKill += owner =>
				Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);

			AfterKill += owner =>
				Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);

			BeforeRevive += owner =>
				Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);

			AfterRevive += owner =>
				Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}

		#endregion

		#region Slaves
		Guid ISlave.OwnerRef { get { return OwnerRef; } set { OwnerRef = value; } }

		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OwnerRef == masterRef).AsEnumerable().Cast<IRefObject>();
		}
		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OwnerRef == masterRef).Select(_ => _.Ref).ToArray();
		}

		public static TypedRef GetMaster(Guid @ref)
		{
			return Table().Where(_ => _.Ref == @ref).Select(_ => new TypedRef(_.OwnerRef, Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"))).FirstOrDefault();
		}

		[Init]
		private static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				if (e.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
            {
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Operation>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Operation>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Operation>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add(e =>
			{
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach (var s in e.Slaves) s.MakeNew();
			});
			AfterStore += e => Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave(Metadata.Id, e.OwnerRef, e);
		}

		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
		#endregion

		#region ImportExport
		IMetadataObject IExportable.Metadata { get { return Metadata; } }
		string IExportable.GetKey() => $@"{Metadata.FullName}[{Ref}]";
		string IExportable.Title
		{
			get { return Metadata.Ui.Caption + " - " + Presentation; }
		}
		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();
		string IImportable.GetKey() => $@"{Metadata.FullName}[{Ref}]";
		string IImportable.Title
		{
			get { return Metadata.Ui.Caption + " - " + Presentation; }
		}

		bool IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		
		void IImportable.Write() => this.Write();
		void IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

		#endregion

		#region ExchangePackage
		private class ExchangePackage
		{
			public string AppId { get; set; }

			public Operation Operation { get; set; }
		}

		[Client.Ui]
		public static Operation TryGet(Guid ownerRef, string id, string name)
		{
			var result = Records().FirstOrDefault(_ => _.OwnerRef == ownerRef && _.Id == id);
			if (result == null)
			{
				result = new Operation
				         {
					         Ref = DbId.New(),
					         OwnerRef = ownerRef,
					         Id = id,
					         Name = name,
				         };
				result.Write();
			}

			result.Name = name;
			return result;
		}

		[Client.Ui]
		private static string Unload(Guid @ref)
		{
			var package = new ExchangePackage
			              {
				              AppId = Application.Id,
				              Operation = Get(@ref, true)
			              };
			return Serialization.Service.Serialize(
				package,
				new SerializerSettings(
					false,
					true,
					SerializationDepth.Full,
					true,
					false,
					true,
					true,
					TypeNameHandling.Auto,
					null,
					NullValueHandling.Include,
					null
				)
			);
		}

		[Client.Ui]
		private static Operation Load(Guid @ref, Guid ownerRef, string id, string json)
		{
			OperationError.ThrowIf(@ref == Guid.Empty, "628ED479-0B7F-4CBC-B120-4BA4170B9477", "Bad @ref");
			ExchangePackage package = null;
			try
			{
				package = Serialization.Service.Deserialize<ExchangePackage>(
					json,
					new SerializerSettings(
						false,
						true,
						SerializationDepth.Full,
						true,
						false,
						true,
						false,
						TypeNameHandling.Auto,
						null,
						NullValueHandling.Include,
						null
					)
				);
			}
			catch (JsonReaderException)
			{
			}

			ApplicationError.ThrowIf(
				package == null,
				"Не удалось прочитать данные. Скорее всего, формат данных неверен");
			ApplicationError.ThrowIf(
				package.AppId != Application.Id,
				"Данные, которые вы пытаетесь загрузить, были выгружены из другой базы данных. "+
				"Для переноса данных между базами данных используйте команды 'Экспорт' и 'Импорт данных'");
			var operation = package.Operation;
			BusinessProcess process;
			using (var scope = Database.Current.EnterTransaction())
			{
				Delete(@ref);
				process = BusinessProcess.Table().Where(_ => _.OperationRef == @ref).FirstOrDefault();

				operation.MakeNew();
				operation.Id = id;
				operation.OwnerRef = ownerRef;
				operation.Type = process == null ? ElementType.Atomic : ElementType.SubProcess;
				operation.Write();
				if (process != null)
				{
					process.OperationRef = operation.Ref;
					process.Write();
				}
				scope.Commit();
			}

			return operation;
		}

		
		#endregion

		#region RenumberOp
		public class Renumber
		{
			readonly Operation _Op;
			readonly string _Prefix;

			Dictionary<string, IElement> _Elements;
			HashSet<string> _Pending;
			Dictionary<string, int> _Numbers = new Dictionary<string, int>();
			int _N = 1;

			public Renumber(Operation op)
			{
				_Op = op;

				if (op.OwnerRef == System.Guid.Empty)
					_Prefix = "";
				else 
					_Prefix = op.Code.IsNullOrEmpty() ? "" : op.Code + ".";
			}

			public void Run()
			{
				_Elements = _Op.GetElements().ToDictionary(a => a.Id);
				_Pending = new HashSet<string>(_Elements.Keys);
				var startEvents = _Elements.Values.Where(a => a._Type == "startEvent").ToArray();
				foreach (var s in startEvents)
					Visit(s);
				foreach (var a in _Pending.ToArray())
					Visit(_Elements[a]);

				foreach (var o in _Elements.Values.OfType<Operation>())
				{
					o.Code = _Prefix + _Numbers[o.Id].ToString().PadLeft(2, '0');
					o.Write();

					new Operation.Renumber(o).Run();
				}
			}

			public void Visit(IElement element)
			{
				if (element == null)
					return;
				if (!_Pending.Remove(element.Id))
					return;
				if (element is Operation)
					_Numbers[element.Id] = _N++;
				foreach (var w in element.OutFlows)
					Visit(w.To);
			}
		}
		#endregion

		#region Parameters

		[Metadata(typeof(Operation), "Parameters", true)]
		public class Parameters: Data.Parameters
		{
			public static new Ragtime.Metadata.Parameter.Collection Metadata
			{
				get { return Operation.Metadata.Parameters; }
			}
			public bool WithKilled { get; set; }
			public static Parameter WithKilledMetadata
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
		#endregion

		#region RuleSet
		/// <summary>
		/// Набор правил ограничений и изменений поведения для определённого типа данных
		/// </summary>
		[GeneratedCode("Ragtime", "0")]
		public class RuleSet: IRuleSet
		{
			#region Rules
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
			public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Id = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Owner = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Code = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Type = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Schema = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Target = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Process = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

			#endregion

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
				action(Id);
				action(Owner);
				action(Code);
				action(Name);
				action(Type);
				action(Schema);
				action(Target);
				action(Process);

				foreach (var t in Traits.Values)
					t.ForEach(action);
			}

			public void ReadOnly() => ForEach(_ => _.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(_ =>
			{
				if (_.Recommended == true)
					_.Required = true;
			});
		}

		#endregion

		#region Service
		[Service(nameof(Ragtime) + "." + nameof(BusinessAnalisys) + "." + nameof(BusinessAnalisys.Operation))]
		internal class ΞDataServiceΞ
		{
			[Method]
			public static void Queryc2ca2567fd334b8d996c459e71f01fba(Call call)
			{
				var objects = PermittedRecords()
				             .Where(call.TryGetParam<DynamicFilter<Operation>>("filter"))
				             .ToArray();
				call.SetResult(
					objects,
					new SerializerSettings(
						false,
						true,
						default(SerializationDepth),
						false,
						false,
						true,
						false,
						TypeNameHandling.None,
						null,
						NullValueHandling.Include,
						null
					)
				);
			}
		}
		#endregion

		public class Diff
		{
			public EntityDiff Get(Operation a, Operation b)
			{
				CompareOperation(a, b);
				return _Result.Build();
			}

			private bool CompareOperation(Operation a, Operation b)
			{
				var result = false;
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Ref"),	a.Ref != b.Ref);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("FamilyRef"),	a.FamilyRef != b.FamilyRef);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Presentation"),	a.Presentation != b.Presentation);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Hidden"),	a.Hidden != b.Hidden);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Ver"),	a.Ver != b.Ver);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Killed"),	a.Killed != b.Killed);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("LookupText"),	a.LookupText != b.LookupText);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Id"),	a.Id != b.Id);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("OwnerRef"),	a.OwnerRef != b.OwnerRef);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Code"),	a.Code != b.Code);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Name"),	a.Name != b.Name);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Type"),	a.Type != b.Type);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("Schema"),	a.Schema != b.Schema);
				result |= _Result.Set(Operation.Metadata.Fields.GetGetter("TargetRef"),	a.TargetRef != b.TargetRef);
				return result;
			}

			private bool CompareOperation(IReadOnlyList<Operation> a, IReadOnlyList<Operation> b)
			{
				var result = false;

				if (a == b) result = false;
				else if (a == null || b == null) result = true;
				else if (a.Count != b.Count) result = true;
				else
				{
					for (int i = 0; i < a.Count; ++i)
					{
						if (CompareOperation(a[i], b[i]))
						{
							result = true;
							break;
						}
					}
				}

				return _Result.Set(Operation.Metadata, result);
			}

			EntityDiff.Builder _Result = new EntityDiff.Builder();
		}
	}
}
