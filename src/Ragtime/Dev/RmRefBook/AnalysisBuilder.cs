/*
 * Generates the code-analysis source for a reference book and lists its tables. Unlike RmPd, the
 * analysis builder runs directly on the metadata inside the main class, with no extra wrapping
 * class.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
using static System.FormattableString;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmRefBook {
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
                    Helper.NewTableLikeAnalysisBuilder(this, _.Metadata).Run();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Always yields the reference book itself under its full name. When it is date-dependent,
        /// it also yields the DateDep table keyed as "FullName+DateDepName", so GetTables returns
        /// one or two entries.
        /// </summary>
        public static IEnumerable<ValueTuple<string, Guid, object>> GetTables(global::Ragtime.Metadata.RmRefBook metadata) {
            yield return ($"{metadata.FullName}", metadata.Id, metadata);
            if (metadata.IsDateDependent)
                yield return (
                    $"{metadata.FullName}+{metadata.DateDep.Name}",
                    metadata.DateDep.Id, metadata.DateDep);
        }

        #endregion
    }
}
