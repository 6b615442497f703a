/*
 * Adds MiniProfiler only when profiling is enabled in the debug config. ConfigureServices
 * registers it with storage taken from the "Main" database settings. ShouldUse matches request
 * paths under the profiler route.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Profiling;
using StackExchange.Profiling.Storage;

namespace Ragtime.Web
{
	class MiniProfilerHandler
	{
		public static void ConfigureServices(IServiceCollection services)
		{
			if(!Enabled) return;
			services.AddMemoryCache();
			services.AddMiniProfiler(options =>
			{
				options.RouteBasePath = new PathString(Path);
				var db = Data.Database.GetDbSettings("Main", true);
				// Provider names starting with "PostgreSQL" get PostgreSQL storage, and every
				// other provider gets SQL Server storage.
				options.Storage = db.ProviderName.StartsWith("PostgreSQL") ? new PostgreSqlStorage(db.ConnectionString) : new SqlServerStorage(db.ConnectionString);
				options.ShowControls = true;
				options.TrackConnectionOpenClose = false;
			});
		}

		public bool ShouldUse(HttpContext c)
		{
			return Enabled && c.Request.Path.Value.ToLower().StartsWith(Path);
		}

		public void Use(IApplicationBuilder builder)
		{
			builder.UseMiniProfiler();
			
		}

		public static bool Enabled => Debug.Config.Get().Profiling.Enabled;

		public const string Path = "/$profiler";
	}
}
