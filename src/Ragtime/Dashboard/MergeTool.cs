using System.Collections.Generic;

namespace Ragtime.Dashboard
{
	/// <summary>
	/// Picks the start screen from several settings added from the most specific to the most
	/// general (the user's own, each role's, the application's): the first one that is set wins.
	/// </summary>
	public class MergeTool
	{
		private readonly List<string> _Sources = new List<string>();

		/// <summary>
		/// Empty and blank values count as not set and are skipped.
		/// </summary>
		public void Add(string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
				_Sources.Add(value.Trim());
		}

		/// <summary>
		/// The start screen address, or null when no source sets one.
		/// </summary>
		public string Run()
		{
			return _Sources.Count > 0 ? _Sources[0] : null;
		}
	}
}
