/*
 * Keeps a process-wide registry of running data port instances and their lifetime. Start completes
 * and validates Parameters, lets the subclass Prepare data, requires HasData, writes a heartbeat
 * key to Redis and registers the instance. Static Use starts an instance when none is found and
 * counts users, and Release closes it when the count returns to zero. Instance<T> holds its data
 * either as an in-memory sequence or as a SQL table made through SqlServer. The periodic
 * Maintenance job closes registered instances whose heartbeat key has expired, then drops stale
 * port tables.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using LinqToDB;
using Ragtime.Data;
using Ragtime.Jobs;
using Ragtime.Metadata;

namespace Ragtime.DataPort
{
	public abstract class Instance
	{
		public readonly Ragtime.Metadata.DataPort DataPort;
		public readonly Parameters Parameters;
		/// <summary>
		/// Identity of this instance in the registry, in its Redis key and in its SQL table names.
		/// </summary>
		public readonly Guid Id = Guid.NewGuid();
		public readonly string AppInstanceId;

		protected Instance(Ragtime.Metadata.DataPort dataPort, Parameters parameters)
		{
			DataPort = dataPort;
			Parameters = parameters;
			AppInstanceId = Application.CurrentInstanceId;
		}

		public int UseCount { get; private set; }

		/// <summary>
		/// Creates the key only if absent, then resets its expiry to three hours, so each call
		/// extends the lifetime that Alive and Purge rely on.
		/// </summary>
		internal void Heartbeat()
		{
			var key = RedisKey;
			Redis.Db.StringSet(key, "", null, StackExchange.Redis.When.NotExists, StackExchange.Redis.CommandFlags.FireAndForget);
			Redis.Db.KeyExpire(key, TimeSpan.FromHours(3), StackExchange.Redis.CommandFlags.None);
		}

		private string RedisKey => Redis.AppKey($"{GetType().FullName}/{Id}");

		internal bool Alive => Redis.Db.KeyExists(RedisKey);

		/// <summary>
		/// Also runs when Start fails, before registration; removing an absent entry or key is
		/// harmless here.
		/// </summary>
		public virtual void Close()
		{
			_Instances.TryRemove(Id, out var _);
			Redis.Db.KeyDelete(RedisKey);
		}

		public void Use() => UseCount++;

		/// <summary>
		/// For one Use followed by one Release the count goes 1 then 0, and Close runs.
		/// </summary>
		public void Release()
		{
			UseCount--;
			if(UseCount==0)
				Close();
		}

		/// <summary>
		/// Any failure after the duplicate check closes the instance, removing its heartbeat key
		/// and, in Instance&lt;T&gt;, its tables, before rethrowing.
		/// </summary>
		public Instance Start()
		{
			OperationError.ThrowIf(_Instances.ContainsKey(Id), "6E3552F0FA21", $"Экземпляр порта уже запущен: Порт:{DataPort.FullName}, Id:{Id}");

			try
			{
				Parameters.Complete();
				Parameters.Validate();
				Prepare();
				OperationError.ThrowIf(!HasData, "A899EE659E73", $"Экземпляр не содержит данных. Порт:{DataPort.FullName}, Id:{Id}");
				Heartbeat();
				_Instances.TryAdd(Id, this);
				return this;
			}
			catch
			{
				Close();
				throw;
			}
		}

		protected abstract void Prepare();

		protected abstract bool HasData { get; }

		public static Instance TryGet(Guid id)
		{
			return _Instances.TryGetValue(id, out var instance) ? instance : null;
		}

		public static T TryGet<T>(Guid id) where T : Instance => TryGet(id) as T;

		public static Instance Get(Guid id)
		{
			var instance = TryGet(id);
			OperationError.ThrowIf(instance==null, "7CFC077BA227", $"Экземпляр порта данных не найден: {id}");
			return instance;
		}

		public static T Get<T>(Guid id) where T : Instance
		{
			var instance = TryGet<T>(id);
			OperationError.ThrowIf(instance==null, "E8DD7B30A393", $"Экземпляр порта данных не найден: {id}");
			return instance;
		}

		/// <summary>
		/// Errors from Close are swallowed so one instance cannot stop the others or the table
		/// purge that follows.
		/// </summary>
		public static void Purge()
		{
			var instances = _Instances.Values
				.Where(a => !a.Alive)
				.ToArray();

			foreach(var instance in instances)
			{
				try
				{
					instance.Close();
				}
				catch
				{
				}
			}

			SqlServer.Purge();
		}

		static ConcurrentDictionary<Guid, Instance> _Instances = new ConcurrentDictionary<Guid, Instance>();

		/// <summary>
		/// If no instance is found under id, create builds one and Start registers it under its own
		/// Id; either way the use count rises by one, to be balanced by Release.
		/// </summary>
		public static Instance Use(Guid id, Func<Instance> create)
		{
			var has = _Instances.TryGetValue(id, out var instance);
			if(!has)
			{
				instance = create();
				instance.Start();
			}
			instance.Use();
			return instance;
		}

		public static void Release(Guid id)
		{
			if(_Instances.TryGetValue(id, out var instance))
				instance.Release();
		}
	}

	public abstract class Instance<T> : Instance where T : class
	{
		protected Instance(Ragtime.Metadata.DataPort dataPort, Parameters parameters) : base(dataPort, parameters)
		{
		}

		private SqlServer _SqlServer = new SqlServer();
		System.Collections.Generic.IEnumerable<T> _EnumerableData;
		string _TableName;
		
		/// <summary>
		/// The SQL table wins over the in-memory data, and is read through T's calculated-field
		/// table so derived columns are available.
		/// </summary>
		public IQueryable<T> GetQueryableData()
		{
			Heartbeat();
			if(_TableName!=null)
				return GetTable(_TableName, true);

			if(_EnumerableData!=null)
				return _EnumerableData.AsQueryable();

			throw new OperationError("7FFF12BEB395", "GetQueryableData: No data");
		}

		/// <summary>
		/// Returns an empty query when no instance has that id or it is not an Instance&lt;T&gt;.
		/// </summary>
		public static IQueryable<T> GetQueryableData(Guid instanceId)
		{
			var instance = Instance.TryGet<Instance<T>>(instanceId);
			if(instance!=null)
				return instance.GetQueryableData();

			return new T[0].AsQueryable();
		}


		/// <summary>
		/// Prefers the in-memory sequence and falls back to the SQL table.
		/// </summary>
		public System.Collections.Generic.IEnumerable<T> GetEnumerableData()
		{
			Heartbeat();
			if(_EnumerableData!=null)
				return _EnumerableData;

			if(_TableName!=null)
				return GetQueryableData();

			throw new OperationError("86051C05E9F7", "GetEnumerableData: No data");
		}

		/// <summary>
		/// Copies the query's rows into a new table named from Id and Data, dropping any in-memory
		/// data.
		/// </summary>
		protected void SetData(IQueryable<T> data)
		{
			_EnumerableData = null;
			_TableName = _SqlServer.CreateTable<T>(Id, "Data");
			data.Insert(GetTable(_TableName, false), a=>a);
		}

		/// <summary>
		/// Stores the sequence itself and forgets the table name, so readers take the in-memory
		/// path.
		/// </summary>
		protected void SetData(System.Collections.Generic.IEnumerable<T> data)
		{
			_EnumerableData = data;
			_TableName = null;
		}

		public override void Close()
		{
			// Drops this instance's tables before unregistering it.
			_SqlServer.DropTables();
			base.Close();
		}


		protected override bool HasData => _EnumerableData!=null || _TableName!=null;

		/// <summary>
		/// Without calculated fields the table comes from the current connection, which must be a
		/// LinqToDB DataConnection; with them T must declare a public static Table(bool), called
		/// with true, whose result is pointed at tableName.
		/// </summary>
		private ITable<T> GetTable(string tableName, bool withCalcFields)
		{
			if(!withCalcFields)
				return ((LinqToDB.Data.DataConnection)Database.Current).GetTable<T>().TableName(tableName);

			var type = typeof(T);
			var mi = type.GetMethod("Table", System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Static, null, new Type[]{typeof(bool)}, new System.Reflection.ParameterModifier[0]);
			var calc = mi.Invoke(null, new object[]{true}) as ITable<T>;
			return calc.TableName(tableName);
		}
	}


	[Periodical(1, 0)]
	internal class Maintenance : Job<bool>
	{
		public override string Title => "Обслуживание портов данных";

		/// <summary>
		/// The Id is the type name, so every instance of this job shares one Id.
		/// </summary>
		public Maintenance() => Id = GetType().FullName;

		public override bool Body()
		{
			// Purge runs inside a database scope because SqlServer.Purge works through
			// Database.Current.
			if(Database.Configured())
			{
				using(Database.Use())
				{
					Instance.Purge();
				}
			}
			return true;
		}
	}
}
