/*
 * Exposes an Import method that starts an import job for a blob id without waiting and returns the
 * job id.
 */
using System;
using Ragtime.DataService;

namespace Ragtime.ImportExport
{
    [Service("Ragtime.ImportExport")]
    static class Service
    {
        [Method]
        static void Import(Call call)
        {
            var blobId = call.GetParam<Guid>("blobId");

            var job = new ImportJob(blobId);

            job.Run(false, false).Forget();

            call.SetResult(job.Id);
        }
    }
}
