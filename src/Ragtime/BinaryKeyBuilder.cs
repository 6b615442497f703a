/*
 * Encodes each string as an int byte length, its raw UTF-16 bytes, then '/'; a null string writes
 * only '/'.
 */
using System;

namespace Ragtime;

public class BinaryKeyBuilder : ByteArrayBuilder
  {
  public override ByteArrayBuilder Append(string v)
    {
    if(v != null)
      {
      var bytes = new byte[v.Length * 2];
      Buffer.BlockCopy(v.ToCharArray(), 0, bytes, 0, bytes.Length);
      Append(bytes.Length);
      AddBytes(bytes);
      }

    Append('/');

    return this;
    }
  }
