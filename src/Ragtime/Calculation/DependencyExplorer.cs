/*
 * Gathers the values to recompute after a change by walking the dependency edges kept in the
 * DependencyRules registered for the root record's type. The result starts with every value of the
 * ghost properties. Each Add then follows a source to its affected properties, either on the same
 * record or on every record under the root.
 */
using System.Collections.Generic;

namespace Ragtime.Calculation
{
    internal class DependencyExplorer
    {
        private Record _Root;
        private DependencyRules _Rules;
        private HashSet<Value> _Result;
        private HashSet<Value> _Exploring;

        public DependencyExplorer(Calculator calculator)
        {
            _Root = calculator.Root;
            _Rules = DependencyRules.Get(_Root.Calculator);

            _Result = new HashSet<Value>();
            _Exploring = new HashSet<Value>();

            if (_Rules != null)
            foreach (var ghost in _Rules.GetGhosts())
            {
                foreach (var value in _Root.ListAllValues(ghost))
                    _Result.Add(value);
            }
        }

        public DependencyExplorer Add(Value value)
        {
            // A value visited twice is skipped, so cyclic dependencies end; its dependencies are
            // expanded only when the value is also new to the result.
            if (_Exploring.Add(value))
            {
                if (_Rules != null)
                {
                    var added = _Result.Add(value);
                    if (added)
                        AddDependencies(_Rules.GetDependencies(value.Property), value.Record);
                }
            }
            return this;
        }

        public DependencyExplorer Add(Table table)
        {
            if (_Rules != null)
            {
                {
                    // The empty row supplies the table's properties, and passing no record makes
                    // each affected property expand over every record of the tree.
                    foreach (var property in _Root.GetEmptyRow(table).ListAllProperties())
                        AddDependencies(_Rules.GetDependencies(property), null);
                }
            }
            return this;
        }

        private void AddDependencies(IReadOnlyDictionary<Property, bool> dependencies, Record record)
        {
            if (dependencies != null)
            {
                foreach (var property in dependencies.Keys)
                {
                    // A true flag limits the dependency to the same record; when the flag is false
                    // or no record is given, the property's values on every record are added.
                    if (dependencies[property] && record != null)
                        Add(new Value(record, property));
                    else
                    {
                        foreach (var v in _Root.ListAllValues(property))
                            Add(v);
                    }
                }
            }
        }

        public IEnumerable<Value> Result
        {
            get { return _Result; }
        }

    }
}
