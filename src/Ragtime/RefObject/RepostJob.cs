/*
 * Schedules and runs re-posting of reference objects, one job per distinct object ref. The generic
 * overloads resolve the type id from metadata and pass it to the id-based overload, which preloads
 * presentations for job titles. Each job calls the type's static _Repost method by reflection, and
 * its after-jobs come from the type's _GetRecalcTotalsJobs method.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.Serialization;
using Ragtime.Metadata;

namespace Ragtime.RefObject
{
	public class RepostJob : DbService.Job
	{
		[DataMember]
		public Guid Ref;

		[DataMember]
		public Guid TypeId;

		[DataMember]
		public bool IgnoreTotals;

		public string Presentation;

		/// <summary>
		/// The key is per object ref rather than per type.
		/// </summary>
		public override string Key => $"{GetType().FullName}/{Ref}";

		public override string Title => "Перепроведение: " + Presentation;

		public override bool CanCancel => true;

		public static void Schedule<T>(IEnumerable<Guid> _docRefs, bool ignoreTotals)
			where T : class, IRefObject
		{
			// A null list means every row not marked Killed.
			var docRefs = _docRefs == null
				? Data.Table<T>().Where(_ => !_.Killed).Select(_ => _.Ref).ToArray()
				: _docRefs.ToArray();

			var typeId = Cataloque.GetItem<Metadata.RefObject>(typeof (T)).Id;

			Schedule(typeId, docRefs, ignoreTotals);
		}

		public static void Schedule<T>(Guid @ref, bool ignoreTotals)
			where T : class, IRefObject
		{
			Schedule<T>(new[] {@ref}, ignoreTotals);
		}

		public static void Schedule(Guid typeId, Guid[] docRefs, bool ignoreTotals)
		{
			// Loads presentations for all refs at once, before the per-ref Get calls below.
			Ragtime.Presentation.Service.Load(typeId, docRefs);

			// Duplicates are dropped, so refs [a, a, b] yield two jobs.
			var jobs = docRefs
				.Distinct()
				.Select(@ref => new RepostJob
				{
					Ref = @ref,
					TypeId = typeId,
					IgnoreTotals = ignoreTotals,
					Presentation = Ragtime.Presentation.Service.Get(typeId, @ref),
				});

			Schedule(jobs);
		}

		public override IEnumerable<DbService.Job> GetAfterJobs()
		{
			var method = Cataloque.GetType(TypeId).GetMethod("_GetRecalcTotalsJobs");
			return (IEnumerable<DbService.Job>)method.Invoke(null, new object[0]);
		}

		public override void Run()
		{
			var method = Cataloque.GetType(TypeId).GetMethod("_Repost");
			// Arguments must match _Repost's parameters in order: the ref, then the ignore-totals
			// flag.
			method.Invoke(null, new object[] { Ref, IgnoreTotals });
		}
	}
}
