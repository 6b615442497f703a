using System;

namespace Ragtime
{
    /// <summary>
    /// A reference whatever its target type: Ref&lt;T&gt; for any T, read as its Guid.
    /// </summary>
    public interface RefLike
    {
        Guid Value { get; }
    }
}
