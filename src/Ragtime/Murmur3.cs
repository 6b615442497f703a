/*
 * Computes a 128-bit MurmurHash3 over data fed in any number of HashCore calls. HashCore buffers a
 * partial 16-byte block in _Tail and passes each full block to Block, which mixes it into _H1 and
 * _H2. HashFinal folds in the leftover bytes and the total length, runs FMix on both halves and
 * writes them out. Initialize resets all running state, so one instance can hash again.
 */
using System;
using System.Security.Cryptography;

namespace Ragtime;

/// <summary>
/// MurmurHash3, x64 128-bit variant, seed 0. The hash is h1 then h2, each written little-endian,
/// so new Guid(hash) gives the ids the metadata derives from names (for example the table-part ids).
/// Not a cryptographic hash.
/// </summary>
public sealed class Murmur3 : HashAlgorithm
  {
  private const ulong C1 = 0x87c37b91114253d5UL;
  private const ulong C2 = 0x4cf5ad432745937fUL;

  private readonly uint _Seed;
  private ulong _H1, _H2;
  /// <summary>
  /// Total bytes seen, mixed into both halves at the end: zero tail bytes add nothing to k1 or k2,
  /// so without the length, inputs differing only in trailing zero bytes would hash alike.
  /// </summary>
  private long _Length;
  // Bytes left over from the last HashCore call, short of a full 16-byte block.
  private readonly byte[] _Tail = new byte[16];
  private int _TailLength;

  public Murmur3() : this(0) { }

  public Murmur3(uint seed)
    {
    _Seed = seed;
    HashSizeValue = 128;
    Initialize();
    }

  public override void Initialize()
    {
    _H1 = _Seed;
    _H2 = _Seed;
    _Length = 0;
    _TailLength = 0;
    }

  protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
    _Length += cbSize;
    var i = ibStart;
    var end = ibStart + cbSize;

    // A buffered remainder is completed first so blocks keep their byte order across calls: for 20
    // bytes and then 12, the first call hashes one block and keeps 4 bytes, and those 4 plus the
    // 12 new ones make the second block.
    if(_TailLength > 0)
      {
      while(_TailLength < 16 && i < end)
        _Tail[_TailLength++] = array[i++];
      if(_TailLength < 16)
        return;
      Block(BitConverter.ToUInt64(_Tail, 0), BitConverter.ToUInt64(_Tail, 8));
      _TailLength = 0;
      }

    for(; end - i >= 16; i += 16)
      Block(BitConverter.ToUInt64(array, i), BitConverter.ToUInt64(array, i + 8));

    while(i < end)
      _Tail[_TailLength++] = array[i++];
    }

  protected override byte[] HashFinal()
    {
    ulong h1 = _H1, h2 = _H2, k1 = 0, k2 = 0;

    // Tail bytes 8 to 15 form k2 and bytes 0 to 7 form k1, little-endian; with 11 tail bytes,
    // bytes 8 to 10 go to k2 and bytes 0 to 7 to k1.
    for(var i = _TailLength - 1; i >= 8; i--)
      k2 ^= (ulong) _Tail[i] << ((i - 8) * 8);
    if(_TailLength > 8)
      {
      k2 *= C2; k2 = Rotl(k2, 33); k2 *= C1; h2 ^= k2;
      }

    for(var i = Math.Min(_TailLength, 8) - 1; i >= 0; i--)
      k1 ^= (ulong) _Tail[i] << (i * 8);
    if(_TailLength > 0)
      {
      k1 *= C1; k1 = Rotl(k1, 31); k1 *= C2; h1 ^= k1;
      }

    h1 ^= (ulong) _Length;
    h2 ^= (ulong) _Length;
    h1 += h2;
    h2 += h1;
    h1 = FMix(h1);
    h2 = FMix(h2);
    h1 += h2;
    h2 += h1;

    var result = new byte[16];
    BitConverter.TryWriteBytes(new Span<byte>(result, 0, 8), h1);
    BitConverter.TryWriteBytes(new Span<byte>(result, 8, 8), h2);
    if(!BitConverter.IsLittleEndian)
      {
      Array.Reverse(result, 0, 8);
      Array.Reverse(result, 8, 8);
      }
    return result;
    }

  private void Block(ulong k1, ulong k2)
    {
    if(!BitConverter.IsLittleEndian)
      {
      k1 = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(k1);
      k2 = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(k2);
      }
    k1 *= C1; k1 = Rotl(k1, 31); k1 *= C2; _H1 ^= k1;
    _H1 = Rotl(_H1, 27); _H1 += _H2; _H1 = _H1 * 5 + 0x52dce729;
    k2 *= C2; k2 = Rotl(k2, 33); k2 *= C1; _H2 ^= k2;
    _H2 = Rotl(_H2, 31); _H2 += _H1; _H2 = _H2 * 5 + 0x38495ab5;
    }

  private static ulong Rotl(ulong x, int r) => (x << r) | (x >> (64 - r));

  private static ulong FMix(ulong k)
    {
    k ^= k >> 33;
    k *= 0xff51afd7ed558ccdUL;
    k ^= k >> 33;
    k *= 0xc4ceb9fe1a85ec53UL;
    k ^= k >> 33;
    return k;
    }
  }
