/*
 * Writes the CLI file for a reference book, emitting only a preamble and an empty main namespace
 * with no content.
 */
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmRefBook {
    class CliFileBuilder : CliBuilder<DevObject> {
        #region Constructors

        public CliFileBuilder(DevObject devObject)
            : base(devObject) {
        }

        #endregion

        #region Public Methods

        public override void Run() {
            Preamble();
            using (MainNamespace()) {

            }
        }

        #endregion
    }
}
