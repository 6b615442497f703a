/*
 * Defines a background job that recalculates the last values of one history register, identified
 * by its metadata id. Run finds the register type by that id and calls its static
 * _RecalcLastValues method through reflection with no arguments. At startup a sorter is registered
 * that moves all such jobs to just after the last repost job in a queue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Ragtime.Data;
using Ragtime.DbService;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;

namespace Ragtime.HistoryReg
{
    public class RecalcLastValuesJob : Job
    {
        [DataMember]
		public Guid TypeId;

		/// <summary>
		/// The key includes TypeId, so jobs for the same register produce the same key.
		/// </summary>
		public override string Key => string.Format("{0}/{1}", GetType().FullName, TypeId);

        public string TypeCaption;

        public override string Title => "Пересчет последних значений: " + TypeCaption;

        public static RecalcLastValuesJob Create<T>()
		{
            var m = Cataloque.GetItem<Metadata.HistoryReg>(typeof(T), true);

            return new RecalcLastValuesJob { TypeId = m.Id, TypeCaption = m.Ui.Caption };
        }

        public static void Schedule<T>() where T : IItem
            => Create<T>().Schedule();

        public static void Schedule(Metadata.HistoryReg metadata)
            => new RecalcLastValuesJob { TypeId = metadata.Id, TypeCaption = metadata.Ui.Caption }.Schedule();

        public override void Run()
            => Cataloque.GetType(TypeId, true).GetMethod("_RecalcLastValues").Invoke(null, new object[0]);



        [Init]
        static void Initialize() => Job.RegisterSorter(_Sort);

        /// <summary>
        /// Example: A, Repost1, R1, B, Repost2, R2 become A, Repost1, B, Repost2, R1, R2, with the
        /// recalc jobs keeping their relative order. With no repost job or no recalc job, the input
        /// sequence is returned unchanged.
        /// </summary>
        static IEnumerable<Job> _Sort(IEnumerable<Job> jobs)
        {
            var recalc_jobs = new List<Job>();
            var other_jobs = new List<Job>();

            var position = -1;

            foreach (var job in jobs)
            {
                if (job is RecalcLastValuesJob)
                {
                    recalc_jobs.Add(job);
                }
                else
                {
                    other_jobs.Add(job);

                    if (job is RefObject.RepostJob)
                        position = other_jobs.Count - 1;
                }
            }

            if (position == -1 || recalc_jobs.Count == 0)
                return jobs;

            other_jobs.InsertRange(position + 1, recalc_jobs);

            return other_jobs;
        }
    }
}
