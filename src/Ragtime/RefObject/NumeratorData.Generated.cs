#pragma warning disable CS0246
#pragma warning disable CS0105
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS1572
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.ViewModel;
using Ragtime.TableViewer;
using Ragtime.ImportExport;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
namespace Ragtime.RefObject
{
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute("H4sIAAAAAAAACq2UzW7TQBSFX2U0K5DyS0PVSHEqEsc0m4IS2i2a2JN0kH+isY0SVm0BgdQKpAoJNogVe1NhtWlo+gozT8IrcO3EaRNHURcsIo3H43O+e+fc/B3fVLYHloleU+4yx1ZwMVfAiNq6YzC7p2Df62a38Ha10qLdZ51XVPdQ01DwhlYoPS7XytnaxqNGtrS52ciWtVoxq5a0zfKTeqO2VaxjtEss6vaJThXcIj2PWTQ3l5m+VfCub1FOPIerxCMYtfUDapH9OQ2uVlRHr4ozeSJ+i0Bci2tYhQgWE/FHhPJQBJV8dKTSBhHSozPdmeHLJf08nKO6z5k3RCpzScekUI7HfRq/0xg1jWWypoHRi2Eftp76DNZ7LLfDDIPayYdgr2DxDQBDwDsWl/KduBRXIoD1RB4CrHybwE63RIBRyzepm2t2G1bfGyq4wbnDV0F0KE/8me3F9nXS9+L+iK/QiEB+iIzBMkx9r/mmuajhehxudknmB3RzHPcUWnuxrDnrbK7N3oBAsVC4J3zT1TiliXHHccwl2+/JJSJ5JM7h4Rf84i6u0Npzb4tYqyVuomrkKRQyAdWo5WH0DB5XUNAopf2ccJdqhEEWUgarbvpsvQVw3M1nHNYQQQSiAI/h+o/kabQXiFEUllTD0YN9Yvr0YYpThUDb0WC4O8Q9uFcofwLCxxku6I8ySJyjKH/iIkIDa8AD5Gks5Yl8DwemsyY/yWNA/bwwa2uY1HjAUiFbRfXl7iT/R7bFoFpkEOM2bYMOkhhBdmN8d2HAM4utzdyOTSYJMQjl5/9e1X/y5wSaOQUAAA==", true)]
	[MetadataLocation("Ragtime", "Ragtime.RefObject.NumeratorData", "Ragtime.RefObject.NumeratorData", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\RefObject\Numerator\NumeratorData.metadata")]
	[MetadataItem((typeof(NumeratorData)), "3f0459b9-b32e-466e-9fb1-d4f69aceb81c", "")]
	[Table("Ragtime_NumeratorData", IsColumnAttributeRequired = true)]
	public partial class NumeratorData : IRefObject, IReferencable, Ragtime.Security.IAny, IHasFulltextLookup, IExportable, IImportable 
	{
		#region Implementation
		public static Ragtime.Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(NumeratorData), true);

		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;
		private void ΞPreStore()
		{
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(FullNumber != null && FullNumber.Length > 100, () => "Поле 'Полное значение' слишком длинное. Расположение: " + location);
		}
		#endregion

		#region Parameters
		[MetadataAttribute(typeof(NumeratorData), "Parameters", true)]
		public partial class Parameters : Ragtime.Data.Parameters
		{
			public static Ragtime.Metadata.Parameter.Collection Metadata => NumeratorData.Metadata.Parameters;

			public bool WithKilled { get; set; }
			public static Parameter WithKilledMetadata => Metadata.Get("WithKilled");

			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false; 
			}

			public override void Validate()
			{
				ValidateRequired(Metadata);
			}

			public TableFilter GetFilter<T>() { return GetFilter<T>(Metadata); }
		}
		#endregion

		#region RuleSet
		[GeneratedCode("Ragtime", "0")]
		public class RuleSet: IRuleSet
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
			public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState NumeratorId = new FieldState { ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };
			public FieldState Number = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState FullNumber = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState IsFree = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState IsUser = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState ParseFailed = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState DimensionsHash = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState DimensionsData = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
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
				action(NumeratorId);
				action(Number);
				action(FullNumber);
				action(IsFree);
				action(IsUser);
				action(ParseFailed);
				action(DimensionsHash);
				action(DimensionsData);
				foreach (var trait in Traits.Values) trait.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
		#endregion

		#region Events
		public static Event<EntityEventHandler<NumeratorData>> BeforeMakeNew = new Event<EntityEventHandler<NumeratorData>>();

		public static Event<NewEventHandler<Guid, NumeratorData>> OnMakeNew = new Event<NewEventHandler<Guid, NumeratorData>>();
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}

		public static Event<EntityEventHandler<NumeratorData>> OnComplete = new Event<EntityEventHandler<NumeratorData>>();
		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}

		public static Event<CalculationEventHandler<NumeratorData>> OnCalculate = new Event<CalculationEventHandler<NumeratorData>>();
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			void writer(IEnumerable<string> value)
			{
				foreach (var name in value) result.Add(name);
			}
			OnCalculate.Delegate?.Invoke(this, sources, writer);
			return result;
		}

		public static Event<ValidateEventHandler<NumeratorData>> OnValidate = new Event<ValidateEventHandler<NumeratorData>>();
		public void Validate()
		{
			NumeratorData old = null;
			Func<NumeratorData> getOld = () =>
			{
				if (old == null && Ref != Guid.Empty)
				{
					using (Database.UseMarsClone()) old = TryGet(Ref);
				}
				return old;
			};
			EntityDiff diff = null; 
			Func<EntityDiff> getDiff = () =>
			{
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
			ApplicationError.ThrowIf(rules.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.NumeratorId.Required == true && NumeratorId.IsNullOrEmpty(), () => "Поле 'Идентификатор нумератора': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.Number.Required == true && Number.IsNullOrEmpty(), () => "Поле 'Значение': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.FullNumber.Required == true && (FullNumber?.Trim() ?? "") == "", () => "Поле 'Полное значение': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.IsFree.Required == true && IsFree.IsNullOrEmpty(), () => "Поле 'Номер свободен': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.IsUser.Required == true && IsUser.IsNullOrEmpty(), () => "Поле 'Номер пользовательский': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.ParseFailed.Required == true && ParseFailed.IsNullOrEmpty(), () => "Поле 'В пользовательском номере не удалось найти значение (Value)': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.DimensionsHash.Required == true && DimensionsHash.IsNullOrEmpty(), () => "Поле 'Хеш полей, в разрезе которых выдаются номера': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(rules.DimensionsData.Required == true && (DimensionsData?.Trim() ?? "") == "", () => "Поле 'Данные полей, в разрезе которых выдаются номера': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		public static Event<EntityEventHandler<NumeratorData>> OnApplyRules = new Event<EntityEventHandler<NumeratorData>>();
		public void ApplyRules()
		{
			if (Ref.IsNullOrEmpty()) Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			OnApplyRules.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<NumeratorData>> BeforeStore = new Event<EntityEventHandler<NumeratorData>>();
		public static Event<EntityEventHandler<NumeratorData>> AfterStore = new Event<EntityEventHandler<NumeratorData>>();
		public void Store()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				this.WriteLog();
				AfterStore.Delegate?.Invoke(this);
				scope.Commit();
			}
			Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}
		public static void Store(IEnumerable<NumeratorData> records)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				foreach (var _ in records)
				{
					_.ΞPreStore();
					BeforeStore.Delegate?.Invoke(_);
				}
				Database.Merge(records);
				WriteLog(records);
				foreach (var _ in records) AfterStore.Delegate?.Invoke(_);
				scope.Commit();
			}
			foreach (var _ in records) Signal.Notify(Metadata.Id, _.FamilyRef, _.Ver);
		}

		public static Event<DeleteEventHandler<Guid, NumeratorData>> BeforeDelete = new Event<DeleteEventHandler<Guid, NumeratorData>>();
		public static Event<DeleteEventHandler<Guid, NumeratorData>> AfterDelete = new Event<DeleteEventHandler<Guid, NumeratorData>>();
		public static void Delete(Guid @ref)
		{
			NumeratorData old;
			using (Database.UseMarsClone()) old = TryGet(@ref);
			Delete(@ref, () => old);
		}
		static void Delete(Guid @ref, Func<NumeratorData> getOld)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				scope.Commit();
			}
		}
		static void _Delete(System.Guid @ref) => Table().Where(_ => _.Ref == @ref).Delete();

		public static Event<EntityEventHandler<NumeratorData>> BeforeKill = new Event<EntityEventHandler<NumeratorData>>();
		public static Event<EntityEventHandler<NumeratorData>> AfterKill = new Event<EntityEventHandler<NumeratorData>>();

		public static Event<EntityEventHandler<NumeratorData>> BeforeRevive = new Event<EntityEventHandler<NumeratorData>>();
		public static Event<EntityEventHandler<NumeratorData>> AfterRevive = new Event<EntityEventHandler<NumeratorData>>();
		#endregion

		#region RowGet
		public static NumeratorData Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);  
			OperationError.ThrowIf(result == null, "C549B6378222.NumeratorData", $"NumeratorData не найден.Ref={@ref}");
			return result;
		}

		public static IQueryable<NumeratorData> Records(bool withKilled, bool withHidden)
        { 
			IQueryable<NumeratorData> result = Table(true);
			if (!withKilled) result = result.Where(_ => !_.Killed);
			if (!withHidden) result = result.Where(_ => !_.Hidden);
			return result;
		}
		public static IQueryable<NumeratorData> Records() => Records(false, false);
		public static IQueryable<NumeratorData> Records(bool withKilled) => Records(withKilled, false);

		public static NumeratorData TryGet(Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();  
			if (result != null && withTableParts) result.LoadTableParts();
			return result;
		}
		#endregion

		#region Write
		public void Write()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate();
				Validate();
				Store();
				scope.Commit();
			}
		}

		public static void Write(IEnumerable<NumeratorData> records)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);
				scope.Commit();
			}
		}
		#endregion

		#region UserPresentation
		public void GeneratePresentation()
        {
			Presentation = null;
			if (Presentation == null || Presentation == "") Presentation = Ref.ToString();
		}

		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") => Ragtime.Presentation.Service.Get(Guid.Parse("3f0459b9-b32e-466e-9fb1-d4f69aceb81c"), @ref) ?? defaultValue;

		[Ragtime.Runtime.InitAttribute]
		private static void ΞPresentationInitΞ()
        {
			var typeId = Guid.Parse("3f0459b9-b32e-466e-9fb1-d4f69aceb81c");
			OnMakeNew.Add(
				(NumeratorData e, Guid sourceRef) => e.Presentation = null,
				"Presentation", "Numerator");
			OnComplete.Add(
				(NumeratorData e) => e.GeneratePresentation(),
				"Presentation", "Numerator");
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(
				(NumeratorData e) => Record.Update(e),
				"Presentation", "Numerator");
			AfterDelete.Add(
				(Guid @ref, Func<NumeratorData> getOld) => Record.Update(typeId, @ref),
				"Presentation", "Numerator");
		}
		#endregion

		#region Api
		Guid IReferencable.TypeId { get => GetMetadata().Id; }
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

		[Ragtime.Runtime.InitAttribute]
		private static void ΞApiInitΞ()
		{
			Ragtime.Ref<NumeratorData>.Initialize();
			Array<Ragtime.Ref<NumeratorData>>.Initialize();
			OnDeserialized += (NumeratorData e) => e.LinkTableParts(true);
		}
		[OnDeserialized]
		private void ΞOnDeserializedΞ(StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}
		public static EntityEventHandler<NumeratorData> OnDeserialized;
		#endregion

		#region Security

		#pragma warning disable 108
		public static UnsecuredGuard Guard => new Ragtime.Security.UnsecuredGuard();
		#pragma warning restore 108
		IGuard IRefObject.Guard { get => Guard; }

		public static IQueryable<NumeratorData> PermittedRecords(bool withKilled) => Records(withKilled);
		public static IQueryable<NumeratorData> PermittedRecords() => PermittedRecords(false);
		#endregion

		#region Folders
		bool IRefObject.IsFolder { get => false; set { } }
		#endregion

		#region FullTextLookup
		public void GenerateLookupText()
		{
			var lookup = new FullTextBuilder();
			lookup.Add(Presentation, false);
			LookupText = lookup.Build();
		}

		[Ragtime.Runtime.InitAttribute]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((NumeratorData e, Guid sourceRef) =>
				{
					e.LookupText = null;
				}
			, "FullText", new[] { "Presentation"});
			OnComplete.Add((NumeratorData e) =>
				{
					e.GenerateLookupText();
				}
			, "FullText", new[] { "Presentation"});
		}
		#endregion

		#region Traits
		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);
		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		ref Traits IRefObject.Traits { get => ref ΞTraits; }
		public static void OnQueryTrait<T>(Func<NumeratorData, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(NumeratorData), typeof(T), (a) => handler(a as NumeratorData));

		[Ragtime.Runtime.InitAttribute]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(NumeratorData);
			if (!Trait.Exists(type)) return;
			BeforeMakeNew += (e) => e.ΞTraits.GetAll(e);
			OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += (owner) => Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
			OnApplyRules += (owner) => Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += (owner) => Trait.CodeHelper.BeforeStore(owner);
			AfterStore += (owner) => Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += (owner) => Trait.CodeHelper.BeforeKill(owner);
			AfterKill += (owner) => Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += (owner) => Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += (owner) => Trait.CodeHelper.AfterRevive(owner);
		}
		#endregion

		#region Slaves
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

		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
		
		[Ragtime.Runtime.InitAttribute]
		private static void ΞSlavesInitΞ()
		{
			AfterStore.Add((e) =>
			{
				if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((Guid @ref, Func<NumeratorData> getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<NumeratorData>(Metadata.Id, @ref);
			});
			AfterKill.Add((e) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<NumeratorData>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add((e) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<NumeratorData>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add((e) => { e.Slaves = e.Slaves; });
			OnMakeNew.Add((e, sourceRef) => { foreach (var _ in e.Slaves) _.MakeNew(); });
		}
		#endregion

		#region ImportExport
		IMetadataObject IExportable.Metadata { get => Metadata; }
		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IExportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		void IExportable.Validate() => ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();
		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IImportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		bool IImportable.Prepare(JObject data) => ImportExport.CodeHelper.ImportPrepare(this, data);
		void IImportable.Write() => Write();
		void IImportable.Delete(JObject data) => ImportExport.CodeHelper.ImportDelete(this, data);
		#endregion

		#region DataService
		[Ragtime.DataService.ServiceAttribute("Ragtime.RefObject.NumeratorData")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.MethodAttribute]
			public static void Query3f0459b9b32e466e9fb1d4f69aceb81c(Ragtime.DataService.Call call)
			{
				var records = NumeratorData.PermittedRecords().Where(call.TryGetParam<DynamicFilter<NumeratorData>>("filter")).ToArray();
				call.SetResult(records, new SerializerSettings {});
			}
		}
		#endregion
	}
}
