using System;
using Newtonsoft.Json;

namespace Ragtime.ViewModel
{
	/// <summary>
	/// One choice of a field with a fixed set of values: the value and the text shown for it.
	/// </summary>
	public class TextItem
	{
		[JsonProperty("value")]
		public Object Value { get; set; }

		[JsonProperty("text")]
		public String Text { get; set; }

		[JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
		public String Description { get; set; }
	}
}
