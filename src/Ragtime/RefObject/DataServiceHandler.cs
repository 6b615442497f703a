/*
 * Serves remote calls for reference objects. Each [Method] reads named parameters from the Call,
 * loads or builds the entity through Data/D, checks a permission through the entity's Guard (or
 * the type's guard when creating), does the operation and hands the result back with SetResult.
 * New objects come from Create, and Write stores them; Write also releases the edit lock taken
 * through ObtainLock. Delete, Kill and Revive treat every ref on its own and report successes and
 * error messages together. State-model and edition calls cast the entity to IHasStateModel or
 * IHasEditions.
 */
namespace Ragtime.RefObject
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Ragtime.Data;
    using Ragtime.DataService;
    using Ragtime.EditLock;
    using Ragtime.ImportExport;
    using Ragtime.Metadata;
    using Ragtime.Security;
    using Ragtime.StateModel;

    using D = Data;

    /// <summary>Сервис для работы с объектами данных</summary>
    [Service("Ragtime.RefObject")]
    internal class DataServiceHandler
    {
        /// <summary>
        /// Shape of the method that GetRuleSet looks up by name on the entity's type and calls with
        /// the entity.
        /// </summary>
        private delegate object dGetRuleSet(object entity);
        /// <summary>
        /// Action objects are built once and passed to the guards by the Check helpers below.
        /// </summary>
        private static readonly IAction CREATE  = new CreateAction();
        private static readonly IAction VIEW    = new ViewAction();
        private static readonly IAction UPDATE  = new UpdateAction();
        private static readonly IAction DELETE  = new DeleteAction();
        private static readonly IAction ADD_REMOVE_EDITION = new AddRemoveEditionAction();

        /// <summary>Возвращает объект</summary>
        [Method]
        private static void Get(Call call)
        {
            var typeId  = call.GetParam<Guid>("typeId");
            var @ref    = call.GetParam<Guid>("ref");
            // An edition of 0 selects the current object; any other value loads that stored
            // edition.
            var edition = call.TryGetParam<int>("edition");

            IRefObject entity;
            if (edition!=0) entity = D.GetEdition(typeId, @ref, edition);
            else entity = Data.Get(typeId, @ref) as IRefObject;

            // The view check runs before the entity is presented, returned or logged as viewed.
            CheckCanView(entity);
            entity.Present();

            call.SetResult(entity);

            Log.Viewed(entity).WriteLazy();
        }

        /// <summary>Создание объекта</summary>
        [Method]
        private static void Create(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Type type = D.GetType(typeId);
            // sourceRef and init are both optional; init is read as the concrete type resolved
            // from typeId.
            Guid sourceRef = call.TryGetParam<Guid>("sourceRef");
            IRefObject initEntity = call.TryGetParam("init", type) as IRefObject;

            // The create right is checked against the type, before any entity is loaded or built.
            CheckCanCreate(typeId);

            IRefObject entity;
            // sourceRef wins over init, and init wins over defaults: if both are given, init is
            // ignored and the entity is a copy of the stored object.
            if (sourceRef.IsNotNullOrEmpty())
            {
                // Создание нового на основании существующего
                entity = Data.Get(typeId, sourceRef, true) as IRefObject;
                // Copying needs the view right on the source object as well as the create right on
                // the type.
                CheckCanView(entity);
            }
            else if (initEntity != null) 
            {
                //Если был передан объект для создания
                entity = initEntity;
            }
            else
            {
                // Создание объекта с дефолтными настройками
                entity = Data.New(typeId);
            }

            // Created runs before MakeNew, while a copied entity still carries the source Ref, so
            // its record names the source as the base; a Data.New entity gets the plain text when
            // its Ref is empty.
            entity.AddLog(Log.Created(entity));
            entity.MakeNew();
            entity.Present();
            call.SetResult(entity);
        }

        /// <summary>Собственно запись документа</summary>
        [Method]
        private static void Write(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Type type = D.GetType(typeId);
            // The payload is read as the concrete type resolved from typeId.
            IRefObject obj = call.GetParam("data", type) as IRefObject;
            Guid lockId = call.TryGetParam<Guid>("lockId");

            // Empty table-part lines are removed before the permission check and the write.
            obj.RemoveEmptyLinesFromTableParts();

            // A non-empty Ref means an existing object and takes the update path; an empty Ref
            // means a new object.
            if (obj.Ref.IsNotNullOrEmpty())
            {
                CheckCanUpdate(obj);

                // An edit record is added only if the pending log has none, so a client-supplied
                // one is not duplicated.
                if (Log.EditedRecordMissing(obj.Log)) obj.AddLog(Log.Edited());

                obj.Write();
            }
            else
            {
                CheckCanCreate(typeId);

                // Same rule for the creation record on a new object.
                if (Log.CreatedRecordMissing(obj.Log)) obj.AddLog(Log.Created(obj));

                // Only the create path wraps Write in an explicit transaction, committed right
                // after the write.
                using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
                {
                    obj.Write();
                    transaction.Commit();
                }
            }

            // lockId is optional; the lock is released only after the write has run.
            EditLock.Lock.Release(lockId);

            obj.Present();
            call.SetResult(obj);
        }

        /// <summary>Помечает объекты на удаление</summary>
        [Method]
        private static void Delete(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid[] refs = call.GetParam<Guid[]>("refs");

            List<Guid> success = new List<Guid>();
            List<string> error = new List<string>();

            // Each ref runs in its own try, so one failing object does not stop the rest.
            foreach (Guid @ref in refs)
            {
                try
                {
                    IRefObject entity = Data.Get(typeId, @ref) as IRefObject;
                    CheckCanDelete(entity);

                    entity.Delete();
                    success.Add(@ref);
                }
                catch (Exception exc) { error.Add(exc.Message); }
            }

            // Success lists only the refs that passed; each failure adds one line of ErrorMessage.
            // For three refs with the second denied, Success has two refs and ErrorMessage one
            // line.
            call.SetResult(new BatchResult_Dto { Success = success.ToArray(), ErrorMessage = error.Join("\n") }, true);
        }

        /// <summary>Физически удаляет объекты из базы данных</summary>
        [Method]
        private static void Kill(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid[] refs = call.GetParam<Guid[]>("refs");

            List<Guid> success = new List<Guid>();
            List<string> error = new List<string>();

            foreach (Guid @ref in refs)
            {
                try
                {
                    IRefObject entity = Data.Get(typeId, @ref) as IRefObject;
                    // Physical removal is guarded by the same DELETE action as marking for
                    // deletion.
                    CheckCanDelete(entity);

                    entity.Kill();
                    success.Add(@ref);
                }
                catch (Exception exc) { error.Add(exc.Message); }
            }

            call.SetResult(new BatchResult_Dto { Success = success.ToArray(), ErrorMessage = error.Join("\n") }, true);
        }

        /// <summary>Восстанавживает объекты из удаленных</summary>
        [Method]
        private static void Revive(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid[] refs = call.GetParam<Guid[]>("refs");

            List<Guid> success = new List<Guid>();
            List<string> error = new List<string>();

            foreach (Guid @ref in refs)
            {
                try
                {
                    IRefObject entity = Data.Get(typeId, @ref) as IRefObject;
                    // Reviving is also guarded by the DELETE action.
                    CheckCanDelete(entity);

                    entity.Revive();
                    success.Add(@ref);
                }
                catch (Exception exc) { error.Add(exc.Message); }
            }

            call.SetResult(new BatchResult_Dto { Success = success.ToArray(), ErrorMessage = error.Join("\n") }, true);
        }

        /// <summary>Захватывает блокировку редактирования объекта</summary>
        [Method]
        private static void ObtainLock(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid @ref = call.TryGetParam<Guid>("ref");
            Guid ver = call.TryGetParam<Guid>("ver");
            Guid id = call.TryGetParam<Guid>("id");

            // ref, ver and id are optional and are passed unchanged to Data.ObtainLock, whose
            // result goes back to the caller.
            call.SetResult(Data.ObtainLock(typeId, @ref, ver, id));
        }

        /// <summary>Освобождает захваченную блокировку</summary>
        [Method]
        private static void ReleaseLock(Call call)
        {
            Guid id = call.GetParam<Guid>("id");
            EditLock.Lock.Release(id);
        }
        
        /// <summary>Получает набор правил объекта</summary>
        [Method]
        private static void GetRuleSet(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Type type = D.GetType(typeId);
            // The entity comes from the call's target object, read as the concrete type.
            IRefObject entity = call.GetThis(type) as IRefObject;

            // Resolves the type's method named GetRuleSet and calls it with the entity.
            var d = type.GetDelegate<dGetRuleSet>("GetRuleSet");
            var ruleSet = d(entity);

            call.SetResult(ruleSet, true);
        }

        /// <summary>Получает модель состояний объекта</summary>
        [Method]
        private static void GetStateModel(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid @ref = call.TryGetParam<Guid>("ref");

            // With a ref, the model comes from the stored object; without one, from the type's
            // parameterless GetStateModel.
            if (@ref != System.Guid.Empty)
            {
                IHasStateModel stateEntity = Data.Get(typeId, @ref) as IHasStateModel;
                
                // A stored object that does not implement IHasStateModel raises an operation error
                // with this code.
                OperationError.ThrowIf(stateEntity == null, "F3EF86FF3958", "Объект " + D.GetType(typeId).FullName + " не имеет модели состояний");
                call.SetResult(stateEntity.GetStateModel());
            }
            else
            {
                Type type = D.GetType(typeId);
                Func<Ragtime.Metadata.StateModel> function = type.GetDelegate<Func<Ragtime.Metadata.StateModel>>("GetStateModel");

                call.SetResult(function());
            }
        }

        /// <summary>Выполняет переход состояния для объекта с сохранением</summary>
        [Method]
        private static void ExecuteTransition(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid @ref = call.TryGetParam<Guid>("ref");
            var name = call.GetParam<string>("name");
            var comment = call.TryGetParam<string>("comment");

            IRefObject entity = Data.Get(typeId, @ref) as IRefObject;

            // Only TransitionFailedException is handled here; other exceptions leave the method.
            bool success = true;

            try
            {
                (entity as IHasStateModel).ExecuteTransition(name, comment);
            }
            catch (TransitionFailedException exc)
            {
                // Сбрасываем объект, т.к. внутри транзакции может происходить перезапись объекта.
                entity = Data.Get(typeId, @ref) as IRefObject;
                // On failure the freshly reloaded entity gets the failure log record and then
                // ProcessFailedTransition.
                success = false;

                entity.AddLog(Ragtime.StateModel.Log.TransitionFailed(exc.Transition, exc.Message));
                (entity as IHasStateModel).ProcessFailedTransition(exc);
            }

            // On success the object is loaded again by its Ref, so the caller receives the stored
            // state after the transition rather than the in-memory instance.
            if (success) entity = Data.Get(typeId, entity.Ref) as IRefObject;

            entity.Present();

            call.SetResult(entity);
        }

        /// <summary>Перепроводит объекты (для объектов с моделью состояний)</summary>
        [Method]
        private static void Repost(Call call)
        {
            // The repost runs as a job; only its Id is returned, for the caller to follow.
            var job = new InteractiveRepostJob(call.GetParam<Guid>("typeId"), call.GetParam<Guid[]>("refs"));
            job.Start(false, false);
            call.SetResult(job.Id);
        }

        #region Helper methods
        /// <summary>Проверка права на добавление объекта</summary>
        private static void CheckCanCreate(Guid typeId) => D.GetGuard(typeId).CheckPermission(CREATE);

        /// <summary>
        /// Checks the view right on a loaded entity through its own guard.
        /// </summary>
        private static void CheckCanView(IRefObject entity) => entity.Guard.CheckPermission(entity, VIEW);

        /// <summary>Проверка права на обновление объекта</summary>
        private static void CheckCanUpdate(IRefObject entity) => entity.Guard.CheckPermission(entity, UPDATE);

        /// <summary>Проверка права на удаление объекта</summary>
        private static void CheckCanDelete(IRefObject entity) => entity.Guard.CheckPermission(entity, DELETE);

        /// <summary>
        /// Used by NewEdition and DeleteEdition together with the update check.
        /// </summary>
        private static void CheckCanAddRemoveEdition(IRefObject entity) => entity.Guard.CheckPermission(entity, ADD_REMOVE_EDITION);
        #endregion
    
        /// <summary>
        /// Creating an edition needs update and edition rights plus the state-model check in
        /// Edition.CodeHelper; the same entity is presented and returned afterwards.
        /// </summary>
        [Method]
        private static void NewEdition(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid @ref = call.TryGetParam<Guid>("ref");
            IRefObject entity = Data.Get(typeId, @ref) as IRefObject;

            CheckCanUpdate(entity);
            CheckCanAddRemoveEdition(entity);

            // Runs after both permission checks and before the entity is cast to IHasEditions.
            Edition.CodeHelper.CheckCanCreate(entity as IHasStateModel);

            (entity as IHasEditions).NewEdition();

            entity.Present();
            call.SetResult(entity);
        }

        /// <summary>
        /// Удаляет текущий черновик в пользу черновика, основанного на последней опубликованной редакции
        /// </summary>
        ///
        /// <remarks>
        /// Если нет опубликованной редакции, то происходит удаление объекта
        /// </remarks>
        [Method]
        private static void DeleteEdition(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid @ref = call.TryGetParam<Guid>("ref");
            IRefObject entity = Data.Get(typeId, @ref) as IRefObject;

            CheckCanUpdate(entity);
            CheckCanAddRemoveEdition(entity);

            Edition.CodeHelper.CheckCanDelete(entity as IHasStateModel);

            // DeleteEdition returns a different object, the new draft, and that object is returned
            // instead of the loaded entity.
            var newDraft = (entity as IHasEditions).DeleteEdition();

            newDraft.Present();
            call.SetResult(newDraft);
        }

        /// <summary>Экспорт с сервера документов/справочников</summary>
        [Method]
        private static void Export(Call call)
        {
            Guid typeId = call.GetParam<Guid>("typeId");
            Guid[] refs = call.GetParam<Guid[]>("refs");

            ExportJob job = new ExportJob();

            // With one ref, the title is the entity's presentation and the job is started before
            // the item is added.
            if (refs.Length == 1)
            {
                // A ref that resolves to nothing is skipped silently, here and in the loop below.
                IReferencable entity = D.TryGet(typeId, refs[0]);

                if (entity != null)
                {
                    CheckCanView(entity as IRefObject);
                    job.SetTitle(entity.Presentation);
                    job.Run().Forget();
                    job.Add(entity as IExportable);
                }
            }
            else
            {
                // With several refs, the title is the type's plural caption, and all items are
                // added before the job is started.
                var md = Cataloque.GetItem<IMetadataObject>(typeId);
                job.SetTitle(md.Ui.CaptionPlural);

                foreach (Guid @ref in refs)
                {
                    IReferencable entity = Data.TryGet(typeId, @ref);
                    if (entity != null)
                    {
                        CheckCanView(entity as IRefObject);
                        job.Add(entity as IExportable);
                    }
                }

                job.Run().Forget();
            }

            // Adding is closed on both paths; the caller gets the job Id.
            job.CompleteAdding();
            call.SetResult(job.Id);
        }
    }
}
