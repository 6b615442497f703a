using System;
using System.Collections.Generic;

namespace Ragtime.Presentation
{
    /// <summary>
    /// Source of display texts for the values of one or more types (a type is named by its
    /// metadata id). ProviderBase&lt;ValueType&gt; is the usual implementation.
    /// </summary>
    public interface IProvider
    {
        /// <summary>
        /// False while the provider cannot answer (e.g. the database is in service mode); the
        /// service then gives no presentation and caches nothing.
        /// </summary>
        Boolean Ready { get; }

        /// <summary>
        /// Cache key of a raw value: equal values give equal keys.
        /// </summary>
        String GetKey(Object value);

        /// <summary>
        /// Texts for a set of raw values of the type, one item per raw value.
        /// </summary>
        IReadOnlyList<Item> Get(Guid typeId, HashSet<Object> rawValues);
    }
}
