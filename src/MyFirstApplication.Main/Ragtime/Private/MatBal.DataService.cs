/*
 * Serves the MatBal report through the data service in two calls. Start builds a report from the
 * caller's parameters and hands it to a report instance, then returns that instance's Guid. Reload
 * rebuilds the report from the same kind of start arguments and applies it to the instance found
 * by that id, which a later call supplies in args.Start.InstanceId.
 */
namespace Ragtime.Private
{
    using System;
    
    
    [Ragtime.DataService.ServiceAttribute("Ragtime.Reports.FastReport.5eb64151-61f5-4f95-9689-34690c312df6")]
    internal static class _5eb6415161f54f95968934690c312df6_DataService
    {
        
        [Ragtime.DataService.MethodAttribute()]
        private static void Start(Ragtime.DataService.Call call)
        {
            Ragtime.Reports.FastReport.DataService.StartArgs<global::Reports.MatBal.Parameters> args = call.GetParam<Ragtime.Reports.FastReport.DataService.StartArgs<global::Reports.MatBal.Parameters>>("args");
            global::Reports.MatBal report = new global::Reports.MatBal(args.Parameters);
            System.Guid instanceId = Ragtime.Reports.FastReport.DataService.Instance.Start(args.InstanceId, report);
            call.SetResult(instanceId, false);
        }
        
        [Ragtime.DataService.MethodAttribute()]
        private static void Reload(Ragtime.DataService.Call call)
        {
            Ragtime.Reports.FastReport.DataService.ReloadArgs<global::Reports.MatBal.Parameters> args = call.GetParam<Ragtime.Reports.FastReport.DataService.ReloadArgs<global::Reports.MatBal.Parameters>>("args");
            Ragtime.Reports.FastReport.DataService.Instance instance = Ragtime.Reports.FastReport.DataService.Instance.Get(args.Start.InstanceId, true);
            global::Reports.MatBal report = new global::Reports.MatBal(args.Start.Parameters);
            Ragtime.Reports.FastReport.DataService.ReloadResponse response = new Ragtime.Reports.FastReport.DataService.ReloadResponse();
            // When Reload returns false, the response also carries the result of instance.Get for
            // args.Get; otherwise Get stays unset in the response.
            if (!instance.Reload(report))
                response.Get = instance.Get(args.Get);
            call.SetResult(response, false);
        }
    }
}
