/*
 * Implements the persisted dashboard record: LinqToDB-mapped properties, lazily handled Log and
 * Slaves tracked in a bit vector, queries, and the save, delete, kill and revive pipelines. Write
 * runs Complete (new Ver, OnComplete handlers, then ApplyRules assigning Ref, truncating and
 * labelling, then FamilyRef defaulting), Calculate, Validate against the rule set, then Store.
 * Store inserts or replaces the row, writes the log and fires AfterStore inside a transaction, and
 * signals the change after it. The static Event fields are shared by all instances; the Init
 * methods fill them with presentation, full-text, trait and slave handlers, so much of the saving
 * behaviour lives in those handlers.
 */
using Ragtime.Data;
using Ragtime.Metadata;
using LinqToDB;
using LinqToDB.Mapping;
using System;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Ragtime.Dev;
using System.Linq;
using System.Collections.Generic;
using Ragtime.TableViewer;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Calculation;
using Newtonsoft.Json.Linq;
using Ragtime.Runtime;
using System.Runtime.Serialization;
using Ragtime.ViewModel;
using System.Collections.Specialized;
using Ragtime.DataService;
using Ragtime.Serialization;
using System.Data;
using Trait = Ragtime.RefObject.Trait;

namespace Ragtime.Dashboard
{
	public partial class Dashboard : IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		private Guid ΞRef;
		private Guid ΞFamilyRef;
		private String ΞPresentation;
		private Boolean ΞHidden;
		private List<Ragtime.Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private Guid ΞVer;
		private Boolean ΞKilled;
		private Guid ΞLabelThumbprint;
		private String ΞLookupText;
		private string ΞName;
		private string ΞData;
		/// <summary>
		/// Bit 0 marks Log as set and bit 1 marks Slaves as loaded; GetHasValue and SetHasValue
		/// turn the index into a mask, so flag 1 reads mask 2.
		/// </summary>
		private BitVector32 ΞHasValue;

		/// <summary>
		/// Static, so one handler list serves every instance; ΞOnDeserializedΞ invokes it for each
		/// deserialized record.
		/// </summary>
		public static EntityEventHandler<Dashboard> OnDeserialized;
		
		/// <summary>
		/// Exposed by reference through IRefObject.Traits, so shared trait helpers act on this
		/// field directly.
		/// </summary>
		private Ragtime.RefObject.Traits ΞTraits;

