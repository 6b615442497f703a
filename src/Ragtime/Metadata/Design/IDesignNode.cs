/*
 * Describes a tree node with a Guid hash, a caption, an icon, a collection flag, a parent,
 * read-only children and a root design object.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Metadata.Design
{
    public interface IDesignNode
    {
        Guid Hash { get; }

        string Caption { get; }

        Icon Icon { get; }

        bool IsCollection { get; }

        IDesignObject Root { get; }

        IDesignNode Parent { get; }

        IReadOnlyList<IDesignNode> Children { get; }
    }
}
