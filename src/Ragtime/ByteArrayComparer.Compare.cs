using System;

namespace Ragtime
{
    public partial class ByteArrayComparer
    {
        /// <summary>
        /// Orders byte by byte as unsigned values, like memcmp; when one array is a prefix of the
        /// other, the shorter comes first. Null comes before any array, and two nulls are equal.
        /// </summary>
        public static int Compare(byte[] a1, byte[] a2)
        {
            if (a1 == null || a2 == null)
                return a1 == null ? (a2 == null ? 0 : -1) : 1;
            return Math.Sign(new ReadOnlySpan<byte>(a1).SequenceCompareTo(a2));
        }
    }
}
