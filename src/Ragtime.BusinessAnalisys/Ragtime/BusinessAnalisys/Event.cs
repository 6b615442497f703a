using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Xml.Linq;
using System.Collections.Generic;
using Ragtime;
using Ragtime.Client;
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Data;
using Ragtime.Metadata;
using Ragtime.Serialization;
using Ragtime.Data;
using Ragtime.Calculation;
using Ragtime.TableViewer;

namespace Ragtime.BusinessAnalisys
{
	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
	[Ragtime.Metadata.MetadataAttribute(@"H4sIAAAAAAAACn2SzU7CQBDHX2WzZ1pQ+WpCIfKVcBEjejZrO5I1pSXdrYInIdGLB55AE99AicTv+grbJ/EVnEJR8OBlt/uf2fn/ZrZfb5+lyqDnkFPwBfdck27oGUrAtTybu12TBvJYK9JKubQHx+2jE7AkadkmreUKhVrDqGtNI7+hZbOZLc3IFPNaNWM0mvli0WhW65TssB6IPrPApHusK3kP9GoguAtCbLvM4WIoFkkmbZyCK2m5dMBJjfXlHEXdqVA9RNfRWD2rGV0Gdp3AZ856OJpQki6XOmAFPpdDUueCHTmApNIPYBGTns+6kPglPId/eQ4XIPGFJgfHTtLbffBZbI5joKTuWWh/qz7VLLpQ99FVDJAiakrio3pXryheEtxChAtRDNULUR+xqkL1iOnjaBRNSDTC40qHWH3fW3FLFL0l2mcu+CvdrMK1bEr2h338EtLHV6Mk6VXv8HNUc/iif67EKyUHXP8d9g2SP6kprh8LmP9KbuZy85ot14bBEgNt5h5ifV6pmA9z0z+/UPkbnf4Pb3cCAAA=", true)]
	[Ragtime.Metadata.MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Event", "Ragtime.BusinessAnalisys.Event", @"C:\Work\Ragtime\Ragtime.PG\Main\BusinessAnalisys\Ragtime.BusinessAnalisys\Src\Event\Event.metadata")]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(Event), "c577ce9d-f961-4403-9086-b09ef6889fbd", @"")]
	[LinqToDB.Mapping.TableAttribute("Ragtime_BusinessAnalisys_Event", IsColumnAttributeRequired = true)]
	public partial class Event : Ragtime.BusinessAnalisys.Schema.IElement, Ragtime.BusinessAnalisys.Schema._IElement, ISupportsDataFlow, Ragtime.RefObject.IRefObject, Ragtime.RefObject.IReferencable, Ragtime.Security.IAny, Ragtime.RefObject.IHasFulltextLookup, Ragtime.RefObject.ISlave, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{

		#region Events

		/// <summary>
		/// Перед созданием новой копии (MakeNew())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> BeforeMakeNew = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// При создании новой копии (MakeNew())
		/// </summary>
		public static Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, Event>> OnMakeNew = new Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, Event>>();

		/// <summary>
		/// В ходе 'рутинной' подготовки (Complete())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> OnComplete = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// При расчете дополнительных величин (Calculate()))
		/// </summary>
		public static Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Event>> OnCalculate = new Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Event>>();

		/// <summary>
		/// Проверка данных (Validate())
		/// </summary>
		public static Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Event>> OnValidate = new Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Event>>();

		/// <summary>
		/// В ходе 'применения правил' (ApplyRules())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> OnApplyRules = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// Перед записью в базу данных (в том числе при записи техники)
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> BeforeStore = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// После записи в базу данных (в том числе при записи техники)
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> AfterStore = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// Перед удалением из базу данных (в том числе при удалении техники)
		/// </summary>
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Event>> BeforeDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Event>>();

		/// <summary>
		/// После удаления из базу данных (в том числе при удалении техники)
		/// </summary>
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Event>> AfterDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, Event>>();

		/// <summary>
		/// Перед 'удалением' записи(Kill())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> BeforeKill = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// После 'удалением' записи (Kill())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> AfterKill = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// Перед 'восстановлением удаленной' записи (Revive())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> BeforeRevive = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// После 'восстановления удаленной' записи (Revive())
		/// </summary>
		public static Ragtime.Event<EntityEventHandler<Event>> AfterRevive = new Ragtime.Event<EntityEventHandler<Event>>();

		/// <summary>
		/// После записи ведомого записи источника
		/// </summary>
		public static Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<System.Guid>> AfterStoreSlave = new Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<System.Guid>>();

		#endregion

		#region Nested types

		/// <metadata>
		/// <id>a843ac02-098b-46cd-bfca-e5cb47b09581</id>
		/// </metadata>
		[Ragtime.Metadata.MetadataAttribute(typeof(Event), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Ragtime.Metadata.Parameter.Collection Metadata
			{
				get
				{
					return Event.Metadata.Parameters;
				}
			}

			/// <summary>
			/// Не фильтровать удаленные записи
			/// </summary>
			public bool WithKilled
			{
				get;
				set;
			}
			public static Ragtime.Metadata.Parameter WithKilledMetadata
			{
				get
				{
					return Metadata.Get("WithKilled");
				}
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

			public Ragtime.TableViewer.TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}

		#region Interface

		/// <metadata>
		/// <id>8cbc3814-6219-4fde-8491-a3d3ea4b0eab</id>
		/// </metadata>
		[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
		public class RuleSet : Ragtime.ViewModel.IRuleSet
		{
			#region Interface

			/// <summary>
			/// Установки для поля 'Ссылка'
			/// </summary>
			public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'FamilyRef'
			/// </summary>
			public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Заголовок'
			/// </summary>
			public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = true,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Признак скрытой записи'
			/// </summary>
			public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'История изменений записи'
			/// </summary>
			public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Подчиненные записи'
			/// </summary>
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Ver'
			/// </summary>
			public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Удалено'
			/// </summary>
			public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = true,
				Hidden = true,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'LookupText'
			/// </summary>
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Операция, в рамках которой находится событие'
			/// </summary>
			public Ragtime.ViewModel.FieldState Operation = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Id'
			/// </summary>
			public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false
			};

			/// <summary>
			/// Установки для поля 'Название'
			/// </summary>
			public Ragtime.ViewModel.FieldState Name = new Ragtime.ViewModel.FieldState
			{
				ReadOnly = false,
				Hidden = false,
				Required = false,
				Recommended = false,
				Disabled = false
			};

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
				action(Operation);
				action(Id);
				action(Name);
				foreach(var trait in Traits.Values)
					trait.ForEach(action);
			}

			public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();

			public void ReadOnly() => this.ForEach(a => a.ReadOnly = true);

			public void TurnRecommendedIntoRequired()
				=> this.ForEach(a => { if(a.Recommended == true) a.Required = true; });

			#endregion

		}//RuleSet

		/// <summary>
		/// Data service methods
		/// </summary>
		[Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.Event")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.Method]
			public static void Queryc577ce9df96144039086b09ef6889fbd(Ragtime.DataService.Call call)
			{
				var result = PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Event>>("filter")).ToArray();
				call.SetResult(result, new Ragtime.Serialization.SerializerSettings(false, true, Ragtime.Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
			}
		}

		public class Diff
		{
			public EntityDiff Get(Event a, Event b)
			{
				CompareEvent(a, b);
				return _Result.Build();
			}

			private bool CompareEvent(Event a, Event b)
			{
				var neq = false;

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("OperationRef"), a.OperationRef != b.OperationRef);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Id"), a.Id != b.Id);

				neq |= _Result.Set(Event.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);

				return neq;
			}

			private bool CompareEvent(IReadOnlyList<Event> a, IReadOnlyList<Event> b)
			{
				bool neq = false;
				if (ReferenceEquals(a, b))
					neq = false;
				else if (a == null || b == null)
					neq = true;
				else if(a.Count != b.Count)
					neq = true;
				else
				{
					for(int i = 0; i < a.Count; i++)
					{
						if(CompareEvent(a[i], b[i]))
						{
							neq = true;
							break;
						}
					}
				}
				
				return _Result.Set(Event.Metadata, neq);
			}
			private EntityDiff.Builder _Result = new EntityDiff.Builder();
		}

		#endregion

		#endregion
	}

	#endregion








	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region Schema.IElement implementation

		Schema.IElement Schema._IElement.Container
		{
			get
			{
				return _Container;
			}
			set
			{
				_Container = value;
			}
		}
		Schema.IElement Schema.IElement.Container
		{
			get
			{
				return _Container;
			}
		}

		public Role Role
		{
			get;
			set;
		}

		public string Key
		{
			get;
			set;
		}

		Schema.ElementType Schema.IElement.Type
		{
			get
			{
				return Ragtime.BusinessAnalisys.Schema.ElementType.Event;
			}
		}

		public string _Type
		{
			get;
			set;
		}

		public string Subtype
		{
			get;
			set;
		}

		public List<Flow> InFlows
		{
			get;
			set;
		}

		public List<Flow> OutFlows
		{
			get;
			set;
		}

		IReadOnlyList<IDocAction> ISupportsDataFlow.DocActions
		{
			get
			{
				return Utils.Cached(ref _DocActions, () => DocAction.GetList(this.Ref));
			}
		}

		internal DataFlow DataFlow
		{
			get;
			set;
		}

		DataFlow Schema._IElement.DataFlow
		{
			set
			{
				this.DataFlow = value;
			}
		}

		public IReadOnlyList<IDocState> InData
		{
			get
			{
				return this.DataFlow?.GetInData(this) ?? new IDocState[] {};
			}
		}

		public IReadOnlyList<IDocState> ResultData
		{
			get
			{
				return this.DataFlow?.GetResultData(this) ?? new IDocState[] {};
			}
		}

		public IReadOnlyList<IDocState> OutData
		{
			get
			{
				return this.DataFlow?.GetOutData(this) ?? new IDocState[] {};
			}
		}
		#endregion

		#region Ui


		/// <metadata>
		/// <id>f5035a8c-e322-424d-98d7-4eec137a9448</id>
		/// </metadata>
		[Ragtime.Client.UiAttribute]
		public static Event TryGet(
			Guid operationRef
			,String id
			,String name
		)
		{
			var match = Records().FirstOrDefault( a => a.OperationRef == operationRef && a.Id == id );
			if( match == null )
			{
				match = new Event() { Ref = DbId.New(), OperationRef = operationRef, Id = id, Name = name };
				match.Write();
			}
			match.Name = name;
			return match;
		}
		#endregion

		#region Metadata

		public static Ragtime.Metadata.RefObject Metadata
		{
			get
			{
				return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Event), true);
			}
		}

