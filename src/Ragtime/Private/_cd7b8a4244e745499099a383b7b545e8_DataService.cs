/*
 * Serves a FastReport report built on EffectivePermissions. Start builds an instance from the
 * caller's parameters, registers it and returns its instance id. Reload rebuilds the instance and
 * returns data only when the dataset's Reload returns false.
 */
#pragma warning disable
using Ragtime.DataService;
using Ragtime.Reports.FastReport;
using Ragtime.Security.Reports;

namespace Ragtime.Private
{
    [Ragtime.DataService.Service("Ragtime.Reports.FastReport.cd7b8a42-44e7-4549-9099-a383b7b545e8")]
    internal static class _cd7b8a4244e745499099a383b7b545e8_DataService
    {
        [Ragtime.DataService.Method]
        static void Start(Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.Reports.FastReport.DataService.StartArgs<EffectivePermissions.Parameters> >("args");
            var instance = new EffectivePermissions(args.Parameters);
            var instanceId = Ragtime.Reports.FastReport.DataService.Instance.Start(args.InstanceId, instance);
            call.SetResult(instanceId, false);
        }
        
        [Ragtime.DataService.Method]
        static void Reload(Ragtime.DataService.Call call)
        {
            var args = call.GetParam<Ragtime.Reports.FastReport.DataService.ReloadArgs<EffectivePermissions.Parameters> >("args");
            // Finds the dataset by the InstanceId from the earlier Start call, so Start must have
            // run first.
            var dataset = Ragtime.Reports.FastReport.DataService.Instance.Get(args.Start.InstanceId, true);
            // Built from the parameters carried in the Start args, not from separate reload
            // parameters.
            var instance = new EffectivePermissions(args.Start.Parameters);
            var result = new Ragtime.Reports.FastReport.DataService.ReloadResponse();
           
            // When Reload returns true, result.Get stays unset; otherwise the requested data is
            // fetched into the response.
            if (!dataset.Reload(instance))
                result.Get = dataset.Get(args.Get);
               
            call.SetResult(result, false);
        }
    }
}
#pragma warning restore
