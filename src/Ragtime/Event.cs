using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime
{
    /// <summary>
    /// A multicast event whose handlers may carry a name and the names of the handlers they must
    /// follow. <see cref="Delegate"/> is the combination in that order, or null without handlers.
    /// </summary>
    public class Event<TDelegate> where TDelegate : System.Delegate
    {
        private class Entry
        {
            public TDelegate Handler;
            public string Name;
            public string[] After;
        }

        private readonly List<Entry> _Entries = new List<Entry>();
        private TDelegate _Delegate;

        public TDelegate Delegate => _Delegate;

        public void Add(TDelegate handler) => Add(handler, null);

        /// <summary>
        /// Adds a handler that runs after the handlers named in <paramref name="after"/> (names not
        /// added yet are ignored until they are).
        /// </summary>
        public void Add(TDelegate handler, string name, params string[] after)
        {
            if (handler == null)
                return;
            lock (_Entries)
            {
                _Entries.Add(new Entry { Handler = handler, Name = name, After = after ?? new string[0] });
                Combine();
            }
        }

        /// <summary>Removes the last added entry of the handler.</summary>
        public void Remove(TDelegate handler)
        {
            lock (_Entries)
            {
                var index = _Entries.FindLastIndex(e => Equals(e.Handler, handler));
                if (index < 0)
                    return;
                _Entries.RemoveAt(index);
                Combine();
            }
        }

        public static Event<TDelegate> operator +(Event<TDelegate> e, TDelegate handler)
        {
            e.Add(handler);
            return e;
        }

        public static Event<TDelegate> operator -(Event<TDelegate> e, TDelegate handler)
        {
            e.Remove(handler);
            return e;
        }

        /// <summary>
        /// Orders the entries: each time the first one (in the order added) whose named predecessors
        /// are all placed goes next; entries caught in a cycle keep the order added.
        /// </summary>
        private void Combine()
        {
            var pending = _Entries.ToList();
            var ordered = new List<Entry>();
            while (pending.Count > 0)
            {
                var next = pending.FirstOrDefault(e => e.After.All(name => !pending.Any(p => p != e && p.Name == name)))
                    ?? pending[0];
                pending.Remove(next);
                ordered.Add(next);
            }
            _Delegate = (TDelegate)System.Delegate.Combine(ordered.Select(e => (System.Delegate)e.Handler).ToArray());
        }
    }
}
