// Stand-in for the Microsoft.Language.Xml package (not served by any registry here):
// the span of text a syntax node covers.
using System;

namespace Microsoft.Language.Xml
{
	public readonly struct TextSpan : IEquatable<TextSpan>
	{
		public TextSpan(int start, int length)
		{
			if (start < 0)
				throw new ArgumentOutOfRangeException(nameof(start));
			if (length < 0)
				throw new ArgumentOutOfRangeException(nameof(length));

			Start = start;
			Length = length;
		}

		public int Start { get; }

		public int Length { get; }

		public int End => Start + Length;

		public bool Contains(int position) => position >= Start && position < End;

		public bool Equals(TextSpan other) => Start == other.Start && Length == other.Length;

		public override bool Equals(object obj) => obj is TextSpan x && Equals(x);

		public override int GetHashCode() => HashCode.Combine(Start, Length);

		public override string ToString() => $"[{Start}..{End})";
	}
}
