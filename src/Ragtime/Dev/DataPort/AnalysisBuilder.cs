/*
 * Produces analysis text for a data port. The port's partial class holds the parameters analysis
 * followed by the record's table-like analysis, and GetTables lists the tables covered.
 */
using System.Collections.Generic;
using T = Ragtime.Metadata;

namespace Ragtime.Dev.DataPort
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
                MetadataAttributes(@_.Metadata, true);
                using(WriteBlock($"public partial class {@_.Metadata.Name}", " {", "}"))
                {
                    this.NewParametersAnalysisBuilder(@_.Metadata.Parameters).Run();
                    this.NewTableLikeAnalysisBuilder(@_.Metadata.Record).Run();
                }
            }
        }

        public static IEnumerable<(string Name, System.Guid Id, object Item)> GetTables(T.DataPort metadata)
        {
            // The parameters entry is named with the port's full name, a "+" and the parameters
            // name, so port A.B with parameters P yields "A.B+P".
            yield return (
                Name: metadata.FullName + "+" + metadata.Parameters.Name,
                Id: System.Guid.Empty,
                Item: metadata.Parameters
                );
            // Record tables use the same "+" naming, for example "A.B+R" for record R, and carry
            // the record's own id.
            foreach (var t in Ragtime.Dev.TableLike.CodeAnalyzer.GetTables(metadata.FullName + "+" + metadata.Record.Name, metadata.Record.Id, metadata.Record))
                yield return t;
        }


    }
}
