using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ragtime
{
	/// <summary>
	/// Builds an SQL script piece by piece. Add puts a space between pieces that would otherwise
	/// run together; Item/Items collect list entries that AddList writes joined by a separator.
	/// </summary>
	public class ScriptBuilder
	{
		private readonly StringBuilder _Text = new StringBuilder();
		private readonly List<string> _Items = new List<string>();

		public string Result => _Text.ToString();

		public override string ToString() => Result;

		public ScriptBuilder Add(string value)
		{
			if (string.IsNullOrEmpty(value))
				return this;
			// "INSERT INTO x" followed by "SELECT ..." must not become "xSELECT".
			if (_Text.Length > 0 && !char.IsWhiteSpace(_Text[_Text.Length - 1]) && !char.IsWhiteSpace(value[0]))
				_Text.Append(' ');
			_Text.Append(value);
			return this;
		}

		public ScriptBuilder NewLine() => NewLines(1);

		public ScriptBuilder NewLines(int count)
		{
			for (var i = 0; i < count; i++)
				_Text.AppendLine();
			return this;
		}

		/// <summary>Adds one entry to the pending list.</summary>
		public ScriptBuilder Item(string value)
		{
			_Items.Add(value);
			return this;
		}

		/// <summary>Adds an entry to the pending list for each of items.</summary>
		public ScriptBuilder Items<T>(IEnumerable<T> items, Func<T, string> selector)
		{
			foreach (var item in items)
				_Items.Add(selector(item));
			return this;
		}

		/// <summary>Writes the pending entries joined by separator and empties the list.</summary>
		public ScriptBuilder AddList(string separator)
		{
			var list = string.Join(separator, _Items);
			_Items.Clear();
			return Add(list);
		}

		public ScriptBuilder AddList<T>(string separator, IEnumerable<T> items, Func<T, string> selector)
			=> Items(items, selector).AddList(separator);
	}
}