		public Ragtime.Metadata.RefObject GetMetadata()
		{
			return Metadata;
		}


		#region Fields metadata

		/// <summary>
		/// Ссылка
		/// </summary>
		/// <metadata>
		/// <id>0c6eb356-cd85-4152-92b4-6b3317bbee81</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Ref", CanBeNull=false, DataType=LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
		[Ragtime.Data.ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ref
		{
			get
			{
				return ΞRef;
			}
			set
			{
				ΞRef = value;
				DoAfterChangeRef(value);
			}
		}

		/// <metadata>
		/// <id>024936d9-7315-4dba-a7e5-bc37d4a880ec</id>
		/// </metadata>
		private void DoAfterChangeRef(System.Guid value)
		{
			LinkTableParts(false);
		}
		public static Ragtime.Metadata.Field RefMetadata
		{
			get
			{
				return Metadata.Fields.Get("Ref");
			}
		}

		/// <summary>
		/// FamilyRef
		/// </summary>
		/// <metadata>
		/// <id>25e247fc-726b-46e4-a451-3c1908293625</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
		public System.Guid FamilyRef
		{
			get
			{
				return ΞFamilyRef;
			}
			set
			{
				ΞFamilyRef = value;
			}
		}
		public static Ragtime.Metadata.Field FamilyRefMetadata
		{
			get
			{
				return Metadata.Fields.Get("FamilyRef");
			}
		}

		/// <summary>
		/// Заголовок
		/// </summary>
		/// <metadata>
		/// <id>2f5bbf88-7d98-42b1-9154-8b02e1e70bba</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Presentation", DataType=LinqToDB.DataType.NVarChar, Length=255, Null=true)]
		public string Presentation
		{
			get
			{
				return ΞPresentation;
			}
			set
			{
				ΞPresentation = value;
			}
		}
		public static Ragtime.Metadata.Field PresentationMetadata
		{
			get
			{
				return Metadata.Fields.Get("Presentation");
			}
		}

		/// <summary>
		/// Признак скрытой записи
		/// </summary>
		/// <metadata>
		/// <id>2d89aaf4-50ae-468a-8ebf-a5922b2da635</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
		public bool Hidden
		{
			get
			{
				return ΞHidden;
			}
			set
			{
				ΞHidden = value;
			}
		}
		public static Ragtime.Metadata.Field HiddenMetadata
		{
			get
			{
				return Metadata.Fields.Get("Hidden");
			}
		}

		/// <summary>
		/// История изменений записи
		/// </summary>
		/// <metadata>
		/// <id>1b89173a-3838-4ec2-832e-8ef061acd128</id>
		/// </metadata>
		public List<Ragtime.Log> Log
		{
			get
			{
				if (GetHasValue(0))
				{
					return ΞLog;
				}
				else
				{
					SetHasValue(0);
					return ΞLog;
				}
			}
			set
			{
				ΞLog = value;
				SetHasValue(0);
			}
		}
		public static Ragtime.Metadata.Field LogMetadata
		{
			get
			{
				return Metadata.Fields.Get("Log");
			}
		}

		/// <summary>
		/// Подчиненные записи
		/// </summary>
		/// <metadata>
		/// <id>e19f3a0f-65ce-4665-a43f-8f9334819b9d</id>
		/// </metadata>
		public List<Ragtime.RefObject.IRefObject> Slaves
		{
			get
			{
				if (GetHasValue(1))
				{
					return ΞSlaves;
				}
				else
				{
					DoLoadSlaves(ref ΞSlaves);
					SetHasValue(1);
					return ΞSlaves;
				}
			}
			set
			{
				ΞSlaves = value;
				SetHasValue(1);
			}
		}

		/// <metadata>
		/// <id>6cd07db4-88fd-42cf-b764-be8760ea11e5</id>
		/// </metadata>
		private void DoLoadSlaves(ref List<Ragtime.RefObject.IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Event.Metadata.Id, this.Ref).ToList();
		}
		public static Ragtime.Metadata.Field SlavesMetadata
		{
			get
			{
				return Metadata.Fields.Get("Slaves");
			}
		}

