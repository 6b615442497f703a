/*
 * Base for nodes of a design tree. Load feeds an XML element's attributes, then its child
 * elements, to the abstract loaders that subclasses implement. The explicit IDesignNode members
 * forward to protected virtuals, so subclasses change caption, hash and icon by overriding those.
 * Children live in a protected list that subclasses fill, and the root is found by following
 * Parent links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Language.Xml;

namespace Ragtime.Metadata.Design;

public abstract class DesignerBase : IDesignNode
{
    protected string? _Caption;

    public abstract bool LoadAttribute(string? name, string? value);

    public abstract bool LoadElement(IXmlElement value, IXmlElement e);

    Guid IDesignNode.Hash => GetHash();
    /// <summary>
    /// The default hash comes from the caption, so two nodes of the same type with the same caption
    /// get the same Guid.
    /// </summary>
    protected virtual Guid GetHash() => BuildHash(GetCaption());
    /// <summary>
    /// The key combines the full type name and then the name, and BinaryKeyBuilder reduces it to a
    /// Guid through MurmurGuid.
    /// </summary>
    protected Guid BuildHash(string? name) => new BinaryKeyBuilder().Append(GetType().FullName!).Append(name).Build(true).MurmurGuid();

    string? IDesignNode.Caption => GetCaption();
    protected virtual string? GetCaption()
    {
        if (_Caption != null)
            return _Caption;

        // Without an explicit caption, the second-to-last segment of the full type name is used.
        // Splitting on '+' as well as '.' counts a nested type's outer class, so
        // "A.Orders+Designer" gives "Orders".
        var n = GetType().FullName!.Split(new char[] { '.', '+' });
        if (n.Length >= 2)
            return n[n.Length - 2];

        return GetType().FullName!;
    }

    Icon IDesignNode.Icon => GetIcon();
    protected virtual Icon GetIcon() => new Icon(Guid.Empty, null);

    [Browsable(false)]
    public virtual bool IsCollection => false;

    IDesignObject? IDesignNode.Root => GetRoot();
    /// <summary>
    /// Climbs Parent links to the top node and returns it only if it is an IDesignObject; otherwise
    /// the result is null.
    /// </summary>
    protected IDesignObject? GetRoot()
    {
        IDesignNode x = this;
        while (true)
        {
            if (x.Parent == null)
                return x as IDesignObject;

            x = x.Parent;
        }
    }

    public IDesignNode? Parent { get; protected set; }

    protected readonly List<IDesignNode> _Children = new List<IDesignNode>();
    IReadOnlyList<IDesignNode> IDesignNode.Children => _Children;

    public void Load(IXmlElement value)
    {
        foreach (var x in value.Attributes)
        {
            var localName = x.Key;
            // An empty attribute key reaches LoadAttribute as null. The bool results of both
            // loaders are ignored.
            if (localName == string.Empty)
                localName = null;

            LoadAttribute(localName, x.Value);
        }

        foreach (var x in value.Elements)
            LoadElement(value, x);
    }
}
