using Newtonsoft.Json;

namespace Ragtime.ViewModel
{
	/// <summary>
	/// State of a field whose values are chosen from a list, with the text of every value.
	/// </summary>
	public class DescriptedFieldState : FieldState
	{
		[JsonProperty("texts", NullValueHandling = NullValueHandling.Ignore)]
		public TextItem[] Texts { get; set; }
	}
}
