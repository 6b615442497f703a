using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json;
namespace Ragtime.DbService
{
    /// <summary>
    /// Задание
    /// </summary>
    public abstract class Job
    {
        /// <summary>
        /// Ключ задания. Из него будет вычислен GUID-хеш.
        /// </summary>
        public abstract string Key { get; }

        /// <summary>
        /// Заголовок задания
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Выполнить задание
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Можно ли отменить выполнение задания
        /// </summary>
        public virtual bool CanCancel { get => false; }

        /// <summary>
        /// Получить список заданий, которые должны быть выполнены после данного
        /// </summary>
        public virtual IEnumerable<Job> GetAfterJobs()
            { return Enumerable.Empty<Job>(); }

        /// <summary>
        /// Добавить задания в очередь
        /// </summary>
        /// <param name="jobs">Задания</param>
        public static void Schedule(IEnumerable<Job> jobs)
        {
            // Jobs with equal Key strings hash to the same GUID. The assembly and type names plus
            // the JSON of the job's serializable state are stored so the job can be rebuilt later.
            // ToList reads every job once before a single Write; an empty input writes an empty
            // list.
            var infos = jobs.Select(
                a => new JobInfo
                    {
                        Key = Utils.MurmurGuid(Utils.AsUtf8(a.Key)),
                        Date = DateTimeOffset.Now,
                        Title = a.Title,
                        AssemblyName = a.GetType().Assembly.GetName().Name,
                        TypeName = a.GetType().FullName,
                        Parameters = JsonConvert.SerializeObject(a),
                    }).ToList();
            JobInfo.Write(infos);
        }

        /// <summary>
        /// Добавить задание в очередь
        /// </summary>
        public void Schedule()
            { Schedule(new[] { this }); }

        //Механизмы сортировки заданий
        private static ConcurrentBag<Func<IEnumerable<Job>, IEnumerable<Job>>> _Sorters =
            new ConcurrentBag<Func<IEnumerable<Job>, IEnumerable<Job>>>();

        /// <summary>
        /// Отсортировать задания
        /// </summary>
        public static IEnumerable<Job> Sort(IEnumerable<Job> jobs)
        {
            // ConcurrentBag gives no ordering, so sorters may not run in registration order. Each
            // sorter receives the previous one's output. With no sorters, the input comes back
            // unchanged.
            foreach (var sorter in _Sorters)
                jobs = sorter(jobs);
            return jobs;
        }

        /// <summary>
        /// Зарегистрировать механизм сортировки заданий
        /// </summary>
        public static void RegisterSorter(Func<IEnumerable<Job>, IEnumerable<Job>> sorter)
            { _Sorters.Add(sorter); }

        protected Job() { }
    }
}
