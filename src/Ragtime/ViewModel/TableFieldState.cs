using Newtonsoft.Json;

namespace Ragtime.ViewModel
{
	/// <summary>
	/// State of a table part: its own flags and the rule set of its columns.
	/// </summary>
	public class TableFieldState<TRuleSet> : FieldState
		where TRuleSet : IRuleSet
	{
		public TableFieldState(TRuleSet columns)
		{
			Columns = columns;
		}

		[JsonProperty("columns")]
		public TRuleSet Columns { get; }
	}
}
