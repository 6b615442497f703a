using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime
{
    /// <summary>
    /// Small sequence helpers used by the registers and the data layer.
    /// </summary>
    public static class SequenceExtensions
    {
        /// <summary>
        /// True when value equals one of values (by the default equality of T).
        /// </summary>
        public static bool In<T>(this T value, params T[] values) => values != null && values.Contains(value);

        /// <summary>
        /// Cuts the sequence, in order, into runs: a new run starts at each element for which
        /// newSegment(element, previous element, index) is true. The source is read once, so a
        /// query is run only once; each run is returned as soon as it is complete.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Segment<T>(this IEnumerable<T> source, Func<T, T, int, bool> newSegment)
        {
            var segment = new List<T>();
            var previous = default(T);
            var index = 0;
            foreach (var item in source)
            {
                if (index > 0 && newSegment(item, previous, index))
                {
                    yield return segment;
                    segment = new List<T>();
                }
                segment.Add(item);
                previous = item;
                index++;
            }
            if (segment.Count > 0)
                yield return segment;
        }

        /// <summary>
        /// Reads the sequence into a list sorted by key; two elements with the same key throw, as
        /// SortedList.Add does.
        /// </summary>
        public static SortedList<K, V> ToSortedList<T, K, V>(this IEnumerable<T> source, Func<T, K> keySelector, Func<T, V> valueSelector)
        {
            var result = new SortedList<K, V>();
            foreach (var item in source)
                result.Add(keySelector(item), valueSelector(item));
            return result;
        }
    }
}
