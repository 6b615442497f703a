using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using LinqToDB;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Коллекция свойств представления на нетривиальном основании
    /// </summary>
    public struct Traits
    {
        /// <summary>
        /// Список всех свойств
        /// </summary>
        private List<ITrait> _All;

        /// <summary>
        /// Список достаканных свойств из источника
        /// </summary>
        public Dictionary<Type, ITrait> Cached
            => Utils.Cached(ref _Cached, () => new Dictionary<Type, ITrait>());
        /// <summary>
        /// Per-type cache; a null value records that the trait was looked up and is absent, so it
        /// is not fetched again.
        /// </summary>
        private Dictionary<Type, ITrait> _Cached;

        /// <summary>
        /// Список удалённых
        /// </summary>
        private HashSet<Type> _Removed;

        /// <summary>
        /// Установка функций запроса свойств
        /// </summary>
        /// <param name="ownerType">Тип владельца</param>
        /// <param name="traitType">Тип свойства</param>
        /// <param name="value">Обработчик</param>
        public static void SetQueryTraitHandle(Type ownerType, Type traitType, Func<IRefObject, ITrait> value)
            => _QueryTraitHandlers.TryAdd((ownerType, traitType), value);
        /// <summary>
        /// TryAdd keeps the first handler registered for an owner/trait pair; later registrations
        /// for the same pair are silently ignored.
        /// </summary>
        private static ConcurrentDictionary
            <(Type ownerType, Type traitType), Func<IRefObject, ITrait>>
            _QueryTraitHandlers = new ConcurrentDictionary
            <(Type ownerType, Type traitType), Func<IRefObject, ITrait>>();
        /// <summary>
        /// Перечисление всех свойств
        /// </summary>
        /// <param name="owner">Текущий владелец свойств</param>
        /// <param name="withTableParts">Признак загрузки табличных частей</param>
        public IEnumerable<ITrait> GetAll(IRefObject owner, bool withTableParts = false)
        {
            // Only non-null traits are returned, in the order of the registered trait types for
            // the owner's runtime type.
            var result = new List<ITrait>();
            // No trait types registered: returns empty without opening the database scope.
            var traitTypes = Trait.GetTypes(owner.GetType());
            if (traitTypes.Length != 0)
                using (Database.UseMarsClone())
                    foreach (var traitType in traitTypes)
                    {
                        // Cached nulls count as known-absent and are skipped without a new query.
                        ITrait trait;
                        // Проверяем наличие кешированного экземпляра
                        if (_Cached != null && _Cached.TryGetValue(traitType, out trait))
                        {
                            if (trait != null) result.Add(trait);
                        }
                        else
                        {
                            trait = Trait.TryGetOne(traitType, owner.Ref, withTableParts);
                            // The registered handler is a fallback, consulted only when storage
                            // returns null.
                            if (trait == null && _QueryTraitHandlers.TryGetValue((owner.GetType(), traitType), out var fetchTrait))
                                trait = fetchTrait(owner);
                            // The result is cached even when null, so a handler returning null is
                            // not retried on the next call.
                            Cached[traitType] = trait; if (trait != null) result.Add(trait);
                        }
                    }
            return result;
        }

        /// <summary>
        /// Перечисление всех действующих свойств
        /// </summary>
        /// <param name="owner">Текущий владелец свойств</param>
        public IEnumerable<ITrait> GetActive(IRefObject owner)
        {
            // Traits is a struct; the lambda cannot capture this, so a copy is taken. Removals
            // made after the query is built are not seen by it.
            var self = this;
            return GetAll(owner).Where(a => !self.Removed(a));
        }

        /// <summary>
        /// Получение конкретного типа свойства
        /// </summary>
        /// <typeparam name="TraitType">Тип свойства</typeparam>
        /// <param name="owner">Текущий владелец свойств</param>
        /// <param name="create">Создать если отсутствует</param>
        /// <param name="withTableParts">Признак загрузки табличных частей</param>
        public TraitType Get<TraitType>(IRefObject owner, bool create, bool withTableParts = false)
            where TraitType : ITrait
            => (TraitType)Get(owner, typeof(TraitType), create, withTableParts);

        /// <summary>
        /// Получение конкретного типа свойства
        /// </summary>
        /// <param name="owner">Текущий владелец свойств</param>
        /// <param name="traitType">Тип свойства</param>
        /// <param name="create">Создать если отсутствует</param>
        /// <param name="withTableParts">Признак загрузки табличных частей</param>
        public ITrait Get(IRefObject owner, Type traitType, bool create, bool withTableParts = false)
        {
            // Unlike GetAll, a cached null is not trusted here: it falls through to create when
            // requested.
            var cached = false;

            // Пробуем получить из кэша
            if(Cached.TryGetValue(traitType, out var value)) cached = true;

            // Запись о свойстве не найдена, известно было, что объект был удалён
            if (cached && Removed(traitType)) value = null;

            // Пробуем достать конкретный тип из хранилища
            if(!cached)
                value = Trait.TryGetOne(traitType, owner.Ref, withTableParts);

            // Если отсутствует, создаем новое по требованию
            if (value == null && create)
            {
                // Requires a public parameterless constructor on traitType.
                value = (ITrait)System.Activator.CreateInstance(traitType);
                // В любом случае самый последний присваиваемый обязан удалить  в списке удалённых
                Unremove(traitType);
            }

            // Owner is assigned on every call, including cache hits.
            Cached[traitType] = value;
            if(value != null) value.Owner = owner;
            return value;
        }

        /// <summary>
        /// Установка свойства
        /// </summary>
        /// <param name="owner">Текущий владелец свойств</param>
        /// <param name="value">Устанавливаемое значение</param>
        public void Set(IRefObject owner, ITrait value)
        {
            // Keyed by runtime type, so a subclass instance is cached under its own type, not its
            // base. A null value throws.
            var traitType = value.GetType();
            Unremove(traitType);
            value.Owner = owner;
            Cached[traitType] = value;
        }

        /// <summary>
        /// Пометка на удаление свойства
        /// </summary>
        /// <typeparam name="TraitType">Удаляемый тип свойства</typeparam>
        public void Remove<TraitType>()
        {
            // Only marks the type; the cached instance stays so Store can later call Delete on it.
            var traitType = typeof(TraitType);
            if (_Removed == null) _Removed = new HashSet<Type>();
            _Removed.Add(traitType);
        }

        /// <summary>
        /// Признак удаления свойства
        /// </summary>
        /// <typeparam name="TraitType">Тип проверяемого свойства</typeparam>
        public bool Removed<TraitType>() => Removed(typeof(TraitType));

        /// <summary>
        /// Признак удаления свойства
        /// </summary>
        /// <param name="traitType">Тип проверяемого свойства</param>
        public bool Removed(Type traitType)
        {
            if (_Removed == null) return false;
            return _Removed.Contains(traitType);
        }

        /// <summary>
        /// Признак удаления свойства
        /// </summary>
        /// <param name="value">Проверяемое свойство</param>
        public bool Removed(ITrait value)
        {
            // A null trait is never treated as removed.
            if (value == null || _Removed == null) return false;
            return _Removed.Contains(value.GetType());
        }

        /// <summary>
        /// Обнуление признака удаления
        /// </summary>
        /// <param name="traitType">Тип свойства</param>
        private void Unremove(Type traitType)
        {
            if (_Removed != null)
                _Removed.Remove(traitType);
        }
    }

    /// <summary>
    /// Набор свойств
    /// </summary>
    public static class Trait
    {
        /// <summary>
        /// Методы интерфейса в привязке к объекту
        /// </summary>
        public static class CodeHelper
        {
            /// <summary>
            /// Подготовка нового объекта представления
            /// </summary>
            /// <param name="owner">Владелец</param>
            /// <param name="sourceRef">Ссылка на копируемый объект</param>
            public static void MakeNew(IRefObject owner, Guid sourceRef)
            {
                // Null owner is a no-op here and in the hooks below.
                if (owner == null) return;
                foreach (var v in owner.Traits.GetActive(owner)) v.MakeNew(owner, sourceRef);
            }

            /// <summary>
            /// Завершение необходимых инициализаций
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void Complete(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var v in owner.Traits.GetActive(owner)) v.Complete(owner);
            }

            /// <summary>
            /// Код вычисляемых полей
            /// </summary>
            /// <param name="owner">Владелец</param>
            /// <param name="sources">Исходники</param>
            /// <param name="setResult">Сценарий сохранения результата</param>
            public static void Calculate(IRefObject owner, IEnumerable<string> sources, Action<IEnumerable<string>> setResult)
            {
                if (owner == null) return;
                // setResult is called once per active trait, with that trait's result.
                foreach (var v in owner.Traits.GetActive(owner)) setResult(v.Calculate(owner, sources));
            }

            /// <summary>
            /// Проверка корректности объекта при его сохранении
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void Validate(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var v in owner.Traits.GetActive(owner)) v.Validate(owner);
            }

            /// <summary>
            /// Вычисление правил объекта при его сохранении
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void ApplyRules(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var v in owner.Traits.GetActive(owner)) v.ApplyRules(owner);
            }

            /// <summary>
            /// Обработка до сохранения объекта
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void BeforeStore(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var v in owner.Traits.GetActive(owner)) v.BeforeStore(owner);
            }

            /// <summary>
            /// Сохранение объекта представления
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void Store(IRefObject owner)
            {
                if (owner == null) return;
                // Uses GetAll, not GetActive: removed traits still need to be visited so they are
                // deleted rather than silently skipped.
                foreach (var x in owner.Traits.GetAll(owner))
                {
                    if (!owner.Traits.Removed(x)) x.Store(owner);
                    else x.Delete(owner);
                }
            }

            /// <summary>
            /// Обработка до удаления объекта
            /// </summary>
            /// <param name="ownerType">Тип владельца</param>
            /// <param name="ownerRef">Ссылка на владелец</param>
            /// <param name="getOwner">Методы получения владельца</param>
            public static void BeforeDelete(Type ownerType, Guid ownerRef,
                Func<IRefObject> getOwner)
            {
                // Works from the owner type and reference alone; each trait type must expose a
                // static "ΞBeforeDelete" matching dDelete.
                var traits = GetTypes(ownerType);
                foreach (var traitType in traits)
                    StaticReflection.GetDelegate<dDelete>(traitType, "ΞBeforeDelete", true)(ownerRef, getOwner);
            }

            /// <summary>
            /// Удаление объекта представления
            /// </summary>
            /// <param name="ownerType">Тип владельца</param>
            /// <param name="ownerRef">Ссылка на владельца</param>
            /// <param name="getOwner">Методы получения владельца</param>
            public static void Delete(Type ownerType, Guid ownerRef,
                Func<IRefObject> getOwner)
            {
                // Each registered trait type must expose a static "ΞDelete" with the dDelete
                // signature.
                var traits = GetTypes(ownerType);
                foreach (var traitType in traits)
                    StaticReflection.GetDelegate<dDelete>(traitType, "ΞDelete", true)(ownerRef, getOwner);
            }

            /// <summary>
            /// Обработка до вывода объекта из действия
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void BeforeKill(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var trait in owner.Traits.GetActive(owner)) trait.BeforeKill(owner);
            }

            /// <summary>
            /// Обработка после вывода объекта из действия
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void AfterKill(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var trait in owner.Traits.GetActive(owner)) trait.AfterKill(owner);
            }

            /// <summary>
            /// Обработка до возврата объекта в действие
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void BeforeRevive(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var trait in owner.Traits.GetActive(owner)) trait.BeforeRevive(owner);
            }

            /// <summary>
            /// Обработка после возврата объекта в действие
            /// </summary>
            /// <param name="owner">Владелец</param>
            public static void AfterRevive(IRefObject owner)
            {
                if (owner == null) return;
                foreach (var trait in owner.Traits.GetActive(owner)) trait.AfterRevive(owner);
            }
        }

        /// <summary>
        /// Вспомогательные методы для сериализации
        /// </summary>
        internal static class Serialization
        {
            /// <summary>
            /// Выдать список свойств при сериализации в JSON
            /// </summary>
            /// <param name="metadata">Метаданные сериализуемого объекта</param>
            /// <param name="settings">Параметры сериализации</param>
            private static IEnumerable<JsonProperty> CreateProperties(ITableLike metadata, SerializerSettings settings)
            {
                // Emitted only at depth 1 or more and for metadata that has UseTraits set.
                if ((int)settings.Depth >= 1 && metadata.UseTraits)
                    yield return new JsonProperty
                    {
                        PropertyName = "Traits",
                        PropertyType = typeof(TraitItem[]),
                        Readable = true,
                        Writable = true,
                        ValueProvider = new TraitsValueProvider(),
                        Converter = new TraitsValueConverter(),
                        ShouldDeserialize = o => true,
                        ShouldSerialize = o => true,
                    };
            }

            /// <summary>
            /// Выполнить инициализацию класса
            /// </summary>
            [Init]
            private static void Initialize()
            {
                // Runs as an [Init] hook, registering the Traits property for every serialised
                // object.
                Ragtime.Serialization.Service.RegisterPropertyProvider(new PropertyProvider(CreateProperties));
            }

            /// <summary>
            /// Свойство в JSON-объекте
            /// </summary>
            private class TraitItem
            {
                /// <summary>
                /// Идентификатор типа свойства
                /// </summary>
                public Guid TypeId { get; set; }

                /// <summary>
                /// Данные свойства
                /// </summary>
                public object Data { get; set; }
            }

            /// <summary>
            /// Провайдер значений для свойства JSON-объекта, ссылающегося
            /// на список dynamic-свойств объекта представления
            /// </summary>
            private class TraitsValueProvider : IValueProvider
            {
                object IValueProvider.GetValue(object _target)
                {
                    var target = _target as IRefObject;
                    var active = target?.Traits.GetActive(target)?.ToArray();
                    // An empty set is written as null, not as an empty array. A non-IRefObject
                    // target leaves active null, and the following Select is then reached with it.
                    if (active?.Length == 0) return null;
                    return active.Select(a => new TraitItem
                    {
                        TypeId = a.TypeId,
                        Data = a,
                    }).ToArray();
                }

                void IValueProvider.SetValue(object _target, object _value)
                {
                    var target = _target as IRefObject;
                    var value = _value as TraitItem[];
                    if (target == null || value == null) return;
                    // Each item goes through Set, which clears any removal mark and replaces the
                    // cached trait of that type; traits absent from the JSON are left untouched.
                    foreach (var x in value) target.Traits.Set(target, x.Data as ITrait);
                }
            }

            /// <summary>
            /// Конвертер свойства JSON-объекта, ссылающегося на список
            /// dynamic-свойств объекта представления
            /// </summary>
            private class TraitsValueConverter : JsonConverter
            {
                public override bool CanConvert(Type objectType) => objectType == typeof(TraitItem[]);

                public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                {
                    // Undefined or null input gives null, which SetValue then ignores.
                    var j = JToken.ReadFrom(reader);
                    if (j.Type.In(JTokenType.Undefined, JTokenType.Null)) return null;
                    var items = new List<TraitItem>();
                    var a = j as JArray;
                    foreach (var c in a.Children().Cast<JObject>())
                    {
                        // TypeId must parse as a GUID and resolve to a type, or reading fails;
                        // Data is deserialised as that type.
                        var typeId = Guid.Parse((string)c.Property(nameof(TraitItem.TypeId)));
                        var type = Cataloque.GetType(typeId, true);
                        var data = c.Property(nameof(TraitItem.Data)).Value.ToObject(type, serializer);
                        items.Add(new TraitItem { TypeId = typeId, Data = data });
                    }
                    return items.ToArray();
                }

                public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                {
                    // Default serialisation of the TraitItem array, so TypeId and Data appear
                    // under their property names, matching what ReadJson reads.
                    serializer.Serialize(writer, value);
                }
            }
        }

        /// <summary>
        /// Свойства тривиального типа для объектов представления
        /// </summary>
        private static ConcurrentDictionary<Type, Type[]> _ByOwnerType =
            new ConcurrentDictionary<Type, Type[]>();

        /// <summary>
        /// Выполнить инициализацию класса
        /// </summary>
        /// <param name="unit">Сборка</param>
        public static void Initialize(Ragtime.Runtime.Unit unit)
        {
            // Safe to call once per unit; a second call for the same unit appends its trait types
            // again, producing duplicates.
            var types = unit.NamedTypes;
            // Собираем все свойства
            foreach (var type in types)
            {
                var attr = type.GetCustomAttributes(false)
                    .OfType<TraitAttribute>().FirstOrDefault();
                // Only the first TraitAttribute on a type is honoured.
                if (attr == null) continue;
                // Регистрация найденного свойства в соответствии с типом на которого распространяется
                _ByOwnerType.AddOrUpdate(attr.OwnerType,
                    new Type[] { type },
                    (ownerType, old) => old.Append(type).ToArray());
            }
        }

        /// <summary>
        /// Признак существования свойств для указанного типа объектов
        /// </summary>
        /// <param name="ownerType">Тип объекта - владельца свойств</param>
        public static bool Exists(Type ownerType)
            => _ByOwnerType.TryGetValue(ownerType, out var types) && types != null && types.Length != 0;

        /// <summary>
        /// Список свойств указанного типа объектов
        /// </summary>
        /// <param name="ownerType">Тип объекта - владельца свойств</param>
        public static Type[] GetTypes(Type ownerType)
            => _ByOwnerType.TryGetValue(ownerType, out var types) ? types : new Type[0];

        /// <summary>
        /// Загрузка свойств по ссылке владельца
        /// </summary>
        /// <param name="ownerRef">Ссылка владельца</param>
        /// <param name="withTableParts">Признак загрузки табличных частей</param>
        /// <param name="traitType">Тип свойства</param>
        public static ITrait TryGetOne(Type traitType, Guid ownerRef, bool withTableParts = false)
            => StaticReflection.GetDelegate<dGet>(traitType, "TryGet", true)(ownerRef, withTableParts);

        /// <summary>
        /// Поиск свойства по ссылке владельца
        /// </summary>
        /// <param name="ownerRef">Ссылка владельца</param>
        /// <param name="withTableParts">Признак загрузки табличных частей</param>
        private delegate ITrait dGet(Guid ownerRef, bool withTableParts);

        /// <summary>
        /// Удаление свойств по ссылке владельца
        /// </summary>
        /// <param name="ownerRef">Ссылка владельца</param>
        /// <param name="getOwner">Метод получения владельца</param>
        private delegate void dDelete(Guid ownerRef, Func<IRefObject> getOwner);
    }

    /// <summary>
    /// Атрибут трэйта
    /// </summary>
    public class TraitAttribute : Attribute
    {
        /// <summary>
        /// Владелец данного трэйта
        /// </summary>
        public readonly Type OwnerType;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="ownerType">Тип владельца</param>
        public TraitAttribute(Type ownerType) => OwnerType = ownerType;
    }
}