		#region Fields
		/// <summary>
		/// Ссылка
		/// <summary>
		[ColumnAttribute("Ref", DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false), Data.ColumnDeclaration(Name="Ref", DataType = LinqToDB.DataType.Guid)]
		public Guid Ref
		{
			get
			{
				return ΞRef;
			}

			set
			{
				ΞRef = value;
				// Every Ref assignment, including the one ApplyRules makes, calls
				// LinkTableParts(false), which has no body here.
				DoAfterChangeRef(value);
			}
		}
		void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}

		public static Field RefMetadata
		{
			get
			{
				// Looks the field up by name on each access; the other ...Metadata properties
				// follow the same pattern.
				return Metadata.Fields.Get("Ref");
			}
		}
		/// <summary>
		/// FamilyRef
		/// <summary>
		[ColumnAttribute("FamilyRef", DataType = LinqToDB.DataType.Guid, CanBeNull = false), Data.ColumnDeclaration(Name="FamilyRef", DataType = LinqToDB.DataType.Guid)]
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

		public static Field FamilyRefMetadata
		{
			get
			{
				return Metadata.Fields.Get("FamilyRef");
			}
		}
		/// <summary>
		/// Заголовок
		/// <summary>
		[ColumnAttribute("Presentation", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true), Data.ColumnDeclaration(Name="Presentation", DataType = LinqToDB.DataType.NVarChar, Length=255, Null=true)]
		public String Presentation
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

		public static Field PresentationMetadata
		{
			get
			{
				return Metadata.Fields.Get("Presentation");
			}
		}
		/// <summary>
		/// Признак скрытой записи
		/// <summary>
		[ColumnAttribute("Hidden", DataType = LinqToDB.DataType.Boolean, CanBeNull = false), Data.ColumnDeclaration(Name="Hidden", DataType = LinqToDB.DataType.Boolean)]
		public Boolean Hidden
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

		public static Field HiddenMetadata
		{
			get
			{
				return Metadata.Fields.Get("Hidden");
			}
		}
		/// <summary>
		/// Изменения
		/// <summary>
		public List<Ragtime.Log> Log
		{
			get
			{
				// Log has no loader: the first read only sets bit 0 and returns whatever the field
				// holds, which is null unless a value was assigned.
				if (GetHasValue(0))
					return ΞLog;

				SetHasValue(0);
				/* Загрузка не требуется */return ΞLog;
			}

			set
			{
				ΞLog = value;
				SetHasValue(0);
			}
		}

		public static Field LogMetadata
		{
			get
			{
				return Metadata.Fields.Get("Log");
			}
		}
		/// <summary>
		/// Подчиненные
		/// <summary>
		public List<IRefObject> Slaves
		{
			get
			{
				if (GetHasValue(1))
					return ΞSlaves;

				// The first read queries slaves by type id and the current Ref and caches the
				// list; later reads return the cache until bit 1 is cleared.
				DoLoadSlaves(ref ΞSlaves);
				SetHasValue(1);
				return ΞSlaves;
			}

			set
			{
				ΞSlaves = value;
				// Assigning marks the list as loaded, which also makes the AfterStore handler
				// persist it on the next Store.
				SetHasValue(1);
			}
		}
		void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}

		public static Field SlavesMetadata
		{
			get
			{
				return Metadata.Fields.Get("Slaves");
			}
		}
		/// <summary>
		/// Версия
		/// <summary>
		[ColumnAttribute("Ver", DataType = LinqToDB.DataType.Guid, CanBeNull = false), Data.ColumnDeclaration(Name="Ver", DataType = LinqToDB.DataType.Guid)]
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

		public static Field VerMetadata
		{
			get
			{
				return Metadata.Fields.Get("Ver");
			}
		}
		/// <summary>
		/// Удалено
		/// <summary>
		[ColumnAttribute("Killed", DataType = LinqToDB.DataType.Boolean, CanBeNull = false), Data.ColumnDeclaration(Name="Killed", DataType = LinqToDB.DataType.Boolean)]
		public Boolean Killed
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

		public static Field KilledMetadata
		{
			get
			{
				return Metadata.Fields.Get("Killed");
			}
		}
		/// <summary>
		/// Отпечаток ярлыка безопасности
		/// <summary>
		[ColumnAttribute("LabelThumbprint", DataType = LinqToDB.DataType.Guid, CanBeNull = false), Data.ColumnDeclaration(Name="LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
		public Guid LabelThumbprint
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

		public static Field LabelThumbprintMetadata
		{
			get
			{
				return Metadata.Fields.Get("LabelThumbprint");
			}
		}
		/// <summary>
		/// LookupText
		/// <summary>
		[ColumnAttribute("LookupText", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true), Data.ColumnDeclaration(Name="LookupText", DataType = LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
		public String LookupText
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

		public static Field LookupTextMetadata
		{
			get
			{
				return Metadata.Fields.Get("LookupText");
			}
		}
		
		/// <summary>
		/// Имя
		/// <summary>
		[Column("Name", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
		[Ragtime.Data.ColumnDeclaration(Name="Name", DataType = LinqToDB.DataType.NVarChar, Length=255, Null=true)]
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

		public static Field NameMetadata
		{
			get
			{
				return Metadata.Fields.Get("Name");
			}
		}
		
		/// <summary>
		/// Сериализованные данные
		/// <summary>
		[Column("Data", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
		[Ragtime.Data.ColumnDeclaration(Name="Data", DataType = LinqToDB.DataType.NVarChar, Length=2147483647, Null=true)]
		public string Data
		{
			get
			{
				return ΞData;
			}

			set
			{
				ΞData = value;
			}
		}

		public static Field DataMetadata
		{
			get
			{
				return Metadata.Fields.Get("Data");
			}
		}
		#endregion Fields

		private Boolean GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}

		private void SetHasValue(int flag, Boolean value = true)
		{
			ΞHasValue[1 << flag] = value;
		}

		#region Queries
		public static ITable<Dashboard> Table()
		{
			return Database.GetTable<Dashboard>();
		}

		public static ITable<T> Table<T>() where T : Dashboard
		{
			return Database.GetTable<T>();
		}

		public static ITable<Dashboard> Table(Boolean withCalculatedFields)
		{
			// The argument does not change the result; this returns the same table as Table().
			return Database.GetTable<Dashboard>();
		}

		public static IQueryable<Dashboard> ApplyParameters(IQueryable<Dashboard> data, Parameters parameters)
		{
			// Complete fills defaults before Validate checks required parameters, and only then is
			// the filter built; with WithKilled false, killed rows are dropped as well.
			parameters.Complete();
			parameters.Validate();

			data = data.Where(parameters.GetFilter<Dashboard>());
			if (!parameters.WithKilled)
				data = data.Where(_ => !_.Killed);
			return data;
		}

		public static IQueryable<Dashboard> Records(Boolean withKilled, Boolean withHidden)
		{
			// Filters stack: for example withKilled true and withHidden false keeps killed rows
			// but removes hidden ones.
			IQueryable<Dashboard> data = Table(true);
			if (!withKilled)
				data = data.Where(_ => !_.Killed);
			if (!withHidden)
				data = data.Where(_ => !_.Hidden);
			return data;
		}

		public static IQueryable<Dashboard> Records()
		{
			return Records(false, false);
		}

		public static IQueryable<Dashboard> Records(Boolean withKilled)
		{
			return Records(withKilled, false);
		}

		#endregion Queries

		public static RuleSet GetRuleSet(object _entity)
		{

			// A null or non-Dashboard argument yields the base rules without any trait rule sets.
			Dashboard entity = _entity as Dashboard;
			
			RuleSet result = new RuleSet();

			/* Загрузка действующих правил самих трейтов будущей записи */
			if (entity != null)
			{
				// Rule sets are keyed by trait TypeId, so a later active trait with the same id
				// replaces an earlier one.
				foreach (var trait in entity.ΞTraits.GetActive(entity))
					result.Traits[trait.TypeId] = trait.GetRuleSet();
			}

			// Name is the only field marked Recommended and is already Required, so it stays
			// required; trait rule sets are promoted the same way through ForEach.
			result.TurnRecommendedIntoRequired();

			// A killed record gets every field visited by ForEach, trait fields included, set
			// read-only.
			if (entity?.Killed ?? false)
				result.ReadOnly();

			return result;
		}

		public void MakeNew()
		{
			// BeforeMakeNew runs while Ref still holds the source id, so its slave and trait
			// handlers work against the existing record; afterwards Ref, FamilyRef and Killed are
			// cleared and OnMakeNew receives the old Ref as sourceRef.
			BeforeMakeNew.Delegate?.Invoke(this);
			Guid sourceRef = this.Ref;
			// An empty Ref makes ApplyRules assign a fresh id on the next Complete, so the copy is
			// stored as a new row.
			this.Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}

		public void GeneratePresentation()
		{
			// Because of the null assignment, Presentation always ends up as Name, or empty when
			// Name is null; for example Name "Sales" gives Presentation "Sales".
			this.Presentation = null;
			if (this.Presentation == null || this.Presentation == "")
				this.Presentation = Name ?? "";
		}

		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			// The service is asked by the dashboard type id; a null answer falls back to
			// defaultValue.
			return Ragtime.Presentation.Service.Get(Guid.Parse("43a3af7a-2e2d-4714-95d1-69900e1085c6"), @ref, null) ?? defaultValue;
		}

		public static Dashboard Get(Guid @ref, Boolean withTableParts = false)
		{
			Dashboard result = TryGet(@ref, withTableParts);
			// Unlike TryGet, a missing record raises an OperationError carrying the Ref.
			OperationError.ThrowIf(result == null, "C549B6378222.Dashboard", string.Format("Dashboard не найден.Ref={0}", @ref));
			return result;
		}

		public static Dashboard TryGet(Guid @ref, Boolean withTableParts = false)
		{
			// Searches killed and hidden rows too, so any stored record is found by Ref;
			// LoadTableParts has no body here.
			Dashboard result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if (result != null && withTableParts)
				result.LoadTableParts();
			return result;
		}

		public void Write()
		{
			// Complete runs before Validate so Ref, FamilyRef, Ver and LabelThumbprint are filled
			// in before the required checks; Commit is reached only if every step succeeds, and
			// Store enters another transaction while this one is open.
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				Complete();
				Calculate(null);
				Validate();
				this.Store();
				transaction.Commit();
			}
		}

		public static void Write(IEnumerable<Dashboard> records)
		{
			// Every record is completed and validated before any is stored, so one failing
			// validation stops the whole batch before writing; records is enumerated here and
			// again in Store, so a lazy sequence is evaluated several times.
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				foreach (var record in records)
				{
					record.Complete();
					record.Calculate(null);
					record.Validate();
				}
				Store(records);
				transaction.Commit();
			}
		}

		public void Complete()
		{
			// A new Ver on every call marks each save as a distinct version; Store passes it to
			// Signal.Notify.
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			// ApplyRules runs after the OnComplete handlers, so generated Presentation and
			// LookupText get truncated; it also assigns Ref, so FamilyRef below defaults to the
			// new Ref rather than to an empty id.
			ApplyRules();
			if (NullOrEmpty.IsNullOrEmpty(FamilyRef))
				FamilyRef = this.Ref;
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			// Handlers report names through addResult; the set collapses duplicates, so two
			// handlers reporting the same name return it once.
			var result = new HashSet<string>();
			Action<IEnumerable<string>> addResult = values =>
			{
				foreach (var value in values)
					result.Add(value);
			};
			OnCalculate.Delegate?.Invoke(this, sources, addResult);
			return result;
		}

		public void Validate()
		{
			Dashboard old = null;
			// The stored version is read lazily on a MARS clone and only when Ref is set; a new
			// record yields null. Because null also means not yet loaded, a missing row is queried
			// again on each call.
			Func<Dashboard> getOld = () =>
			{
				if (old == null && this.Ref != Guid.Empty)
				{
					using (Database.UseMarsClone())
						old = TryGet(this.Ref, false);
				}
				return old;
			};

			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				// The diff against the stored version is built once, on first request, with a
				// fresh Diff.
				if (diff == null)
					diff = new Diff().Get(getOld(), this);
				return diff;
			};

			RuleSet rules = GetRuleSet(this);
			// Error location: a fixed prefix, followed by a newline and the Presentation in
			// parentheses when it is not null.
			string location = "Документ" + (this.Presentation == null ? "" : ".\n(" + this.Presentation + ")");

			void CheckRequired(FieldState state, Boolean isEmpty, string caption)
			{
				// Throws only when the rule marks the field Required and the value is empty; the
				// message is built only when thrown.
				ApplicationError.ThrowIf(state.Required == true && isEmpty, () => "Поле '" + caption + "': значение не указано. Расположение: " + location);
			}

			CheckRequired(rules.Ref, NullOrEmpty.IsNullOrEmpty(this.Ref), "Ссылка");
			CheckRequired(rules.FamilyRef, NullOrEmpty.IsNullOrEmpty(FamilyRef), "FamilyRef");
			// String fields count as empty when null or whitespace only.
			CheckRequired(rules.Presentation, (this.Presentation?.Trim() ?? "") == "", "Заголовок");
			CheckRequired(rules.Hidden, NullOrEmpty.IsNullOrEmpty(Hidden), "Признак скрытой записи");
			CheckRequired(rules.Ver, NullOrEmpty.IsNullOrEmpty(Ver), "Ver");
			CheckRequired(rules.Killed, NullOrEmpty.IsNullOrEmpty(Killed), "Удалено");
			CheckRequired(rules.LabelThumbprint, NullOrEmpty.IsNullOrEmpty(LabelThumbprint), "Отпечаток ярлыка безопасности");
			CheckRequired(rules.LookupText, (LookupText?.Trim() ?? "") == "", "LookupText");
			// Name is always required by GetRuleSet, so a Name of three spaces fails here.
			CheckRequired(rules.Name, (Name?.Trim() ?? "") == "", "Имя");
			CheckRequired(rules.Data, (this.Data?.Trim() ?? "") == "", "Сериализованные данные");

			// Subscribers, trait validation included, run after the built-in checks and can use
			// getOld and getDiff without cost when they never call them.
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		public void ApplyRules()
		{
			// A new id comes from DbId.New only when Ref is empty, so an existing record keeps its
			// id.
			if (NullOrEmpty.IsNullOrEmpty(this.Ref))
				this.Ref = DbId.New();
			// Truncation matches the declared column lengths: a 300-character Presentation keeps
			// its first 255 characters, and a LookupText over 1000 keeps 1000.
			if (this.Presentation != null && this.Presentation.Length > 255)
				this.Presentation = this.Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			// The label is recomputed on every call through Guard, and PermittedRecords filters on
			// it.
			LabelThumbprint = Guard.CreateLabel(this);
			OnApplyRules.Delegate?.Invoke(this);
		}

		public void Store()
		{
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				// Store can run without Complete (Kill calls it directly), so lengths are enforced
				// again here before BeforeStore handlers and the row write.
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				this.WriteLog();
				AfterStore.Delegate?.Invoke(this);
				transaction.Commit();
			}
			// This sits after the transaction block, so the change is signalled only when the
			// commit was reached without an exception.
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}

		public static void Store(IEnumerable<Dashboard> records)
		{
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				foreach (var record in records)
				{
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke(record);
				}
				// All records go to the database in one Merge after every BeforeStore handler has
				// run; the log and the AfterStore handlers follow per record.
				Database.Merge(records, 0);
				WriteLog(records);
				foreach (var record in records)
					AfterStore.Delegate?.Invoke(record);
				transaction.Commit();
			}
			foreach (var record in records)
				Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		private void ΞPreStore()
		{
			string location = "Документ" + (this.Presentation == null ? "" : ".\n(" + this.Presentation + ")");
			if (this.Presentation != null && this.Presentation.Length > 255)
				this.Presentation = this.Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			// Name is not truncated: a value longer than 255 characters throws instead.
			ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Имя' слишком длинное. Расположение: " + location);
		}

		public static void Delete(Guid @ref)
		{
			// The old record is read before deletion, on a MARS clone, so Before/AfterDelete
			// handlers can still see it; it is null when no row matches, and the delete still
			// runs.
			Dashboard old;
			using (Database.UseMarsClone())
				old = TryGet(@ref, false);
			Delete(@ref, () => old);
		}

		private static void Delete(Guid @ref, Func<Dashboard> getOld)
		{
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				transaction.Commit();
			}
		}

		private static void _Delete(Guid @ref)
		{
			// Removes the row by Ref whatever its Killed or Hidden state and fires no events;
			// IRefObject._Delete uses this path too.
			Table().Where(_ => _.Ref == @ref).Delete();
		}

		void IRefObject._Delete() => _Delete(this.Ref);

		/// <summary>
		/// The instance itself serves as the old state, so no extra read is made.
		/// </summary>
		public void Delete() => Delete(this.Ref, () => this);

		public void Kill()
		{
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				// Kill goes through Store, not Write, so Complete, Calculate and Validate do not
				// run; AfterKill handlers then kill the slaves and drop the cached list.
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				this.Store();
				AfterKill.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}

		public void Revive()
		{
			// Only a killed record can be revived; otherwise OperationError is thrown before any
			// transaction starts.
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				// Write runs the full pipeline, and with Killed cleared, GetRuleSet no longer
				// makes the fields read-only during validation.
				this.Write();
				AfterRevive.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}

		public void Present()
		{
		}

		#region Log
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);

		public static void WriteLog(IEnumerable<Dashboard> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);

		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);

		public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);

		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		#endregion Log

		Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;

		#region TableParts
		public IEnumerable<object> GetTablePart(string name)
		{
			// No table parts exist, so every name throws.
			throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
		}

		public void RemoveEmptyLinesFromTableParts()
		{
		}

		public void LoadTableParts()
		{
		}

		public void LinkTableParts(Boolean finalize)
		{
		}
		#endregion TableParts

		[Ragtime.Runtime.Init]
		static void ΞApiInitΞ()
		{
			Ragtime.Ref<Dashboard>.Initialize();
			Array<Ragtime.Ref<Dashboard>>.Initialize();
			// Each deserialized instance gets LinkTableParts(true), whereas Ref assignment passes
			// false.
			OnDeserialized += e => e.LinkTableParts(true);
		}

		#region FullText
		public void GenerateLookupText()
		{
			// Only Presentation feeds the lookup text, so LookupText reflects Presentation as it
			// stands when this runs.
			var builder = new FullTextBuilder();
			builder.Add(this.Presentation, false);
			LookupText = builder.Build();
		}

		[Ragtime.Runtime.Init]
		public static void ΞFullTextLookupInitΞ()
		{
			// A copy starts with no LookupText; Complete regenerates it from Presentation.
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new string[] { "Presentation" });
			OnComplete.Add(e => e.GenerateLookupText(), "FullText", new string[] { "Presentation" });
		}
		#endregion FullText

		#region Traits
		/// <summary>
		/// create asks the trait store to make the trait when it is missing; the third argument is
		/// always passed as false.
		/// </summary>
		public T GetTrait<T>(Boolean create = false) where T : ITrait => ΞTraits.Get<T>(this, create, false);

		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);

		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);

		public void RemoveTrait<T>() => ΞTraits.Remove<T>();

		/// <summary>
		/// Returned by ref, so shared code can replace the whole Traits value held by this
		/// instance.
		/// </summary>
		ref Ragtime.RefObject.Traits IRefObject.Traits => ref ΞTraits;

		public static void OnQueryTrait<T>(Func<Dashboard, T> handler) where T : ITrait
		{
			// The handler is keyed by Dashboard and T; an owner of another type reaches it as null
			// through the as cast.
			Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(Dashboard), typeof(T), owner => handler(owner as Dashboard));
		}

		[Ragtime.Runtime.Init]
		public static void ΞTraitsInitΞ()
		{
			Type type = typeof(Dashboard);
			// When no trait is defined for Dashboard, no trait handler is attached and the
			// lifecycle events run without trait processing.
			if (!Trait.Exists(type))
				return;

			// GetAll runs while Ref still holds the source id, because BeforeMakeNew fires before
			// MakeNew clears it.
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
		#endregion Traits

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

		[Ragtime.Runtime.Init]
		static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				// Slaves are written only when the list was loaded or assigned; an untouched
				// record leaves its slaves as stored.
				if (e.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				// Runs inside the Delete transaction, after the row has been removed.
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Dashboard>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Dashboard>(Metadata.Id, e.Ref);
				// Here and after reviving below, clearing the cache and bit 1 forces the next read
				// to reload the slaves in their new state.
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Dashboard>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add(e =>
			{
				// Reading then assigning loads the slaves by the source Ref and marks them set, so
				// the list survives MakeNew clearing Ref and is stored under the copy's Ref by the
				// AfterStore handler.
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				// Each slave in the list carried over from BeforeMakeNew has MakeNew called as
				// well.
				foreach (var slave in e.Slaves)
					slave.MakeNew();
			});
		}
		#endregion Slaves
	}
}
