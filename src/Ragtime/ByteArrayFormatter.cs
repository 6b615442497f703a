/*
 * Converts a byte array to an uppercase hex string with two chars per byte. It uses a 256-entry
 * table in which each uint packs both UTF-16 chars of one byte's hex pair.
 */
using System;
using System.Runtime.InteropServices;

namespace Ragtime;

public static class ByteArrayFormatter
  {
  /// <summary>
  /// The table is pinned once and the handle is kept, so the raw pointer stays valid for every Run
  /// call.
  /// </summary>
  static unsafe ByteArrayFormatter ()
    {
    _lookup32Unsafe  = CreateLookup32Unsafe();
    var handle = GCHandle.Alloc(_lookup32Unsafe, GCHandleType.Pinned);
    _lookup32UnsafeP = (uint*)(void*)handle.AddrOfPinnedObject();
    }
    
  private static uint[] CreateLookup32Unsafe()
    {
    var result = new uint[256];
    for (int i = 0; i < 256; i++)
    {
      string s = i.ToString("X2");
      // Puts the first hex char in the lower-addressed char, so that storing the uint yields the
      // pair in reading order on either byte order.
      if (BitConverter.IsLittleEndian)
        result[i] = (uint)s[0] + ((uint)s[1] << 16);
      else
        result[i] = (uint)s[1] + ((uint)s[0] << 16);
    }
    return result;
    }
    
  private static readonly uint[] _lookup32Unsafe;
  private static readonly unsafe uint* _lookup32UnsafeP;

  public static unsafe string Run(byte[] bytes)
    {
    var lookupP = _lookup32UnsafeP;
    var result = new string((char)0, bytes.Length * 2);
    fixed (byte* bytesP = bytes)
    fixed (char* resultP = result)
      {
      var resultP2 = (uint*)resultP;
      for (int i = 0; i < bytes.Length; i++)
        {
        // Each byte stores one uint, which is two chars: 0xAB writes 'A' then 'B'.
        resultP2[i] = lookupP[bytesP[i]];
        }
      }
      
    return result;
    }
  }
