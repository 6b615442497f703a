using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using Log = Ragtime.Log;

namespace RefBooks
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata("H4sIAAAAAAAACqWTzW7TQBSFX2U0K1jYcepAG8l2JdoURSBaNek6Go/HlWHsicZjRFiBkMqilVghoUrAKwBq1Epp01e4fpK+AtdO2tJQVfws/Hdm7j3nfrYvJufe6qtUkpdC54nKfNq0HUpExlWUZLs+LUxsrdDVwNsW8Wb4XHBDupFP3XBlud166Fqx43Kr1W45FltaalssikMnirkbtpcpecZSkQ8ZFz7F8kdKvchnok+1iAc8zQabTzpdGnjrigfwEY7gBM7gpNwr9wneHsMpjMs3MK7FD+QefIFD3PbpvteoKrye4IVOzIg8LpiObnYd1BoljcDbScgaG5p6vssW9FLakoVm8tcFrNhIhIzmUddUJCjZSezrHocwhSNK+qMhrudGIypKekZptivsXvIa1SZi3C6kyO1u3EmHZuTTjtZKX6t9pZ6qivFcX7Ctzgu2n+EbUjmteUzhBz4hFxjfHcT93yAbhZS3hPmKESZ1kDHByz8kaz5w/oJGZctkb5SGSv7OpdyzSfmufAsTm2CC73gcw5n952gW/dFgXeRcJzdMcKhpPeykPJjPPnOtp57DuLLHivezj7dCsTDRlha5yEw9190xb8XU10XGmcG3gn0bV39n8BP4hSma0gMAAA==", true)]
	[MetadataLocation("MyFirstApplication.Main", "RefBooks.ref_cmn_OKEI", "RefBooks.ref_cmn_OKEI", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\RefBooks\ref_cmn_OKEI.metadata")]
	[MetadataItem(typeof(ref_cmn_OKEI), "3b879463-f03c-4940-a229-adfb0dfc3b97", "")]
	[Table(@"ref_cmn_OKEI", IsColumnAttributeRequired = true)]
	public partial class ref_cmn_OKEI : IAny, IRefObject, Ragtime.RefObject.IReferencable, IHasFulltextLookup, IExportable, IImportable
	{
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> BeforeMakeNew = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<NewEventHandler<Guid, ref_cmn_OKEI>> OnMakeNew = new Event<NewEventHandler<Guid, ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> OnComplete = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<ref_cmn_OKEI>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<ValidateEventHandler<ref_cmn_OKEI>> OnValidate = new Event<ValidateEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> OnApplyRules = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> BeforeStore = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> AfterStore = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<DeleteEventHandler<Guid, ref_cmn_OKEI>> BeforeDelete = new Event<DeleteEventHandler<Guid, ref_cmn_OKEI>>();
		public static Ragtime.Event<DeleteEventHandler<Guid, ref_cmn_OKEI>> AfterDelete = new Event<DeleteEventHandler<Guid, ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> BeforeKill = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> AfterKill = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> BeforeRevive = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<EntityEventHandler<ref_cmn_OKEI>> AfterRevive = new Event<EntityEventHandler<ref_cmn_OKEI>>();
		public static Ragtime.Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();
		public static EntityEventHandler<ref_cmn_OKEI> OnDeserialized;
		Traits ΞTraits;
		public static Ragtime.Metadata.RefObject Metadata { get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(ref_cmn_OKEI), true); }
		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

		[Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
		public Guid Ref { get { return ΞRef; } set { ΞRef = value; DoAfterChangeRef(value); } }
		Guid ΞRef;
		void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}
		public static Ragtime.Metadata.Field RefMetadata { get => Metadata.Fields.Get("Ref"); }

		[Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
		public Guid FamilyRef { get { return ΞFamilyRef; } set { ΞFamilyRef = value; } }
		Guid ΞFamilyRef;
		public static Ragtime.Metadata.Field FamilyRefMetadata { get => Metadata.Fields.Get("FamilyRef"); }

		[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string Presentation { get { return ΞPresentation; } set { ΞPresentation = value; } }
		string ΞPresentation;
		public static Ragtime.Metadata.Field PresentationMetadata { get => Metadata.Fields.Get("Presentation"); }

		[Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
		public bool Hidden { get { return ΞHidden; } set { ΞHidden = value; } }
		bool ΞHidden;
		public static Ragtime.Metadata.Field HiddenMetadata { get => Metadata.Fields.Get("Hidden"); }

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
		List<Log> ΞLog;
		public static Ragtime.Metadata.Field LogMetadata { get => Metadata.Fields.Get("Log"); }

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
		List<IRefObject> ΞSlaves;
		void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
		}
		public static Ragtime.Metadata.Field SlavesMetadata { get => Metadata.Fields.Get("Slaves"); }

		[Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
		public Guid Ver { get { return ΞVer; } set { ΞVer = value; } }
		Guid ΞVer;
		public static Ragtime.Metadata.Field VerMetadata { get => Metadata.Fields.Get("Ver"); }

		[Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
		public bool Killed { get { return ΞKilled; } set { ΞKilled = value; } }
		bool ΞKilled;
		public static Ragtime.Metadata.Field KilledMetadata { get => Metadata.Fields.Get("Killed"); }

		[Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
		public Guid LabelThumbprint { get { return ΞLabelThumbprint; } set { ΞLabelThumbprint = value; } }
		Guid ΞLabelThumbprint;
		public static Ragtime.Metadata.Field LabelThumbprintMetadata { get => Metadata.Fields.Get("LabelThumbprint"); }

		[Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText { get { return ΞLookupText; } set { ΞLookupText = value; } }
		string ΞLookupText;
		public static Ragtime.Metadata.Field LookupTextMetadata { get => Metadata.Fields.Get("LookupText"); }

		[Column("Code", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Code", DataType = DataType.NVarChar, Length = 10, Null = true)]
		public string Code { get { return ΞCode; } set { ΞCode = value; } }
		string ΞCode;
		public static Ragtime.Metadata.Field CodeMetadata { get => Metadata.Fields.Get("Code"); }

		[Column("Name", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 30, Null = true)]
		public string Name { get { return ΞName; } set { ΞName = value; } }
		string ΞName;
		public static Ragtime.Metadata.Field NameMetadata { get => Metadata.Fields.Get("Name"); }

		[Column("FullName", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "FullName", DataType = DataType.NVarChar, Length = 150, Null = true)]
		public string FullName { get { return ΞFullName; } set { ΞFullName = value; } }
		string ΞFullName;
		public static Ragtime.Metadata.Field FullNameMetadata { get => Metadata.Fields.Get("FullName"); }

		[Column("NationalSymbol", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "NationalSymbol", DataType = DataType.NVarChar, Length = 30, Null = true)]
		public string NationalSymbol { get { return ΞNationalSymbol; } set { ΞNationalSymbol = value; } }
		string ΞNationalSymbol;
		public static Ragtime.Metadata.Field NationalSymbolMetadata { get => Metadata.Fields.Get("NationalSymbol"); }

		bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}
		void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}

		public static ITable<ref_cmn_OKEI> Table() => Database.GetTable<ref_cmn_OKEI>();
		public static ITable<T> Table<T>() where T : ref_cmn_OKEI => Database.GetTable<T>();
		public static ITable<ref_cmn_OKEI> Table(bool withCalculatedFields) => Database.GetTable<ref_cmn_OKEI>();

		public static IQueryable<ref_cmn_OKEI> ApplyParameters(IQueryable<ref_cmn_OKEI> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<ref_cmn_OKEI>());
			if (!parameters.WithKilled)
				data = data.Where(_ => !_.Killed);
			return data;
		}

		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as ref_cmn_OKEI;
			var result = new RuleSet();
			if (entity != null)
			{
				foreach (var t in entity.ΞTraits.GetActive(entity))
					result.Traits[t.TypeId] = t.GetRuleSet();
			}
			result.TurnRecommendedIntoRequired();

			if (entity?.Killed ?? false)
				result.ReadOnly();
			return result;
		}

	}
}
