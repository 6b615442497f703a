/*
 * A periodic job that deletes profiling sessions started more than seven days ago. It deletes in
 * batches of 500, pausing one second between batches, until none remain. A run that finds the
 * static flag set returns at once. The flag is cleared in finally, so an exception does not block
 * later runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ragtime.Data;
using Ragtime.Jobs;
using static LinqToDB.LinqExtensions;

namespace Ragtime.Debug
{
    // Обслуживание сессий профилирования

    [Periodical(60, 30)]
    class ProfilerMaintenance : Job<bool>
    {
        public const int DAYS_TO_KEEP = 7;

        public ProfilerMaintenance()
        {
            Id = GetType().FullName;
        }

        public override string Title => "Обслуживание сессий профилирования";

        public override async Task<bool> BodyAsync()
        {
            await ClearHourly();

            return true;
        }

        static bool _Running;

        static async Task ClearHourly()
        {
            var now = DateTime.UtcNow;
            // Because the test is strictly greater, a day difference of 8 is deleted and exactly 7
            // is kept.
            await DoClear(() => ProfilingSession.Table().Where(s => Sql.DayDiff(s.Started, now) > DAYS_TO_KEEP));
        }

        static async Task DoClear(Func<IQueryable<ProfilingSession>> getQuery)
        {
            if (_Running) return;
            _Running = true;
            try
            {
                using (Database.Use())
                {
                    var query = getQuery().Take(500);
                    while (true)
                    {
                        // The same query is re-run on each pass. Each delete removes the previous
                        // batch, so Take(500) picks the next 500, and an empty result ends the
                        // loop.
                        if (query.Count() != 0)
                        {
                            // PostgreSQL takes no LIMIT in a DELETE: the batch is chosen in a subquery.
                            ProfilingSession.Table().Where(s => query.Select(a => a.Id).Contains(s.Id)).Delete();
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                        else
                            break;
                    }
                }
            }
            finally
            {
                _Running = false;
            }
        }
    }
}
