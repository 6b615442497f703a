/*
 * Generates the code-analysis source for an RmPd object and lists the tables to analyse. Run nests
 * the main namespace and the main class, writes the metadata attributes, and opens a public class
 * named after the metadata. The body of that class comes from the table-like analysis builder run
 * over the root table.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
using static System.FormattableString;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmPd {
    class AnalysisBuilder : BackendBuilder<DevObject> {
        #region Constructors

        public AnalysisBuilder(DevObject devObject)
            : base(devObject) {
        }

        #endregion

        #region Public Methods

        public override void Run() {
            using (MainNamespace()) {
                using (MainClass()) {
                    MetadataAttributes(_.Metadata, true);
                    using (WriteBlock($"public class {_.Metadata.Name}")) {
                        Helper.NewTableLikeAnalysisBuilder(this, _.Metadata.Root).Run();
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tables are keyed by the metadata full name joined to the root table name with '+'. For
        /// example, full name "X.Doc" with a root named "Root" gives "X.Doc+Root". The root's Id
        /// and object are passed along with the key.
        /// </summary>
        public static IEnumerable<ValueTuple<string, Guid, object>> GetTable(global::Ragtime.Metadata.RmPd metadata) {
            return TableLike.CodeAnalyzer.GetTables(metadata.FullName + "+" + metadata.Root.Name, metadata.Root.Id, metadata.Root);
        }

        #endregion
    }
}
