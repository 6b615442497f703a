using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB.SqlQuery;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Runtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using Ragtime.RefObject;
using Ragtime;
using LinqToDB;
using LinqToDB.Mapping;
using IsolationLevel=System.Data.IsolationLevel;

namespace Ragtime.BusinessAnalisys
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[LinqToDB.Mapping.TableAttribute("Ragtime_BusinessAnalisys_OrgUnit", IsColumnAttributeRequired=true)]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(Ragtime.BusinessAnalisys.OrgUnit), "7e4fbf34-b198-4948-8113-85ff0135091f", "")]
	[Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys","Ragtime.BusinessAnalisys.OrgUnit","Ragtime.BusinessAnalisys.OrgUnit","C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\OrgUnit\\OrgUnit.metadata")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACn2SzW7aQBDHX2W059jBAatGwkShqSUupUrCGS32grYyNtpdt6GnNFJ6ySFPkD4DorHIN6+wfpK8QmeNaUkOOax3ZnZn5/cfz8vDqrV/OonhGxOSp4lPHLtGgCVhGvFk7JNMjSyP7LdbR2zUG35loYJu5JMPnxpBJ6g3rI7T9KxGs+FZnuPULc8NgppTd2tNJyDwmU6YnNKQ+eSIjhWfMLuTSZ4wKQ8SGnM5k+tLPumJcT/hirRbfQ4f6VSVMPp3cab/6Ll+0rd6qefFL9yf0XtC+wp0rm8wgId4MCebvC9xJmj8XnZxqfNX2cUlgd1265iFmeBqBodc0mHMUKkSGVufqVTQMat4Kz2Dt3oGGyEmJeAsjjYCp0xQQ4eNJHCYhoZPr3SOjCVZcbUDegHG1Y/6HoMXgNtzcY7rDLnvoJR9gSZyF+fFT9OClXHLpGUpKNcPuIzinADWOkm3alcRuyt73xMmttRto3YjAiezKVpSCZwCApV2+5j/wKiLE/ImxXwJ9Ln9/9ddl0iLqv0I896Te65bvtlNIna6wcAyZQ35uns7hg/v7v4byfZfua1cE8cCAAA=", true)]
	public class OrgUnit:Ragtime.BusinessAnalisys.Schema.IElement, Ragtime.RefObject.IRefObject, Ragtime.RefObject.IReferencable, Ragtime.Security.IAny, Ragtime.RefObject.IHasFulltextLookup, Ragtime.RefObject.ISlave, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		private System.Guid ΞRef;
		private System.Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private System.Collections.Generic.List<Log> ΞLog;
		private System.Collections.Generic.List<Ragtime.RefObject.IRefObject> ΞSlaves;
		private System.Guid ΞVer;
		private bool ΞKilled;
		private string ΞLookupText;
		private System.Guid ΞOperationRef;
		private Operation ΞOperation;
		private string ΞId;
		private string ΞName;
		public string Key{get;set;}
		public string _Type{get;set;}
		Ragtime.BusinessAnalisys.Schema.ElementType Ragtime.BusinessAnalisys.Schema.IElement.Type{get{return Ragtime.BusinessAnalisys.Schema.ElementType.Participant;}}
		public System.Collections.Generic.List<Ragtime.BusinessAnalisys.Flow> InFlows{get;set;}
		public System.Collections.Generic.List<Ragtime.BusinessAnalisys.Flow> OutFlows{get;set;}
		public System.Collections.Generic.IReadOnlyList<Ragtime.BusinessAnalisys.IDocState> InData{get{return new Ragtime.BusinessAnalisys.IDocState[0];}}
		public System.Collections.Generic.IReadOnlyList<Ragtime.BusinessAnalisys.IDocAction> DocActions{get{return new Ragtime.BusinessAnalisys.DocAction[0];}}
		public System.Collections.Generic.IReadOnlyList<Ragtime.BusinessAnalisys.IDocState> OutData{get{return new Ragtime.BusinessAnalisys.IDocState[0];}}
		Ragtime.BusinessAnalisys.Schema.IElement Ragtime.BusinessAnalisys.Schema.IElement.Container{get{return null;}}
		public Ragtime.BusinessAnalisys.Role Role{get;set;}
		[Ragtime.Client.UiAttribute]
		public static Ragtime.BusinessAnalisys.OrgUnit TryGet(System.Guid operationRef, string id)
		{
			var ΞΞ1 = Records().Where(_ => _.OperationRef == operationRef && _.Id == id).FirstOrDefault();
			if (ΞΞ1==null) ΞΞ1 = new OrgUnit{OperationRef = operationRef, Id = id};
			return ΞΞ1;
		}
		public static Ragtime.Metadata.RefObject Metadata{get{return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(OrgUnit), true);}}
		
		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;
		[LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Ref", DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ref
		{
			get {return ΞRef;}
			set {ΞRef = value; DoAfterChangeRef(value);}
		}
		private void DoAfterChangeRef(
			System.Guid value
		)
		{
			LinkTableParts(false);
		}
		
		public static Ragtime.Metadata.Field RefMetadata{get{return Metadata.Fields.Get("Ref");}}
		[LinqToDB.Mapping.ColumnAttribute("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
		public System.Guid FamilyRef
		{
			get {return ΞFamilyRef;}
			set {ΞFamilyRef = value;}
		}
		
		public static Ragtime.Metadata.Field FamilyRefMetadata{get{return Metadata.Fields.Get("FamilyRef");}}
		[LinqToDB.Mapping.ColumnAttribute("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Presentation", DataType=LinqToDB.DataType.NVarChar, Null=true, Length=255)]
		public string Presentation
		{
			get {return ΞPresentation;}
			set {ΞPresentation = value;}
		}
		
		public static Ragtime.Metadata.Field PresentationMetadata{get{return Metadata.Fields.Get("Presentation");}}
		[LinqToDB.Mapping.ColumnAttribute("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
		public bool Hidden
		{
			get {return ΞHidden;}
			set {ΞHidden = value;}
		}
		
		public static Ragtime.Metadata.Field HiddenMetadata{get{return Metadata.Fields.Get("Hidden");}}
		public System.Collections.Generic.List<Log> Log
		{
			get
			{ 
				if (GetHasValue(0)) return ΞLog; else {SetHasValue(0, true); return ΞLog;}
			}
			set {ΞLog = value; SetHasValue(0, true);}
		}
		
		public static Ragtime.Metadata.Field LogMetadata{get{return Metadata.Fields.Get("Log");}}
		public System.Collections.Generic.List<Ragtime.RefObject.IRefObject> Slaves
		{
			get
			{ 
				if (GetHasValue(1)) return ΞSlaves; else {DoLoadSlaves(ref ΞSlaves);SetHasValue(1, true); return ΞSlaves;}
			}
			set {ΞSlaves = value; SetHasValue(1, true);}
		}
		private void DoLoadSlaves(ref System.Collections.Generic.List<Ragtime.RefObject.IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}
		
		public static Ragtime.Metadata.Field SlavesMetadata{get{return Metadata.Fields.Get("Slaves");}}
		[LinqToDB.Mapping.ColumnAttribute("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Ver", DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ver
		{
			get {return ΞVer;}
			set {ΞVer = value;}
		}
		
		public static Ragtime.Metadata.Field VerMetadata{get{return Metadata.Fields.Get("Ver");}}
		[LinqToDB.Mapping.ColumnAttribute("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
		public bool Killed
		{
			get {return ΞKilled;}
			set {ΞKilled = value;}
		}
		
		public static Ragtime.Metadata.Field KilledMetadata{get{return Metadata.Fields.Get("Killed");}}
		[LinqToDB.Mapping.ColumnAttribute("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="LookupText", DataType=LinqToDB.DataType.NVarChar, Null=true, Length=1000)]
		public string LookupText
		{
			get {return ΞLookupText;}
			set {ΞLookupText = value;}
		}
		
		public static Ragtime.Metadata.Field LookupTextMetadata{get{return Metadata.Fields.Get("LookupText");}}
		[LinqToDB.Mapping.ColumnAttribute("OperationRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="OperationRef", DataType=LinqToDB.DataType.Guid)]
		public System.Guid OperationRef
		{
			get {return ΞOperationRef;}
			set {ΞOperationRef = value;}
		}
		
		public static Ragtime.Metadata.Field OperationRefMetadata{get{return Metadata.Fields.Get("OperationRef");}}
		[LinqToDB.Mapping.AssociationAttribute(ThisKey="OperationRef", OtherKey="Ref", CanBeNull=true)]
		public Operation Operation
		{
			get
			{
				return CodeHelper.GetCached(OperationRef, ref ΞOperation);
			}
			set
			{
				CodeHelper.SetCached(ref ΞOperation, value, a => OperationRef = a);
			}
		}
		public string OperationPresentation{get{return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), OperationRef);}}
		[LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Id", DataType=LinqToDB.DataType.NVarChar, Null=true, Length=50)]
		public string Id
		{
			get {return ΞId;}
			set {ΞId = value;}
		}
		
		public static Ragtime.Metadata.Field IdMetadata{get{return Metadata.Fields.Get("Id");}}
		[LinqToDB.Mapping.ColumnAttribute("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclarationAttribute(Name="Name", DataType=LinqToDB.DataType.NVarChar, Null=true, Length=255)]
		public string Name
		{
			get {return ΞName;}
			set {ΞName = value;}
		}
		
		public static Ragtime.Metadata.Field NameMetadata{get{return Metadata.Fields.Get("Name");}}
		
		private System.Collections.Specialized.BitVector32 ΞHasValue = new System.Collections.Specialized.BitVector32();
		
		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1<<flag];
		}
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1<<flag] = value;
		}
		public static LinqToDB.ITable<Ragtime.BusinessAnalisys.OrgUnit> Table() => Ragtime.Data.Database.GetTable<Ragtime.BusinessAnalisys.OrgUnit>();
		public static LinqToDB.ITable<T> Table<T>() where T: Ragtime.BusinessAnalisys.OrgUnit => Database.GetTable<T>();
		public static LinqToDB.ITable<Ragtime.BusinessAnalisys.OrgUnit> Table(bool withCalculatedFields) => Ragtime.Data.Database.GetTable<Ragtime.BusinessAnalisys.OrgUnit>();
		public static System.Linq.IQueryable<Ragtime.BusinessAnalisys.OrgUnit> ApplyParameters(System.Linq.IQueryable<Ragtime.BusinessAnalisys.OrgUnit> data, Ragtime.BusinessAnalisys.OrgUnit.Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<Ragtime.BusinessAnalisys.OrgUnit>());
			if(!parameters.WithKilled) data = data.Where(_=>!_.Killed);
			return data;
		}
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet:Ragtime.ViewModel.IRuleSet
		{
			public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState(){ReadOnly=true, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			[JsonIgnore]
			public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=true, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState(){ReadOnly=true, Hidden=true, Required=false, Recommended=false, Disabled=false};
			[JsonIgnore]
			public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Operation = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState(){ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();
			public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
			{
				if(action == null) return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Operation);
				action(Id);
				action(Name);
				foreach(var item in Traits.Values) item.ForEach(action);
			}
			public void ReadOnly() => ForEach(a=>a.ReadOnly=true);
			public void TurnRecommendedIntoRequired() => ForEach(a=>{if(a.Recommended==true) a.Required=true;});
		}
		public static Ragtime.BusinessAnalisys.OrgUnit.RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as Ragtime.BusinessAnalisys.OrgUnit;
			Ragtime.BusinessAnalisys.OrgUnit.RuleSet result = new Ragtime.BusinessAnalisys.OrgUnit.RuleSet();
			if(entity != null)
			{
				foreach(var trait in entity.ΞTraits.GetActive(entity)) result.Traits[trait.TypeId] = trait.GetRuleSet();
			}
			result.TurnRecommendedIntoRequired();
			entity?.DoGetRuleSet(result);
			if(entity?.Killed ?? false) result.ReadOnly();
			return result;
		}
		private void DoGetRuleSet(Ragtime.BusinessAnalisys.OrgUnit.RuleSet ruleSet)
		{
			BusinessProcess process = Operation?.Process;
			if(process != null && process.State() != BusinessProcessState.Draft) ruleSet.ForEach(a => a.ReadOnly = true);
		}
		
		[Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.OrgUnit")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.MethodAttribute()]
			public static void Query7e4fbf34b1984948811385ff0135091f(Ragtime.DataService.Call call)
			{
				var res = OrgUnit.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Ragtime.BusinessAnalisys.OrgUnit>>("filter")).ToArray();
				call.SetResult(res, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
			}
		}
		public OrgUnit()
		{
		}
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed=false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		public static IQueryable<Ragtime.BusinessAnalisys.OrgUnit> Records(bool withKilled, bool withHidden)
		{
			IQueryable<Ragtime.BusinessAnalisys.OrgUnit> result = Table(withCalculatedFields:true);
			if (!withKilled) result = result.Where(_ => !_.Killed);
			if (!withHidden) result = result.Where(_ => !_.Hidden);
			return result;
		}
		public static IQueryable<Ragtime.BusinessAnalisys.OrgUnit> Records() => Records(false, false);
		public static IQueryable<Ragtime.BusinessAnalisys.OrgUnit> Records(bool withKilled) => Records(withKilled, false);
		public void GeneratePresentation()
		{
				this.Presentation = null;
			if(String.IsNullOrEmpty(this.Presentation)) 
			this.Presentation = Name??"";
			
		}
		public static string PresentationOf(System.Guid @ref, string defaultValue="(неизвестно)") => Ragtime.Presentation.Service.Get(Guid.Parse("7e4fbf34-b198-4948-8113-85ff0135091f"), @ref) ?? defaultValue;
		
		[Ragtime.Runtime.InitAttribute()]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("7e4fbf34-b198-4948-8113-85ff0135091f");
			OnMakeNew.Add(((OrgUnit e, Guid sourceRef) => e.Presentation = null), "Presentation", new string[]{"Numerator"});
			
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new string[]{"Numerator"});
			
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			
			AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new string[]{"Numerator"});
			
			AfterDelete.Add((@ref, getOld) =>Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new string[]{"Numerator"});
			
		}
		public static Ragtime.BusinessAnalisys.OrgUnit Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(result == null, "C549B6378222.OrgUnit", $"OrgUnit не найден.Ref={@ref}");
			return result;
		}
		public static Ragtime.BusinessAnalisys.OrgUnit TryGet(System.Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if(result != null & withTableParts) result.LoadTableParts();
			return result;
		}
		public void Write()
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				this.Complete();
				this.Calculate();
				this.Validate();
				this.Store();
				Ξt.Commit();
			}
		}
		public static void Write(IEnumerable<Ragtime.BusinessAnalisys.OrgUnit> records)
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);
				Ξt.Commit();
			}
		}
		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if(FamilyRef.IsNullOrEmpty())
			FamilyRef = this.Ref;
		}
		public System.Collections.Generic.IEnumerable<string> Calculate(System.Collections.Generic.IEnumerable<string> sources = null)
		{
			var result = new System.Collections.Generic.HashSet<string>();
			System.Action<IEnumerable<string>> eventResult = (value) =>
			{
				foreach (var item in value)
				{
					result.Add(item);
				}
			};
			OnCalculate.Delegate?.Invoke(this, sources, eventResult);
			return result;
		}
		public void Validate()
		{
			OrgUnit old = null;
			Func<OrgUnit> getOld = () =>
			{
				if (old == null && this.Ref != Guid.Empty)
				{
					using (Database.UseMarsClone())
					{
						old = TryGet(this.Ref);
					}
				}
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if (diff == null) diff = new Diff().Get(getOld(), this);
				return diff;
			};
			var ruleSet = GetRuleSet(this);
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			ApplicationError.ThrowIf(true == ruleSet.Ref.Required && this.Ref.IsNullOrEmpty(), ()=>"Поле 'Ссылка': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.FamilyRef.Required && this.FamilyRef.IsNullOrEmpty(), ()=>"Поле 'FamilyRef': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Presentation.Required && (Presentation??"").Trim() == "", ()=>"Поле 'Заголовок': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Hidden.Required && this.Hidden.IsNullOrEmpty(), ()=>"Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Ver.Required && this.Ver.IsNullOrEmpty(), ()=>"Поле 'Ver': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Killed.Required && this.Killed.IsNullOrEmpty(), ()=>"Поле 'Удалено': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.LookupText.Required && (LookupText??"").Trim() == "", ()=>"Поле 'LookupText': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Operation.Required && this.OperationRef.IsNullOrEmpty(), ()=>"Поле 'Операция, в рамках которой находится подразеделение': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Id.Required && (Id??"").Trim() == "", ()=>"Поле 'Id': значение не указано. Расположение: " + location);
			ApplicationError.ThrowIf(true == ruleSet.Name.Required && (Name??"").Trim() == "", ()=>"Поле 'Название': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}
		public void ApplyRules()
		{
			if (this.Ref.IsNullOrEmpty()) this.Ref = DbId.New();
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			OnApplyRules.Delegate?.Invoke(this);
		}
		public void Store()
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				this.WriteLog();
				AfterStore.Delegate?.Invoke(this);
				Ξt.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, this.FamilyRef, this.Ver);
		}
		public static void Store(IEnumerable<Ragtime.BusinessAnalisys.OrgUnit> records)
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke(record);
				}
				Database.Merge(records, 0);
				WriteLog(records);
				foreach (var record in records)
				{
					AfterStore.Delegate?.Invoke(record);
				}
				Ξt.Commit();
			}
			foreach (var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}
		private void ΞPreStore()
		{
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(this.Id != null && this.Id.Length > 50, ()=>"Поле 'Id' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(this.Name != null && this.Name.Length > 255, ()=>"Поле 'Название' слишком длинное. Расположение: " + location);
		}
		public static void Delete(Guid @ref)
		{
			OrgUnit old;
			using (Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, ()=>old);
		}
		private static void Delete(Guid @ref, Func<OrgUnit> getOld)
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				Ξt.Commit();
			}
		}
		private static void _Delete(Guid @ref)
		{
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		void Ragtime.RefObject.IRefObject._Delete() => _Delete(this.Ref);
		public void Delete() => Delete(this.Ref, ()=>this);
		public void Kill()
		{
			using (var Ξt = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				this.Store();
				AfterKill.Delegate?.Invoke(this);
				Ξt.Commit();
			}
		}
		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var Ξt = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				this.Write();
				AfterRevive.Delegate?.Invoke(this);
				Ξt.Commit();
			}
		}
		public void Present()
		{
		}
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		public static void WriteLog(IEnumerable<Ragtime.BusinessAnalisys.OrgUnit> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		public Ragtime.Log AddLog(System.Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		System.Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;
		public System.Collections.Generic.IEnumerable<object> GetTablePart(string name)
		{
			switch(name)
			{
				default: throw new Ragtime.OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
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
		[Ragtime.Runtime.InitAttribute()]
		static void ΞApiInitΞ()
		{
			Ragtime.BusinessAnalisys.OrgUnit.OnDeserialized += e => e.LinkTableParts(true);
			Ragtime.Ref<Ragtime.BusinessAnalisys.OrgUnit>.Initialize();
			Ragtime.Array<Ragtime.Ref<Ragtime.BusinessAnalisys.OrgUnit>>.Initialize();
		}
		
		[Ragtime.Runtime.InitAttribute()]
		public static void ΞFullTextLookupInitΞ()
		{
			
			
			OnMakeNew.Add(((OrgUnit e, Guid sourceRef) => e.LookupText = null), "FullText", new string[]{"Presentation"});
			
			OnComplete.Add(e => 
			{
				e.GenerateLookupText();
			}, "FullText", new string[]{"Presentation"});
			
			
		}
		
		[System.Runtime.Serialization.OnDeserialized()]
		private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}
		public static UnsecuredGuard Guard => new UnsecuredGuard();
		Ragtime.Security.IGuard Ragtime.RefObject.IRefObject.Guard => Guard;
		public static IQueryable<Ragtime.BusinessAnalisys.OrgUnit> PermittedRecords(bool withKilled) => Records(withKilled);
		public static IQueryable<Ragtime.BusinessAnalisys.OrgUnit> PermittedRecords() => PermittedRecords(false);
		bool Ragtime.RefObject.IRefObject.IsFolder{get{return false;}set{}}
		
		public void GenerateLookupText()
		{
			var builder = new Ragtime.RefObject.FullTextBuilder();
			builder.Add(Presentation);
			this.LookupText = builder.Build();
		}
		
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> BeforeMakeNew = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>> OnMakeNew = new Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> OnComplete = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> OnCalculate = new Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> OnValidate = new Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> OnApplyRules = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> BeforeStore = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> AfterStore = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>> BeforeDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>> AfterDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> BeforeKill = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> AfterKill = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> BeforeRevive = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>> AfterRevive = new Ragtime.Event<Ragtime.EntityEventHandler<Ragtime.BusinessAnalisys.OrgUnit>>();
		private Ragtime.RefObject.Traits ΞTraits;
		public T GetTrait<T>(bool create=false) where T: Ragtime.RefObject.ITrait => ΞTraits.Get<T>(this, create);
		
		public System.Collections.Generic.IEnumerable<Ragtime.RefObject.ITrait> GetTraits() => ΞTraits.GetActive(this);
		
		public void SetTrait<T>(T value) where T: Ragtime.RefObject.ITrait => ΞTraits.Set(this, value);
		
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		
		ref Traits Ragtime.RefObject.IRefObject.Traits => ref ΞTraits;
		public static void OnQueryTrait<T>(Func<Ragtime.BusinessAnalisys.OrgUnit, T> handler) where T: ITrait => Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(Ragtime.BusinessAnalisys.OrgUnit), typeof(T), a=>handler(a as OrgUnit));
		[Ragtime.Runtime.InitAttribute()]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(Ragtime.BusinessAnalisys.OrgUnit);
			if(!Ragtime.RefObject.Trait.Exists(type)) return;
			BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
			OnApplyRules += owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
			AfterStore += owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
			AfterKill += owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}
		
		Guid Ragtime.RefObject.ISlave.OwnerRef
		{
			get => this.OperationRef;
			set => this.OperationRef = value;
		}
		
		public static IEnumerable<Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).AsEnumerable().Cast<Ragtime.RefObject.IRefObject>();
		
		}
		
		public static System.Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).Select(_ => _.Ref).ToArray();
		
		}
		public static Ragtime.TypedRef GetMaster(Guid @ref)
		{
			return Table().Where(_ => _.Ref == @ref).Select(_ => new Ragtime.TypedRef(_.OperationRef, Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"))).FirstOrDefault();
		}
		
		public static Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();
		
		[Ragtime.Runtime.InitAttribute()]
		static void ΞSlavesInitΞ()
		{
			
			
			
			
			
			AfterStore.Add(e=>
			{
				if(e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			
			AfterDelete.Add((Guid @ref, Func<OrgUnit> getOld) => 
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Ragtime.BusinessAnalisys.OrgUnit>(Metadata.Id, @ref);
			});
			
			AfterKill.Add(e=>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Ragtime.BusinessAnalisys.OrgUnit>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			
			AfterRevive.Add(e=>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Ragtime.BusinessAnalisys.OrgUnit>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			
			BeforeMakeNew.Add(e=>
			{
				e.Slaves = e.Slaves;
			});
			
			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach (var slave in e.Slaves)
				{
					slave.MakeNew();          
				}
			});
			AfterStore += e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave(Operation.Metadata.Id, e.OperationRef, e);
			};
			
		}
		
		[Ragtime.Metadata.MetadataAttribute(typeof(Ragtime.BusinessAnalisys.OrgUnit), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public bool WithKilled{get; set;}
			public static Ragtime.Metadata.Parameter WithKilledMetadata{get{return Metadata.Get("WithKilled");}}
			public static Ragtime.Metadata.Parameter.Collection Metadata{get{return OrgUnit.Metadata.Parameters;}}
			public override void Complete()
			{
				if(!HasValue("WithKilled")) this.WithKilled = false;
			}
			public override void Validate()
			{
				ValidateRequired(Metadata);
			}
			public Ragtime.TableViewer.TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}
		
		public class Diff
		{
			public EntityDiff Get(Ragtime.BusinessAnalisys.OrgUnit a, Ragtime.BusinessAnalisys.OrgUnit b)
			{
				_CompareOrgUnit(a, b);
				return _Result.Build();
			}
			bool _CompareOrgUnit(Ragtime.BusinessAnalisys.OrgUnit a, Ragtime.BusinessAnalisys.OrgUnit b)
			{
				var result = false;
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("OperationRef"), a.OperationRef != b.OperationRef);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Id"), a.Id != b.Id);
				result |= _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				return result;
			}
			bool _CompareOrgUnit(System.Collections.Generic.IReadOnlyList<Ragtime.BusinessAnalisys.OrgUnit> a, System.Collections.Generic.IReadOnlyList<Ragtime.BusinessAnalisys.OrgUnit> b)
			{
				var result = false;
				if(a == b) result = false;
				else if(a == null || b == null) result = true;
				else if(a.Count != b.Count) result = true;
				else
				{
					for(int idx = 0; idx < a.Count; idx++)
					{
						if(_CompareOrgUnit(a[idx], b[idx])) {result = true; break;}
					}
				}
				return _Result.Set(Ragtime.BusinessAnalisys.OrgUnit.Metadata, result);
			}
			Ragtime.EntityDiff.Builder _Result = new Ragtime.EntityDiff.Builder();
		}
		
		public static EntityEventHandler<OrgUnit> OnDeserialized;
		
		Ragtime.Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata => Metadata;
		string Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{this.Ref}]";
		string Ragtime.ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;
		void Ragtime.ImportExport.IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		System.Collections.Generic.IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();
		string Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{this.Ref}]";
		string Ragtime.ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;
		bool Ragtime.ImportExport.IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		void Ragtime.ImportExport.IImportable.Write() => this.Write();
		void Ragtime.ImportExport.IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
	}
	
}
