///<remarks>This file is generated.</remarks>
using Ragtime;
using Ragtime.Dev;
using Ragtime.Data;
using Ragtime.TableViewer;
using LinqToDB;
using Ragtime.Reports.FastReport.DataService;
namespace Ragtime.Private {
  /// <summary>
  /// Exposes this report as a data service keyed by its GUID; Reload works only on an instance id
  /// that an earlier Start registered.
  /// </summary>
  [Ragtime.DataService.Service("Ragtime.Reports.FastReport.bbef9ad8-376d-49c7-b5b5-4297d4488186")] //0
  internal static class _bbef9ad8376d49c7b5b54297d4488186_DataService {[Ragtime.DataService.Method()] //1
    static void Start(Ragtime.DataService.Call call) {
      var args = call.GetParam<StartArgs<global::Reports.WayBill.Parameters>>("args");
      var reportSource = new global::Reports.WayBill(args.Parameters);
      // The client chooses the instance id, and Reload finds the same instance again through
      // args.Start.InstanceId.
      var result = Instance.Start(args.InstanceId, reportSource);
      call.SetResult(result, 
        false);
    }

    [Ragtime.DataService.Method()] //3
    static void Reload(Ragtime.DataService.Call call) {
      var args = call.GetParam<ReloadArgs<global::Reports.WayBill.Parameters>>("args");
      // An instance that no longer exists (closed or expired) is refused; the client starts the
      // report again.
      var instance = Instance.Get(args.Start.InstanceId, true);
      // The report source is rebuilt from the parameters the report was started with, not from new
      // ones.
      var reportSource = new global::Reports.WayBill(args.Start.Parameters);
      var result = new ReloadResponse();
      // Get is filled only when Reload returns false; otherwise the response is sent with Get left
      // unset.
      if (!instance.Reload(reportSource)) result.Get = instance.Get(args.Get);
      call.SetResult(result, 
        false);
    }
  }
}
