using System;

namespace Ragtime.Metadata.Design;

/// <summary>
/// Picture of a design-tree node: an id that names it and the image bytes, loaded on first use.
/// </summary>
public sealed class Icon
{
    readonly Func<byte[]>? _Load;
    readonly object _Lock = new object();
    byte[]? _Data;
    bool _Loaded;

    /// <summary>
    /// <paramref name="load"/> may be null: the icon then has no image.
    /// </summary>
    public Icon(Guid id, Func<byte[]>? load)
    {
        Id = id;
        _Load = load;
    }

    public Guid Id { get; }

    /// <summary>
    /// The image bytes (PNG), or null when the icon has none. The loader runs once.
    /// </summary>
    public byte[]? Data
    {
        get
        {
            if (!_Loaded)
                lock (_Lock)
                    if (!_Loaded)
                    {
                        _Data = _Load?.Invoke();
                        _Loaded = true;
                    }

            return _Data;
        }
    }
}
