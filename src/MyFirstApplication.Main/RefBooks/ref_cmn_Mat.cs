using Ragtime;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Dev;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using RefBooks;

namespace RefBooks {
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute("H4sIAAAAAAAACqVTy27TQBT9ldHs7SQmqV3JdiVKiiIoiZp0HU3s62qo7YnGY9Swqrqgiy5YsUGwgR+IUCMi9cEvjL+kv9Abu03ACCTEZkY6M/fcc86dubv64e6cJDF5AzLjIvVoy2xSAmkgQp4eeTRXkeHQHd89gKg/eQ2BIr3Qo5OW8ySyty2DtcEx2pOmY2w37Ylhbdm21QmdrXbHpuQVSyCbsgA8iuVPhTjOKtCjEqJxkKTjfaao7z4Tga8/6XlxphfFqV7qub4qLtzGCneHEOSSqxl5njMZ/lI6LiFKGr57yMkum6rSg/6ib/U3pDulj+AgziWLfz4qLsq6PQ5x+CBqV4RAySE3N0wf8folJaPZFM8zJTEUSoZKSHYE5pC/RbSFgR3kMWRmL+omUzXzaFdKITfoSIiXYpXmA15ru1prbT9jAkt9rRf6ptKL+1Iv/i7E6nT+U0n/GDhOqibmg740sft3fW0iEyDJZgj9F93en5rWyAeSB3WfX4tznPgZupsX70nxrjQ8f7QZQsATFm98VvC+SGFWEu0JmTDl0YifQDgQPFUlPJBYWD1nC7mEYnGGl3DF/uvMcAd8TkrmiP6mFTJIFVvJ/IfQ1/GOZJ4GTFXEjfXf8e8Bdr3f5XADAAA=", true)]
	[MetadataLocationAttribute("MyFirstApplication.Main", "RefBooks.ref_cmn_Mat", "RefBooks.ref_cmn_Mat", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\RefBooks\ref_cmn_Mat.metadata")]
	[MetadataItemAttribute(typeof(ref_cmn_Mat), "b183f792-a4e8-4b08-907b-267725d86457", "")]
	[TableAttribute("ref_cmn_Mat", IsColumnAttributeRequired=true)]
	public class ref_cmn_Mat : IAny, IRefObject, Ragtime.RefObject.IReferencable, IHasFulltextLookup, IExportable, IImportable {
		#region Collection
		public static Event<EntityEventHandler<ref_cmn_Mat>> BeforeMakeNew = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<NewEventHandler<Guid, ref_cmn_Mat>> OnMakeNew = new Event<NewEventHandler<Guid, ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> OnComplete = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<Ragtime.Calculation.CalculationEventHandler<ref_cmn_Mat>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<ref_cmn_Mat>>();
		public static Event<ValidateEventHandler<ref_cmn_Mat>> OnValidate = new Event<ValidateEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> OnApplyRules = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> BeforeStore = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> AfterStore = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<DeleteEventHandler<Guid, ref_cmn_Mat>> BeforeDelete = new Event<DeleteEventHandler<Guid, ref_cmn_Mat>>();
		public static Event<DeleteEventHandler<Guid, ref_cmn_Mat>> AfterDelete = new Event<DeleteEventHandler<Guid, ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> BeforeKill = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> AfterKill = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> BeforeRevive = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<EntityEventHandler<ref_cmn_Mat>> AfterRevive = new Event<EntityEventHandler<ref_cmn_Mat>>();
		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
		#endregion Collection

		#region Fields



		private Guid ΞRef;

		[LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull=false, DataType=LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Ref", DataType=LinqToDB.DataType.Guid)]
		public Guid Ref {get => ΞRef;
			set {
				ΞRef=value;
				DoAfterChangeRef(value);
			}
		}

		private void DoAfterChangeRef(System.Guid value) {
			LinkTableParts(false);
		}
		public static Field RefMetadata => Metadata.Fields.Get("Ref");


		private Guid ΞFamilyRef;

		[LinqToDB.Mapping.ColumnAttribute("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
		public Guid FamilyRef {get => ΞFamilyRef;
			set {ΞFamilyRef=value;}
		}
		public static Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");


		private string ΞPresentation;

		[LinqToDB.Mapping.ColumnAttribute("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Presentation", DataType=LinqToDB.DataType.NVarChar, Length=255, Null=true)]
		public string Presentation {get => ΞPresentation;
			set {ΞPresentation=value;}
		}
		public static Field PresentationMetadata => Metadata.Fields.Get("Presentation");


		private bool ΞHidden;

		[LinqToDB.Mapping.ColumnAttribute("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
		public bool Hidden {get => ΞHidden;
			set {ΞHidden=value;}
		}
		public static Field HiddenMetadata => Metadata.Fields.Get("Hidden");


		private List<Ragtime.Log> ΞLog;

		public List<Ragtime.Log> Log {
			get {
				if (GetHasValue(0)) return ΞLog;
				SetHasValue(0, true);
				return ΞLog;
			}
			set {
				ΞLog = value;
				SetHasValue(0, true);
			}
		}
		public static Field LogMetadata => Metadata.Fields.Get("Log");


		private List<IRefObject> ΞSlaves;

		public List<IRefObject> Slaves {
			get {
				if (GetHasValue(1)) return ΞSlaves;
				DoLoadSlaves(ref ΞSlaves);
				SetHasValue(1, true);
				return ΞSlaves;
			}
			set {
				ΞSlaves = value;
				SetHasValue(1, true);
			}
		}

		private void DoLoadSlaves(ref List<IRefObject> value) {
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
		}
		public static Field SlavesMetadata => Metadata.Fields.Get("Slaves");


		private Guid ΞVer;

		[LinqToDB.Mapping.ColumnAttribute("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Ver", DataType=LinqToDB.DataType.Guid)]
		public Guid Ver {get => ΞVer;
			set {ΞVer=value;}
		}
		public static Field VerMetadata => Metadata.Fields.Get("Ver");


		private bool ΞKilled;

		[LinqToDB.Mapping.ColumnAttribute("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
		public bool Killed {get => ΞKilled;
			set {ΞKilled=value;}
		}
		public static Field KilledMetadata => Metadata.Fields.Get("Killed");


		private Guid ΞLabelThumbprint;

		[LinqToDB.Mapping.ColumnAttribute("LabelThumbprint", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="LabelThumbprint", DataType=LinqToDB.DataType.Guid)]
		public Guid LabelThumbprint {get => ΞLabelThumbprint;
			set {ΞLabelThumbprint=value;}
		}
		public static Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint");


		private string ΞLookupText;

		[LinqToDB.Mapping.ColumnAttribute("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="LookupText", DataType=LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
		public string LookupText {get => ΞLookupText;
			set {ΞLookupText=value;}
		}
		public static Field LookupTextMetadata => Metadata.Fields.Get("LookupText");


		private string ΞCode;

		[LinqToDB.Mapping.ColumnAttribute("Code", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Code", DataType=LinqToDB.DataType.NVarChar, Length=10, Null=true)]
		public string Code {get => ΞCode;
			set {ΞCode=value;}
		}
		public static Field CodeMetadata => Metadata.Fields.Get("Code");


		private string ΞName;

		[LinqToDB.Mapping.ColumnAttribute("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Name", DataType=LinqToDB.DataType.NVarChar, Length=255, Null=true)]
		public string Name {get => ΞName;
			set {ΞName=value;}
		}
		public static Field NameMetadata => Metadata.Fields.Get("Name");


		private Guid ΞOkeiRef;

		[LinqToDB.Mapping.ColumnAttribute("OkeiRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="OkeiRef", DataType=LinqToDB.DataType.Guid)]
		public Guid OkeiRef {get => ΞOkeiRef;
			set {ΞOkeiRef=value;}
		}
		public static Field OkeiRefMetadata => Metadata.Fields.Get("OkeiRef");


		private ref_cmn_OKEI ΞOkei;

		[LinqToDB.Mapping.AssociationAttribute(ThisKey="OkeiRef", OtherKey="Ref", CanBeNull=true)]
		public ref_cmn_OKEI Okei {get => Ragtime.CodeHelper.GetCached(OkeiRef, ref ΞOkei);
			set {Ragtime.CodeHelper.SetCached(ref ΞOkei, value, a=>OkeiRef=a);}
		}

		public string OkeiPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef);

		private decimal ΞPrice;

		[LinqToDB.Mapping.ColumnAttribute("Price", CanBeNull=false, DataType=LinqToDB.DataType.Money)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Price", DataType=LinqToDB.DataType.Money)]
		public decimal Price {get => ΞPrice;
			set {ΞPrice=value;}
		}
		public static Field PriceMetadata => Metadata.Fields.Get("Price");
		#endregion Fields
		#region Metadata

		public static RefObject Metadata {get => Cataloque.GetItem<RefObject>(typeof(ref_cmn_Mat), true);}

		public RefObject GetMetadata() => Metadata;
		#endregion Metadata
		#region Own/base properties

		private bool GetHasValue(int flag) {
			return ΞHasValue[1 << flag];
		}
		private void SetHasValue(int flag, bool value = true) {
			ΞHasValue[1 << flag] = value;
		}

		private BitVector32 ΞHasValue = new BitVector32();

		private Traits ΞTraits;

		#endregion Own/base properties
		#region Base code

		
		public static ITable<ref_cmn_Mat> Table() => Database.GetTable<ref_cmn_Mat>();

		public static ITable<T> Table<T>() where T: ref_cmn_Mat => Database.GetTable<T>();

		public static ITable<ref_cmn_Mat> Table(bool withCalculatedFields) => Database.GetTable<ref_cmn_Mat>();

		public static IQueryable<ref_cmn_Mat> ApplyParameters(IQueryable<ref_cmn_Mat> data, Parameters parameters) {
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<ref_cmn_Mat>());
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			return data;
		}

		public ref_cmn_Mat() {
		}

		public void MakeNew() {
			BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;

			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;

			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}

		public static IQueryable<ref_cmn_Mat> Records(bool withKilled, bool withHidden) {
			IQueryable<ref_cmn_Mat> result = Table(true);
			if (!withKilled) result = result.Where(_ => !_.Killed);
			if (!withHidden) result = result.Where(_ => !_.Hidden);
			return result;
		}
		public static IQueryable<ref_cmn_Mat> Records() => Records(false, false);
		public static IQueryable<ref_cmn_Mat> Records(bool withKilled) => Records(withKilled, false);
		
		public static ref_cmn_Mat.RuleSet GetRuleSet(object _entity) {
			var entity = _entity as ref_cmn_Mat;
			var result = new ref_cmn_Mat.RuleSet();
			if (entity != null) {
				foreach (var trait in entity.ΞTraits.GetActive(entity)) {
					result.Traits[trait.TypeId] = trait.GetRuleSet();
				}
			}
			result.TurnRecommendedIntoRequired();
			if (entity?.Killed ?? false) result.ReadOnly();
			return result;
		}

		#region Presentation

		public void GeneratePresentation() {
			Presentation = null;
			GetPresentation();
			if (Presentation == null || Presentation == "") Presentation = Name ?? "";
		}
		private void GetPresentation() {
			Presentation = Name + " (" + Okei?.Name + ")";
		}

		public static string PresentationOf(Guid @ref, String defaultValue = "(неизвестно)") => Ragtime.Presentation.Service.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), @ref) ?? defaultValue;

		[Init]
		static void ΞPresentationInitΞ() {
			Guid typeId = Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457");
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", "Numerator"); //NOSONAR
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", "Numerator"); //NOSONAR
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add((e) => Ragtime.RefObject.Record.Update(e), "Presentation", "Numerator"); //NOSONAR
			AfterDelete.Add((r, getOld) => Ragtime.RefObject.Record.Update(typeId, r), "Presentation", "Numerator"); //NOSONAR
		}
		#endregion Presentation

		#endregion Base code

		public static ref_cmn_Mat Get(Guid @ref, bool withTableParts = false) {
			var record = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(record == null, "C549B6378222.ref_cmn_Mat", $"ref_cmn_Mat не найден.Ref={@ref}");
			return record;
		}
		public static ref_cmn_Mat TryGet(Guid @ref, bool withTableParts = false) {
			var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if (result != null && withTableParts) result.LoadTableParts();
			return result;
		}

		public void Write() {
			using (var transaction = Database.Current.EnterTransaction()) {
				Complete();
				Calculate();
				Validate();
				Store();
				transaction.Commit();
			}
		}

		public static void Write(IEnumerable<ref_cmn_Mat> records) {
			using (var transaction = Database.Current.EnterTransaction()) {
				foreach (var record in records) {
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);
				transaction.Commit();
			}
		}

		public void Complete() {
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null) {
			var result = new HashSet<string>();
			Action<IEnumerable<string>> publishResult = (value) => {
				foreach (var item in value)
					result.Add(item);
			};
			OnCalculate.Delegate?.Invoke(this, sources, publishResult); //NOSONAR
			return result;
		}

		#region Validate
		public void Validate() {
			ref_cmn_Mat old = null;
			Func<ref_cmn_Mat> getOld = () => {
				if (old == null && Ref != Guid.Empty) {
					using (Database.UseMarsClone()) {
						old = TryGet(Ref);
					}
				}
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () => {
				if (diff == null) diff = new Diff().Get(getOld(), this);
				return diff;
			};
			var rules = GetRuleSet(this);
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			ApplicationError.ThrowIf(rules.Ref.Required == true && Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Ver.Required == true && Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Killed.Required == true && Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.LabelThumbprint.Required == true && LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Code.Required == true && (Code?.Trim() ?? "") == "", () => "Поле 'Код': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Наименование': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Okei.Required == true && OkeiRef.IsNullOrEmpty(), () => "Поле 'Ед.изм.': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Price.Required == true && Price.IsNullOrEmpty(), () => "Поле 'Учетная цена': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff); //NOSONAR
			DoValidate(getOld, getDiff);
		}
		private void DoValidate(Func<ref_cmn_Mat> getOld, Func<EntityDiff> getDiff) {
			if (Records().Any(_ => _.Code == Code && _.Ref != Ref)) throw new ApplicationError($"Справочник \"{Metadata.Ui.Caption}\": Запись с кодом \"{Code}\" уже существует");
		}
		#endregion Validate

		#region Store
		public void ApplyRules() {
			if (Ref.IsNullOrEmpty()) Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			LabelThumbprint = Guard.CreateLabel(this);
			OnApplyRules.Delegate?.Invoke(this); //NOSONAR
		}

		public void Store() {
			using (var transaction = Database.Current.EnterTransaction()) {
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this); //NOSONAR
				Database.InsertOrReplace(this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this); //NOSONAR
				transaction.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}

		public static void Store(IEnumerable<ref_cmn_Mat> records) {
			using (var transaction = Database.Current.EnterTransaction()) {
				foreach (var record in records) {
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke(record); //NOSONAR
				}

				Database.Merge(records);
				WriteLog(records);

				foreach (var record in records) {
					AfterStore.Delegate?.Invoke(record); //NOSONAR
				}
				transaction.Commit();
			}
			foreach (var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}
		private void ΞPreStore() {
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(Code != null && Code.Length > 10, () => "Поле 'Код' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Наименование' слишком длинное. Расположение: " + location);
		}

		#endregion Store

		#region Delete

		public static void Delete(Guid @ref) {
			ref_cmn_Mat old;
			using (Database.UseMarsClone()) {
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}

		private static void Delete(Guid @ref, Func<ref_cmn_Mat> getOld) {
			using (var transaction = Database.Current.EnterTransaction()) {
				BeforeDelete.Delegate?.Invoke(@ref, getOld); //NOSONAR
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld); //NOSONAR
				transaction.Commit();
			}
		}

		private static void _Delete(Guid @ref) {
			(from _ in Table()
			where _.Ref == @ref
			select _).Delete();
		}

		void IRefObject._Delete() => _Delete(Ref);

		public void Delete() => Delete(Ref, () => this);

		#endregion Delete

		#region Kill
		public void Kill() {
			using (var transaction = Database.Current.EnterTransaction()) {
				BeforeKill.Delegate?.Invoke(this); //NOSONAR
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this); //NOSONAR
				transaction.Commit();
			}
		}
		#endregion Kill

		#region Revive
		public void Revive() {
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var transaction = Database.Current.EnterTransaction()) {
				BeforeRevive.Delegate?.Invoke(this); //NOSONAR
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this); //NOSONAR
				transaction.Commit();
			}
		}
		#endregion Revive
		public void Present() {
		}

		#region Log
		public void WriteLog() { Ragtime.RefObject.Log.CodeHelper.WriteLog(this); }

		public static void WriteLog(IEnumerable<ref_cmn_Mat> records) { Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata); }

		public void AddLog(Ragtime.Log logRecord) { Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord); }

		public Ragtime.Log AddLog(Action<Ragtime.Log> init) { return Ragtime.RefObject.Log.CodeHelper.AddLog(this, init); }

		public Ragtime.Log[] GetLog(string op = null) { return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op); }

		#endregion Log

		#region PessimisticLocking

		Guid Ragtime.RefObject.IReferencable.TypeId { get => GetMetadata().Id; }

		#endregion PessimisticLocking

		#region TableParts
		public IEnumerable<object> GetTablePart(string name) { //NOSONAR
			throw new OperationError("18E98E730B62", ("Табличная часть не найдена: " + name));
		}

		public void RemoveEmptyLinesFromTableParts() { //NOSONAR

		}

		public void LoadTableParts() { //NOSONAR

		}

		public void LinkTableParts(bool finalize) { //NOSONAR

		}
		#endregion TableParts

		//NOSONAR
		[Init]
		static void ΞApiInitΞ() {
			Ref<ref_cmn_Mat>.Initialize();
			Array<Ref<ref_cmn_Mat>>.Initialize();
			OnDeserialized += e => e.LinkTableParts(true);
		}
		//NOSONAR
		[System.Runtime.Serialization.OnDeserialized]
		void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context) {
			OnDeserialized?.Invoke(this);
		}
		public static ref_cmn_Mat_Guard Guard => new ref_cmn_Mat_Guard();

		Ragtime.Security.IGuard IRefObject.Guard => Guard;

		public static IQueryable<ref_cmn_Mat> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);
		
		public static IQueryable<ref_cmn_Mat> PermittedRecords() => PermittedRecords(false);

		bool IRefObject.IsFolder { get => false; set { } }

		public static EntityEventHandler<ref_cmn_Mat> OnDeserialized;
		public void GenerateLookupText() {
			var result = new FullTextBuilder();
			result.Add(Presentation);
			result.Add(Code, true);
			LookupText = result.Build();
		}
		[Init]
		public static void ΞFullTextLookupInitΞ() {
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", "Presentation"); //NOSONAR
			OnComplete.Add(e => {
				e.GenerateLookupText();
			}, "FullText", "Presentation"); //NOSONAR
		}

		public T GetTrait<T>(bool create = false) where T: ITrait => ΞTraits.Get<T>(this, create, false);

		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);

		public void SetTrait<T>(T value) where T: ITrait => ΞTraits.Set(this, value);

		public void RemoveTrait<T>() => ΞTraits.Remove<T>();

		ref Traits IRefObject.Traits => ref ΞTraits;

		public static void OnQueryTrait<T>(Func<ref_cmn_Mat, T> handler) where T:ITrait => Traits.SetQueryTraitHandle(typeof(ref_cmn_Mat), typeof(T), a => handler.Invoke(a as ref_cmn_Mat));

		[Init]
		public static void ΞTraitsInitΞ() {
			var type = typeof(ref_cmn_Mat);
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
			BeforeKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
			AfterKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}

		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef) {
			return null;
		}

		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef) {
			return null;
		}

		public static TypedRef GetMaster(Guid @ref) {
			return new TypedRef();
		}

		[Init]
		static void ΞSlavesInitΞ() {
			AfterStore.Add(e => {
				if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			}); //NOSONAR
			AfterDelete.Add((@ref, getOld) => {
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<ref_cmn_Mat>(Metadata.Id, @ref);
			}); //NOSONAR
			AfterKill.Add((e) => {
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<ref_cmn_Mat>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			}); //NOSONAR
			AfterRevive.Add((e) => {
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<ref_cmn_Mat>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			}); //NOSONAR
			BeforeMakeNew.Add(e => {
				e.Slaves = e.Slaves;
			}); //NOSONAR
			OnMakeNew.Add((e, sourceRef) => {
				foreach (var slave in e.Slaves) {
					slave.MakeNew();
				}
			}); //NOSONAR
		}

		IMetadataObject IExportable.Metadata => Metadata;

		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IExportable.Title => (Metadata.Ui.Caption) + " - " + (Presentation);

		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();

		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IImportable.Title => (Metadata.Ui.Caption) + " - " + (Presentation);

		bool IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

		void IImportable.Write() => Write(); //NOSONAR

		void IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
		[Ragtime.Metadata.MetadataAttribute(typeof(RefBooks.ref_cmn_Mat), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters {

			public static Ragtime.Metadata.Parameter.Collection Metadata => RefBooks.ref_cmn_Mat.Metadata.Parameters;

			public bool WithKilled { get; set; }
			public static Ragtime.Metadata.Parameter WithKilledMetadata => Metadata.Get("WithKilled");


			public override void Complete() {
				if (!HasValue("WithKilled")) WithKilled = false;
			}

			public override void Validate() {
				ValidateRequired(Metadata);
			}

			public TableFilter GetFilter<T>() {
				return GetFilter<T>(Metadata);
			}
		}


		[GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet {

			public FieldState Ref = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState FamilyRef = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Presentation = new FieldState() {
				ReadOnly = true,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Hidden = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Log = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			[JsonIgnore]
			public FieldState Slaves = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Ver = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Killed = new FieldState() {
				ReadOnly = true,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			[JsonIgnore]
			public FieldState LabelThumbprint = new FieldState() {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			[JsonIgnore]
			public FieldState LookupText = new FieldState() {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			public FieldState Code = new FieldState() {
				ReadOnly = false,
				Hidden = false,
				Required = true,
				Recommended = true,
				Disabled = false,
			};

			public FieldState Name = new FieldState() {
				ReadOnly = false,
				Hidden = false,
				Required = true,
				Recommended = true,
				Disabled = false,
			};

			public FieldState Okei = new FieldState() {
				ReadOnly = false,
				Hidden = false,
				Required = true,
				Recommended = true,
				Disabled = false,
			};

			public FieldState Price = new FieldState() {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};

			[JsonIgnore]
			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

			public void ForEach(Action<FieldState> action) {
				if (action == null) return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Code);
				action(Name);
				action(Okei);
				action(Price);
				foreach (var i in Traits.Values) i.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);

			public void TurnRecommendedIntoRequired() => ForEach(a => {
				if (a.Recommended == true) a.Required = true;
			});
		}

		[ServiceAttribute("RefBooks.ref_cmn_Mat")]
		internal class ΞDataServiceΞ {
			[MethodAttribute]
			public static void Queryb183f792a4e84b08907b267725d86457(Call call) {
				var result = ref_cmn_Mat.PermittedRecords().Where(call.TryGetParam<DynamicFilter<ref_cmn_Mat>>("filter")).ToArray();
				call.SetResult(result, new SerializerSettings(false, true, SerializationDepth.Object));
			}
		}
		public class Diff {

			public EntityDiff Get(ref_cmn_Mat a, ref_cmn_Mat b) {
				Compareref_cmn_Mat(a, b);
				return _Result.Build();
			}

			private bool Compareref_cmn_Mat(ref_cmn_Mat a, ref_cmn_Mat b) {
				var comparisonResult = false;
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Ref"), (a.Ref != b.Ref));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("FamilyRef"), (a.FamilyRef != b.FamilyRef));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Presentation"), (a.Presentation != b.Presentation));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Hidden"), (a.Hidden != b.Hidden));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Ver"), (a.Ver != b.Ver));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Killed"), (a.Killed != b.Killed));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("LabelThumbprint"), (a.LabelThumbprint != b.LabelThumbprint));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("LookupText"), (a.LookupText != b.LookupText));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Code"), (a.Code != b.Code));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Name"), (a.Name != b.Name));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("OkeiRef"), (a.OkeiRef != b.OkeiRef));
				comparisonResult |= _Result.Set(ref_cmn_Mat.Metadata.Fields.GetGetter("Price"), (a.Price != b.Price));
				return comparisonResult;
			}

			private bool Compareref_cmn_Mat(IReadOnlyList<ref_cmn_Mat> a, IReadOnlyList<ref_cmn_Mat> b) {
				var comparisonResult = false;
				if (a == b) comparisonResult = false;
				else if (a == null || b == null) comparisonResult = true;
				else if (a.Count != b.Count) comparisonResult = true;
				else
					for (int i = 0; i < a.Count; i++) {
						if (Compareref_cmn_Mat(a[i], b[i])) {
							comparisonResult = true;
							break;
						}
					}
				return _Result.Set(ref_cmn_Mat.Metadata, comparisonResult);
			}

			private EntityDiff.Builder _Result = new EntityDiff.Builder();
		}

	}
}
