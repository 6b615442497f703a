/*
 * Collects distinct lowercase words from text, splitting at every character that is not a letter
 * or digit, and joins the collected set with spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ragtime.RefObject
{
    public class FullTextBuilder
    {
        public const int MaxWordLength = 254;
        public const int MinWordLength = 1;

        public HashSet<string> Words = new HashSet<string>();

        public FullTextBuilder AddPresentation(Guid typeId, object value)
        {
            return Add(Ragtime.Presentation.Service.Get(typeId, value, null), false);
        }

        public FullTextBuilder Add(string value, bool exact = false)
        {
            if (value == null)
                return this;

            var addWord = delegate (StringBuilder w)
            {
                if (w == null)
                    return;
                // Words longer than 254 characters are cut to 254, and null or empty builders are
                // skipped, so consecutive separators add nothing.
                if (w.Length > MaxWordLength)
                    w.Length = MaxWordLength;
                if (w.Length < MinWordLength)
                    return;
                var s = w.ToString();
                if (s != null)
                    Words.Add(s.ToLower());
            };

            // Example: "Foo-Bar 12" yields foo, bar and 12; the addWord call after the loop
            // flushes the final word, which has no trailing separator.
            StringBuilder word = null;
            foreach (var c in value)
            {
                if (char.IsLetterOrDigit(c))
                {
                    if (word == null)
                        word = new StringBuilder();
                    word.Append(c);
                }
                else
                {
                    addWord(word);
                    word = null;
                }
            }
            addWord(word);

            // With exact, the whole trimmed input is also added as a single word, so "Foo-Bar"
            // gives "foo-bar" besides foo and bar.
            if (exact)
                addWord(new StringBuilder(value.Trim()));

            return this;
        }

        public string Build()
        {
            return Words.Join(" ");
        }
    }
}
