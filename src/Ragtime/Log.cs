using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Mapping;
using System.Linq;
using System.Linq.Expressions;

using Ragtime;
using Ragtime.Data;
using Ragtime.ViewModel;
using Ragtime.Serialization;
using Ragtime.DataService;
using Ragtime.Security;
using Ragtime.Jobs;
using Ragtime.InfoReg;
using Ragtime.Metadata;
using Ragtime.Runtime;
using System.CodeDom.Compiler;
using System.Collections.Specialized;

namespace Ragtime
{
	[GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACpVWy07bUBD9FeuuSQgkFJBIkMiDWkUEkdAuKzceB1eObfmBQlc8pC4KElLbRVdUtD8QKlJS0oRfuP6S/kLnXtuY2A6PTRTHc8+ZOXPmTv4Nb1dWux1N2APLVg29SOayOSKA3jJkVW8XiesomSWyWloRdcXYhrYgykWyuJTPVQsvypnlytJcplCp1TLLtXwhU63mF5crldza2lKBCJtSB2xTakGRbEttR+2A/1uRbBhtIjRau9CRXoe8BVJa2VGFsmQ6/Jle0IF36B3RPv1LR94J/SPQ396xd0BHtEeHRJgtrTQcw5LaEKAGJG85Or6tqaDJwbuK5CB7c98MvjcxsK4oNjhEqBgtpPtKe0jWE+g1wt8ybjogwrargZ0VlWrHdPaLpGpZhoUnQJFczSkSx3IhyQV2y1J5GSGl7VioZkh1HuD3sJQB7aMUfh3ZhvoBgwu5XC7BEYaUJX0NNl1NKxJF0myIUmwaxobBWta0XL3F640lxl4/mtx3OqZXqPKYXmJ64/Tkns5ZN6dr0EeanvcRtTiL08ylSJDei+nC1FTNAcsn35M0Fxqs27H8GoDOV539MEuOGv3oJ/uT6/ELrTjyThMQzEtNY0Pdu3NY4MQsOjG7oSrge9/H+oxYaGnvDO2M3b9mHkhAlg3dga4jyiHiuqvKAYIoC/QG0xnx2bjhM9JLIGyDknKWXmD4CR0iADp9NGH3lMrErdTmiVsZPMRM0vcOkwZJsUfQqxB+3TJcM+BYr797Dy1sTDT55/TS+8RrOyIxN/HYJ9c2vgc0YQcmLhF21OxLVZYBOd/sgs6zqpugJ03MabcssEF3pIcG+x7fpCzzCwsPjk1aLmXNsEFO+g2Z0yVAa6AZBtjPyeJT/MHOPl7QDwaWgHpeZVPHcDbyQpovdmyw7ruCXUxD7xQNy0aRXdZ99hxzCDvFvqXX880fvNtUqLPnVjabpOZ9wY+mEd0CDWi57DbJ+hVF12xaNWmgXJYppv/iHXjHWBBv+dS6ql0Te+0vWoaY3ZIs7DzHTO1EtDalaEGOfQJ2Y4X58s3cF+gVX2b8Ia78pKYdqTth9rsN+gr20SpIbd8b85kwQ1GXoRveSnPMVH4k2+Uzd8LHA+djgWwZxWPyUUx0kc/4/xeYNMH/ntJ/9Bz52SoJAAA=", true)]
	[MetadataLocation("Ragtime", "Ragtime.Log", "Ragtime.Log", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Log\\Log.metadata")]
	[MetadataItem(typeof(Log), "7830e46c-9d81-4dff-9f34-ee379dd0bb84", "")]
	[Table("Ragtime_Log", IsColumnAttributeRequired = true)]
	public class Log : IItem, IAny
	{

		Guid ΞLabelThumbprint;
		Guid ΞObjectRef;
		String ΞObjectPresentation;
		Guid ΞTypeRef;
		String ΞTypePresentation;
		String ΞUserName;
		Guid ΞUserRef;
		User ΞUser;
		Guid ΞUserGroupRef;
		User ΞUserGroup;
		DateTimeOffset ΞDate;
		String ΞDescription;
		String ΞLongDescription;
		String ΞOp;
		ErrorSeverity ΞSeverity;
		Lifetime ΞTimeToLive;
		Guid ΞContextId;
		Guid ΞRef;
		String ΞIP;
		String ΞData;
		

		#if SERVER

			public Log SetData<T>(T value) where T : class, new()
			{
				if (value == null)
					this.Data = null;
				else
					this.Data = Newtonsoft.Json.JsonConvert.SerializeObject(value);

				return this;
			}

			public T GetData<T>() where T : class, new()
			{
				if (Data == null)
					return null;

				return 
					Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Data);
			}

			public void TryWrite()
			{
				try { Write(); } catch {}
			}

			public Task WriteLazy()
			{
				return Task.Run(() => {
					using (Database.TryStartNewStack() ?? Database.Use())
						Write();
				});
			}

			internal void DoComplete()
			{
				if (Ref == Guid.Empty)
					Ref = DbId.New();

				ContextId = Context.Current?.Id ?? Guid.Empty;
				if (Severity == ErrorSeverity.None)
					Severity = ErrorSeverity.Info;

				var u = User.Current;
				UserRef = u.Ref;
				UserName = u.Name;

				IP = Context.Current?.IP?.ToString();
			}
		#endif

		public static Metadata.InfoReg Metadata
			{ get { return Cataloque.GetItem<Metadata.InfoReg>(typeof(Log), true); } }
		
		public Metadata.InfoReg GetMetadata() { return Metadata; }

		#region Properties

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "LabelThumbprint")]
		[Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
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
			{ get { return Metadata.Fields.Get("LabelThumbprint"); } }

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "ObjectRef", IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[Ragtime.Data.ColumnDeclaration(Name = "ObjectRef", DataType = DataType.Guid)]
		public Guid ObjectRef
		{
			get
			{
				return ΞObjectRef;
			}
			set
			{
				ΞObjectRef = value;
			}
		}

		public static Field ObjectRefMetadata
			{ get { return Metadata.Fields.Get("ObjectRef"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "ObjectPresentation")]
		[Ragtime.Data.ColumnDeclaration(Name = "ObjectPresentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public String ObjectPresentation
		{
			get
			{
				return ΞObjectPresentation;
			}
			set
			{
				ΞObjectPresentation = value;
			}
		}

		public static Field ObjectPresentationMetadata
			{ get { return Metadata.Fields.Get("ObjectPresentation"); } }

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "TypeRef")]
		[Ragtime.Data.ColumnDeclaration(Name = "TypeRef", DataType = DataType.Guid)]
		public Guid TypeRef
		{
			get
			{
				return ΞTypeRef;
			}
			set
			{
				ΞTypeRef = value;
			}
		}

		public static Field TypeRefMetadata
			{ get { return Metadata.Fields.Get("TypeRef"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "TypePresentation")]
		[Ragtime.Data.ColumnDeclaration(Name = "TypePresentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public String TypePresentation
		{
			get
			{
				return ΞTypePresentation;
			}
			set
			{
				ΞTypePresentation = value;
			}
		}

		public static Field TypePresentationMetadata
			{ get { return Metadata.Fields.Get("TypePresentation"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "UserName")]
		[Ragtime.Data.ColumnDeclaration(Name = "UserName", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public String UserName
		{
			get
			{
				return ΞUserName;
			}
			set
			{
				ΞUserName = value;
			}
		}

		public static Field UserNameMetadata
			{ get { return Metadata.Fields.Get("UserName"); } }

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "UserRef")]
		[Ragtime.Data.ColumnDeclaration(Name = "UserRef", DataType = DataType.Guid)]
		public Guid UserRef
		{
			get
			{
				return ΞUserRef;
			}
			set
			{
				ΞUserRef = value;
			}
		}

		public static Field UserRefMetadata
			{ get { return Metadata.Fields.Get("UserRef"); } }

		[Association(ThisKey = "UserRef", OtherKey = "Ref", CanBeNull = true)]
		public User User
		{
			get
			{
				return CodeHelper.GetCached(UserRef, ref ΞUser);
			}
			set
			{
				CodeHelper.SetCached(ref ΞUser, value, a => UserRef = a);
			}
		}
		public String UserPresentation { get { return Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), UserRef, null); }}

		[ExpressionMethod(nameof(ΞUserGroupRefExpression))]
		[VirtualField("User.ParentRef", "UserRef")]
		public Guid UserGroupRef
		{
			get
			{
				if (GetHasValue(0))
					return ΞUserGroupRef;
				else
					return ΞUserGroupRefLambda(this);
			}
			set
			{
				ΞUserGroupRef = value;
				SetHasValue(0, true);
			}
		}

		static Expression<Func<Log, Guid>> ΞUserGroupRefExpression()
		{
			return (Log _) => _.User.ParentRef;
		}
		// A record not yet completed (a new document's "created" entry) has no user, hence no group.
		static Func<Log, Guid> ΞUserGroupRefLambda
			{ get { return (Log _) => _.User?.ParentRef ?? Guid.Empty; } }
		public static Field UserGroupRefMetadata
			{ get { return Metadata.Fields.Get("UserGroupRef"); } }

		[ExpressionMethod(nameof(ΞUserGroupExpression))]
		public User UserGroup
		{
			get
			{
				return CodeHelper.GetCached(UserGroupRef, ref ΞUserGroup);
			}
			set
			{
				CodeHelper.SetCached(ref ΞUserGroup, value, a => UserGroupRef = a);
			}
		}

		static Expression<Func<Log, User>> ΞUserGroupExpression()
		{
			return (Log _) => _.User.Parent;
		}
		public String UserGroupPresentation { get { return Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), UserGroupRef, null); }}

		[Column(CanBeNull = false, DataType = DataType.DateTimeOffset, Name = "Date")]
		[Ragtime.Data.ColumnDeclaration(Name = "Date", DataType = DataType.DateTimeOffset)]
		public DateTimeOffset Date
		{
			get
			{
				return ΞDate;
			}
			set
			{
				ΞDate = value;
			}
		}

		public static Field DateMetadata
			{ get { return Metadata.Fields.Get("Date"); } }

		[Column(CanBeNull = false, DataType = DataType.NVarChar, Name = "Description")]
		[Ragtime.Data.ColumnDeclaration(Name = "Description", DataType = DataType.NVarChar, Length = 4000)]
		public String Description
		{
			get
			{
				return ΞDescription;
			}
			set
			{
				ΞDescription = value;
			}
		}

		public static Field DescriptionMetadata
			{ get { return Metadata.Fields.Get("Description"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "LongDescription")]
		[Ragtime.Data.ColumnDeclaration(Name = "LongDescription", DataType = DataType.NVarChar, Length = 4000, Null = true)]
		public String LongDescription
		{
			get
			{
				return ΞLongDescription;
			}
			set
			{
				ΞLongDescription = value;
			}
		}

		public static Field LongDescriptionMetadata
			{ get { return Metadata.Fields.Get("LongDescription"); } }

		[Column(CanBeNull = false, DataType = DataType.NVarChar, Name = "Op")]
		[Ragtime.Data.ColumnDeclaration(Name = "Op", DataType = DataType.NVarChar, Length = 100)]
		public String Op
		{
			get
			{
				return ΞOp;
			}
			set
			{
				ΞOp = value;
			}
		}

		public static Field OpMetadata
			{ get { return Metadata.Fields.Get("Op"); } }

		[Column(CanBeNull = false, DataType = DataType.Int16, Name = "Severity")]
		[Ragtime.Data.ColumnDeclaration(Name = "Severity", DataType = DataType.Int16)]
		public ErrorSeverity Severity
		{
			get
			{
				return ΞSeverity;
			}
			set
			{
				ΞSeverity = value;
			}
		}

		public static Field SeverityMetadata
			{ get { return Metadata.Fields.Get("Severity"); } }
		public String SeverityPresentation { get { return Presentation.Service.Get(Guid.Parse("06f73c38-547b-43e1-a0a7-9cbe10475903"), Severity, null); }}

		[Column(CanBeNull = false, DataType = DataType.Int16, Name = "TimeToLive")]
		[Ragtime.Data.ColumnDeclaration(Name = "TimeToLive", DataType = DataType.Int16)]
		public Lifetime TimeToLive
		{
			get
			{
				return ΞTimeToLive;
			}
			set
			{
				ΞTimeToLive = value;
			}
		}

		public static Field TimeToLiveMetadata
			{ get { return Metadata.Fields.Get("TimeToLive"); } }
		public String TimeToLivePresentation { get { return Presentation.Service.Get(Guid.Parse("47f0726c-d058-4636-8786-e5f966093b3f"), TimeToLive, null); }}

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "ContextId")]
		[Ragtime.Data.ColumnDeclaration(Name = "ContextId", DataType = DataType.Guid)]
		public Guid ContextId
		{
			get
			{
				return ΞContextId;
			}
			set
			{
				ΞContextId = value;
			}
		}

		public static Field ContextIdMetadata
			{ get { return Metadata.Fields.Get("ContextId"); } }

		[Column(CanBeNull = false, DataType = DataType.Guid, Name = "Ref", IsPrimaryKey = true, PrimaryKeyOrder = 1)]
		[Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
		public Guid Ref
		{
			get
			{
				return ΞRef;
			}
			set
			{
				ΞRef = value;
			}
		}

		public static Field RefMetadata
			{ get { return Metadata.Fields.Get("Ref"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "IP")]
		[Ragtime.Data.ColumnDeclaration(Name = "IP", DataType = DataType.NVarChar, Length = 40, Null = true)]
		public String IP
		{
			get
			{
				return ΞIP;
			}
			set
			{
				ΞIP = value;
			}
		}

		public static Field IPMetadata
			{ get { return Metadata.Fields.Get("IP"); } }

		[Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "Data")]
		[Ragtime.Data.ColumnDeclaration(Name = "Data", DataType = DataType.NVarChar, Length = 2147483647, Null = true)]
		public String Data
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
			{ get { return Metadata.Fields.Get("Data"); } }
		BitVector32 ΞHasValue = new BitVector32();

		bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}

		void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}
		#endregion

		public static ITable<Log> Table() { return Database.GetTable<Log>(); }
		public static ITable<T> Table<T>() where T : Log { return Database.GetTable<T>(); }
		public static ITable<Log> Table(bool withCalculatedFields) { return Database.GetTable<Log>(); }

		public static RuleSet GetRuleSet(object _entity)
		{ 
			return new RuleSet 
			{
			};
		}

		public static UnsecuredGuard Guard
			{ get { return new UnsecuredGuard(); } }

		#region Components


		[GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{
			public FieldGroupState GObject; public FieldGroupState GUser;
			[Newtonsoft.Json.JsonIgnore]
			public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState ObjectRef = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState ObjectPresentation = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState TypeRef = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState TypePresentation = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState UserName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState User = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState UserGroup = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Date = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState Description = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState LongDescription = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Op = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState Severity = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState TimeToLive = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState ContextId = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Ref = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState IP = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Data = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public RuleSet()
			{
				GObject = new FieldGroupState(ObjectRef, ObjectPresentation, TypeRef, TypePresentation);
				GUser = new FieldGroupState(UserName, User, UserGroup);
			}

			public void ForEach(Action<FieldState> action)
			{ if (action == null) return;
				action(ObjectRef); 
				action(ObjectPresentation); 
				action(TypeRef); 
				action(TypePresentation); 
				action(UserName); 
				action(User); 
				action(UserGroup); 
				action(Date); 
				action(Description); 
				action(LongDescription); 
				action(Op); 
				action(Severity); 
				action(TimeToLive); 
				action(ContextId); 
				action(Ref); 
				action(IP); 
				action(Data); 
			}

			public void ReadOnly()
			{ ForEach(a => a.ReadOnly = true); }

			public void TurnRecommendedIntoRequired()
			{ 
				ForEach(a => 
				{ 
					if (a.Recommended == true) 
						a.Required = true; 
				}); 
			}
		}
		#endregion

		#if SERVER

		public void Delete()
 		{
			var filter = new Filter { ObjectRef = ObjectRef, Ref = Ref };
			Delete(filter);
		}

		public class Filter 
		{
			public Guid? ObjectRef; public Guid[] ObjectRefSet; public Guid? Ref; public Guid[] RefSet; 
			public DateTimeOffset? Date; public DateTimeOffset[] DateSet; public Guid? UserRef; public Guid[] UserRefSet; 
			public String Op; public String[] OpSet; public Lifetime? TimeToLive; public Lifetime[] TimeToLiveSet; 
	}

		public static void Delete(Guid? objectRef = null, Guid? @ref = null, DateTimeOffset? date = null, Guid? userRef = null, string op = null, Lifetime? timeToLive = null)
		{
			Delete(new Filter { ObjectRef = objectRef, Ref = @ref, Date = date, UserRef = userRef, Op = op, TimeToLive = timeToLive });
		}

		public static void Delete(Filter filter)
		{
			using (var _transactionScope = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(filter);

				var _query = Records();
			
				if (filter.ObjectRef.HasValue)
					_query = _query.Where(_ => _.ObjectRef == filter.ObjectRef);
				if (filter.Ref.HasValue)
					_query = _query.Where(_ => _.Ref == filter.Ref);
				if (filter.Date.HasValue)
					_query = _query.Where(_ => _.Date == filter.Date);
				if (filter.UserRef.HasValue)
					_query = _query.Where(_ => _.UserRef == filter.UserRef);
				if (filter.Op != null)
					_query = _query.Where(_ => _.Op == filter.Op);
				if (filter.TimeToLive.HasValue)
					_query = _query.Where(_ => _.TimeToLive == filter.TimeToLive);

				if (filter.ObjectRefSet != null)
					_query = _query.Where(_ => filter.ObjectRefSet.Contains(_.ObjectRef));
				if (filter.RefSet != null)
					_query = _query.Where(_ => filter.RefSet.Contains(_.Ref));
				if (filter.DateSet != null)
					_query = _query.Where(_ => filter.DateSet.Contains(_.Date));
				if (filter.UserRefSet != null)
					_query = _query.Where(_ => filter.UserRefSet.Contains(_.UserRef));
				if (filter.OpSet != null)
					_query = _query.Where(_ => filter.OpSet.Contains(_.Op));
				if (filter.TimeToLiveSet != null)
					_query = _query.Where(_ => filter.TimeToLiveSet.Contains(_.TimeToLive));

				_query.Delete();

				AfterDelete.Delegate?.Invoke(filter);
					
				_transactionScope.Commit();
			}
		}

		[Init]
		static void Initialize()
		{
		}

		public static Event<WriteEventHandler<Log>>
			BeforeWrite = new Event<WriteEventHandler<Log>>();

		public static Event<WriteEventHandler<Log>>
			AfterWrite = new Event<WriteEventHandler<Log>>();

		public static Event<DeleteEventHandler<Filter>>
			BeforeDelete = new Event<DeleteEventHandler<Filter>>();

		public static Event<DeleteEventHandler<Filter>>
			AfterDelete = new Event<DeleteEventHandler<Filter>>();

		public Log()
		{
			DoConstruct();
		}

		void DoConstruct()
		{
			var offset = Context.Current != null ? Context.Current.Offset : TimeSpan.FromMinutes(0);
			Date = new DateTimeOffset(new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Unspecified) + offset, offset);
			Severity = ErrorSeverity.Info;
		}

		public static IQueryable<Log> Records()
		{
			return Table(true);
		}

		public static IQueryable<Log> PermittedRecords()
		{
			return Guard.Permitted(Records(), _ => _.LabelThumbprint);
		}

		public static Log Get(Guid objectRef, Guid @ref)
		{
			var _record = TryGet(objectRef, @ref);
			OperationError.ThrowIf(_record == null, "BD5C7A262C66.Log", "Log: record not found");
			return _record;
		}

		public static Log TryGet(Guid objectRef, Guid @ref)
		{
			return Records().Where(_ => _.ObjectRef == objectRef && _.Ref == @ref)
				.FirstOrDefault();
		}

		public void Write()
		{
			Write(new List<Log> { this }, rr => 
			{
				foreach (var _r in rr)
					Database.InsertOrReplace(_r);
			});
		}

		public static void Write(IEnumerable<Log> records)
		{
			Write(records, rr => Database.Merge(rr, 500));
		}

		static void Write(IEnumerable<Log> records, Action<IEnumerable<Log>> doWrite)
		{
			Complete(records);
			Validate(records);

			using (var _transaction = Database.Current.EnterTransaction())
			{
				BeforeWrite.Delegate?.Invoke(records);

				doWrite(records);

				AfterWrite.Delegate?.Invoke(records);

				_transaction.Commit();
			}
		}

		public static void Complete(IEnumerable<Log> records)
		{
			if (records != null)
			{
				DoComplete(records);
				ApplyRules(records);
			}
		}

		static void DoComplete(IEnumerable<Log> records)
		{
			foreach (var r in records)
				r.DoComplete();
		}

		public static void ApplyRules(IEnumerable<Log> records)
		{
			if (records != null)
			{
				foreach (var _record in records)
				{
					if (_record.ObjectPresentation != null && _record.ObjectPresentation.Length > 255)
						_record.ObjectPresentation = _record.ObjectPresentation.Substring(0, 255);
					if (_record.TypePresentation != null && _record.TypePresentation.Length > 255)
						_record.TypePresentation = _record.TypePresentation.Substring(0, 255);
					if (_record.UserName != null && _record.UserName.Length > 255)
						_record.UserName = _record.UserName.Substring(0, 255);
					if (_record.Description != null && _record.Description.Length > 4000)
						_record.Description = _record.Description.Substring(0, 4000);
					if (_record.LongDescription != null && _record.LongDescription.Length > 4000)
						_record.LongDescription = _record.LongDescription.Substring(0, 4000);

					_record.LabelThumbprint = Guard.CreateLabel(_record);
				}
			}
		}

		public static void Validate(IEnumerable<Log> records)
		{
			if (records != null)
			{
				foreach (var _record in records)
				{
					ApplicationError.ThrowIf(_record.ObjectPresentation != null && _record.ObjectPresentation.Length > 255, () => "Поле 'Объект' слишком длинное. ");
					ApplicationError.ThrowIf(_record.TypePresentation != null && _record.TypePresentation.Length > 255, () => "Поле 'Тип объекта' слишком длинное. ");
					ApplicationError.ThrowIf(_record.UserName != null && _record.UserName.Length > 255, () => "Поле 'Имя пользователя' слишком длинное. ");
					ApplicationError.ThrowIf(_record.Description != null && _record.Description.Length > 4000, () => "Поле 'Описание' слишком длинное. ");
					ApplicationError.ThrowIf(_record.LongDescription != null && _record.LongDescription.Length > 4000, () => "Поле 'Подробно' слишком длинное. ");
					ApplicationError.ThrowIf(_record.Op != null && _record.Op.Length > 100, () => "Поле 'Операция' слишком длинное. ");
					ApplicationError.ThrowIf(_record.IP != null && _record.IP.Length > 40, () => "Поле 'IP-адрес' слишком длинное. ");
				}
			}
		}

		[Periodical(60, 30)]
		public class ShortMaintainance : Maintainance
		{
			public ShortMaintainance()
			{
				Id = GetType().FullName;
			}

			public override string Title { get { return "Обслуживание лога (короткое)"; } }

			public async override Task<bool> BodyAsync()
			{
				await ClearHourly();
				return true;
			}
		}

		[Periodical(300, 300)]
		public class LongMaintainance : Maintainance
		{
			public LongMaintainance()
			{
				Id = GetType().FullName;
			}

			public override string Title { get { return "Обслуживание лога (длинное)"; } }

			public async override Task<bool> BodyAsync()
			{
				await ClearDaily();
				await ClearWeekly();
				await ClearMonthly();
				await ClearYearly();
				return true;
			}
		}

		public abstract class Maintainance : Job<bool>
		{
			static bool _Running;

			protected static async Task ClearHourly()
			{
				await DoClear(() => Log.Table()
						.Where(_ => _.TimeToLive == Lifetime.Hours)
						.Where(_ => _.Date <= DateTimeOffset.UtcNow.AddHours(-2)));
			}

			protected static async Task ClearDaily()
			{
				await DoClear(() => Log.Table()
						.Where(_ => _.TimeToLive == Lifetime.Days)
						.Where(_ => _.Date <= DateTimeOffset.UtcNow.AddDays(-4)));
			}

			protected static async Task ClearWeekly()
			{
				await DoClear(() => Log.Table()
						.Where(_ => _.TimeToLive == Lifetime.Weeks)
						.Where(_ => _.Date <= DateTimeOffset.UtcNow.AddDays(-14)));
			}

			protected static async Task ClearMonthly()
			{
				await DoClear(() => Log.Table()
						.Where(_ => _.TimeToLive == Lifetime.Months)
						.Where(_ => _.Date <= DateTimeOffset.UtcNow.AddDays(-60)));
			}

			protected static async Task ClearYearly()
			{
				await DoClear(() => Log.Table()
						.Where(_ => _.TimeToLive == Lifetime.Years)
						.Where(_ => _.Date <= DateTimeOffset.UtcNow.AddDays(-365 * 3)));
			}

			static async Task DoClear(Func<IQueryable<Log>> getQuery)
			{
				if (_Running) return;

				_Running = true;
				try
				{
					using (var _ = Database.Use("Main"))
					{
						// The batch of 500 is picked by key in a subquery: PostgreSQL has no DELETE ... LIMIT.
						var _batch = getQuery().Take(500).Select(_ => _.Ref);
						var _query = Log.Table().Where(_ => _batch.Contains(_.Ref));

						while (true)
						{
							if (_query.Count() == 0)
								break;

							_query.Delete();
							await Task.Delay(TimeSpan.FromSeconds(1));
						}
					}
				}
				finally
				{
					_Running = false;
				}
			}
		}

		[Service("Ragtime.Log")]
		internal class ΞDataServiceΞ 
		{
			[Method]
			public static void Query(Call call)
			{
				var _result = 
					DynamicFilterHelper.Where(PermittedRecords(), call.TryGetParam<DynamicFilter<Log>>("filter"))
						.ToArray();

				call.SetResult(_result, new SerializerSettings());
			}
		}

		[GeneratedCode("Ragtime", "0")]
		public static class LifetimeMetadata
		{
			public static Metadata.Enum Get() { return Cataloque.GetItem<Metadata.Enum>(Guid.Parse("47f0726c-d058-4636-8786-e5f966093b3f"), true); }

			public static EnumMember GetMember(int value) { return Get().Members.Get(value); }

			public static EnumMember GetMember(Lifetime value) { return Get().Members.Get((int)value); }
		}
		#endif

		[GeneratedCode("Ragtime", "0")]
		[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACoWRz07CQBDGX2Wz90KhUGrSQiLQaCIeNMF4XGH5E2lLKBi9iSZ6MSHBs+9AFBAtlFeYfRJfwWkxDcQmHCazO7vfb7+Z/fHWeuHW6pAb3nPbjm3QVEKmhNs1p962mwYd9BuSRgt5vWwPLHJcN2gmZ8q5tFqUSnJWkzKqokpaTlOlctY8UFX5QDlUTEpOmcXdLqtxg56xZr9tcUqKHea6Bj1xmptzXLYbfHN2Xmtxi1UjFzSvl5xaHsbiHmawFCMCc1jAJ6xgQTBNYA0LMQw2c/GIl1ZY8mCS0JOBLrRb4dYV7/09ZTo9jk2iC9bth2/AGGbiGYU+JVXWGeAlbD0Zo73krOduK1/BhylBP15gwIdvDA98Ih5w8bEFTMUDK47db+0Q39DLcMMRL0EmsAxKYiSecADvETEdT7zg/HofcIWgKQYWIpwSjyuxu320acj7ikiZeNKRM9id3X8UfsIES/5Wl9kQlgxo+V/mLcykpAIAAA==", true)]
		[MetadataLocation("Ragtime", "Ragtime.Log.Lifetime", "Ragtime.Log+Lifetime", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Log\\Lifetime.metadata")]
		[MetadataItem(typeof(Log.Lifetime), "47f0726c-d058-4636-8786-e5f966093b3f", "")]
		public enum Lifetime
		{
			Forever = 0,
			Years = 1,
			Months = 2,
			Weeks = 3,
			Days = 4,
			Hours = 5,
		}

	}
}
