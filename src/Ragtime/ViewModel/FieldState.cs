using Newtonsoft.Json;

namespace Ragtime.ViewModel
{
	/// <summary>
	/// UI state of one field in a rule set, sent to the client with the form. A null flag is not
	/// set: it is left out of the JSON and the client keeps its own default.
	/// </summary>
	public class FieldState
	{
		[JsonProperty("readOnly", NullValueHandling = NullValueHandling.Ignore)]
		public bool? ReadOnly { get; set; }

		[JsonProperty("hidden", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Hidden { get; set; }

		/// <summary>
		/// An empty value is an error.
		/// </summary>
		[JsonProperty("required", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Required { get; set; }

		/// <summary>
		/// An empty value is an error once the object is no longer a draft
		/// (IRuleSet.TurnRecommendedIntoRequired).
		/// </summary>
		[JsonProperty("recommended", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Recommended { get; set; }

		[JsonProperty("disabled", NullValueHandling = NullValueHandling.Ignore)]
		public bool? Disabled { get; set; }
	}
}
