/*
 * Writes the TypeScript web module for a reference book. It emits a preamble, header and metadata
 * getter, then runs the table-like builder with per-entity factories. These bind each entity's
 * table viewer and list form to the RefBook library bases over Dto, with TypeId added for the list
 * form. After the builder finishes, an exported Query function is appended.
 */
using System;
using Ragtime.Dev.Forms;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.TableViewer;
using Ragtime.Metadata;

using static System.FormattableString;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmRefBook {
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

            var builder = Helper.NewTableLikeBuilder(this, _.Metadata);
            builder.TableViewer = entity =>
                Helper.NewTableViewerBuilder(
                    this,
                    b => {
                        b.Entity = entity;
                        b.OptionsBase = Symbol(Lib.Ragtime.Rm.RefBook.TableViewer.Options) + "<Dto>";
                        b.ViewerBase = Symbol(Lib.Ragtime.Rm.RefBook.TableViewer.TableViewer_) + "<Dto>";
                    }
                );
            builder.ListForm = entity =>
                Helper.NewListFormBuilder(
                    this,
                    b => {
                        b.Entity = entity;
                        b.Base = Symbol(Lib.Ragtime.Rm.RefBook.ListForm.ListForm_) + "<Dto, TypeId>";
                    }
                );
            builder.Run();

            // Query forwards an optional filter array to the data service call, using the book's
            // full name and the operation 'Query'. The response is typed as a Dto array.
            BlankLine();
            WriteLine(
                $"export function Query(filter?: any[]): Promise<Dto[]> {{ return {Lib.Ragtime.DataService.Call}<Dto[]>('{_.Metadata.FullName}', 'Query', {{ filter }}); }}"
            );
        }

        #endregion
    }
}
