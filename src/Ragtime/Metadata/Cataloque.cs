/*
 * A static registry links CLR types to the metadata objects that describe them. It answers lookups
 * by type, by metadata instance, by id and by full type name. Types are registered lazily by
 * Initialize(Type), which reads the type's MetadataAttribute and resolves it to metadata. The
 * registered pair is written into every lookup map, then property types are bound to fields, forms
 * are attached and nested types are registered. Types that yield no metadata are remembered and
 * skipped afterwards. The master-to-slave map is built once, on the first GetSlaves call.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ragtime.Metadata;
using Ragtime.Unit;

namespace Ragtime.Metadata
{
    public static class Cataloque
    {
        /// <summary>
        /// Guards the whole of Initialize(Type). The lock is reentrant, so the recursive Initialize
        /// calls for location, property and nested types run inside the same hold.
        /// </summary>
        private static object _InitializeSync = new object();

        /// <summary>
        /// These six maps are kept in step by Initialize(Type, object). Only an Item that
        /// implements IHasId gets the id and full-name entries, so a registered collection can be
        /// reached only by type or by instance.
        /// </summary>
        private static ConcurrentDictionary<Type, object> _ItemsByType = new ConcurrentDictionary<Type, object>();
        private static ConcurrentDictionary<object, Type> _TypesByItem = new ConcurrentDictionary<object, Type>();
        private static ConcurrentDictionary<Guid, Item> _ItemsById = new ConcurrentDictionary<Guid, Item>();
        private static ConcurrentDictionary<Guid, Type> _TypesById = new ConcurrentDictionary<Guid, Type>();
        private static ConcurrentDictionary<string, Type> _TypesByFullName = new ConcurrentDictionary<string, Type>();
        private static ConcurrentDictionary<Type, Guid> _IdsByType = new ConcurrentDictionary<Type, Guid>();

        /// <summary>
        /// Maps a master id to its set of slaves. GetSlaves builds it once under _SlavesSync.
        /// _SlavesReady is volatile, so a reader that sees true skips the lock.
        /// </summary>
        private static Dictionary<Guid, HashSet<RefObject>> _Slaves;
        private static object _SlavesSync = new object();
        private static volatile bool _SlavesReady;

        public static IEnumerable GetItems() => _ItemsByType.Values;

        public static IEnumerable<T> GetItems<T>()
            where T : class
        {
            return _ItemsByType.Values.OfType<T>();
        }

        /// <summary>
        /// Compares each item's exact runtime type, so items whose type derives from the given type
        /// are not returned.
        /// </summary>
        public static IEnumerable<object> GetItems(Type type)
            => _ItemsByType.Values.Where(item => item.GetType() == type);

        /// <summary>
        /// Guid.Empty counts as not found without any lookup. With throwException false the caller
        /// gets null instead of an error.
        /// </summary>
        public static Item GetItem(Guid id, bool throwException = true)
        {
            if (id == Guid.Empty || !_ItemsById.TryGetValue(id, out var result))
                result = null;

            OperationError.ThrowIf(result == null && throwException, "CB7E377FA924", () => $"Item not found. Id: {id}");

            return result;
        }

        public static T GetItem<T>(Guid id, bool throwException = true)
            where T : class
        {
            // Looks up without throwing, then casts, so an item that exists but is not a T raises
            // the same not-found error as a missing id.
            var result = GetItem(id, false) as T;

            OperationError.ThrowIf(result == null && throwException, "F2B42284F19A", () => $"Item<{typeof(T).FullName}> not found. Id: {id}");

            return result;
        }

        public static T GetItem<T>(Type type, bool throwException = true)
            where T : class
        {
            object result = null;

            type = type.Unnullify();

            if (type != null)
            {
                // A type seen for the first time is registered here on demand. Initialize returns
                // null for types without usable metadata and records them in _IgnoredTypes, so
                // later calls return quickly.
                if (!_ItemsByType.TryGetValue(type, out result))
                    result = Initialize(type);
            }

            // An item that exists but is not a T is treated the same as a missing one.
            if (!(result is T) && throwException)
            {
                OperationError.ThrowIf(type == null, "CAD886C22546", () => "type == null");
                OperationError.Throw("21CACF17792B", "Для типа " + type + " метаданные типа " + type.FullName + " не найдены");
            }

            return result as T;
        }

        public static ITableLike GetTableLike(Type type, bool throwException = true)
            => GetItem<ITableLike>(type, throwException);

        /// <summary>
        /// The id is first resolved to a type through _TypesById, so only types registered with an
        /// id can be found this way.
        /// </summary>
        public static ITableLike GetTableLike(Guid typeId, bool throwException = true)
            => GetItem<ITableLike>(GetType(typeId, throwException), throwException);

        public static Type GetType(Guid id, bool throwException = true)
        {
            if (id == Guid.Empty || !_TypesById.TryGetValue(id, out var result))
                result = null;

            OperationError.ThrowIf(result == null && throwException, "A848ABA9A668", () => $"Type not found. Id: {id}");

            return result;
        }

        public static Type GetType(string fullName, bool throwException = true)
        {
            if (fullName == null || !_TypesByFullName.TryGetValue(fullName, out var result))
                result = null;

            OperationError.ThrowIf(result == null && throwException, "1685E5E53CB6", () => "Type not found. FullName: " + fullName);

            return result;
        }

        public static Type GetType(object item, bool throwException = true)
        {
            if (item == null || !_TypesByItem.TryGetValue(item, out var result))
                result = null;

            OperationError.ThrowIf(result == null && throwException, "166E93DFDFC4", () => "Type not found. Item: " + item);

            return result;
        }

        public static Guid GetId(Type type, bool throwException = true)
        {
            type = type.Unnullify();

            // If the id is missing, Initialize is tried once and the second lookup picks up the id
            // it recorded. A type whose metadata has no id ends with Guid.Empty.
            if (!_IdsByType.TryGetValue(type, out var result))
                Initialize(type);

            if (!_IdsByType.TryGetValue(type, out result))
                result = Guid.Empty;

            OperationError.ThrowIf(result == Guid.Empty && throwException, "1113921A3044", () => "Id not found. Type: " + type.FullName);

            return result;
        }

        public static IEnumerable<RefObject> GetSlaves(Guid masterTypeId)
        {
            // Double-checked build: the volatile flag lets later calls skip the lock, and the null
            // check inside it stops a second waiting thread from rebuilding the map.
            if (!_SlavesReady)
            {
                lock (_SlavesSync)
                {
                    if (_Slaves == null)
                    {
                        _Slaves = new Dictionary<Guid, HashSet<RefObject>>();

                        var vars = new List<RefObject>();

                        // Every registered RefObject with a master reference field is a slave. A
                        // fixed reference files the slave under the id of the RefObject it
                        // targets. A variable reference is set aside, because its master is not
                        // fixed.
                        foreach (var slave in GetItems<RefObject>())
                        {
                            var field = slave.MasterRefField;

                            if (field != null)
                            {
                                if (!field.IsVarReference)
                                {
                                    if (field.RefTo.TargetObject is RefObject master)
                                        AddSlave(master.Id, slave);
                                }
                                else
                                    vars.Add(slave);
                            }
                        }

                        if (vars.Count > 0)
                        {
                            // Each variable-reference slave is filed under every registered
                            // RefObject, itself included. The HashSet keeps each slave at most
                            // once per master.
                            foreach (var master in GetItems<RefObject>())
                            {
                                foreach (var slave in vars)
                                    AddSlave(master.Id, slave);
                            }
                        }
                    }

                    _SlavesReady = true;
                }
            }

            // An unknown id returns an empty array rather than null.
            if (_Slaves.TryGetValue(masterTypeId, out var slaves))
                return slaves;

            return new RefObject[0];
        }

        /// <summary>
        /// Expects _Slaves to exist already. GetSlaves creates it and calls this method while
        /// holding _SlavesSync.
        /// </summary>
        internal static void AddSlave(Guid masterId, RefObject slave)
        {
            if (!_Slaves.TryGetValue(masterId, out var slaves))
            {
                slaves = new HashSet<RefObject>();
                _Slaves[masterId] = slaves;
            }

            slaves.Add(slave);
        }

        public static void Initialize(Assembly assembly)
        {
            // Anonymous types are skipped. Every other type goes through Initialize(Type), which
            // ignores types that have no MetadataAttribute.
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAnonymous()))
                Initialize(type);
        }

        public static void Initialize(Runtime.Unit unit)
        {
            foreach (var type in unit.NamedTypes)
                Initialize(type);
        }

        /// <summary>
        /// Holds types found to have no usable metadata. They are checked first, so the attribute
        /// of such a type is read at most once.
        /// </summary>
        private static ConcurrentDictionary<Type, bool> _IgnoredTypes = new ConcurrentDictionary<Type, bool>();

        public static object Initialize(Type type)
        {
            lock (_InitializeSync)
            {
                if (_IgnoredTypes.ContainsKey(type))
                    return null;

                if (_ItemsByType.TryGetValue(type, out var result))
                    return result;

                // Only the first MetadataAttribute declared directly on the type is used, because
                // inherit is false.
                var attr = type.GetCustomAttributes(false).OfType<MetadataAttribute>().FirstOrDefault();

                if (attr == null)
                {
                    _IgnoredTypes.TryAdd(type, true);

                    return null;
                }

                // Metadata comes from one of two sources. The first is a compressed payload, used
                // only when Actual is set. The second is a Location type plus a Path that names an
                // item or collection inside that type's metadata. A Value with Actual false gives
                // null, and the type is ignored.
                if (attr.Value != null)
                {
                    if (attr.Actual)
                        result = MetadataObject.FromCompressed(attr.Value, false) as Item;
                }
                else if (attr.Location != null && attr.Path != null)
                {
                    // The location type is registered first, recursively and under the same lock,
                    // so that its metadata can be navigated by path.
                    var storage = Initialize(attr.Location) as Item;

                    if (storage != null)
                    {
                        // For a collection the last path segment names a child collection. For
                        // example, Path "Tables[Orders].Fields" returns the Fields collection of
                        // the item Orders in Tables.
                        if (attr.Collection)
                            result = (Initialize(attr.Location) as Item).GetCollection(attr.Path);
                        else
                            result = storage.GetItem(attr.Path);
                    }
                }

                if (result == null)
                {
                    _IgnoredTypes.TryAdd(type, true);

                    return null;
                }

                Initialize(type, result);

                return result;
            }
        }

        /// <summary>
        /// Registers a type and metadata pair in every map and wires it up. Either argument may be
        /// null, in which case the maps keyed by it are skipped. Initialize(Type) calls this, and
        /// callers may also call it directly with metadata they built.
        /// </summary>
        public static void Initialize(Type type, object metadataSomething)
        {
            if (type != null)
                _ItemsByType[type] = metadataSomething;

            if (metadataSomething != null)
                _TypesByItem[metadataSomething] = type;

            if (type != null && metadataSomething is IHasType has)
                has.SetType(TypeInfo.Create(type));

            var item = metadataSomething as Item;

            // Only Item instances that implement IHasId are indexed by id. A registered id must
            // not be Guid.Empty, or registration throws.
            var id = (item as IHasId)?.Id;

            if (id != null)
            {
                OperationError.ThrowIf(id == Guid.Empty, "E92C565F7ADE", () => "Id метаданных не присвоен. type: " + type.FullName);

                _ItemsById[id.Value] = item;

                if (type != null)
                {
                    _IdsByType[type] = id.Value;
                    _TypesById[id.Value] = type;
                    _TypesByFullName[type.FullName] = type;
                }
            }

            // Properties and forms are bound after the maps are filled, so recursive lookups made
            // while binding already find this type.
            InitializeProperties(type, metadataSomething);
            InitializeForms(metadataSomething);

            if (type != null)
            {
                // Nested types are registered too. Each is handled on its own and is ignored if it
                // has no MetadataAttribute.
                foreach (var nested in type.GetNestedTypes())
                    Initialize(nested);
            }
        }

        /// <summary>
        /// Matches the type's instance properties, public and non-public, by name against the
        /// fields of a table-like item or the items of a collection. Each matched item receives the
        /// property's CLR type. Other kinds of metadata are left untouched.
        /// </summary>
        private static void InitializeProperties(Type type, object metadata)
        {
            if (type == null)
                return;

            Func<string, Item> get;

            if (metadata is ITableLike table)
                get = name => table.Fields.TryGet(name);
            else if (metadata is Collection collection)
                get = name => collection.TryGetItem(name);
            else
                return;

            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            foreach (var prop in type.GetProperties(flags))
            {
                var item = get(prop.Name);

                if (item != null)
                {
                    // The property type is registered first, so that its metadata can be found by
                    // the lookups below.
                    Initialize(prop.PropertyType);
                    (item as IHasType)?.SetType(TypeInfo.Create(prop.PropertyType));
                    (item as Field)?.SetupAsPureVirtual(prop.GetCustomAttributes(false).OfType<VirtualFieldAttribute>().FirstOrDefault());

                    if (item is FieldBase f)
                    {
                        // References and virtual fields have a companion property named by
                        // FieldBase.GetColName, and its type becomes the type of the reference
                        // target. For a virtual field this happens only when the companion type's
                        // metadata is IReferencable.
                        if (f.IsReference || (f is Field vf && vf.IsVirtual))
                        {
                            var prop2 = type.GetProperty(FieldBase.GetColName(f.Name), flags);
                            if (prop2 != null)
                            {
                                Initialize(prop2.PropertyType);
                                var item2 = GetItem<Item>(prop2.PropertyType, false);
                                if (f.IsReference || (item2 != null && item2 is IReferencable))
                                    ((IHasType)f.RefTo).SetType(TypeInfo.Create(prop2.PropertyType));
                            }
                        }
                        else if (f.IsLink)
                        {
                            // A link uses the property named after its LinkTo target. If that
                            // property is missing, or its type's metadata is not ILinkable, the
                            // link is switched off.
                            bool isLink = false;
                            var prop2 = type.GetProperty(f.LinkTo.Name, flags);
                            if (prop2 != null)
                            {
                                Initialize(prop2.PropertyType);
                                var item2 = GetItem<Item>(prop2.PropertyType, false);
                                if (item2 != null && item2 is ILinkable)
                                {
                                    ((IHasType)f.LinkTo).SetType(TypeInfo.Create(prop2.PropertyType));
                                    isLink = true;
                                }
                            }
                            if (!isLink)
                                f.LinkTo.Active = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forms grouped by metadata id. An id with no entry yields an empty sequence, so SetForms
        /// always receives a non-null value.
        /// </summary>
        private static ILookup<Guid, Form> _Forms = Enumerable.Empty<Form>().ToLookup(x => Guid.Empty);

        private static void InitializeForms(object metadata)
        {
            // Only IMetadataObject items whose Ui implements IHasForms receive forms.
            if (!(metadata is IMetadataObject metadataObject))
                return;

            if (!(metadataObject.Ui is IHasForms has))
                return;

            has.SetForms(_Forms[metadataObject.Id]);
        }
    }
}
