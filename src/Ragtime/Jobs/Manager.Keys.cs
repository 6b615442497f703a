/*
 * Builds a job's Redis key names as Ragtime.Jobs.Job+{name}/{jobId} passed through Redis.AppKey;
 * for example, name Info and id abc give Ragtime.Jobs.Job+Info/abc.
 */
using StackExchange.Redis;

namespace Ragtime.Jobs
{
	public static partial class Manager
	{
		#region Public - Keys

		public static string GetKey(string jobId, string name)
		{
			return Redis.AppKey(typeof(Job).FullName + "+" + name + "/" + jobId);
		}

		#endregion

		#region Private - Keys
		
		private static RedisKey GetRunningKey(string jobId)
		{
			return GetKey(jobId, "Running");
		}
		
		private static RedisKey GetInfoKey(string jobId)
		{
			return GetKey(jobId, "Info");
		}

		private static RedisKey GetLogKey(string jobId)
		{
			return GetKey(jobId, "Log");
		}

		#endregion
	}
}
