/*
 * Drives application startup and shutdown for the runtime's units and offers two service methods
 * that do not use the database. Start initializes units, then waits for the database check job off
 * the calling thread before it starts units and enables the scheduler. InitializeUnit acts by
 * stage number: stage 1 sets up the catalog, data service, guards, scheduler, resources and traits
 * for a unit, and stage 2 invokes InitAttribute members. StartUnit invokes StartAttribute members
 * inside a database scope when a database is configured.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.DataService;
using Ragtime.Data;
using Ragtime.Security;
using Ragtime.Jobs;

namespace Ragtime
{
    [Trace]
    [Service("Ragtime.Application")]
    public class ApplicationHandler : IApplicationHandler
    {
        /// <summary>
        /// These switches are read by InitializeUnit and Start. UseJobs gates only the per-unit
        /// scheduler setup, because Start enables the scheduler either way.
        /// </summary>
        public bool UseJobs = true;
        public bool SkipDbInitialization = false;
        public bool UseDataService = true;

        /// <summary>
        /// The body is empty, so the call completes with no result set and without opening the
        /// database.
        /// </summary>
        [Method(UseDb = false)]
        static void Alive(Call call)
        {
        }

        [Method(UseDb = false)]
        static void GetConfig(Call call)
        {
            var c = ApplicationConfig.Get();

            // Only five presentation fields of the configuration are returned, as an anonymous
            // object.
            call.SetResult(
                new
                {
                    Title = c.Title,
                    Icon = c.Icon,
                    Logo = c.Logo,
                    Wallpaper = c.Wallpaper,
                    WallpaperStyle = c.WallpaperStyle
                }
            );
        }

        public void Start()
        {
            Application.InitializeUnits();
            // Units are started after the database job completes, so start handlers never run
            // against a database that is still being checked. Start does not wait for the job. A
            // faulted job leaves units and the scheduler unstarted; its error, like one from
            // StartUnits, is written to standard error and the trace by Utils.Forget.
            var t = SkipDbInitialization ? Task.FromResult(0) : InitializeDb();
            Utils.Forget(t.ContinueWith(_ =>
                {
                    // This rethrows the antecedent's exception unwrapped, so the two steps below
                    // are skipped when the database job faulted.
                    _.GetAwaiter().GetResult();
                    Application.StartUnits();
                    Scheduler.Enable();
                }
            ));
        }

        public Task Stop()
        {
            // Only the scheduler is stopped, not the units, and the returned task is already
            // complete.
            Scheduler.Disable();
            return Task.FromResult(0);
        }

        Task InitializeDb()
        {
            // Perform job of database checking (Ragtime.DbService.DbInit.Job)
            Assembly assembly = Assembly.Load("Ragtime.DbService");
            // The type is resolved by name at run time. InitializeDb is not async, so a load or
            // cast failure throws synchronously out of Start rather than through the continuation.
            Type type = assembly.GetType("Ragtime.DbService.DbInit.Job");
            var job = (Job<bool>) System.Activator.CreateInstance(type);
            if (job.ShouldRun)
                return job.Run();
            else
                return Task.FromResult(0);
        }

        public void InitializeUnit(Runtime.Unit unit, int stage)
        {
            if (stage == 1)
            {
                Cataloque.Initialize(unit);
                if (UseDataService)
                    Service.Initialize(unit);

                Guards.Initialize(unit);
                if (UseJobs)
                    Scheduler.Initialize(unit);
 
                Runtime.Resource.Initialize(Application.Database, unit);
                RefObject.Trait.Initialize(unit);
            }
            else if (stage == 2)
            {
                // A null filter is passed here, while StartUnit passes a predicate on UseDb.
                foreach (Type type in unit.NamedTypes)
                    unit.Invoke<InitAttribute>(type, null);
            }
        }

        public void StartUnit(Runtime.Unit unit)
        {
            // A using statement on null disposes nothing, so the database scope exists only when a
            // database is configured. When none is configured, the filter skips StartAttribute
            // entries that have UseDb set.
            bool dbConfigured = Database.Configured(null);

            using (dbConfigured ? Database.Use() : null)
            {
                foreach (Type type in unit.NamedTypes)
                    unit.Invoke<StartAttribute>(type, a => a.UseDb ? dbConfigured: true);
            }
        }
    }
}
