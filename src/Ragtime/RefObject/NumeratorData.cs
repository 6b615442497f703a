/*
 * Holds the stored state of a NumeratorData record and the operations written by hand around it.
 * The columns are mapped for LinqToDB through Column attributes. Log and Slaves are not columns;
 * they are loaded lazily, and bits in ΞHasValue record whether each one has been read or assigned.
 * That bit state is shared with the generated code: its AfterStore handler stores slaves only when
 * bit 1 is set, and its kill and revive handlers clear the cached slaves and the bit. This part
 * also provides table access, query filtering by Parameters, rule-set building, deletion, soft
 * deletion and restore through Kill and Revive, and log helpers.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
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
#pragma warning disable CS0472
#pragma warning disable CS0108

	/// <remarks>
	/// <para>Дополнительные интерфейсы:</para>
	/// <para><see cref="IHasFulltextLookup"/> - заполнение полей для поиска</para>
	/// </remarks>
	public partial class NumeratorData : IRefObject, IReferencable, Ragtime.Security.IAny, IHasFulltextLookup, IExportable, IImportable 
	{
		/// <summary>
		/// Bit 0 marks Log and bit 1 marks Slaves. A cleared bit means the list has never been read
		/// or assigned in this instance.
		/// </summary>
		private BitVector32 ΞHasValue = new BitVector32();
		/// <summary>
		/// IRefObject.Traits returns this field by reference, so trait helpers that take it work on
		/// this field itself.
		/// </summary>
		private Traits ΞTraits;
		
		private Guid ΞRef;
		[Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
		public Guid Ref
		{
			get { return ΞRef; }
			// Every assignment runs DoAfterChangeRef. That includes the Guid.Empty assigned in
			// MakeNew and the new id assigned in ApplyRules.
			set 
			{
				ΞRef = value;
				DoAfterChangeRef(value);
			}
		}	

		void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}
		public static Field RefMetadata => Metadata.Fields.Get("Ref");

		private Guid ΞFamilyRef;
		[Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
		public Guid FamilyRef
		{
			get { return ΞFamilyRef; }
			set 
			{
				ΞFamilyRef = value;
			}
		}	
		public static Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

		private string ΞPresentation;
		/// <summary>
		/// The limit of 255 matches the truncation done in ApplyRules and ΞPreStore. Longer text is
		/// cut rather than rejected.
		/// </summary>
		[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation
		{
			get { return ΞPresentation; }
			set 
			{
				ΞPresentation = value;
			}
		}	
		public static Field PresentationMetadata => Metadata.Fields.Get("Presentation");

		private bool ΞHidden;
		[Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
		public bool Hidden
		{
			get { return ΞHidden; }
			set 
			{
				ΞHidden = value;
			}
		}	
		public static Field HiddenMetadata => Metadata.Fields.Get("Hidden");

		private List<Ragtime.Log> ΞLog;
		public List<Ragtime.Log> Log
		{
			// Unlike Slaves, the first read loads nothing. It only sets bit 0, so the value stays
			// null until a list is assigned.
			get { 
				if (GetHasValue(0)) return ΞLog;
				else 
				{
					SetHasValue(0);
					return ΞLog;
				}
			}
			set { ΞLog = value; SetHasValue(0); }
		}
		public static Field LogMetadata => Metadata.Fields.Get("Log");

		private List<IRefObject> ΞSlaves;
		public List<IRefObject> Slaves
		{
			get { 
				// The first read fetches the slaves for this type and the current Ref, then caches
				// them. The cache is not refreshed if Ref changes later. For that reason the
				// generated BeforeMakeNew handler reads Slaves before MakeNew clears Ref.
				if (GetHasValue(1)) return ΞSlaves;
				else 
				{
					DoLoadSlaves(ref ΞSlaves);
					SetHasValue(1);
					return ΞSlaves;
				}
			}
			// Assigning marks the list as loaded, so the AfterStore handler will then store these
			// slaves under Ref.
			set { ΞSlaves = value; SetHasValue(1); }
		}

		void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(NumeratorData.Metadata.Id, Ref).ToList();
		}
		public static Field SlavesMetadata => Metadata.Fields.Get("Slaves");

		private Guid ΞVer;
		[Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
		public Guid Ver
		{
			get { return ΞVer; }
			set 
			{
				ΞVer = value;
			}
		}	
		public static Field VerMetadata => Metadata.Fields.Get("Ver");

		private bool ΞKilled;
		[Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
		public bool Killed
		{
			get { return ΞKilled; }
			set 
			{
				ΞKilled = value;
			}
		}	
		public static Field KilledMetadata => Metadata.Fields.Get("Killed");

		private string ΞLookupText;
		[Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText
		{
			get { return ΞLookupText; }
			set 
			{
				ΞLookupText = value;
			}
		}	
		public static Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

		private Guid ΞNumeratorId;
		[Column("NumeratorId", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "NumeratorId", DataType = DataType.Guid)]
		public Guid NumeratorId
		{
			get { return ΞNumeratorId; }
			set 
			{
				ΞNumeratorId = value;
			}
		}	
		public static Field NumeratorIdMetadata => Metadata.Fields.Get("NumeratorId");

		private int ΞNumber;
		[Column("Number", CanBeNull = false, DataType = DataType.Int32)]
		[ColumnDeclaration(Name = "Number", DataType = DataType.Int32)]
		public int Number
		{
			get { return ΞNumber; }
			set 
			{
				ΞNumber = value;
			}
		}	
		public static Field NumberMetadata => Metadata.Fields.Get("Number");

		private string ΞFullNumber;
		/// <summary>
		/// Unlike Presentation, a value longer than 100 characters is not truncated. ΞPreStore
		/// throws an ApplicationError for it.
		/// </summary>
		[Column("FullNumber", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "FullNumber", DataType = DataType.NVarChar, Length = 100, Null = true)]
		public string FullNumber
		{
			get { return ΞFullNumber; }
			set 
			{
				ΞFullNumber = value;
			}
		}	
		public static Field FullNumberMetadata => Metadata.Fields.Get("FullNumber");

		private bool ΞIsFree;
		[Column("IsFree", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "IsFree", DataType = DataType.Boolean)]
		public bool IsFree
		{
			get { return ΞIsFree; }
			set 
			{
				ΞIsFree = value;
			}
		}	
		public static Field IsFreeMetadata => Metadata.Fields.Get("IsFree");

		private bool ΞIsUser;
		[Column("IsUser", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "IsUser", DataType = DataType.Boolean)]
		public bool IsUser
		{
			get { return ΞIsUser; }
			set 
			{
				ΞIsUser = value;
			}
		}	
		public static Field IsUserMetadata => Metadata.Fields.Get("IsUser");

		private bool ΞParseFailed;
		[Column("ParseFailed", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "ParseFailed", DataType = DataType.Boolean)]
		public bool ParseFailed
		{
			get { return ΞParseFailed; }
			set 
			{
				ΞParseFailed = value;
			}
		}	
		public static Field ParseFailedMetadata => Metadata.Fields.Get("ParseFailed");

		private Guid ΞDimensionsHash;
		[Column("DimensionsHash", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "DimensionsHash", DataType = DataType.Guid)]
		public Guid DimensionsHash
		{
			get { return ΞDimensionsHash; }
			set 
			{
				ΞDimensionsHash = value;
			}
		}	
		public static Field DimensionsHashMetadata => Metadata.Fields.Get("DimensionsHash");

		private string ΞDimensionsData;
		/// <summary>
		/// The length is int.MaxValue, and no code here checks the length of this field before
		/// storing.
		/// </summary>
		[Column("DimensionsData", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "DimensionsData", DataType = DataType.NVarChar, Length = int.MaxValue, Null = true)]
		public string DimensionsData
		{
			get { return ΞDimensionsData; }
			set 
			{
				ΞDimensionsData = value;
			}
		}	
		public static Field DimensionsDataMetadata => Metadata.Fields.Get("DimensionsData");

		private bool GetHasValue(int flag)
		{
			// Flag n maps to the mask 1 << n, so flag 1 uses mask 2. BitVector32 holds 32 bits, so
			// only flags 0 to 31 fit.
			return ΞHasValue[1 << flag];
		}
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}
		
		public static ITable<NumeratorData> Table()
			=> Database.GetTable<NumeratorData>();
		
		public static ITable<T> Table<T>() 
			where T : NumeratorData
			=> Database.GetTable<T>();

		/// <summary>
		/// The withCalculatedFields argument is ignored, and the result is the same table that
		/// Table() returns.
		/// </summary>
		public static ITable<NumeratorData> Table(bool withCalculatedFields)
			=> Database.GetTable<NumeratorData>();
		public static IQueryable<NumeratorData> ApplyParameters(IQueryable<NumeratorData> data, Parameters parameters)
        {
			// Complete sets WithKilled to false when no value was given, and Validate checks the
			// required parameters. Both change or inspect the passed object before the filter is
			// built from it.
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<NumeratorData>());
			// Killed records are dropped unless WithKilled is true.
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			return data;
		}
		/// <summary>
		/// For null, or for an object that is not a NumeratorData, the result is the base rules
		/// with no traits and is never made read-only.
		/// </summary>
		public static RuleSet GetRuleSet(object _entity)
        {
			var entity = _entity as NumeratorData;
			var ruleSet = new RuleSet();
			if (entity != null)
            {
				// Trait rule sets are keyed by TypeId, so a later trait with the same TypeId
				// replaces an earlier one.
				foreach (var trait in entity.ΞTraits.GetActive(entity)) ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
            }
			// This runs after the trait rules are added, so their fields are affected as well. For
			// example, NumeratorId and FullNumber are Recommended by default, so both become
			// Required, and Validate then rejects an empty FullNumber.
			ruleSet.TurnRecommendedIntoRequired();
			if (entity?.Killed ?? false) ruleSet.ReadOnly();
			return ruleSet;
		}

		/// <summary>
		/// Removes the row directly, with no delete events.
		/// </summary>
		void IRefObject._Delete() => _Delete(Ref);

		/// <summary>
		/// Passes this instance as the old record, so unlike the static Delete(Guid), no database
		/// read is made.
		/// </summary>
		public void Delete() => Delete(Ref, () => this);

		/// <summary>
		/// Sets Killed and saves through Store only. Complete, Calculate and Validate do not run,
		/// so Ver is not renewed and the rules are not applied again. The order is BeforeKill, the
		/// save, and then AfterKill, all inside one transaction.
		/// </summary>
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

		/// <summary>
		/// Restores through the full Write instead, so Complete gives a new Ver and Validate runs
		/// before the save. It throws at once if the record is not killed.
		/// </summary>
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

		public void Present()
		{
		}

		/// <summary>
		/// Store calls this inside its transaction, after InsertOrReplace.
		/// </summary>
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		/// <summary>
		/// The batch Store calls this once for all the merged records.
		/// </summary>
		public static void WriteLog(IEnumerable<NumeratorData> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		
	}
}
