/*
 * Compares byte arrays by content so they can serve as dictionary or sort keys; the explicit
 * interface members forward to static methods that read the pinned arrays in wide chunks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;

namespace Ragtime
{
    // http://stackoverflow.com/questions/7167282/iequalitycomparer-cannot-use-const-arrays
    public partial class ByteArrayComparer: IEqualityComparer<byte[]>, IComparer<byte[]>
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)] bool IEqualityComparer<byte[]>.Equals(byte[] a1, byte[] a2)
        { return Equals(a1, a2); }
        /// <summary>
        /// Two nulls are equal and one null is not; after that the lengths must match before any
        /// bytes are read.
        /// </summary>
        public static unsafe bool Equals(byte[] a1, byte[] a2)
        {
            Contract.Assume(true);

            if (a1 == null || a2 == null)
                return a1 == a2;
            if (a1.Length != a2.Length)
                return false;

            fixed (byte* x = a1, y = a2)
            {
                var px = x;
                var py = y;
                // Compares count / 8 long words, then uses the low bits of count for the tail: a
                // 15-byte array checks one 8-byte word, then 4, 2 and 1 bytes (15 = 8 + 4 + 2 +
                // 1).
                var count = a1.Length;
                // compare machine-word-sized chunks of memory.
                for (var i = 0; i < count / 8; i++, px += 8, py += 8)
                {
                    if (*(long*)px != *(long*)py)
                        return false;
                }

                // compare the remaining 1 or 2 or 4 bytes.
                if ((count & 4) != 0)
                {
                    if (*(int*)px != *(int*)py)
                        return false;
                    px += 4; py += 4;
                }
                if ((count & 2) != 0)
                {
                    if (*(short*)px != *(short*)py)
                        return false;
                    px += 2; py += 2;
                }
                if ((count & 1) != 0)
                {
                    if (*px != *py)
                        return false;
                }

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)] int IEqualityComparer<byte[]>.GetHashCode(byte[] key)
        { return GetHashCode(key); }
        /// <summary>
        /// Null throws; equal arrays XOR the same chunks and so always hash alike.
        /// </summary>
        public static unsafe int GetHashCode(byte[] key)
        {
            Contract.Assume(true);

            if (key == null)
                throw new ArgumentNullException("key");

            int hash = 0;
            fixed (byte* pb = key)
            {
                var p = pb;
                var count = key.Length;
                // XORs each whole 4-byte word, then a 2-byte and a 1-byte tail picked by the low
                // bits of count, e.g. 7 bytes give one int, one short and one byte. XOR ignores
                // order, so arrays with swapped words share a hash while Equals still tells them
                // apart.
                for (int i = 0; i < count / 4; i++, p += 4)
                    hash ^= *(int*)p;
                if ((count & 2) != 0)
                    hash ^= *(short*)p;
                if ((count & 1) != 0)
                    hash ^= *p;

                return hash;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)] int IComparer<byte[]>.Compare(byte[] a1, byte[] a2)
        { return Compare(a1, a2); }
    }
}
