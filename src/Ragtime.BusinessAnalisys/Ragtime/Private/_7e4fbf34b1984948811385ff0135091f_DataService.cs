using Ragtime;
using Ragtime.Data;
using Ragtime.TableViewer;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ragtime.DataService.CommonModuleAttribute("Ragtime.BusinessAnalisys.OrgUnit", null, null)]
[assembly: Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.OrgUnit")]

namespace Ragtime.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
  [Ragtime.DataService.ServiceAttribute("Ragtime.BusinessAnalisys.OrgUnit")]
  internal class _7e4fbf34b1984948811385ff0135091f_DataService : Ragtime.DataService.HandlerBase {
    [Ragtime.DataService.MethodAttribute("GetTableData_7e4fbf34b1984948811385ff0135091f")]
    public static void GetTableData(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTableDataHandler<Ragtime.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<Ragtime.BusinessAnalisys.OrgUnit, Ragtime.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.ApplyParameters(Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetFilterValues_7e4fbf34b1984948811385ff0135091f")]
    public static void GetFilterValues(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetFilterValuesHandler<Ragtime.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<Ragtime.BusinessAnalisys.OrgUnit, Ragtime.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.ApplyParameters(Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ragtime.DataService.MethodAttribute("SelectAll_7e4fbf34b1984948811385ff0135091f")]
    public static void SelectAll(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<Ragtime.BusinessAnalisys.OrgUnit, Ragtime.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.ApplyParameters(Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ragtime.TableViewer.NodeId.GetSelector<Ragtime.BusinessAnalisys.OrgUnit>()).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("GetByNodeId_7e4fbf34b1984948811385ff0135091f")]
    public static void GetByNodeId(Ragtime.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords();
      var result = recordSource.Where(Ragtime.TableViewer.NodeId.GetFilter<Ragtime.BusinessAnalisys.OrgUnit>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ragtime.DataService.MethodAttribute("OpenInstance_7e4fbf34b1984948811385ff0135091f")]
    public static void OpenInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("CloseInstance_7e4fbf34b1984948811385ff0135091f")]
    public static void CloseInstance(Ragtime.DataService.Call call) {
      // Nothing
    }

    [Ragtime.DataService.MethodAttribute("ExcelExport_7e4fbf34b1984948811385ff0135091f")]
    public static void ExcelExport(Ragtime.DataService.Call call) {
      var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<Ragtime.BusinessAnalisys.OrgUnit>>("args");
      var pkg = new Ragtime.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ragtime.DataService.MethodAttribute("GetTotals_7e4fbf34b1984948811385ff0135091f")]
    public static void GetTotals(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetTotalsHandler<Ragtime.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<Ragtime.BusinessAnalisys.OrgUnit, Ragtime.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.ApplyParameters(Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(false, true));
    }

    [Ragtime.DataService.MethodAttribute("GetRowCount_7e4fbf34b1984948811385ff0135091f")]
    public static void GetRowCount(Ragtime.DataService.Call call) {
      var handler = new Ragtime.TableViewer.GetRowCountHandler<Ragtime.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<Ragtime.BusinessAnalisys.OrgUnit, Ragtime.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ragtime.BusinessAnalisys.OrgUnit.ApplyParameters(Ragtime.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
