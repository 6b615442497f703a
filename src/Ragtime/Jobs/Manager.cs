/*
 * Runs jobs in the background and keeps their state in Redis under three keys per Id: a
 * short-lived running flag, an info hash of status fields and result, and a list of serialized log
 * entries. Start claims the flag atomically; a background task then writes fresh info, runs the
 * body, records the result or error, marks completion and deletes the flag. Meanwhile a watchdog
 * keeps the keys' expiry refreshed. Readers use GetInfo, GetLog and GetResult, and GetResult waits
 * on keyspace notifications for the flag's deletion or expiry. Private methods marked
 * DataService.Method expose cancel, info lookup and profiler lookup to service calls.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StackExchange.Redis;
using StackExchange.Profiling;
using Ragtime.Serialization;
using Ragtime.Data;
using SP = Ragtime.Serialization.Service;
using Ragtime.DataService;
using System.Linq;

namespace Ragtime.Jobs
{
	[Service("Ragtime.Jobs.Manager")]
	public static partial class Manager
	{
		#region Public

		public static readonly TimeSpan DefaultInfoTtl = TimeSpan.FromMinutes(20);
		/// <summary>
		/// The flag lives one minute unless refreshed, so a flag left by a crashed process
		/// disappears within a minute.
		/// </summary>
		public static readonly TimeSpan RunningFlagTtl = TimeSpan.FromMinutes(1);

		public static bool IsRunning(string jobId)
		{
			return Redis.Db.KeyExists(GetRunningKey(jobId));
		}

		public static Task<bool> IsRunningAsync(string jobId)
		{
			return Redis.Db.KeyExistsAsync(GetRunningKey(jobId));
		}

		public static async Task<bool> Start<R>(Job<R> job, bool throwException = false, bool force = false)
		{
			// Unless force is set, a job that declines to run counts as success without being
			// started or given an Id.
			if (!force && !job.ShouldRun) return true;
			if (job.Id.IsNullOrEmpty()) job.Id = Guid.NewGuid().ToString();

			var runningKey = GetRunningKey(job.Id);

			// Atomic claim: SET with NotExists succeeds for only one caller per Id while the flag
			// exists.
			var success = await Redis.Db.StringSetAsync(runningKey, "", RunningFlagTtl, When.NotExists);
			
			if (!success)
			{
				OperationError.ThrowIf(throwException, "A08E15BBACDA", "Задача уже запущена: " + job.Id);
				return false;
			}

			Utils.Forget(Task.Run(async () =>
			{
				using(Database.TryStartNewStack())
				{
					// Info and log are wiped and recreated before the body runs, so a rerun with
					// the same Id starts with an empty log.
					CreateInfo(job);
					SetExpiration(job);

					var watchdogCancellation = new System.Threading.CancellationTokenSource();

					// Refreshes the expiries every 10 seconds so the one-minute flag outlives long
					// bodies. The token is checked after each delay, so the loop stops within
					// about 10 seconds after the finally block.
					var watchdog = Task.Run(async () =>
						{
							while(true)
							{
								await Task.Delay(TimeSpan.FromSeconds(10));
								
								if(watchdogCancellation.IsCancellationRequested) return;

								SetExpiration(job);
							}
						}, watchdogCancellation.Token);

					try
					{
						try
						{
							var result = IsJobMethodOverridden(job, "Body") 
								? job.Body()
								: await job.BodyAsync();

							SetResult(job.Id, result);
						}
						catch(TargetInvocationException e)
						{
							// Rethrows the inner exception with its original stack, so the log
							// below records the real error rather than the reflection wrapper.
							System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
						}
					}
					catch (Exception e)
					{
						// Error severity makes AddLog also set Failed and Error in the info hash;
						// exceptions do not escape this background task.
						AddLog(job.Id, new LogItem
						{
							Severity = ErrorSeverity.Error,
							Text    = e.Message,
							Debug   = e.ToString()
						});
					}
					finally
					{
						// Completed and the final expiry are issued before the flag is deleted,
						// since deleting the flag is what wakes GetResult waiters.
						watchdogCancellation.Cancel();

						Redis.Db.HashSet(GetInfoKey(job.Id), "Completed", true, flags: CommandFlags.FireAndForget);

						SetExpiration(job);
						Redis.Db.KeyDelete(runningKey, flags: CommandFlags.FireAndForget);
					}
				}
			}));

			return true;
		}
		
		public static LogItem[] GetLog(string jobId, int startFrom = 0)
		{
			// Reads from startFrom to the end of the list, so a caller can pass the count it
			// already has and fetch only newer entries.
			var values = Redis.Db.ListRange(GetLogKey(jobId), startFrom);

			if (values == null) return new LogItem[0];

			return values.Select(a => Deserialize<LogItem>((string)a)).ToArray();
		}

		public static JobInfo GetInfo(string jobId, bool withResult, int logStart)
		{
			// Missing fields come back as RedisValue.Null, which the bool casts below read as
			// false.
			var data = Redis.Db.HashGetAll(GetInfoKey(jobId)).ToDictionary(a => (string)a.Name, a => a.Value);
			RedisValue vv(string name) {
				return data.TryGetValue(name, out var a) ? a : RedisValue.Null;
			};
			
			var result = new JobInfo {
				Id                    = vv(nameof(Job.Id)),
				Title                 = vv(nameof(Job.Title)),

				Message               = vv(nameof(JobInfo.Message)),
				Error                 = vv(nameof(JobInfo.Error)),
				Progress              = vv(nameof(JobInfo.Progress)),

				Completed             = (bool)vv(nameof(JobInfo.Completed)),
				CanCancel             = (bool)vv(nameof(JobInfo.CanCancel)),
				CancellationRequested = (bool)vv(nameof(JobInfo.CancellationRequested)),
				Failed                = (bool)vv(nameof(JobInfo.Failed)),
			};

			if (withResult) 
				result.Result = vv(nameof(JobInfo.Result));

			// int.MaxValue is the sentinel meaning no log.
			if (logStart != int.MaxValue) 
				result.Log = GetLog(jobId, logStart);

			return result;
		}
		
		/// <summary>
		/// This only records the request and logs a warning; the body stops only when it checks
		/// CancellationRequested.
		/// </summary>
		public static void Cancel(string jobId)
		{
			Redis.Db.HashSet(GetInfoKey(jobId), nameof(JobInfo.CancellationRequested), true, flags: CommandFlags.FireAndForget);
			AddLog(jobId, new LogItem { Severity = ErrorSeverity.Warning, Text = "Запрошена отмена работы" } );
		}

		[DataService.Method(UseDb = false)]
		private static void Cancel(Call call)
		{
			var jobId = call.GetParam<string>("jobId");

			Cancel(jobId);
		}

		public static bool CancellationRequested(string jobId)
		{
			var result = (bool)Redis.Db.HashGet(GetInfoKey(jobId), nameof(JobInfo.CancellationRequested));
			return result;
		}

		public static async Task<R> GetResult<R>(string jobId)
		{
			await WaitForJobCompletion(jobId);

			var result = await Redis.Db.HashGetAsync(GetInfoKey(jobId), nameof(JobInfo.Result));

			// Returns default(R) when no Result field exists, for example after a failed body or
			// once the info hash has expired.
			if (result.IsNull) return default(R);

			return SP.Deserialize<R>((string)result, null);
		}

		#endregion

		#region Internal

		internal static void CanCancel(string jobId, bool value)
		{
			Redis.Db.HashSet(GetInfoKey(jobId), nameof(JobInfo.CanCancel), value, flags: CommandFlags.FireAndForget);
		}

		internal static void AddLog(string jobId, LogItem item)
		{
			// Each entry gets a Ref so CreateProfiler can find it later.
			if (item.Ref == Guid.Empty) item.Ref = Guid.NewGuid();
			item.Time = DateTimeOffset.UtcNow;
			item.SeverityText = ErrorSeverityMetadata.GetMember(item.Severity).Caption;
			item.HasProfilingData = item.ProfilingData != null;

			Redis.Db.ListRightPush(GetLogKey(jobId), Serialize(item), flags: CommandFlags.FireAndForget);
			Redis.Db.HashSet(GetInfoKey(jobId), nameof(JobInfo.Message), item.Text, flags: CommandFlags.FireAndForget);

			// Relies on severity ordering: Error and above mark the job failed and keep this text
			// as its error.
			if (item.Severity >= ErrorSeverity.Error)
			{
				Redis.Db.HashSet(GetInfoKey(jobId), new[] 
				{
					new HashEntry(nameof(JobInfo.Failed), true),
					new HashEntry(nameof(JobInfo.Error), item.Text),
				}, 
				flags: CommandFlags.FireAndForget);
			}
		}

		internal static void SetProgress(string jobId, string value)
		{
			Redis.Db.HashSet(GetInfoKey(jobId), nameof(JobInfo.Progress), value, flags: CommandFlags.FireAndForget);
		}

		#endregion

		#region Private - Жизненный цикл

		private static void SetResult<R>(string jobId, R value)
		{
			Redis.Db.HashSet(GetInfoKey(jobId), nameof(JobInfo.Result), SP.Serialize(value, (SerializerSettings)null), flags: CommandFlags.FireAndForget);
		}

		/// <summary>
		/// Completes when the running flag is deleted or expires. It subscribes before checking
		/// existence, so a deletion between the two is not missed, and completes at once if the
		/// flag is already gone. Notifications arrive only for database 0 and only when Redis has
		/// keyspace events enabled.
		/// </summary>
		private static async Task WaitForJobCompletion(string jobId)
		{
			var result  = new TaskCompletionSource<bool>();
			var channel = new RedisChannel($"__keyspace@0__:{GetRunningKey(jobId)}", RedisChannel.PatternMode.Literal);

			// Declared first so that complete can pass the same delegate to Unsubscribe.
			Action<RedisChannel, RedisValue> handler = null;

			void complete()
			{
				Redis.Subscriber.Unsubscribe(channel, handler, CommandFlags.FireAndForget);
				// TrySetResult tolerates complete running twice, once from the handler and once
				// from the existence check.
				result.TrySetResult(true);
			}

			handler = (_, value) =>
			{
				if (value == "del" || value == "expired") complete();
			};

			await Redis.Subscriber.SubscribeAsync(channel, handler);

			if (!await IsRunningAsync(jobId)) complete();

			await result.Task;
		}

		private static void CreateInfo(Job job)
		{
			Redis.Db.KeyDelete(GetInfoKey(job.Id), flags: CommandFlags.FireAndForget);
			Redis.Db.KeyDelete(GetLogKey(job.Id), flags: CommandFlags.FireAndForget);

			Redis.Db.HashSet(
				GetInfoKey(job.Id),
				new[] 
				{
					new HashEntry(nameof(Job.Id), job.Id),
					new HashEntry(nameof(Job.Title), job.Title),
				}, 
				flags: CommandFlags.FireAndForget);
		}

		private static void SetExpiration(Job job)
		{
			// The flag is always extended to one minute; info and log get the job's TimeToLive
			// unless it is TimeSpan.MaxValue.
			Redis.Db.KeyExpire(GetRunningKey(job.Id), RunningFlagTtl, CommandFlags.FireAndForget);

			if (job.TimeToLive != TimeSpan.MaxValue)
			{
				Redis.Db.KeyExpire(GetInfoKey(job.Id), job.TimeToLive, CommandFlags.FireAndForget);
				Redis.Db.KeyExpire(GetLogKey(job.Id), job.TimeToLive, CommandFlags.FireAndForget);
			}
		}

		[DataService.Method(UseDb = false)]
		private static void GetJobInfo(Call call)
		{
			var jobId    = call.GetParam<string>("jobId");
			var result   = call.TryGetParam<bool>  ("result");
			// Without logStart, the sentinel int.MaxValue leaves the log out.
			var logStart = call.TryGetParam<int>   ("logStart", () => int.MaxValue);

			call.SetResult(GetInfo(jobId, result, logStart), false);
		}

		[DataService.Method(UseDb = false)]
		private static void CreateProfiler(Call call)
		{
			var jobId   = call.GetParam<string>("jobId");
			var itemRef = call.GetParam<Guid>("itemRef");

			// Finds the log entry by Ref, rebuilds the MiniProfiler from its JSON, saves it to the
			// profiler's storage and returns its Id. Returns Guid.Empty when the entry or its data
			// is missing.
			var item = GetLog(jobId, 0).FirstOrDefault(a => a.Ref == itemRef);

			var profilerId = Guid.Empty;

			if (item != null && !item.ProfilingData.IsNullOrEmpty())
			{
				var profiler = JsonConvert.DeserializeObject<StackExchange.Profiling.MiniProfiler>(item.ProfilingData);
				profiler.Options.Storage.Save(profiler);
				profilerId = profiler.Id;
			}

			call.SetResult(profilerId, false);
		}

		private static string Serialize<T>(T value)
		{
			return SP.Serialize(value, new SerializerSettings (false, false, SerializationDepth.Full , true, false, true, false));
		}

		private static T Deserialize<T>(string value) where T: class
		{
			if (value == null) return null;
			return SP.Deserialize<T>(value, new SerializerSettings(false, true, SerializationDepth.Full, true, false, true, false));
		}

		private static bool IsJobMethodOverridden<R>(Job<R> job, string method)
		{
			// Compares the declaring type of the public method found on the runtime type with that
			// of Job<R>: an override is declared in the subclass, so the types differ.
			var m  = job.GetType().GetMethod(method);
			var mb = typeof(Job<R>).GetMethod(method);

			return m.DeclaringType != mb.DeclaringType;
		}

		#endregion
	}
}
