/*
 * Holds a value that is either set explicitly or produced on demand by a default provider, with an
 * optional Translate step. The Value getter prefers the explicit value, then the provider, then
 * default(T), and passes the result through Translate. A per-async-flow set stops a provider that
 * reads the same property again, directly or through other properties, from recursing forever.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Ragtime.Metadata;

[DebuggerDisplay("Value: {Value}")]
public class Property<T> : Property
{
    /// <summary>
    /// AsyncLocal keeps a separate set for each async flow and each closed T. It holds the
    /// properties whose default is being computed right now.
    /// </summary>
    static readonly AsyncLocal<HashSet<Property<T>>> _GetDefaultValueCalls = new AsyncLocal<HashSet<Property<T>>>();
    public Func<Property<T>, T> GetDefaultValue = null!;
    public Func<Property<T>, T, T> Translate = null!;

    public Property(string name)
        : base(name)
    {
        Name = name;
    }

    public T Value
    {
        get
        {
            T x;

            if (HasValue)
                x = ExplicitValue;

            else if (GetDefaultValue != null)
            {
                var calls = _GetDefaultValueCalls.Value;

                if (calls == null)
                    _GetDefaultValueCalls.Value = calls = new HashSet<Property<T>>();

                lock (calls)
                {
                    // A read that happens again during its own default computation returns
                    // default(T). For example, if A's default reads B and B's default reads A, the
                    // inner read of A yields default(T).
                    if (calls.Contains(this))
                        x = default(T);
                    else
                    {
                        calls.Add(this);
                        try
                        {
                            x = GetDefaultValue(this);
                        }
                        finally
                        {
                            // The finally clause removes the entry even when the provider throws,
                            // so later reads still call it.
                            calls.Remove(this);
                        }
                    }
                }
            }
            else
                x = default(T);

            // Translate runs on every path, including explicit values and default(T).
            if (Translate != null)
                x = Translate(this, x);

            return x;
        }
        set
        {
            ExplicitValue = value;
            HasValue = true;
        }
    }

    public T ExplicitValue { get; private set; } = default(T)!;

    public override bool HasDefaultValue => GetDefaultValue != null;

    /// <summary>
    /// Assign copies the providers as well, while CopyTo copies only the explicit value and the
    /// flag.
    /// </summary>
    public void Assign(Property<T> value)
    {
        ExplicitValue = value.ExplicitValue;
        HasValue = value.HasValue;
        GetDefaultValue = value.GetDefaultValue;
        Translate = value.Translate;
    }

    /// <summary>
    /// This only fills a property with no explicit value, and it takes the other property's
    /// explicit value, never its default.
    /// </summary>
    public void Refine(Property<T> by)
    {
        if (!HasValue && by.HasValue)
            Value = by.ExplicitValue;
    }

    public void CopyTo(Property<T> to)
    {
        to.ExplicitValue = ExplicitValue;
        to.HasValue = HasValue;
    }

    public void Clear()
    {
        ExplicitValue = default(T);
        HasValue = false;
    }

    public T DefaultValue
    {
        // Setting a constant replaces any existing provider with one that always returns it.
        set => GetDefaultValue = _ => value;
    }

    public override string ToString() =>
        throw new Exception("ToString()");
}
