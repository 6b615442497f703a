/*
 * Builds generated source text in one StringBuilder shared by a root Template and every child made
 * from it, because the child constructors reuse the owner's Data. Write parses an interpolated
 * string into lines, indents text that starts a new line, and runs an embedded child template
 * where its placeholder sits. LINES, FOREACH, IF and DO return such deferred children. Bookmarks,
 * which are buffer lengths, let writers undo output, so a block that produces nothing also loses
 * its separator, blank lines or newline. Reading Text runs the template once, then swaps σ«key»
 * markers for symbol values after the registered processors have seen the keys.
 */
using Ragtime.Dev.Templating;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Field = Ragtime.Dev.Templating.Line.Field;

namespace Ragtime.Dev.Templating
{
    public class Template
    {
        /// <summary>
        /// Shared by every template in the tree: buffer, indent stack, symbols, processors,
        /// extensions and the once-only Ready flag.
        /// </summary>
        private Data _Data;
        /// <summary>
        /// Deferred body of a child template; null for templates made with the Language constructor
        /// or the one-argument owner constructor, so their base Run does nothing.
        /// </summary>
        private Action<Template> _Run;

        public Template(Language language)
        {_Data = new Data(); _Data.Language = language;}

        public Template(Template owner) : this(owner, null) { }

        /// <summary>
        /// The child writes into the owner's buffer, not a copy, so whatever run writes appears at
        /// the point where the child is run.
        /// </summary>
        public Template(Template owner, Action<Template> run)
        { _Data = owner._Data; _Run = run; }

        public Language Language => _Data.Language;

        public string Text
        {
            get
            {
                // Ready lives in the shared Data, so only the first read from any template of the
                // tree runs and replaces markers; later reads return the cached buffer without
                // running again.
                if (!_Data.Ready)
                {
                    Run();
                    // Must follow Run, since markers exist only after all content has been
                    // written.
                    ReplaceSymbols();
                    _Data.Ready = true;
                }
                return _Data.Text.ToString();
            }
        }

        public byte[] Bytes => Text.AsUtf8();

        public virtual void Run()
        {
            _Run?.Invoke(this);
        }

        public void BlankLine(int count = 1)
        { for (int i = 0; i < count; i++) WriteNl(); }

        public void PushIndent(int n = 2)
        {
            // The new level is absolute: the current top's width plus n, e.g. 2 on top of 4 gives
            // 6 spaces.
            var tab = _Data.Indents.Peek().Length + n;
            _Data.Indents.Push(new string(' ', tab));
        }

        /// <summary>
        /// The bottom empty indent is kept so Peek always succeeds; popping it throws instead.
        /// </summary>
        public void PopIndent()
        { OperationError.ThrowIf(_Data.Indents.Count == 1, "A66BC85F222C", "Bad PopIndent"); _Data.Indents.Pop(); }

        public void Write(FormattableString value)
        {
            if (value == null)
                return;
            var lines = new Parser(value).Parse();
            // The bookmark marks the end of the last line that wrote something, before its
            // newline; restoring it at the end drops that trailing newline, so Write never ends a
            // line itself. A line whose WriteLine returns false, such as an empty embedded
            // template, gets no newline, so lines "a", {empty}, "b" give "a\nb".
            var bookmark = GetBookmark();
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                var nl = WriteLine(line);
                if (nl)
                {
                    bookmark = GetBookmark();
                    WriteNl();
                }
            }
            GotoBookmark(bookmark);
        }

        public void WriteLine(FormattableString value)
        {
            if (value == null)
                return;
            // Write leaves no trailing newline, so exactly one is added here.
            Write(value);
            WriteNl();
        }

        /// <summary>
        /// Plain text (no placeholders) is written like a template without fields; interpolated
        /// strings still take the FormattableString overloads.
        /// </summary>
        [OverloadResolutionPriority(-1)]
        public void Write(string value) => Write(AsTemplate(value));

        [OverloadResolutionPriority(-1)]
        public void WriteLine(string value) => WriteLine(AsTemplate(value));

