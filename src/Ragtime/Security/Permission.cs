#nullable disable

using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using System.Runtime;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;
using Ragtime.Metadata;
using Ragtime.InfoReg;
using Ragtime.ViewModel;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Linq;
using LinqToDB.Mapping;

		namespace Ragtime.Security {

public class PermissionItem
{
	public Guid OwnerRef;
	public PermissionObject Object;
	public Guid ActionId;
	public bool Value;
}

public class PermissionObject
{
	public readonly string Name;
	public readonly string Param;

	public PermissionObject(string fullName)
	{
		// A bare name (guards name their object so) has an empty param.
		int nameLength = fullName.IndexOf('/') is var i && i >= 0 ? i : fullName.Length;
		OperationError.ThrowIf(nameLength <= 0, "B6092B2AE44A", () => "Bad name: " + fullName);
		this.Name = fullName.Substring(0, nameLength);
		this.Param = nameLength < fullName.Length ? fullName.Substring(nameLength + 1) : "";
	}

	public PermissionObject(string name, string param)
	{
		this.Name = name;
		this.Param = param ?? "";
	}

	public string FullName => this.Name + "/" + this.Param;
}

	[GeneratedCode("Ragtime", "0")]
	[Metadata.Metadata("H4sIAAAAAAAACo2S307bMBTGX8Xy1ZBIWzpKEykpghSmahJFLdstStPTzlP+oMTZVq66gcS0m94gwVusg1UrVA2vYD8Jr8BJmrYTZdIuEsfH9vf9Pp88Th707S+uQz5BEDLfM+hGrkAJeLbfZl7XoBHvKCrdrug1r+M3oEtqbYNulqtqUVVNZa9QLimb1a2ioqplTTF3izvqhqZtaa9NSg4sF8ITywaDNqwuZy7kmmBHAeO92aJBDyFwWZgYU9K0P4BrvV9w0Ipe9e2K+CluxFTERJ6JezEUf/CZJgUxIjiZiqG8ECMcx1iQ/WQHvkfy+6woB3o+kdGb3A+sLmTGGdDxHOj4b5I87s7qpMpCq+UAhuZBBOnaPgOnnenUP3sQNKBDyVHvBOdvItamBA0NKi7FRA4IQsfiNuWXX+W3lD7GSJOULyavGr4DOZQgmGAixuRdCEEyX1sxWzLWWx/B5nPTkAfYK7zBWcRck51itVgqLUum5e3CQeQ4Bu1YTggrjMMFJw6/5A+ku09o/4G9wrZjc+SqYfjVi7gWv5NTqDKW55gS3fA7ln2SLtylBjdJr16OzDksdFu+78x1r/6j+6niW+iRVDVcdmz9+W2uLyPgkXz2v1eeAIIl5ogiAwAA", true)]
	[MetadataLocation("Ragtime", "Ragtime.Security.Permission", "Ragtime.Security.Permission", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Security\Permission\Permission.metadata")]
	[MetadataItem(typeof(Permission), "47d8288c-e075-4d62-8879-cb2a8199693c", "")]
	[LinqToDB.Mapping.Table("Ragtime_Security_Permission", IsColumnAttributeRequired=true)]
	public class Permission: IItem, IAny
	{
		public static void BatchModify(Expression<Func<Permission, bool>> filter, Action<PermissionSet> modify)
		{
			Guid[] ownerRefs = Records().Where(filter)
				.Select(_ => _.OwnerRef)
				.Distinct()
				.ToArray();
			
			foreach(Guid ownerRef in ownerRefs)
			{
				PermissionSet _set = new PermissionSet(ownerRef);

				modify(_set);

				_set.Write();
			}
		}

		public PermissionItem ToItem()
		{
			return new PermissionItem
				{
					ActionId = ActionId,
					Object = new PermissionObject(PermissionObject),
					OwnerRef = OwnerRef,
					Value = Permitted,
				};
		}

		Tuple<Guid, string, Guid> TupleKey 
		{
			get
			{ 
				return Tuple.Create(OwnerRef, PermissionObject, ActionId);
			}
		}

		public static void CopyAllFrom(Guid fromRef, Guid toRef)
		{
			OperationError.ThrowIf(fromRef == Guid.Empty, "D38FC8F695E8", "Bad fromRef");
			OperationError.ThrowIf(toRef == Guid.Empty, "BE2A56ACD7D4", "Bad toRef");

			var q = Records()
				.Where(_ => _.OwnerRef.Equals(fromRef));

			PermissionSet _to = new PermissionSet(toRef);

			foreach(var _ in q)
			{
				_.OwnerRef = toRef;

				_to.Items.Add(_.ToItem());
			}

			_to.Write();
		}

		public static Ragtime.Metadata.InfoReg Metadata => Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Permission), true);
		public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

					[LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
					[ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
					public Guid OwnerRef { get; set; }

					public static Metadata.Field OwnerRefMetadata
						=> Metadata.Fields.Get(nameof(OwnerRef));
						
					[LinqToDB.Mapping.Column("PermissionObject", CanBeNull = false, DataType = LinqToDB.DataType.NVarChar, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
					[ColumnDeclaration(Name = "PermissionObject", DataType = LinqToDB.DataType.NVarChar, Length = 255)]
					public string PermissionObject { get; set; }

					public static Metadata.Field PermissionObjectMetadata
						=> Metadata.Fields.Get(nameof(PermissionObject));
						
					[LinqToDB.Mapping.Column("ActionId", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 2)]
					[ColumnDeclaration(Name = "ActionId", DataType = LinqToDB.DataType.Guid)]
					public Guid ActionId { get; set; }

					public static Metadata.Field ActionIdMetadata
						=> Metadata.Fields.Get(nameof(ActionId));
						
					[LinqToDB.Mapping.Column("Permitted", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
					[ColumnDeclaration(Name = "Permitted", DataType = LinqToDB.DataType.Boolean)]
					public bool Permitted { get; set; }

					public static Metadata.Field PermittedMetadata
						=> Metadata.Fields.Get(nameof(Permitted));
						
					public static ITable<Permission> Table() => Database.GetTable<Permission>();

					public static ITable<T> Table<T>() where T: Permission => Database.GetTable<T>();
					public static ITable<Permission> Table(bool withCalculatedFields) => Database.GetTable<Permission>();
					public static RuleSet GetRuleSet(object _entity) 
					{
						return new RuleSet();
					}

					public static UnsecuredGuard Guard => new UnsecuredGuard();
		public static IQueryable<Permission> Records() =>  Table(withCalculatedFields: true);
		public static IQueryable<Permission> PermittedRecords() => Records();

		public static Permission Get(Guid ownerRef,string permissionObject,Guid actionId)
		{
			Permission _ = TryGet(ownerRef,permissionObject,actionId);

			OperationError.ThrowIf(_ == null, "BD5C7A262C66.Permission", "Permission: record not found");

			return _;
		}

		public static Permission TryGet(Guid ownerRef,string permissionObject,Guid actionId) => 
			Records()
				.Where(_ => _.OwnerRef == ownerRef && _.PermissionObject == permissionObject && _.ActionId == actionId)
				.FirstOrDefault();

		public void Write() => Write(new List<Permission> { this }, rr => 
		{ 
			foreach(var r in rr) Database.InsertOrReplace(r); 
		});

		public static void Write(IEnumerable<Permission> records) => Write(records, rr => Database.Merge(rr, 500));

		static void Write(IEnumerable<Permission> records, Action<IEnumerable<Permission>> doWrite)
		{
			Complete(records);
			Validate(records);

			using(TransactionScope tr = Database.Current.EnterTransaction())
			{
				BeforeWrite.Delegate?.Invoke(records);

				doWrite(records);

				AfterWrite.Delegate?.Invoke(records);

				tr.Commit();
			}
		}

		public static void Complete(IEnumerable<Permission> records)
		{
			if(records != null)
			{
				ApplyRules(records);
			}
		}

		public static void ApplyRules(IEnumerable<Permission> records)
		{
			if(records != null)
			{
				foreach(Permission r in records)
				{
				}
			}
		}

		public static void Validate(IEnumerable<Permission> records)
		{
			if(records != null)
			{
				foreach(Permission r in records)
				{
					ApplicationError.ThrowIf(r.PermissionObject != null && r.PermissionObject.Length > 255, () => $"Поле 'Для какого объекта установлено' слишком длинное. " );
				}
			}
		}

		public void Delete()
		{
			Filter _ = new Filter { 
				OwnerRef = OwnerRef,
				PermissionObject = PermissionObject,
				ActionId = ActionId,
			};

			Delete(_);
		}

		public static void Delete(
			Guid? ownerRef = null ,
			string permissionObject = null ,
			Guid? actionId = null 
		) => Delete(new Filter
		{
			OwnerRef = ownerRef,
			PermissionObject = permissionObject,
			ActionId = actionId,
		});

		public static void Delete(Filter filter)
		{
			using(TransactionScope tr = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(filter);

					IQueryable<Permission> q = Records();

					if(filter.OwnerRef != null) q = q.Where(_ => _.OwnerRef == filter.OwnerRef);
					if(filter.PermissionObject != null) q = q.Where(_ => _.PermissionObject == filter.PermissionObject);
					if(filter.ActionId != null) q = q.Where(_ => _.ActionId == filter.ActionId);

					if(filter.OwnerRefSet != null) q = q.Where(_ => filter.OwnerRefSet.Contains(_.OwnerRef));
					if(filter.PermissionObjectSet != null) q = q.Where(_ => filter.PermissionObjectSet.Contains(_.PermissionObject));
					if(filter.ActionIdSet != null) q = q.Where(_ => filter.ActionIdSet.Contains(_.ActionId));
					q.Delete();

				AfterDelete.Delegate?.Invoke(filter);

				tr.Commit();
			}
		}

			[Init]
			static void Initialize()
			{}

		public static Event<WriteEventHandler<Permission>> BeforeWrite = new Event<WriteEventHandler<Permission>>();
		public static Event<WriteEventHandler<Permission>> AfterWrite = new Event<WriteEventHandler<Permission>>();
		public static Event<DeleteEventHandler<Filter>> BeforeDelete = new Event<DeleteEventHandler<Filter>>();
		public static Event<DeleteEventHandler<Filter>> AfterDelete = new Event<DeleteEventHandler<Filter>>();

			[GeneratedCode("Ragtime", "0")]
			public class RuleSet: IRuleSet
			{
				public FieldState OwnerRef = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public FieldState PermissionObject = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public FieldState ActionId = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public FieldState Permitted = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

				public void ForEach(Action<FieldState> action)
				{
					if(action == null) return;

					action(OwnerRef);
					action(PermissionObject);
					action(ActionId);
					action(Permitted);
				}

				public void ReadOnly() => ForEach(_ => _.ReadOnly = true);

				public void TurnRecommendedIntoRequired() => ForEach(_ => 
				{
					if(_.Recommended == true) _.Required = true;
				});
			}

			public class Filter
			{
				public Guid? OwnerRef;
				public Guid[] OwnerRefSet;
				public string PermissionObject;
				public string[] PermissionObjectSet;
				public Guid? ActionId;
				public Guid[] ActionIdSet;
			}

			[Ragtime.DataService.Service("Ragtime.Security.Permission")]
		    internal class ΞDataServiceΞ
			{
				[Ragtime.DataService.Method]
				public static void Query(Call call)
				{
					var r = Permission.PermittedRecords().Where(
						call.TryGetParam<DynamicFilter<Permission>>("filter")).ToArray();
					
					call.SetResult(r, 
						new SerializerSettings(typeNameHandling: Newtonsoft.Json.TypeNameHandling.Objects));
				}
			}
	}

	}

#nullable restore
