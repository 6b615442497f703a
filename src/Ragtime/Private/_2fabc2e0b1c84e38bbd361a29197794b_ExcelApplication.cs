using Ragtime.Runtime;
using Ragtime.DataService;

namespace Ragtime.Private
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Service("Ragtime.ExcelApplication.2fabc2e0b1c84e38bbd361a29197794b")]
    static class _2fabc2e0b1c84e38bbd361a29197794b_ExcelApplication
    {
        [Method]
        private static void GetData(Call call)
        {
            var args = call.GetParam<Ragtime.DataPort.Excel.GetDataArgs<Ragtime.WhatsNew.WhatsNew.Parameters>>("args");
            var handler = new Ragtime.DataPort.Excel.GetDataHandler<Ragtime.WhatsNew.WhatsNew.Record, Ragtime.WhatsNew.WhatsNew.Parameters, Ragtime.WhatsNew.WhatsNew.Instance>();
            var result = handler.Run(args, new Ragtime.WhatsNew.WhatsNew.Instance(args.Parameters));
            call.SetResult(result, false);
        } // method
    } // class
} // namespace
