/*
 * Exposes a business process to the export and import jobs. Every member either delegates to the
 * shared ImportExport code helpers or reads the record's own metadata, Ref, Presentation and slave
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ragtime.ImportExport;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess : IExportable, IImportable
    {
        Ragtime.Metadata.IMetadataObject IExportable.Metadata => Metadata;
        /// <summary>
        /// Export and import keys share the form FullName[Ref], so one record produces the same key
        /// on both sides.
        /// </summary>
        string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]"; 
        string IExportable.Title => Metadata.Ui.Caption + " - " + Presentation; 
        void IExportable.Validate() => RefObject.ImportExport.CodeHelper.ExportValidate( this );
        /// <summary>
        /// Slaves loads lazily on first access, so exporting a record triggers the slave query.
        /// </summary>
        IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();
        
        string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]"; 
        string IImportable.Title => Metadata.Ui.Caption + " - " + Presentation; 
        bool IImportable.Prepare( JObject data ) => RefObject.ImportExport.CodeHelper.ImportPrepare( this, data );
        /// <summary>
        /// That Write runs Complete, Calculate, Validate and Store inside one transaction.
        /// </summary>
        void IImportable.Write() => Write(); // явно вызываем Write без параметров.
        void IImportable.Delete( JObject data ) => RefObject.ImportExport.CodeHelper.ImportDelete( this, data );
    }
}
