/*
 * Holds generated JSON data and the files it was built from, with their write times; Json.NET's
 * ShouldSerialize convention omits null or empty members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ragtime.Dev
{
	public class DataContainer
	{
		public JObject Data { get; set; }

		public FileReference[] Dependencies { get; set; }

		public bool ShouldSerializeData() => Data?.Count > 0;

		public bool ShouldSerializeDependencies() => Dependencies?.Length > 0;

		public class FileReference
		{
			public string Path { get; set; }
			public long Ticks { get; set; }

			/// <summary>
			/// Any difference from the stored time, earlier or later, counts as a change.
			/// </summary>
			public bool HasChanged => !(new System.IO.FileInfo(Path).LastWriteTime.ToFileTimeUtc() == Ticks);

		}
	}
}
