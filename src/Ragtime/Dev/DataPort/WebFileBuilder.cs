/*
 * Generates the TypeScript web module for a data port; internal ports stop right after the header.
 * Otherwise it writes the type id, the icon, the metadata getter and the parameters. It then runs
 * a table-like builder whose table viewer and list form use data-port base classes.
 */
using Ragtime.Metadata;

namespace Ragtime.Dev.DataPort
{
    class WebFileBuilder : WebBuilder<DevObject>
    {
        public WebFileBuilder(DevObject devObject) : base(devObject)
        {
        }

        public override void Run()
        {
            Preamble();

            Header();

            if (@_.Metadata.Internal)
                return;

            TypeId(@_.Metadata);

            Icon(@_.Metadata.Ui);

            GetMetadata();

            this.NewParametersBuilder(@_.Metadata.Parameters).Run();

            var builder = this.NewTableLikeBuilder(@_.Metadata.Record);
            builder.TableViewer = entity => this.NewTableViewerBuilder(b =>
            {
                b.Entity = entity;
                b.OptionsBase = Symbol(Lib.Ragtime.DataPort.Options) + "<Dto>";
                b.ViewerBase = Symbol(Lib.Ragtime.DataPort.TableViewer) + "<Dto>";
                b.Body = () => TableViewerBody(entity);
                b.Data.RequiresInstance = true;
            });
            builder.ListForm = entity => this.NewListFormBuilder(b => {
                b.Entity = entity;
                b.Base = Symbol(Lib.Ragtime.DataPort.ListForm) + "<Dto, TypeId>";
                // List settings are keyed by the port id followed by "/List", so id X gives
                // "X/List".
                b.SettingsManagerId = $"{@_.Metadata.Id}/List";
                b.SettingsManagerBase = Lib.Ragtime.DataPort.Settings.Manager;
            });
            builder.Run();
        }

        /// <summary>
        /// Writes getOwnerRef only for the record's viewer, and only when an owner reference field
        /// is set. A static reference gives a literal target type id, while a variable reference
        /// reads the type id from the row's ColName + "TypeId" column. Other field kinds write
        /// nothing.
        /// </summary>
        void TableViewerBody(ITableLike entity)
        {
            if (entity != this.@_.Metadata.Record)
                return;
            var field = @_.Metadata.Ui.OwnerRefField;
            if (field != null)
            {
                if (field.IsStaticReference)
                {
                    var targetType = field.RefTo.TargetType.MetadataId;
                    WriteLine($"protected getOwnerRef(row: Dto) {{ return {{ ref: row.{field.Name}, typeId: '{targetType}' }} }}");
                }
                else if (field.IsVarReference)
                {
                    WriteLine($"protected getOwnerRef(row: Dto) {{ return {{ ref: row.{field.Name}, typeId: row.{field.ColName}TypeId }} }}");
                }
            }
        }
    }
}
