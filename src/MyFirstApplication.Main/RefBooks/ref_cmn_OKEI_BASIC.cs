/*
 * Runs the lifecycle of a single record. Saving always goes Complete, then Calculate, then
 * Validate, then Store inside one transaction, so a failure at any step leaves nothing committed.
 * Kill is a soft delete: it sets Killed and stores. Revive clears Killed and runs the full Write
 * again. Delete removes the row. The [Init] methods attach handlers to the class's static events,
 * so presentation, lookup text, traits and slaves follow the record through each of these steps.
 * Reads go through Records, which can filter out killed and hidden rows, or through
 * PermittedRecords, which also applies the security guard to LabelThumbprint.
 */
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace RefBooks
{
	public partial class ref_cmn_OKEI
	{
		/// <summary>
		/// Turns this instance into an unsaved copy of itself. Ref and FamilyRef are emptied, so
		/// the next Complete gives the copy a new Ref through ApplyRules and then copies it into
		/// FamilyRef.
		/// </summary>
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			// The source Ref is taken before it is cleared, so OnMakeNew handlers still receive
			// the record the copy came from.
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
			DoMakeNew(sourceRef);
		}
		void DoMakeNew(Guid sourceRef)
		{
		}

		/// <summary>
		/// By default both killed and hidden rows are left out. For example, Records(true) returns
		/// killed rows but still drops hidden ones.
		/// </summary>
		public static IQueryable<ref_cmn_OKEI> Records(bool withKilled, bool withHidden)
		{
			IQueryable<ref_cmn_OKEI> result = Table(true);
			if (!withKilled)
				result = result.Where(_ => !_.Killed);
			if (!withHidden)
				result = result.Where(_ => !_.Hidden);
			return result;
		}
		public static IQueryable<ref_cmn_OKEI> Records() => Records(false, false);
		public static IQueryable<ref_cmn_OKEI> Records(bool withKilled) => Records(withKilled, false);

		/// <summary>
		/// Presentation is cleared first so that GetPresentation always rebuilds it. Because
		/// GetPresentation copies Name, the result is Name, or "" when Name is null.
		/// </summary>
		public void GeneratePresentation()
		{
			Presentation = null;
			GetPresentation();
			if (Presentation == null || Presentation == "")
				Presentation = Name ?? "";
		}

		private void GetPresentation()
		{
			Presentation = Name;
		}

		/// <summary>
		/// Asks the presentation service, keyed by this type's id, for the text of any Ref. When
		/// the service returns null, defaultValue is used instead.
		/// </summary>
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), @ref) ?? defaultValue;
		}

		/// <summary>
		/// Registers presentation handling. A copy starts with no presentation, it is regenerated
		/// on each Complete, and the stored presentation record is refreshed after a save or a
		/// delete.
		/// </summary>
		[Ragtime.Runtime.Init]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97");
			OnMakeNew.Add((ref_cmn_OKEI e, Guid sourceRef) => e.Presentation = null, "Presentation", new string[] { "Numerator" });
			OnComplete.Add((e) => e.GeneratePresentation(), "Presentation", new string[] { "Numerator" });
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add((e) => Record.Update(e), "Presentation", new string[] { "Numerator" });
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", new string[] { "Numerator" });
		}

		/// <summary>
		/// Same lookup as TryGet, but a missing Ref throws OperationError instead of returning
		/// null.
		/// </summary>
		public static ref_cmn_OKEI Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(result == null, "C549B6378222.ref_cmn_OKEI", $@"ref_cmn_OKEI не найден.Ref={@ref}");
			return result;
		}

		public static ref_cmn_OKEI TryGet(Guid @ref, bool withTableParts = false)
		{
			// Uses Records(true, true), so killed and hidden rows can still be fetched by their
			// Ref.
			var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if (result != null && withTableParts)
				result.LoadTableParts();
			return result;
		}

		/// <summary>
		/// The order matters. Complete sets Ver, Presentation, LookupText, Ref and FamilyRef before
		/// Validate checks them. Commit runs only if every step succeeds.
		/// </summary>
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

		/// <summary>
		/// Every record is completed, calculated and validated before any of them is stored, so one
		/// invalid record stops the whole batch. The batch is then saved with a single Merge.
		/// </summary>
		public static void Write(IEnumerable<ref_cmn_OKEI> records)
		{
			using (var scope = Database.Current.EnterTransaction())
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

		/// <summary>
		/// Ver changes on every call. ApplyRules runs after the OnComplete handlers, so a
		/// Presentation or LookupText they generate is still cut to length. FamilyRef is copied
		/// only after ApplyRules has made sure Ref is not empty.
		/// </summary>
		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if (NullOrEmpty.IsNullOrEmpty(FamilyRef))
				FamilyRef = Ref;
		}

		/// <summary>
		/// Collects the names of fields that OnCalculate handlers report as affected. The HashSet
		/// drops duplicates, and with no handlers the set comes back empty.
		/// </summary>
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			HashSet<string> result = new HashSet<string>();
			Action<IEnumerable<string>> AddAffected = (value) =>
			{
				foreach (var s in value)
				{
					result.Add(s);
				}
			};
			OnCalculate.Delegate?.Invoke(this, sources, AddAffected);
			return result;
		}

		/// <summary>
		/// getOld and getDiff are lazy, so the earlier stored copy and the diff are only loaded if
		/// a handler asks for them. The earlier copy is read inside Database.UseMarsClone(), and
		/// nothing is read for a record whose Ref is empty.
		/// </summary>
		public void Validate()
		{
			var entity = this;
			ref_cmn_OKEI old = null;
			Func<ref_cmn_OKEI> getOld = () =>
			{
				if (old == null && entity.Ref != Guid.Empty)
				{
					using (Database.UseMarsClone())
					{
						old = TryGet(entity.Ref);
					}
				}
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if (diff == null)
					diff = new ref_cmn_OKEI.Diff().Get(getOld(), entity);
				return diff;
			};
			// GetRuleSet has already turned Recommended into Required, so Code and Name are
			// required here even when no trait changes the rules.
			var ruleSet = GetRuleSet(this);
			var location = $"Документ{(Presentation == null ? "" : $".\n({Presentation})")}";
			// Each check throws ApplicationError naming the field and the location. The message
			// lambda is only evaluated when the condition holds.
			ApplicationError.ThrowIf(ruleSet.Ref.Required == true && NullOrEmpty.IsNullOrEmpty(Ref), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && NullOrEmpty.IsNullOrEmpty(FamilyRef), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && NullOrEmpty.IsNullOrEmpty(Hidden), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Ver.Required == true && NullOrEmpty.IsNullOrEmpty(Ver), () => "Поле 'Ver': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Killed.Required == true && NullOrEmpty.IsNullOrEmpty(Killed), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.LabelThumbprint.Required == true && NullOrEmpty.IsNullOrEmpty(LabelThumbprint), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Code.Required == true && (Code?.Trim() ?? "") == "", () => "Поле 'Код': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Наименование': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.FullName.Required == true && (FullName?.Trim() ?? "") == "", () => "Поле 'Полное наименование': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.NationalSymbol.Required == true && (NationalSymbol?.Trim() ?? "") == "", () => "Поле 'Нац. усл. обозн.': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
			DoValidate(getOld, getDiff);
		}
		void DoValidate(Func<ref_cmn_OKEI> getOld, Func<EntityDiff> getDiff)
		{
			// Code must be unique among live records. Records() leaves out killed and hidden rows,
			// so the code of a killed record can be reused. For example, a live record "796"
			// blocks a second "796", but a killed one does not.
			if (Records().Any(_ => _.Code == Code && _.Ref != Ref))
				throw new ApplicationError($"Справочник \"{Metadata.Ui.Caption}\": Запись с кодом \"{Code}\" уже существует");
		}

		/// <summary>
		/// The row, its log and the AfterStore work, such as slaves, presentation and traits,
		/// commit together. Signal.Notify runs only after the scope has committed.
		/// </summary>
		public void Store()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				DoAfterStore();
				scope.Commit();
			}
			Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}
		void DoAfterStore()
		{
		}

		/// <summary>
		/// Works like the single Store, but every BeforeStore runs first, then one Merge, then
		/// every AfterStore, and all notifications are sent after the commit.
		/// </summary>
		public static void Store(IEnumerable<ref_cmn_OKEI> records)
		{
			using (var scope = Database.Current.EnterTransaction())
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
					record.DoAfterStore();
				}
				scope.Commit();
			}
			foreach (var record in records)
				Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		/// <summary>
		/// Presentation and LookupText are cut silently, but the other text fields throw once they
		/// exceed their column lengths. For example, an 11-character Code fails because the limit
		/// is 10.
		/// </summary>
		void ΞPreStore()
		{
			var location = $"Документ{(Presentation == null ? "" : $".\n({Presentation})")}";
			if (Presentation != null && Presentation.Length > 50)
				Presentation = Presentation.Substring(0, 50);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(Code != null && Code.Length > 10, () => "Поле 'Код' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Name != null && Name.Length > 30, () => "Поле 'Наименование' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(FullName != null && FullName.Length > 150, () => "Поле 'Полное наименование' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(NationalSymbol != null && NationalSymbol.Length > 30, () => "Поле 'Нац. усл. обозн.' слишком длинное. Расположение: " + location);
		}

		/// <summary>
		/// The old copy is read before the row is deleted, so AfterDelete handlers can still see
		/// what was removed.
		/// </summary>
		public static void Delete(Guid @ref)
		{
			ref_cmn_OKEI old;
			using (Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}

		static void Delete(Guid @ref, Func<ref_cmn_OKEI> getOld)
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				scope.Commit();
			}
		}
		/// <summary>
		/// Deletes the row by Ref without raising any events.
		/// </summary>
		static void _Delete(Guid @ref)
		{
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		void IRefObject._Delete() => _Delete(Ref);
		/// <summary>
		/// This instance is passed as the old copy, so no extra read is needed.
		/// </summary>
		public void Delete() => Delete(Ref, () => this);

		/// <summary>
		/// A soft delete: Store is called directly, so Complete and Validate are skipped, and
		/// AfterKill handlers then kill the slaves.
		/// </summary>
		public void Kill()
		{
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				DoAfterKill();
				scope.Commit();
			}
		}
		void DoAfterKill()
		{
		}

		/// <summary>
		/// Throws unless the record is killed. The full Write runs again, including the Code
		/// uniqueness check, so a revive fails if a live record has since taken the same Code.
		/// </summary>
		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", $"Запись не помечена как удаленная");
			using (var scope = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				DoAfterRevive();
				scope.Commit();
			}
		}
		void DoAfterRevive()
		{
		}

		public void Present()
		{
		}

		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		public static void WriteLog(IEnumerable<ref_cmn_OKEI> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		Guid Ragtime.RefObject.IReferencable.TypeId { get => GetMetadata().Id; }

		/// <summary>
		/// This type has no table parts, so every name throws.
		/// </summary>
		public IEnumerable<object> GetTablePart(string name)
		{
			switch (name)
			{
				default:
					throw new OperationError("18E98E730B62", $@"Табличная часть не найдена: " + name);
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

		/// <summary>
		/// Registers the Ref wrappers for this type and relinks table parts after each
		/// deserialization.
		/// </summary>
		[Ragtime.Runtime.Init]
		static void ΞApiInitΞ()
		{
			Ref<ref_cmn_OKEI>.Initialize();
			Array<Ref<ref_cmn_OKEI>>.Initialize();
			OnDeserialized += (e) => e.LinkTableParts(true);
		}

		/// <summary>
		/// Called by the serializer once an instance has been filled, and forwards the event to the
		/// OnDeserialized subscribers.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}

		public static ref_cmn_OKEI_Guard Guard { get => new ref_cmn_OKEI_Guard(); }
		IGuard IRefObject.Guard { get => Guard; }
		/// <summary>
		/// The guard filters on LabelThumbprint, which ApplyRules sets from Guard.CreateLabel on
		/// each save.
		/// </summary>
		public static IQueryable<ref_cmn_OKEI> PermittedRecords(bool withKilled) => Guard.Permitted<ref_cmn_OKEI>(Records(withKilled), _ => _.LabelThumbprint);
		public static IQueryable<ref_cmn_OKEI> PermittedRecords() => PermittedRecords(false);

		bool IRefObject.IsFolder { get => false; set { } }

		/// <summary>
		/// Builds the full-text search value from Presentation and Code. It runs in OnComplete, and
		/// ApplyRules cuts the result to 1000 characters afterwards.
		/// </summary>
		public void GenerateLookupText()
		{
			FullTextBuilder result = new FullTextBuilder();
			result.Add(Presentation);
			result.Add(Code, true);

			LookupText = result.Build();
		}

		/// <summary>
		/// A copy starts with no lookup text, and the text is rebuilt on each Complete.
		/// </summary>
		[Ragtime.Runtime.Init]
		public static void ΞFullTextLookupInitΞ()
		{
			ref_cmn_OKEI.OnMakeNew.Add((ref_cmn_OKEI e, Guid sourceRef) => e.LookupText = null, "FullText", new string[] { "Presentation" });
			ref_cmn_OKEI.OnComplete.Add((ref_cmn_OKEI e) =>
			{
				e.GenerateLookupText();
			}, "FullText", new string[] { "Presentation" });
		}

		/// <summary>
		/// The trait helpers work on the per-record Traits value, which IRefObject also exposes by
		/// reference.
		/// </summary>
		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);
		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		ref Traits IRefObject.Traits { get { return ref ΞTraits; } }
		public static void OnQueryTrait<T>(Func<ref_cmn_OKEI, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(ref_cmn_OKEI), typeof(T), a => handler(a as ref_cmn_OKEI));

		/// <summary>
		/// Does nothing when no trait is defined for this type. Otherwise every lifecycle event
		/// also passes control to the trait helpers.
		/// </summary>
		[Ragtime.Runtime.Init]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(ref_cmn_OKEI);
			if (!Ragtime.RefObject.Trait.Exists(type)) return;
			BeforeMakeNew += (ref_cmn_OKEI e) => e.ΞTraits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += (owner) => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
			OnApplyRules += (owner) => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
			AfterStore += (owner) => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
			AfterKill += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += (owner) => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}
	}
}
