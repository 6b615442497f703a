/*
 * Traces which documents reach each element of a business-process graph and in what state. Every
 * added element, each of its out flows and both flow ends get empty in, result and out lists.
 * Starting from the seeds, Walk applies the DocAction records owned by each element's Ref to its
 * in-data. It then splits the unfinished documents over the out flows with Dispatch and pushes
 * each flow's out-data into its target. Analyze repeats whole walks until a hash of the lists
 * stops changing, giving up after ten passes, and the Get methods compute results lazily and keep
 * them until Reset or AddElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Ragtime.NullOrEmpty;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    internal class DataFlow
    {
        /// <summary>
        /// Elements already walked in the current pass; it is set only while Analyze walks and is
        /// null otherwise, and Walk relies on it being non-null.
        /// </summary>
        HashSet<IElement> _Visited;
        /// <summary>
        /// DocAction records grouped by owner Ref, loaded on the first GetActions call.
        /// </summary>
        ILookup<Guid, DocAction> _Actions;
        List<IElement> _Seeds;
        List<IElement> _Elements;
        /// <summary>
        /// Per element, including flows and flow ends, the documents arriving at it; _ResultData
        /// holds documents its own actions touched, and _OutData holds the unfinished ones it
        /// passes on. All three are null before Analyze and after Reset.
        /// </summary>
        Dictionary<IElement, IReadOnlyList<DocState>> _InData;
        Dictionary<IElement, IReadOnlyList<DocState>> _ResultData;
        Dictionary<IElement, IReadOnlyList<DocState>> _OutData;

        /// <summary>
        /// Adding an element drops both the computed lists and the action cache, since the set of
        /// Refs to load changes.
        /// </summary>
        public void AddElement(IElement value)
        {
            if (_Elements == null)
                _Elements = new List<IElement>();

            Reset();
            _Actions = null;
            _Elements.Add(value);
        }
        /// <summary>
        /// Unlike AddElement, this does not clear computed results, so a seed added after a query
        /// is only used after Reset.
        /// </summary>
        public void AddSeed(IElement element)
        {
            if (_Seeds == null)
                _Seeds = new List<IElement>();
            _Seeds.Add(element);
        }


        public IReadOnlyList<IDocState> GetInData(IElement element)
        {
            if (_InData == null)
                Analyze();
            // Throws KeyNotFoundException for an element that is neither added nor an out flow of
            // an added element or an end of one.
            return _InData[element];
        }
        public IReadOnlyList<IDocState> GetResultData(IElement element)
        {
            if (_ResultData == null)
                Analyze();
            return _ResultData[element];
        }
        public IReadOnlyList<IDocState> GetOutData(IElement element)
        {
            if (_OutData == null)
                Analyze();
            return _OutData[element];
        }
        public void Reset()
        {
            _InData = null;
            _ResultData = null;
            _OutData = null;
        }


        void Analyze()
        {
            if (_Elements == null)
                _Elements = new List<IElement>();

            _InData = new Dictionary<IElement, IReadOnlyList<DocState>>();
            _ResultData = new Dictionary<IElement, IReadOnlyList<DocState>>();
            _OutData = new Dictionary<IElement, IReadOnlyList<DocState>>();

            HashSet<IElement> initialized = new HashSet<IElement>();
            // Gives an object empty lists only the first time it is seen, so a node reached both
            // as an added element and as a flow end is not reset.
            void init(IElement element)
            {
                // Для входной вначале пустой (a flow without source or target has no end there)
                if (element == null || !initialized.Add(element))
                    return;

                _InData[element] = new DocState[0];

                // Для возвращаемой
                _ResultData[element] = new DocState[0];

                // Для выходной
                _OutData[element] = new DocState[0];
            }

            // Flows are themselves IElement and carry their own lists, so each out flow and both
            // its ends get entries even if they were never added.
            foreach (var element in _Elements)
            {
                init(element);
                foreach (var outFlow in element.OutFlows)
                {
                    init(outFlow);
                    init(outFlow.To);
                    init(outFlow.From);
                }
            }

            // Without seeds every list stays empty.
            if ((_Seeds?.Count ?? 0) == 0)
                // Анализировать нечего
                return;

            Guid lastHash = Guid.Empty;
            // Each pass walks from every seed with one fresh visited set, so a target already
            // visited in a pass is skipped and data arriving late through loops or joins only
            // spreads on the next pass. Combine never replaces a key, so the lists can only grow,
            // which lets the key hash settle.
            for (int i = 0; i < 10; i++)
            {
                // Начальное значение
                if (lastHash == Guid.Empty)
                    // Нужно перед обходом, так как иначе начало не работает
                    lastHash = GetStateHash();
                _Visited = new HashSet<IElement>();
                foreach (var element in _Seeds)
                    Walk(element);
                _Visited = null;
                var hash = GetStateHash();
                // Equal hashes mean the last pass added no document key to any added element's
                // lists; a graph whose walk adds nothing stops after one pass.
                if (lastHash == hash)
                    return;
                lastHash = hash;
            }
            // Ten passes without a stable hash are treated as an endless loop.
            throw new OperationError("20A7E93B1665", "Бесконечный цикл при анализе DataFlow");
        }
        /// <summary>
        /// Builds a fingerprint independent of dictionary order: elements sorted by Id then Name,
        /// documents in each list sorted by type then instance name, then a Murmur hash of the
        /// bytes as a Guid. Only added elements, and only document type and instance name, are
        /// hashed. A pass that changes just a state, a description or a Terminated flag, or only
        /// data on flows that were not added, therefore counts as stable.
        /// </summary>
        Guid GetStateHash()
        {
            var builder = new BinaryKeyBuilder();
            foreach (var element in _Elements.OrderBy(a => a.Id).ThenBy(a => a.Name))
            {
                HashData(_InData[element], builder);
                HashData(_ResultData[element], builder);
                HashData(_OutData[element], builder);
            }
            return Utils.MurmurGuid(builder.Build());

            void HashData(IEnumerable<DocState> data, BinaryKeyBuilder builder)
            {
                foreach (var e in data.Select(doc => new DocInstanceKey(doc)).OrderBy(e => e.DocTypeRef).ThenBy(n => n.InstanceName))
                    builder.Append(e.DocTypeRef).Append(e.InstanceName);
            }
        }
        /// <summary>
        /// Merges source into target by document key, with target entries winning. Example: target
        /// {A in state 1} and source {A in state 2, B} give {A in state 1, B}. The order of the
        /// result is not guaranteed.
        /// </summary>
        IReadOnlyList<DocState> Combine(IEnumerable<DocState> source, IReadOnlyList<DocState> target)
        {
            // Находим то, что уже есть
            var result = target.ToDictionary(doc => doc.Key);

            foreach (var doc in source)
            {
                var key = doc.Key;
                if (!result.ContainsKey(key))
                    result[key] = doc;
            }

            return result.Values.ToArray();
        }

        /// <summary>
        /// Walks depth first: this element, then all its out flows, then the flow targets. Targets
        /// are fed from a flow's out-data only after the flow itself was walked, so the flow's own
        /// actions apply first.
        /// </summary>
        void Walk(IElement element)
        {
            // Уже обошёл, нельзя обходить дважды.
            // Так как в обходе сильное зацикливание, если не проверить до начала,
            // то бесконечный цикл с переполнением
            if (element == null || !_Visited.Add(element))
                return;

            #region Пробежать по действиям на элементе (для контейнеров есть заглушка)
            {
                var actions = GetActions(element).ToArray();
                // Keys of the documents this element's actions touch, used to pick what goes into
                // its result list.
                var actionKeys = actions.Select(a => a.Key).ToHashSet();

                var inData = _InData[element];
                // Actions run on the accumulated in-data, and because Combine keeps existing
                // entries, a document already recorded in result or out data by an earlier pass
                // keeps its first state there.
                var resultData = DoActions(inData, actions);
                // - Фиксируем в возвращаемом
                _ResultData[element] = Combine(resultData.Where(doc => actionKeys.Contains(doc.Key)), _ResultData[element]);
                // - Фиксируем в выходном незавершённые документы
                _OutData[element] = Combine(resultData.Where(d => !d.Terminated), _OutData[element]);
            }
            #endregion

            var outFlows = element.OutFlows;
            #region Распределяем выходные данные по маршрутам
            // Routing draws on the element's whole out-data, including documents stored by earlier
            // passes.
            var routes = Dispatch(element, outFlows);

            foreach (var outFlow in outFlows)
                _InData[outFlow] = Combine(routes.GetRouted(outFlow), _InData[outFlow]);
            #endregion

            #region Рекурсивная функция расчёта
            // - До ветвлений
            foreach (var outFlow in outFlows)
                Walk(outFlow);
            #endregion

            #region Закидываем документы по оставшимся маршрутам
            // Flows without a target pass their out-data nowhere.
            foreach (var outFlow in outFlows.Where(a => a.To != null))
                _InData[outFlow.To] = Combine(_OutData[outFlow], _InData[outFlow.To]);
            #endregion

            #region Рекурсивная функция расчёта
            // - В ветвлениях
            foreach (var outFlow in outFlows)
                Walk(outFlow.To);
            #endregion
        }

        /// <summary>
        /// Only Refs of added elements are loaded, so an element reached by walking but never added
        /// gets no actions; a Ref with no records gives an empty sequence.
        /// </summary>
        IEnumerable<DocAction> GetActions(IElement element)
        {
            if (Schema.Utils.IsContainer(element.Type))
                // На контейнерах ничего не делаем
                return new DocAction[0];

            if (_Actions == null)
            {
                // Actions are loaded once for all element refs on first use and cached until the
                // next AddElement, including across Reset.
                var refs = _Elements.Select(a => a.Ref).Where(a => a != Guid.Empty).Distinct().ToArray();
                _Actions =
                    DocAction.Records().Where(_ => refs.Contains(_.OwnerRef))
                    .ToLookup(a => a.OwnerRef);
            }

            return _Actions[element.Ref] ?? new DocAction[0];
        }
        IReadOnlyList<DocState> DoActions(IReadOnlyList<DocState> inData, IEnumerable<DocAction> actions)
        {
            // Starts from the in-data so untouched documents pass through; actions apply in
            // sequence, so a later action on the same key replaces the state an earlier one
            // produced.
            var result = inData.ToDictionary(doc => doc.Key);
            foreach (var action in actions)
            {
                switch (action.Type)
                {
                    case DocActionType.Declaration:
                        DoDeclaration(result, action);
                        break;
                    case DocActionType.Termination:
                        DoTermination(result, action);
                        break;
                    case DocActionType.Transition:
                        DoTransition(result, action);
                        break;
                    case DocActionType.Manual:
                        DoManual(result, action);
                        break;
                    default:
                        // Unknown action types stop the analysis with an OperationError.
                        OperationError.Throw("489EB63F8A5A", $"Bad action: {action.Type}");
                        break;
                }
            }

            return result.Values.ToArray();
        }
        /// <summary>
        /// Declaration and Manual behave alike here: the document is rebuilt from the action,
        /// keeping only HasScan from any earlier state.
        /// </summary>
        void DoDeclaration(Dictionary<DocInstanceKey, DocState> resultData, DocAction action)
        {
            // Проверяем, есть ли такой документ
            if (!resultData.TryGetValue(action.Key, out var oldDoc))
                oldDoc = null;

            var newDoc = CreateDocState(oldDoc, action);
            // Меняем в результатах
            resultData[newDoc.Key] = newDoc;
        }
        /// <summary>
        /// Terminated is set whatever the target state says, so the document is not added to this
        /// element's out-data.
        /// </summary>
        void DoTermination(Dictionary<DocInstanceKey, DocState> resultData, DocAction action)
        {
            // Проверяем, есть ли такой документ
            if (!resultData.TryGetValue(action.Key, out var oldDoc))
                oldDoc = null;

            var newDoc = CreateDocState(oldDoc, action);
            newDoc.Terminated = true;

            // Меняем в результатах
            resultData[newDoc.Key] = newDoc;
        }
        /// <summary>
        /// Differs from Declaration by also recomputing the Eds marks from the previous state.
        /// </summary>
        void DoTransition(Dictionary<DocInstanceKey, DocState> resultData, DocAction action)
        {
            // Проверяем, есть ли такой документ
            if (!resultData.TryGetValue(action.Key, out var oldDoc))
                oldDoc = null;

            var newDoc = CreateDocState(oldDoc, action);

            UpdateEds(oldDoc, newDoc, action);

            // Меняем в результатах
            resultData[newDoc.Key] = newDoc;
        }
        void DoManual(Dictionary<DocInstanceKey, DocState> resultData, DocAction action)
        {
            // Проверяем, есть ли такой документ
            if (!resultData.TryGetValue(action.Key, out var oldDoc))
                oldDoc = null;

            var newDoc = CreateDocState(oldDoc, action);

            // Меняем в результатах
            resultData[newDoc.Key] = newDoc;
        }

        /// <summary>
        /// Builds a fresh document from the action; the earlier state contributes only HasScan,
        /// which wins over action.Scan whenever an earlier state exists. Example: type name
        /// Contract, instance N5, state Signed and no ResultDescription give the description
        /// "Contract: N5 в состоянии 'Signed'".
        /// </summary>
        DocState CreateDocState(DocState oldDoc, DocAction action)
        {
            // Мутируем
            var newDoc = new DocState
            {
                DocTypeRef = action.DocTypeRef,
                InstanceName = action.InstanceName,
                Description = action.ResultDescription,
                StateRef = action.StateRef,
                HasScan = oldDoc?.HasScan ?? action.Scan,
                ActionN = action.N
            };

            if (NullOrEmpty.IsNullOrEmpty(newDoc.Description))
            {
                // Описание по умолчанию
                newDoc.Description = GetDocName(newDoc) ?? "";
                if (newDoc.StateRef != Guid.Empty)
                    // Только если есть состояние
                    newDoc.Description += $" в состоянии '{newDoc.State.Name}'";
            }

            if (action.StateRef != Guid.Empty && action.IsTermination)
                // Если есть состояние, то мы перешли в него, а там оно конечное
                newDoc.Terminated = true;
            return newDoc;
        }
        /// <summary>
        /// Starts with every out document on every flow. Then, for each flow with a non-empty
        /// Route, it keeps only the listed documents on that flow and removes them from the other
        /// flows unless those list them too. Example: out-data {A, B}, F1 with route {A} and F2
        /// without a route give F1 {A} and F2 {B}; if F2 also listed A, both flows would get only
        /// A. Config.Dispatch, when set, may then change the table.
        /// </summary>
        RouteTable Dispatch(IElement element, IReadOnlyList<Flow> flows)
        {
            var routeTable = new RouteTable(_OutData[element], flows);

            // Добавляем все возможные маршруты, чтобы получилось Декартово произведение
            foreach (var outFlow in flows)
            {
                foreach (var doc in routeTable.Documents)
                    routeTable.AddRoute(doc, outFlow);
            }

            // Убираем лишнее
            foreach (var flow in flows)
            {
                var route = GetRoute(flow);
                if (route.Count == 0)
                    // Если пустой маршрут, значит получится, то что уже есть, так что пропуск
                    continue;

                // Убираем все документы, которые не входят в маршрут
                RestrictRoute(flow, route);

                // Убираем дублирование в других маршрутах
                foreach (var otherFlow in flows)
                {
                    if (otherFlow == flow)
                    {
                        // Себя не трогаем
                        continue;
                    }
                    RemoveRoute(otherFlow, route, GetRoute(otherFlow));
                }
            }

            Config.Dispatch?.Invoke(element, routeTable);
            return routeTable;

            HashSet<DocInstanceKey> GetRoute(Flow flow) => flow.Route.Select(a => a.Key).ToHashSet();

            void RestrictRoute(Flow flow, HashSet<DocInstanceKey> route)
            {
                // Не лучшая производительность, так как ToArray, но это нужно, чтобы не было модификации при цикле.
                var documents = routeTable.GetRouted(flow).ToArray();
                foreach (var document in documents)
                    if (!route.Contains(document.Key))
                        routeTable.RemoveRoute(document, flow);
            }
            void RemoveRoute(Flow flow, HashSet<DocInstanceKey> remove, HashSet<DocInstanceKey> except)
            {
                // Документы, явно указанные в маршруте потока, остаются в нём
                foreach (var e in remove)
                    if (!except.Contains(e))
                        routeTable.RemoveRoute(e, flow);
            }
        }

        /// <summary>
        /// Never returns null: the type name with an optional ": " and instance name, the instance
        /// name alone, or a placeholder when neither is set.
        /// </summary>
        string GetDocName(DocState ds)
        {
            if (ds.DocTypeRef != Guid.Empty)
            {
                string result = ds.DocType.Name;
                if (NullOrEmpty.IsNotNullOrEmpty(ds.InstanceName))
                    result += ": " + ds.InstanceName;
                return result;
            }
            else if (NullOrEmpty.IsNotNullOrEmpty(ds.InstanceName))
                return ds.InstanceName;
            else
                return "(тип не указан)";
        }
        bool IsSource(DocAction action, DocState document) => IsSameInstance(action, document);
        /// <summary>
        /// Compares the DocInstanceKey built from each side.
        /// </summary>
        bool IsSameInstance(IDocInstance a, IDocInstance b) => new DocInstanceKey(a) == new DocInstanceKey(b);
        /// <summary>
        /// Carries the old document's Eds marks forward. If the action names an existing
        /// transition, it then adds the set mark and removes the drop mark in that order, so a mark
        /// both set and dropped ends up absent. Example: old {B, A}, set C and drop A give Eds [B,
        /// C] and the presentation "B;C".
        /// </summary>
        void UpdateEds(DocState old, DocState @new, DocAction action)
        {
            // Пересчитываем ЭЦП
            HashSet<string> status = new HashSet<string>(old?.Eds ?? new string[0]);
            if (action.TransitionRef != Guid.Empty)
            {
                var transition = Document.StateModelTransition.TryGet(action.TransitionRef, false);
                if (transition != null)
                {
                    if (NullOrEmpty.IsNotNullOrEmpty(transition.EdsSet))
                        status.Add(action.Transition.EdsSet);
                    if (NullOrEmpty.IsNotNullOrEmpty(transition.EdsDrop))
                        status.Remove(action.Transition.EdsDrop);
                }
            }
            @new.Eds = status.OrderBy(a => a).ToArray();
            @new.EdsPresentation = Utils.Join(@new.Eds, ";");
        }
    }
}