        [OverloadResolutionPriority(-1)]
        public Scope WriteBlock(string head, string open = " {", string close = "}") => WriteBlock(AsTemplate(head), open, close);

        /// <summary>
        /// Braces are doubled so string.Format later keeps them as literal text rather than
        /// placeholders, e.g. "a{b}" becomes "a{{b}}".
        /// </summary>
        private static FormattableString AsTemplate(string value)
            => value == null ? null : FormattableStringFactory.Create(value.Replace("{", "{{").Replace("}", "}}"));

        public void WriteLines<T>(IEnumerable<T> items, Func<T, FormattableString> template, string separator = null, int blankLines = 0, bool finalNl = true)
        {
            Func<T, int, FormattableString> indexedTemplate = null;
            if (template != null)
                indexedTemplate = (T s, int i) => template(s);
            WriteLines(items, indexedTemplate, separator, blankLines, finalNl);
        }

        /// <summary>
        /// The index passed to template counts every item, including those whose template returns
        /// null and are skipped.
        /// </summary>
        public void WriteLines<T>(IEnumerable<T> items, Func<T, int, FormattableString> template, string separator = null, int blankLines = 0, bool finalNl = true)
        {
            if (items == null || !items.Any()
                || template == null)
                return;
            // written becomes true once something has been written; it selects leading blank lines
            // for the first item and the separator plus newline for later ones.
            var written = false;
            int i = 0;
            foreach (var item in items)
            {
                var value = template(item, i);
                if (value != null)
                {
                    if (!written)
                        BlankLine(blankLines);
                    else
                    {
                        if (separator != null)
                            WriteText(separator);
                        WriteNl();
                    }
                    Write(value);
                    written = true;
                }
                i++;
            }
            if (finalNl && written)
                WriteNl();
        }

        public void WriteEach<T>(IEnumerable<T> items, Action<T> action, string separator = null, int blankLines = 0, bool finalNl = true)
        {
            Action<T, int> indexedAction = null;
            if (action != null)
                indexedAction = (T item, int i) => action(item);
            WriteEach(items, indexedAction, separator, blankLines, finalNl);
        }

        public void WriteEach<T>(IEnumerable<T> items, Action<T, int> action, string separator = null, int blankLines = 0, bool finalNl = true)
        {
            if (items == null || !items.Any()
                || action == null)
                return;
            var written = false;
            int i = 0;
            foreach (var item in items)
            {
                // The bookmark precedes the blank lines or separator, so when the action writes
                // nothing all of it is rolled back; with separator "," and items a, b, c where b
                // writes nothing, the result is "A,\nC".
                var bookmark = GetBookmark();
                if (!written)
                    BlankLine(blankLines);
                else
                {
                    if (separator != null)
                        WriteText(separator);
                    WriteNl();
                }
                // Measured after the separator so only the action's own output counts as written.
                int length = _Data.Text.Length;
                 action(item, i);
                bool nothing = _Data.Text.Length == length;
                if (nothing)
                    GotoBookmark(bookmark);
                else
                    written = true;
                i++;
            }
            if (finalNl && written)
                WriteNl();
        }

        /// <summary>
        /// Joins on the current line with no newlines; null values are skipped without a separator.
        /// </summary>
        public void WriteItems<T>(IEnumerable<T> items, Func<T, FormattableString> template, string separator = ", ")
        {
            bool written = false;
            foreach (var item in items)
            {
                var value = template(item);
                if (value == null)
                    continue;
                if (written)
                    WriteText(separator);
                written = true;
                Write(value);
            }
        }

        public Scope WriteScope(bool condition, Action begin, Action end, bool indent = true)
        {
            // When condition is false, begin is not called and the Scope gets no action, so
            // neither indent nor end applies.
            return condition ? WriteScope(begin, end, indent) : new Scope(null);
        }

        /// <summary>
        /// begin runs at once and the indent is pushed; the returned Scope pops the indent before
        /// calling end, so the closing text sits at the outer level.
        /// </summary>
        public Scope WriteScope(Action begin, Action end, bool indent = true)
        {
            begin();
            if (indent)
                PushIndent();
            return new Scope(() =>
            {
                if (indent)
                    PopIndent();
                end();
            });
        }

