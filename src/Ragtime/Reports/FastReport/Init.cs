/*
 * At initialization, switches FastReport into web mode and turns off its report progress display.
 */
namespace Ragtime.Reports.FastReport
{
    using Ragtime.Runtime;


    internal static class Init
    {
        [Init]
        public static void Initialize()
        {
            global::FastReport.Utils.Config.WebMode = true;
            global::FastReport.Utils.Config.ReportSettings.ShowProgress = false;
        }
    }
}
