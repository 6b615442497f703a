/*
 * Shapes the JSON payload returned for table data requests: plain or pivoted rows, the pivot
 * column tree, pivot sums and the last row index. A generic subclass types the rows and sums.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using Ragtime.Dev;

namespace Ragtime.TableViewer
{
    public class GetTableDataResult
    {
        [JsonProperty("rowData")] public Object[] RowData = null;
        [JsonProperty("pivotData")] public IDictionary<String, Object>[] PivotData = null;
        [JsonProperty("pivotColumns")] public PivotColumn PivotColumns = null;
        [JsonProperty("lastRow")] public Int32? LastRow = null;
        [JsonProperty("pivotSumData")] public IDictionary<String, Object> PivotSumData = null;


        public class PivotColumn
        {
            [JsonProperty("id")] public string Id = null;
            [JsonProperty("pivotKeys")] public object[] PivotKeys = null;
            [JsonProperty("presentation")] public string Presentation = null;
            /// <summary>
            /// Marked JsonIgnore, so it is never written to or read from the JSON.
            /// </summary>
            [JsonIgnore] public string Order = null;
            [JsonProperty("field")] public string Field = null;
            [JsonProperty("path")] public string Path = null;
            /// <summary>
            /// Nested columns, which give the pivot header its tree shape.
            /// </summary>
            [JsonProperty("children")] public PivotColumn[] Children = null;
            [JsonProperty("totals")] public Boolean Totals = false;
            [JsonProperty("pivotField")] public string PivotField = null;

        }
    }

    public class GetTableDataResult<T> : GetTableDataResult
    {
        [JsonProperty("sumData")] public T SumData = default;
        /// <summary>
        /// Hides the base Object[] RowData with a typed array bound to the same "rowData" name.
        /// </summary>
        [JsonProperty("rowData")] public new T[] RowData = null;
        [JsonProperty("isGroup")] public Boolean[] IsGroup = null;
        [JsonProperty("nodeId")] public String[] NodeId = null;
    }
}
