using System.CodeDom.Compiler;
using Ragtime;
using Ragtime.DataService;
using Ragtime.TableViewer;

namespace Ragtime.Private
{
    [Service ("Ragtime.ExcelApplication.ccb7aec8675a4e5398677edb0c0dbc26")]
    [GeneratedCode ("Ragtime", "0")]
    static class _ccb7aec8675a4e5398677edb0c0dbc26_ExcelApplication
    {
        [Method]
        static void GetData(Call call)
        {
            var args   =  call.GetParam <Ragtime.DataPort.Excel.GetDataArgs<AppCommandSecurityReport.Parameters>>("args");
            var handler = new Ragtime.DataPort.Excel.GetDataHandler<AppCommandSecurityReport.Record, AppCommandSecurityReport.Parameters, AppCommandSecurityReport.Instance>();
            var id = handler.Run(args, new AppCommandSecurityReport.Instance(args.Parameters));

            call.SetResult(id, false);
        }
    }
}
