/*
 * Describes a table-like metadata object through read-only members: its identity and names, UI and
 * storage settings, and its fields, field groups and key. Base and Children point to other
 * ITableLike instances, so tables can be linked into a hierarchy.
 */
using System;
using System.Collections.Generic;

using Ragtime.Dev.CodeInfo;

namespace Ragtime.Metadata
{
    public interface ITableLike
    {
        Guid Id { get; }

        string Namespace { get; }

        string Name { get; }

        string Extends { get; }

        string FullName { get; }

        string NamePlural { get; }

        bool UseFulltextLookup { get; }

        bool UseTraits { get; }

        bool Internal { get; }

        Documentation Doc { get; }

        IUi Ui { get; }

        ITableStorage Storage { get; }

        ICollection<Field> Fields { get; }

        IReadOnlyList<FieldGroup> FieldGroups { get; }

        FieldNames Key { get; }

        ITableLike Base { get; }

        ICollection<ITableLike> Children { get; }

        System.Type EntityType { get; }


        IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false);
    }
}
