using Newtonsoft.Json;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// One node of the grid's column order tree: a column or column group id with its children in
    /// display order. ColumnTree reads it to order pivot columns as the user arranged them.
    /// </summary>
    public class ColumnTreeNode
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("children")] public ColumnTreeNode[] Children;
    }
}
