/*
 * Writes the code-analysis outline for an XQuery object and lists its tables. Run wraps the shared
 * table-like analysis output in the main namespace and class. GetTable passes the query's full
 * name, id and metadata to the shared tree walk, so child tables get "+"-joined names.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
using static System.Environment;

namespace Ragtime.Dev.RmXQuery
{
    internal class AnalysisBuilder: BackendBuilder<DevObject>
    {
        public AnalysisBuilder(DevObject devObject) : base(devObject, null) { }
        public override void Run()
        {
            using (MainNamespace())
            using (MainClass())
            {
                Helper.NewTableLikeAnalysisBuilder<DevObject>(this, @_.Metadata).Run();
            }
        }

        /// <summary>
        /// Type names start from the query's full name, with children appended using "+".
        /// </summary>
        public static IEnumerable<(string typeName, Guid id, object entity)> GetTable(Metadata.RmXQuery metadata)
        {
            return TableLike.CodeAnalyzer.GetTables(metadata.FullName, metadata.Id, metadata);
        }

    }
}
