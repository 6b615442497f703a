/*
 * JSON-mapped summary of discussions: their count and the last one.
 */
using Newtonsoft.Json;

namespace Ragtime.RefObject
{
	public class DiscussionInfo
	{
		[JsonProperty("count")]
		public int Count;

		[JsonProperty("last")]
		public Discussion Last;
	}
}
