using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.ViewModel;
using StackExchange.Redis;

namespace Ragtime.StateModel
{
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACmVTwW7aQBD9lWXPMdgJbRLJJgqBRKhND3FV9RY5ZkMsYTuyTQU9BdJDq7TKpcce2n4BTYIKBcwvjL+kv9C3xm6IOO16Zue9N2/Gf6cLfa/rttk7EYSO7xlcK6qcCc/2m47XMngnOld2+F5Fb3jn/olosUbT4Af17X11S9OUsrq7q5SrO2Wlqj6rK7XNsrp9uKVVtf3nnL2yXBFeWrYw+InVihxXFM3IisSx3xTtZdrg9W4kPMnMmWlfCNd6kwvZ5BW95tsV+k7DpJ98pHFyRSOa47xlCAwQHiTXSR+hmCaMZjge8GJKY70kK3Uz8gOrJTKqTMTpo4jTFfZSRS8oCisUGH2lKSjoNwg+gW2Q3LDkC/hiuqeYpSruEYcE3IeMFjjGoIe45JZGCPdR/0jzn+WoYwXNjWVBnLYQ4wO4fyRMTPMsRXdAuVrBSsmnyWc8RMUds0Ml+UBDmqDZkdSsKOhW2J3AiXqs5oTWWVtgUFHQEWlrh45oNzMfXvcuRaPJmTwNftRxcIddBqefaGOx9r4Rmk7LMy+EiPKiM99v50U/oCSG6lk6IKl9KCfC5ByWPdIM86Jf6StpVzqnhczCsskaX2pczuR4IF0SreyBtCad90giZ1YiiOWg0RpgzYqsHC+MAux1DvlNOgy9D6nmeXIDQNj79vil9HfZFbZMYma7VDSd94Bxre4azYHvukLKfcr0tFBT8Xuh8IXosbQ4zAeykfWNZCn72Sr/AFzJaS+fAwAA", true)]
	[Ragtime.Metadata.MetadataLocation("Ragtime", "Ragtime.StateModel.Extension", "Ragtime.StateModel.Extension", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\StateModel\\Extension.metadata")]
	[Ragtime.Metadata.MetadataItem(typeof(Extension), "ce7a0311-4099-4b84-b05e-d2407f31b1a6", "")]
	[Table("Ragtime_StateModel_Extension", IsColumnAttributeRequired = true)]
	public class Extension: InfoReg.IItem, IAny
	{
		[Ui]
		public static Ragtime.Metadata.StateModel GetExtensionStateModel(Guid typeId, int state)
		{
			new StateModelGuard().CheckPermission(new ViewAction());

			var refObject=Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeId,true);

			Ragtime.Metadata.StateModel.Builder builder;
			var extension=Records().Where(_=>_.TypeId==typeId && _.State==state).FirstOrDefault();
			if(extension!=null)
			{
				if(extension.IsSignSheet) throw new ApplicationError("К данному состоянию привязан лист подписания. Изменения должны вносится через окно настройки сбора подписей.");
				builder=new Ragtime.Metadata.StateModel.Parser().Parse(XElement.Parse(extension.Data));
			}
			else
				builder=new Ragtime.Metadata.StateModel.Builder(null);

			builder.Doc.Remarks.Value=extension?.Comment;
			return builder.Build(refObject, null, 0);
		}

		[Ui]
		public static void SetExtensionStateModel(Guid typeId, int state, Ragtime.Metadata.Dto.StateModel stateModel, Ragtime.Metadata.Dto.State[] builtInStates, Ragtime.Metadata.Dto.Transition[] builtInTransitions, Ragtime.Metadata.Dto.State[] deletedStates)
		{
			new StateModelGuard().CheckPermission(new UpdateAction());

			var extension=Records().Where(_=>_.TypeId==typeId && _.State==state).FirstOrDefault();
			if(extension!=null)
			{
				if(extension.IsSignSheet) throw new ApplicationError("К данному состоянию привязан лист подписания. Изменения должны вносится через окно настройки сбора подписей.");
			}

			stateModel.States=stateModel.States.Concat(builtInStates).ToArray();
			stateModel.Transitions=stateModel.Transitions.Concat(builtInTransitions).ToArray();

			using(var transaction=Database.Current.EnterTransaction())
			{
				Extend(typeId, state, stateModel);
				if(deletedStates.Length>0)
				{
					var extendedStates=deletedStates.Select(a => a.Value).ToArray();
					var baseState=Ragtime.Metadata.State.GetBaseValue(deletedStates[0].Value);
					Ragtime.RefObject.Data.MoveToBaseState(typeId,extendedStates,baseState);
				}

				transaction.Commit();
			}
		}

		private static void Extend(Guid typeId, int extendedStateValue, Ragtime.Metadata.Dto.StateModel extension)
		{
			var refObject=Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeId,true);
			var stateModel=refObject.StateModel;
			var extendedState=stateModel.GetState(extendedStateValue);
			var usedTransitions=stateModel.Transitions.Where(a=>a.FromState==extendedState || a.ToState==extendedState).ToDictionary(a=>a.Name);
			var usedStates=usedTransitions.Values.SelectMany(a=>new[] {a.FromState,a.ToState}).Distinct().ToDictionary(a=>a.Name);

			var srcStates=new Dictionary<string,Ragtime.Metadata.Dto.State>();
			var srcTransitions=new Dictionary<string,Ragtime.Metadata.Dto.Transition>();
			foreach(var a in usedStates.Values)
			{
				srcStates[a.Name]=new Ragtime.Metadata.Dto.State()
				{
					Value=a.Value,
					Name=a.Name,
					Ui=new Ragtime.Metadata.Dto.StateUi()
					{
						Caption=a.Ui.Caption
					}
				};
			}

			foreach(var a in usedTransitions.Values)
			{
				srcTransitions[a.Name]=new Ragtime.Metadata.Dto.Transition()
				{
					Name=a.Name,
					From=a.From,
					To=a.To,
					Ui=new Ragtime.Metadata.Dto.TransitionUi()
					{
						Caption=a.Ui.Caption
					}
				};
			}

			foreach(var a in extension.States)
			{
				if(!srcStates.ContainsKey(a.Name))
				{
					if(a.UserValue==0) throw new ApplicationError("Во всех дополнительных статусах необходимо указать ненулевой уникальный код");
					if(a.Ui==null || a.Ui.Caption.IsNullOrEmpty()) throw new ApplicationError("Во всех дополнительных статусах необходимо указать наименование");
					srcStates[a.Name]=a;
				}
			}

			foreach(var a in extension.Transitions)
			{
				if(!srcTransitions.ContainsKey(a.Name))
				{
					if(a.Ui==null || a.Ui.Caption.IsNullOrEmpty()) throw new ApplicationError("Во всех дополнительных переходах необходимо указать наименование");
					if(a.From.IsNullOrEmpty() || a.To.IsNullOrEmpty()) throw new ApplicationError("Во всех дополнительных переходах необходимо указать исходный/целевой статусы");
					if(!srcStates.ContainsKey(a.From)) throw new ApplicationError("Исходный статус не найден: "+a.From);
					if(!srcStates.ContainsKey(a.To)) throw new ApplicationError("Целевой статус не найден: "+a.To);
					srcTransitions[a.Name]=a;
				}
			}

			foreach(var a in srcStates.Values)
			{
				if(a.Ui.Forward.IsNotNullOrEmpty() && !srcTransitions.ContainsKey(a.Ui.Forward)) throw new ApplicationError("Прямой переход не найден: "+a.Ui.Forward);
				if(a.Ui.Backward.IsNotNullOrEmpty() && !srcTransitions.ContainsKey(a.Ui.Backward)) throw new ApplicationError("Обратный переход не найден: "+a.Ui.Backward);
			}

			foreach(var a in extension.States)
			{
				if(a.Ui.Forward.IsNotNullOrEmpty() && srcTransitions.ContainsKey(a.Ui.Forward)) srcStates[a.Name].Ui.Forward=a.Ui.Forward;
				if(a.Ui.Backward.IsNotNullOrEmpty() && srcTransitions.ContainsKey(a.Ui.Backward)) srcStates[a.Name].Ui.Backward=a.Ui.Backward;
			}

			foreach(var a in extension.Transitions)
			{
				if(srcTransitions.ContainsKey(a.Name))
				{
					srcTransitions[a.Name].Ui.Hidden=a.Ui.Hidden;
				}
			}

			var builder=new Ragtime.Metadata.StateModel.Builder(null);

			foreach(var a in srcStates.Values)
			{
				var state=new Ragtime.Metadata.State.Builder(builder);
				state.Name.Value=a.Name;

				if(usedStates.ContainsKey(a.Name))
				{
					state.Value.Value=a.Value;
				}
				else
				{
					state.SetUserValue(a.Value,a.UserValue);
				}

				state.Ui.Caption.Value=a.Ui.Caption;
				state.Ui.Forward.Value=a.Ui.Forward;
				state.Ui.Backward.Value=a.Ui.Backward;

				builder.States.Add(state);
			}

			foreach(var a in srcTransitions.Values)
			{
				var transition=new Ragtime.Metadata.Transition.Builder(builder);
				transition.Name.Value=a.Name;
				transition.SetId(refObject.FullName,a.Name);

				if(!usedTransitions.ContainsKey(a.Name)) transition.IsUser.Value=true;

				transition.From.Value=a.From;
				transition.To.Value=a.To;
				transition.Ui.Caption.Value=a.Ui.Caption;
				transition.Ui.Hidden.Value=a.Ui.Hidden;
				builder.Transitions.Add(transition);
			}

			var newStateModel=builder.Build(refObject, null, 0);
			
			using(var writer=new StringWriter())
			{
				using(var xmlWriter=XmlWriter.Create(writer))
				{
					new Ragtime.Metadata.StateModel.Serializer().Serialize("StateModel",newStateModel,xmlWriter);
				}

				var record=new Extension()
				{
					TypeId=typeId,
					State=extendedStateValue,
					Data=writer.ToString(),
					Comment=extension.Doc?.Remarks
				};
				record.Write();
			}

			Enum.Record.Update(newStateModel.StateEnum);
		}

		[Ui]
		public static void Remove(Guid typeId, int state)
		{
			new StateModelGuard().CheckPermission(new UpdateAction());

			var extension=Records().Where(_=>_.TypeId==typeId && _.State==state).FirstOrDefault();
			if(extension!=null)
			{
				if(extension.IsSignSheet) throw new ApplicationError("К данному состоянию привязан лист подписания. Изменения должны вносится через окно настройки сбора подписей.");
				extension.Delete();
			}
		}

		[Ui]
		public static Ragtime.Metadata.StateModel GetBuiltInStateModel(Guid typeId)
		{
			var refObject=Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeId,true);
			return refObject.StateModel;
		}

