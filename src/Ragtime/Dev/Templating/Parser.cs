using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis.CSharp;
using Newtonsoft.Json;

namespace Ragtime.Dev.Templating
{
    /// <summary>
    /// One line of a template: Text is its literal text without the placeholders, Format the
    /// composite format with {0}, {1}... standing for Fields.
    /// </summary>
    public class Line
    {
        public string Text;
        public string Format;
        public readonly List<Field> Fields = new List<Field>();

        /// <summary>
        /// One placeholder of a template line. Pos is its column in the line, so a template standing
        /// alone on a line is indented under it.
        /// </summary>
        public class Field
        {
            public object Value;
            public int Pos;
            /// <summary>Turns the value into text for the target language; null means ToString().</summary>
            public Func<object, Language, string> Function;
        }
    }

    /// <summary>
    /// Splits an interpolated template into lines. The first and the last line are dropped when
    /// blank and the common indentation is removed, so a verbatim template may be indented like
    /// the code around it. A placeholder in backquotes (`{x}`) is written as a literal of the
    /// target language: a quoted string, true/false, a number, null.
    /// </summary>
    public class Parser
    {
        private readonly FormattableString _Value;

        public Parser(FormattableString value)
        { _Value = value; }

        class Part
        {
            public string Text;
            public int Index = -1;
            public string Alignment;
            public string FormatSpec;
            public bool Quoted;
            public bool IsField => Index >= 0;
        }

        public List<Line> Parse()
        {
            var args = _Value.GetArguments();
            var lines = Split(_Value.Format);
            foreach (var line in lines)
                MarkQuoted(line);
            // Blank first and last lines come from verbatim templates opened and closed on their
            // own lines.
            if (lines.Count > 1 && IsBlank(lines[0]))
                lines.RemoveAt(0);
            if (lines.Count > 1 && IsBlank(lines[lines.Count - 1]))
                lines.RemoveAt(lines.Count - 1);
            var indent = lines.Where(b => !IsBlank(b)).Select(LeadingSpaces).DefaultIfEmpty(0).Min();
            var result = new List<Line>();
            foreach (var parts in lines)
            {
                if (IsBlank(parts))
                {
                    result.Add(new Line { Text = "", Format = "" });
                    continue;
                }
                if (indent > 0)
                    parts[0].Text = parts[0].Text.Substring(indent);
                result.Add(Build(parts, args));
            }
            return result;
        }

        private static Line Build(List<Part> parts, object[] args)
        {
            var line = new Line();
            var text = new StringBuilder();
            var format = new StringBuilder();
            foreach (var part in parts)
            {
                if (!part.IsField)
                {
                    text.Append(part.Text);
                    format.Append(part.Text.Replace("{", "{{").Replace("}", "}}"));
                    continue;
                }
                var field = new Line.Field { Value = args[part.Index], Pos = text.Length };
                if (part.Quoted)
                    field.Function = (value, language) => Literal(value, language);
                else if (part.FormatSpec != null)
                {
                    var spec = part.FormatSpec;
                    field.Function = (value, language) => value is IFormattable f ? f.ToString(spec, CultureInfo.InvariantCulture) : value?.ToString() ?? "";
                }
                format.Append('{').Append(line.Fields.Count);
                if (part.Alignment != null)
                    format.Append(',').Append(part.Alignment);
                format.Append('}');
                line.Fields.Add(field);
            }
            line.Text = text.ToString();
            line.Format = format.ToString();
            return line;
        }

        /// <summary>
        /// Writes a value as a literal of the language: strings and Guids quoted, enums by name in
        /// C#, numbers invariant.
        /// </summary>
        public static string Literal(object value, Language language)
        {
            var ts = language == Language.TS;
            switch (value)
            {
                case null:
                    return "null";
                case string s:
                    return ts ? JsonConvert.ToString(s) : SymbolDisplay.FormatLiteral(s, true);
                case char c:
                    return ts ? JsonConvert.ToString(c.ToString()) : SymbolDisplay.FormatLiteral(c, true);
                case bool b:
                    return b ? "true" : "false";
                case Guid g:
                    return ts ? JsonConvert.ToString(g.ToString()) : $"new global::System.Guid(\"{g}\")";
                case System.Enum e:
                    if (ts || !System.Enum.IsDefined(e.GetType(), e))
                        return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    return "global::" + e.GetType().FullName.Replace('+', '.') + "." + e;
                case DateTime d:
                    return Literal(d.ToString("o", CultureInfo.InvariantCulture), language);
                case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
                    return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Literal(value.ToString(), language);
            }
        }

        /// <summary>A field standing between two backquotes loses them and is written as a literal.</summary>
        private static void MarkQuoted(List<Part> parts)
        {
            for (var i = 1; i < parts.Count - 1; i++)
            {
                var part = parts[i];
                var before = parts[i - 1];
                var after = parts[i + 1];
                if (!part.IsField || before.IsField || after.IsField)
                    continue;
                if (before.Text.EndsWith("`") && after.Text.StartsWith("`"))
                {
                    before.Text = before.Text.Substring(0, before.Text.Length - 1);
                    after.Text = after.Text.Substring(1);
                    part.Quoted = true;
                }
            }
        }

        private static bool IsBlank(List<Part> parts) => parts.All(b => !b.IsField && b.Text.All(char.IsWhiteSpace));

        private static int LeadingSpaces(List<Part> parts)
        {
            var text = parts[0].IsField ? "" : parts[0].Text;
            var n = 0;
            while (n < text.Length && (text[n] == ' ' || text[n] == '\t'))
                n++;
            return n;
        }

        /// <summary>
        /// Splits a composite format into lines of literal parts and fields; every line starts and
        /// ends with a literal part (maybe empty).
        /// </summary>
        private static List<List<Part>> Split(string format)
        {
            var lines = new List<List<Part>>();
            var line = new List<Part>();
            var text = new StringBuilder();
            void Flush() { line.Add(new Part { Text = text.ToString() }); text.Clear(); }
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c == '{' && i + 1 < format.Length && format[i + 1] == '{')
                { text.Append('{'); i++; }
                else if (c == '}' && i + 1 < format.Length && format[i + 1] == '}')
                { text.Append('}'); i++; }
                else if (c == '{')
                {
                    var end = format.IndexOf('}', i);
                    if (end < 0)
                        throw new FormatException("Unclosed placeholder in template: " + format);
                    var spec = format.Substring(i + 1, end - i - 1);
                    string formatSpec = null, alignment = null;
                    var colon = spec.IndexOf(':');
                    if (colon >= 0)
                    { formatSpec = spec.Substring(colon + 1); spec = spec.Substring(0, colon); }
                    var comma = spec.IndexOf(',');
                    if (comma >= 0)
                    { alignment = spec.Substring(comma + 1).Trim(); spec = spec.Substring(0, comma); }
                    Flush();
                    line.Add(new Part { Index = int.Parse(spec.Trim(), CultureInfo.InvariantCulture), Alignment = alignment, FormatSpec = formatSpec });
                    i = end;
                }
                else if (c == '\r' && i + 1 < format.Length && format[i + 1] == '\n')
                    continue;
                else if (c == '\n')
                {
                    Flush();
                    lines.Add(line);
                    line = new List<Part>();
                }
                else
                    text.Append(c);
            }
            Flush();
            lines.Add(line);
            return lines;
        }
    }
}
