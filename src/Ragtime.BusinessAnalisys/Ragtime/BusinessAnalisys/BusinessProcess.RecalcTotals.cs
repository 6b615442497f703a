/*
 * Entry points for reposting a process through Reposter and for listing totals-recalculation jobs.
 */
using System;
using System.Collections.Generic;
using Ragtime.BusinessAnalisys;
using Ragtime.RefObject;
using Ragtime;
using Ragtime.DbService;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        public static void _Repost( Guid @ref, Boolean ignoreTotals ) => new Reposter( @ref, ignoreTotals ).Run();

        public static IEnumerable<Job> _GetRecalcTotalsJobs()
        {
            // This yields an empty sequence.
            yield break;
        }

    }
}
