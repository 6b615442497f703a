/*
 * Runs database maintenance as one job: it initializes each unit's database objects, applies the
 * schema transitions declared in the unit manifests for each database, initializes built-in
 * content, then runs the scheduled jobs recorded in the database. The scheduler is disabled for
 * the whole run and enabled again afterwards. The job is due only when the application manifest
 * file's last write time differs from the value stored in Redis. That value is written only after
 * every step finishes without an exception, so a failed run leaves the job due again. A
 * permission-checked static method starts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using LinqToDB;
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using Ragtime.Debug;
using Ragtime.DataService;
using Ragtime.Jobs;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Unit;
using StackExchange.Profiling;
using StackExchange.Redis;

namespace Ragtime.DbService.DbInit
{
    [Service("Ragtime.DbService.DbInit")]
    public class Job : Jobs.Job<bool>
    {
        #region Public

        public Job()
        {
            Id = "Ragtime.Data.DbService";
        }

        public override string Title => "Обслуживание базы данных";

        public override TimeSpan TimeToLive => TimeSpan.MaxValue;

        /// <summary>
        /// A missing Redis key reads as 0, so on a fresh store the job is due.
        /// </summary>
        public override bool ShouldRun => SavedAppDate != AppDate;

        #endregion

        #region Private

        private long SavedAppDate
        {
            get => ((long?)Redis.Db.StringGet(AppDateKey)).GetValueOrDefault();
            // The write is fire-and-forget, so the caller does not wait for Redis to acknowledge
            // it.
            set => Redis.Db.StringSet(AppDateKey, Application.ManifestFile.LastWriteTimeUtc.Ticks, flags: CommandFlags.FireAndForget);
        }

        /// <summary>
        /// The key is built by the job manager from the job id and the property name.
        /// </summary>
        private string AppDateKey => Manager.GetKey(Id, nameof(AppDate));

        private long AppDate => Application.ManifestFile.LastWriteTimeUtc.Ticks;

        public override bool Body()
        {
            // The job's own scopes bypass the service-mode check that its running flag raises.
            using (Database.Use(null, false, false, DbFlags.ServiceMode))
            try
            {
                try
                {
                    // The steps run in sequence, and the first exception skips the rest, including
                    // storing the manifest timestamp; the finally block re-enables the scheduler
                    // in every case.
                    Scheduler.Disable();
                    InitDb();
                    RunTransitions();
                    InitializeContent();
                    RunScheduledJobs();
                    SavedAppDate = AppDate;
                }
                catch (Exception e)
                {
                    // The failure is recorded as an error log entry instead of being rethrown: the
                    // message becomes the text and the full exception becomes the debug detail.
                    SetProgress("");
                    AddLog(i =>
                    {
                        i.Severity = ErrorSeverity.Error;
                        i.Text = e.Message;
                        i.Debug = e.ToString();
                    });
                }
            }
            finally
            {
                Scheduler.Enable();
            }

            // The result comes from the job info's Failed flag once the steps and logging are
            // done.
            if (GetInfo().Failed)
            {
                AddLog("Обслуживание базы данных завершено, но имеются ошибки", ErrorSeverity.Debug);
                return false;
            }

            AddLog("Обслуживание базы данных завершено успешно", ErrorSeverity.Debug);
            return true;
        }

        private void InitDb()
        {
            // There is nothing to initialize when the default database is not configured.
            if (!Database.Configured()) return;
            AddLog("Инициализируем базу данных", ErrorSeverity.Debug);
            using (Database.Use())
            {
                var n = 0;
                // InitDb-attributed members run unit by unit inside one database scope; after the
                // second of five units, progress reads "Выполнено: 2 из 5".
                foreach (var unit in Units)
                {
                    unit.Invoke<InitDbAttribute>();
                    SetProgress($@"Выполнено: {++n} из {Units.Count}");
                }

                SetProgress("");
            }
        }

        private void RunTransitions()
        {
            AddLog("Выполняем обновление базы данных", ErrorSeverity.Debug);

            // Transitions are gathered from every unit manifest, across all databases.
            var knownTransitions = GetKnownTransitions();

            var dbNames = knownTransitions.Select(e => e.DbName).Distinct().ToList();
            // When no unit declares any transitions, "Main" is still processed, so a new main
            // database still gets its marker row.
            if (dbNames.Count == 0)
                dbNames.Add("Main");

            foreach (var dbName in dbNames)
            {
                var transitions = knownTransitions.Where(e => e.DbName == dbName).ToArray();
                // Databases that are not configured are skipped without a log entry.
                if (!Database.Configured(dbName))
                    continue;

                using (var use = Database.Use(dbName))
                {
                    // Sets a 30-minute timeout on this database scope, for the transitions that
                    // run inside it.
                    use.SetTimeout(TimeSpan.FromMinutes(30));
                    // A database with no recorded transitions gets every known transition marked
                    // as done instead of run.
                    if (IsNewDb(dbName))
                    {
                        AddLog("Инициализируем новую базу данных", ErrorSeverity.Debug);
                        InitializeNewDb(dbName, knownTransitions);
                    }
                    else
                    {
                        // The transitions table is created or updated before the recorded rows are
                        // read.
                        Transition.CreateOrUpdateTable();
                        var neededTransitions = GetTransitionsToRun(dbName, transitions).ToArray();
                        if (neededTransitions.Length == 0)
                        {
                            AddLog("Обновление базы данных не потребовалось", ErrorSeverity.Debug);
                        }
                        else
                        {
                            var n = 0;
                            // Each transition runs its schema, data and cleanup phases in that
                            // order, and each phase gets a callback that logs the phase name.
                            foreach (var transition in neededTransitions)
                            {
                                transition.UpdateSchema(() => AddLog(transition, "Schema"));
                                SetProgress($@"Schema: {++n} из {neededTransitions.Length}");
                                transition.UpdateData(() => AddLog(transition, "Data"));
                                SetProgress($@"Data: {++n} из {neededTransitions.Length}");
                                transition.DoCleanup(() => AddLog(transition, "Cleanup"));
                                SetProgress($@"Cleanup: {++n} из {neededTransitions.Length}");
                            }

                            SetProgress("");
                        }
                    }
                }
            }
        }

        private void RunTransitions(string dbName)
        {
        }

        private void InitializeContent()
        {
            // если имеются неземпоральные данные требемые для функционирования единицы, то нужно инициализировать их до вызова операций встроенного языка
            if (!Database.Configured()) return;
            if (Ragtime.Debug.Config.Get().SkipInitContent) return;
            AddLog("Инициализируем встроенные данные", ErrorSeverity.Debug);
            using (Database.Use())
            {
                var n = 0;
                foreach (var unit in Units)
                {
                    unit.Invoke<InitContentAttribute>();
                    SetProgress($@"Выполнено: {++n} из {Units.Count}");
                }

                SetProgress("");
            }
        }

        /// <summary>
        /// Builds one Transition per DbTransitions entry in each unit manifest and skips units that
        /// declare none.
        /// </summary>
        private IReadOnlyList<Transition> GetKnownTransitions()
        {
            var knownTransitions = new List<Transition>();
            foreach (var unit in Units)
            {
                if (unit.Manifest.DbTransitions != null)
                    knownTransitions.AddRange(unit.Manifest.DbTransitions.Select(e => new Transition(unit, e)));
            }

            return knownTransitions;
        }
        
        private bool IsNewDb(string dbName)
        {
            // A database counts as new when the transitions table does not exist or has no row for
            // this database name.
            return
                !Transition.TableExists()
                || !Database.GetTable<Transition>().Where(@_ => @_.DbName == dbName).Any();
        }

        private void InitializeNewDb(string dbName, IEnumerable<Transition> knownTransitions)
        {
            Transition.CreateOrUpdateTable();
            // The EMPTY marker row makes IsNewDb return false on later runs, even when no
            // transitions are known.
            new Transition
            {
                DbName = dbName,
                Suffix = "EMPTY"
            }.Write();
            // Each known transition is written with all three phases flagged as done, so later
            // runs see them as recorded.
            foreach (var knownTransition in knownTransitions)
            {
                knownTransition.Schema = true;
                knownTransition.Data = true;
                knownTransition.Cleanup = true;
                knownTransition.Write();
            }

            // Инициализируем метаданные неподдерживаемые порождающим запросом.
            foreach (var unit in Units)
            {
                if (unit.Manifest.MetadataObjects == null)
                    continue;
                // Objects for which Tool.Create returns null are skipped by the null-conditional
                // call.
                foreach (var metadataObject in unit.Manifest.MetadataObjects)
                    // тоже самое что и UnitTool<MetadataObject>.Create, только для неизвестного типа данных (который не поддерживается порождающим SQL)
                    Tool.Create(unit.Assembly, metadataObject)?.Create();
            }
        }

        /// <summary>
        /// This is a lazy iterator that the caller materializes with ToArray. It keys all recorded
        /// rows by Key, where ToDictionary throws on a duplicate key. Known transitions are walked
        /// in Order and each one is attached to this job. Unrecorded transitions are yielded
        /// outright; recorded ones take their stored phase flags and are yielded only if ShouldRun
        /// is true.
        /// </summary>
        private IEnumerable<Transition> GetTransitionsToRun(string dbName, IEnumerable<Transition> knownTransitions)
        {
            var alreadyDone = Database.GetTable<Transition>().ToDictionary(e => e.Key);
            foreach (var transition in knownTransitions.OrderBy(e => e.Order))
            {
                transition.Job = this;
                if (!alreadyDone.TryGetValue(transition.Key, out var recorded))
                {
                    yield return transition;
                    continue;
                }

                transition.Schema = recorded.Schema;
                transition.Data = recorded.Data;
                transition.Cleanup = recorded.Cleanup;
                if (transition.ShouldRun)
                    yield return transition;
            }
        }

        private void AddLog(Transition t, string phase)
        {
            // For DbName Main, Order 5, Suffix AddIndex and phase Schema, this logs "Переход:
            // Main_5_AddIndex(Schema)".
            AddLog($"Переход: {t.DbName}_{t.Order}_{t.Suffix}({phase})", ErrorSeverity.Debug);
        }

        private void RunScheduledJobs()
        {
            // Skipped when the default database is not configured or the debug config asks to skip
            // scheduled jobs.
            if (!Database.Configured()) return;
            if (Ragtime.Debug.Config.Get().SkipScheduledJobs) return;
            AddLog("Выполняем запланированные работы", ErrorSeverity.Debug);

            using (Database.Use())
            {
                // Scheduled job records are keyed by Key; when there are none, nothing runs.
                var scheduledJobs = JobInfo.Records().OrderBy(@_ => @_.Date).ToDictionary(e => e.Key);
                if (scheduledJobs.Count == 0)
                    return;

                var jobs = new Dictionary<string, DbService.Job>();
                var infoByJob = new Dictionary<string, Guid>();
                var afterJobs = new Dictionary<string, DbService.Job>();

                // Only the first job for a given key is kept, together with the key of its record,
                // so that record can be deleted after a successful run.
                void AddJob(DbService.Job job, JobInfo info)
                {
                    if (!jobs.ContainsKey(job.Key))
                    {
                        jobs.Add(job.Key, job);
                        if (info != null)
                            infoByJob[job.Key] = info.Key;
                    }
                }

                void AddAfterJob(DbService.Job job)
                {
                    if (!afterJobs.ContainsKey(job.Key))
                        afterJobs.Add(job.Key, job);
                }

                foreach (var info in scheduledJobs.Values)
                    AddJob(info.GetJob(), info);
                var n = 0;
                foreach (var job in DbService.Job.Sort(jobs.Values))
                {
                    // On success, the job's record is deleted and its after-jobs are queued. The
                    // job is also removed from the after-jobs in case an earlier job queued it. A
                    // failed job keeps its record.
                    if (RunScheduled(job))
                    {
                        if (infoByJob.TryGetValue(job.Key, out var infoKey)) 
                            JobInfo.Delete(infoKey);
                        foreach (var afterJob in job.GetAfterJobs())
                            AddAfterJob(afterJob);
                        afterJobs.Remove(job.Key);
                    }
                    // The denominator grows as after-jobs are queued: with 3 recorded jobs and 2
                    // after-jobs queued, the first step reads "Выполнено: 1 из 5".
                    SetProgress($@"Выполнено: {++n} из {jobs.Count + afterJobs.Count}");
                }

                // After-jobs run once all recorded jobs are done. Their results are ignored, and
                // they have no record to delete.
                foreach (var job in DbService.Job.Sort(afterJobs.Values))
                {
                    RunScheduled(job);
                    SetProgress($@"Выполнено: {++n} из {jobs.Count + afterJobs.Count}");
                }

                SetProgress("");
            }
        }

        private bool RunScheduled(DbService.Job job)
        {
            // This job's cancellability is applied before it runs. When cancellation is requested,
            // a cancelable job is skipped and returns false, so its record is kept.
            CanCancel(job.CanCancel);
            if (CancellationRequested && job.CanCancel)
                return false;
            AddLog(job.Title, ErrorSeverity.Debug);

            // Profiling is decided per job type from the debug config; the flag goes to the
            // database scope and also starts a MiniProfiler.
            var profile = Ragtime.Debug.Config.Get().Profiling.ShouldProfile(job.GetType());
            using (Database.Use(null, profile, false, default))
            {
                if (profile)
                    MiniProfiler.StartNew(job.Title);
                try
                {
                    return RunScheduledInternal(job);
                }
                finally
                {

                    // Any current profiler is stopped and its JSON is logged as an info entry
                    // tagged with the job title.
                    if (MiniProfiler.Current is var profiler && profiler != null)
                    {
                        profiler.Stop(true);
                        var profilingData = JsonConvert.SerializeObject(profiler);
                        AddLog(i =>
                        {
                            i.Severity = ErrorSeverity.Info;
                            i.Text = "⚙ " + job.Title;
                            i.ProfilingData = profilingData;
                        });
                    }
                }
            }
        }

        private bool RunScheduledInternal(DbService.Job job)
        {
            using(MiniProfiler.Current.Step(nameof(Run)))
            {
                try
                {
                    try
                    {
                        job.Run();
                        return true;
                    }
                    catch (TargetInvocationException e)
                    {
                        // Rethrowing the inner exception through ExceptionDispatchInfo keeps its
                        // original stack trace, so the log shows where the job itself failed.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
                // ReSharper disable once CatchAllClause
                catch (Exception e)
                {
                    // Any exception is logged and reported as false instead of propagating, so the
                    // remaining jobs still run.
                    AddLog(e);
                }

                return false;
            }
        }


        [Method]
        private static void Start(Call call)
        {
            // The permission check runs before the job is started.
            new Guard()
                .CheckPermission(new StartDbServiceJobAction());

            new Job().Start();
        }

        /// <summary>
        /// Read from the application on every access.
        /// </summary>
        private IReadOnlyList<Ragtime.Runtime.Unit> Units => Application.Units;

        #endregion
    }
}
