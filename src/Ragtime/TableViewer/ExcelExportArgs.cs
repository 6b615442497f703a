using Newtonsoft.Json;
using Ragtime.Reports.Excel.Report;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// What the grid sends to export its current view to Excel. Request is read like a
    /// GetTableData request (filter and sort models, value, pivot and subset settings) by the
    /// GetTableData converter; the rest describes the sheet: its title, the plain columns in
    /// display order, all row group columns in nesting order, the pivot column order and the
    /// totals to show.
    /// </summary>
    public class ExcelExportArgs<T> where T : class
    {
        [JsonProperty("request")]
        public GetTableDataArgs<T, object> Request = new GetTableDataArgs<T, object>();

        [JsonProperty("title")]
        public string Title;

        [JsonProperty("fields")]
        public string[] Fields;

        [JsonProperty("rowGroupFields")]
        public string[] RowGroupFields;

        [JsonProperty("columnOrder")]
        public ColumnTreeNode[] ColumnOrder;

        [JsonProperty("summarySettings")]
        public SummarySettings SummarySettings;
    }
}
