/*
 * Base for records in a calculation tree: a root creates its own Calculator, and rows created by
 * tables share it. Reads go through GetValue, which recomputes a dirty calculated property before
 * returning it. The Invalidate overloads mark values dirty, either wholesale or by a path naming a
 * property, a table or an indexed row. DependencyExplorer extends each path-based change to its
 * dependents.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Ragtime.Calculation
{
    [System.Diagnostics.DebuggerDisplay("Root={IsRoot}")]
    public abstract class Record
    {
        private readonly Guid TypeId;
        public readonly bool IsRoot;
        public readonly Calculator Calculator;
        protected abstract Record GetProbe();

        private Dictionary<Table, Record> _EmptyRows = new Dictionary<Table, Record>();

        public Record(Guid typeId)
        {
            TypeId = typeId;
            Calculator = new Calculator(this);
            IsRoot = true;
        }

        public Record(Calculator calculator)
        {
            Calculator = calculator;
        }

        protected virtual IProperties Properties => new Properties();

        protected virtual bool HasProperty(Property p) => false;

        protected virtual ITables Tables => new Tables();

        public Record Invalidate(Func<Property, bool> predicate = null)
        {
            if (predicate == null)
                predicate = (Property p) => true;

            // Only calculated properties that pass the predicate are marked; the rows of every
            // table are then walked with the same predicate.
            foreach (var property in Properties.All
                .Where(a => a.Calculated && predicate(a)))
            {
                Calculator.Invalidate(new Value(this, property));
            }

            foreach (var table in Tables.Values)
            {
                foreach (var row in table.Rows(this))
                    row.Invalidate(predicate);
            }
            return this;
        }

        public Record Invalidate(IEnumerable<string> pathes)
        {
            // A null or empty list falls through to the single-path overload with null, which
            // invalidates everything.
            if (pathes == null || pathes.Count() == 0)
                Invalidate((string)null);
            else
            {
                foreach (var path in pathes)
                    Invalidate(path);
            }
            return this;
        }

        public Record Invalidate(string path)
        {
            // Without registered rules there is no graph to walk, so a probe record is invalidated
            // and calculated, and then the whole record is invalidated.
            if (!DependencyRules.Has(Calculator))
            {
                // init rules
                var probe = GetProbe();
                probe.Invalidate();
                probe.Calculate();
                Invalidate();
                return this;
            }

            if (NullOrEmpty.IsNullOrEmpty(path))
            {
                Invalidate();
                return this;
            }

            // A path shaped ΞTypeId=<guid>/rest targets one record type: a different guid leaves
            // this record alone, and a matching guid keeps only rest. A missing slash or an
            // unparsable guid keeps the path as given.
            if (path.StartsWith("ΞTypeId="))
            {
                var left = path.IndexOf("=") + 1;
                var right = path.IndexOf("/");
                if (right > 0)
                {
                    if (Guid.TryParse(path.Substring(left, right - left), out var typeId))
                    {
                        if (typeId != TypeId)
                            return this;      // invalidate someone else
                        path = path.Substring(right + 1);
                    }
                }
            }

            // Only the first non-null property with that name is used.
            foreach (var property in Properties[path])
            {
                if (property != null)
                {
                    var explorer = new DependencyExplorer(Calculator)
                                    .Add(new Value(this, property))
                                    .Result;
                    Calculator.Invalidate(explorer);
                    return this;
                }
            }

            var table = Tables.TryGetValue(path);
            if (table != null)
            {
                // A table change expands the dependents of every property of its rows, and then
                // each existing row is invalidated in full.
                var explorer = new DependencyExplorer(Calculator)
                   .Add(table).Result;

                Calculator.Invalidate(explorer);
                foreach (var row in table.Rows(this))
                    row.Invalidate();
                return this;
            }

            // Otherwise the first segment is read as table[index], e.g. Lines[2].Amount gives
            // table Lines, index 2 and rest Amount, and the call recurses into that row.
            var segments = path.Split('.');
            if (segments.Length == 0)
                return this;

            var name = segments[0];
            path = Utils.Join(segments.Skip(1), ".");

            var i = name.IndexOf('[');
            var j = name.IndexOf(']');
            if (i < 0 || j < 0)
                return this;

            table = Tables.TryGetValue(name.Substring(0, i));
            if (table == null)
                return this;

            if (!int.TryParse(name.Substring(i + 1, j - i - 1).Trim(), out var index))
                return this;

            var rows = table.Rows(this);
            if (index >= rows.Count || index < 0)
                return this;

            rows[index].Invalidate(path);
            return this;
        }

        public Record Calculate()
        {
            Calculator.Calculate();
            return this;
        }

        protected T GetValue<R, T>(Property<R, T> property) where R : Record
        {
            var value = new Value(this, property);
            var top = Calculator.BeginGetValue(value);

            try
            {
                // A value is recomputed only when BeginGetValue returns true and the calculated
                // value is dirty; its dirty flag is cleared after the set completes.
                if (top)
                {
                    if (property.Calculated && Calculator.IsDirty(value))
                    {
                        property.Calculate(this);
                        Calculator.ClearDirty(value);
                    }
                }

                if (!Calculator.ExploreMode)
                    return property.Get(this as R);
                return property.Explore(this as R);
            }
            finally
            {
                // Runs even when calculation throws, so every BeginGetValue is paired with an
                // EndGetValue.
                Calculator.EndGetValue(value, top);
            }
        }

        protected T GetReferenceValue<R, T>(Property<R, Guid> refProperty, Property<R, T> property) where R : Record
        {
            // The reference property is read first, so it passes through the calculator before the
            // target property.
            GetValue(refProperty);
            return GetValue(property);
        }

        internal IEnumerable<Value> ListAllValues(Property property)
        {
            if (property != null)
            {
                // A given property yields a value only on records that report having it; with
                // null, every one of this record's own properties is yielded.
                if (HasProperty(property))
                    yield return new Value(this, property);
            }
            else
            {
                foreach (var p in Properties.All)
                    yield return new Value(this, p);
            }

            foreach (var table in Tables.Values)
            {
                // Explore mode uses the single cached empty row instead of the real rows, so each
                // table contributes once.
                var rows = Calculator.ExploreMode
                        ? new[] { GetEmptyRow(table) }
                        : table.Rows(this);
                foreach (var row in rows)
                    foreach (var value in row.ListAllValues(property))
                        yield return value;
            }
        }

        internal IEnumerable<Property> ListAllProperties()
        {
            foreach (var p in Properties.All)
                yield return p;

            foreach (var table in Tables.Values)
            {
                foreach (var p in GetEmptyRow(table).ListAllProperties())
                    yield return p;
            }
        }

        internal Record GetEmptyRow(Table table)
        {
            if (!_EmptyRows.TryGetValue(table, out var row))
            {
                row = table.CreateRow(this);
                _EmptyRows[table] = row;
            }
            return row;
        }
    }
}
