using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ragtime.Reports.Excel.Report
{
	/// <summary>
	/// Какие итоги выводить в сводной таблице: полные и частичные, по колонкам и по строкам.
	/// Переопределения по имени поля группировки сильнее общего флага.
	/// </summary>
	public class SummarySettings
	{
		[JsonProperty("showFullTotalsColumn")] public bool ShowFullTotalsColumn;
		[JsonProperty("showPartialTotalsColumn")] public bool ShowPartialTotalsColumn;
		[JsonProperty("showFullTotalsRow")] public bool ShowFullTotalsRow;
		[JsonProperty("showPartialTotalsRow")] public bool ShowPartialTotalsRow;
		[JsonProperty("partialTotalsColumnOverrides")] public Dictionary<string, bool> PartialTotalsColumnOverrides = new Dictionary<string, bool>();
		[JsonProperty("partialTotalsRowOverrides")] public Dictionary<string, bool> PartialTotalsRowOverrides = new Dictionary<string, bool>();
	}
}