		/// <summary>
		/// Ver
		/// </summary>
		/// <metadata>
		/// <id>f6fa312a-bf62-444d-ab86-ca5da7c3bd0f</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="Ver", DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ver
		{
			get
			{
				return ΞVer;
			}
			set
			{
				ΞVer = value;
			}
		}
		public static Ragtime.Metadata.Field VerMetadata
		{
			get
			{
				return Metadata.Fields.Get("Ver");
			}
		}

		/// <summary>
		/// Удалено
		/// </summary>
		/// <metadata>
		/// <id>2e21e81c-2f13-421a-8a82-776f7150f50f</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
		public bool Killed
		{
			get
			{
				return ΞKilled;
			}
			set
			{
				ΞKilled = value;
			}
		}
		public static Ragtime.Metadata.Field KilledMetadata
		{
			get
			{
				return Metadata.Fields.Get("Killed");
			}
		}

		/// <summary>
		/// LookupText
		/// </summary>
		/// <metadata>
		/// <id>fb0e8968-ff28-48d6-a0fa-2fc46ee56157</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="LookupText", DataType=LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
		public string LookupText
		{
			get
			{
				return ΞLookupText;
			}
			set
			{
				ΞLookupText = value;
			}
		}
		public static Ragtime.Metadata.Field LookupTextMetadata
		{
			get
			{
				return Metadata.Fields.Get("LookupText");
			}
		}

