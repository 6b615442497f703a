using Ixritro;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using System.CodeDom.Compiler;
[assembly: Ixritro.DataService.CommonModuleAttribute("Ixritro.BusinessAnalisys.OrgUnit", null, null)]
[assembly: Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.OrgUnit")]

namespace Ixritro.Private {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("Ixritro", "0")]
  [Ixritro.DataService.ServiceAttribute("Ixritro.BusinessAnalisys.OrgUnit")]
  internal class _7e4fbf34b1984948811385ff0135091f_DataService : Ixritro.DataService.HandlerBase {
    [Ixritro.DataService.MethodAttribute("GetTableData_7e4fbf34b1984948811385ff0135091f")]
    public static void GetTableData(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTableDataHandler<Ixritro.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ixritro.TableViewer.GetTableDataArgs<Ixritro.BusinessAnalisys.OrgUnit, Ixritro.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.ApplyParameters(Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetFilterValues_7e4fbf34b1984948811385ff0135091f")]
    public static void GetFilterValues(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetFilterValuesHandler<Ixritro.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ixritro.TableViewer.GetFilterValuesArgs<Ixritro.BusinessAnalisys.OrgUnit, Ixritro.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.ApplyParameters(Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      var result = handler.Run(args, recordSource);
      call.SetResult(result, true);
    }

    [Ixritro.DataService.MethodAttribute("SelectAll_7e4fbf34b1984948811385ff0135091f")]
    public static void SelectAll(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.SelectAllArgs<Ixritro.BusinessAnalisys.OrgUnit, Ixritro.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.ApplyParameters(Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      var result = recordSource.Where(args.SubsetFilter).Where(args.UserFilter).Select(Ixritro.TableViewer.NodeId.GetSelector<Ixritro.BusinessAnalisys.OrgUnit>()).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("GetByNodeId_7e4fbf34b1984948811385ff0135091f")]
    public static void GetByNodeId(Ixritro.DataService.Call call) {
      string[] nodeIds = call.GetParam<string[]>("nodeIds");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords();
      var result = recordSource.Where(Ixritro.TableViewer.NodeId.GetFilter<Ixritro.BusinessAnalisys.OrgUnit>(nodeIds)).ToArray();
      call.SetResult(result);
    }

    [Ixritro.DataService.MethodAttribute("OpenInstance_7e4fbf34b1984948811385ff0135091f")]
    public static void OpenInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("CloseInstance_7e4fbf34b1984948811385ff0135091f")]
    public static void CloseInstance(Ixritro.DataService.Call call) {
      // Nothing
    }

    [Ixritro.DataService.MethodAttribute("ExcelExport_7e4fbf34b1984948811385ff0135091f")]
    public static void ExcelExport(Ixritro.DataService.Call call) {
      var args = call.GetParam<Ixritro.TableViewer.ExcelExportArgs<Ixritro.BusinessAnalisys.OrgUnit>>("args");
      var pkg = new Ixritro.TableViewer.ExcelExportHandler().Run(args);
      call.SetResult(pkg);
    }

    [Ixritro.DataService.MethodAttribute("GetTotals_7e4fbf34b1984948811385ff0135091f")]
    public static void GetTotals(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetTotalsHandler<Ixritro.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ixritro.TableViewer.GetTotalsArgs<Ixritro.BusinessAnalisys.OrgUnit, Ixritro.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.ApplyParameters(Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result, new Ixritro.Serialization.SerializerSettings(false, true));
    }

    [Ixritro.DataService.MethodAttribute("GetRowCount_7e4fbf34b1984948811385ff0135091f")]
    public static void GetRowCount(Ixritro.DataService.Call call) {
      var handler = new Ixritro.TableViewer.GetRowCountHandler<Ixritro.BusinessAnalisys.OrgUnit>();
      var args = call.GetParam<Ixritro.TableViewer.GetRowCountArgs<Ixritro.BusinessAnalisys.OrgUnit, Ixritro.BusinessAnalisys.OrgUnit.Parameters>>("args");
      var recordSource = Ixritro.BusinessAnalisys.OrgUnit.ApplyParameters(Ixritro.BusinessAnalisys.OrgUnit.PermittedRecords(), args.Parameters);
      handler.Run(args, recordSource);
      call.SetResult(handler.Result);
    }
  }
}
