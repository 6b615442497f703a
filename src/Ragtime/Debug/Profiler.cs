/*
 * Keeps MiniProfiler sessions for server requests in a shared concurrent dictionary keyed by GUID.
 * When profiling is enabled, the BeforeRequest handler reads a client session descriptor from the
 * request. If one is present, its profiler becomes current and its listed operations start or stop
 * the session, steps and custom timings in list order; otherwise an implicit session may be opened
 * and tied to the request context, then stopped by AfterRequest. Stopping records CPU, memory and
 * disk-queue readings, attaches serialized trace records unless the session is filtered out, and
 * removes the session. A database init step drops and recreates the MiniProfiler storage tables.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using StackExchange.Profiling;
using StackExchange.Profiling.Storage;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Security;
using Sys = System;

namespace Ragtime.Debug
{
	///<summary>Профайлер базы и сервера</summary>
	///<description>Встроенный в Ragtime профайлер, использующий хорошо зарекомендовавший себя инструмент для Microsoft SQL Server - MiniProfiler</description>
	[Service("Ragtime.Debug.Profiler")]
	public static class Profiler
	{
		///<summary>Конфигурация</summary>
		public static Config.ProfilingConfig Config
		{
			// Goes through Config.Get() on every access instead of keeping a copy.
			get { return Ragtime.Debug.Config.Get().Profiling; }
		}

		/// <summary>
		/// Per-session state: the profiler, its trace bag, optional counters, and the client steps
		/// and timings still open, keyed by the ids the client sent.
		/// </summary>
		class Session
		{
			public Sys.Guid Id;
			public MiniProfiler Profiler;
			public bool Implicit;
			public ConcurrentBag<Trace.Record> Trace;
			public PerformanceCounter Cpu;
			public PerformanceCounter Memory;
			public Dictionary<string, PerformanceCounter> Disk;
			public Dictionary<Sys.Guid, Sys.IDisposable> Timings = new Dictionary<Sys.Guid, Sys.IDisposable>();
		}

		/// <summary>
		/// Shared by all request handlers; lookups by an unknown id are silently ignored
		/// throughout.
		/// </summary>
		static ConcurrentDictionary<Sys.Guid, Session> _Sessions = new ConcurrentDictionary<Sys.Guid, Session>();

		static void StartClientSession(Sys.Guid sessionId, string name, Sys.DateTime started)
		{
			var session = new Session();

			session.Id = sessionId;
			session.Profiler = MiniProfiler.StartNew(name ?? "Сессия");
			// The start time is replaced by the client-reported time, so the profile's duration is
			// measured from the client's start rather than from this request.
			session.Profiler.Started = started;
			session.Profiler.Id = sessionId;
			session.Profiler.User = User.Current.Name;

			// A repeated start with the same id replaces the earlier entry without stopping it.
			_Sessions.AddOrUpdate(sessionId, session, (key, old) => session);

			session.Trace = Trace.Service.StartLocal();
			StartPerformanceCounters(session);
		}

		const string PROFILING_SESSION = "profilingSession";

		const string PROFILING_SESSION_IMPLICIT = "Profiling.Session.Implicit";

		///<summary>Начать неявную сессию профилирования</summary>
		static void StartImplicitSession(Context context)
		{
			var session = new Session();
			// No client id exists here, so a fresh one is generated and the session is reachable
			// only through the context tag.
			session.Id = Sys.Guid.NewGuid();
			session.Profiler = MiniProfiler.StartNew("Сессия");
			session.Profiler.Id = session.Id;
			session.Profiler.User = User.Current.Name;
			// Marks the session for duration filtering in StopSession.
			session.Implicit = true;

			_Sessions.AddOrUpdate(session.Id, session, (key, old) => session);

			// Привязка к запросу для удаления после его завершения
			context.Tags[PROFILING_SESSION_IMPLICIT] = session;

			session.Trace = Trace.Service.StartLocal();
			StartPerformanceCounters(session);
		}

		///<summary>Начать сбор показателей производительности сервера</summary>
		static void StartPerformanceCounters(Session session)
		{
			// Each counter has its own try, so a missing category or permission failure nulls only
			// that counter; StopPerformanceCounters skips nulls.
			try
			{
				session.Cpu = new PerformanceCounter();
				session.Cpu.CategoryName = "Processor";
				session.Cpu.CounterName = "% Processor Time";
				session.Cpu.InstanceName = "_Total";

				// The value returned by the first call to the NextValue method is usually 0
				// Call the NextValue method once to initialize the performance counter so future calls return useful data
				session.Cpu.NextValue();
			}
			catch
			{
				session.Cpu = null;
			}

			try
			{
				session.Memory = new PerformanceCounter("Memory", "% Committed Bytes In Use");
				session.Memory.NextValue();
			}
			catch
			{
				session.Memory = null;
			}

			try
			{
				session.Disk = new Dictionary<string, PerformanceCounter>();

				foreach(var item in DriveInfo.GetDrives())
				{
					if(item.DriveType == DriveType.Fixed)
					{
						// A failing drive is skipped without losing counters already created for
						// other drives.
						try
						{
							// Drive names such as "C:\" become "C:", the LogicalDisk instance
							// name.
							var drive = item.Name.Substring(0, 2);
							var counter = new PerformanceCounter("LogicalDisk", "Avg. Disk Queue Length", drive, ".");
							counter.NextValue();
							session.Disk[drive] = counter;
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
				// Failure outside the per-drive block, such as in GetDrives, drops all disk
				// counters.
				session.Disk = null;
			}
		}

		static void StopPerformanceCounters(Session session)
		{
			// For CPU and disk queue, each value is computed over the interval since the priming
			// NextValue call, which spans the session's lifetime.
			var report = new StringBuilder();

			if(session.Cpu != null)
			{
				var value = session.Cpu.NextValue();
				report.AppendLine(string.Format("CPU: {0}%", value));
			}

			if(session.Memory != null)
			{
				var value = session.Memory.NextValue();
				report.AppendLine(string.Format("Memory: {0}%", value));
			}

			if(session.Disk != null)
			{
				// Sorted so the report lists drives in a stable order, e.g. C: before D:.
				foreach(var drive in session.Disk.Keys.OrderBy(a => a))
				{
					var counter = session.Disk[drive];
					var value = counter.NextValue();
					report.AppendLine("Disk " + drive + " queue length: " + value);
				}
			}

			// Добавим информацию в отчет
			if(report.Length > 0)
				session.Profiler.CustomTiming("System performance", report.ToString(), null, true).Stop();
		}

		///<summary>Остановить сессию профилирования</summary>
		static void StopSession(Sys.Guid sessionId)
		{
			Session session;

			if(_Sessions.TryGetValue(sessionId, out session))
				StopSession(session);
		}

		/// <summary>
		/// The local trace is stopped before the null check, so it ends even when the context tag
		/// held no Session. Open client timings are disposed first so unfinished steps get end
		/// times before the profiler stops.
		/// </summary>
		static void StopSession(Session session)
		{
			// Остановка сбора данных трассировки
			Trace.Service.StopLocal();

			if(session != null)
			{
				// Завершаем все шаги и тайминги
				foreach(var timing in session.Timings.Values)
					if(timing == null)
						continue;
					else
						timing.Dispose();

				// Infrastructure - измерение производительности оборудования
				StopPerformanceCounters(session);

				if(session.Profiler != null)
				{
					// Стандартный фильтр
					var filtered = false;

					// Для неявной сессии фильтруем короткие
					if(session.Implicit)
					{
						// Example: with LongSeconds = 2 the threshold is 2000 ms, so an implicit
						// session lasting 1500 ms is filtered; it gets no trace data and
						// Stop(true) discards its results.
						var ms = (Sys.DateTime.UtcNow - session.Profiler.Started).TotalMilliseconds;
						filtered = ms < Config.LongSeconds * 1000;
					}

					// Трассировка
					if(!filtered)
						session.Profiler.CustomData = Trace.Record.Serialize(session.Trace);

					session.Profiler.Stop(filtered);
				}

				// Removal happens even when the profiler is null, so the entry never outlives the
				// stop.
				_Sessions.TryRemove(session.Id, out _);
			}
		}

		///<summary>Начать пользовательский шаг на стороне клиента</summary>
		static void StartClientStep(Sys.Guid sessionId, Sys.Guid id, string name, Sys.DateTime started)
		{
			Session session;

			if(!_Sessions.TryGetValue(sessionId, out session))
				return;

			// Nested under the profiler's current head, so the step becomes a child of whatever
			// timing is open at that moment.
			var step = new Timing(session.Profiler, session.Profiler.Head, name ?? "шаг", null, false) { Id = id };
			// The indexer overwrites an earlier entry with the same id.
			session.Timings[id] = step;
		}

		///<summary>Начать пользовательский таймер на стороне клиента</summary>
		static void StartClientCustomTiming(Sys.Guid sessionId, Sys.Guid id, string name, string command, Sys.DateTime started)
		{
			Session session;

			if(!_Sessions.TryGetValue(sessionId, out session))
				return;

			// Attached to the head under the name given, which serves as the custom timing
			// category.
			var timing = new CustomTiming(session.Profiler, command, null, false) { Id = id };
			session.Profiler.Head.AddCustomTiming(name, timing);
			session.Timings[id] = timing;
		}

		///<summary>Завершить клиентский шаг или таймер</summary>
		static void StopClientStepOrTiming(Sys.Guid sessionId, Sys.Guid stepOrTimingId)
		{
			Session session;

			if(!_Sessions.TryGetValue(sessionId, out session))
				return;

			Sys.IDisposable timing;

			// Removed after disposal, so a second stop for the same id finds nothing and does
			// nothing.
			if(session.Timings.TryGetValue(stepOrTimingId, out timing))
			{
				timing.Dispose();
				session.Timings.Remove(stepOrTimingId);
			}
		}

		[Init]
		static void Initialize()
		{
			// These flags are copied once at initialization.
			Serializer.ProfilingEnabled = Config.SerializationEnabled;
			CSharpCompiler.ProfilingEnabled = Config.CompilerEnabled;

			Service.BeforeRequest += context =>
			{
				if(!Config.Enabled)
					return;

				// A null result means the request carries no client profiling and the implicit
				// branch is taken.
				var clientSession = context.Serializer.TryGetValue<Profiling.ClientSession>(context.Request, PROFILING_SESSION);

				if(clientSession != null)
				{
					// The lookup happens before Items are processed, so a session started by a
					// ProfilingStart in this same request is not set as current here.
					Session session;

					// Установка текущего хранилища для запросов к БД в рамках текущего обращения
					if(_Sessions.TryGetValue(clientSession.Id, out session))
						if(session.Profiler != null)
							ProfilerProvider.SetCurrent(session.Profiler);

					if(clientSession.Items != null)
					{
						// Order matters: a start followed by a step in one request works, but a
						// step listed before its session's start is ignored.
						foreach(var item in clientSession.Items)
						{
							switch(item.Op)
							{
								case ProfilingOp.ProfilingStart:
									StartClientSession(clientSession.Id, item.Name, item.Time.UtcDateTime);
									break;
								case ProfilingOp.ProfilingStop:
									StopSession(clientSession.Id);
									break;
								case ProfilingOp.StepStart:
									StartClientStep(clientSession.Id, item.Id, item.Name, item.Time.UtcDateTime);
									break;
								case ProfilingOp.CustomTimingStart:
									StartClientCustomTiming(clientSession.Id, item.Id, item.Name, item.Command, item.Time.UtcDateTime);
									break;
								case ProfilingOp.StepStop:
								case ProfilingOp.CustomTimingStop:
									StopClientStepOrTiming(clientSession.Id, item.Id);
									break;
							}
						}
					}
				}
				else
				{
					if(Config.EnableImplicit)
						StartImplicitSession(context);
				}
			};

			Service.AfterRequest += context =>
			{
				if(!Config.Enabled)
					return;

				object session;

				// Если создавалась неявная сессия профилирования, то уничтожим ее
				if(context.Tags.TryGetValue(PROFILING_SESSION_IMPLICIT, out session))
				{
					// A tag holding another type yields null, and StopSession then only stops the
					// local trace.
					StopSession(session as Session);
					// Removing the tag keeps a later AfterRequest from stopping the session again.
					context.Tags.Remove(PROFILING_SESSION_IMPLICIT);
				}
			};
		}

		[InitDb]
		static void InitializeContent()
		{
			var database = Database.Current;
			var datadef = new DataDefinition(database.Provider);
			DatabaseStorageBase storage;

			// Storage is built without a connection string because only its table names and
			// creation scripts are used.
			switch(database.Provider.Type)
			{
				case ProviderType.SqlServer:
					storage = new SqlServerStorage(null);
					break;
				case ProviderType.PostgreSql:
					storage = new PostgreSqlStorage(null);
					break;
				default:
					throw new OperationError("51AAE5190B10", "Unknown provider");
			}

			// Existing profiler tables and their data are dropped each time this runs, then
			// recreated from the storage's own scripts.
			datadef.DropTable(storage.MiniProfilerClientTimingsTable);
			datadef.DropTable(storage.MiniProfilerTimingsTable);
			datadef.DropTable(storage.MiniProfilersTable);

			foreach(var script in storage.TableCreationScripts)
				Database.Execute(script);
		}

		[Method(UseDb = false)]
		static void Stop(Call call)
		{}
	}
}
