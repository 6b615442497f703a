/*
 * Holds, for each root record type, a graph of which properties affect which. It also tracks
 * calculated properties with no known source (ghosts) and tables whose properties have not yet
 * been explored. The constructor seeds ghosts and unexplored tables from every property of the
 * root, and Add records edges. Remember prunes both sets and registers the instance in a static
 * registry keyed by the root's runtime type, where Get and Has find it.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;
using System.Text;

namespace Ragtime.Calculation
{
    public class DependencyRules
    {
        /// <summary>
        /// Maps each affected property to its same-record-only flag.
        /// </summary>
        private class Dependencies : ConcurrentDictionary<Property, bool> { }
        private ConcurrentDictionary<Property, Dependencies> _Data = new ConcurrentDictionary<Property, Dependencies>();
        private ConcurrentDictionary<string, object> _SourcePathes = new ConcurrentDictionary<string, object>();
        private ConcurrentDictionary<string, string[]> _UnexploredTables = new ConcurrentDictionary<string, string[]>();
        private ConcurrentDictionary<Property, object> _GhostProperties = new ConcurrentDictionary<Property, object>();

        public DependencyRules(Calculator calculator)
        {
            // Every calculated property starts as a ghost, and each group with a non-empty owner
            // path is stored with the paths of its properties.
            var properties = calculator.Root.ListAllProperties().GroupBy(p => p.OwnerPath);
            foreach (var group in properties)
            {
                foreach (var ghost in group.Where(p => p.Calculated))
                    _GhostProperties.TryAdd(ghost, null);

                var ownerPath = group.Key;
                if (NullOrEmpty.IsNotNullOrEmpty(ownerPath))
                    _UnexploredTables.TryAdd(ownerPath, group.Select(p => p.Path).ToArray());
            }
        }

        public void Add(Property source, Property affected, bool sameRecordOnly)
        {
            // Self-dependencies are dropped, so a property never lists itself as affected.
            if (source == affected)
                return;

            if (!_Data.TryGetValue(source, out var deps))
            {
                deps = new Dependencies();
                // If another thread inserted a set first, that set is used so no edge is lost.
                if (!_Data.TryAdd(source, deps))
                    deps = _Data[source];
            }

            // On a repeated edge false wins: true then false gives false, and false then true
            // stays false, so any cross-record dependency is kept.
            if (!deps.TryAdd(affected, sameRecordOnly))
            {
                // If a dependency is added more than once, record-only property is ignored
                if (!sameRecordOnly)
                    deps[affected] = false;
            }
        }

        public void Remember(Calculator calculator, IEnumerable<Property> explored)
        {
            foreach (var source in _Data.Keys)
            {
                // Every prefix of a source path is kept, e.g. a.b.c adds a, a.b and a.b.c.
                foreach (var path in GetAllPathesOf(source.Path))
                    _SourcePathes.TryAdd(path, null);

                // A calculated property that some source affects stops being a ghost.
                foreach (var affected in _Data[source].Keys)
                    _GhostProperties.TryRemove(affected, out var _);
            }

            foreach (var ownerPath in explored.Select(p => p.OwnerPath))
            {
                if (NullOrEmpty.IsNotNullOrEmpty(ownerPath))
                    _UnexploredTables.TryRemove(ownerPath, out var _);
            }

            // Replaces whatever instance was registered for this root type.
            var existed = Get(calculator);
            if (existed != this)
                _All[calculator.Root.GetType()] = this;
        }

        private IEnumerable<string> GetAllPathesOf(string path)
        {
            if (NullOrEmpty.IsNullOrEmpty(path))
                yield break;

            var sb = new StringBuilder();
            var parts = path.Split('.');
            foreach (var part in parts)
            {
                if (sb.Length > 0)
                    sb.Append(".");
                sb.Append(part);
                yield return sb.ToString();
            }
        }

        #region Static

        private static ConcurrentDictionary<Type, DependencyRules> _All = new ConcurrentDictionary<Type, DependencyRules>();

        public static bool Has(Calculator calculator)
            => _All.ContainsKey(calculator.Root.GetType());

        public static DependencyRules Get(Calculator calculator)
        {
            if (!_All.TryGetValue(calculator.Root.GetType(), out var rules))
                return null;
            return rules;
        }

        public IReadOnlyDictionary<Property, bool> GetDependencies(Property source)
        {
            if (!_Data.TryGetValue(source, out var affected))
                return null;
            return affected;
        }

        public IEnumerable<Property> GetGhosts() => _GhostProperties.Keys;

        public IEnumerable<Property> Sources { get { return _Data.Keys; } }

        public IEnumerable<string> SourcePathes
        {
            get {
                // Known source paths, followed by each unexplored table's owner path and then its
                // property paths.
                return _SourcePathes.Keys.Concat(
                        _UnexploredTables.SelectMany(a => a.Value.Prepend(a.Key)));
            }
        }
        #endregion
    }
}
