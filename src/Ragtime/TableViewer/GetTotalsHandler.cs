/*
 * Computes a count and per-field sums over a queryable set of records, restricted either to
 * explicitly selected node ids or to the subset and user filters. Run picks the restriction, then
 * Calculate generates C# source through DynamicFunction. That source groups every remaining row
 * into a single group and sums each field whose metadata has Totals set. The outcome is stored in
 * Result, which stays null until Run has been called.
 */
using Newtonsoft.Json;
using Ragtime.Data;
using Ragtime.Dynamic;
using Ragtime.Metadata;
using System;
using System.Linq;

namespace Ragtime.TableViewer
{
    public abstract class GetTotalsArgs<RecordType>
    {
        [JsonProperty("instanceId")] public Guid InstanceId;
        [JsonProperty("selection")] public String[] Selection;
        /// <summary>
        /// Filters default to empty instances, so a request that omits them still carries filter
        /// objects.
        /// </summary>
        [JsonProperty("subsetFilter")] public DynamicFilter<RecordType> SubsetFilter = new DynamicFilter<RecordType>();
        [JsonProperty("userFilter")] public TableFilter<RecordType> UserFilter = new TableFilter<RecordType>();
    }

    public class GetTotalsArgs<RecordType, ParametersType> : GetTotalsArgs<RecordType>
        where ParametersType : class, new()
    {
        [JsonProperty("parameters")] public ParametersType Parameters = new ParametersType();
    }

    public class GetTotalsHandler<RecordType> where RecordType : class, new()
    {
        public GetTotalsResult<RecordType> Result { get; private set; }

        /// <summary>
        /// A non-empty Selection takes precedence: the subset and user filters are then ignored and
        /// only the listed nodes are totalled.
        /// </summary>
        public void Run(GetTotalsArgs<RecordType> args, IQueryable<RecordType> data)
        {
            if (args.Selection?.Length > 0) data = ApplySelection(args, data);
            else data = ApplyBasicFilter(args, data);
            Result = Calculate(data);
        }

        /// <summary>
        /// Only fields with Totals == true are summed; for fields X and Y the generated query reads
        /// roughly: from r in data group r by 1 into p select new { __Count = p.Count(), X =
        /// p.Sum(_ =&gt; _.X), Y = p.Sum(_ =&gt; _.Y), }. The constant key puts all rows in one
        /// group, and FirstOrDefault returns null when there are no rows, which the ?? 0 fallbacks
        /// below turn into a count and sums of zero.
        /// </summary>
        private GetTotalsResult<RecordType> Calculate(IQueryable<RecordType> data)
        {
            var metadata = Metadata.Cataloque.GetTableLike(typeof(RecordType));

            var function = new DynamicFunction("GetTotalsHandler");
            var param = function.AddParameter(typeof(IQueryable<RecordType>), data);

            var fields = metadata.Fields.Where((Field a) => a.Totals == true).ToArray();

            function
                .AppendLine($@"var t1 = (from r in {param} group r by 1 into p select new {{");
            
            function
                .AppendLine($@"__Count = p.Count(),");

            foreach (Field field in fields)
                function
                    .AppendLine($@"{field.Name} = p.Sum(_ => _.{field.Name}),");

            function
                .AppendLine($@"}}).FirstOrDefault();");

            string resultTypeName = DynamicBuilder.TypeName(typeof(GetTotalsResult<RecordType>));
            string recordTypeName = DynamicBuilder.TypeName(typeof(RecordType));

            function
                ._AppendLine($@"return new {resultTypeName} {{");
                function
                    .AppendLine($@"Count=t1?.__Count ?? 0,");
                function
                    .AppendLine($@"Values = new {recordTypeName} {{");

                foreach (Field field in fields)
                    function
                        .AppendLine($@"{field.Name}=t1?.{field.Name} ?? 0,");

                function
                    .AppendLine($@"}}");
            function
                ._AppendLine($@"}};");

            return function.Invoke<GetTotalsResult<RecordType>>();
        }

        private IQueryable<RecordType> ApplyBasicFilter(GetTotalsArgs<RecordType> args, IQueryable<RecordType> data)
        {
            data = data
                .Where(args.SubsetFilter)
                .Where(args.UserFilter);
            return data;
        }

        private IQueryable<RecordType> ApplySelection(GetTotalsArgs<RecordType> args, IQueryable<RecordType> data)
        {
            data = data.Where(NodeId.GetFilter<RecordType>(args.Selection));
            return data;
        }
    }

    public class GetTotalsResult<RecordType>
    {
        [JsonProperty("values")] public RecordType Values = default(RecordType);
        [JsonProperty("count")] public Int32 Count = 0;
    }
}
