namespace Ragtime.RefObject
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;

    using LinqToDB;
    using LinqToDB.Linq;

    using Ragtime.Data;
    using Ragtime.Data.Hierarchy;
    using Ragtime.EditLock;
    using Ragtime.Metadata;
    using Ragtime.Serialization;
    using Ragtime.StateModel;
    using Ragtime.ViewModel;

    /// <summary>Обертка над библиотекой доступа к данным</summary>
    public static class Data
    {
        private delegate IReferencable dGet(Guid @ref, bool withTableParts);
        private delegate void dDelete(Guid @ref);
        private delegate IQueryable<T> dIQueryable_T<T>();
        private delegate ITable<T> dITable_T<T>();

        /// <summary>Создает новый объект $</summary>
        /// <param name="typeId">Id типа объекта ссылочных данных</param>
        /// <returns>Созданный объект</returns>
        public static IRefObject New(Guid typeId) => Activator.CreateInstance(GetType(typeId)) as IRefObject;

        /// <summary>Получает тип по Id метаданного типа</summary>
        public static Type GetType(Guid typeId) => Cataloque.GetType(typeId);

        /// <summary>Получает тип по Id метаданного типа. Если тип TableSource, возвращает пустую ссылку</summary>
        public static Type TryGetType(Guid typeId) => Cataloque.GetType(typeId, false);

        /// <summary>Получает алгоритм доступа к объектам метаданного типа</summary>
        public static Ragtime.Security.IGuard GetGuard(Guid typeId) => GetType(typeId).GetStaticValue<Ragtime.Security.IGuard>("Guard");

        /// <summary>Загружает из базы данных объект ссылочных данных</summary>
        /// <param name="typeId">Id типа объекта ссылочных данных</param>
        /// <param name="ref">Ссылка на объект</param>
        /// <param name="withTableParts">Если значение истина - будут загружены табличные части</param>
        /// <returns>Загруженный объект или пустая ссылка</returns>
        public static IReferencable Get(Guid typeId, Guid @ref, bool withTableParts = false) => Get(GetType(typeId), @ref, withTableParts);

        /// <inheritdoc cref="Get(Guid, Guid, bool)"/>
        public static IReferencable Get(Type type, Guid @ref, bool withTableParts = false) => type.GetDelegate<dGet>("Get")(@ref, withTableParts);

        /// <inheritdoc cref="Get(Guid, Guid, bool)"/>
        public static IReferencable Get<T>(Guid @ref, bool withTableParts = false) => Get(typeof(T), @ref, withTableParts);

        /// <summary>Загружает из базы данных объект ссылочных данных</summary>
        /// <param name="typeId">Id типа объекта ссылочных данных</param>
        /// <param name="ref">Ссылка на объект</param>
        /// <returns>Загруженный объект или пустая ссылка</returns>
        public static IReferencable TryGet(Guid typeId, Guid @ref) => TryGet(TryGetType(typeId), @ref);

        /// <inheritdoc cref="TryGet(Guid, Guid)"/>
        public static IReferencable TryGet(Type type, Guid @ref)
        {
            if (type == null) return null;

            return type.GetDelegate<dGet>("TryGet")(@ref, false);
        }

        /// <inheritdoc cref="TryGet(Guid, Guid)"/>
        public static IReferencable TryGet<T>(Guid @ref) => TryGet(typeof(T), @ref);

        /// <summary>Удаляет объект $</summary>
        /// <param name="type">Тип удаляемого объекта</param>
        /// <param name="ref">Удаляемый объект</param>
        public static void Delete(Guid typeId, Guid @ref) => Delete(GetType(typeId), @ref);

        /// <inheritdoc cref="Delete(Guid, Guid)"/>
        public static void Delete(Type type, Guid @ref) => type.GetDelegate<dDelete>("Delete")(@ref);

        /// <summary>Получает объект ссылочных данных по внешней ссылке</summary>
        /// <param name="type">Тип документа</param>
        /// <param name="externalRef">Внешняя ссылка</param>
        /// <param name="withTableParts">Если значение истина - будут загружены табличные части</param>
        /// <returns>Загруженный объект или пустая ссылка</returns>
        public static IReferencable TryGetByExternalRef(Type type, string externalRef, bool withTableParts = false)
        {
            if (externalRef.IsNullOrEmpty()) return null;

            var set = Table<IHasExternalRef>(type);

            var familyRef = set.Where(_ => _.ExternalRef == externalRef).Select(_ => _.FamilyRef).FirstOrDefault();
            if (familyRef.IsNullOrEmpty()) familyRef = Edition.Records().Where(_ => _.OwnerExternalRef == externalRef).Select(_ => _.OwnerRef).FirstOrDefault();
            if (familyRef.IsNullOrEmpty()) return null;

            return Get(type, familyRef, withTableParts);
        }

        /// <inheritdoc cref="TryGetByExternalRef(Type, string, bool)"/>
        public static IReferencable TryGetByExternalRef(Guid typeId, string externalRef, bool withTableParts = false)
            => TryGetByExternalRef(GetType(typeId), externalRef, withTableParts);

        /// <inheritdoc cref="TryGetByExternalRef(Type, string, bool)"/>
        public static T TryGetByExternalRef<T>(string externalRef, bool withTableParts = false)
            where T: class, IReferencable
            => TryGetByExternalRef(typeof(T), externalRef, withTableParts) as T;

        /// <summary>Загружает из базы данных конкретную редакцию объекта $</summary>
        /// <remarks>Выбрасывает исключение, если редакция не найдена</remarks>
        /// <param name="typeId">Id типа объекта $</param>
        /// <param name="ref">Ссылка на объект</param>
        /// <param name="edition">Номер редакции</param>
        /// <returns>Запрошенная редакция объекта $</returns>
        public static IRefObject GetEdition(Guid typeId, Guid @ref, int edition)
        {
            var result = TryGetEdition(typeId, @ref, edition);

            OperationError.ThrowIf(result == null, "386777B6F637", () => $"Редакция не найдена. TypeId:{typeId}, Edition: {edition}");
            return result;
        }

        /// <summary>Загружает из базы данных конкретную редакцию объекта $</summary>
        /// <param name="typeId">Id типа объекта $</param>
        /// <param name="ref">Ссылка на объект</param>
        /// <param name="edition">Номер редакции</param>
        /// <returns>Запрошенная редакция объекта $ или пустая ссылка, если редакция не найдена</returns>
        public static IRefObject TryGetEdition(Guid typeId, Guid @ref, int edition)
        {
            IRefObject result = Get(typeId, @ref) as IRefObject;

            if ((result as IHasEditions)?.Edition == edition) return result;
            return Edition.TryGet(GetType(typeId), typeId, @ref, edition) as IRefObject;
        }

        /// <summary>Возвращает редакцию объекта, которая была создана перед указанным временем</summary>
        public static IHasEditions GetEditionAt(Guid typeId, Guid @ref, DateTimeOffset date)
        {
            var type = GetType(typeId);
            IHasEditions family = Get(type, @ref) as IHasEditions;

            if (family.CreateEditionDate.IsNotNullOrEmpty() && family.CreateEditionDate <= date) return family;

            return Edition.CodeHelper.TryGetAt(typeId, type, @ref, date) as IHasEditions ?? family;
        }

        /// <summary>Получает таблицу для выборки объектов типа ссылочных данных</summary>
        /// <remarks>Корректно используется для запроса с подгруженой табличной частью</remarks>
        /// <typeparam name="T">Тип объекта, который хранится в таблице</typeparam>
        /// <returns>Таблица для запроса с выборкой объекта данного типа</returns>
        public static ITable<T> Table<T>() where T : class, IRefObject => Table<T>(typeof(T));

        /// <summary>Получает таблицу для выборки объектов по типу ссылочных данных</summary>
        public static ITable<T> Table<T>(Type entityType) => entityType.GetDelegate<dITable_T<T>>("Table")();

        /// <summary>Получает таблицу для выборки объектов по Id типа ссылочных данных</summary>
        public static ITable<T> Table<T>(Guid typeId) => Table<T>(GetType(typeId));


        /// <summary>Получает таблицу для выборки объектов по Id типа ссылочных данных</summary>
        public static ITable<T> Table<T>(RefObject metadata) => Table<T>(GetType(metadata.Id));

        /// <summary>Получает таблицу для выборки объектов по Id типа табличной части</summary>
        public static ITable<T> Table<T>(TablePart tablePart) => Table<T>(GetType(tablePart.Id));

        #region Иерархия
        /// <inheritdoc cref="Ragtime.Data.Hierarchy.Service.GetTree{T}(Guid)"/>
        public static Tree GetTree<T>(Guid? rootRef = default, Guid[] childRefs = null)
            where T : IRefObject, IHasHierarchy
        {
            var typeId = Cataloque.GetId(typeof(T));
            return Ragtime.Data.Hierarchy.Service.GetTree(typeId, () => Table<IHasHierarchy>(typeId), rootRef, childRefs);
        }

        /// <inheritdoc cref="Ragtime.Data.Hierarchy.Service.GetTree{T}(Guid)"/>
        public static Tree GetTree(Type entityType, Guid? rootRef = default, Guid[] childRefs = null)
        {
            var typeId = Cataloque.GetId(entityType);
            return Ragtime.Data.Hierarchy.Service.GetTree(typeId, () => Table<IHasHierarchy>(typeId), rootRef, childRefs);
        }
        #endregion

        /// <summary>Инициализация сохранения объекта из снимка</summary>
        /// <remarks>Используется, когда пользователь запустил процедуру редактирования объекта, и заметил, что
        /// он был отредактирован другим пользователем</remarks>
        public static T FromSnapshot<T>(Guid typeId, string snapshot)
            where T: class
        {
            if (snapshot.IsNullOrEmpty()) return default;
            return (T)Ragtime.Serialization.Service.Deserialize(GetType(typeId), snapshot, default(SerializerSettings));
        }

        /// <summary>Захватывает блокировку на объект $</summary>
        /// <remarks>Если объект был перезаписан другим пользователем, то статус блокировки будет Outdated</remarks>
        /// <param name="typeId">Id типа объекта</param>
        /// <param name="ref">Ссылка на объект</param>
        /// <param name="ver">Версия объекта</param>
        /// <param name="id">Id блокировки</param>
        public static EditLock.Lock ObtainLock(Guid typeId, Guid @ref, Guid ver, Guid id)
        {
            var entity = Get(typeId, @ref) as IRefObject;
            entity.Guard.CheckPermission(entity, new Ragtime.Security.UpdateAction());

            // Данная блокировка используется, потому что, если в сценарии EditEntity мы будем захватывать блокировку в той же
            // транзакции сохранения, что и объект, то дедлок может произойти. Одна транзакция пытается захватить ресурс сохраняемой
            // сущности, а вторая транзакция, которая захватила блокировку сохраняемого объекта, пытается захватить ресурс, долго получает таймаут,
            // и откатывается.

            var objLock = Lock.GetOrObtain(id, @ref.ToString(), entity.Presentation);

            if (objLock.Status == Status.Ok)
            {
                if (entity.Ver != ver)
                {
                    objLock.Status = Status.Outdated;
                    Lock.Release(objLock.Id);
                }
            }

            return objLock;
        }

        public static void ReleaseLock(Guid id) => Lock.Release(id);

        /// <summary>Переводит элементы списка в их базовое состояние</summary>
        public static void MoveToBaseState(Guid typeId, int[] values, int baseValue)
        {
            if (values.Length == 0) return;

            Table<IHasStateModel>(typeId).Where(_ => values.Contains(_._State)).Set(_ => _._State, _ => baseValue).Update();
        }

        /// <summary>Проверяет, что объект имеет определенное состояние</summary>
        /// <typeparam name="T">Тип проверяемого объекта</typeparam>
        /// <param name="entity">Проверяемый объект</param>
        /// <param name="state">Состояние объекта</param>
        /// <param name="strict">Строгая проверка - объект должен полностью соответствовать запрошенному состоянию (Значение свойства <see cref="IHasStateModel._State"/></param>
        /// <param name="throwException">Выбросить ошибочное исключение, если проверка не выполняется</param>
        public static bool CheckState<T>(T entity, int _state, bool strict, bool throwException)
            where T: IHasStateModel, IRefObject
        {
            bool success;
            StateModel model = null;

            if (strict) success = _state == entity._State;
            else
            {
                model = entity.GetStateModel();
                success = model.GetState(entity._State).BaseValue == model.GetState(_state).BaseValue;
            }

            if (!success)
            {
                // Else-branch executes only if a model is not assigned, so we can use coalesce-operator
                model = model ?? entity.GetStateModel();

                ApplicationError.ThrowIf(
                    throwException,
                    $@"Документ ${entity.Presentation} должен быть в статусе {model.GetState(_state).Ui.Caption} " +
                    $@"(сейчас в статусе {model.GetState(entity._State).Ui.Caption})");
            }

            return success;
        }

        /// <summary>Функция возвращает пары Value - Text, содержащие данные из основной таблицы справочника/документа</summary>
        /// <param name="entityType">Тип ссылочных данных</param>
        public static TextItem[] GetTexts(Type entityType)
        {
            Guid[] refs = Table<IReferencable>(entityType).Select(_ => _.Ref).ToArray();

            var typeId = Cataloque.GetId(entityType);
            Ragtime.Presentation.Service.Load(typeId, refs);

            return
                refs.Select(
                        @ref =>
                        new TextItem { Value = @ref, Text = Ragtime.Presentation.Service.Get(typeId, @ref) })
                    .ToArray();
        }

        /// <summary>Функция возвращает пары Value - Text, содержащие данные из основной таблицы справочника/документа</summary>
        /// <typeparam name="T">Тип ссылочных данных</typeparam>
        public static TextItem[] GetTexts<T>() => GetTexts(typeof(T));
    }
}
