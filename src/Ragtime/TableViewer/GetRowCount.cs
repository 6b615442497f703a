/*
 * Counts the records of a queryable that pass both the subset filter and the user filter sent in a
 * request. GetRowCountHandler.Run narrows the data through ApplyBasicFilter, then counts it and
 * stores the number in Result, so Result should be read only after Run.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Metadata;
using Ragtime.Dynamic;
using Ragtime.Data;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// The filters start as empty instances, so a request that omits them still counts through
    /// non-null filters.
    /// </summary>
    public abstract class GetRowCountArgs<RecordType>
    {

        [JsonProperty("instanceId")]
        public Guid InstanceId;

        [JsonProperty("subsetFilter")]
        public DynamicFilter<RecordType> SubsetFilter = new DynamicFilter<RecordType>();

        [JsonProperty("userFilter")]
        public TableFilter<RecordType> UserFilter = new TableFilter<RecordType>();

    }

    /// <summary>
    /// Parameters starts as a new ParametersType instance, which the new() constraint allows.
    /// </summary>
    public class GetRowCountArgs<RecordType, ParametersType>: GetRowCountArgs<RecordType>
        where ParametersType : class, new()
    {

        [JsonProperty("parameters")]
        public ParametersType Parameters = new ParametersType();

    }


    public class GetRowCountHandler<RecordType> where RecordType : class, new()
    {

        /// <summary>
        /// Holds 0 until Run has been called.
        /// </summary>
        public int Result { get; private set; }

        public void Run(GetRowCountArgs<RecordType> args, IQueryable<RecordType> data)
        {
            data = ApplyBasicFilter(args, data);
            // Each call overwrites Result, so only the latest count is kept.
            Result = data.Count();
        }

        private IQueryable<RecordType> ApplyBasicFilter(GetRowCountArgs<RecordType> args, IQueryable<RecordType> data)
        {
            // A row is counted only if it passes both filters.
            return data.Where(args.SubsetFilter).Where(args.UserFilter);
        }

    }

}
