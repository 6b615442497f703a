/*
 * Describes one property of a record: its name, dotted path and stored flag, and how it is read,
 * written and computed. Property<R,V> binds these to delegates over a concrete record type.
 * Properties indexes a set of them by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Calculation
{
    [System.Diagnostics.DebuggerDisplay("Name={Name}; Path={Path}; Calculated={Calculated};")]
    public abstract class Property
    {
        private string _OwnerPath;

        public abstract bool Calculated { get; }

        public string Name { get; protected set; }
        public string Path { get; protected set; }
        /// <summary>
        /// Computed once from Path by dropping the last dot-separated segment, e.g. Lines.Amount
        /// gives Lines.
        /// </summary>
        public string OwnerPath => Utils.Cached(ref _OwnerPath, () =>
                {
                    var segments = Path.Split('.');
                    return Utils.Join(segments.Take(segments.Length - 1), ".");
                });

        public bool Stored { get; protected set; }

        public abstract void Calculate(Record record);
    }

    public class Property<R, V> : Property where R : Record
    {
        public readonly Func<R, V> Get;
        public readonly Func<R, V> Explore;

        private readonly Action<R, V> _Set;
        private readonly Func<R, V> _Calc;

        public override bool Calculated => _Calc != null;

        /// <summary>
        /// Writes the calc delegate's result through the set delegate, so both must be supplied for
        /// a calculated property.
        /// </summary>
        public override void Calculate(Record record)
                => _Set(record as R, _Calc(record as R));

        public Property(string name, string path, bool stored,
            Func<R, V> get, Action<R, V> set = null, Func<R, V> calc = null, Func<R, V> emptyValue = null)
        {
            Name = name;
            Path = path;
            Stored = stored;
            Get = get;
            // Explore mode reads through this delegate, which returns default(V) when no empty
            // value is given.
            Explore = emptyValue ?? ((R r) => default(V));
            _Set = set;
            _Calc = calc;
        }
    }

    public class Properties : Dictionary<string, Property>, IProperties, ILookup<string, Property>
    {
        IEnumerable<Property> IProperties.All { get { return _All; } }
        private IEnumerable<Property> _All;

        public Properties(IEnumerable<Property> data = null)
        {
            _All = data ?? Array.Empty<Property>();
            // Several properties may share a name, so lookup by key yields a sequence, which is
            // empty for an unknown name.
            _Data = _All.ToLookup(a => a.Name);
        }

        IEnumerable<Property> ILookup<string, Property>.this[string key] { get { return _Data[key]; } }

        int ILookup<string, Property>.Count => _Data.Count;

        bool ILookup<string, Property>.Contains(string key) => _Data.Contains(key);

        IEnumerator<IGrouping<string, Property>> IEnumerable<IGrouping<string, Property>>.GetEnumerator()
            => _Data.GetEnumerator();

        private ILookup<string, Property> _Data;
    }
}
