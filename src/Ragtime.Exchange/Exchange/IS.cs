using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;

namespace Ragtime.Exchange
{
	[MetadataAttribute("H4sIAAAAAAAACp1VXU8aQRT9K5N98UVwVaSlAUz9IJKYakB9NePugNvsh9ldGulT0bbWYOpjmyY16UPTV6RuRRD4CzO/pH+hd2ZhhV0kbbMJO3vnzjn3njMz/O7008vHho5eEdvRLDMjzcdlCRFTsVTNLGekiluKPZWWs+kCKW0dvCSKi/JqRkrIK7lkMpWMySvriVjiSW4ttiLnlmKpJ8lUKpdKLT6XAeYFNohzhBWSkQq47GoGia8fK4fYLBMJ7ViW7hB3b0i8IKGickgMHEQWpWyaQ2TzxfScGKSLrmXjMhHIAej+EHQ/X5TQXDa9q6FVfOQKEHpFr+k99Wj3GaKfaZe9pT32BiIN9p62aI924WmwS8RqtMVq7ARSYVIaImzrFRvrf4fD6tQbw2F1CeUVXkYJoxKOkaB7qDKnEV0ddMJ/QZLqEYwd1wbpQQ2/13hRew3ReS7orhZ/aOwrbQCxKAnom/DVhW8vgr1qGQYx3enwCTmC/wVQ73186KYBzbboncjZ0FSVQMqm5rgRug0IWnZ1UysRbs6QVuMVjOF/B0RRMzthF2ggGte0xT7OInoDU95EQgisEUextRGLBdY1LIdKR63owXPNzoVILXAZMmp+DjsF3hoPNXlinxdA23zVKbwa9NYHgvUQOhOzHdobqSvUd5GY6lYlkPkAtneo4Ssg7otCm7TDLh/afgckNxA45/5NqDrCtW1bCnGcvDmNLRClAUx1vkF8xuZ/8BFbs9THrfwB2L57IC1oPOZHm7YmeQaaepDlQSUXkRroHYKPUxDbYyejgGO9+PZBL7Cgi0TGrbBzuoP3PJ3bH0cyX34rboAzyOZkM4K/DfGfANyYiYhRIK5dXbUqD0dqkiABWx+Q+qzO1aHtCUJ8E1wddsHfY133fXnEm1cMOyYCGBbb9zgipzc7hPvF0bkccD3xxd0wqTj1nkgQc1xJTsM+AA4nOfMlFbrs4AOdbGPbHW4UbGNDNFkgWN0y9WpGcu0Kkf71ulvyb6PhwRcYYSNGdJwOtjBAC9UUPi/+FfDYNbqHdb5metHhO/TTYGsNXBCgc4FoMA7+VrN/AHhYsiGLBwAA", true)]
	[MetadataLocationAttribute("Ragtime.Exchange", "Ragtime.Exchange.IS", "Ragtime.Exchange.IS", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.Exchange\\Src\\IS.metadata")]
	[MetadataItemAttribute(typeof(IS), "40bf6696-0be4-47fd-b0f5-97699f993a00", "")]
	[Table("Ragtime_Exchange_IS", IsColumnAttributeRequired=true)]
	public class IS: IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, IExportable, IImportable
	{
		private Guid ΞRef;
		private Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private List<Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private Guid ΞVer;
		private bool ΞKilled;
		private Guid ΞLabelThumbprint;
		private string ΞLookupText;
		private string ΞName;
		private string ΞComment;
		private int ΞHistoryLifetime;
		private bool ΞSendOut;
		private bool ΞProcessIn;
		private int ΞPeriod;
		private int ΞRetryCount;
		
		public static EntityEventHandler<IS> OnDeserialized;
		
		private Traits ΞTraits;
		
		// Реестр
		
		private static ConcurrentDictionary<Guid, Info> _ISs = new ConcurrentDictionary<Guid, Info>();
		
		public static void Register<T>(Guid isRef) where T: IS, new()
		{
			_ISs[isRef] = new Info
			{
				Get = () => Table<T>().FirstOrDefault(_ => _.Ref == isRef),
				Create = () => new T()
			};
		}
		
		[InitContent]
		public static void Init()
		{
			using(Database.Use())
			{
				Dictionary<Guid, IS> writeMap = Records(true).ToDictionary(a => a.Ref);
				
				foreach(Guid isRef in _ISs.Keys)
				{
					if(!writeMap.ContainsKey(isRef))
						Get(isRef);
				}
				
				foreach(IS @is in writeMap.Values)
				{
					if(!_ISs.ContainsKey(@is.Ref))
						@is.Kill();
					else
					{
						Dictionary<string, Param> oldParams = @is.Params.DistinctBy(_ => _.Name).ToDictionary(_ => _.Name);
						
						List<Param> newParams = _ISs[@is.Ref].Create().GetParams().ToList();
						foreach(Param param in newParams)
							param.Value = oldParams.TryGetValue(param.Name)?.Value;
						
						@is.Params = newParams;
						@is.Write();
					}
				}
			}
		}
		
		[Start]
		public static void Start()
		{
			foreach(IS a in Records().ToArray())
				QueueProcessor.Schedule(a);
		}
		
		public static IS Get(Guid @ref)
		{
			if(!_ISs.TryGetValue(@ref, out Info info))
				return null;
			
			IS @is = info.Get();
			if(@is == null)
			{
				@is = info.Create();
				@is.Ref = @ref;
				@is.SendOut = true;
				@is.ProcessIn = true;
				@is.Params = @is.GetParams().ToList();
				
				if(@is.HistoryLifetime == 0)
					@is.HistoryLifetime = 14;
				
				@is.Write();
			}
			
			if(@is.Killed)
			{
				@is.Killed = false;
				@is.Write();
			}
			
			return @is;
		}
		
		public static IEnumerable<Guid> GetRegistered()
		{
			return _ISs.Keys;
		}
		
		// Интерфейсные методы
		
		[Ui]
		public string CheckParams()
		{
			IS @is = Get(Ref);
			@is.Params = Params;
			
			return @is.DoCheckParams();
		}
		
		[Ui]
		public static void PostEmptyOut(Guid isRef)
		{
			new Message
			{
				ISRef = isRef,
				Direction = MessageDirection.Out,
			}.Write();
			
			QueueProcessor.Run(isRef);
		}
		
		[Ui]
		public static void ProcessAgain(Guid[] refs)
		{
			HashSet<Guid> isRefs = new HashSet<Guid>();
			
			foreach(Guid @ref in refs)
			{
				Message message = Message.Get(@ref);
				if(message.Status == MessageStatus.Failed)
				{
					message.Status = MessageStatus.Pending;
					message.RetryCount = 0;
					
					message.Write();
					isRefs.Add(message.ISRef);
				}
			}
			
			foreach(Guid isRef in isRefs)
				QueueProcessor.Run(isRef);
		}
		
		[Ui]
		public static void RunNow(Guid isRef)
		{
			QueueProcessor.Run(isRef);
		}
		
		[Ui]
		public static ServiceCommand[] GetServiceCommands(Guid @ref)
		{
			IS @is = Get(@ref);
			return @is.GetServiceCommands();
		}
		
		[Ui]
		public static void ExecuteServiceCommand(Guid @ref, string id)
		{
			IS @is = Get(@ref);
			@is.GetServiceCommands().FirstOrDefault(_ => _.Id == id)?.Execute(@is);
		}
		
		// Переопределяемые методы
		
		public virtual void CompleteMessage(Message message)
		{
		}
		
		public virtual IEnumerable<Param> GetParams()
		{
			return Params;
		}
		
		public virtual void DoBeforeProcessIn(List<string> processLog)
		{
		}
		
		public virtual void DoBeforeSendOut(List<string> processLog)
		{
		}
		
		public virtual Command DoProcessIn(Message message)
		{
			message.ProcessLog.Add("Процедура обработки не реализована");
			return Command.Fail;
		}
		
		public virtual Command DoSendOut(Message message)
		{
			message.ProcessLog.Add("Процедура обработки не реализована");
			return Command.Fail;
		}
		
		protected virtual string DoCheckParams()
		{
			return "";
		}
		
		protected virtual ServiceCommand[] GetServiceCommands()
		{
			return new ServiceCommand[0];
		}
		
		#region Metadata
		
		public static Ragtime.Metadata.RefObject Metadata
		{
			get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(IS), true); }
		}
		
		public Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }
		
