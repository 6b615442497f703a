/*
 * Writes the web file for an RmPd object: preamble, header and metadata getter, then the
 * table-like builder over the root table. The builder gets two factories, called per entity, that
 * bind that entity's table viewer and list form to the Pd library base types. Both bases are
 * parameterised by Dto, and the list form also by TypeId.
 */
using Ragtime.Dev.TableLike;
using Ragtime.Dev.TableViewer;
using Ragtime.Metadata;

namespace Ragtime.Dev.RmPd {
    class WebFileBuilder : WebBuilder<DevObject> {
        #region Constructors

        public WebFileBuilder(DevObject devObject)
            : base(devObject) {
        }

        #endregion

        #region Public Methods

        public override void Run() {
            Preamble();

            Header();
            GetMetadata();
            var builder = Helper.NewTableLikeBuilder(this, _.Metadata.Root);
            builder.TableViewer = entity =>
                Helper.NewTableViewerBuilder(
                    this,
                    b => {
                        b.Entity = entity;
                        b.OptionsBase = Symbol(Lib.Ragtime.Rm.Pd.TableViewer.Options) + "<Dto>";
                        b.ViewerBase = Symbol(Lib.Ragtime.Rm.Pd.TableViewer.TableViewer_) + "<Dto>";
                    }
                );
            builder.ListForm = entity =>
                Helper.NewListFormBuilder(
                    this,
                    b => {
                        b.Entity = entity;
                        b.Base = Symbol(Lib.Ragtime.Rm.Pd.ListForm.ListForm_) + "<Dto, TypeId>";
                    }
                );
            builder.Run();
        }

        #endregion
    }
}
