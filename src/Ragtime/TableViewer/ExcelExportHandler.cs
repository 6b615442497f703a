using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ragtime.Jobs;
using Ragtime.Metadata;
using Ragtime.Reports.Excel.Report;

namespace Ragtime.TableViewer
{
    /// <summary>
    /// Exports a grid to Excel and returns the id of the temporary blob holding the .xlsx file.
    /// The export runs as a job (its progress and log are kept under the job id) and the call
    /// waits for its result.
    /// </summary>
    public class ExcelExportHandler
    {
        public Guid Run<T>(ExcelExportArgs<T> args) where T : class
        {
            var metadata = Cataloque.GetTableLike(typeof(T), true);
            var request = args.Request ?? new GetTableDataArgs<T, object>();

            // Unknown column names are skipped.
            Field[] GetFields(IEnumerable<string> names) =>
                names?.Select(a => metadata.Fields.TryGet(a)).Where(a => a != null).Distinct().ToArray();

            var parameters = new Parameters<T>
            {
                SubsetFilter = request.SubsetFilter,
                UserFilter = request.TableFilter,
                Fields = GetFields(args.Fields),
                RowGroupFields = GetFields(args.RowGroupFields),
                PivotFields = request.PivotMode ? GetFields(request.PivotFields) ?? new Field[0] : null,
                ValueFields = GetFields(request.ValueFields),
                Aggregates = request.Aggregates?
                    .Where(a => metadata.Fields.TryGet(a.Key) != null)
                    .ToDictionary(a => metadata.Fields.Get(a.Key), a => a.Value),
                Sort = request.Sort,
                ColumnOrder = args.ColumnOrder ?? request.ColumnOrder,
                DocumentTitle = args.Title.IsNullOrEmpty() ? (metadata.Ui?.CaptionPlural ?? metadata.Ui?.Caption ?? metadata.Name) : args.Title,
                SummarySettings = args.SummarySettings,
            };

            var job = new ExportJob<T>(parameters) { Id = Guid.NewGuid().ToString() };
            return job.Run(true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The records the user may see, read the way the generated services read them:
        /// PermittedRecords(withKilled: false), else PermittedRecords(), else Records(), else Table().
        /// </summary>
        internal static IQueryable<T> GetRecords<T>() where T : class
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var type = typeof(T);
            var method = type.GetMethod("PermittedRecords", flags, null, new[] { typeof(bool) }, null);
            if (method != null && typeof(IQueryable<T>).IsAssignableFrom(method.ReturnType))
                return (IQueryable<T>)method.Invoke(null, new object[] { false });
            foreach (var name in new[] { "PermittedRecords", "Records", "Table" })
            {
                method = type.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null && typeof(IQueryable<T>).IsAssignableFrom(method.ReturnType))
                    return (IQueryable<T>)method.Invoke(null, null);
            }
            throw new OperationError("7D2A61C0E94B", "Нет источника записей для экспорта: " + type.FullName);
        }

        /// <summary>
        /// Reads the records inside the job, on the job's own database scope, and runs the report
        /// engine under the same job id, so its log and progress show on this job.
        /// </summary>
        class ExportJob<T> : Job<Guid> where T : class
        {
            readonly Parameters<T> _Parameters;

            public ExportJob(Parameters<T> parameters)
            {
                _Parameters = parameters;
            }

            public override string Title => "Экспорт в Excel: " + _Parameters.DocumentTitle;

            public override Guid Body()
            {
                var engine = new Engine<T>(_Parameters, GetRecords<T>()) { Id = Id };
                return engine.Body();
            }
        }
    }
}