        /// <summary>
        /// Writes head and the opening text, indents the body, and writes close on its own line
        /// when the Scope is disposed.
        /// </summary>
        public Scope WriteBlock(FormattableString head, string open = " {", string close = "}")
        {
            return WriteScope(
                () => { Write(head); WriteLine($" {open}"); },
                () => WriteLine($"{close}"));
        }

        public void RBrace()
        {
            // In an interpolated string }} is a single literal brace.
            WriteLine($"}}");
        }

        /// <summary>
        /// Nothing is written until the returned child runs inside a Write placeholder; finalNl is
        /// false because Write handles the embedding line's newline.
        /// </summary>
        public Template LINES<T>(IEnumerable<T> items, Func<T, FormattableString> template, 
            string separator = null, int blankLines = 0)
        {
            return new Template(this, t => t.WriteLines(items, template, separator, blankLines, finalNl: false));
        }

        public Template LINES<T>(IEnumerable<T> items, Func<T, int, FormattableString> template,
            string separator = null, int blankLines = 0)
        {
            return new Template(this, t => t.WriteLines(items, template, separator, blankLines, finalNl: false));
        }

        /// <summary>
        /// Unlike LINES, this evaluates now and returns plain text, formatting each
        /// FormattableString with ToString.
        /// </summary>
        public string ITEMS<T>(IEnumerable<T> items, Func<T, FormattableString> template,
            string separator = ", ")
        {
            return Utils.Join(items.Select(t => template(t).ToString()), separator);
        }

        public Template FOREACH<T>(IEnumerable<T> items, Action<T> action,
            string separator = null, int blankLines = 0)
        {
            return new Template(this, t => t.WriteEach(items, action, separator, blankLines, finalNl: false));
        }

        public Template FOREACH<T>(IEnumerable<T> items, Action<T, int> action,
         string separator = null, int blankLines = 0)
        {
            return new Template(this, t => t.WriteEach(items, action, separator, blankLines, finalNl: false));
        }

        public Template IF(bool condition, Func<FormattableString> @true,
            Func<FormattableString> @false = null)
        {
            // condition is captured now and the branch chosen when the child runs; a missing
            // branch writes nothing, which drops a line holding only this placeholder.
            return new Template(this, t =>
            {
                if (condition)
                {
                    if (@true != null)
                        t.Write(@true());
                }
                else
                {
                    if (@false != null)
                        t.Write(@false());
                }
            });
        }

        public Template DO(Action action)
        {
            // The action ignores the child and writes through whatever it captured.
            return new Template(this, t => { action?.Invoke(); });
        }

        public Template DO<P1>(Action<P1> action, P1 p1)
        {
            // p1 is captured when DO is called and passed when the child runs.
            return new Template(this, t => action(p1));
        }

        /// <summary>
        /// The lazy match ends a key at the first », so keys must not contain ».
        /// </summary>
        static Regex ReSymbol = new Regex("σ«(.+?)»", RegexOptions.Compiled);

        public string Symbol(Symbol value)
        {
            // Registers the symbol under its key, replacing an earlier one with the same key, and
            // returns a marker that ReplaceSymbols later swaps for the symbol's Value.
            var key = value.Key;
            _Data.Symbols[key] = value;
            return "σ«" + key + "»";
        }

        public IReadOnlyDictionary<string, Symbol> Symbols => _Data.Symbols;
        public void AddSymbolProcessor(string key, SymbolProcessor value)
        { _Data.SymbolProcessors[key] = value; }

        protected T Field<T>(string name, Func<T> create)
        {
            // Creates one extension object per name in the shared Data, so all templates of a tree
            // get the same instance; the cast fails if T differs from the type first stored.
            if (_Data.Extensions == null)
                _Data.Extensions = new Dictionary<string, object>();
            object value;
            if (!_Data.Extensions.TryGetValue(name, out value))
            {
                value = create();
                _Data.Extensions[name] = value;
            }
            return (T)value;
        }

        private void WriteNl()
        {
            _Data.Text.AppendLine();
        }

