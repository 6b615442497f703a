using System;

namespace Ragtime.Data
{
  /// <summary>
  /// This is a flags enum, so new members need distinct powers of two.
  /// </summary>
  [Flags]
  public enum DbFlags
  {
    ServiceMode = 0x0001
  }

}
