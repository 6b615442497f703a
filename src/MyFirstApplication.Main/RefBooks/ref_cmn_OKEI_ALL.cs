/*
 * Tracks which lazily loaded members have been loaded and exposes the record to the framework's
 * export and import. Both interfaces use the same key, the metadata full name plus Ref, and pass
 * validation, preparation and deletion on to the shared import/export helpers.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;

namespace RefBooks
{
	partial class ref_cmn_OKEI:  IExportable, IImportable
	{

		/// <summary>
		/// Flags read and written by GetHasValue and SetHasValue through the mask 1 &lt;&lt; flag:
		/// flag 0 is Log and flag 1 is Slaves. A cleared Slaves bit makes the next read of Slaves
		/// load the list from storage.
		/// </summary>
		BitVector32 ΞHasValue = new BitVector32();

		Ragtime.Metadata.IMetadataObject IExportable.Metadata { get => Metadata; }
		/// <summary>
		/// For example, Ref 3f…01 gives "&lt;metadata full name&gt;[3f…01]", and the import key
		/// below is built the same way.
		/// </summary>
		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IExportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		/// <summary>
		/// Reading Slaves loads the list first if bit 1 is not yet set.
		/// </summary>
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();
		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string IImportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		bool IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		/// <summary>
		/// Import saves through the full Write pipeline, not the bare Store.
		/// </summary>
		void IImportable.Write() => Write();
		void IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
	}
}
