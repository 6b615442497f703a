/*
 * Writes the TypeScript web module for an XQuery object. The steps match the reference-book web
 * file: preamble, header, metadata getter, then the table-like builder. Its per-entity factories
 * bind table viewers and list forms to the XQuery library bases over Dto, with TypeId added for
 * the list form. An exported Query function is appended at the end.
 */
using System;
using Ragtime.Dev.Forms;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.TableViewer;
using Ragtime.Metadata;
using static System.FormattableString;
using static Ragtime.Utils;

namespace Ragtime.Dev.RmXQuery {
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
                        b.OptionsBase = Symbol(Lib.Ragtime.Rm.XQuery.TableViewer.Options) + "<Dto>";
                        b.ViewerBase = Symbol(Lib.Ragtime.Rm.XQuery.TableViewer.TableViewer_) + "<Dto>";
                    }
                );
            builder.ListForm = entity =>
                Helper.NewListFormBuilder(
                    this,
                    b => {
                        b.Entity = entity;
                        b.Base = Symbol(Lib.Ragtime.Rm.XQuery.ListForm.ListForm_) + "<Dto, TypeId>";
                    }
                );
            builder.Run();

            // The appended function sends an optional filter array through the data service call.
            // It passes the metadata full name and 'Query', and the result is typed as Dto[].
            BlankLine();
            WriteLine(
                $"export function Query(filter?: any[]): Promise<Dto[]> {{ return {Lib.Ragtime.DataService.Call}<Dto[]>('{_.Metadata.FullName}', 'Query', {{ filter }}); }}"
            );
        }

        #endregion
    }
}
