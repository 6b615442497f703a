/*
 * Tracks which values are being read or recalculated, records dependencies between properties in a
 * DependencyRules object, and keeps a set of dirty calculated values to recompute. BeginGetValue
 * and EndGetValue must be called as a pair, passing the begin result to the end call. While a
 * calculated value is being computed, every value read is recorded as one of its dependencies.
 * Invalidate marks values dirty and Calculate recomputes them until none remain. When no rules can
 * be obtained, an explore pass invalidates and calculates every value under Root, then resets all
 * tracking state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Calculation
{
    public class Calculator
    {
        internal readonly Record Root;
        bool _ExploreMode;
        DependencyRules _DependencyRules;
        Stack<Value> _Calculating = new Stack<Value>();
        HashSet<Value> _GettingValue = new HashSet<Value>();
        HashSet<Value> _Dirty = new HashSet<Value>();
        HashSet<Property> _Explored = new HashSet<Property>();


        internal Calculator(Record root)
        {
            Root = root;
            _DependencyRules = DependencyRules.Get(this);
        }

        public string[] SourcePathes => _DependencyRules?.SourcePathes.ToArray() ?? new string[0];

        internal bool BeginGetValue(Value v)
        {
            // A false result means this value is already being read further up the call chain, so
            // nothing is pushed and EndGetValue must receive false.
            bool result = _GettingValue.Add(v);
            if (!result) return false;

            _Explored.Add(v.Property);

            if (_Calculating.Count > 0)
            {
                Value current = _Calculating.Peek();
                // Links the property being read to the calculated property on top of the stack,
                // flagging whether both belong to the same record.
                _DependencyRules.Add(v.Property, current.Property, v.Record == current.Record);
            }

            // Only calculated values are pushed, so reads of plain values never become dependents
            // of later reads.
            if (v.Property.Calculated) _Calculating.Push(v);

            return true;
        }

        internal void EndGetValue(Value v, bool beginGetValueResult)
        {
            if (beginGetValueResult)
            {
                if (v.Property.Calculated) _Calculating.Pop();
                _GettingValue.Remove(v);
            }
        }

        internal bool IsDirty(Value v)
        {
            return _Dirty.Contains(v);
        }

        internal void Invalidate(Value v)
        {
            CheckDependencyRules();
            // Non-calculated values are never added, so Calculate only recomputes derived values.
            if (v.Property.Calculated) _Dirty.Add(v);
        }

        internal void Invalidate(IEnumerable<Value> values)
        {
            CheckDependencyRules();
            foreach (Value v in values) Invalidate(v);
        }

        internal void ClearDirty(Value v)
        {
            _Dirty.Remove(v);
        }

        internal void Calculate()
        {
            CheckDependencyRules();
            while (_Dirty.Count != 0)
            {
                Value v = _Dirty.First();
                bool result = BeginGetValue(v);
                try
                {
                    if (result)
                    {
                        v.Property.Calculate(v.Record);
                        ClearDirty(v);
                    }
                }
                finally
                {
                    EndGetValue(v, result);
                }
            }
            // Passes the properties read during this run to the rules.
            _DependencyRules.Remember(this, _Explored);
        }

        void CheckDependencyRules()
        {
            if (_DependencyRules == null) _DependencyRules = DependencyRules.Get(this);
            if (_DependencyRules == null)
            {
                _ExploreMode = true;
                try
                {
                    // Assigned before Invalidate and Calculate run, so their own
                    // CheckDependencyRules calls find rules and do not start another exploration.
                    _DependencyRules = new DependencyRules(this);
                    Invalidate(Root.ListAllValues(null));
                    Calculate();
                }
                finally
                {
                    // The finally block resets all tracking state even if exploration throws.
                    _ExploreMode = false;
                    _Calculating.Clear();
                    _GettingValue.Clear();
                    _Dirty.Clear();
                    _Explored.Clear();
                }
            }
        }

        public bool ExploreMode => _ExploreMode;
    }
}