        private void WriteText(string text)
        {
            // Indent is added only at the start of a line: an empty buffer gets none, and a buffer
            // ending in a newline gets the current top. Text written mid-line is therefore not
            // indented again.
            if (_Data.Text.Length > 0
                && _Data.Text.ToString(_Data.Text.Length - 1, 1) == "\n")
                _Data.Text.Append(_Data.Indents.Peek());
            _Data.Text.Append(text);
        }

        private int GetBookmark()
        {
            return _Data.Text.Length;
        }
        private void GotoBookmark(int value)
        { _Data.Text.Remove(value, _Data.Text.Length - value); }

        private bool WriteLine(Line line)
        {
            // A template placeholder alone on a line, with only spaces or tabs around it, is
            // written as a block indented by field.Pos; other lines are formatted with
            // string.Format.
            if (line.Fields.Count == 1 && line.Fields[0].Value is Template
                && line.Text.All(b => (b == ' ' || b == '\t')))
                return WriteTemplate(line.Fields[0]);
            else if (line.Fields.Count == 0)
            {
                // A null text writes nothing and reports no newline.
                if (line.Text == null)
                    return false;
                WriteText(string.Format(line.Format));
                return true;
            }
            else
            {
                // Template fields in a mixed line run here and write into the buffer before this
                // line's formatted text is appended; their placeholder becomes empty.
                var args = line.Fields.Select(field => ExpandField(field)).ToArray();
                WriteText(string.Format(line.Format, args));
                return true;
            }
        }

        private bool WriteTemplate(Field field)
        {
            var t = field.Value as Template;
            if (t == null)
                return false;
            int bookmark = GetBookmark();
            PushIndent(field.Pos);
            // PopIndent sits in finally so the indent stack stays balanced even when the child
            // throws.
            try
            {
                int length = _Data.Text.Length;
                t.Run();
                // An empty child leaves nothing behind, and false tells Write to skip this line's
                // newline.
                if (length == _Data.Text.Length)
                {
                    GotoBookmark(bookmark);
                    return false;
                }
                return true;
            }
            finally
            { PopIndent(); }
        }

        private string ExpandField(Field field)
        {
            if (field.Value is Template)
            {
                (field.Value as Template).Run();
                return null;
            }
            else if (field.Value is Symbol)
                return Symbol(field.Value as Symbol);
            else if (field.Function != null)
                return field.Function(field.Value, _Data.Language);
            else if (field.Value == null)
                return "";
            else
                return field.Value.ToString();
        }

        protected virtual string ExtendSymbol(Templating.Symbol value)
        {
            return null;
        }

        private void ReplaceSymbols()
        {
            var text = _Data.Text.ToString();
            MatchCollection matches = ReSymbol.Matches(text);
            var keys = new HashSet<string>();
            foreach (Match match in matches)
                keys.Add(match.Groups[1].Value);
            // Processors receive every distinct key in the text before any symbol value is read.
            foreach (var processor in _Data.SymbolProcessors.Values)
                processor(keys);
            var sb = new StringBuilder();
            var start = 0;
            foreach (Match match in matches)
            {
                var key = match.Groups[1].Value;
                // Every marker's key must be registered, otherwise the dictionary indexer throws.
                var symbol = Symbols[key];
                sb.Append(text.Substring(start, match.Index - start));
                sb.Append(symbol.Value);
                start = match.Index + match.Length;
            }
            sb.Append(text.Substring(start, text.Length - start));
            _Data.Text = sb;
        }

        class Data
        {
            public Dictionary<string, object> Extensions;
            public Language Language = Language.None;
            public StringBuilder Text = new StringBuilder();
            /// <summary>
            /// Starts with an empty indent so Peek always has a level.
            /// </summary>
            public Stack<string> Indents = new Stack<string>(new[] { "" });
            public bool Ready = false;
            public Dictionary<string, Symbol> Symbols = new Dictionary<string, Symbol>();
            public Dictionary<string, SymbolProcessor> SymbolProcessors 
                = new Dictionary<string, SymbolProcessor>();
        }
    }
}
