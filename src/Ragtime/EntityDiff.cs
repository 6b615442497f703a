using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime
{
    /// <summary>
    /// Difference between two states of an entity: the fields whose values differ (in the object
    /// or in any row of its table parts) and the table parts that differ. Generated Diff classes
    /// fill it through a Builder; validation asks it through GetQuery whether anything that
    /// matters was modified.
    /// </summary>
    public class EntityDiff
    {
        private readonly IReadOnlyList<Func<Field>> _FieldGetters;
        private IReadOnlyList<Field> _Fields;

        private EntityDiff(IReadOnlyList<Func<Field>> fieldGetters, IReadOnlyList<ITableLike> tables)
        {
            _FieldGetters = fieldGetters;
            Tables = tables;
        }

        /// <summary>
        /// Changed fields, each once. The field metadata is looked up only when first asked for.
        /// </summary>
        public IReadOnlyList<Field> Fields
            => _Fields ?? (_Fields = _FieldGetters.Select(a => a()).Where(a => a != null).Distinct().ToList());

        /// <summary>
        /// Changed table parts, each once.
        /// </summary>
        public IReadOnlyList<ITableLike> Tables { get; }

        public Query GetQuery() => new Query(this);

        /// <summary>
        /// A question about the difference: which fields do not count, and whether anything else
        /// was modified.
        /// </summary>
        public class Query
        {
            private readonly EntityDiff _Diff;
            private readonly HashSet<FieldBase> _Ignored = new HashSet<FieldBase>();
            private bool _IgnoreUnstable;

            internal Query(EntityDiff diff)
            {
                _Diff = diff;
            }

            /// <summary>
            /// Changes of these fields do not count.
            /// </summary>
            public Query Ignore(params FieldBase[] fields)
            {
                if (fields != null)
                    foreach (var field in fields)
                        if (field != null)
                            _Ignored.Add(field);
                return this;
            }

            /// <summary>
            /// Changes of fields marked unstable (values the system rewrites on its own, such as
            /// modification stamps) do not count.
            /// </summary>
            public Query IgnoreUnstable()
            {
                _IgnoreUnstable = true;
                return this;
            }

            /// <summary>
            /// True when a field that counts changed, or a table part changed its rows (a table
            /// part that differs with no changed field inside it gained or lost rows).
            /// </summary>
            public bool Modified()
            {
                var fields = _Diff.Fields;
                if (fields.Any(a => !IsIgnored(a)))
                    return true;
                foreach (var table in _Diff.Tables)
                    if (!fields.Any(a => IsInside(a, table)))
                        return true;
                return false;
            }

            private bool IsIgnored(Field field) => _Ignored.Contains(field) || (_IgnoreUnstable && field.Unstable);

            private static bool IsInside(Field field, ITableLike table)
            {
                for (var item = field.GetOwner(); item != null; item = item.GetOwner())
                    if (ReferenceEquals(item, table))
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Collects the comparison results; each Set returns the flag it was given, so callers can
        /// OR them into the result of the record or table compared.
        /// </summary>
        public class Builder
        {
            private readonly List<Func<Field>> _Fields = new List<Func<Field>>();
            private readonly List<ITableLike> _Tables = new List<ITableLike>();

            /// <summary>
            /// Result of comparing one field (of the object or of one row).
            /// </summary>
            public bool Set(Func<Field> field, bool changed)
            {
                if (changed)
                    _Fields.Add(field);
                return changed;
            }

            /// <summary>
            /// Result of comparing all rows of a table part.
            /// </summary>
            public bool Set(ITableLike table, bool changed)
            {
                if (changed && !_Tables.Contains(table))
                    _Tables.Add(table);
                return changed;
            }

            public EntityDiff Build() => new EntityDiff(_Fields.ToList(), _Tables.ToList());
        }
    }
}