		public static Ragtime.Metadata.InfoReg Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Extension),true);

		public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

		[Column("TypeId", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "TypeId", DataType = LinqToDB.DataType.Guid)]
		public Guid TypeId { get; set; }

		public static Field TypeIdMetadata => Metadata.Fields.Get("TypeId");

		[Column("IsSignSheet", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "IsSignSheet", DataType = LinqToDB.DataType.Boolean)]
		public bool IsSignSheet { get; set; }

		public static Field IsSignSheetMetadata => Metadata.Fields.Get("IsSignSheet");

		[Column("State", CanBeNull = false, DataType = LinqToDB.DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
		[ColumnDeclaration(Name = "State", DataType = LinqToDB.DataType.Int32)]
		public int State { get; set; }

		public static Field StateMetadata => Metadata.Fields.Get("State");

		[Column("Data", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Data", DataType = LinqToDB.DataType.NVarChar, Length = int.MaxValue, Null = true)]
		public string Data { get; set; }

		public static Field DataMetadata => Metadata.Fields.Get("Data");

		[Column("Comment", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Comment", DataType = LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
		public string Comment { get; set; }

		public static Field CommentMetadata => Metadata.Fields.Get("Comment");

		public static ITable<Extension> Table() => Database.GetTable<Extension>();

		public static ITable<T> Table<T>() where T : Extension => Database.GetTable<T>();

		public static ITable<Extension> Table(bool withCalculatedFields) => Database.GetTable<Extension>();

		public static RuleSet GetRuleSet(object _entity)
		{
			return new RuleSet();
		}

		public static UnsecuredGuard Guard => new UnsecuredGuard();

		public static IQueryable<Extension> Records() => Table(true);

		public static IQueryable<Extension> PermittedRecords() => Records();

		public static Extension Get(Guid typeId, int state)
		{
			var record=TryGet(typeId,state);
			OperationError.ThrowIf(record==null,"BD5C7A262C66.Extension","Extension: record not found");
			return record;
		}

		public static Extension TryGet(Guid typeId, int state) => Records().Where(_=>_.TypeId==typeId && _.State==state).FirstOrDefault();

		public void Write() => Write(new List<Extension>() {this}, rr=>
		{
			foreach(var record in rr)
			{
				Database.InsertOrReplace(record);
			}
		});

		public static void Write(IEnumerable<Extension> records) => Write(records, rr=>Database.Merge(rr,500));

		private static void Write(IEnumerable<Extension> records, Action<IEnumerable<Extension>> doWrite)
		{
			Complete(records);
			Validate(records);
			using(var transaction=Database.Current.EnterTransaction())
			{
				BeforeWrite.Delegate?.Invoke(records);
				doWrite(records);
				AfterWrite.Delegate?.Invoke(records);
				transaction.Commit();
			}
		}

		public static void Complete(IEnumerable<Extension> records)
		{
			if(records!=null)
			{
				ApplyRules(records);
			}
		}

		public static void ApplyRules(IEnumerable<Extension> records)
		{
			if(records!=null)
			{
				foreach(var record in records)
				{
				}
			}
		}

		public static void Validate(IEnumerable<Extension> records)
		{
			if(records!=null)
			{
				foreach(var record in records)
				{
					ApplicationError.ThrowIf(record.Comment!=null && record.Comment.Length>100, ()=>"Поле 'Comment' слишком длинное. ");
				}
			}
		}

		public void Delete()
		{
			var filter=new Filter() {TypeId=TypeId, State=State};
			Delete(filter);
		}

		public static void Delete(Guid? typeId = null, int? state = null)
		{
			Delete(new Filter() {TypeId=typeId, State=state});
		}

		public static void Delete(Filter filter)
		{
			using(var transaction=Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(filter);
				var records=Records();
				if(filter.TypeId.HasValue) records=records.Where(_=>_.TypeId==filter.TypeId);
				if(filter.State.HasValue) records=records.Where(_=>_.State==filter.State);
				if(filter.TypeIdSet!=null) records=records.Where(_=>filter.TypeIdSet.Contains(_.TypeId));
				if(filter.StateSet!=null) records=records.Where(_=>filter.StateSet.Contains(_.State));
				LinqExtensions.Delete(records);
				AfterDelete.Delegate?.Invoke(filter);
				transaction.Commit();
			}
		}

		[Ragtime.Runtime.Init]
		private static void Initialize()
		{
			DoInitializeDatabase();
		}

		private static void DoInitializeDatabase()
		{
			AfterWrite+=new InfoReg.WriteEventHandler<Extension>(records=>
			{
				if(records!=null)
				{
					foreach(var record in records)
					{
						Ragtime.StateModel.Metadata.ClearExtensionCache(record.TypeId);
					}
				}
			});
			AfterDelete+=new InfoReg.DeleteEventHandler<Filter>(filter=>
			{
				if(filter!=null && filter.TypeId.HasValue) Ragtime.StateModel.Metadata.ClearExtensionCache(filter.TypeId.Value);
			});
		}

		public static Event<InfoReg.WriteEventHandler<Extension>> BeforeWrite=new Event<InfoReg.WriteEventHandler<Extension>>();
		public static Event<InfoReg.WriteEventHandler<Extension>> AfterWrite=new Event<InfoReg.WriteEventHandler<Extension>>();
		public static Event<InfoReg.DeleteEventHandler<Filter>> BeforeDelete=new Event<InfoReg.DeleteEventHandler<Filter>>();
		public static Event<InfoReg.DeleteEventHandler<Filter>> AfterDelete=new Event<InfoReg.DeleteEventHandler<Filter>>();

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet: IRuleSet
		{
			public FieldState TypeId=new FieldState() {ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public FieldState IsSignSheet=new FieldState() {ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public FieldState State=new FieldState() {ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public FieldState Data=new FieldState() {ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};
			public FieldState Comment=new FieldState() {ReadOnly=false, Hidden=false, Required=false, Recommended=false, Disabled=false};

			public void ForEach(Action<FieldState> action)
			{
				if(action==null) return;
				action(TypeId);
				action(IsSignSheet);
				action(State);
				action(Data);
				action(Comment);
			}

			public void ReadOnly() => ForEach(a=>a.ReadOnly=true);

			public void TurnRecommendedIntoRequired() => ForEach(a=>
			{
				if(a.Recommended==true) a.Required=true;
			});
		}

		public class Filter
		{
			public Guid? TypeId;
			public Guid[] TypeIdSet;
			public int? State;
			public int[] StateSet;
		}

		[Ragtime.DataService.Service("Ragtime.StateModel.Extension")]
		internal class ExtensionDataService
		{
			[Ragtime.DataService.Method]
			public static void Query(Ragtime.DataService.Call call)
			{
				var records=DynamicFilterHelper.Where(Extension.PermittedRecords(), call.TryGetParam<DynamicFilter<Extension>>("filter")).ToArray();
				call.SetResult(records, new Ragtime.Serialization.SerializerSettings(false, true, default(Ragtime.Serialization.SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
			}
		}
	}

	public static class Log
	{
		public const string OpTransition="Статусная модель: Переход";
		public const string OpTransitionFailed="Статусная модель: Неудачная попытка перехода";
		public const string OpRepost="Статусная модель: Перепроведение";

		public static Ragtime.Log SuccessTransition(Guid @ref, Ragtime.Metadata.Transition transition, Ragtime.Metadata.Transition builtInTransition, Guid userRef, string comment=null)
		{
			var result=new Ragtime.Log()
			{
				Ref=@ref,
				Op=OpTransition,
				Description=transition.Ui.Caption+": "+transition.FromState.Ui.Caption+" => "+transition.ToState.Ui.Caption,
				LongDescription="Переход "+transition.Ui.Caption+": из состояния "+transition.FromState.Ui.Caption+" в состояние "+transition.ToState.Ui.Caption+". "+comment
			};

			result.SetData(new TransitionData()
			{
				SchemaVersion=2,
				TransitionName=transition.Name,
				IsUser=transition.IsUser,
				BuiltInTransitionName=builtInTransition?.Name,
				FromStateName=transition.FromState.Name,
				FromStateValue=transition.FromState.Value,
				ToStateName=transition.ToState.Name,
				ToStateValue=transition.ToState.Value,
				UserRef=userRef
			});

			return result;
		}

		public static Ragtime.Log TransitionFailed(Ragtime.Metadata.Transition transition, string errorMessage)
		{
			var result=new Ragtime.Log()
			{
				Op=OpTransitionFailed,
				Description=transition.Ui.Caption+": Неудачный переход "+transition.FromState.Ui.Caption+" => "+transition.ToState.Ui.Caption,
				LongDescription="Переход не выполнен. Причина: "+errorMessage+"."
			};

			return result;
		}

		public static Ragtime.Log Repost(Ragtime.Metadata.State state, Guid userRef, string comment=null)
		{
			var result=new Ragtime.Log()
			{
				Op=OpRepost,
				Description="Перепроведение: "+state.Ui.Caption,
				LongDescription="Перепроведение в состоянии "+state.Ui.Caption+". "+comment
			};

			return result;
		}

		public class TransitionData
		{
			public int SchemaVersion { get; set; }

			public string FromStateName { get; set; }
			public int FromStateValue { get; set; }

			public string ToStateName { get; set; }
			public int ToStateValue { get; set; }

			public string TransitionName { get; set; }
			public string BuiltInTransitionName { get; set; }
			public bool IsUser { get; set; }

			public Guid UserRef { get; set; }
		}
	}
}
