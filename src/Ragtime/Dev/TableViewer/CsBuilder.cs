/*
 * Generates the C# source for the TableViewer data service of one table-like entity. Run writes a
 * partial HandlerBase class inside a private namespace and calls each method generator in turn;
 * each emits one static service method whose name carries an entity-specific suffix. Callers set
 * the Do* delegates before Run. These write code into the generated bodies, and the lines that
 * follow rely on locals they declare, such as records and instanceId. The parameters class name is
 * resolved once and reused in every args type.
 */
using System;
using System.Linq;

using Ragtime.Metadata;
using static Ragtime.Utils;

namespace Ragtime.Dev.TableViewer {
  public class CsBuilder<T>: BackendBuilder<T> where T: DevObject {

    #region Settable Properties

    /// <summary>
    /// Entity the generated methods query; its FullName, Key and Id shape the emitted type names,
    /// filters and method names.
    /// </summary>
    public readonly Metadata.ITableLike Entity = null;
    public Parameter.Collection Parameters;
    /// <summary>
    /// Must write code declaring a local named records. GetTableData, GetFilterValues, GetTotals,
    /// GetRowCount and, for keyed entities, SelectAll read it in the lines emitted right after.
    /// </summary>
    public Action DoGetRecords;
    /// <summary>
    /// Must write code declaring the local records for GetByNodeId, where no args exist; when unset
    /// the whole table is read.
    /// </summary>
    public Action DoGetNodeRecords;
    /// <summary>
    /// Must write code declaring a local instanceId, which the generated OpenInstance returns; when
    /// unset, OpenInstance gets an empty body and sets no result.
    /// </summary>
    public Action DoOpenInstance;
    /// <summary>
    /// Runs with instanceId already read from the "id" call parameter as a Guid; when unset, the
    /// generated CloseInstance has an empty body.
    /// </summary>
    public Action DoCloseInstance;
    public Action DoGetStat;

    #endregion

    public CsBuilder(Dev.CsBuilder<T> owner, Metadata.ITableLike entity) : base(owner) { 
      Entity = entity;
    }

    public override void Run() {
      // Checked before anything is written, because several generators call DoGetRecords without a
      // null check.
      OperationError.ThrowIf(DoGetRecords == null, "02BAE1D00752", "Требуется указать DoGetRecords");

      BlankLine(2);

      using (PrivateNamespace($"{Entity.FullName}: Поддержка TableViewer")) {

        GeneratedCodeAttribute();
        WriteLine($"[Ragtime.DataService.Service(`{_.Metadata.FullName}`)]");
        // The class is named from Suffix, e.g. "_<id>_DataService", and is partial, so other
        // generated code can add members to the same class.
        using (WriteBlock($"internal partial class {Suffix}_DataService: Ragtime.DataService.HandlerBase")) {
          // The order of these calls is the order of the methods in the output.
          GetTableData();
          GetFilterValues();
          SelectAll();
          GetByNodeId();
          OpenInstance();
          CloseInstance();
          ExcelExport();
          GetTotals();
          GetRowCount();
        }
      }
    }

    #region GetTableData

    void GetTableData() {

      WriteLine($"[Ragtime.DataService.Method(\"GetTableData{Suffix}\")]");
      using (WriteBlock($"public static void GetTableData(Ragtime.DataService.Call call)")) {
        WriteLine($"var handler = new Ragtime.TableViewer.GetTableDataHandler<global::{Entity.FullName}>();");
        // The args type pairs the entity with ParametersClassName, which is "object" when no
        // parameters class is produced.
        WriteLine($"var args = call.GetParam<Ragtime.TableViewer.GetTableDataArgs<global::{Entity.FullName}, {ParametersClassName}>>(\"args\");");
        DoGetRecords();
        WriteLine($"handler.Run(args, records);");
        // Object serialization depth keeps the page result from pulling in table parts and traits.
        WriteLine($"call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));");
      }
    }

    #endregion

    #region GetFilterValues

    void GetFilterValues() {

      WriteLine($"[Ragtime.DataService.Method(\"GetFilterValues{Suffix}\")]");
      using (WriteBlock($"public static void GetFilterValues(Ragtime.DataService.Call call)")) {
        WriteLine($"var handler = new Ragtime.TableViewer.GetFilterValuesHandler<global::{Entity.FullName}>();");
        WriteLine($"var args = call.GetParam<Ragtime.TableViewer.GetFilterValuesArgs<global::{Entity.FullName}, {ParametersClassName}>>(\"args\");");
        DoGetRecords();
        WriteLine($"var result = handler.Run(args, records);");
        WriteLine($"call.SetResult(result, true);");
      }
    }

    #endregion

    #region SelectAll

    void SelectAll() {

      WriteLine($"[Ragtime.DataService.Method(\"SelectAll{Suffix}\")]");
      using (WriteBlock($"public static void SelectAll(Ragtime.DataService.Call call)")) {

        // For an entity with an empty key, the generated method returns an empty id array without
        // reading args or records.
        if (Entity.Key.IsEmpty) {
          WriteLine($"call.SetResult(new string[0]);");
        } else {
          WriteLine($"var args = call.GetParam<Ragtime.TableViewer.SelectAllArgs<global::{Entity.FullName}, {ParametersClassName}>>(\"args\");");
          DoGetRecords();
          // Applies the subset filter and then the user filter, and maps each remaining record to
          // its node id, so the result is one id per matching record.
          WriteLine($"var query = records.Where(args.SubsetFilter).Where(args.UserFilter).Select(global::Ragtime.TableViewer.NodeId.GetSelector<global::{Entity.FullName}>());");
          WriteLine($"call.SetResult(query.ToArray());");
        }
      }
    }

