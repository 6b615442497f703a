/*
 * Records, by property name, which properties had an explicit value and which had either an
 * explicit value or a default provider. It then answers queries by name or by member-selector
 * expression.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ragtime.Metadata;

public class PropertyInfo
{
    private HashSet<string> _Explicit = new HashSet<string>();
    private HashSet<string> _Assigned = new HashSet<string>();

    /// <summary>
    /// An explicit value goes into both sets, a provider alone only into _Assigned, and neither
    /// changes nothing. Names are never removed, so a later call cannot undo an earlier one.
    /// </summary>
    public void Set(Property property)
    {
        if (property.HasValue)
        {
            _Explicit.Add(property.Name);
            _Assigned.Add(property.Name);
        }
        else if (property.HasDefaultValue)
            _Assigned.Add(property.Name);
    }

    public IPropertyInfo Get<T>(Expression<Func<T, object>> selector)
    {
        // The name comes from ExpressionUtils and is looked up just as Get(string) does.
        var name = GetMemberName(selector);
        return new Answer
        {
            Explicit = _Explicit.Contains(name),
            Assigned = _Assigned.Contains(name)
        };
    }

    public IPropertyInfo Get(string name)
    {
        return new Answer
        {
            Explicit = _Explicit.Contains(name),
            Assigned = _Assigned.Contains(name)
        };
    }

    string GetMemberName<T>(Expression<Func<T, object>> selector)
    {
        return ExpressionUtils.GetMemberName(selector);
    }

    class Answer : IPropertyInfo
    {
        public bool Explicit { get; set; }
        public bool Assigned { get; set; }
    }
}
