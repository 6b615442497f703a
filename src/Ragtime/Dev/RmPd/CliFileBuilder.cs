/*
 * Writes the CLI file for an RmPd object, emitting only a preamble and an empty main namespace.
 */
using static Ragtime.Utils;

namespace Ragtime.Dev.RmPd {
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
