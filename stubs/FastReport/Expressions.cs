// Stand-in for FastReport (see Report.cs): the expressions of texts and hyperlinks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using FastReport.Data;
using FastReport.Utils;

namespace FastReport
{
	/// <summary>
	/// Evaluates what report texts hold in [brackets] and what hyperlinks hold: string and number
	/// literals joined by +, data columns ("Source.Column.Member"), parameters, band members
	/// ("Data1.DataSource.CurrentRowNo"), "Report.ReportInfo.Name", ToString() and calls of
	/// registered functions with such arguments.
	/// </summary>
	internal static class Expressions
	{
		/// <summary>
		/// Replaces each [expression] of the text by its value.
		/// </summary>
		public static string Fill(Report report, string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text ?? "";
			var result = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				var open = text.IndexOf('[', i);
				if (open < 0) { result.Append(text, i, text.Length - i); break; }
				result.Append(text, i, open - i);
				int depth = 0, close = -1;
				for (int j = open; j < text.Length; j++)
				{
					if (text[j] == '[') depth++;
					else if (text[j] == ']' && --depth == 0) { close = j; break; }
				}
				if (close < 0) { result.Append(text, open, text.Length - open); break; }
				result.Append(Format(Evaluate(report, text.Substring(open + 1, close - open - 1))));
				i = close + 1;
			}
			return result.ToString();
		}

		public static string Format(object value)
		{
			switch (value)
			{
				case null: return "";
				case DateTime d: return d.TimeOfDay == TimeSpan.Zero ? d.ToString("d", CultureInfo.CurrentCulture) : d.ToString("g", CultureInfo.CurrentCulture);
				case IFormattable f: return f.ToString(null, CultureInfo.CurrentCulture);
				default: return value.ToString();
			}
		}

		public static object Evaluate(Report report, string expression)
		{
			if (string.IsNullOrWhiteSpace(expression)) return null;
			var parser = new Parser(report, expression);
			var result = parser.ParseSum();
			parser.SkipSpaces();
			if (!parser.AtEnd) throw new FormatException("Не разобрано выражение отчета: " + expression);
			return result;
		}

		/// <summary>
		/// A public property or field of the object, or an item of a dictionary; null if none.
		/// </summary>
		public static object GetMember(object value, string name)
		{
			if (value == null) return null;
			if (value is IDictionary dictionary) return dictionary.Contains(name) ? dictionary[name] : null;
			var property = TypeDescriptor.GetProperties(value).Find(name, true);
			if (property != null) return property.GetValue(value);
			var field = value.GetType().GetField(name);
			return field?.GetValue(value);
		}

		class Parser
		{
			readonly Report _Report;
			readonly string _Text;
			int _Position;

			public Parser(Report report, string text)
			{
				_Report = report;
				_Text = text;
			}

			public bool AtEnd => _Position >= _Text.Length;

			public void SkipSpaces()
			{
				while (!AtEnd && char.IsWhiteSpace(_Text[_Position])) _Position++;
			}

			bool Take(char c)
			{
				SkipSpaces();
				if (!AtEnd && _Text[_Position] == c) { _Position++; return true; }
				return false;
			}

			public object ParseSum()
			{
				var result = ParseTerm();
				// Only + joins terms here. FastReport compiles bracketed expressions as C# code,
				// so operators such as - or * work there. Here they stop the parse, and Evaluate
				// throws FormatException because text remains.
				while (Take('+'))
					result = Add(result, ParseTerm());
				return result;
			}

			static object Add(object a, object b)
			{
				if (IsNumber(a) && IsNumber(b))
					return Convert.ToDecimal(a, CultureInfo.InvariantCulture) + Convert.ToDecimal(b, CultureInfo.InvariantCulture);
				return Format(a) + Format(b);
			}

			static bool IsNumber(object value) => value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float;

