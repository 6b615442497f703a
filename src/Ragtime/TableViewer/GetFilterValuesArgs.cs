using System;
using Newtonsoft.Json;
using Ragtime.Data;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// Arguments for the distinct values of one column: the column name and the filters the rows
    /// must pass. Both filters start as empty instances, like the other grid arguments.
    /// </summary>
    public abstract class GetFilterValuesArgs<RecordType>
    {
        [JsonProperty("instanceId")]
        public Guid InstanceId;

        [JsonProperty("field")]
        public string Field;

        [JsonProperty("subsetFilter")]
        public DynamicFilter<RecordType> SubsetFilter = new DynamicFilter<RecordType>();

        [JsonProperty("userFilter")]
        public TableFilter<RecordType> UserFilter = new TableFilter<RecordType>();
    }

    public class GetFilterValuesArgs<RecordType, ParametersType> : GetFilterValuesArgs<RecordType>
        where ParametersType : class, new()
    {
        [JsonProperty("parameters")]
        public ParametersType Parameters = new ParametersType();
    }
}
