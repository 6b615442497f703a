/*
 * Importable item with a key and a title; Prepare and Delete take a Json.NET JObject, and Prepare
 * returns a bool.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Ragtime.ImportExport
{
	public interface IImportable
	{
		String GetKey();
		String Title { get; }

		bool Prepare(JObject data);
		void Write();
		void Delete(JObject data);
	}
}
