using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Serialization;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using Ragtime.DataService;
using Ragtime.Dev;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace Ragtime.Security
{
	#region Metadata

	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACm1Sy27TQBT9latZk1dpJJBsV24tVxaoi6b7apKZGEuOHdlj1LBKA6iggrplh/oFDYXQ0DTuL9z5En6Ba8euBGUzmvuYc849d36v7o2dk1EIr2WSBnFksk6zzUBGg1gEkW+yTA0bz9iOZXjRMD6UPnjCZPbec2er23Ybnad2t7Ht7LoNu0Oha7sdu9u1HWfLZnDARzId84E02SH3VTCSzZ4cZEmgJpuiyV7yvgwZeJGSScRDk6kkk8wynHhg4ZWe4kqf4y3gN1zgDeZ4j3N9imvM9ame4dJoFY1GT8UJ92WFWXEd11zHFUmLGqsUOEHK+6EUFWFRcwMZigri6FU26o+TIFIMjiZjyuxngWBAbCbDL/iD5KwLAfodLvGWRM1I0rQJ+JVErvRbfYZzXOgZybwA/Z6uH6h5SsVrKqzp0QLvgEbJCywq/KTUHUXfMX+kZj/jifDEf6R4AsiWuf5I4LMSlrQ8ATrzjSJy7xeUwTXRnG1ElW+gpLyhMT6B/lx0F9ygL2rTcf5IiMMVr1Wkiuzxa0suyyGWhL8qUes514S0AJrxIaDl1uvqBW8IaLvdpg+3x6NdeZCF9AWGPEw3K2mV5JbxQk6gvKZ/r4ZavEjIk399qnsfEgVW9X+tP4Yi8ijyAgAA", true)]
	[MetadataLocationAttribute("Ragtime", "Ragtime.Security.Label", "Ragtime.Security.Label", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Security\\Label\\Label.metadata")]
	[MetadataItemAttribute(typeof(Label), "ac9d250f-13a5-4dbf-a10f-faf1a55add2a", "")]
	#endregion Metadata
	[Table("Ragtime_Security_Label", IsColumnAttributeRequired = true)]
	public class Label:InfoReg.IItem, IAny
	{
	// Field values
	
		[Ragtime.Data.ColumnDeclaration(Name = @"Thumbprint", DataType = LinqToDB.DataType.Guid)]
		[Column ("Thumbprint", CanBeNull=false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid)]
		public Guid Thumbprint {get;set;}
				
		[Ragtime.Data.ColumnDeclaration(Name = @"GuardId", DataType = LinqToDB.DataType.Guid)]
		[Column ("GuardId", CanBeNull=false, DataType = LinqToDB.DataType.Guid)]
		public Guid GuardId {get;set;}
				
		[Ragtime.Data.ColumnDeclaration(Name = @"Data", DataType = LinqToDB.DataType.NVarChar, Length = 4000)]
		[Column ("Data", CanBeNull=false, DataType = LinqToDB.DataType.NVarChar)]
		public string Data {get;set;}       

    	
	#region Record Cache

		/// <summary>
		/// Writes item into persistent cache (database)
		/// </summary>
		public void WriteThroughCache()
		{
			Cache.GetOrAdd(Thumbprint, _ => 
			{
				Ragtime.Data.Database.InsertOrReplace(this);
				return new object();
			});
		}

		private static ConcurrentDictionary<Type, Type> _Types = new ConcurrentDictionary<Type, Type>();

		private static ConcurrentDictionary<Type, Activator.Constructor<object>> _Constructors = new ConcurrentDictionary<Type, Activator.Constructor<object>>();
		private object _Data;
		public GuardedEntity GetData<GuardedEntity>()
		{
			if(_Data == null)
			{
				var t = GetTypeFor(typeof(GuardedEntity));
				if (NullOrEmpty.IsNullOrEmpty(this.Data))
					_Data = GetConstructor(t)();
				else
					_Data = (GuardedEntity)Newtonsoft.Json.JsonConvert.DeserializeObject(this.Data, t);
			}
			return (GuardedEntity)_Data;
		}

		public class ContractResolver<GuardedEntity> : DefaultContractResolver 
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				return base.CreateProperties(typeof(GuardedEntity).IsAssignableFrom(type) ? typeof(GuardedEntity) : type, memberSerialization);
			}
		}

		public void SetData<GuardedEntity>(GuardedEntity value)
			where GuardedEntity : class // only reference types are allowed
		{
			OperationError.ThrowIf(NullOrEmpty.IsNullOrEmpty(GuardId), "B83DB31BB5CE", "GuardId is not assigned");
			if (value == null)
				this.Data = "{}";
			else
			{
				var settings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new ContractResolver<GuardedEntity>() };
				this.Data = Newtonsoft.Json.JsonConvert.SerializeObject(value, settings);
			}
			this.Thumbprint = Utils.MurmurGuid(new ByteArrayBuilder().Append(this.GuardId).Append(this.Data).Build());
			_Data = null;
		}
		
		public static Type GetTypeFor(Type @interface)
		{
			return _Types.GetOrAdd(@interface, _ => {
				var assemblyName = new AssemblyName(Guid.NewGuid().ToString());
				var assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
				var moduleBuilder = assemblyBuilder.DefineDynamicModule("Module");
				var typeBuilder = moduleBuilder.DefineType("__" + @interface.Name, TypeAttributes.Public, typeof(object));
				typeBuilder.AddInterfaceImplementation(@interface);
				foreach(var p in @interface.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					var n = p.Name;
					var t = p.PropertyType;
					var propBuilder = typeBuilder.DefineProperty(n, p.Attributes, t, Type.EmptyTypes);
					var fieldBuilder = typeBuilder.DefineField("_" + n, t, FieldAttributes.Private);
					var getBuilder = typeBuilder.DefineMethod(
						p.GetMethod.Name,
						MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public,
						t, 
						Type.EmptyTypes);
					var getGen = getBuilder.GetILGenerator();
					getGen.Emit(OpCodes.Ldarg_0);
					getGen.Emit(OpCodes.Ldfld, fieldBuilder);
					getGen.Emit(OpCodes.Ret);
					propBuilder.SetGetMethod(getBuilder);

					OperationError.ThrowIf(p.SetMethod == null, "27478F971C2C", "Interface " + @interface.FullName + ": property " + p.Name + " MUST have set accessor");
					var setBuilder = typeBuilder.DefineMethod(
						p.SetMethod.Name,
						MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.Public,
						null, 
						new Type[] { t });
					var setGen = setBuilder.GetILGenerator();
					setGen.Emit(OpCodes.Ldarg_0);
					setGen.Emit(OpCodes.Ldarg_1);
					setGen.Emit(OpCodes.Stfld, fieldBuilder);
					setGen.Emit(OpCodes.Ret);
					propBuilder.SetSetMethod(setBuilder);
				}
				return typeBuilder.CreateTypeInfo().AsType();
			});
		}

		private static Activator.Constructor<object> GetConstructor(Type type)
		{
			return _Constructors.GetOrAdd(type, _ => Activator.Get<object>(type.GetConstructors().First()));
		}


	#endregion Record Cache

	#region Helpers

		/// <summary>
		/// <para>Returns <see cref="Ragtime.Metadata.InfoReg"/> object which contains <see cref="Label"/> metadata.</para>
		/// <para>In debug (dynamic) configuration, throws if metadata is absent in current configuration</para>
		/// <para>See <see cref="Ragtime.Metadata.Cataloque.GetItem"/></para>
		/// </summary>
		public static Ragtime.Metadata.InfoReg Metadata => Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Label));

		/// <summary>
		/// <para>Returns <see cref="Ragtime.Metadata.InfoReg"/> object which contains <see cref="Label"/> metadata.</para>
		/// <para>See <see cref="Ragtime.Metadata.Cataloque.GetItem"/></para>
		/// </summary>
		public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

		#region Fields

			/// <summary>
			/// Returns metadata for Thumbprint field
			/// </summary>
			public static Ragtime.Metadata.Field ThumbprintMetadata => Metadata.Fields.Get("Thumbprint");

			/// <summary>
			/// Returns metadata for GuardId field
			/// </summary>
			public static Ragtime.Metadata.Field GuardIdMetadata => Metadata.Fields.Get("GuardId");

			/// <summary>
			/// Returns metadata for Data field
			/// </summary>
			public static Ragtime.Metadata.Field DataMetadata => Metadata.Fields.Get("Data");

		#endregion Fields


		[Runtime.Init]
		private static void Initialize() { }

		/// <summary>
		/// Linq2db table object for querying
		/// </summary>
		public static ITable<Label> Table() 
			=> Ragtime.Data.Database.GetTable<Label>();

		/// <summary>
		/// Linq2db table object for querying
		/// </summary>
		public static ITable<T> Table<T>()
			where T : Label
			=> Ragtime.Data.Database.GetTable<T>();

		/// <summary>
		/// Linq2db table object for querying.
		/// </summary>
		public static ITable<Label> Table(bool withCalculatedFields)
			=> Ragtime.Data.Database.GetTable<Label>();

		/// <summary>
		/// Describes changes in record field set which leads to record field availability changes
		/// </summary>
		public static RuleSet GetRuleSet(object _entity)
		{
			return new RuleSet();
		}

		/// <summary>
		/// Available fields set.
		/// </summary>
		[GeneratedCode("Ragtime", "0")]
		public class RuleSet: IRuleSet
		{
			
			public FieldState Thumbprint = new FieldState
			{
				ReadOnly = false,					
				Hidden = false,
				Required = false,		
				Recommended = false,					
				Disabled = false
			};
			
			public FieldState GuardId = new FieldState
			{
				ReadOnly = false,					
				Hidden = false,
				Required = false,		
				Recommended = false,					
				Disabled = false
			};
			
			public FieldState Data = new FieldState
			{
				ReadOnly = false,					
				Hidden = false,
				Required = false,		
				Recommended = false,					
				Disabled = false
			};
			
			public void ForEach(Action<FieldState> action)
			{
				if(action == null) return;
								
				action(Thumbprint);
								
				action(GuardId);
								
				action(Data);
			}
			
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if(a.Recommended == true) a.Required = true; });
		}

		public static UnsecuredGuard Guard => new UnsecuredGuard();


	#endregion Helpers


		/// <summary>
		/// Parameterless constructor for generic construct new
		/// </summary>
		public Label()
		{
		}
				


	#region Query


		/// <summary>
		/// Start point: IQueryable over all records.
		/// <para>Used inside <see cref = "Get"/> and <see cref = "TryGet"/> methods.</para>
		/// Use LINQ to query records.
		/// </summary>
		public static IQueryable<Label> Records()
		{			
			return Table(true);
		}

		/// <summary>
		/// Same as <see cref = "Records()"/>
		/// </summary>
		public static IQueryable<Label> PermittedRecords()
		{			
			return Records();
		}

		/// <summary>
		/// Returns record with given id
		/// </summary>		
		/// <param name="thumbprint"></param>
		/// <exception cref="OperationError">Record not found</exception>
		public static Label Get(Guid thumbprint)
		{			
			var obj = TryGet(thumbprint);
			OperationError.ThrowIf(obj == null, "BD5C7A262C66.Label", "Label: record not found");
			return obj;
		}

		/// <summary>
		/// Returns record with given id or null if not exists
		/// </summary>
		public static Label TryGet(Guid thumbprint)
		{			
			return Records().Where(_ => _.Thumbprint == thumbprint).FirstOrDefault();
		}
	
	#endregion Query


	#region Write

		/// <summary>
		/// Writes one record. See also: <see cref="Write(IEnumerable{Label})"/>
		/// </summary>		
		public void Write()
			=> Write(new List<Label> { this }, rr => { foreach (var r in rr) Ragtime.Data.Database.InsertOrReplace(r); });

		/// <summary>
		/// <para>Writes records into database.</para>
		/// <para>Sends <see cref = "BeforeWrite" /> and <see cref = "AfterWrite" /> events to all handlers</para>
		/// </summary>
		/// <exception cref="ApplicationError">If any object'srecord does not satisfy validation rules</exception>
		public static void Write(IEnumerable<Label> records)
			=> Write(records, rr => Ragtime.Data.Database.Merge(rr));

		private static void Write(IEnumerable<Label> records, Action<IEnumerable<Label>> doWrite)
		{
			Complete(records);
			Validate(records);

			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeWrite.Delegate?.Invoke(records);
				doWrite(records);
				AfterWrite.Delegate?.Invoke(records);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Applies implementation rules (<see cref="ApplyRules"/>) 
		/// to complete all fields required to Write object
		/// </summary>		
		public static void Complete(IEnumerable<Label> records)
		{
			if (records != null)
			{
				ApplyRules(records);
			}
		}

		/// <summary>		
		/// Applies default implementation rules
		/// </summary>		
		public static void ApplyRules(IEnumerable<Label> records)
		{
			if (records != null)
			{
				foreach (var record in records) 
				{
                    
				}
			}
		}
	
		/// <summary>
		/// Checks if records are satisfy validation rules.
		/// Throws <see cref="ApplicationError"/> if not.
		/// </summary>

		public static void Validate(IEnumerable<Label> records)
		{
			if (records != null)
			{
				foreach (var record in records) 
				{
                    ApplicationError.ThrowIf(record.Data != null && record.Data.Length > 4000, () => "Поле 'Сериализованные данные' слишком длинное. ");
                    
				}
			}
		}


	#endregion Write

	#region Delete
	

		/// <summary>
		/// <para>Deletes object from database.</para>
		/// <para>Sends <see cref = "BeforeDelete" /> and <see cref = "AfterDelete" /> events to all handlers</para>
		/// </summary>

		public void Delete()
		{
			var filter = new Filter { Thumbprint = this.Thumbprint };
			Delete(filter);
		}

		/// <summary>
		/// <para>Deletes records by complex filter criteria.</para>
		/// <para>Sends <see cref = "BeforeDelete" /> and <see cref = "AfterDelete" /> events to all handlers</para>
		/// </summary>
		public static void Delete(
			Guid? thumbprint=null, 
			Guid? guardId=null)
		{
			var filter = new Filter
			{
				Thumbprint = thumbprint,
				GuardId = guardId,
			};
			Delete(filter);
		}

		public static void Delete(Filter filter)
		{
			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{				
				BeforeDelete.Delegate?.Invoke(filter);

				var q = Records();
				if (filter.Thumbprint != null) q = q.Where(_ => _.Thumbprint == filter.Thumbprint);
				if (filter.GuardId != null) q = q.Where(_ => _.GuardId == filter.GuardId);
				if (filter.ThumbprintSet != null) q = q.Where(_ => filter.ThumbprintSet.Contains(_.Thumbprint));
				if (filter.GuardIdSet != null) q = q.Where(_ => filter.GuardIdSet.Contains(_.GuardId));

				q.Delete();

				AfterDelete.Delegate?.Invoke(filter);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Record set filter, used in <see cref="Delete(Filter)"/>
		/// </summary>
		public class Filter
		{
			public Guid? Thumbprint;
			public Guid[] ThumbprintSet;
			public Guid? GuardId;
			public Guid[] GuardIdSet;
			
		}

	#endregion Delete


    #region Events

        /// <summary>
        /// Emits before each write operation. Use it to register props
        /// </summary>
        public static Event<InfoReg.WriteEventHandler<Label>> BeforeWrite = new Event<InfoReg.WriteEventHandler<Label>>();
        
        /// <summary>
        /// Emits after write operation. Use it for complex completion scenarios     
        /// </summary>
        public static Event<InfoReg.WriteEventHandler<Label>> AfterWrite = new Event<InfoReg.WriteEventHandler<Label>>();

        /// <summary>
        /// <para>Emits before delete operation </para>
        /// </summary>
        public static Event<InfoReg.DeleteEventHandler<Filter>> BeforeDelete = new Event<InfoReg.DeleteEventHandler<Filter>>();

        /// <summary>
        /// <para>Emits after delete operation.</para>
        /// </summary>
        public static Event<InfoReg.DeleteEventHandler<Filter>> AfterDelete = new Event<InfoReg.DeleteEventHandler<Filter>>();
    #endregion Events

    #region Service

        /// <summary>
        /// Data service proxy
        /// </summary>
        [Ragtime.DataService.Service("Ragtime.Security.Label")]
        internal class ΞDataServiceΞ
        {
            [Ragtime.DataService.Method]
            public static void Query(Ragtime.DataService.Call call)
            {
                var result = Ragtime.Data.DynamicFilterHelper.Where(Label.PermittedRecords(), call.TryGetParam<Ragtime.Data.DynamicFilter<Label>>("filter")).ToArray();
                call.SetResult(result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
            }
        }

	#endregion Service

	}
}
