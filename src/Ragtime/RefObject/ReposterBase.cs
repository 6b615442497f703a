using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using StackExchange.Profiling;
using LinqToDB;
using Ragtime.Metadata;
using Ragtime.Data;
using static Ragtime.StateModel.Log;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Представляет собой механизм загрузки всех записей из лога связанных с одним экземпляром объекта и их последующей
    /// обработки с тем чтобы получить последовательность переходов что была применена к объекту и записей в лог связанных
    /// с ним. Предназначен для борьбы с записями в истории объекта полученными как результат какой-либо ошибки или
    /// по другим причинам.
    /// </summary>
    /// <typeparam name="T">
    /// Тип проведенного объекта к которому необходимо применить механизм перепроведения.
    /// </typeparam>
    /// <typeparam name="M">
    /// Тип записи об переходе в статусной модели объектов данного типа.
    /// </typeparam>
    public abstract class ReposterBase<T, M>
        where T : class, IRefObject
    {
        /// Id это типа объекта для которого мы перепроводим
        private Guid _TypeId;
        private Guid _Ref;
        /// Статусная модель этого типа объекта
        private Ragtime.Metadata.StateModel _StateModel;
        /// <summary>
        /// Проведение списка действий по перепроведению экземпляра объекта.
        /// </summary>
        /// <param name="instance">
        /// Перепроводимый экземпляр объекта.
        /// </param>
        /// <param name="transitionName">
        /// Строковый идентификатор проводимого перехода, типа транзиции статусной модели.
        /// </param>
        /// <param name="moment">
        /// Временная метка записи в историю об совершаемом переходе.
        /// </param>
        /// <param name="userRef">
        /// Ссылка на пользователя совершающего перепроведение.
        /// </param>
        /// <param name="transitionRef">
        /// Ссылка на запись в истории которая описывает совершаемый переход которую мы перепроводим.
        /// </param>
        /// <param name="written">
        /// Список записей которые были ранее записаны в ходе перепроведения данного экземпляра объекта.
        /// Может быть необходим в случае когда мы записываем последовательность переходов, поскольку чтобы записать
        /// очередной переход мы можем нуждаться в результатах предыдущих инчае никаких проблем быть не должно
        /// этот перечень пуст.
        /// </param>
        /// <returns>
        /// Описание перехода к записи в историю.
        /// </returns>
        protected abstract M DoMotion(T instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<M> written);
        /// <summary>
        /// Записывает полученные в ходе перепроведения объектов данных в базу данных и журнал
        /// адекватным этих объектов образом.
        /// </summary>
        /// <param name="motions">
        /// Результаты перепроведения данного типа объектов.
        /// </param>
        protected abstract void Write(IEnumerable<M> motions);
        /// <summary>
        /// Исходный конструктор данного типа объектов.
        /// </summary>
        /// <param name="ref">
        /// Ссылка на экземпляр объекта который мы будем перепроводить.
        /// </param>
        public ReposterBase(Guid @ref)
        {
            var def = Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(T), true);
            _TypeId = def.Id;
            _Ref = @ref;
            // The state model is extended for this type id, and it is the model used to resolve
            // transition names during replay.
            _StateModel = Ragtime.StateModel.Metadata.Extend(_TypeId, def.StateModel);
        }
        private int ExtractEditionNumber(Ragtime.Log item)
        {
            switch(item.Op)
            {
                case "Документ: Новая редакция":
                    // For a new edition, the number is the last space-separated word of the
                    // description.
                    return int.Parse(item.Description.Trim().Split(" ").Last());
                case "Документ: Редакция удалена":
                    // For a deleted edition, the number is the second word of the description. A
                    // description with fewer words or a non-numeric word throws.
                    return int.Parse(item.Description.Trim().Split(" ")[1]);
                default:
                    // The return is never reached, because Throw aborts. It is only there to
                    // satisfy the compiler's return-path check.
                    OperationError.Throw("CBA530AEC7D2", "Элемент истории не содержит номера редакции.");
                    return 0;
            }
        }
        public void Run()
        {
            T instance = default;
            try
            {
                Queue<T> editions;
                Ragtime.Log[] log;
                using(MiniProfiler.Current.Step("Составление списка переходов"))
                {
                    instance = (T)Data.TryGet(_TypeId, _Ref);
                    // A missing document is silently skipped, and nothing is written.
                    if (instance == null) return;
                    ApplicationError.ThrowIf(instance as Ragtime.StateModel.IHasStateModel == null, "Документ, который не поддерживает модель состояний, нельзя перепровести");

                    editions = new Queue<T>(Edition.Get<T>(_TypeId, _Ref));
                    editions.Enqueue(instance);
                    ApplicationError.ThrowIf(instance as IHasHistory == null, "Документ, который не поддерживает историю, нельзя перепровести");
                    log = RefineLog((instance as IHasHistory).GetLog());
                }
                List<M> written = new List<M>();
                using(MiniProfiler.Current.Step("Обработка списка переходов"))
                {
                    foreach(var item in log)
                    {
                        // применить ли мы сейчас переход к документу
                        switch(item.Op)
                        {
                            case "Документ: Новая редакция":
                                bool twoAndMore = editions.Count > 1;
                                // Editions run from oldest to newest and end with the current
                                // instance. The queue advances only when the logged number matches
                                // the next stored edition, so a new-edition entry for a deleted
                                // edition leaves the current one in place.
                                int nextEdition = twoAndMore ? (editions.Skip(1).First() as IHasEditions).Edition : 0;
                                int editionNumber = ExtractEditionNumber(item);
                                if(twoAndMore && nextEdition == editionNumber)
                                {
                                    // This check never fires, because the branch is only entered
                                    // with two or more editions.
                                    OperationError.ThrowIf(editions.Count == 0, "9771DAD6EDFC", "Слишком мало редакций");
                                    editions.Dequeue();
                                }
                                break;
                            case "Статусная модель: Переход":
                                TransitionData data = item.GetData<TransitionData>();
                                // определение транзиции перехода
                                string transitionName = GetBuiltInTransitionName(data);
                                // Transitions the state model cannot name are skipped, so they
                                // produce no motion and are not passed on to later motions.
                                if(transitionName.IsNullOrEmpty())
                                {
                                    continue;
                                }
                                using(MiniProfiler.Current.Step("Переход " + transitionName))
                                {
                                    // Peek never fails here, because the queue always holds at
                                    // least the current instance.
                                    var cur = editions.Peek();
                                    // Earlier results are passed along because a motion can depend
                                    // on the motions written before it.
                                    written.Add(DoMotion(cur, transitionName, item.Date, GetUserRef(cur, data), item.Ref, written));
                                }
                                break;
                        }
                    }
                }
                using(MiniProfiler.Current.Step("Запись результатов"))
                {
                    // All motions are written in one transaction, so a failure stores none of
                    // them.
                    using (var tran = Database.Current.EnterTransaction())
                    {
                        Write(written);
                        tran.Commit();
                    }
                }
            }
            catch(Exception err)
            {
                // Any failure is rewrapped with the document's identity. When the instance was
                // never loaded, Ref and Presentation appear empty.
                throw new ApplicationError($"Не удалось перепровести документ. Ref={instance?.Ref}, Presentation={instance?.Presentation}. Причина: {err.Message}");
            }
        }
        private Ragtime.Log[] RefineLog(Ragtime.Log[] log)
        {
            Stack<Tuple<List<Ragtime.Log>, int>> itemsByEdition = new Stack<Tuple<List<Ragtime.Log>, int>>();
            // The base entry stands for the first edition and is numbered 1, so a deletion of
            // edition 1 pops it. Transitions logged before any new-edition entry go here.
            itemsByEdition.Push(Tuple.Create(new List<Ragtime.Log>(), 1));
            foreach (var item in log)
            {
                switch (item.Op)
                {
                    case "Статусная модель: Переход":
                        itemsByEdition.Peek().Item1.Add(item);
                        break;
                    case "Документ: Новая редакция":
                        itemsByEdition.Push(Tuple.Create(new List<Ragtime.Log>(), ExtractEditionNumber(item)));
                        // The new-edition entry stays in the list so that Run can later switch to
                        // the matching edition at this point.
                        itemsByEdition.Peek().Item1.Add(item);
                        break;
                    case "Документ: Редакция удалена":
                        {
                            int editionNumber = ExtractEditionNumber(item);
                            // Every edition pushed after the deleted one is discarded together
                            // with it. If no edition carries that number, Peek on the empty stack
                            // throws before the check below runs.
                            while (itemsByEdition.Peek().Item2 != editionNumber)
                            {
                                itemsByEdition.Pop();
                            }
                            OperationError.ThrowIf(itemsByEdition.Count == 0, "B69D01231F26", "История документа искажена, восстановление последовательности переходов невозможно.");
                            itemsByEdition.Pop();
                        }
                        break;
                }
            }
            // Editions are emitted oldest first, because Stack enumerates from the top and Reverse
            // restores push order. Each edition's transitions are cleaned separately, so a
            // transition is only cancelled by its reverse within the same edition.
            return itemsByEdition.Reverse().SelectMany(a => RefineLogInsideSingleEdition(a.Item1)).ToArray();
        }
        private IEnumerable<Ragtime.Log> RefineLogInsideSingleEdition(IEnumerable<Ragtime.Log> log)
        {
            Stack<Ragtime.Log> refinedLog = new Stack<Ragtime.Log>();
            foreach (var item in log)
            {
                var tranInfo = item.GetData<TransitionData>();
                if (tranInfo == null)
                {
                    refinedLog.Push(item);
                    continue;
                }
                if (!IsGoodLogItem(tranInfo))
                    return log;

                if (refinedLog.Count == 0)
                {
                    refinedLog.Push(item);
                } else
                {
                    // Only the top of the stack is compared, so nested round trips cancel from the
                    // inside out. For example, A→B, B→C, C→B, B→A reduce to nothing.
                    var lastTransitionInfo = refinedLog.Peek().GetData<TransitionData>();
                    if (lastTransitionInfo == null)
                    {
                        refinedLog.Push(item);
                        continue;
                    }
                    // A transition whose target state equals the source state of the kept one
                    // before it undoes that one, so both are dropped. For example, A→B followed by
                    // B→A leaves nothing, while A→B followed by B→C keeps both.
                    if (lastTransitionInfo.FromStateValue != tranInfo.ToStateValue)
                        refinedLog.Push(item);
                    else
                        refinedLog.Pop();
                }
            }
            // Stack enumerates newest first, and Reverse restores chronological order for replay.
            return refinedLog.Reverse();
        }
        private bool IsGoodLogItem(TransitionData data)
        {
            var transitionName = GetBuiltInTransitionName(data);
            // A null name counts as acceptable here, so it does not block cleaning of the edition.
            if (transitionName == null)
                return true;

            return _StateModel.GetTransition(transitionName, false) != null;
        }
        /// <summary>
        /// Вычисляет имя перехода по данным статусной истории.
        /// </summary>
        /// <param name="tranInfo">Данные перехода в статусной истории.</param>
        /// <returns>Имя транзиции статусной модели.</returns>
        private string GetBuiltInTransitionName(TransitionData tranInfo)
        {
            // Records with schema version below 2 hold no built-in transition name. The name is
            // resolved from the stored transition name, or else from the first '_'-separated part
            // of the from and to state names. The result is null when both parts are equal or no
            // transition matches.
            if (tranInfo.SchemaVersion < 2)
            {
                string name = _StateModel.GetBuiltInTransition(tranInfo.TransitionName)?.Name;
                if (name == null)
                {
                    string fromStateName = tranInfo.FromStateName.Split('_').FirstOrDefault();
                    string toStateName = tranInfo.ToStateName.Split('_').FirstOrDefault();
                    if (fromStateName != toStateName)
                        name = _StateModel.Transitions.FirstOrDefault(t => t.FromState.Name == fromStateName && t.ToState.Name == toStateName)?.Name;
                }
                return name;
            }

            // For user transitions, the built-in transition they map to is replayed, not the user
            // transition's own name.
            if (tranInfo.IsUser)
                return tranInfo.BuiltInTransitionName;

            return tranInfo.TransitionName;
        }
        /// <summary>
        /// Метод позволяет получить ссылку пользователя совершившего само событие перехода об котором написано в TransitionData.
        /// Если в данных перехода ссылка на пользователя не указана, берётся ссылка на пользователя,
        /// последним изменившего объект.
        /// </summary>
        /// <param name="instance">Экземпляр перепроводимого объекта.</param>
        /// <param name="tranInfo">Данные проводимого перехода статусной модели.</param>
        /// <returns>Ссылка на пользователя объекта статусной модели.</returns>
        private Guid GetUserRef(T instance, TransitionData tranInfo)
        {
            var userRef = tranInfo.UserRef;
            // The user who last modified the instance is used when the record names no user.
            if(userRef.IsNullOrEmpty())
            {
                var hasHistory = instance as IHasHistory;
                if(hasHistory != null) userRef = hasHistory.ModifyUserRef;
            }
            return userRef;
        }
    }
}