		/// <summary>
		/// Операция, в рамках которой находится событие
		/// </summary>
		/// <metadata>
		/// <id>c52d4189-fcbd-412e-be5f-3b12bb6fb564</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("OperationRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name="OperationRef", DataType=LinqToDB.DataType.Guid)]
		public System.Guid OperationRef
		{
			get
			{
				return ΞOperationRef;
			}
			set
			{
				ΞOperationRef = value;
			}
		}
		public static Ragtime.Metadata.Field OperationRefMetadata
		{
			get
			{
				return Metadata.Fields.Get("OperationRef");
			}
		}

		/// <summary>
		/// Операция, в рамках которой находится событие
		/// (Связь с записью в таблице Ragtime_BusinessAnalisys_Operation)
		/// </summary>
		/// <metadata>
		/// <id>38d0793f-d552-4aeb-956f-c318385903fc</id>
		/// </metadata>
		[LinqToDB.Mapping.AssociationAttribute(ThisKey="OperationRef", OtherKey="Ref", CanBeNull=true)]
		public Operation Operation
		{
			get
			{
				return CodeHelper.GetCached<Operation>(OperationRef, ref ΞOperation);
			}
			set
			{
				CodeHelper.SetCached<Operation>(ref ΞOperation, value, a => OperationRef = a);
			}
		}