    #endregion

    #region GetByNodeId

    void GetByNodeId() {

      WriteLine($"[Ragtime.DataService.Method(\"GetByNodeId{Suffix}\")]");
      using (WriteBlock($"public static void GetByNodeId(Ragtime.DataService.Call call)")) {

        if (Entity.Key.IsEmpty) {
          WriteLine($"call.SetResult(new {Entity.FullName}[0]);");
        } else {
          // Node ids arrive as a string array, the same shape SelectAll returns.
          WriteLine($"var nodeIds = call.GetParam<string[]>(\"nodeIds\");");
          // Reads the records DoGetNodeRecords gives, else straight from the table; parameters
          // are not applied.
          if (DoGetNodeRecords != null) DoGetNodeRecords();
          else WriteLine($"var records = global::{Entity.FullName}.Table();");
          // Keeps only the records whose node id is in nodeIds; ids with no matching record add
          // nothing to the result.
          WriteLine($"var query = records.Where(global::Ragtime.TableViewer.NodeId.GetFilter<global::{Entity.FullName}>(nodeIds));");
          WriteLine($"call.SetResult(query.ToArray());");
        }
      }
    }

    #endregion

    #region OpenInstance
    void OpenInstance() {

      WriteLine($"[Ragtime.DataService.Method(\"OpenInstance{Suffix}\")]");
      using (WriteBlock($"public static void OpenInstance(Ragtime.DataService.Call call)")) {
        if (DoOpenInstance != null) {
          // Only read when DoOpenInstance is set, so that delegate can use args.Parameters-typed
          // data in the code it writes.
          WriteLine($"var args = call.GetParam<Ragtime.TableViewer.OpenInstanceArgs<{ParametersClassName}>>(\"args\");");
          DoOpenInstance();
          WriteLine($"call.SetResult(instanceId);");
        }
      }
    }
    #endregion

    #region CloseInstance
    void CloseInstance() {
      WriteLine($"[Ragtime.DataService.Method(\"CloseInstance{Suffix}\")]");
      using (WriteBlock($"public static void CloseInstance(Ragtime.DataService.Call call)")) {
        if (DoCloseInstance != null) {
          WriteLine($"var instanceId = call.GetParam<Guid>(\"id\");");
          DoCloseInstance();
        }
      }
    }
    #endregion

    #region ExcelExport

    void ExcelExport() {
      WriteLine($"[Ragtime.DataService.Method(\"ExcelExport{Suffix}\")]");
      using (WriteBlock($"public static void ExcelExport(Ragtime.DataService.Call call)")) {
        // Export uses neither records nor the parameters class; the handler works from args alone.
        WriteLine($"var args = call.GetParam<Ragtime.TableViewer.ExcelExportArgs<global::{Entity.FullName}>>(\"args\");");
        WriteLine($"call.SetResult(new global::Ragtime.TableViewer.ExcelExportHandler().Run(args));");
      }
    }

    #endregion

    #region GetTotals
    void GetTotals() {

      WriteLine($"[Ragtime.DataService.Method(\"GetTotals{Suffix}\")]");
      using (WriteBlock($"public static void GetTotals(Ragtime.DataService.Call call)")) {
        WriteLine($"var handler = new Ragtime.TableViewer.GetTotalsHandler<global::{Entity.FullName}>();");
        WriteLine($"var args = call.GetParam<Ragtime.TableViewer.GetTotalsArgs<global::{Entity.FullName}, {ParametersClassName}>>(\"args\");");
        DoGetRecords();
        WriteLine($"handler.Run(args, records);");
        // Same Object depth as GetTableData, so totals are serialized without nested table parts.
        WriteLine($"call.SetResult(handler.Result, new Ragtime.Serialization.SerializerSettings(depth: Ragtime.Serialization.SerializationDepth.Object));");
      }
    }

    #endregion

    #region GetRowCount

    void GetRowCount() {
      
      WriteLine($"[Ragtime.DataService.Method(\"GetRowCount{Suffix}\")]");
      using (WriteBlock($"public static void GetRowCount(Ragtime.DataService.Call call)")) {
        WriteLine($"var handler = new Ragtime.TableViewer.GetRowCountHandler<global::{Entity.FullName}>();");
        WriteLine($"var args = call.GetParam<Ragtime.TableViewer.GetRowCountArgs<global::{Entity.FullName}, {ParametersClassName}>>(\"args\");");
        DoGetRecords();
        WriteLine($"handler.Run(args, records);");
        // The row count uses the default serializer settings, unlike GetTableData and GetTotals.
        WriteLine($"call.SetResult(handler.Result);");
      }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Underscore plus the entity Id in "N" format, so every entity gets distinct service method
    /// names such as "GetTableData_&lt;id&gt;".
    /// </summary>
    string Suffix => "_" + Entity.Id.ToString("N");

    string _ParametersClassName;
    /// <summary>
    /// Computed on first use and cached. A bare "object" is kept as is, because "global::object" is
    /// not valid C#; any other name, e.g. "Foo.Params", becomes "global::Foo.Params".
    /// </summary>
    string ParametersClassName => Cached(ref _ParametersClassName, () => {
      string r = Ragtime.Dev.Parameters.CsBuilder.GetClassName(Parameters);
      if (r != "object")
        r = "global::" + r;
      return r;
    });

    #endregion
  }
}
