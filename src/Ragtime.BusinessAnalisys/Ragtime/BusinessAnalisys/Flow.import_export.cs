/*
 * Lets the import/export layer treat a Flow as an item. Export and import keys share one format,
 * the type's full name with Ref in brackets, so an exported record can be matched on import.
 * Importing writes through Write, which runs Complete, Calculate, Validate and Store.
 */
using System.Linq;
using System.Collections.Generic;
using Ragtime;
using Ragtime.RefObject;
using Ragtime.ImportExport;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
	public partial class Flow : IExportable, IImportable
	{
# region export

		global::Ragtime.Metadata.IMetadataObject IExportable.Metadata => Metadata;

		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IExportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";

		void IExportable.Validate() => RefObject.ImportExport.CodeHelper.ExportValidate(this);

		/// <summary>
		/// Reading Slaves loads them on first access. Each slave must implement IExportable, or the
		/// cast throws during enumeration.
		/// </summary>
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();

# endregion export
# region import

		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IImportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";

		bool IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

		void IImportable.Write() => Write();

		void IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

# endregion import
	}
}
