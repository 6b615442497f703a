/*
 * Packs Guids, strings and 16-bit integers into a fixed-size byte buffer and hashes it with
 * Murmur3 into a string key. The constructor fixes the exact input length. Each Add call appends
 * at the current offset and throws if it would run past the end. Build throws unless the buffer is
 * filled exactly.
 */
using Ragtime.Metadata;
using System;

namespace Ragtime.Signal
{
    /// <summary>
    /// Класс для создания генерации ключей (хэшей) для событий сигналов
    /// Для каждого ключа нужно заранее указать длину буфера, переполнение и недозаполнение проверяются
    /// </summary>
    public class KeyBuilder
    {
        private byte[] _Buffer;
        private int _Offset;

        /// <summary>
        /// The argument is the exact number of input bytes the Add calls must supply, not the size
        /// of the hash.
        /// </summary>
        public KeyBuilder(int digestLengthInBytes)
        {
            _Buffer = new byte[digestLengthInBytes];
        }

        public KeyBuilder AddGuid(string s)
        {
            CheckGuid(s);
            // 36 characters take 72 bytes, so a key of one Guid plus one AddInt16 needs a builder
            // of 74.
            return AddString(s, 36);
        }

        public KeyBuilder AddGuid(Guid value)
        {
            return AddString(value.ToString(), 36);
        }

        public unsafe KeyBuilder AddString(string s, int len)
        {
            // PadLeft only widens: a longer string keeps its full length, and the bounds check
            // below uses that real length. For example, "ab" with len 4 becomes "  ab" and takes 8
            // bytes.
            s = (s ?? "").PadLeft(len, ' ');
            int sLen = s.Length;
            OperationError.ThrowIf(_Offset + sLen * sizeof(char) > _Buffer.Length, "FCBCA589A974", "Oversize");
            fixed (byte* pBuf = _Buffer)
            fixed (char* pStr = s)
            {
                // Characters are copied as raw two-byte UTF-16 code units, not as encoded text.
                char* pChar = (char*)(pBuf + _Offset);
                for (var i = 0; i < sLen; i++)
                {
                    pChar[i] = s[i];
                }
            }
            _Offset += sLen * sizeof(char);
            CheckOversize();
            return this;
        }

        public unsafe KeyBuilder AddInt16(UInt16 value)
        {
            OperationError.ThrowIf(_Offset + sizeof(UInt16) > _Buffer.Length, "FCBCA589A974", "Oversize");
            fixed (byte* pBuf = _Buffer)
            {
                UInt16* pInt16 = (UInt16*)(pBuf + _Offset);
                *pInt16 = value;
            }
            _Offset += sizeof(UInt16);
            CheckOversize();
            return this;
        }

        public string Build()
        {
            CheckUndersize();
            // The hash covers the whole buffer, so the order of the Add calls changes the key.
            return ByteArrayFormatter.Run(new Murmur3().ComputeHash(_Buffer));
        }

        private void CheckOversize() => OperationError.ThrowIf(_Offset > _Buffer.Length, "FCBCA589A974", "Oversize");

        private void CheckUndersize() => OperationError.ThrowIf(_Offset < _Buffer.Length, "32E222D51DBB", "Undersize");

        private void CheckGuid(string s) => OperationError.ThrowIf(s == null || s.Length != 36, "43B1AFE772A6", "Bad Guid");
    }
}