			object ParseTerm()
			{
				SkipSpaces();
				if (AtEnd) throw new FormatException("Неполное выражение отчета: " + _Text);
				var c = _Text[_Position];
				object result;
				if (c == '"') result = ParseString();
				else if (char.IsDigit(c)) result = ParseNumber();
				else if (c == '(')
				{
					_Position++;
					result = ParseSum();
					if (!Take(')')) throw new FormatException("Нет ')' в выражении отчета: " + _Text);
				}
				else if (c == '[')
				{
					_Position++;
					result = ParseSum();
					if (!Take(']')) throw new FormatException("Нет ']' в выражении отчета: " + _Text);
				}
				else result = ParsePath();

				// Members and ToString() after a value, e.g. (…).ToString().
				while (Take('.'))
				{
					var name = ParseName();
					if (Take('('))
					{
						// A method with arguments after a dot throws here, while compiled C#
						// accepts it. A method that is missing or returns nothing gives null.
						if (!Take(')')) throw new FormatException("Метод с аргументами в выражении отчета: " + _Text);
						result = name == "ToString" ? Format(result) : result?.GetType().GetMethod(name, Type.EmptyTypes)?.Invoke(result, null);
					}
					else
						result = GetMember(result, name);
				}
				return result;
			}

			string ParseString()
			{
				var result = new StringBuilder();
				_Position++;
				while (!AtEnd && _Text[_Position] != '"')
				{
					var c = _Text[_Position++];
					if (c == '\\' && !AtEnd)
					{
						var e = _Text[_Position++];
						result.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e);
					}
					else result.Append(c);
				}
				_Position++;
				return result.ToString();
			}

			object ParseNumber()
			{
				int start = _Position;
				while (!AtEnd && (char.IsDigit(_Text[_Position]) || _Text[_Position] == '.')) _Position++;
				var text = _Text.Substring(start, _Position - start);
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
				return decimal.Parse(text, CultureInfo.InvariantCulture);
			}

			string ParseName()
			{
				SkipSpaces();
				int start = _Position;
				while (!AtEnd && (char.IsLetterOrDigit(_Text[_Position]) || _Text[_Position] == '_')) _Position++;
				if (start == _Position) throw new FormatException("Ожидалось имя в выражении отчета: " + _Text);
				return _Text.Substring(start, _Position - start);
			}

			object ParsePath()
			{
				var name = ParseName();
				if (Take('('))
				{
					var arguments = new List<object>();
					if (!Take(')'))
					{
						do arguments.Add(ParseSum()); while (Take(','));
						if (!Take(')')) throw new FormatException("Нет ')' в выражении отчета: " + _Text);
					}
					return Call(name, arguments);
				}

				switch (name)
				{
					case "true": return true;
					case "false": return false;
					case "null": return null;
					case "Report": return _Report;
				}

				var band = _Report.FindBand(name);
				if (band != null) return band;

				var source = _Report.Dictionary.FindDataSource(name);
				if (source != null)
				{
					// Source.Column: the column of the current row; a nested source gives its row.
					if (Take('.'))
					{
						var column = ParseName();
						if (column == "CurrentRowNo") return source.CurrentRowNo;
						var nested = source.Columns.FindByName(column) as DataSourceBase;
						if (nested != null) return nested.CurrentRow;
						return GetMember(source.CurrentRow, source.Columns.FindByName(column)?.PropName is string p && p.Length > 0 ? p : column);
					}
					return source.CurrentRow;
				}

				var parameter = _Report.Dictionary.Parameters.FindByName(name);
				if (parameter != null) return parameter.Value;

				// A name that is no band, data source or parameter gives null in this stub. In
				// FastReport's compiled C# such a name would fail to compile.
				return null;
			}

			static object Call(string name, List<object> arguments)
			{
				var method = RegisteredObjects.FindFunction(name);
				if (method == null) throw new FormatException("Неизвестная функция отчета: " + name);
				var parameters = method.GetParameters();
				var values = new object[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					var value = i < arguments.Count ? arguments[i] : parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
					var type = parameters[i].ParameterType;
					if (value != null && !type.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(type) ?? type))
						value = Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
					values[i] = value;
				}
				return method.Invoke(null, values);
			}
		}
	}
}
