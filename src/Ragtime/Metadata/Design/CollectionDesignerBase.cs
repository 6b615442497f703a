using System;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata.Design;

/// <summary>
/// Base class to define collection of sub-objects as a single element
/// </summary>
public abstract class CollectionDesignerBase<T> : DesignerBase
    where T : IDesignNode
{
    /// <summary>
    /// T needs a public parameterless constructor; the new child is not given a Parent here.
    /// </summary>
    public T Append()
    {
        var x = System.Activator.CreateInstance<T>()!;
        _Children.Add(x);
        return x;
    }

    /// <summary>
    /// Collection designers are not loaded attribute by attribute, so both load hooks throw.
    /// </summary>
    public override bool LoadAttribute(string? name, string? value) => throw new InvalidOperationException();
    public override bool LoadElement(IXmlElement value, IXmlElement e) => throw new InvalidOperationException();
}
