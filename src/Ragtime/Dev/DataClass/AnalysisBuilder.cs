/*
 * Emits the code-analysis text for a data class by wrapping the table-like analysis output in the
 * main namespace and class. GetTable lists the tables to analyse under the class's full name and
 * id.
 */
using System.Collections.Generic;
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataClass
{

    class AnalysisBuilder: BackendBuilder<DevObject>
    {
        public AnalysisBuilder(DevObject devObject) : base(devObject, null)
        {

        }

        public override void Run()
        {
            using (MainNamespace())
            using (MainClass())
            {
                this.NewTableLikeAnalysisBuilder(@_.Metadata).Run();
            }
        }

        public static IEnumerable<(string Name, System.Guid Id, object Item)> GetTable(T.DataClass metadata) => 
            Ragtime.Dev.TableLike.CodeAnalyzer.GetTables(metadata.FullName, metadata.Id, metadata);

    }
}
