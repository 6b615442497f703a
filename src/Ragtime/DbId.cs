using System;

namespace Ragtime
{
    /// <summary>
    /// New row identifiers. They are time-ordered (RFC 9562 version 7: a millisecond timestamp
    /// first, then random bits), so rows inserted one after another land next to each other in a
    /// uuid index instead of all over it.
    /// </summary>
    public static class DbId
    {
        public static Guid New() => Guid.CreateVersion7();
    }
}
