/*
 * Exposes a table under construction: Id and Name wrapped in Property, the field builders, and a
 * storage builder.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Metadata
{
    public interface ITableLikeBuilder
    {
        Property<Guid>   Id { get; }
        Property<String> Name { get; }

        IEnumerable<Field.Builder> Fields { get; }

        TableStorage.Builder Storage { get; }
    }
}
