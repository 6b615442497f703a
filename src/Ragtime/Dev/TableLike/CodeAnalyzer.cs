/*
 * Lists an entity and all its descendants depth-first as (typeName, id, entity) tuples. Nested
 * type names are joined with "+": a child Lines of Order yields Order+Lines.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
    public static class CodeAnalyzer
    {
        public static IEnumerable<(string typeName, Guid id, object entity)> GetTables(string typeName, Guid id, ITableLike entity)
        {
            yield return (typeName, id, entity);
            foreach (var item in entity.Children)
                foreach (var r in GetTables(typeName + "+" + item.Name, item.Id, item))
                    yield return r;
        }
    }
}
