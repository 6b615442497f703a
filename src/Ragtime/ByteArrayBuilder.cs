/*
 * Accumulates bytes in a MemoryStream through chained Append calls, each returning the builder,
 * and hands them out through ToBytes or Build. Numbers, bools, Guids and dates are written with
 * BitConverter in the machine's byte order, with no type tags or separators. Strings go through
 * the virtual Append(string), so a subclass can change how strings are encoded. Dispose nulls the
 * stream, so the builder must not be used after Dispose or after a disposing ToBytes or Build.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;

namespace Ragtime;

public class ByteArrayBuilder: IDisposable
  {
  private MemoryStream _Stream;

  public ByteArrayBuilder()
    {
    _Stream = new MemoryStream();
    }

  public ByteArrayBuilder(int capacity)
    {
    // Rounds up to the next multiple of 8, and an exact multiple still grows by 8: 10 becomes 16,
    // and 16 becomes 24.
    capacity += 8 - (capacity % 8);
    _Stream = new MemoryStream(capacity);
    }

  public void Dispose()
    {
    if(_Stream != null)
      {
      _Stream.Dispose();
      _Stream = null;
      }
    }

  public byte[] ToBytes(bool thenDispose = false, bool aligned = false)
    {
    if(aligned)
      {
      // Zero padding up to a multiple of 8: length 13 gives fill 3, and length 16 gives fill 8,
      // which is skipped. The padding stays in the stream, so any later appends follow it.
      var fill = 8 - (int) (_Stream.Length % 8);

      if (fill != 8)
        _Stream.Write(new byte[fill], 0, fill);
      }
    // ToArray copies only the written length, so the result is unaffected by later appends or by
    // Dispose.
    var result = _Stream.ToArray();
    if(thenDispose)
      Dispose();
    return result;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public byte[] Build(bool thenDispose = true, bool aligned = false, bool reverse = false)
    {
    // Unlike ToBytes, this disposes by default. With reverse the bytes come last to first.
    var result = ToBytes(thenDispose, aligned);
    if(reverse)
      Array.Reverse(result);
    return result;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(byte v)
    {
    _Stream.WriteByte(v);
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder AppendByte(byte v)
    {
    _Stream.WriteByte(v);
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(bool v)
    {
    // BitConverter writes a bool as a single byte.
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(char v)
    {
    // Only the low 8 bits of the char are written, so each call adds exactly one byte.
    _Stream.WriteByte((byte) v);
    return this;
    }


  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(long v)
    {
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(ulong v)
    {
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(int v)
    {
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(ushort v)
    {
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(double v)
    {
    AddBytes(BitConverter.GetBytes(v));
    return this;
    }

  /// <summary>
  /// Writes the elements back to back with no count prefix, so a reader must know the length in
  /// advance.
  /// </summary>
  public ByteArrayBuilder Append(IEnumerable<int> vv)
    {
    foreach(var v in vv)
      AddBytes(BitConverter.GetBytes(v));

    return this;
    }

  /// <summary>
  /// Each element goes through the virtual Append(string), so a subclass override such as the
  /// length-prefixed one applies per element.
  /// </summary>
  public ByteArrayBuilder Append(IEnumerable<string> vv)
    {
    foreach(var v in vv)
      Append(v);

    return this;
    }

  public ByteArrayBuilder Append(IEnumerable<ushort> vv)
    {
    foreach(var v in vv)
      AddBytes(BitConverter.GetBytes(v));

    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(Guid v)
    {
    AddBytes(v.ToByteArray());
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(DateTime v)
    {
    // Only Ticks is written, so the DateTimeKind is not kept in the bytes.
    AddBytes(BitConverter.GetBytes(v.Ticks));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(DateTimeOffset v)
    {
    // Writes 16 bytes: the local clock ticks first, then the offset ticks.
    AddBytes(BitConverter.GetBytes(v.Ticks));
    AddBytes(BitConverter.GetBytes(v.Offset.Ticks));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ByteArrayBuilder Append(byte[] v)
    {
    AddBytes(v);
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public virtual ByteArrayBuilder Append(string v)
    {
    // UTF-8 bytes with no length prefix or terminator, so adjacent strings cannot be told apart in
    // the output.
    AddBytes(Encoding.UTF8.GetBytes(v));
    return this;
    }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  protected void AddBytes(byte[] v)
    {
    _Stream.Write(v, 0, v.Length);
    }
  }
