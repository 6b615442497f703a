using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.ViewModel;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Presentation;
using L4p = LinqToDB.LinqExtensions;
using L4d = LinqToDB.DataExtensions;
using Dev = Ragtime.Dev;


namespace Ragtime.Mailing
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata.MetadataLocation(unit : "Ragtime.Mailing", clrName : "Ragtime.Mailing.RoleConfig", fullName : "Ragtime.Mailing.RoleConfig", sourcePath : @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.Mailing\Src\RoleConfig.metadata")]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(RoleConfig), "0073c71c-51b9-423b-b924-43cc8a772377", "")]
	[LinqToDB.Mapping.Table("Ragtime_Mailing_RoleConfig", IsColumnAttributeRequired = true)]
	[Ragtime.RefObject.TraitAttribute(typeof(Role))]
	[MetadataAttribute("H4sIAAAAAAAACl2RwU7CQBCGX2Wz91KgmEKyLZEaEw+iEYxHspalbrJ0SSkiN8GDBw8+AfHotYGQoCi8wu6T+AruthDB7Glmvvln5t+f1QZVH7oM3JOoT3nowEIuDwEJfd6mYeDAQdwxyrDqomaEaQzO2g7M523LswuecVSoVYxS0aoZtUqxZJQszysf23bRsm0I6rhL+j3sEwde4SCmXZI7x5Qp0aym0pwRj4cdGkAXXQxDEjVHPeLu6AbxBxGNRznNIfMPQCfcd8VUJHIsJ/JRrMWH+BRLIDZiLZ/lRCVmOglUTTNj+SJWGfEtEiCf0p6ZChYaWaviEplaFF1T4OFenBoh3vbkEvn6Xy6BO/aSDSLMDjsUlKofLACB6aJGzCMckJ0J2bWtrTetPVM0fEoJa2/Rmzsc9+tkCIHaVU1715P0Tdm9cx3MlAvpTXM9W3ypt4BA2+bAW85ZKmqmf+n+AqxvNG78AQAA", true)]
	public partial class RoleConfig : ITrait, Ragtime.RefObject.IReferencable
	{
		Guid Ragtime.RefObject.IReferencable.TypeId
		{
			get { return Guid.Parse("0073c71c-51b9-423b-b924-43cc8a772377"); }
		}

		Guid ITrait.TypeId
		{
			get { return Guid.Parse("0073c71c-51b9-423b-b924-43cc8a772377"); }
		}

		object ITrait.Owner
		{
			get { return Owner; }
			set { Owner = (Role)value; }
		}

		IRuleSet ITrait.GetRuleSet() => GetRuleSet(this);

		[Runtime.Init]
		private static void Initialize()
		{
			Traits.SetQueryTraitHandle(typeof(Role), typeof(RoleConfig), new Func<IRefObject, ITrait>(owner => new RoleConfig()));
		}

		public static Ragtime.Metadata.Trait Metadata
		{
			get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Trait>(typeof(RoleConfig), true); }
		}

		public Ragtime.Metadata.Trait GetMetadata() => Metadata;
		
		private Guid ΞOwnerRef;
		[LinqToDB.Mapping.Column(Name = "OwnerRef", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false)]
		[Ragtime.Data.ColumnDeclaration(Name="OwnerRef", DataType=DataType.Guid)]
		public Guid OwnerRef
		{
			get { return ΞOwnerRef; }
			set { ΞOwnerRef = value; DoAfterChangeOwnerRef(value); }
		}

		private void DoAfterChangeOwnerRef(Guid value)
		{
			LinkTableParts( false );
		}

		public static Metadata.Field OwnerRefMetadata
		{
			get { return Metadata.Fields.Get("OwnerRef"); }
		}

		private Ragtime.Security.Role ΞOwner;
		[LinqToDB.Mapping.Association(ThisKey = "OwnerRef", OtherKey="Ref")]
		public Ragtime.Security.Role Owner
		{
			get
			{
				return CodeHelper.GetCached(OwnerRef, ref ΞOwner);
			}
			set
			{
				CodeHelper.SetCached(ref ΞOwner, value, a => { OwnerRef = a; });
			}
		}

		public string OwnerPresentation
		{
			get
			{
				return Ragtime.Presentation.Service.Get(Guid.Parse("2867dba4-923e-4538-a571-952676418c96"), OwnerRef, null);
			}
		}

		private bool ΞWhatsNew;
		[LinqToDB.Mapping.Column(Name = "WhatsNew", DataType = DataType.Boolean, CanBeNull = false)]
		[Ragtime.Data.ColumnDeclaration(Name="WhatsNew", DataType=DataType.Boolean)]
		public bool WhatsNew
		{
			get { return ΞWhatsNew; }
			set { ΞWhatsNew = value; }
		}

		public static Metadata.Field WhatsNewMetadata
		{
			get { return Metadata.Fields.Get("WhatsNew"); }
		}

		public static ITable<RoleConfig> Table()
		{
			return Database.GetTable<RoleConfig>();
		}
		
		public static ITable<T> Table<T>() where T : RoleConfig
		{
			return Database.GetTable<T>();
		}

		public static ITable<RoleConfig> Table(bool withCalculatedFields)
		{
			return Database.GetTable<RoleConfig>();
		}
		
		public class Diff
		{
			public EntityDiff Get(RoleConfig a, RoleConfig b)
			{
				CompareRoleConfig(a, b);
				return Result.Build();
			}
			
			private bool CompareRoleConfig(RoleConfig a, RoleConfig b)
			{
				var result = false;
				if(ReferenceEquals(a, b)) return result;
				var missing = a == null || b == null;
				result |= Result.Set(RoleConfig.Metadata.Fields.GetGetter("OwnerRef"), missing || a.OwnerRef != b.OwnerRef);
				result |= Result.Set(RoleConfig.Metadata.Fields.GetGetter("WhatsNew"), missing || a.WhatsNew != b.WhatsNew);
				return result;
			}
			
			private bool CompareRoleConfig(IReadOnlyList<RoleConfig> a, IReadOnlyList<RoleConfig> b)
			{
				var result = false;
				if(ReferenceEquals(a, b)) result = false;
				else if(a == null || b == null) result = true;
				else if(a.Count != b.Count) result = true;
				else
				{
					for(var index = 0; index < a.Count; index++)
					if(CompareRoleConfig(a[index], b[index]))
					{
						result = true;
						break;
					}
				}
				return Result.Set(RoleConfig.Metadata, result);
			}
			
			private EntityDiff.Builder Result = new EntityDiff.Builder();
		}
		
		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as RoleConfig;
			var result = new RuleSet();
			if(entity != null)
			if(entity.Owner?.Killed == true) result.ReadOnly();
			return result;
		}
		
		[ExpressionMethod("ΞRefExpression"), NotColumn]
		public Guid Ref
		{
			get { return OwnerRef; }
			set { OwnerRef = value; }
		}

		private static Expression<Func<RoleConfig, Guid>> ΞRefExpression()
		{
			return @_ => @_.OwnerRef;
		}
		
		[ExpressionMethod("ΞFamilyRefExpression"), NotColumn]
		public Guid FamilyRef
		{
			get { return Owner.FamilyRef; }
			set { Owner.FamilyRef = value; }
		}

		private static Expression<Func<RoleConfig, Guid>> ΞFamilyRefExpression()
		{
			return @_ => @_.Owner.FamilyRef;
		}
		
		[ExpressionMethod("ΞHiddenExpression")]
		public bool Hidden
		{
			get { return Owner.Hidden; }
			set { Owner.Hidden = value; }
		}

		private static Expression<Func<RoleConfig, bool>> ΞHiddenExpression()
		{
			return @_ => @_.Owner.Hidden;
		}
		
		[ExpressionMethod("ΞKilledExpression")]
		public bool Killed
		{
			get { return Owner.Killed; }
			set { Owner.Killed = value; }
		}

		private static Expression<Func<RoleConfig, bool>> ΞKilledExpression()
		{
			return @_ => @_.Owner.Killed;
		}
		
		[ExpressionMethod("ΞPresentationExpression"), NotColumn]
		public string Presentation
		{
			get { return Owner.Presentation; }
			set { Owner.Presentation = value; }
		}

		private static Expression<Func<RoleConfig, string>> ΞPresentationExpression()
		{
			return @_ => @_.Owner.Presentation;
		}
		
		public static IQueryable<RoleConfig> Records(bool withKilled, bool withHidden)
		{
			IQueryable<RoleConfig> result = Table(true);
			if(!withKilled) result = result.Where(@_ => !@_.Owner.Killed);
			if(!withHidden) result = result.Where(@_ => !@_.Owner.Hidden);
			return result;
		}

		public static IQueryable<RoleConfig> Records()
		{
			return Records(false, false);
		}

		public static IQueryable<RoleConfig> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}

		public static RoleConfig Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			
			OperationError.ThrowIf(result == null, "963937D47FCB.RoleConfig", string.Format("RoleConfig не найден.Ref={0}", @ref));
			
			return result;
		}

		public static RoleConfig TryGet(Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).Where(@_ => @_.OwnerRef == @ref).FirstOrDefault();
			if(result != null && withTableParts)
			{
				result.LoadTableParts();
			}
			return result;
		}

		public void MakeNew(Guid sourceRef)
		{
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}

		public static Event<NewEventHandler<Guid, RoleConfig>> OnMakeNew = new Event<NewEventHandler<Guid, RoleConfig>>();

		void ITrait.MakeNew(object owner, Guid sourceRef)
		{
			Owner = (Role)owner;
			MakeNew(sourceRef);
		}

		public void Complete()
		{
			OnComplete?.Invoke(this);
			ApplyRules();
		}

		public static EntityEventHandler<RoleConfig> OnComplete;

		void ITrait.Complete(object owner)
		{
			Owner = (Role)owner;
			Complete();
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			Action<IEnumerable<string>> addResult = value => { foreach(var item in value) result.Add(item); };
			OnCalculate?.Invoke(this, sources, addResult);
			return result;
		}

		public static CalculationEventHandler<RoleConfig> OnCalculate;

		IEnumerable<string> ITrait.Calculate(object owner, IEnumerable<string> sources)
		{
			Owner = (Role)owner;
			return Calculate(sources);
		}

		public void Validate()
		{
			RoleConfig old = null;
			Func<RoleConfig> getOld = () =>
			{
				if(ReferenceEquals(old, null) && OwnerRef != Guid.Empty)
				using(Database.UseMarsClone()) old = TryGet(OwnerRef, false);
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if(ReferenceEquals(diff, null)) diff = new Diff().Get(getOld(), this);
				return diff;
			};
			
			var ruleSet = GetRuleSet(this);
			var location = "Документ" + ((Owner?.Presentation == null) ? "" : ".\n("+Owner?.Presentation+")");
			ApplicationError.ThrowIf(ruleSet.Owner.Required == true && NullOrEmpty.IsNullOrEmpty(OwnerRef), () => "Поле 'Объект-владелец': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.WhatsNew.Required == true && NullOrEmpty.IsNullOrEmpty(WhatsNew), () => "Поле 'Что нового в программе': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		public static Event<ValidateEventHandler<RoleConfig>> OnValidate = new Event<ValidateEventHandler<RoleConfig>>();

		void ITrait.Validate(object owner)
		{
			Owner = (Role)owner;
			Validate();
		}

		public void ApplyRules()
		{
			OnApplyRules.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> OnApplyRules = new Event<EntityEventHandler<RoleConfig>>();

		void ITrait.ApplyRules(object owner)
		{
			Owner = (Role)owner;
			ApplyRules();
		}

		private void ΞBeforeStore()
		{
			ΞPreStore();
			BeforeStore.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> BeforeStore = new Event<EntityEventHandler<RoleConfig>>();

		private void ΞPreStore()
		{
			var location = "Документ" + ((Owner?.Presentation == null) ? "" : ".\n("+Owner?.Presentation+")");
		}

		void ITrait.BeforeStore(object owner)
		{
			Owner = (Role)owner;
			ΞBeforeStore();
		}

		public void Store(bool doBefore = true)
		{
			if(doBefore) ΞBeforeStore();
			Database.InsertOrReplace(this);
			AfterStore.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> AfterStore = new Event<EntityEventHandler<RoleConfig>>();

		void ITrait.Store(object owner)
		{
			Owner = (Role)owner;
			Store(false);
		}

		public void Write()
		{
			using(var transaction = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate();
				Validate();
				Store();
				transaction.Commit();
			}
		}

		public static void Delete(Guid ownerRef)
		{
			Role owner = null;
			Func<Role> getOwner = () =>
			{
				if(ReferenceEquals(owner, null))
				using(Database.UseMarsClone()) owner = Role.TryGet(ownerRef, false);
				return owner;
			};
			ΞBeforeDelete(ownerRef, getOwner);
			ΞDelete(ownerRef, getOwner);
		}

		void ITrait.Delete(object owner)
		{
			var _owner = owner;
			var _this = this;
			var getOwner = new Func<Role>(() => (Role)_owner);
			ΞBeforeDelete(this.OwnerRef, getOwner);
			ΞDelete(this.OwnerRef, getOwner, () => _this);
		}

		private static void ΞBeforeDelete(Guid ownerRef, Func<IRefObject> getOwner) => ΞBeforeDelete(ownerRef, () => (Role)getOwner());

		private static void ΞBeforeDelete(Guid ownerRef, Func<Role> getOwner)
		{
			RoleConfig old;
			using(Database.UseMarsClone()) old = TryGet(ownerRef, false);
			BeforeDelete.Delegate?.Invoke( ownerRef , getOwner , () => old );
		}

		public static Event<DeleteTraitEventHandler<Guid, Role, RoleConfig>> BeforeDelete = new Event<DeleteTraitEventHandler<Guid, Role, RoleConfig>>();

		void ITrait.BeforeKill(object owner)
		{
			Owner = (Role)owner;
			BeforeKill.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> BeforeKill = new Event<EntityEventHandler<RoleConfig>>();

		void ITrait.AfterKill(object owner)
		{
			Owner = (Role)owner;
			AfterKill.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> AfterKill = new Event<EntityEventHandler<RoleConfig>>();

		void ITrait.BeforeRevive(object owner)
		{
			Owner = (Role)owner;
			BeforeRevive.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> BeforeRevive = new Event<EntityEventHandler<RoleConfig>>();

		void ITrait.AfterRevive(object owner)
		{
			Owner = (Role)owner;
			AfterRevive.Delegate?.Invoke(this);
		}

		public static Event<EntityEventHandler<RoleConfig>> AfterRevive = new Event<EntityEventHandler<RoleConfig>>();

		private static void ΞDelete(Guid ownerRef, Func<IRefObject> getOwner) => ΞDelete(ownerRef, () => (Role)getOwner());

		private static void ΞDelete(Guid ownerRef, Func<Role> getOwner)
		{
			RoleConfig old;
			using(Database.UseMarsClone()) old = TryGet(ownerRef, false);
			ΞDelete(ownerRef, getOwner, () => old);
		}

		private static void ΞDelete(Guid ownerRef, Func<IRefObject> getOwner, Func<RoleConfig> getOld) => ΞDelete(ownerRef, () => (Role)getOwner(), getOld);
		
		private static void ΞDelete(Guid ownerRef, Func<Role> getOwner, Func<RoleConfig> getOld)
		{
			Table().Where(@_ => @_.OwnerRef == ownerRef).Delete();
			AfterDelete.Delegate?.Invoke( ownerRef , getOwner , getOld );
		}

		public static Event<DeleteTraitEventHandler<Guid, Role, RoleConfig>> AfterDelete = new Event<DeleteTraitEventHandler<Guid, Role, RoleConfig>>();


		public IEnumerable<object> GetTablePart(string name)
		{
			switch(name)
			{
				
				default:
				throw new OperationError("F0670E73BDCD", "Табличная часть не найдена: " + name);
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

		[Runtime.Init]
		private static void ΞApiInitΞ()
		{
			OnDeserialized += (RoleConfig e) => e.LinkTableParts(true);
		}

		[OnDeserialized]
		private void ΞOnDeserializedΞ(StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}

		public static EntityEventHandler<RoleConfig> OnDeserialized;

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{
			public FieldState Owner = new FieldState() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState WhatsNew = new FieldState() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public void ForEach(Action<FieldState> action)
			{
				if(ReferenceEquals(action, null)) return;
				action(Owner);
				action(WhatsNew);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if(a.Recommended == true) a.Required = true; });
		}
	}
}
