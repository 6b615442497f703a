/*
 * Writes the backend source for an RmPd object. A preamble comes first. Then, inside the main
 * namespace and class, comes a partial class holding the metadata members and the root table.
 * Table-viewer support is written last. The table-like builder emits metadata and table methods
 * for every entity and calls Methods for each one, which adds a Parent reference, Records queries
 * and parent-field proxies. GetLevel and FieldPath both climb the ownership chain through
 * GetOwner. A table's depth therefore decides how many "Parent." steps appear in its generated
 * filters and field paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dev.Linkable;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.TableViewer;
using Ragtime.Metadata;
using static System.FormattableString;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmPd {
    class BackendFileBuilder : BackendBuilder<DevObject> {
        #region Constructors

        public BackendFileBuilder(DevObject devObject)
            : base(devObject) {
        }

        #endregion

        #region Public Methods

        public override void Run() {
            Preamble();

            using (MainNamespace()) {
                using (MainClass()) {
                    BlankLine();
                    MetadataAttributes(_.Metadata, true);
                    using (WriteBlock($"public partial class {_.Metadata.Name}")) {
                        MetadataMembers(_.Metadata);
                        Table(_.Metadata.Root);
                    }
                }
            }

            TableViewerSupport();
        }

        void Table(RmTable table) {
            var builder = Helper.NewTableLikeBuilder(this, table);
            builder.EmitMetadata = e => true;
            builder.EmitTableMethods = e => true;
            builder.Methods = Methods;
            // One flag per link item of every active-link field, including items that AddFkFields
            // later skips. For example, two active links with three and one items give 4.
            builder.ClassFlagsCount = e =>
                e.Fields
                .Where(f => f.IsActiveLink)
                .SelectMany(b => b.LinkTo.Items).Count();
            builder.Run();
        }

        void Methods(ITableLike entity) {
            ParentLink(entity);
            Records(entity);
            ParentFields(entity);
        }

        /// <summary>
        /// Only tables owned by an RmTable get a Parent reference; the root's owner is not one, so
        /// it returns early. (DocId, ParentId) on this row is matched to (DocId, Id) on the owner,
        /// so a child row resolves to its parent within the same DocId. CanBeNull is false because
        /// every non-root row has a parent.
        /// </summary>
        void ParentLink(ITableLike table) {
            var parent = (table as Item).GetOwner() as RmTable;
            if (parent == null) return;
            BlankLine();
            var builder = new CompositeRef.BackendBuilder<DevObject>(this);
            builder.Name = "Parent";
            builder.TypeName = parent.Name;
            builder.ThisKey = new[] { "DocId", "ParentId" };
            builder.OtherKey = new[] { "DocId", "Id" };
            builder.Summary = "Таблица " + parent.Name;
            builder.CanBeNull = false;
            builder.Run();
        }

        /// <summary>
        /// Each collected field becomes a private property. The getter returns the locally stored
        /// value once its flag is set; otherwise it reads the owner's field through the Parent
        /// chain. The LinqToDB ExpressionMethod attribute names the static expression emitted at
        /// the end, so queries translate the property into that Parent path instead.
        /// </summary>
        void ParentFields(ITableLike entity) {
            var fields = new Dictionary<string, FieldBase>();
            AddFkFields(entity, fields);
            foreach (var field in fields.Values) {
                BlankLine();

                // This string must match the method name written below as Ξ{name}Expression, or
                // LinqToDB cannot find the expression.
                WriteLine($@"[global::LinqToDB.ExpressionMethod(""Ξ{field.Name}Expression"")]");
                using (WriteBlock($@"private {field.Type} {field.Name}")) {
                    // The same flag number is checked by the getter and set by the setter, so
                    // assigning a value makes later reads return it instead of the owner's value.
                    var flag = _.GetFieldFlag(field, entity.Id);
                    using (WriteBlock(@"get")) {
                        WriteLine($"if(GetHasValue({flag})) return Ξ{field.Name};");
                        WriteLine($"else return {FieldPath(field, "this", entity)};");
                    }
                    using (WriteBlock(@"set")) {
                        WriteLine($"Ξ{field.Name}=value;");
                        WriteLine($"SetHasValue({flag});");
                    }
                }
                WriteLine($"private {field.Type} Ξ{field.Name};");
                WriteLine($"private static Expression<Func<{entity.Name}, {field.Type}>> Ξ{field.Name}Expression() {{ return _ => {FieldPath(field, "_", entity)}; }}");
            }
        }

        /// <summary>
        /// Collects the fields that link items take from a table other than this one, keyed by
        /// name. A name reached through several items is therefore emitted once, and the last item
        /// wins. Ignored items and items without ThisField are skipped.
        /// </summary>
        static void AddFkFields(ITableLike table, Dictionary<string, FieldBase> fields) {
            foreach (var field in table.Fields) {
                if (!field.IsActiveLink) continue;
                foreach (var item in field.LinkTo.Items) {
                    if (item.Ignore) continue;
                    if (item.ThisField == null) continue;
                    if (item.ThisField.GetTable() == table) continue;
                    fields[item.ThisField.Name] = item.ThisField;
                }
            }
        }

        /// <summary>
        /// Appends one ".Parent" per ownership step from entity up to the field's table. Example: a
        /// field of the root read from a second-level table gives "_.Parent.Parent.Name".
        /// </summary>
        string FieldPath(FieldBase field, string context, ITableLike entity) {
            var result = context;
            {
                var tbl = entity as Item;
                // The loop relies on the field's table being an owner of entity; otherwise
                // GetOwner eventually leaves the chain without reaching it.
                while (!ReferenceEquals(tbl, field.GetTable())) {
                    result += ".Parent";
                    tbl = tbl.GetOwner();
                }
            }
            result += "." + field.Name;
            return result;
        }

        /// <summary>
        /// Builds both filters from the table's depth. At level 2 they read
        /// "Parent.Parent.IsNullified == 0" and "Parent.Parent.IsLastVersion == 1", so nested rows
        /// are filtered by the root row's flags. At level 0 they apply to the row itself. The
        /// IsLastVersion filter always applies; withNullified only drops the IsNullified filter.
        /// </summary>
        void Records(ITableLike entity) {
            var level = GetLevel(entity);
            var inactiveFilter = Utils.Join(Enumerable.Repeat("Parent.", level), "") + "IsNullified == 0";
            var autoFilter = Utils.Join(Enumerable.Repeat("Parent.", level), "") + "IsLastVersion == 1";
            BlankLine();
            WriteLine($@"
        /// <summary>Записи</summary>
        public static IQueryable<{entity.Name}> Records(bool withNullified) {{
          IQueryable<{entity.Name}> result = Table().Where(_ => _.{autoFilter});
          if(!withNullified) result = result.Where(_ => _.{inactiveFilter});
          return result;
        }}
        /// <summary>Активные записи</summary>
        public static IQueryable<{entity.Name}> Records() => Records(false);
      ");
        }

        /// <summary>
        /// The root returns 0, and each owner that is an ITableLike adds 1. A table owned by the
        /// root therefore gets level 1. The recursion stops at the first owner that is not an
        /// ITableLike.
        /// </summary>
        internal static int GetLevel(ITableLike table) {
            var owner = (table as Item).GetOwner() as ITableLike;
            return owner == null ? 0 : GetLevel(owner) + 1;
        }

        void TableViewerSupport() {
            var builder = Helper.NewTableViewerBuilder(this, _.Metadata.Root);
            builder.DoGetRecords = DoGetRecords(_.Metadata.FullName);
            builder.Run();
        }

        /// <summary>
        /// For a full name "X.Doc" the generated line is "var records =
        /// global::X.Doc.Root.Records();". The nested class segment is the literal Root.
        /// </summary>
        Action DoGetRecords(string fullName) {
            return () => WriteLine($"var records = global::{fullName}.Root.Records();");
        }

        #endregion
    }
}