		[Column("Ref", DataType=DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0), 
		ColumnDeclaration(Name="Ref", DataType=DataType.Guid)]
		public Guid Ref
		{
			get { return ΞRef; }
			set { ΞRef = value; DoAfterChangeRef(value); }
		}
		
		private void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}
		
		public static Field RefMetadata
		{
			get { return Metadata.Fields.Get("Ref"); }
		}
		
		[Column("FamilyRef", DataType=DataType.Guid, CanBeNull=false), 
		ColumnDeclaration(Name="FamilyRef", DataType=DataType.Guid)]
		public Guid FamilyRef
		{
			get { return ΞFamilyRef; }
			set { ΞFamilyRef = value; } 
		}
		
		public static Field FamilyRefMetadata
		{
			get { return Metadata.Fields.Get("FamilyRef"); }
		}
		
		[Column("Presentation", DataType=DataType.NVarChar, CanBeNull=true), 
		ColumnDeclaration(Name="Presentation", DataType=DataType.NVarChar, Length=255, Null=true)]
		public string Presentation
		{
			get { return ΞPresentation; }
			set { ΞPresentation = value; } 
		}
		
		public static Field PresentationMetadata
		{
			get { return Metadata.Fields.Get("Presentation"); }
		}
		
		[Column("Hidden", DataType=DataType.Boolean, CanBeNull=false), 
		ColumnDeclaration(Name="Hidden", DataType=DataType.Boolean)]
		public bool Hidden
		{
			get { return ΞHidden; }
			set { ΞHidden = value; } 
		}
		
		public static Field HiddenMetadata
		{
			get { return Metadata.Fields.Get("Hidden"); }
		}
		
		public List<Log> Log
		{
			get { if(GetHasValue(0)) return ΞLog; else { SetHasValue(0, true); return ΞLog; } }
			set { ΞLog = value; SetHasValue(0, true); }
		}
		
		public static Field LogMetadata
		{
			get { return Metadata.Fields.Get("Log"); }
		}
		
		public List<IRefObject> Slaves
		{
			get { if(GetHasValue(1)) return ΞSlaves; else { DoLoadSlaves(ref ΞSlaves); SetHasValue(1, true); return ΞSlaves; } }
			set { ΞSlaves = value; SetHasValue(1, true); } 
		}
		
		private void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
		}
		
		public static Field SlavesMetadata
		{
			get { return Metadata.Fields.Get("Slaves"); }
		}
		
		[Column("Ver", DataType=DataType.Guid, CanBeNull=false), 
		ColumnDeclaration(Name="Ver", DataType=DataType.Guid)]
		public Guid Ver
		{
			get { return ΞVer; }
			set { ΞVer = value; } 
		}
		
		public static Field VerMetadata
		{
			get { return Metadata.Fields.Get("Ver"); }
		}
		
		[Column("Killed", DataType=DataType.Boolean, CanBeNull=false), 
		ColumnDeclaration(Name="Killed", DataType=DataType.Boolean)]
		public bool Killed
		{
			get { return ΞKilled; }
			set { ΞKilled = value; } 
		}
		
		public static Field KilledMetadata
		{
			get { return Metadata.Fields.Get("Killed"); }
		}
		
		[Column("LabelThumbprint", DataType=DataType.Guid, CanBeNull=false), 
		ColumnDeclaration(Name="LabelThumbprint", DataType=DataType.Guid)]
		public Guid LabelThumbprint
		{
			get { return ΞLabelThumbprint; }
			set { ΞLabelThumbprint = value; } 
		}
		
		public static Field LabelThumbprintMetadata
		{
			get { return Metadata.Fields.Get("LabelThumbprint"); }
		}
		
		[Column("LookupText", DataType=DataType.NVarChar, CanBeNull=true), 
		ColumnDeclaration(Name="LookupText", DataType=DataType.NVarChar, Length=1000, Null=true)]
		public string LookupText
		{
			get { return ΞLookupText; }
			set { ΞLookupText = value; } 
		}
		
		public static Field LookupTextMetadata
		{
			get { return Metadata.Fields.Get("LookupText"); }
		}
		
		[Column("Name", DataType=DataType.NVarChar, CanBeNull=true), 
		ColumnDeclaration(Name="Name", DataType=DataType.NVarChar, Length=100, Null=true)]
		public string Name
		{
			get { return ΞName; }
			set { ΞName = value; } 
		}
		
		public static Field NameMetadata
		{
			get { return Metadata.Fields.Get("Name"); }
		}
		
		[Column("Comment", DataType=DataType.NVarChar, CanBeNull=true), 
		ColumnDeclaration(Name="Comment", DataType=DataType.NVarChar, Length=4000, Null=true)]
		public string Comment
		{
			get { return ΞComment; }
			set { ΞComment = value; } 
		}
		
		public static Field CommentMetadata
		{
			get { return Metadata.Fields.Get("Comment"); }
		}
		
		[Column("HistoryLifetime", DataType=DataType.Int32, CanBeNull=false), 
		ColumnDeclaration(Name="HistoryLifetime", DataType=DataType.Int32)]
		public int HistoryLifetime
		{
			get { return ΞHistoryLifetime; }
			set { ΞHistoryLifetime = value; } 
		}
		
		public static Field HistoryLifetimeMetadata
		{
			get { return Metadata.Fields.Get("HistoryLifetime"); }
		}
		
		[Column("SendOut", DataType=DataType.Boolean, CanBeNull=false), 
		ColumnDeclaration(Name="SendOut", DataType=DataType.Boolean)]
		public bool SendOut
		{
			get { return ΞSendOut; }
			set { ΞSendOut = value; } 
		}
		
		public static Field SendOutMetadata
		{
			get { return Metadata.Fields.Get("SendOut"); }
		}
		
		[Column("ProcessIn", DataType=DataType.Boolean, CanBeNull=false), 
		ColumnDeclaration(Name="ProcessIn", DataType=DataType.Boolean)]
		public bool ProcessIn
		{
			get { return ΞProcessIn; }
			set { ΞProcessIn = value; } 
		}
		
		public static Field ProcessInMetadata
		{
			get { return Metadata.Fields.Get("ProcessIn"); }
		}
		
		[Column("Period", DataType=DataType.Int32, CanBeNull=false), 
		ColumnDeclaration(Name="Period", DataType=DataType.Int32)]
		public int Period
		{
			get { return ΞPeriod; }
			set { ΞPeriod = value; } 
		}
		
		public static Field PeriodMetadata
		{
			get { return Metadata.Fields.Get("Period"); }
		}
		
		[Column("RetryCount", DataType=DataType.Int32, CanBeNull=false), 
		ColumnDeclaration(Name="RetryCount", DataType=DataType.Int32)]
		public int RetryCount
		{
			get { return ΞRetryCount; }
			set { ΞRetryCount = value; } 
		}
		
		public static Field RetryCountMetadata
		{
			get { return Metadata.Fields.Get("RetryCount"); }
		}
		
		private BitVector32 ΞHasValue = new BitVector32();
		
		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}
		
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}
		#endregion
		
		#region Methods
		
		public static ITable<IS> Table()
		{
			return Database.GetTable<IS>();
		}
		
		public static ITable<T> Table<T>() where T: IS
		{
			return Database.GetTable<T>();
		}
		
		public static ITable<IS> Table(bool withCalculatedFields)
		{
			return Database.GetTable<IS>();
		}
		
		public static IQueryable<IS> ApplyParameters(IQueryable<IS> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			
			data = data.Where(parameters.GetFilter<IS>());
			
			if(!parameters.WithKilled)
				data = data.Where(_ => !_.Killed);
			
			return data;
		}
		
		public static RuleSet GetRuleSet(object _entity)
		{
			IS entity = _entity as IS;
			RuleSet ruleSet = new RuleSet();
			
			if(entity != null)
			{
				foreach(ITrait trait in entity.ΞTraits.GetActive(entity))
					ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
			}
			
			ruleSet.TurnRecommendedIntoRequired();
			
			if(entity?.Killed ?? false)
				ruleSet.ReadOnly();
			
			return ruleSet;
		}
		
		public IS()
		{
			DoConstruct();
		}
		
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			
			Guid oldRef = Ref;
			
			Ref = Guid.Empty;
			
			FamilyRef = Guid.Empty;
			
			Killed = false;
			
			OnMakeNew.Delegate?.Invoke(this, oldRef);
		}
		
		private void DoConstruct()
		{
			SendOut = true;
			ProcessIn = true;
			HistoryLifetime = 14;
			RetryCount = 10;
		}
		
		public static IQueryable<IS> Records(bool withKilled, bool withHidden)
		{
			IQueryable<IS> records = Table(true);
			
			if(!withKilled)
				records = records.Where(_ => !_.Killed);
			
			if(!withHidden)
				records = records.Where(_ => !_.Hidden);
			
			return records;
		}
		
		public static IQueryable<IS> Records()
		{
			return Records(false, false);
		}
		
		public static IQueryable<IS> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}
		
		public void GeneratePresentation()
		{
			Presentation = null;
			
			GetPresentation();
			
			if(Presentation == null || Presentation == "")
				Presentation = Name ?? "";
		}
		
		void GetPresentation()
		{
			Presentation = "Обмен: "+ Name;
		}
		
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("40bf6696-0be4-47fd-b0f5-97699f993a00"), @ref)
			       ?? defaultValue;
		}
		
		[Init]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("40bf6696-0be4-47fd-b0f5-97699f993a00");
			
			// Если нужна генерация нового заголовка для копий - надо (может быть) обнулить.
			
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new [] {"Numerator"});
			
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new [] {"Numerator"});
			
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			
			AfterStore.Add(e => Record.Update(e), "Presentation", new [] {"Numerator"});
			
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", new [] {"Numerator"});
		}
		
		public static IS Get(Guid @ref, bool withTableParts = false)
		{
			IS record = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(record == null, "C549B6378222.IS", "IS не найден."+ "Ref="+ @ref);
			
			return record;
		}
		
		public static IS TryGet(Guid @ref, bool withTableParts = false)
		{
			IS record = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			
			if(record != null && withTableParts)
				record.LoadTableParts();
			
			return record;
		}
		
		public void Write()
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				Complete();
				
				Calculate();
				
				Validate();
				
				Store();
				
				scope.Commit();
			}
		}
		
		public static void Write(IEnumerable<IS> records)
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				foreach(IS record in records)
				{
					record.Complete();
					
					record.Calculate();
					
					record.Validate();
				}
				
				Store(records);
				
				scope.Commit();
			}
		}
		
		public void Complete()
		{
			Ver = Guid.NewGuid();
			
			OnComplete.Delegate?.Invoke(this);
			
			DoComplete();
			
			ApplyRules();
			
			if(FamilyRef.IsNullOrEmpty())
				FamilyRef = Ref;
		}
		
		void DoComplete()
		{
			if(Period < 0)
				Period = 0;
		}
		
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			var onResult = new Action<IEnumerable<string>>(value => {
				foreach(var i in value)
				{
					result.Add(i);
				}
			});
			OnCalculate.Delegate?.Invoke(this, sources, onResult);
			return result;
		}
		
		public void Validate()
		{
			IS old = null;
			var getOld = new Func<IS>(() => {
				if(old == null && Ref != Guid.Empty)
				{
					using(Database.UseMarsClone())
					{
						old = TryGet(Ref);
					}
				}
				return old;
			});
			EntityDiff diff = null;
			var getDiff = new Func<EntityDiff>(() => {
				if(diff == null)
					diff = new Diff().Get(getOld(), this);
				return diff;
			});
			
			RuleSet ruleSet = GetRuleSet(this);
			string location = "Документ"+ (Presentation == null ? "" : ".\n("+ Presentation +")");
			ApplicationError.ThrowIf(ruleSet.Ref.Required == true && Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Ver.Required == true && Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Killed.Required == true && Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.LabelThumbprint.Required == true && LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Наименование': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Comment.Required == true && (Comment?.Trim() ?? "") == "", () => "Поле 'Комментарий': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.HistoryLifetime.Required == true && HistoryLifetime.IsNullOrEmpty(), () => "Поле 'Хранить историю, дней': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.SendOut.Required == true && SendOut.IsNullOrEmpty(), () => "Поле 'Отправлять исходящие сообщения': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.ProcessIn.Required == true && ProcessIn.IsNullOrEmpty(), () => "Поле 'Обрабатывать входящие сообщения': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.Period.Required == true && Period.IsNullOrEmpty(), () => "Поле 'Частота обработки': значение не указано. Расположение: "+ location);
			ApplicationError.ThrowIf(ruleSet.RetryCount.Required == true && RetryCount.IsNullOrEmpty(), () => "Поле 'Число попыток': значение не указано. Расположение: "+ location);
			
			Param.Validate(ΞParams, ruleSet.Param.Columns);
			
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}
		
		public void ApplyRules()
		{
			if(Ref.IsNullOrEmpty())
				Ref = DbId.New();
			
			if(Presentation != null && Presentation.Length > 255)
				Presentation = Presentation.Substring(0, 255);
			
			if(LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			
			LabelThumbprint = Guard.CreateLabel(this);
			
			Param.Complete(this, ΞParams);
			
			OnApplyRules.Delegate?.Invoke(this);
		}
		
		public void Store()
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				ΞPreStore();
				
				BeforeStore.Delegate?.Invoke(this);
				
				Database.InsertOrReplace(this);
				if(ΞParams != null)
				{
					Param.Table(Ref).Delete();
					
					Database.BulkCopy(ΞParams);
				}
				
				WriteLog();
				
				AfterStore.Delegate?.Invoke(this);
				
				DoAfterStore();
				
				scope.Commit();
			}
			
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}
		
		void DoAfterStore()
		{
			QueueProcessor.Schedule(this);
		}
		
		public static void Store(IEnumerable<IS> records)
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				foreach(IS record in records)
				{
					record.ΞPreStore();
					
					BeforeStore.Delegate?.Invoke(record);
				}
				
				Database.Merge(records);
				{
					Guid[] refs = records.Where(r => r.ΞParams != null).Select(a => a.Ref).ToArray();
					Param.Table().Where(_ => refs.Contains(_.OwnerRef)).Delete();
					Database.BulkCopy(records.Where(r => r.ΞParams != null).SelectMany(a => a.ΞParams));
				}
				
				WriteLog(records);
				
				foreach(IS record in records)
				{
					AfterStore.Delegate?.Invoke(record);
					record.DoAfterStore();
				}
				
				scope.Commit();
			}
			
			foreach(IS record in records)
				Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}
		
		void ΞPreStore()
		{
			string location = "Документ"+ (Presentation == null ? "" : ".\n("+ Presentation +")");
			
			if(Presentation != null && Presentation.Length > 255)
				Presentation = Presentation.Substring(0, 255);
			
			if(LookupText != null && LookupText.Length > 1000)
				LookupText = LookupText.Substring(0, 1000);
			
			ApplicationError.ThrowIf(Name != null && Name.Length > 100, () => "Поле 'Наименование' слишком длинное. Расположение: "+ location);
			
			ApplicationError.ThrowIf(Comment != null && Comment.Length > 4000, () => "Поле 'Комментарий' слишком длинное. Расположение: "+ location);
			
			
			IS.Param.ΞPreStore(this, ΞParams);
		}
		
		public static void Delete(Guid @ref)
		{
			IS oldItem;
			
			using(Database.UseMarsClone())
			{
				oldItem = IS.TryGet(@ref);
			}
			
			Delete(@ref, () => oldItem);
		}
		
		static void Delete(Guid @ref, Func<IS> getOld)
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				
				_Delete(@ref);
				
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				
				scope.Commit();
			}
		}
		
		static void _Delete(Guid @ref)
		{
			Param.Table(@ref).Delete();
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		
		void IRefObject._Delete() => _Delete(Ref);
		
		public void Delete() => Delete(Ref, () => this);
		
		public void Kill()
		{
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
			{
				BeforeKill.Delegate?.Invoke(this);
				
				Killed = true;
				Store();
				
				AfterKill.Delegate?.Invoke(this);
				
				scope.Commit();
			}
		}
		
		public void Revive()
		{
			OperationError.ThrowIf(Killed == false, "407823092DCC", "Запись не помечена как удаленная");
			
			using(TransactionScope scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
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
		
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		
		public static void WriteLog(IEnumerable<IS> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		
		public void AddLog(Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		
		public Log AddLog(Action<Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		
		public Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		
		Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;
		
		public IEnumerable<object> GetTablePart(string name)
		{
			switch(name)
			{
				case "Param":
					return Params;
				
				default:
					throw new OperationError("18E98E730B62", "Табличная часть не найдена: "+ name);
			}
		}
		
		public void RemoveEmptyLinesFromTableParts()
		{
			if(Params != null)
			{
				for(var i = Params.Count - 1; i >= 0; i--)
					if(Params[i].IsEmpty)
						Params.RemoveAt(i);
			}
		}
		
		public void LoadTableParts()
		{
			LoadParams();
		}
		
		public void LinkTableParts(bool finalize)
		{
			LinkParams(finalize);
		}
		
		[Init]
		static void ΞApiInitΞ()
		{
			Ref<IS>.Initialize();
			Array<Ref<IS>>.Initialize();
			OnDeserialized += e => e.LinkTableParts(true);
		}
		[OnDeserialized]
		void ΞOnDeserializedΞ(StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}
		public static UnsecuredGuard Guard
		{
			get { return new Ragtime.Security.UnsecuredGuard(); }
		}
		Ragtime.Security.IGuard IRefObject.Guard
		{
			get { return Guard; }
		}
		public static IQueryable<IS> PermittedRecords(bool withKilled)
		{
			return Guard.Permitted(Records(withKilled), a => a.LabelThumbprint);
		}
		public static IQueryable<IS> PermittedRecords()
		{
			return PermittedRecords(false);
		}
		
		#region Secure methods
		
		bool IRefObject.IsFolder { get { return false; } set{ } }
		
		public void GenerateLookupText()
		{
			FullTextBuilder builder = new FullTextBuilder();
			
			builder.Add(Presentation, false);
			
			LookupText = builder.Build();
		}
		
		[Init]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new [] {"Presentation"});
			
			OnComplete.Add(e =>
				{
					e.GenerateLookupText();
				}, "FullText", new [] {"Presentation"});
		}
		
		#endregion
		
		#region WithTraits
		
		public T GetTrait<T>(bool create = false) where T: ITrait
		{
			return ΞTraits.Get<T>(this, create);
		}
		
		public IEnumerable<ITrait> GetTraits()
		{
			return ΞTraits.GetActive(this);
		}
		
		public void SetTrait<T>(T value) where T: ITrait
		{
			ΞTraits.Set(this, value);
		}
		
		public void RemoveTrait<T>()
		{
			ΞTraits.Remove<T>();
		}
		
		ref Traits IRefObject.Traits { get { return ref ΞTraits; } }
		
		public static void OnQueryTrait<T>(Func<IS, T> handler) where T: ITrait
		{
			Traits.SetQueryTraitHandle(typeof(IS), typeof(T), a => handler(a as IS));
		}
		
		[Init]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(IS);
			
			if(! Ragtime.RefObject.Trait.Exists(type))
				return;
			
			BeforeMakeNew +=
				e => e.ΞTraits.GetAll(e, true);
				
			OnMakeNew +=
				(owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
				
			OnComplete +=
			   owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
			  
			OnCalculate +=
				(owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
			   
			OnValidate +=
				(owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
			
			OnApplyRules +=
				owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
				
			BeforeStore +=
				owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
				
			AfterStore +=
				owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
			
			BeforeDelete +=
				(ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			
			AfterDelete +=
				(ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
				
			BeforeKill +=
				owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
				
			AfterKill +=
				owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
			
			BeforeRevive +=
				owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
			
			AfterRevive +=
				owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
		}
		
		#endregion
		
		#region WithSlaves
		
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
		
		[Init]
		static void ΞSlavesInitΞ()
		{
			AfterStore.Add(
				e => {
					if(e.GetHasValue(1))
						Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
				});
			
			AfterDelete.Add(
				(@ref, getOld) => {
					Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<IS>(Metadata.Id, @ref);
				});
			
			AfterKill.Add(
				e => {
					Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<IS>(Metadata.Id, e.Ref);
					e.ΞSlaves = null;
					e.SetHasValue(1, false);
				});
			
			AfterRevive.Add(
				e => {
					Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<IS>(Metadata.Id, e.Ref);
					e.ΞSlaves = null;
					e.SetHasValue(1, false);
				});
			
			BeforeMakeNew.Add(
				e => {
					e.Slaves = e.Slaves;
				});
			
			OnMakeNew.Add((e, sourceRef) => {
					foreach(Ragtime.RefObject.IRefObject child in e.Slaves)
					{
						child.MakeNew();
					}
				});
		}
		
		#endregion
		
		#region Exchange
		
		IMetadataObject IExportable.Metadata { get { return Metadata; } }
		
		string IExportable.GetKey()
		{
			return Metadata.FullName +"["+ Ref +"]";
		}
		
		string IExportable.Title { get { return Metadata.Ui.Caption +" - "+ Presentation; } }
		
		void IExportable.Validate()
		{
			Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		}
		
		IEnumerable<IExportable> IExportable.GetSlaves()
		{
			return Slaves.Cast<IExportable>();
		}
		
		string IImportable.GetKey()
		{
			return Metadata.FullName+"["+ Ref +"]";
		}
		
		string IImportable.Title { get { return Metadata.Ui.Caption +" - "+ Presentation; } }
		
		bool IImportable.Prepare(JObject data)
		{
			return Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		}
		
		void IImportable.Write()
		{
			Write();
		}
		
		void IImportable.Delete(JObject data)
		{
			Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
		}
		
		#endregion
		
		#endregion // Methods
		
		#region TableParts
		
		private List<Param> ΞParams;
		
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		[MetadataLocationAttribute("Ragtime.Exchange", "Ragtime.Exchange.IS", "Ragtime.Exchange.IS", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.Exchange\\Src\\IS.metadata")]
		[MetadataItemAttribute(typeof(IS), "978ce158-f7cf-7af6-19b3-bdb2842ee438", "TableParts[Param]")]
		[MetadataAttribute(typeof(IS), "TableParts[Param]", false)]
		[Table("Ragtime_Exchange_IS_Param", IsColumnAttributeRequired=true)]
		public class Param
		{
			private Guid ΞOwnerRef;
			private IS ΞOwner;
			private int ΞN;
			private string ΞName;
			private string ΞDescription;
			private string ΞValue;
			
			#region Metadata
			
			public static Ragtime.Metadata.TablePart Metadata
			{
				get { return IS.Metadata.TableParts.Get("Param"); }
			}
			
			public TablePart GetMetadata() { return Metadata; }
			
			[Column("OwnerRef", DataType=DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0), 
			ColumnDeclaration(Name="OwnerRef", DataType=DataType.Guid)]
			public Guid OwnerRef
			{
				get { return ΞOwnerRef; }
				set { ΞOwnerRef = value; } 
			}
			
			public static Field OwnerRefMetadata
			{
				get { return Metadata.Fields.Get("OwnerRef"); }
			}
			
			[Association(ThisKey="OwnerRef", OtherKey="Ref", CanBeNull=true)]
			public IS Owner
			{
				get { return CodeHelper.GetCached(OwnerRef, ref ΞOwner); }
				set { CodeHelper.SetCached(ref ΞOwner, value, r => OwnerRef = r); } 
			}
			
			public string OwnerPresentation
			{
				get { return Ragtime.Presentation.Service.Get(Guid.Parse("40bf6696-0be4-47fd-b0f5-97699f993a00"), OwnerRef); }
			}
			
			[Column("N", DataType=DataType.Int32, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=1), 
			ColumnDeclaration(Name="N", DataType=DataType.Int32)]
			public int N
			{
				get { return ΞN; }
				set { ΞN = value; } 
			}
			
			public static Field NMetadata
			{
				get { return Metadata.Fields.Get("N"); }
			}
			
			[Column("Name", DataType=DataType.NVarChar, CanBeNull=true), 
			ColumnDeclaration(Name="Name", DataType=DataType.NVarChar, Length=50, Null=true)]
			public string Name
			{
				get { return ΞName; }
				set { ΞName = value; } 
			}
			
			public static Field NameMetadata
			{
				get { return Metadata.Fields.Get("Name"); }
			}
			
			[Column("Description", DataType=DataType.NVarChar, CanBeNull=true), 
			ColumnDeclaration(Name="Description", DataType=DataType.NVarChar, Length=250, Null=true)]
			public string Description
			{
				get { return ΞDescription; }
				set { ΞDescription = value; } 
			}
			
			public static Field DescriptionMetadata
			{
				get { return Metadata.Fields.Get("Description"); }
			}
			
			[Column("Value", DataType=DataType.NVarChar, CanBeNull=true), 
			ColumnDeclaration(Name="Value", DataType=DataType.NVarChar, Length=500, Null=true)]
			public string Value
			{
				get { return ΞValue; }
				set { ΞValue = value; } 
			}
			
			public static Field ValueMetadata
			{
				get { return Metadata.Fields.Get("Value"); }
			}
			#endregion
			
			public static ITable<Param> Table()
			{
				return Database.GetTable<Param>();
			}
			
			public static ITable<T> Table<T>() where T: Param
			{
				return Database.GetTable<T>();
			}
			
			public static ITable<Param> Table(bool withCalculatedFields)
			{
				return Database.GetTable<Param>();
			}
			
			public static IQueryable<Param> Records(bool withKilled, bool withHidden)
			{
				IQueryable<Param> records = Table(true);
				
				if(!withKilled)
					records = records.Where(_ => !_.Owner.Killed);
				
				if(!withHidden)
					records = records.Where(_ => !_.Owner.Hidden);
				
				return records;
			}
			
			public static IQueryable<Param> Records()
			{
				return Records(false, false);
			}
			
			public static IQueryable<Param> Records(bool withKilled)
			{
				return Records(withKilled, false);
			}
			
			public static IQueryable<Param> Records(Guid ownerRef)
			{
				return Records(true, true).Where(_ => _.OwnerRef == ownerRef);
			}
			
			public static IQueryable<Param> Table(Guid ownerRef)
			{
				return Table().Where(_ => _.OwnerRef == ownerRef);
			}
			
			public static IQueryable<Param> PermittedRecords(bool withKilled)
			{
				return Guard.Permitted(Records(withKilled), a => a.Owner.LabelThumbprint);
			}
			
			public static IQueryable<Param> PermittedRecords()
			{
				return PermittedRecords(false);
			}
			
			public Param Clone()
			{
				var copy = new Param();
				
				copy.OwnerRef = OwnerRef;
				copy.N = N;
				copy.Name = Name;
				copy.Description = Description;
				copy.Value = Value;
				
				copy.OwnerRef = Guid.Empty;
				
				return copy;
			}
			
			public static void Complete(IS owner, List<Param> items)
			{
				if(items != null)
				{
					for(var i = 0; i < items.Count; i++)
					{
						var item = items[i];
						
						item.N = i + 1;
						
						item.Owner = owner;
						
					}
				}
			}
			
			public static void Validate(List<Param> items, RuleSet ruleSet)
			{
				if(items != null)
				{
					foreach(var item in items)
					{
						ApplicationError.ThrowIf(ruleSet.Owner.Required == true && item.OwnerRef.IsNullOrEmpty(), () => "Поле 'Объект-владелец': значение не указано. Расположение: "+ "Param, строка "+ item.N);
						ApplicationError.ThrowIf(ruleSet.N.Required == true && item.N.IsNullOrEmpty(), () => "Поле '№': значение не указано. Расположение: "+ "Param, строка "+ item.N);
						ApplicationError.ThrowIf(ruleSet.Name.Required == true && (item.Name?.Trim() ?? "") == "", () => "Поле 'Name': значение не указано. Расположение: "+ "Param, строка "+ item.N);
						ApplicationError.ThrowIf(ruleSet.Description.Required == true && (item.Description?.Trim() ?? "") == "", () => "Поле 'Описание': значение не указано. Расположение: "+ "Param, строка "+ item.N);
						ApplicationError.ThrowIf(ruleSet.Value.Required == true && (item.Value?.Trim() ?? "") == "", () => "Поле 'Значение': значение не указано. Расположение: "+ "Param, строка "+ item.N);
					}
				}
			}
			
			internal static void ΞPreStore(IS owner, List<Param> items)
			{
				if(items != null)
				{
					for(var i = 0; i < items.Count; i++)
					{
						var item = items[i];
						
						string location = $"Param, строка {item.N}";
						
						item.N = i + 1;
						
						item.Owner = owner;
						
						ApplicationError.ThrowIf(item.Name != null && item.Name.Length > 50, () => "Поле 'Name' слишком длинное. Расположение: "+ location);
						
						ApplicationError.ThrowIf(item.Description != null && item.Description.Length > 250, () => "Поле 'Описание' слишком длинное. Расположение: "+ location);
						
						ApplicationError.ThrowIf(item.Value != null && item.Value.Length > 500, () => "Поле 'Значение' слишком длинное. Расположение: "+ location);
						
					}
				}
			}
			
			public bool IsEmpty
			{
				get
				{
					return Description.IsNullOrEmpty() && Value.IsNullOrEmpty();
				}
			}
			
			[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
			public class RuleSet: Ragtime.ViewModel.IRuleSet
			{
				public Ragtime.ViewModel.FieldState Owner = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				public Ragtime.ViewModel.FieldState N = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				public Ragtime.ViewModel.FieldState Description = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public Ragtime.ViewModel.FieldState Value = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
				
				public RuleSet()
				{
				}
				
				public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
				{
					if(action == null)
						return;
					
					action(Owner);
					action(N);
					action(Name);
					action(Description);
					action(Value);
					
				}
				
				public void ReadOnly() => ForEach(a => a.ReadOnly = true);
				public void TurnRecommendedIntoRequired() => ForEach(a => {
						if(a.Recommended == true)
							a.Required = true;
					});
			}
		}
		
		public List<Param> Params
		{
			get
			{
				LoadParams();
				return ΞParams;
			}
			set => ΞParams = value;
		}
		
		public void LoadParams()
		{
			if(ΞParams == null)
			{
				List<Param> loaded;
				
				if(Ref == Guid.Empty)
					loaded = new List<Param>();
				else
				{
					using(Database.UseMarsClone())
					{
						loaded = Param.Records(Ref).ToList();
					}
				}
				
				ΞParams = loaded;
				
				LinkParams(false);
			}
		}
		
		public void LinkParams(bool finalize)
		{
			if(finalize)
				ΞParams = ΞParams ?? new List<Param>();
			
			if(ΞParams != null)
			{
				foreach(Param record in ΞParams)
					record.Owner = this;
			}
		}
		#endregion
		
		#region Parameters
		
		[MetadataAttribute(typeof(IS), "Parameters", true)]
		public class Parameters: Ragtime.Data.Parameters
		{
			public new static Ragtime.Metadata.Parameter.Collection Metadata
			{
				get { return IS.Metadata.Parameters; }
			}
			
			public bool WithKilled { get; set; }
			
			public static Ragtime.Metadata.Parameter WithKilledMetadata
			{
				get { return Metadata.Get("WithKilled"); }
			}
			
			public override void Complete()
			{
				if(!HasValue("WithKilled"))
					WithKilled = false;
			}
			
			public override void Validate()
			{
				ValidateRequired(Metadata);
			}
			
			public new TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}
		
		#endregion // IS.Parameters
		
		#region RuleSet
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet: Ragtime.ViewModel.IRuleSet
		{
			public Ragtime.ViewModel.FieldState Ref;
			public Ragtime.ViewModel.FieldState FamilyRef;
			public Ragtime.ViewModel.FieldState Presentation;
			public Ragtime.ViewModel.FieldState Hidden;
			public Ragtime.ViewModel.FieldState Log;
			[JsonIgnore]
			public Ragtime.ViewModel.FieldState Slaves;
			public Ragtime.ViewModel.FieldState Ver;
			public Ragtime.ViewModel.FieldState Killed;
			[JsonIgnore]
			public Ragtime.ViewModel.FieldState LabelThumbprint;
			[JsonIgnore]
			public Ragtime.ViewModel.FieldState LookupText;
			public Ragtime.ViewModel.FieldState Name;
			public Ragtime.ViewModel.FieldState Comment;
			public Ragtime.ViewModel.FieldState HistoryLifetime;
			public Ragtime.ViewModel.FieldState SendOut;
			public Ragtime.ViewModel.FieldState ProcessIn;
			public Ragtime.ViewModel.FieldState Period;
			public Ragtime.ViewModel.FieldState RetryCount;
			public Ragtime.ViewModel.TableFieldState<Param.RuleSet> Param;
			public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits;
			
			public RuleSet()
			{
				Ref = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				FamilyRef = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				Presentation = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Hidden = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				Log = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				Slaves = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				Ver = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				Killed = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
				LabelThumbprint = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
				LookupText = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Name = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Comment = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				HistoryLifetime = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				SendOut = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				ProcessIn = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Period = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				RetryCount = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Param = new Ragtime.ViewModel.TableFieldState<Param.RuleSet>(new Param.RuleSet()) { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
				Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
			}
			
			public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
			{
				if(action == null)
					return;
				
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Name);
				action(Comment);
				action(HistoryLifetime);
				action(SendOut);
				action(ProcessIn);
				action(Period);
				action(RetryCount);
				action(Param);
				
				Param.Columns.ForEach(action);
				
				foreach(var t in Traits.Values)
					t.ForEach(action);
			}
			
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => {
					if(a.Recommended == true)
						a.Required = true;
				});
		}
		#endregion
		
		#region DataService
		
		[Ragtime.DataService.ServiceAttribute("Ragtime.Exchange.IS")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.MethodAttribute]
			public static void Query40bf66960be447fdb0f597699f993a00(Ragtime.DataService.Call call)
			{
				IS[] data = IS.PermittedRecords().Where(call.TryGetParam<DynamicFilter<IS>>("filter")).ToArray();
				call.SetResult(data, new SerializerSettings());
			}
			
			[Ragtime.DataService.MethodAttribute]
			public static void Query978ce158f7cf7af619b3bdb2842ee438(Ragtime.DataService.Call call)
			{
				IS.Param[] data = IS.Param.PermittedRecords().Where(call.TryGetParam<DynamicFilter<IS.Param>>("filter")).ToArray();
				call.SetResult(data, new SerializerSettings());
			}
		}
		
		#endregion
		
		#region Diff
		
		public class Diff
		{
			public EntityDiff Get(IS a, IS b)
			{
				CompareIS(a, b);
				return _Result.Build();
			}
			
			EntityDiff.Builder _Result = new EntityDiff.Builder();
					
			bool CompareIS(IS a, IS b)
			{
				var isChanged = false;
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Comment"), a.Comment != b.Comment);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("HistoryLifetime"), a.HistoryLifetime != b.HistoryLifetime);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("SendOut"), a.SendOut != b.SendOut);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("ProcessIn"), a.ProcessIn != b.ProcessIn);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("Period"), a.Period != b.Period);
				
				isChanged |= _Result.Set(IS.Metadata.Fields.GetGetter("RetryCount"), a.RetryCount != b.RetryCount);
				
				isChanged |= CompareParam(a.Params, b.Params);
				
				return isChanged;
			}
			
			bool CompareIS(IReadOnlyList<IS> a, IReadOnlyList<IS> b)
			{
				var isChanged = false;
				
				if(a == b)
					isChanged = false;
				else if(a == null || b == null)
					isChanged = true;
				else if(a.Count != b.Count)
					isChanged = true;
				else
				{
					for(int i = 0; i < a.Count; i++)
					{
						if(CompareIS(a[i], b[i]))
						{
							isChanged = true;
							break;
						}
					}
				}
				
				return _Result.Set(Metadata, isChanged);
			}
			
			bool CompareParam(Param a, Param b)
			{
				var isChanged = false;
				
				isChanged |= _Result.Set(IS.Param.Metadata.Fields.GetGetter("OwnerRef"), a.OwnerRef != b.OwnerRef);
				
				isChanged |= _Result.Set(IS.Param.Metadata.Fields.GetGetter("N"), a.N != b.N);
				
				isChanged |= _Result.Set(IS.Param.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				
				isChanged |= _Result.Set(IS.Param.Metadata.Fields.GetGetter("Description"), a.Description != b.Description);
				
				isChanged |= _Result.Set(IS.Param.Metadata.Fields.GetGetter("Value"), a.Value != b.Value);
				
				return isChanged;
			}
			
			bool CompareParam(IReadOnlyList<Param> a, IReadOnlyList<Param> b)
			{
				var isChanged = false;
				
				if(a == b)
					isChanged = false;
				else if(a == null || b == null)
					isChanged = true;
				else if(a.Count != b.Count)
					isChanged = true;
				else
				{
					for(int i = 0; i < a.Count; i++)
					{
						if(CompareParam(a[i], b[i]))
						{
							isChanged = true;
							break;
						}
					}
				}
				
				return _Result.Set(Param.Metadata, isChanged);
			}
					
		}
		
		#endregion
		
		#region Events
		
		public static Event<EntityEventHandler<IS>> BeforeMakeNew = new Event<EntityEventHandler<IS>>();
		public static Event<Ragtime.RefObject.NewEventHandler<Guid, IS>> OnMakeNew = new Event<Ragtime.RefObject.NewEventHandler<Guid, IS>>();
		public static Event<EntityEventHandler<IS>> OnComplete = new Event<EntityEventHandler<IS>>();
		public static Event<Ragtime.Calculation.CalculationEventHandler<IS>> OnCalculate = new Event<Ragtime.Calculation.CalculationEventHandler<IS>>();
		public static Event<Ragtime.RefObject.ValidateEventHandler<IS>> OnValidate = new Event<Ragtime.RefObject.ValidateEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> OnApplyRules = new Event<EntityEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> BeforeStore = new Event<EntityEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> AfterStore = new Event<EntityEventHandler<IS>>();
		public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, IS>> BeforeDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, IS>>();
		public static Event<Ragtime.RefObject.DeleteEventHandler<Guid, IS>> AfterDelete = new Event<Ragtime.RefObject.DeleteEventHandler<Guid, IS>>();
		public static Event<EntityEventHandler<IS>> BeforeKill = new Event<EntityEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> AfterKill = new Event<EntityEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> BeforeRevive = new Event<EntityEventHandler<IS>>();
		public static Event<EntityEventHandler<IS>> AfterRevive = new Event<EntityEventHandler<IS>>();
		public static Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();
		
		#endregion
		
		private struct Info
		{
			public Func<IS> Get;
			public Func<IS> Create;
		}
	}
}
