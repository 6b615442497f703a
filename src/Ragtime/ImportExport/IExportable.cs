/*
 * Exportable item with a key, a title and metadata; GetSlaves yields further exportables, so items
 * can nest.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.ImportExport
{
	public interface IExportable
	{
		String GetKey();

		String Title { get; }

		IMetadataObject Metadata { get; }

		void Validate();

		IEnumerable<IExportable> GetSlaves();
	}
}
