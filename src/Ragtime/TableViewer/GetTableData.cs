/*
 * Turns a JSON grid request into a typed GetTableDataArgs object and orders the pivot columns that
 * come back. The registered converter only handles the two-argument generic args type. It creates
 * the instance, whose constructors make the subset filter and parameter objects, and then a Parser
 * reads known keys into it. Parsing covers paging, filter and sort models, row grouping or tree
 * navigation, value and pivot columns, and flags. ColumnTree indexes a client-supplied column
 * hierarchy so that pivot columns can be sorted by their sibling position when they all share one
 * parent. Otherwise they fall back to their Order string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ragtime;
using Ragtime.Runtime;
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Serialization;
using Newtonsoft.Json.Linq;
using static System.ValueTuple;

namespace Ragtime.TableViewer
{
    internal class ColumnTree
    {
        /// <summary>
        /// Each id maps to its parent id. Top-level nodes map to the empty string, and only the
        /// first occurrence of an id is kept.
        /// </summary>
        Dictionary<string, string> _ParentIds = new Dictionary<string, string>();
        /// <summary>
        /// Each id maps to its position among its siblings, which Sort uses as the order key.
        /// </summary>
        Dictionary<string, int> _Indexes = new Dictionary<string, int>();

        public ColumnTree(ColumnTreeNode[] data)
        {
            ExtractParentIds("", data);
        }

        /// <summary>
        /// Tree order is used only if every column has an id, every id is in the tree, and all
        /// share exactly one parent. For example, with tree A{B,C}, the columns [C,B] have indexes
        /// 1 and 0 and sort to [B,C]. If a root-level column is mixed with a child of A, there are
        /// two parents, so Order string comparison is used instead.
        /// </summary>
        public void Sort(List<GetTableDataResult.PivotColumn> columns)
        {
            if (columns == null) return;
            bool hasOrder = true;
            var parentIds = new HashSet<string>();
            foreach(var c in columns)
            {
                if (NullOrEmpty.IsNullOrEmpty(c.Id)) { hasOrder = false; break; }

                string parentId;
                if (!_ParentIds.TryGetValue(c.Id, out parentId)) { hasOrder = false; break; }
                parentIds.Add(parentId);
                if (parentIds.Count > 1) { hasOrder = false; break; }
            }

            // An empty list collects no parent, so it falls back to the Order comparison, which is
            // harmless for zero items.
            if (parentIds.Count == 0) hasOrder = false;

            if (hasOrder)
                columns.Sort((a, b) => _Indexes[a.Id] - _Indexes[b.Id]);
            else
                columns.Sort((a, b) => String.Compare(a.Order, b.Order));
        }

        /// <summary>
        /// Walks the tree depth-first. It skips nodes without an id, and it skips repeated ids
        /// together with their children, so a duplicate keeps its first parent and index.
        /// </summary>
        void ExtractParentIds(string parentId, ColumnTreeNode[] items)
        {
            if (items == null) return;

            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (!NullOrEmpty.IsNullOrEmpty(item.Id))
                {
                    if (!_ParentIds.ContainsKey(item.Id))
                    {
                        _ParentIds[item.Id] = parentId;
                        _Indexes[item.Id] = i;
                        ExtractParentIds(item.Id, item.Children);
                    }
                }
            }
        }

    }


    public abstract class GetTableDataArgs
    {
        public Guid InstanceId;
        public object Parameters;
        public object SubsetFilter;
        public string[] GroupByKeys;

        /// <summary>
        /// Holds one (field, key) pair for each opened group level, in the order the grouping
        /// parser reads them.
        /// </summary>
        public ValueTuple<string, object>[] Slice;

        public TableFilter TableFilter = new TableFilter();
        public DynamicSort Sort = new DynamicSort();

        /// <summary>
        /// GroupByKeys is filled by ParseGrouping as field name, type id field name, then the
        /// column to display, which the presentation getter reads.
        /// </summary>
        public string  GroupByKey         { get => GroupByKeys != null && GroupByKeys.Length > 0 ? GroupByKeys[0] : null; }
        public string  GroupByKey2        { get => GroupByKeys != null && GroupByKeys.Length > 1 ? GroupByKeys[1] : null; }
        public string  GroupByPresentation { get => GroupByKeys != null && GroupByKeys.Length > 2 ? GroupByKeys[2] : null; }

        public Dictionary<string, AggFunction> Aggregates;
        public string[] ValueFields;
        public string LookupText;
        public int? StartRow;
        public int? EndRow;

        public bool PivotMode;
        public string[] PivotFields;
        public ColumnTreeNode[] ColumnOrder;
        public bool GetPivotColumns;
        public bool TreeMode;
        public Guid TreeRoot;
        public bool GetTotalSumRow;
        public bool GetPivotData;

    }

    public class GetTableDataArgs<R>: GetTableDataArgs
    {
        
        public GetTableDataArgs()
        {
            // Creating the filter here means the parser can call SetPredicate on SubsetFilter
            // without checking for null.
            base.SubsetFilter = new DynamicFilter<R>();
        }

        new public DynamicFilter<R> SubsetFilter
        {
            // Hides the base field with a typed view. If the base holds anything other than a
            // DynamicFilter of R, this returns null.
            get => base.SubsetFilter as DynamicFilter<R>;
            set => base.SubsetFilter = value;
        }

        /// <summary>
        /// A non-empty lookup text alone is enough to count as a filter.
        /// </summary>
        public bool HasFilter => !this.TableFilter.IsEmpty || !SubsetFilter.IsEmpty || LookupText.IsNotNullOrEmpty();
        public bool HasSort => !Sort.IsEmpty;
        public bool HasGroupBy => GroupByKeys != null && GroupByKeys.Length > 0;
    }

    public class GetTableDataArgs<R, P>: GetTableDataArgs<R>
        where P : class, new()
    {

        public GetTableDataArgs()
        {
            // The parser deserializes "parameters" into the runtime type of this object, so this
            // instance must exist before ReadJson runs.
            base.Parameters = new P();
        }

        new public P Parameters
        {
            get => base.Parameters as P;
        }

    }

    [Trace]
    class GetTableDataConverter: ConverterBase
    {
        public override bool CanConvert(Type objectType)
        {
            // Only the two-argument generic args type matches, so the one-argument form is not
            // handled by this converter.
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(GetTableDataArgs<,>);
        }

        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var genericType = objectType.GenericTypeArguments[0];
            // CreateInstance runs the constructors, which create the subset filter and parameters
            // that the parser fills in.
            var result = System.Activator.CreateInstance(objectType);
            var jarg = JToken.ReadFrom(reader);
            new GetTableDataConverter.Parser(serializer, genericType, result as GetTableDataArgs).Run(jarg);
            return result;
        }

        public override bool CanWrite => false;

        /// <summary>
        /// CanWrite is false, so writing these args through this converter is refused by throwing.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new InvalidOperationException();

        [Init]
        private static void Initialize()
        {
            // Registers the converter through Service.RegisterConverter, in a method marked with
            // the Init attribute.
            Service.RegisterConverter(new GetTableDataConverter());
        }


        class Parser
        {
            readonly Metadata.ITableLike _Metadata;
            JsonSerializer _Serializer;
            GetTableDataArgs _Result;

            public Parser(JsonSerializer serializer, Type entityType, GetTableDataArgs result)
            {
                _Serializer = serializer;
                _Metadata = Cataloque.GetTableLike(entityType, true);
                _Result = result;
            }

            public Parser Run(JToken value)
            {
                // Anything other than a JSON object leaves the args as the constructors made them.
                if (value.Type == JTokenType.Object)ParseRoot(value as JObject);
                return this;
            }


            void ParseRoot(JObject value)
            {
                JToken part;
                // The explicit casts throw if the token cannot be converted to the target type.
                if (value.TryGetValue("startRow", out part)) _Result.StartRow = (int)part;
                if (value.TryGetValue("endRow", out part)) _Result.EndRow = (int)part;
                if (value.TryGetValue("filterModel", out part)) ParseFilterModel(part as JObject);
                if (value.TryGetValue("sortModel", out part)) ParseSortModel(part as JArray);
                if (value.TryGetValue("treeMode", out part)) _Result.TreeMode = (bool)part;

                // treeMode must be read before this branch. groupKeys mean tree navigation only
                // when the table's metadata is hierarchical; otherwise they are group values
                // paired with rowGroupCols.
                if (_Result.TreeMode && (_Metadata as IHierarchical)?.Hierarchical is true)
                {
                    if (value.TryGetValue("groupKeys", out part)) ParseTreeMode(part as JArray);
                }
                else
                {
                    if (value.TryGetValue("rowGroupCols", out JToken cols))
                        if (value.TryGetValue("groupKeys", out part))
                            ParseGrouping(cols as JArray, part as JArray);
                }

                if (value.TryGetValue("valueCols", out part)) ParseValueCols(part as JArray);
                if (value.TryGetValue("pivotMode", out part)) _Result.PivotMode = (bool)part;
                if (value.TryGetValue("pivotCols", out part))
                {
                    ParsePivotCols(part as JArray);
                }
                if (value.TryGetValue("instanceId", out part))
                    Guid.TryParse((string)part, out _Result.InstanceId);

                if (value.TryGetValue("parameters", out part))
                    _Result.Parameters = part.ToObject(_Result.Parameters.GetType(), _Serializer);

                if (value.TryGetValue("subsetFilter", out part)) ParseSubsetFilter(part);
                if (value.TryGetValue("lookupText", out part)) _Result.LookupText = (string)part;

                if (value.TryGetValue("getPivotColumns", out part)) _Result.GetPivotColumns = (bool)part;
                if (value.TryGetValue("getTotalSumRow", out part)) _Result.GetTotalSumRow = (bool)part;
                if (value.TryGetValue("getPivotData", out part)) _Result.GetPivotData = (bool)part;
            }


            void ParseFilterModel(JObject value)
            {
                var tfp = new TableFilterParser(_Serializer, _Metadata);
                tfp.Result = _Result.TableFilter;
                tfp.Parse(value);
            }

	

            /// <summary>
            /// Links and references are sorted by their presentation text, and other fields by the
            /// column itself.
            /// </summary>
            string ConstructSortExpression(string colId)
            {
				Field field = _Metadata.Fields.Get(colId);
                if (!field.IsActiveLink && !field.IsReference)
					return "@_." + field.ColName;
                else
                    return "@_." + field.ColName + ".Presentation";
            }

            void ParseSortModel(JArray value)
            {
                foreach (JObject item in value.Children())
                {
                    // Only the string "desc" makes a descending sort, so any other sort value
                    // means ascending.
                    _Result.Sort.Add(ConstructSortExpression((string)item.GetValue("colId")), (string)item.GetValue("sort") == "desc");
                }
            }

            void ParseSubsetFilter(JToken value)
            {
                var dfr = new DynamicFilterParser(_Serializer, _Metadata);
                dfr.Run(value);
                (_Result.SubsetFilter as IDynamicFilter).SetPredicate(dfr.Predicate);
            }

            /// <summary>
            /// Each opened group key narrows the table filter to that group's rows. If fewer keys
            /// than grouping columns were sent, the next column becomes the level to group by.
            /// </summary>
            void ParseGrouping(JArray rowGroupCols, JArray rowKeys)
            {
                _Result.Slice = new ValueTuple<string, object>[rowKeys.Count];
                for (int i = 0; i < rowKeys.Count; i++)
                {
                    var fieldName = (string)rowGroupCols[i]["field"];
                    bool orNull;
                    Type vt;
                    var value = ToObject(rowKeys[i], fieldName, out vt, out orNull);
                    string s = "@_." + fieldName + " == @0";
                    // A key equal to the type's default also matches nulls. For example, an int
                    // key of 0 gives "@_.F == @0 || @_.F == null".
                    if (orNull) s = s + " || @_." + fieldName + " == null";
                    _Result.Slice[i] = Create(fieldName, value);
                    _Result.TableFilter.Add(s, vt, value);
                }
                if (rowKeys.Count < rowGroupCols.Count)
                {
                    // rowKeys.Count is the index of the first grouping column that has no key yet,
                    // which is the level being expanded.
                    var column = rowGroupCols[rowKeys.Count];
                    var field = _Metadata.Fields.Get((string)column["id"]);
                    _Result.GroupByKeys = new string[] { field.Name, field.TypeIdFieldName,
                        field.IsActiveLink || field.IsReference ?
                        field.ColName + ".Presentation" : field.ColName };
                }
            }

            /// <summary>
            /// The last group key is the node being expanded, read in the parent reference field's
            /// type and cast to Guid. With no keys, the root is Guid.Empty.
            /// </summary>
            void ParseTreeMode(JArray rowKeys)
            {
                string parentRefName = (_Metadata as IHierarchical).ParentRefField.Name;
                if (rowKeys.Count == 0)
                    _Result.TreeRoot = Guid.Empty;
                else
                    _Result.TreeRoot = (Guid)ToObject(rowKeys[rowKeys.Count - 1], parentRefName);
            }


            void ParseValueCols(JArray valueCols)
            {
                var valueFields = new List<string>();
                _Result.Aggregates = new Dictionary<string, AggFunction>();
                // Every value column goes into ValueFields, but Aggregates gets an entry only when
                // aggFunc parses, ignoring case, as an AggFunction.
                foreach (JObject item in valueCols.Children())
                {
                    var f = (string)item["field"];
                    valueFields.Add(f);
                    AggFunction af;
                    if (System.Enum.TryParse<AggFunction>((string)item["aggFunc"], true, out af))
                    {
                        _Result.Aggregates[f] = af;
                    }
                }
                _Result.ValueFields = valueFields.ToArray();
            }

            void ParsePivotCols(JArray pivotCols)
            {
                _Result.PivotFields = new string[pivotCols.Count];
                for (int i = 0; i < pivotCols.Count; i++)
                    _Result.PivotFields[i] = (string)pivotCols[i]["field"];
            }

            /// <summary>
            /// Converts a group key to the CLR type that the field's metadata declares.
            /// </summary>
            private object ToObject(JToken value, string fieldName)
            {
                return value.ToObject(_Metadata.Fields.Get(fieldName).ValueType.Type, _Serializer);
            }

            private object ToObject(JToken value, string fieldName, out Type type, out bool orNull)
            {
                type = _Metadata.Fields.Get(fieldName).ValueType.Type;
                var result = value.ToObject(type, _Serializer);
                // orNull is true when the key equals the value that Utils.Default returns for the
                // field's type, so the grouping filter also accepts null for it.
                orNull = Object.Equals(result, Utils.Default(type));
                return result;
            }
        }
    }
}
