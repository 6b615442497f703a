/*
 * Finds guard types in a loaded unit and creates guard instances on demand. Initialize records the
 * concrete subclasses of Guard<> in a static set, and All creates a new instance of each recorded
 * type on every enumeration. For returns the guard exposed by a catalogued type's static Guard
 * property.
 */
using Ragtime.Metadata;
using Ragtime.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Security
{
    public class Guards
    {
        public static void Initialize(Ragtime.Runtime.Unit unit)
        {
            // The set ignores duplicates, so initializing the same unit twice adds nothing.
            foreach (var type in unit.NamedTypes.Where(_IsGuard))
                _Guards.Add(type);
        }
        public IEnumerable<T> GetAll<T>() => All.OfType<T>();
        public IEnumerable<Type> GetAllTypes() => _Guards;

        internal static IEnumerable<_IGuard> All => _Guards.Select(a => (_IGuard)System.Activator.CreateInstance(a));

        public static IGuard For(Guid typeId)
        {
            var type = Cataloque.GetType(typeId, true);
            var hasStaticGuardProperty = StaticReflection.HasStaticProperty(type, "Guard");
            // Types without a static Guard property have no guard; null is returned.
            if (!hasStaticGuardProperty)
                return null;

            return StaticReflection.GetStaticValue<IGuard>(type, "Guard");
        }

        /// <summary>
        /// Creates guard instances in turn until one has a matching id; null if there is none.
        /// </summary>
        public static IGuard ById(Guid guardId) => All.FirstOrDefault(a => a.Id == guardId) as IGuard;

        #region Configuration

        static HashSet<Type> _Guards = new HashSet<Type>();

        /// <summary>
        /// Accepts only concrete, non-generic types with Guard&lt;&gt; in their ancestry.
        /// SelfGuard, for example, qualifies because its base type Guard&lt;IAny&gt; is built from
        /// Guard&lt;&gt;.
        /// </summary>
        internal static bool _IsGuard(Type type)
        {
            if (type == null) return false;
            if (type.IsAbstract || type.IsGenericType) return false;
            if (_IsGuardType(type.BaseType)) return true;
            return _IsGuard(type.BaseType);
        }

        internal static bool _IsGuardType(Type type)
        {
            if (type == null) return false;
            if (type.IsGenericType &&
                type.GetGenericTypeDefinition() == typeof(Guard<>)) return true;
            return _IsGuardType(type.BaseType);
        }
        #endregion
    }
}