		/// <summary>
		/// Операция, в рамках которой находится событие. Явное определение
		/// </summary>
		/// <metadata>
		/// <id>7cc55f0b-bf14-4b99-9177-d4063aa3e57d</id>
		/// </metadata>
		public String OperationPresentation
		{
			get
			{
				return Ragtime.Presentation.Service.Get(Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"), OperationRef);
			}
		}

		/// <summary>
		/// Id
		/// </summary>
		[LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Id", DataType=LinqToDB.DataType.NVarChar, Length=50, Null=true)]
		public string Id
		{
			get
			{
				return ΞId;
			}
			set
			{
				ΞId = value;
			}
		}
		public static Ragtime.Metadata.Field IdMetadata
		{
			get
			{
				return Metadata.Fields.Get("Id");
			}
		}

		/// <summary>
		/// Название
		/// </summary>
		/// <metadata>
		/// <id>389ca7f9-8bac-4e97-b8bf-9e8d3af113cf</id>
		/// </metadata>
		[LinqToDB.Mapping.ColumnAttribute("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name="Name", DataType=LinqToDB.DataType.NVarChar, Length=255, Null=true)]
		public string Name
		{
			get
			{
				return ΞName;
			}
			set
			{
				ΞName = value;
			}
		}
		public static Ragtime.Metadata.Field NameMetadata
		{
			get
			{
				return Metadata.Fields.Get("Name");
			}
		}
		#endregion

		#endregion
		#region Internal

		private Schema.IElement _Container;
		private IReadOnlyList<IDocAction> _DocActions;
		private System.Guid ΞRef;
		private System.Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private List<Ragtime.Log> ΞLog;
		private List<Ragtime.RefObject.IRefObject> ΞSlaves;
		private System.Guid ΞVer;
		private bool ΞKilled;
		private string ΞLookupText;
		private System.Guid ΞOperationRef;
		private Operation ΞOperation;
		private string ΞId;
		private string ΞName;
		private Ragtime.RefObject.Traits ΞTraits;

		private BitVector32 ΞHasValue;

		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}

		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}
		#endregion
		#region Data access

		public static LinqToDB.ITable<Event> Table()
		{
			return Ragtime.Data.Database.GetTable<Event>();
		}

		public static LinqToDB.ITable<T> Table<T>()
			where T : Event
		{
			return Ragtime.Data.Database.GetTable<T>();
		}

		public static LinqToDB.ITable<Event> Table(bool withCalculatedFields)
		{
			return Ragtime.Data.Database.GetTable<Event>();
		}

		public static IQueryable<Event> ApplyParameters(IQueryable<Event> data, Event.Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();

			data = data.Where(parameters.GetFilter<Event>());

			if(!parameters.WithKilled)
				data = data.Where(_ => !_.Killed);
			return data;
		}

		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as Event;
			var result = new RuleSet();
			if (entity != null)
			{
				foreach (var trait in entity.ΞTraits.GetActive(entity))
					result.Traits[trait.TypeId] = trait.GetRuleSet();
			}
			result.TurnRecommendedIntoRequired();

			entity?.DoGetRuleSet(result);
			
			if (entity?.Killed ?? false)
				result.ReadOnly();
			return result;
		}

		/// <metadata>
		/// <id>b77ebd25-32dc-47da-8f72-5ebfb08b45b1</id>
		/// </metadata>
		private void DoGetRuleSet(RuleSet ruleSet)
		{
			BusinessProcess process = this.Operation?.Process;
			if( process != null && process.State() != BusinessProcessState.Draft )
				ruleSet.ForEach(a => a.ReadOnly = true);
		}
		#endregion
	}

	#endregion


	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region Constructors---------------------------------------------------------------------

		/// <summary>
		/// Создание нового объекта класса Event
		/// </summary>
		public Event()
		{
		}

		#endregion

		#region General-------------------------------------------------------------------------

