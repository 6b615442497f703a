namespace Ragtime.Metadata;

/// <summary>
/// Untyped part of <see cref="Property{T}"/>: the name and whether a value is set explicitly or
/// can be computed by default. <see cref="PropertyInfo"/> records these.
/// </summary>
public abstract class Property
{
    protected Property(string name)
    {
        Name = name;
    }

    public string Name { get; protected set; }

    /// <summary>
    /// True once a value has been set explicitly.
    /// </summary>
    public bool HasValue { get; protected set; }

    /// <summary>
    /// True when a default delegate gives a value while none is set.
    /// </summary>
    public abstract bool HasDefaultValue { get; }
}
