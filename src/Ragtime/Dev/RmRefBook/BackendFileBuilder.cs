/*
 * Writes the backend source for a reference book: preamble, then the main class with the
 * table-like code and linkable members, then table-viewer support. Main configures the table-like
 * builder, whose Methods callback splits by entity. The main table gets Records filtered by
 * Active. The DateDep table gets a Parent reference by Id, date-sliced Records and parent-field
 * proxies that read main-table values.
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

namespace Ragtime.Dev.RmRefBook {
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
                    Main();

                    new Linkable.BackendBuilder<DevObject>(this, _.Metadata).Run();
                }
            }

            TableViewerSupport();
        }

        #endregion

        #region Private Methods

        void Main() {
            var builder = Helper.NewTableLikeBuilder(this, _.Metadata);
            builder.EmitMetadata = e => true;
            builder.EmitTableMethods = e => true;
            // Entities other than the main table and DateDep get no extra methods. When the book
            // is not date-dependent, only the first branch can match.
            builder.Methods = e => {
                if (e == _.Metadata) MainRecords();
                if (e == _.Metadata.DateDep) {
                    LinkToParent();
                    DateDepRecords();
                    ParentFields();
                }
            };
            // Only DateDep carries flags: one per link item of active-link fields, plus one per
            // field that is calculated or not stored. For example, two link items and one
            // calculated field give 3. The main table gets 0.
            builder.ClassFlagsCount = e => {
                if (e == _.Metadata.DateDep) {
                    var fkCount = e.Fields
                        .Where(f => f.IsActiveLink)
                        .SelectMany(b => b.LinkTo.Items).Count()
                        ;
                    var calcCount = e.Fields.Count(b => b.IsCalculated || !b.IsStored);
                    return fkCount + calcCount;
                }
                return 0;
            };
            builder.Run();
        }

        /// <summary>
        /// Inactive means Active == 0. Records() without arguments returns only active rows.
        /// </summary>
        void MainRecords() {
            BlankLine();
            WriteLine(
                $@"
        /// <summary>Записи</summary>
        public static IQueryable<{_.Metadata.Name}> Records(bool withInactive) {{
          IQueryable<{_.Metadata.Name}> result = Table();
          if(!withInactive) result = result.Where(_ => _.Active != 0);
          return result;
        }}
        /// <summary>Активные записи</summary>
        public static IQueryable<{_.Metadata.Name}> Records() => Records(false);
      "
            );
        }

        /// <summary>
        /// A DateDep row is valid on a date when StartDate &lt;= date and EndDate is null or &gt;=
        /// date. Both ends are inclusive, and a null EndDate leaves the period open. Activity is
        /// read from the main row through Parent.
        /// </summary>
        void DateDepRecords() {
            BlankLine();
            WriteLine($@"
    /// <summary>Записи на указанную дату</summary>
        public static IQueryable<DateDep> Records(DateTime date, bool withInactive) {{
          IQueryable<DateDep> result = Table().Where(_ => _.StartDate <= date && (_.EndDate == null || _.EndDate >= date));
          if(!withInactive) result = result.Where(_ => _.Parent.Active != 0);
          return result;
        }}
    /// <summary>Активные записи на указанную дату</summary>
        public static IQueryable<DateDep> Records(DateTime date) => Records(date, false);
      ");
        }

        /// <summary>
        /// Each DateDep row points to the main row with the same Id. The reference is non-nullable.
        /// </summary>
        void LinkToParent() {
            BlankLine();
            var builder = new CompositeRef.BackendBuilder<DevObject>(this);
            builder.Name = "Parent";
            builder.TypeName = _.Metadata.Name;
            builder.ThisKey = new[] { "Id" };
            builder.OtherKey = new[] { "Id" };
            builder.Summary = "Времянезависимая таблица";
            builder.CanBeNull = false;
            builder.Run();
        }

        void TableViewerSupport() {
            var builder = Helper.NewTableViewerBuilder(this, _.Metadata);
            builder.DoGetRecords = DoGetRecords(_.Metadata.FullName);
            builder.Run();
        }

        Action DoGetRecords(string fullName) {
            return () => WriteLine($"var records = global::{fullName}.Records();");
        }

        /// <summary>
        /// Same scheme as the RmPd proxies, but one level deep. Fields that DateDep's link items
        /// take from another table become properties that return a stored value once flagged and
        /// otherwise fall back to Parent.{name}. The ExpressionMethod expression makes LinqToDB
        /// translate them to _.Parent.{name}.
        /// </summary>
        void ParentFields() {
            var dateDepTable = _.Metadata.DateDep;
            var fields = new Dictionary<string, FieldBase>();
            foreach (var field in dateDepTable.Fields) {
                if (!field.IsActiveLink) continue;
                foreach (var item in field.LinkTo.Items) {
                    if (item.Ignore) continue;
                    if (item.ThisField == null) continue;
                    // Fields of DateDep itself already exist on its class, so only fields from
                    // another table need a proxy. The dictionary keeps one entry per name.
                    if (item.ThisField.GetTable() == dateDepTable) continue;
                    fields[item.ThisField.Name] = item.ThisField;
                }
            }
            foreach (var field in fields.Values) {
                BlankLine();

                WriteLine($@"[global::LinqToDB.ExpressionMethod(""Ξ{field.Name}Expression"")]");
                using (WriteBlock($@"private {field.Type} {field.Name}")) {
                    var flag = _.GetFieldFlag(field, dateDepTable.Id);
                    using (WriteBlock(@"get")) {
                        WriteLine($"if(GetHasValue({flag})) return Ξ{field.Name};");
                        WriteLine($"else return Parent.{field.Name};");
                    }
                    using (WriteBlock(@"set")) {
                        WriteLine($"Ξ{field.Name}=value;");
                        WriteLine($"SetHasValue({flag});");
                    }
                }
                WriteLine($"private {field.Type} Ξ{field.Name};");
                WriteLine($"private static Expression<Func<{dateDepTable.Name}, {field.Type}>> Ξ{field.Name}Expression() {{ return _ => _.Parent.{field.Name}; }}");
            }
        }

        #endregion
    }
}