		/// <summary>
		/// Пометить как новый. Вызывается перед записью "копии базы"
		/// </summary>
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke( this );
			Guid sourceRef = this.Ref;
			this.Ref = System.Guid.Empty;
			FamilyRef = System.Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke( this, sourceRef );
		}

		public static IQueryable<Event> Records( bool withKilled, bool withHidden )
		{
			IQueryable<Event> result = Table(true);
			if( !withKilled )
				result = result.Where( _ => !_.Killed );
			if( !withHidden )
				result = result.Where( _ => !_.Hidden );
			return result;
		}
		public static IQueryable<Event> Records()
		{
			return Records( false, false );
		}
		public static IQueryable<Event> Records( bool withKilled )
		{
			return Records( withKilled, false );
		}

		/// <metadata>
		/// <id>1867dadf-ae9c-4f9f-9dfd-927fa6eeb77a</id>
		/// </metadata>
		public void GeneratePresentation()
		{
			this.Presentation = null;
			if(this.Presentation == null || this.Presentation == "")
				this.Presentation = Name ?? "";
		}

		/// <summary>
		/// Получить значение Заголовок по ссылке
		/// </summary>
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("c577ce9d-f961-4403-9086-b09ef6889fbd"), @ref) ?? defaultValue;
		}

		[Ragtime.Runtime.InitAttribute]
		private static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("c577ce9d-f961-4403-9086-b09ef6889fbd");

			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new[] { "Numerator" });

			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" });

			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new[] { "Numerator" });
			AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new[] { "Numerator" });
		}
		#endregion

		#region API Features
		/// <summary>
		/// Получить 
		/// </summary>
		public static Event Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(result == null, "C549B6378222.Event", $"Event не найден.Ref={@ref}");
			return result;
		}
		/// <summary>
		/// Попытаться "Получить"
		/// </summary>
		public static Event TryGet(Guid @ref, bool withTableParts = false)
		{
			var result = Records(true, true).Where( _ => _.Ref == @ref ).FirstOrDefault();
			if( result != null & withTableParts )
				result.LoadTableParts();
			return result;
		}
		#endregion


		#region Top level API for partners------------------------------------------------------

		/// <summary>
		/// Запись записи в БД с проверкой и регистрацией изменений
		/// </summary>
		public void Write()
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				Complete();
				Calculate();
				Validate();
				this.Store();
				tran.Commit();
			}
		}

		/// <summary>
		/// Запись записи в БД с проверкой и регистрацией изменений
		/// </summary>
		public static void Write(IEnumerable<Event> records)
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				foreach(var record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);

				tran.Commit();
			}
		}

		/// <summary>
		/// Доведение "вручную введенных данных" до 
		/// состояния, обеспечивающего корректность и полноту данных
		/// </summary>
		public void Complete()
		{
			Ver = System.Guid.NewGuid();
			OnComplete.Delegate?.Invoke( this );
			ApplyRules();
			if( FamilyRef.IsNullOrEmpty() )
				FamilyRef = this.Ref;
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			Action<IEnumerable<string>> add = value =>
			{
				foreach(var item in value)
				{
					result.Add(item);
				}
			};
			OnCalculate.Delegate?.Invoke( this, sources, add );
			return result;
		}

		public void Validate()
		{
			#region Old
			Event old = null;
			Func<Event> getOld = () => 
			{
				if( old == null && Ref != System.Guid.Empty )
					using (Database.UseMarsClone())
						old = Event.TryGet(Ref);
				return old;
			};
			#endregion
			#region Diff
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () => 
			{
				if( diff == null )
					diff = new Event.Diff().Get(getOld(), this);
				return diff;
			};
			#endregion

			#region Data rules

			var rules = GetRuleSet( this ); ;

			var location = "Документ" + (Presentation == null ? "" : $".\n({Presentation})");

			if( rules.Ref.Required ?? false )
				ApplicationError.ThrowIf( Ref.IsNullOrEmpty(), () => $"Поле '{"Ссылка"}': значение не указано. Расположение: {location}" );

			if( rules.FamilyRef.Required ?? false )
				ApplicationError.ThrowIf( FamilyRef.IsNullOrEmpty(), () => $"Поле '{"FamilyRef"}': значение не указано. Расположение: {location}" );

			if( rules.Presentation.Required ?? false )
				ApplicationError.ThrowIf( (Presentation?.Trim() ?? "") == "", () => $"Поле '{"Заголовок"}': значение не указано. Расположение: {location}" );

			if( rules.Hidden.Required ?? false )
				ApplicationError.ThrowIf( Hidden.IsNullOrEmpty(), () => $"Поле '{"Признак скрытой записи"}': значение не указано. Расположение: {location}" );

			if( rules.Ver.Required ?? false )
				ApplicationError.ThrowIf( Ver.IsNullOrEmpty(), () => $"Поле '{"Ver"}': значение не указано. Расположение: {location}" );

			if( rules.Killed.Required ?? false )
				ApplicationError.ThrowIf( Killed.IsNullOrEmpty(), () => $"Поле '{"Удалено"}': значение не указано. Расположение: {location}" );

			if( rules.LookupText.Required ?? false )
				ApplicationError.ThrowIf( (LookupText?.Trim() ?? "") == "", () => $"Поле '{"LookupText"}': значение не указано. Расположение: {location}" );

			if( rules.Operation.Required ?? false )
				ApplicationError.ThrowIf( OperationRef.IsNullOrEmpty(), () => $"Поле '{"Операция, в рамках которой находится событие"}': значение не указано. Расположение: {location}" );

			if( rules.Id.Required ?? false )
				ApplicationError.ThrowIf( (Id?.Trim() ?? "") == "", () => $"Поле '{"Id"}': значение не указано. Расположение: {location}" );

			if( rules.Name.Required ?? false )
				ApplicationError.ThrowIf( (Name?.Trim() ?? "") == "", () => $"Поле '{"Название"}': значение не указано. Расположение: {location}" );

			#endregion
			OnValidate.Delegate?.Invoke( this, getOld, getDiff );
		}

		public void ApplyRules()
		{
			if( this.Ref.IsNullOrEmpty() )
				this.Ref = DbId.New();
			if( this.Presentation != null && this.Presentation.Length > 255 )
				this.Presentation = this.Presentation.Substring( 0, 255 );
			if( LookupText != null && LookupText.Length > 1000 )
				LookupText = LookupText.Substring( 0, 1000 );

			OnApplyRules.Delegate?.Invoke( this );
		}

		public void Store()
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke( this );
				Database.InsertOrReplace( this );
				this.WriteLog();
				AfterStore.Delegate?.Invoke( this );
				tran.Commit();
			}

			Ragtime.RefObject.Signal.Notify( Metadata.Id, FamilyRef, Ver );
		}

		public static void Store(IEnumerable<Event> records)
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				foreach(var record in records)
				{
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke( record );
				}
				Database.Merge<Event>(records);
				WriteLog( records );
				foreach(var record in records)
				{
					AfterStore.Delegate?.Invoke( record );
				}
				tran.Commit();
			}
			foreach(var record in records)
				Ragtime.RefObject.Signal.Notify( Metadata.Id, record.FamilyRef, record.Ver );
		}
		private void ΞPreStore()
		{
			var location = "Документ" + (Presentation == null ? "" : $".\n({Presentation})");

			if( this.Presentation != null && this.Presentation.Length > 255 )
				this.Presentation = this.Presentation.Substring( 0, 255 );
			if( LookupText != null && LookupText.Length > 1000 )
				LookupText = LookupText.Substring( 0, 1000 );
			ApplicationError.ThrowIf( Id != null && Id.Length > 50, () => $"Поле '{"Id"}' слишком длинное. Расположение: {location}" );
			ApplicationError.ThrowIf( Name != null && Name.Length > 255, () => $"Поле '{"Название"}' слишком длинное. Расположение: {location}" );
		}

	/// <summary>
		/// Удалить событие
		/// </summary>
		public static void Delete(Guid @ref)
		{
			Event old;
			using( Database.UseMarsClone() )
				old = Event.TryGet(@ref, false);
			Delete(@ref, () => old);
		}
		private static void Delete(Guid @ref, Func<Event> getOld)
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				tran.Commit();
			}
    	}

		private static void _Delete(System.Guid @ref)
		{
			Table().Where( _ => _.Ref == @ref ).Delete();
		}
		void Ragtime.RefObject.IRefObject._Delete()
		{
			_Delete(Ref);
		}
		/// <summary>
		/// Удалить событие
		/// </summary>
		public void Delete()
		{
			Event.Delete(Ref, () => this);
		}

		public void Kill()
		{
			using( var tran = Database.Current.EnterTransaction() )
			{
				BeforeKill.Delegate?.Invoke( this );
				Killed = true;
				this.Store();
				AfterKill.Delegate?.Invoke( this );
				tran.Commit();
			}
		}

		public void Revive()
		{
			OperationError.ThrowIf( !Killed, "407823092DCC", "Запись не помечена как удаленная" );
			using( var tran = Database.Current.EnterTransaction() )
			{
				BeforeRevive.Delegate?.Invoke( this );
				Killed = false;
				this.Write();
				AfterRevive.Delegate?.Invoke( this );
				tran.Commit();
			}
		}

		public void Present()
		{
		}

		public void WriteLog()
		{
			Ragtime.RefObject.Log.CodeHelper.WriteLog( this );
		}
		public static void WriteLog( IEnumerable<Event> records )
		{
			Ragtime.RefObject.Log.CodeHelper.WriteLog( records, Metadata );
		}

		public void AddLog(Log logRecord)
		{
			Ragtime.RefObject.Log.CodeHelper.AddLog( this, logRecord );
		}
		public Log AddLog(Action<Log> init)
		{
			return Ragtime.RefObject.Log.CodeHelper.AddLog( this, init );
		}
		public Ragtime.Log[] GetLog( string op = null)
		{
			return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		}

		Guid Ragtime.RefObject.IReferencable.TypeId
		{
			get
			{
				return GetMetadata().Id;
			}
		}

		/// <summary>
		/// Вернуть табличную часть по имени
		/// </summary>
		public IEnumerable<object> GetTablePart(string name)
		{
			throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
		}

		/// <summary>
		/// Удаляет пустые строки (в частности, введенные пользователем) из табличных частей
		/// </summary>
		public void RemoveEmptyLinesFromTableParts()
		{
		}

		public void LoadTableParts()
		{
		}

		public void LinkTableParts(bool finalize)
		{
		}

		[Ragtime.Runtime.InitAttribute]
		private static void ΞApiInitΞ()
		{

			Ref<Event>.Initialize();
			Array<Ref<Event>>.Initialize();

			OnDeserialized += e => e.LinkTableParts(true);
		}

		#region Serialization

		public static EntityEventHandler<Event> OnDeserialized;

		[System.Runtime.Serialization.OnDeserialized]
		private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}

		#endregion

		#region Security

		public static Ragtime.Security.UnsecuredGuard Guard
		{
			get
			{
				return new Ragtime.Security.UnsecuredGuard();
			}
		}

		Ragtime.Security.IGuard Ragtime.RefObject.IRefObject.Guard
		{
			get
			{
				return Guard;
			}
		}

		public static IQueryable<Event> PermittedRecords( bool withKilled )
		{
			return Records( withKilled );
		}
		public static IQueryable<Event> PermittedRecords()
		{
			return PermittedRecords( false );
		}

		bool Ragtime.RefObject.IRefObject.IsFolder
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		#endregion
		#endregion

	}//class Event

	#endregion


	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region Interface

		Guid Ragtime.RefObject.ISlave.OwnerRef
		{
			get
			{
				return OperationRef;
			}
			set
			{
				OperationRef = value;
			}
		}

		/// <summary>
		/// Возвращает подчиненные записи
		/// </summary>
		public static IEnumerable<Ragtime.RefObject.IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where( _ => _.OperationRef == masterRef ).AsEnumerable().Cast<Ragtime.RefObject.IRefObject>();
		}

		/// <summary>
		/// Возвращает ссылки подчиненных
		/// </summary>
		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where( _ => _.OperationRef == masterRef ).Select( _ => _.Ref ).ToArray();
		}

		/// <summary>
		/// Возвращает мастер подчиненной записи (если есть)
		/// </summary>
		public static TypedRef GetMaster(Guid @ref)
		{
			return Table().Where( _ => _.Ref == @ref ).Select( _ => new TypedRef(_.OperationRef, Guid.Parse("c2ca2567fd334b8d996c459e71f01fba")) ).FirstOrDefault();
		}

		[Ragtime.Runtime.InitAttribute]
		private static void ΞSlavesInitΞ()
		{

			// ----- Event -- 'Запись' подчиненным при записи 'Родителя'
			AfterStore.Add(e => 
			{
				if(e.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});

			// ----- Event -- удалить подчиненные при удалении 'Родителя' из базы данных
			AfterDelete.Add((@ref, getOld) => 
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Event>(Metadata.Id, @ref);
			});

			// ----- Event -- удалить подчиненные при 'Удалении' 'Родителя'
			AfterKill.Add(e => 
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Event>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});

			// ----- Event -- восстановить подчиненные при 'Восстановлении' 'Родителя'
			AfterRevive.Add(e => 
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Event>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});

			// ----- Event -- 'Копировать' подчиненные при 'MakeNew' 'Родителя'
			BeforeMakeNew.Add(e => 
			{
				e.Slaves = e.Slaves;
			});

			// ----- Событие
			OnMakeNew.Add((e, sourceRef) => 
			{
				foreach( var slave in e.Slaves )
				{
					slave.MakeNew();
				}
			});

			AfterStore += e => Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave( Operation.Metadata.Id, e.OperationRef, e );
		}

		#endregion
	}

	#endregion


	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region Traits

		public T GetTrait<T>(bool create = false)
			where T : Ragtime.RefObject.ITrait
		{
			return ΞTraits.Get<T>(this, create, false);
		}

		public IEnumerable<Ragtime.RefObject.ITrait> GetTraits()
		{
			return ΞTraits.GetActive(this);
		}

		public void SetTrait<T>(T value)
			where T : Ragtime.RefObject.ITrait
		{
			ΞTraits.Set(this, value);
		}

		public void RemoveTrait<T>()
		{
			ΞTraits.Remove<T>();
		}

		ref Ragtime.RefObject.Traits Ragtime.RefObject.IRefObject.Traits
		{
			get
			{
				return ref ΞTraits;
			}
		}

		public static void OnQueryTrait<T>(Func<Event, T> handler)
			where T : Ragtime.RefObject.ITrait
		{
			Ragtime.RefObject.Traits.SetQueryTraitHandle(typeof(Event), typeof(T), a => handler(a as Event));
		}

		[Ragtime.Runtime.InitAttribute]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(Event);
			if(!Ragtime.RefObject.Trait.Exists(type))
				return;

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

		#endregion
	}

	#endregion


	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region ImportExport.IExportable

		Ragtime.Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata
		{
			get
			{
				return Metadata;
			}
		}

		string Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string Ragtime.ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		void Ragtime.ImportExport.IExportable.Validate()
		{
			Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		}
		
		IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();

		#endregion
		#region ImportExport.IImportable

		string Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string Ragtime.ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		bool Ragtime.ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		void Ragtime.ImportExport.IImportable.Write() => this.Write();
		void Ragtime.ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

		#endregion
	}

	#endregion


	#region


	/// <summary>
	/// Событие
	/// </summary>
	/// <metadata>
	/// <id>c577ce9d-f961-4403-9086-b09ef6889fbd</id>
	/// </metadata>
	public partial class Event
	{
		#region FullTextLookup

		public void GenerateLookupText()
		{
			var b = new Ragtime.RefObject.FullTextBuilder();
			b.Add(Presentation);
			LookupText = b.Build();
		}

		[Ragtime.Runtime.InitAttribute]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new[] { "Presentation" });
			OnComplete.Add(e =>
			{
				e.GenerateLookupText();
			}, "FullText", new[] { "Presentation" });
		}

		#endregion

	}

	#endregion
}//namespace Ragtime.BusinessAnalisys
