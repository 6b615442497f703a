/*
 * Runs registered Job<bool> factories periodically, using Redis key expiry as the timer. Each job
 * has a scheduler key whose TTL is the time until its next run. When Redis publishes that expiry,
 * Run creates a job, starts it through Manager and sets the key again with the job's interval.
 * Registrations live in an in-process dictionary, and Enable and Disable count callers so expiry
 * events are subscribed only while the count is above zero.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using StackExchange.Redis;

namespace Ragtime.Jobs
{
	using System.Threading.Tasks;
	using Ragtime.Runtime;

	public static class Scheduler
	{
		#region Public 

		public static void Initialize(Unit unit)
		{
			foreach (var type in unit.NamedTypes)
			{
				if (typeof(Job).IsAssignableFrom(type))
				{
					var periodic = type.GetCustomAttributes(false).OfType<PeriodicalAttribute>().FirstOrDefault();
					
					if (periodic != null)
					{
						var job = (System.Activator.CreateInstance(type) as Job<bool>);

						// Only Job<bool> subclasses with a parameterless constructor qualify, and
						// the instance must set its own Id, since AddOrUpdate ignores an empty
						// one.
						OperationError.ThrowIf(job == null, "E0C15E6FF125", "Bad job class. Required: class SomeJob: Job<bool> {}");

						AddOrUpdate(job.Id, () => System.Activator.CreateInstance(type) as Job<bool>, periodic.Interval, periodic.Delay);
					}
				}
			}
		}

		public static void AddOrUpdate(string jobId, Func<Job<bool>> factory, TimeSpan interval, TimeSpan? delay = null)
		{
			if (jobId.IsNullOrEmpty()) return;
			if (interval <= TimeSpan.Zero) return;

			// A missing or non-positive delay becomes Utils.Random(0.1, 1.0) minutes.
			if (delay == null || delay <= TimeSpan.Zero) delay = TimeSpan.FromMinutes(Utils.Random(0.1, 1.0));

			var key = GetKey(jobId);

			var entry    = new JobInfo { JobId = jobId, Factory = factory, Interval = interval, Delay = delay.Value };
			var replaced = (JobInfo)null;
			
			_Registry.AddOrUpdate(key, entry, (_, _old) =>
			{
				replaced = _old;
				return entry;
			});

			if(Enabled)
			{
				// An update with the same interval keeps the existing timer.
				if (replaced == null || replaced.Interval != entry.Interval) Schedule(entry.JobId, entry.Delay);
			}
		}

		public static void Remove(string jobId)
		{
			// The Redis key may still expire later, but Run then finds no entry and does not
			// reschedule.
			_Registry.TryRemove(GetKey(jobId), out _);
		}

		public static void Enable()
		{
			_Enabled++;

			if(_Enabled == 1)
			{
				// Expiry events carry the expired key name, which matches the registry key built
				// by GetKey; other expiring keys find no entry and are ignored.
				Redis.Subscriber.Subscribe("__keyevent@0__:expired", (channel, value) => Utils.Forget(Run(value)));

				foreach(var k in _Registry.Keys)
				{
					var v = _Registry[k];
					Schedule(v.JobId, v.Delay);
				}
			}
		}

		public static void Disable()
		{
			_Enabled--;

			if(_Enabled == 0)
			{
				Redis.Subscriber.Unsubscribe("__keyevent@0__:expired");
			}
		}

		#endregion

		#region Private

		private class JobInfo 
		{
			public string        JobId;
			public TimeSpan      Interval;
			public TimeSpan      Delay;
			public Func<Job<bool>> Factory;
		}

		private static ConcurrentDictionary<string, JobInfo> _Registry = new ConcurrentDictionary<string, JobInfo>();

		private static int _Enabled = 0;
		private static bool Enabled => _Enabled > 0;


		private static void Schedule(string jobId, TimeSpan delay)
		{
			var key = GetKey(jobId);
			// Creates the key with the delay as its TTL, or resets the TTL of an existing key, so
			// calls from several processes share one timer.
			var created = Redis.Db.StringSet(key, "", delay, When.NotExists);
			if (!created) Redis.Db.KeyExpire(key, delay);
		}

		private static async Task Run(string key)
		{
			if (!_Registry.TryGetValue(key, out var jobInfo)) return;
			if (!Enabled) return;

			try
			{
				var job = jobInfo.Factory.Invoke();
				OperationError.ThrowIf(job.Id != jobInfo.JobId, "0B3F27CDEFF2", "Неверный JobId: " + job.Id + " != " + jobInfo.JobId);
				// Start returns once the body is queued, so the interval runs from start to start.
				// With a 5-minute interval and a 7-minute body, the run at 5 minutes finds the
				// flag held and Start returns false, and the next try is at 10 minutes.
				await Manager.Start(job);
			}
			catch
			{
			}

			// Rescheduling happens even when the factory or Start threw.
			if (Enabled) Schedule(jobInfo.JobId, jobInfo.Interval);
		}

		private static string GetKey(string jobId) => Redis.AppKey("Ragtime.Jobs.Scheduler+Scheduled/" + jobId);

		#endregion
	}
}
