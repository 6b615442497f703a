using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.Linq.Expressions;

namespace Ragtime.RefObject
{

	using Client;
	using Ragtime.Data;
	using Runtime;
	using DataService;
	using Metadata;
	using Security;
	using ViewModel;

	[GeneratedCode("Ragtime", "0")]
	[Metadata.MetadataAttribute(@"H4sIAAAAAAAACo1Vy1IaURD9leusMwgqhVYxWCpgqFSZKohuU+PMhUxqmKHmkUhWEa08SqMbF9nl8QUEJagI/ELPl+QX0n25ooKKK+a++pw+fbr51x2kl3eqNnvHPd9yHU1JxOIK447hmpZT0ZQwKKuLynImXXDKbpFXWMHUlPm1ZHJuLpFU4/OreXVhcWlFXc0nEmoqlcou5Jdyi4l8SmEbepX7Nd3gmlLUK4FV5bEiL7/cfsuNYHiqKRthlXt64Hq5nYA7xEBhJeMNr+pbI0JKJp11jQz8hGa0G32B8+gjtKEH59Bm0Iv24ArauNWMGtCn3/QsXU+XMKpe4RJIMnh9H+BsJj2jqmxmhsEJdKNjBh2M9hWBGtEBi75RYDiFPhPAp7i/iyeIxGCAP+dEAIkcI40GHh2zSZD1UPfMZ8P7fXqO0WCAYS8pSh968ghalMutUAK7Gx3iRXzRYoavRvvQhAvoYvpIWVUxVW6EnhXUWdby9W2bY4kCL+Qis7zFbXNc7YKpsFf1Gm6thxZ+b1qx55Zpcuf6ISqoKfAdzkRmDUx5H/O8vBb5Xt0VVgxt7scK5Vy1FtQ1Jed5rjdBgnCfiP8bMQdPDFtwrMDS7S3dpvfD4JYTiNhrei0QXoIfgnKLFEfin1FI0raHa/RSR25Kc01ArNi2+77IQ38EsO269gQCFlFKgnEZuUVUmoA6osKoWHSIEuJCSng/1KbPPSyZPwXtTmAkj2uEvJT9cQNC9m1Ch0yMXUR1PZjAXXOdwHJCLqEfQxZ2PSN8+DtK6ZYrPmHmR+jtqDF0+kM0h601XY1sWHuEzgki/0Eq0qTUt9OzzeJEEO05ktgPPBx7Y7F/iW4XvYot3LoVGROa8M0Fo6SkA/q4xNahzysaXNFedCQ7+27GpeG0ipWsD0gjGcchPEY273pVHf38NKI3qKQ2jUyhPDGkqTIcYHSTtmUJaAK14UyMpyZu44SR96dyfbBFX/A6E1n4Y+MHz2blf0rmP3mw+dOGBgAA", true)]
	[MetadataLocationAttribute(@"Ragtime", @"Ragtime.RefObject.NumeratorExtension", @"Ragtime.RefObject.NumeratorExtension", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\RefObject\Numerator\NumeratorExtension.metadata")]
	[MetadataItemAttribute(typeof(NumeratorExtension), @"3c552215-03bf-489a-bf11-777d4f9e81f7", "")]
	[LinqToDB.Mapping.TableAttribute(Name = @"Ragtime_NumeratorExtension", IsColumnAttributeRequired = true)]
	public class NumeratorExtension: Ragtime.InfoReg.IItem
			, IAny
	{

		#region Fields
		
				Guid ΞNumeratorId; 
				
				Guid ΞTypeId; 
				
				int ΞInitialValue; 
				
				bool ΞAllowReuse; 
				
				bool ΞAllowUserNums; 
				
				bool ΞContinueUserNum; 
				
				bool ΞAllowDup; 
				
				string ΞDimensions; 
				
				string ΞFormat; 
		#endregion


		#region Event handlers

		static void DoAfterDelete(Filter filter)
		{
			if (filter != null && filter.NumeratorId.HasValue)
				Numerator.ClearExtensionCache(filter.NumeratorId.Value);
		}

		static void DoAfterWrite(IEnumerable<NumeratorExtension> records)
		{
			if (records != null)
			{
				foreach (var r in records)
					Numerator.ClearExtensionCache(r.NumeratorId);
			}
		}

		#endregion


		#region Static Methods

		[Ragtime.Client.Ui]
		public static void Remove(Guid numeratorId)
		{
			new NumeratorGuard().CheckPermission(new Ragtime.Security.UpdateAction());
			var ne = Records().Where(_ => _.NumeratorId == numeratorId).FirstOrDefault();
			if (ne != null)
				ne.Delete();
		}

		[Ragtime.Client.Ui]
		public static NumeratorExtension GetNumeratorExtension(Guid numeratorId)
		{
			new NumeratorGuard().CheckPermission(new Ragtime.Security.ViewAction());
			var res =  Records().Where(_ => _.NumeratorId == numeratorId).FirstOrDefault();
			if (res == null)
				res = new NumeratorExtension();
			return res;
		}

		[Ragtime.Client.Ui]
		public static void SetNumeratorExtension(NumeratorExtension value)
		{
			new NumeratorGuard().CheckPermission(new Ragtime.Security.UpdateAction());
			value.Write();
		}

		#endregion


		#region Metadata

		public static Metadata.InfoReg Metadata
		{
			get { return Cataloque.GetItem<Metadata.InfoReg>(typeof(NumeratorExtension), true); }
		}

		public Metadata.InfoReg GetMetadata() { return Metadata; }
		#endregion


		#region Properties

		
		[LinqToDB.Mapping.Column(Name = @"NumeratorId", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[Ragtime.Data.ColumnDeclaration( Name = "NumeratorId", DataType = LinqToDB.DataType.Guid )]
		public Guid NumeratorId { 
			get { return ΞNumeratorId; } 
			set { ΞNumeratorId = value; }
		}
		public static Metadata.Field NumeratorIdMetadata
			{ get { return Metadata.Fields.Get("NumeratorId"); } }

		
		[LinqToDB.Mapping.Column(Name = @"TypeId", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration( Name = "TypeId", DataType = LinqToDB.DataType.Guid )]
		public Guid TypeId { 
			get { return ΞTypeId; } 
			set { ΞTypeId = value; }
		}
		public static Metadata.Field TypeIdMetadata
			{ get { return Metadata.Fields.Get("TypeId"); } }

		
		[LinqToDB.Mapping.Column(Name = @"InitialValue", CanBeNull = false, DataType = LinqToDB.DataType.Int32)]
		[Ragtime.Data.ColumnDeclaration( Name = "InitialValue", DataType = LinqToDB.DataType.Int32 )]
		public int InitialValue { 
			get { return ΞInitialValue; } 
			set { ΞInitialValue = value; }
		}
		public static Metadata.Field InitialValueMetadata
			{ get { return Metadata.Fields.Get("InitialValue"); } }

		
		[LinqToDB.Mapping.Column(Name = @"AllowReuse", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration( Name = "AllowReuse", DataType = LinqToDB.DataType.Boolean )]
		public bool AllowReuse { 
			get { return ΞAllowReuse; } 
			set { ΞAllowReuse = value; }
		}
		public static Metadata.Field AllowReuseMetadata
			{ get { return Metadata.Fields.Get("AllowReuse"); } }

		
		[LinqToDB.Mapping.Column(Name = @"AllowUserNums", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration( Name = "AllowUserNums", DataType = LinqToDB.DataType.Boolean )]
		public bool AllowUserNums { 
			get { return ΞAllowUserNums; } 
			set { ΞAllowUserNums = value; }
		}
		public static Metadata.Field AllowUserNumsMetadata
			{ get { return Metadata.Fields.Get("AllowUserNums"); } }

		
		[LinqToDB.Mapping.Column(Name = @"ContinueUserNum", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration( Name = "ContinueUserNum", DataType = LinqToDB.DataType.Boolean )]
		public bool ContinueUserNum { 
			get { return ΞContinueUserNum; } 
			set { ΞContinueUserNum = value; }
		}
		public static Metadata.Field ContinueUserNumMetadata
			{ get { return Metadata.Fields.Get("ContinueUserNum"); } }

		
		[LinqToDB.Mapping.Column(Name = @"AllowDup", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration( Name = "AllowDup", DataType = LinqToDB.DataType.Boolean )]
		public bool AllowDup { 
			get { return ΞAllowDup; } 
			set { ΞAllowDup = value; }
		}
		public static Metadata.Field AllowDupMetadata
			{ get { return Metadata.Fields.Get("AllowDup"); } }

		
		[LinqToDB.Mapping.Column(Name = @"Dimensions", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration( Name = "Dimensions", DataType = LinqToDB.DataType.NVarChar, Length = 500, Null = true )]
		public string Dimensions { 
			get { return ΞDimensions; } 
			set { ΞDimensions = value; }
		}
		public static Metadata.Field DimensionsMetadata
			{ get { return Metadata.Fields.Get("Dimensions"); } }

		
		[LinqToDB.Mapping.Column(Name = @"Format", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration( Name = "Format", DataType = LinqToDB.DataType.NVarChar, Length = 500, Null = true )]
		public string Format { 
			get { return ΞFormat; } 
			set { ΞFormat = value; }
		}
		public static Metadata.Field FormatMetadata
			{ get { return Metadata.Fields.Get("Format"); } }

		#endregion


		#region Table

		public static LinqToDB.ITable<NumeratorExtension> Table() => Database.GetTable<NumeratorExtension>();

		public static LinqToDB.ITable<T> Table<T>() where T : NumeratorExtension => Database.GetTable<T>();

		public static LinqToDB.ITable<NumeratorExtension> Table(bool withCalculatedFields) => Database.GetTable<NumeratorExtension>();

		#endregion


		#region GetRuleSet

		public static RuleSet GetRuleSet(object _entity)
		{
			return new RuleSet
			{
			};
		}

		

		[GeneratedCode("Ragtime", "0")]
		public class RuleSet: Ragtime.ViewModel.IRuleSet
		{
			public RuleSet()
			{
			}

			public FieldState NumeratorId = new FieldState
			{
				ReadOnly = false,
				Hidden = true, 
				Required = true, 
				Recommended = true, 
				Disabled = false
			};

			public FieldState TypeId = new FieldState
			{
				ReadOnly = false,
				Hidden = true, 
				Required = true, 
				Recommended = true, 
				Disabled = false
			};

			public FieldState InitialValue = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState AllowReuse = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState AllowUserNums = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState ContinueUserNum = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState AllowDup = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState Dimensions = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = false, 
				Recommended = false, 
				Disabled = false
			};

			public FieldState Format = new FieldState
			{
				ReadOnly = false,
				Hidden = false, 
				Required = true, 
				Recommended = true, 
				Disabled = false
			};


			public void ForEach(Action<FieldState> action)
			{
				if (action == null)
					return;

				action(NumeratorId);
				action(TypeId);
				action(InitialValue);
				action(AllowReuse);
				action(AllowUserNums);
				action(ContinueUserNum);
				action(AllowDup);
				action(Dimensions);
				action(Format);
			}

			public void ReadOnly() { ForEach(a => a.ReadOnly = true); }

			public void TurnRecommendedIntoRequired() { ForEach(delegate(FieldState a) { if (a.Recommended == true) a.Required = true; }); }
		}

		#endregion


		#region Guard

		public static UnsecuredGuard Guard
		{
			get { return new UnsecuredGuard(); }
		}

		#endregion


		#region Constructors

		public NumeratorExtension()
		{
		}

		#endregion


		#region Get/Write/Delete methods
		
		public static IQueryable<NumeratorExtension> Records() => Table(true);

		public static IQueryable<NumeratorExtension> PermittedRecords() => Records();

		public static NumeratorExtension Get(Guid numeratorId) {
			var res = TryGet(numeratorId);
			OperationError.ThrowIf(res == null, "BD5C7A262C66.NumeratorExtension", "NumeratorExtension: record not found");
			return res;
		}

		public static NumeratorExtension TryGet(Guid numeratorId) => Records().Where((_) => _.NumeratorId == numeratorId).FirstOrDefault();

		public void Write() => Write(
			new List<NumeratorExtension> { this }, 
			rr => {
				foreach (var r in rr)
				{
					Database.InsertOrReplace(r);
				}
			}
		);

		public static void Write(IEnumerable<NumeratorExtension> records) => Write(records, rr => Database.Merge(rr, 500));

		static void Write(IEnumerable<NumeratorExtension> records, Action<IEnumerable<NumeratorExtension>> doWrite)
		{
			Complete(records);
			Validate(records);
			using (var transaction = Database.Current.EnterTransaction())
			{
				var beforeWriteHandler = BeforeWrite.Delegate;
				if (beforeWriteHandler != null)
					beforeWriteHandler(records);

				doWrite(records);

				var afterWriteHandler = AfterWrite.Delegate;
				if (afterWriteHandler != null)
					afterWriteHandler(records);

				transaction.Commit();
			}
		}

		public static void Complete(IEnumerable<NumeratorExtension> records) {
			if (records != null)
			{
				ApplyRules(records);
			}
		}

		public static void ApplyRules(IEnumerable<NumeratorExtension> records) {
			if(records != null)
			{
				foreach (var r in records)
				{
				}
			}
		}

		public static void Validate(IEnumerable<NumeratorExtension> records) {
			if(records != null)
			{
				foreach (var r in records)
				{
					ApplicationError.ThrowIf(r.Dimensions != null && r.Dimensions.Length > 500
						, () => $"Поле 'Строка, в разрезе значений которой формируются номера'" + $" слишком длинное. ");
					ApplicationError.ThrowIf(r.Format != null && r.Format.Length > 500
						, () => $"Поле 'Строка форматирования строкового представления номера'" + $" слишком длинное. ");
				}
			}
		}
		public void Delete()
		{
			var filter = new Filter {
				NumeratorId = NumeratorId
			};
			Delete(filter);
		}

		public static void Delete(
			Guid? numeratorId = default
		)
		{
			Delete(new Filter {
				NumeratorId = numeratorId
			});
		}

		public static void Delete(Filter filter) {
			using(var transaction = Database.Current.EnterTransaction())
			{
				var beforeDeleteHandler = BeforeDelete.Delegate;
				if (beforeDeleteHandler != null)
					beforeDeleteHandler(filter);

				var res = Records();
				if (filter.NumeratorId.HasValue)
					res = res.Where(_ => _.NumeratorId == filter.NumeratorId);
				if(filter.NumeratorIdSet != null)
					res = res.Where(_ =>  filter.NumeratorIdSet.Contains(_.NumeratorId));
				LinqToDB.LinqExtensions.Delete(res);

				var afterDeleteHandler = AfterDelete.Delegate;
				if (afterDeleteHandler != null)
					afterDeleteHandler(filter);

				transaction.Commit();
			}
		}
		#endregion


		#region Event members

		[Init]
		static void Initialize()
		{
			DoInitializeDatabase();
		}

		static void DoInitializeDatabase()
		{
			AfterWrite += DoAfterWrite;
			AfterDelete += DoAfterDelete;
		}

		public static Event<Ragtime.InfoReg.WriteEventHandler<NumeratorExtension>> BeforeWrite = new Event<Ragtime.InfoReg.WriteEventHandler<NumeratorExtension>>();
		public static Event<Ragtime.InfoReg.WriteEventHandler<NumeratorExtension>> AfterWrite = new Event<Ragtime.InfoReg.WriteEventHandler<NumeratorExtension>>();
		public static Event<Ragtime.InfoReg.DeleteEventHandler<Filter>> BeforeDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Filter>>();
		public static Event<Ragtime.InfoReg.DeleteEventHandler<Filter>> AfterDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Filter>>();
		#endregion


		#region Filter

		public class Filter
		{
			public Filter() { }

			public Guid? NumeratorId;
			public Guid[] NumeratorIdSet;
		}

		#endregion


		#region Service methods

		[Service(@"Ragtime.RefObject.NumeratorExtension")]
		internal class ΞDataServiceΞ {
			[Method]
			public static void Query(Call call)
			{
				new NumeratorGuard().CheckPermission(new Ragtime.Security.ViewAction());
				var result = NumeratorExtension.PermittedRecords()
					.Where(call.TryGetParam<DynamicFilter<NumeratorExtension>>("filter"))
					.ToArray();

				call.SetResult(result, new Serialization.SerializerSettings());
			}
		}

		#endregion
	}

	public class NumeratorGuard: Guard<IAny>

	{
		public NumeratorGuard()
		{
		}

		private readonly string PermissionName = @"NumeratorExtension";
		private static Guid ID = new Guid(@"142A01CB-6620-40C4-A581-4EC2C66FCF46");

		public override Guid Id => ID;

		protected  override bool CalculatePermission(Principal principal, IAny @object, IAction action)
		{
			if (action.Id != ViewAction.ID && action.Id != UpdateAction.ID)
				action = new UpdateAction();
			return principal.GetExplicitPermission(new PermissionObject(PermissionName, ""), action) == true;
		}

		public override IEnumerable<PermissionObject2> GetObjects() {
			yield return new PermissionObject2(PermissionName, "")
			{
				Caption = "Настройка нумераторов",
				Description = "Разрешения для настройки нумераторов",
				Folders = new[] { "Система" },
				Actions = new IAction[] { new ViewAction(), new UpdateAction() }
			};
		}

		public override bool UsesPermissionObject(PermissionObject po, Guid actionId)
		{
			return po.Name.Contains(PermissionName);
		}

		public override bool ShouldRecalculate(PermissionObject po, Guid actionId, IAny entity)
		{
			return UsesPermissionObject(po, actionId);
		}
	}

}
