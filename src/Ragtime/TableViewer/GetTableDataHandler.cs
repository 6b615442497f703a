using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ragtime.Data;
using Ragtime.Dynamic;
using Ragtime.Metadata;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// Answers one grid data request: filters the records, then reads either a page of plain rows,
    /// one level of a tree, one level of groups with their aggregates, or (in pivot mode) grouped
    /// values spread over pivot columns. Totals and the pivot column tree are added on request.
    /// </summary>
    public class GetTableDataHandler<T> where T : class
    {
        /// <summary>
        /// Null until Run has been called.
        /// </summary>
        public GetTableDataResult<T> Result { get; private set; }

        const string TOTAL = "$total";

        ITableLike _Metadata;
        GetTableDataArgs<T> _Args;
        List<AggregateColumn> _Aggregates;

        public void Run(GetTableDataArgs<T> args, IQueryable<T> data)
        {
            _Args = args;
            _Metadata = Cataloque.GetTableLike(typeof(T), true);
            _Aggregates = GetAggregates();

            var result = new GetTableDataResult<T>();
            data = ApplyFilters(data);

            bool pivot = args.PivotMode && args.PivotFields != null && args.PivotFields.Length > 0;
            var hierarchy = _Metadata as IHierarchical;

            if (args.TreeMode && hierarchy?.Hierarchical == true)
                ReadTreeLevel(data, hierarchy, result);
            else if (args.HasGroupBy)
                ReadGroups(data, result, pivot);
            else if (pivot)
                ReadPivotRow(data, result);
            else
                ReadRows(data, result);

            if (pivot && args.GetPivotColumns)
                result.PivotColumns = BuildPivotColumns(data);

            if (args.GetTotalSumRow)
            {
                result.SumData = ReadSumRow(data);
                if (pivot && args.GetPivotData)
                    result.PivotSumData = ReadPivotData(data, new List<string>()).Values.FirstOrDefault() ?? new Dictionary<string, object>();
            }

            Result = result;
        }

        #region Filters

        /// <summary>
        /// Subset filter, then the user's filter (which also holds the keys of the open groups), then
        /// the lookup text.
        /// </summary>
        IQueryable<T> ApplyFilters(IQueryable<T> data)
        {
            data = data.Where(_Args.SubsetFilter).Where(_Args.TableFilter);

            if (_Args.LookupText.IsNotNullOrEmpty())
            {
                // Tables with a full-text index are searched through it, by word prefixes.
                if (_Metadata.UseFulltextLookup)
                    return Database.Current.Provider.ApplyFullTextQuery(data, _Args.LookupText);
                // Each word of the text must occur in the lookup column, ignoring case.
                var field = (_Metadata.UseFulltextLookup ? _Metadata.Fields.TryGet(Field.LOOKUP_TEXT) : null)
                    ?? _Metadata.Fields.TryGet(Field.PRESENTATION);
                if (field != null)
                {
                    var words = _Args.LookupText.ToLowerInvariant().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var word in words)
                        data = data.Where(new DynamicPredicate<T>("@_." + field.Name + " != null && @_." + field.Name + ".ToLower().Contains(@0)", typeof(string), word).Expression());
                }
            }
            return data;
        }

        #endregion

        #region Plain rows and tree

        void ReadRows(IQueryable<T> data, GetTableDataResult<T> result)
        {
            var rows = ReadPage(Sort(data));
            result.RowData = rows;
            result.IsGroup = new bool[rows.Length];
            result.NodeId = GetNodeIds(rows);
            result.LastRow = GetLastRow(rows.Length);
        }

        /// <summary>
        /// One level of the tree: the children of TreeRoot. A row is a group when some filtered record
        /// names it as its parent.
        /// </summary>
        void ReadTreeLevel(IQueryable<T> data, IHierarchical hierarchy, GetTableDataResult<T> result)
        {
            var parentField = hierarchy.ParentRefField;
            var refField = hierarchy.RefField;
            var level = data.Where(new DynamicPredicate<T>("@_." + parentField.Name + " == @0", parentField.ValueType.Type, _Args.TreeRoot).Expression());
            var rows = ReadPage(Sort(level));

            var getRef = Record<T>.GetValueGetter(refField);
            var refs = rows.Select(a => (Guid)getRef(a)).ToList();
            var parents = new HashSet<Guid>();
            if (refs.Count > 0)
            {
                var getParent = new DynamicSelector<T, Guid>("(Guid)_." + parentField.Name).Expression();
                var children = data.Where(new DynamicPredicate<T>("@0.Contains((Guid)@_." + parentField.Name + ")", typeof(List<Guid>), refs).Expression());
                foreach (var parent in children.Select(getParent).Distinct())
                    parents.Add(parent);
            }

            result.RowData = rows;
            result.IsGroup = refs.Select(a => parents.Contains(a)).ToArray();
            result.NodeId = GetNodeIds(rows);
            result.LastRow = GetLastRow(rows.Length);
        }

        /// <summary>
        /// The requested sort, or the key when none is given, so that pages do not overlap.
        /// </summary>
        IQueryable<T> Sort(IQueryable<T> data)
        {
            if (_Args.HasSort)
                return _Args.Sort.Apply(data);
            if (_Metadata.Key.IsEmpty)
                return data;
            var sort = new DynamicSort();
            foreach (var field in _Metadata.Key.GetFields())
                sort.Add("@_." + field.Name);
            return sort.Apply(data);
        }

        T[] ReadPage(IQueryable<T> data)
        {
            var start = Math.Max(_Args.StartRow ?? 0, 0);
            if (start > 0) data = data.Skip(start);
            if (_Args.EndRow != null) data = data.Take(Math.Max(_Args.EndRow.Value - start, 0));
            return data.ToArray();
        }

        /// <summary>
        /// The total is known once a page comes back shorter than asked, or when no end was asked.
        /// </summary>
        int? GetLastRow(int count)
        {
            var start = Math.Max(_Args.StartRow ?? 0, 0);
            if (_Args.EndRow == null || count < _Args.EndRow.Value - start)
                return start + count;
            return null;
        }

        string[] GetNodeIds(T[] rows)
        {
            if (_Metadata.Key.IsEmpty) return new string[rows.Length];
            return rows.Select(a => NodeId.Get(a)).ToArray();
        }

        #endregion

        #region Groups

        /// <summary>
        /// One level of grouping: a row per distinct value of the group field, ordered by its
        /// presentation, with the aggregated value fields filled in.
        /// </summary>
        void ReadGroups(IQueryable<T> data, GetTableDataResult<T> result, bool pivot)
        {
            var field = _Metadata.Fields.Get(_Args.GroupByKey);
            // A reference to several types is grouped by its id and its type id.
            var rowKeys = new List<string> { field.Name };
            if (_Args.GroupByKey2.IsNotNullOrEmpty()) rowKeys.Add(_Args.GroupByKey2);

            var keys = rowKeys.ToList();
            string order;
            if (_Args.GroupByPresentation.IsNotNullOrEmpty() && _Args.GroupByPresentation != _Args.GroupByKey)
            {
                keys.Add(_Args.GroupByPresentation);
                order = "K" + (keys.Count - 1);
            }
            else
                order = "K0";

            var descending = _Args.Sort?.Items.Any(a => a.Descending && a.Expression == "@_." + _Args.GroupByPresentation) == true;
            var start = Math.Max(_Args.StartRow ?? 0, 0);
            int? take = _Args.EndRow == null ? null : Math.Max(_Args.EndRow.Value - start, 0);

            var groups = Aggregate(data, keys, _Aggregates, order, descending, start, take);

            var rows = new T[groups.Count];
            for (int i = 0; i < groups.Count; i++)
            {
                var g = groups[i];
                var row = CreateRow();
                for (int k = 0; k < rowKeys.Count; k++)
                    SetMember(row, rowKeys[k], g[k]);
                // The row shows the presentation of its key, so it is loaded beforehand.
                if (field.IsPresentable && g[0] != null)
                {
                    if (field.IsVarReference && rowKeys.Count > 1 && g[0] is Guid id && g[1] is Guid typeId)
                        Ragtime.Presentation.Service.Load(field, new TypedRef(id, typeId));
                    else
                        Ragtime.Presentation.Service.Load(field, g[0]);
                }
                SetAggregates(row, g, keys.Count);
                rows[i] = row;
            }

            result.RowData = rows;
            result.IsGroup = Enumerable.Repeat(true, rows.Length).ToArray();
            result.NodeId = new string[rows.Length];
            result.LastRow = GetLastRow(rows.Length);

            if (pivot && _Args.GetPivotData)
            {
                // Pivot values are read only for the groups of this page.
                var pageData = RestrictToGroups(data, field, groups.Select(a => a[0]).ToList());
                var byRow = ReadPivotData(pageData, rowKeys);
                result.PivotData = groups
                    .Select(a => byRow.TryGetValue(RowKey(a, rowKeys.Count), out var values) ? values : new Dictionary<string, object>())
                    .ToArray();
            }
        }

        IQueryable<T> RestrictToGroups(IQueryable<T> data, Field field, IList values)
        {
            var listType = typeof(List<>).MakeGenericType(field.ValueType.Type);
            var list = (IList)System.Activator.CreateInstance(listType);
            bool hasNull = false;
            foreach (var value in values)
                if (value == null) hasNull = true;
                else list.Add(value);
            var expression = "@0.Contains(@_." + field.Name + ")" + (hasNull ? " || @_." + field.Name + " == null" : "");
            return data.Where(new DynamicPredicate<T>(expression, listType, list).Expression());
        }

        /// <summary>
        /// In pivot mode without grouping the grid shows one row: the aggregates of all records.
        /// </summary>
        void ReadPivotRow(IQueryable<T> data, GetTableDataResult<T> result)
        {
            var row = ReadSumRow(data);
            result.RowData = new[] { row };
            result.IsGroup = new[] { true };
            result.NodeId = new string[1];
            result.LastRow = 1;
            if (_Args.GetPivotData)
                result.PivotData = new IDictionary<string, object>[] { ReadPivotData(data, new List<string>()).Values.FirstOrDefault() ?? new Dictionary<string, object>() };
        }

        /// <summary>
        /// One record holding the aggregates of all filtered records; fields without an aggregate
        /// keep their defaults.
        /// </summary>
        T ReadSumRow(IQueryable<T> data)
        {
            var row = CreateRow();
            var sums = Aggregate(data, new List<string>(), _Aggregates, null, false, 0, null).FirstOrDefault();
            if (sums != null) SetAggregates(row, sums, 0);
            return row;
        }

        #endregion

        #region Pivot

        /// <summary>
        /// Values of every pivot cell, by row key (the values of rowKeys) and by column path. Paths
        /// are those of BuildPivotColumns: detail cells for every full set of pivot keys and totals
        /// cells for every shorter prefix, down to the grand total.
        /// </summary>
        Dictionary<RowKeyType, Dictionary<string, object>> ReadPivotData(IQueryable<T> data, IList<string> rowKeys)
        {
            var pivotFields = GetPivotFields();
            var result = new Dictionary<RowKeyType, Dictionary<string, object>>();
            for (int level = 0; level <= pivotFields.Count; level++)
            {
                var keys = rowKeys.Concat(pivotFields.Take(level).Select(a => a.Name)).ToList();
                var total = level < pivotFields.Count;
                foreach (var values in Aggregate(data, keys, _Aggregates, null, false, 0, null))
                {
                    var rowKey = RowKey(values, rowKeys.Count);
                    if (!result.TryGetValue(rowKey, out var cells))
                        result[rowKey] = cells = new Dictionary<string, object>();
                    var pivotKeys = values.Skip(rowKeys.Count).Take(level).ToArray();
                    var index = keys.Count;
                    foreach (var aggregate in _Aggregates)
                    {
                        cells[GetPath(aggregate.Field.Name, pivotKeys, total)] = aggregate.Read(values, index);
                        index += aggregate.Width;
                    }
                }
            }
            return result;
        }

        List<Field> GetPivotFields() => _Args.PivotFields.Select(a => _Metadata.Fields.Get(a)).ToList();

        /// <summary>
        /// The pivot column tree: under the root a node per value of the first pivot field, under it
        /// a node per value of the next, and under the last a leaf per value field. Every node with
        /// child nodes, and the root, ends with a totals node.
        /// </summary>
        GetTableDataResult.PivotColumn BuildPivotColumns(IQueryable<T> data)
        {
            var pivotFields = GetPivotFields();
            var keys = new List<string>();
            foreach (var field in pivotFields)
                keys.Add(field.Name);
            // Reference keys bring their presentation from the referenced record.
            var presentationIndex = new Dictionary<int, int>();
            for (int i = 0; i < pivotFields.Count; i++)
                if (pivotFields[i].IsReference || pivotFields[i].IsActiveLink)
                {
                    presentationIndex[i] = keys.Count;
                    keys.Add(pivotFields[i].ColName + ".Presentation");
                }

            var combinations = Aggregate(data, keys, new List<AggregateColumn>(), null, false, 0, null);
            var titles = new Dictionary<(int, object), string>();
            foreach (var combination in combinations)
                for (int i = 0; i < pivotFields.Count; i++)
                {
                    var value = combination[i];
                    if (titles.ContainsKey((i, value ?? DBNull.Value))) continue;
                    string title;
                    if (presentationIndex.TryGetValue(i, out var p)) title = combination[p] as string;
                    else title = GetTitle(pivotFields[i], value);
                    titles[(i, value ?? DBNull.Value)] = title.IsNullOrEmpty() ? "(не указано)" : title;
                }

            var tree = new ColumnTree(_Args.ColumnOrder);
            var root = new GetTableDataResult.PivotColumn
            {
                Id = "",
                PivotKeys = new object[0],
                Presentation = Utils.Join(pivotFields.Select(a => a.Ui.Caption), " / "),
            };
            root.Children = BuildPivotLevel(tree, pivotFields, titles, combinations, new object[0]);
            return root;
        }

        GetTableDataResult.PivotColumn[] BuildPivotLevel(ColumnTree tree, List<Field> pivotFields, Dictionary<(int, object), string> titles, IList<object[]> combinations, object[] prefix)
        {
            var level = prefix.Length;
            var result = new List<GetTableDataResult.PivotColumn>();
            if (level == pivotFields.Count)
            {
                result.AddRange(BuildValueColumns(prefix, false));
                tree.Sort(result);
                return result.ToArray();
            }

            var field = pivotFields[level];
            var values = combinations
                .Select(a => a[level])
                .Distinct()
                .Select(a => (Value: a, Title: titles[(level, a ?? DBNull.Value)]))
                .ToList();
            // Presentable values sort by their text, the others by the values themselves.
            if (field.IsPresentable)
                values.Sort((a, b) => String.Compare(a.Title, b.Title, StringComparison.CurrentCulture));
            else
                values.Sort((a, b) => Comparer.Default.Compare(a.Value, b.Value));

            for (int i = 0; i < values.Count; i++)
            {
                var keys = prefix.Append(values[i].Value).ToArray();
                var subset = combinations.Where(a => Equals(a[level], values[i].Value)).ToList();
                result.Add(new GetTableDataResult.PivotColumn
                {
                    Id = GetKeyId(keys),
                    PivotKeys = keys,
                    Presentation = values[i].Title,
                    Order = i.ToString("D8"),
                    PivotField = field.Name,
                    Children = BuildPivotLevel(tree, pivotFields, titles, subset, keys),
                });
            }

            result.Add(new GetTableDataResult.PivotColumn
            {
                Id = (prefix.Length > 0 ? GetKeyId(prefix) + "_" : "") + TOTAL,
                PivotKeys = prefix,
                Presentation = "Итого",
                Order = "~",
                Totals = true,
                Children = BuildValueColumns(prefix, true),
            });

            tree.Sort(result);
            return result.ToArray();
        }

        GetTableDataResult.PivotColumn[] BuildValueColumns(object[] keys, bool total)
        {
            return _Aggregates.Select((a, i) =>
            {
                var path = GetPath(a.Field.Name, keys, total);
                return new GetTableDataResult.PivotColumn
                {
                    Id = path,
                    Path = path,
                    PivotKeys = keys,
                    Field = a.Field.Name,
                    Presentation = a.Field.Ui.Caption,
                    Order = i.ToString("D8"),
                    Totals = total,
                };
            }).ToArray();
        }

        /// <summary>
        /// For example, value field Amount under the keys 2013 and 3 gives "Amount_2013_3"; its
        /// total over the second key gives "Amount_2013_$total".
        /// </summary>
        static string GetPath(string field, object[] keys, bool total)
            => field + (keys.Length > 0 ? "_" + GetKeyId(keys) : "") + (total ? "_" + TOTAL : "");

        static string GetKeyId(object[] keys) => Utils.Join(keys.Select(GetKeyText), "_");

        static string GetKeyText(object value)
        {
            switch (value)
            {
                case null: return "";
                case Guid g: return g.ToString("N");
                case TypedRef r: return r.Ref.ToString("N");
                case DateTime d: return d.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                case DateTimeOffset d: return d.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        static string GetTitle(Field field, object value)
        {
            if (value == null) return null;
            if (field.IsPresentable)
            {
                Ragtime.Presentation.Service.Load(field, value);
                return Ragtime.Presentation.Service.Get(field, value, _ => "");
            }
            switch (value)
            {
                case DateTime d: return d.TimeOfDay == TimeSpan.Zero ? d.ToString("d") : d.ToString("g");
                case DateTimeOffset d: return d.ToString("g");
                case bool b: return b ? "Да" : "Нет";
                default: return value.ToString();
            }
        }

        #endregion

        #region Aggregation

        /// <summary>
        /// One aggregate of a value field. Most take one column of the query; the population
        /// standard deviation takes two averages (of x² and of x) and is finished here.
        /// </summary>
        class AggregateColumn
        {
            public Field Field;
            public AggFunction Function;

            public int Width => Function == AggFunction.stdevp ? 2 : 1;

            public IEnumerable<string> GetExpressions(string name)
            {
                var f = "_." + Field.Name;
                switch (Function)
                {
                    case AggFunction.sum: yield return $"{name} = g.Sum(_ => {f})"; break;
                    case AggFunction.min: yield return $"{name} = g.Min(_ => {f})"; break;
                    case AggFunction.max: yield return $"{name} = g.Max(_ => {f})"; break;
                    case AggFunction.avg: yield return $"{name} = g.Average(_ => {f})"; break;
                    case AggFunction.count: yield return $"{name} = g.Count()"; break;
                    case AggFunction.stdevp:
                        yield return $"{name} = g.Average(_ => (double?){f} * (double?){f})";
                        yield return $"{name}b = g.Average(_ => (double?){f})";
                        break;
                }
            }

            public IEnumerable<string> GetNames(string name)
            {
                yield return name;
                if (Function == AggFunction.stdevp) yield return name + "b";
            }

            public object Read(object[] values, int index)
            {
                if (Function != AggFunction.stdevp) return values[index];
                if (values[index] == null || values[index + 1] == null) return null;
                var squares = Convert.ToDouble(values[index]);
                var mean = Convert.ToDouble(values[index + 1]);
                return Math.Sqrt(Math.Max(0, squares - mean * mean));
            }
        }

        /// <summary>
        /// The value fields with the function the grid asked for; without one, the field's own
        /// function from metadata, else a sum for numbers. Functions the field's type cannot take
        /// are left out.
        /// </summary>
        List<AggregateColumn> GetAggregates()
        {
            var result = new List<AggregateColumn>();
            if (_Args.ValueFields == null) return result;
            foreach (var name in _Args.ValueFields.Distinct())
            {
                var field = _Metadata.Fields.TryGet(name);
                if (field == null) continue;
                var type = field.ValueType;
                AggFunction function;
                if (_Args.Aggregates == null || !_Args.Aggregates.TryGetValue(name, out function) || function == AggFunction.None)
                    function = field.AggFunction != AggFunction.None ? field.AggFunction : type.IsNumber ? AggFunction.sum : AggFunction.None;

                bool fits;
                switch (function)
                {
                    case AggFunction.sum:
                    case AggFunction.avg:
                    case AggFunction.stdevp: fits = type.IsNumber; break;
                    case AggFunction.min:
                    case AggFunction.max: fits = type.IsNumber || type.IsDateLike || type.IsString || type.IsTime; break;
                    case AggFunction.count: fits = true; break;
                    default: fits = false; break;
                }
                if (fits) result.Add(new AggregateColumn { Field = field, Function = function });
            }
            return result;
        }

        /// <summary>
        /// Groups the records by the given member paths (all records in one group when there are
        /// none) and returns, per group, the key values followed by the aggregate columns.
        /// orderKey names a key column ("K0", "K1", …) to order the groups by; start and take page
        /// them.
        /// </summary>
        static List<object[]> Aggregate(IQueryable<T> data, IList<string> keys, IList<AggregateColumn> aggregates, string orderKey, bool descending, int start, int? take)
        {
            var function = new DynamicFunction("GetTableDataHandler");
            var source = function.AddParameter(typeof(IQueryable<T>), data);

            var groupBy = keys.Count == 0
                ? "1"
                : "new { " + Utils.Join(keys.Select((a, i) => $"K{i} = r.{a}"), ", ") + " }";

            var members = new List<string>();
            var names = new List<string>();
            for (int i = 0; i < keys.Count; i++)
            {
                members.Add($"K{i} = g.Key.K{i}");
                names.Add($"K{i}");
            }
            for (int i = 0; i < aggregates.Count; i++)
            {
                members.AddRange(aggregates[i].GetExpressions($"A{i}"));
                names.AddRange(aggregates[i].GetNames($"A{i}"));
            }
            // An anonymous type needs at least one member.
            if (members.Count == 0)
            {
                members.Add("__Count = g.Count()");
            }

            function.AppendLine($"var q = from r in {source} group r by {groupBy} into g");
            if (orderKey != null)
                function.AppendLine($"orderby g.Key.{orderKey}{(descending ? " descending" : "")}");
            function.AppendLine("select new { " + Utils.Join(members, ", ") + " };");
            if (start > 0)
                function.AppendLine($"q = q.Skip({function.AddParameter(typeof(int), start)});");
            if (take != null)
                function.AppendLine($"q = q.Take({function.AddParameter(typeof(int), take.Value)});");
            function.AppendLine("return q.AsEnumerable().Select(x => new object[] { " + Utils.Join(names.Select(a => "x." + a), ", ") + " }).ToList();");

            return function.Invoke<List<object[]>>();
        }

        #endregion

        #region Rows

        struct RowKeyType : IEquatable<RowKeyType>
        {
            public object A;
            public object B;

            public bool Equals(RowKeyType other) => Object.Equals(A, other.A) && Object.Equals(B, other.B);
            public override bool Equals(object obj) => obj is RowKeyType other && Equals(other);
            public override int GetHashCode() => (A?.GetHashCode() ?? 0) * 31 + (B?.GetHashCode() ?? 0);
        }

        static RowKeyType RowKey(object[] values, int count)
            => new RowKeyType { A = count > 0 ? values[0] : null, B = count > 1 ? values[1] : null };

        static T CreateRow() => (T)System.Activator.CreateInstance(typeof(T), true);

        void SetAggregates(T row, object[] values, int index)
        {
            foreach (var aggregate in _Aggregates)
            {
                SetMember(row, aggregate.Field.Name, aggregate.Read(values, index));
                index += aggregate.Width;
            }
        }

        /// <summary>
        /// Writes a property or field of the record, converting the value to its type (an average
        /// of an int column comes as double, a count as int). Null leaves the default.
        /// </summary>
        static void SetMember(T row, string name, object value)
        {
            if (value == null) return;
            var property = typeof(T).GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            Type type;
            Action<object> set;
            if (property != null && property.CanWrite)
            {
                type = property.PropertyType;
                set = v => property.SetValue(row, v);
            }
            else
            {
                var field = typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public);
                if (field == null || field.IsInitOnly) return;
                type = field.FieldType;
                set = v => field.SetValue(row, v);
            }

            if (type.IsInstanceOfType(value))
            {
                set(value);
                return;
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                set(System.Enum.ToObject(target, value));
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                set(Convert.ChangeType(value, target, CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
