using System;

namespace Ragtime.Data
{
  /// <summary>
  /// This is a flags enum, so new members need distinct powers of two.
  /// </summary>
  [Flags]
  public enum DbFlags
  {
    None = 0,
    /// <summary>The flags a scope gets when none are asked for: none.</summary>
    Default = None,
    ServiceMode = 0x0001
  }

}
