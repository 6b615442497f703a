using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.InfoReg;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ViewModel;
using Ragtime.Security;
using Newtonsoft.Json;
using LinqToDB;
using LinqToDB.Mapping;

namespace Ragtime.DbService
{

	////////////////////////////////////////////////////////////////////////////
	[System.CodeDom.Compiler.GeneratedCode ( "Ragtime", "0" )]
	[Metadata.Metadata ( "H4sIAAAAAAAACp1Ty2rbQBT9lWHWlSM/SmywFOTaCU5CG2ztgyyPjEDSGM3IxFnZJqSULrIpNLtCv0B5FTUP5xdmviS/0DuunILtbLoYdO/o3nPOPTPz8vBc3zkJAzQiMfNpZOBiQceIRC7t+9HAwAn3tCreMevtyKMdMkDtvoGrRb1Rs7Z1rViqNrRKtaRrVqvS0Lbft/TybvlD2arUMProhIQNHZcYuOMMuB+SQrPXJfHId8nfvwbepz0FjM16l9PYGZB8P284fm04XlaiLbO+65Ogn1cekDFG9ngI4V7i9zFqUtfA4lLcijvxJGcik2ciE/cihXguJ2sATYeTJYKKbeD95HmM8CXWt0VviuQEIG8AcCpnEKfyHIAzjDpJQFih7bXCIR8b2Er4ukzb58ErDeMxmLuE/y5SQJ2LB1jXsO4xys0odP1TKC/p+j8Sm9JDqk7GjpPIXWhfobIYI2EvGKtsM+OleJQXSE7FlXIEvMneqWyuPIP8F4z2BUb9jWDrSk26KJzJz8rIVXVFpa4dcRJHTmBgHifrkpSIt+X8BNjnjVwi/R+2IyeGL5SwzXw/YD5F9AjTwkHKr6skFf0NFrhsaMHE8osHe1v5yzD/ANLxJ3pMAwAA", true)]
	[MetadataLocation ( "Ragtime", "Ragtime.DbService.JobInfo", "Ragtime.DbService.JobInfo", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\DbService\JobInfo.metadata" )]
	[MetadataItem ( typeof ( JobInfo ), "810b9a70-128b-4820-ae4b-75e03f3c3a49", "" )]
	[LinqToDB.Mapping.Table ( "Ragtime_DbService_JobInfo", IsColumnAttributeRequired = true )]
	public class JobInfo : IItem, IAny
	{
		public static Event<WriteEventHandler<JobInfo>> BeforeWrite = new Event<WriteEventHandler<JobInfo>> ();
		public static Event<WriteEventHandler<JobInfo>> AfterWrite = new Event<WriteEventHandler<JobInfo>> ();

		public static Event<DeleteEventHandler<Filter>> BeforeDelete = new Event<DeleteEventHandler<Filter>> ();
		public static Event<DeleteEventHandler<Filter>> AfterDelete = new Event<DeleteEventHandler<Filter>> ();

		private Job _Job;
		public Job GetJob () => Utils.Cached ( ref _Job, () =>
		{
			var assembly = Assembly.Load ( AssemblyName );
			var type = assembly.GetType ( TypeName, true );
			return JsonConvert.DeserializeObject ( Parameters, type ) as Job;
		} );

		private Guid ΞLabelThumbprint;
		public static Field LabelThumbprintMetadata => Metadata.Fields.Get ( "LabelThumbprint" );
		private Guid ΞKey;
		public static Field KeyMetadata => Metadata.Fields.Get ( "Key" );
		private DateTimeOffset ΞDate;
		public static Field DateMetadata => Metadata.Fields.Get ( "Date" );
		private string ΞTitle;
		public static Field TitleMetadata => Metadata.Fields.Get ( "Title" );
		private string ΞAssemblyName;
		public static Field AssemblyNameMetadata => Metadata.Fields.Get ( "AssemblyName" );
		private string ΞTypeName;
		public static Field TypeNameMetadata => Metadata.Fields.Get ( "TypeName" );
		private string ΞParameters;
		public static Field ParametersMetadata => Metadata.Fields.Get ( "Parameters" );

		public static Ragtime.Metadata.InfoReg Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.InfoReg> ( typeof ( JobInfo ), true );
		public Ragtime.Metadata.InfoReg GetMetadata () => Metadata;

		#region Columns
		[LinqToDB.Mapping.Column ( "LabelThumbprint", CanBeNull = false, DataType = DataType.Guid ), ColumnDeclaration ( Name = "LabelThumbprint", DataType = DataType.Guid )]
		public Guid LabelThumbprint { get { return ΞLabelThumbprint; } set { ΞLabelThumbprint = value; } }
		
		[LinqToDB.Mapping.Column ( "Key", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0 ), ColumnDeclaration ( Name = "Key", DataType = DataType.Guid )]
		public Guid Key { get { return ΞKey; } set { ΞKey = value; } }
		
		[LinqToDB.Mapping.Column ( "Date", CanBeNull = false, DataType = DataType.DateTimeOffset ), ColumnDeclaration ( Name = "Date", DataType = DataType.DateTimeOffset )]
		public DateTimeOffset Date { get { return ΞDate; } set { ΞDate = value; } }
		
		[LinqToDB.Mapping.Column ( "Title", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration ( Name = "Title", DataType = DataType.NVarChar, Length = 200, Null = true )]
		public string Title { get { return ΞTitle; } set { ΞTitle = value; } }
		
		[LinqToDB.Mapping.Column ( "AssemblyName", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration ( Name = "AssemblyName", DataType = DataType.NVarChar, Length = 100, Null = true )]
		public string AssemblyName { get { return ΞAssemblyName; } set { ΞAssemblyName = value; } }
		
		[LinqToDB.Mapping.Column ( "TypeName", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration ( Name = "TypeName", DataType = DataType.NVarChar, Length = 100, Null = true )]
		public string TypeName { get { return ΞTypeName; } set { ΞTypeName = value; } }
		
		[LinqToDB.Mapping.Column ( "Parameters", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration ( Name = "Parameters", DataType = DataType.NVarChar, Length = 4000, Null = true )]
		public string Parameters { get { return ΞParameters; } set { ΞParameters = value; } }
		
		#endregion
		
		#region Declaration
		public static ITable<JobInfo> Table () { return Database.GetTable<JobInfo> (); }
		public static ITable<T> Table <T> () where T:JobInfo { return Database.GetTable<T> (); }
		public static ITable<JobInfo> Table ( bool withCalculatedFields ) { return Database.GetTable<JobInfo> (); }
		#endregion
		
		#region Rules
		[System.CodeDom.Compiler.GeneratedCode ( "Ragtime", "0" )]
		public class RuleSet : IRuleSet
		{
			[JsonIgnore]
			public FieldState LabelThumbprint = new FieldState {
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			public FieldState Key = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			public FieldState Date = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			public FieldState Title = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			[JsonIgnore]
			public FieldState AssemblyName = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			[JsonIgnore]
			public FieldState TypeName = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			[JsonIgnore]
			public FieldState Parameters = new FieldState {
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false,
			};
			public void ForEach ( Action<FieldState> action )
			{
				if ( action is null ) return;
				action ( Key );
				action ( Date );
				action ( Title );
			}
			public void ReadOnly () { ForEach ( a => a.ReadOnly = true ); }
			public void TurnRecommendedIntoRequired () { ForEach ( a => { if ( a.Recommended == true ) a.Required = true; } ); }
		}
		#endregion
		
		#region ObjectDeclaration
		public static UnsecuredGuard Guard => new UnsecuredGuard ();
		public static RuleSet GetRuleSet ( object _entity ) { return new RuleSet (); }
		#endregion
		
		#region Write
		public void Write () => Write ( new List<JobInfo> { this }, rr => { foreach ( var r in rr ) Database.InsertOrReplace ( r ); } );
		public static void Write ( IEnumerable<JobInfo> records ) => Write ( records, rr => Database.Merge ( rr, 500 ) );
		private static void Write ( IEnumerable<JobInfo> records,  Action<IEnumerable<JobInfo>> doWrite )
		{
			Complete ( records );
			Validate ( records );
			using ( TransactionScope tx = Database.Current.EnterTransaction () )
			{
				BeforeWrite.Delegate?.Invoke ( records );
				doWrite ( records );
				AfterWrite.Delegate?.Invoke ( records );
				tx.Commit ();
			}
		}
		public static void Complete ( IEnumerable<JobInfo> records ) { if ( records != null ) ApplyRules ( records ); }
		public static void ApplyRules ( IEnumerable<JobInfo> records )
		{
			if ( records != null ) foreach ( var record in records )
			{
				if ( record.Date.IsNullOrEmpty () ) record.Date = DateUtils.ClientNow;
				if ( record.Title != null && record.Title.Length > 200 ) record.Title = record.Title.Substring ( 0, 200 );
				record.LabelThumbprint = Guard.CreateLabel ( record );
			}
		}
		public static void Validate ( IEnumerable<JobInfo> records ) {
			if ( records != null ) foreach ( var record in records )
			{
				ApplicationError.ThrowIf ( record.Title != null && record.Title.Length >  200, () => $"Поле 'Заголовок' слишком длинное. "  );
				ApplicationError.ThrowIf ( record.AssemblyName != null && record.AssemblyName.Length >  100, () => $"Поле 'Имя сборки, содержащей обработчик' слишком длинное. "  );
				ApplicationError.ThrowIf ( record.TypeName != null && record.TypeName.Length >  100, () => $"Поле 'Тип обработчика' слишком длинное. "  );
				ApplicationError.ThrowIf ( record.Parameters != null && record.Parameters.Length >  4000, () => $"Поле 'Параметры' слишком длинное. "  );
			}
		}
		#endregion
		
		#region Delete
		public void Delete ()
		{
			var filter = new Filter { Key = Key };
			Delete ( filter );
		}
		public static void Delete ( Guid? key = null ) => Delete ( new Filter { Key = key } );
		public static void Delete ( Filter filter )
		{
			using ( TransactionScope tx = Database.Current.EnterTransaction () )
			{
				BeforeDelete.Delegate?.Invoke ( filter );
				var query = Records ();
				if ( filter.Key != null ) query = query.Where ( _ => _.Key == filter.Key );
				if ( filter.KeySet != null ) query = query.Where ( _ => filter.KeySet.Contains ( _.Key ) );
				query.Delete ();
				AfterDelete.Delegate?.Invoke ( filter );
				tx.Commit ();
			}
		}
		#endregion

		#region Table
		public static IQueryable<JobInfo> Records () => Table ( withCalculatedFields: true );
		public static IQueryable<JobInfo> PermittedRecords () => Guard.Permitted ( Records (), _ => _.LabelThumbprint );
		#endregion
		
		#region Search function
		public static JobInfo Get ( Guid key )
		{
			var record = TryGet ( key );
			OperationError.ThrowIf ( record == null, "BD5C7A262C66.JobInfo", "JobInfo: record not found" );
			return record;
		}
		public static JobInfo TryGet ( Guid key ) => Records ().Where ( _ => _.Key == key ).FirstOrDefault ();
		#endregion
		
		#region Init
		[Runtime.Init]
		private static void Initialize ()
		{
			
		}
		#endregion

		public class Filter
		{
			public Guid? Key;
			public Guid[] KeySet;
		}
		[DataService.Service ( "Ragtime.DbService.JobInfo" )]
		internal class ΞDataServiceΞ
		{
			[DataService.Method]
			public static void Query ( DataService.Call call )
			{
				var records = PermittedRecords ().Where ( call.TryGetParam<DynamicFilter<JobInfo>> ( "filter" ) ).ToArray ();
				call.SetResult ( records, new Serialization.SerializerSettings ( false, true, Serialization.SerializationDepth.Object ) );
			}
		}
	}
}
