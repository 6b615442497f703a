/*
 * Turns a BPMN XML document into a linked graph of elements for one process reference (`_Ref`).
 * Each parsed element is first a plain `Element`. Later phases swap it, under the same key, for a
 * schema record (`OrgUnit`, `Operation`, `Event`, `Flow`, `Role`); an existing record with the
 * same id under this reference is reused, otherwise a new one is made. `Analyze` runs the phases
 * in a fixed order: collect elements, participants, operations, events, flow wiring, lanes,
 * optional inlining of subprocesses and called processes, then registration of every element with
 * the one `DataFlow`. All phases share `_XElements` (id to XML), `_Terminals` (key to element) and
 * the start and end event sets.
 */
using Newtonsoft.Json;
using Ragtime.BusinessAnalisys.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ragtime.BusinessAnalisys.Bpmn
{
    internal class Analyzer
        : IAnalyzer
    {
        /// <summary>
        /// Used only where a tag must be matched with its namespace (`lane`, `flowNodeRef`,
        /// `process`); elsewhere elements are matched by local name alone.
        /// </summary>
        static readonly XNamespace nsBpmn = XNamespace.Get("http://www.omg.org/spec/BPMN/20100524/MODEL");

        /// <summary>
        /// Only stores its inputs; nothing is parsed until `Analyze` is called. A null document
        /// throws `ArgumentException`.
        /// </summary>
        public Analyzer(Guid @ref, XDocument data, bool diveInSubprocesses, bool diveInCalls)
        {
            _Data = data ?? throw new ArgumentException("data");
            _Ref = @ref;
            _DataFlow = new BusinessAnalisys.DataFlow();
            _DiveInSubprocesses = diveInSubprocesses;
            _DiveInCalls = diveInCalls;
        }

        /// <summary>
        /// The order is required. Units must exist before operations look up their unit by process
        /// id. Operations and events must already be records so that flows attach to the records
        /// and not to the plain elements. `DiveIn` rewires the flows built by `AnalyzeFlow`.
        /// </summary>
        public void Analyze()
        {
            PopulateElements();

            PopulateUnits();

            PopulateOperations();
            PopulateEvents();

            AnalyzeFlow();

            AnalyzeLanes();

            DiveIn();

            PopulateDataFlow();
        }

        /// <summary>
        /// A live view of the dictionary values, so it reflects any later replacement or inlining.
        /// </summary>
        public IEnumerable<IElement> Terminals { get => _Terminals.Values; }
        /// <summary>
        /// Copies the set into a new array on each read.
        /// </summary>
        public IReadOnlyList<IElement> StartEvents { get => _StartEvents.ToArray(); }
        public IReadOnlyList<IElement> EndEvents { get => _EndEvents.ToArray(); }

        private void PopulateElements()
        {
            // Takes every descendant of the root that has a non-empty `id`. `DistinctBy` keeps the
            // first element in document order for a repeated id, so `ToDictionary` cannot fail on
            // duplicates.
            _XElements = new Func<IEnumerable<C<string, XElement>>>(()
                =>
                from a in _Data.Root.Descendants()
                let id = GetId(a)
                where NullOrEmpty.IsNotNullOrEmpty(id)
                select new C<string, XElement>(id, a)
                ).Invoke()
                .DistinctBy(a => a.Id)
                .ToDictionary(a => a.Id, a => a.Value);

            // Keys are `{_Ref}:{id}`, so elements from other references can be merged in by `Dive`
            // without clashing. Each element starts with its own empty flow lists.
            _Terminals = _XElements.ToDictionary(a => GetKey(a.Key), a => (IElement)new Element
            {
                Id = a.Key,
                Key = GetKey(a.Key),
                Name = GetName(a.Value),
                _Type = a.Value.Name.LocalName,
                Type = GetType(a.Value),
                InFlows = new List<Flow>(),
                OutFlows = new List<Flow>(),

                DataFlow = _DataFlow,
            });

            // A start event needs both the Event element type and the `startEvent` local name. The
            // set holds the plain elements until `PopulateEvents` swaps in the records.
            _StartEvents = _Terminals.Values
                .Where(a => a.Type == ElementType.Event && a._Type == "startEvent")
                .ToHashSet();

            _EndEvents = _Terminals.Values
                .Where(a => a.Type == ElementType.Event && a._Type == "endEvent")
                .ToHashSet();

            static string GetId(XElement a)
            {
                return (string)a.Attribute("id");
            }

            static string GetName(XElement a)
            {
                return (string)a.Attribute("name");
            }

            static ElementType GetType(XElement a)
            {
                return Utils.GetElementType(a.Name.LocalName);
            }
        }

        /// <summary>
        /// Turns each participant into an `OrgUnit` and maps the participant's `processRef` to that
        /// unit for `PopulateOperations`.
        /// </summary>
        private void PopulateUnits()
        {
            _UnitByProcessId = new Dictionary<string, OrgUnit>();

            // Record ids must be unique within this reference, or `ToDictionary` throws.
            var existentTerms = (
                from _ in OrgUnit.Records()
                where _.OperationRef == _Ref
                select _).ToDictionary(a => a.Id);

            // The matches are copied to an array because the loop writes into `_Terminals`, and
            // changing a dictionary while it is being enumerated throws.
            var entries = _Terminals
                .Where(a => a.Value is Element && a.Value.Type == ElementType.Participant)
                .ToArray();

            foreach (var entry in entries)
            {
                var eTerm = entry.Value;
                if (!existentTerms.TryGetValue(eTerm.Id, out var dbTerm))
                    dbTerm = new();
                dbTerm.Id = eTerm.Id;
                dbTerm.Key = eTerm.Key;
                dbTerm.Name = eTerm.Name;
                dbTerm._Type = eTerm._Type;
                // The flow lists are assigned by reference, so flows that `AnalyzeFlow` adds later
                // show up on this record.
                dbTerm.InFlows = eTerm.InFlows;
                dbTerm.OutFlows = eTerm.OutFlows;
                dbTerm.OperationRef = _Ref;
                _Terminals[entry.Key] = dbTerm;

                var xe = _XElements[dbTerm.Id];
                var processRef = (string)xe.Attribute("processRef");
                // A participant without processRef has no process to map its unit to.
                if (processRef != null)
                    _UnitByProcessId[processRef] = dbTerm;
            }
        }

        /// <summary>
        /// Replaces every element that `Schema.Utils.IsOperation` accepts with an `Operation` owned
        /// by `_Ref`, and links it to the unit whose participant references its enclosing process.
        /// </summary>
        private void PopulateOperations()
        {
            var existentTerms = (
                from _ in Operation.Records()
                where _.OwnerRef == _Ref
                select _).ToDictionary(a => a.Id);

            var entries = _Terminals
                .Where(a => a.Value is Element && Schema.Utils.IsOperation(a.Value.Type))
                .ToArray();

            foreach (var entry in entries)
            {
                var eTerm = entry.Value;
                if (!existentTerms.TryGetValue(eTerm.Id, out var dbTerm))
                    dbTerm = new();
                dbTerm.Id = eTerm.Id;
                dbTerm.Key = eTerm.Key;
                dbTerm.Name = eTerm.Name;
                dbTerm._Type = eTerm._Type;
                dbTerm.Type = eTerm.Type;
                dbTerm.InFlows = eTerm.InFlows;
                dbTerm.OutFlows = eTerm.OutFlows;

                dbTerm.DataFlow = _DataFlow;

                dbTerm.OwnerRef = _Ref;

                // Example: a task nested in `<process id="P1">`, where a participant has
                // `processRef="P1"`, gets that participant's unit. A task with no enclosing
                // process keeps whatever `OrgUnit` the record already had.
                var processId = GetProcessId(_XElements[dbTerm.Id]);
                if (processId != null && _UnitByProcessId.TryGetValue(processId, out var unit))
                    dbTerm.OrgUnit = unit;

                _Terminals[entry.Key] = dbTerm;
            }
        }

        /// <summary>
        /// Replaces events with `Event` records, derives each event's subtype, and keeps the start
        /// and end sets pointing at the records.
        /// </summary>
        private void PopulateEvents()
        {
            var existentTerms = (
                from _ in Event.Records()
                where _.OperationRef == _Ref
                select _).ToDictionary(a => a.Id);

            var entries =
                _Terminals
                .Where(a => a.Value is Element && a.Value.Type == ElementType.Event)
                .ToArray()
                ;

            foreach (var entry in entries)
            {
                var eTerm = entry.Value;
                if (!existentTerms.TryGetValue(eTerm.Id, out var dbTerm))
                    dbTerm = new();
                dbTerm.Id = eTerm.Id;
                dbTerm.Key = eTerm.Key;
                dbTerm.Name = eTerm.Name;
                dbTerm._Type = eTerm._Type;
                dbTerm.InFlows = eTerm.InFlows;
                dbTerm.OutFlows = eTerm.OutFlows;
                dbTerm.DataFlow = _DataFlow;

                var xe = _XElements[eTerm.Id];

                // The first child whose local name contains "EventDefinition" after at least one
                // character sets the subtype. For example, `timerEventDefinition` gives "timer". A
                // child named exactly "EventDefinition" (index 0) is skipped. If no child matches,
                // `Subtype` is left as it was.
                foreach (var item in xe.Elements())
                {
                    var itemName = item.Name.LocalName;
                    const string suffix = "EventDefinition";
                    var idx = itemName.IndexOf(suffix);
                    if (0 < idx)
                    {
                        dbTerm.Subtype = itemName.Substring(0, idx);
                        break;
                    }
                }
                dbTerm.OperationRef = _Ref;
                _Terminals[entry.Key] = dbTerm;

                // The sets hold the plain `Element`, so the swap is what makes `StartEvents` and
                // `EndEvents` return records. Only start events are seeded into the data flow.
                if (_StartEvents.Contains(eTerm))
                {
                    _StartEvents.Remove(eTerm);
                    _StartEvents.Add(dbTerm);
                    _DataFlow.AddSeed(dbTerm);
                }
                if (_EndEvents.Contains(eTerm))
                {
                    _EndEvents.Remove(eTerm);
                    _EndEvents.Add(dbTerm);
                }
            }
        }

        /// <summary>
        /// Turns flow elements into `Flow` records and links each one to the records it joins
        /// through `From`, `To` and their flow lists.
        /// </summary>
        private void AnalyzeFlow()
        {
            var existentTerms = (
                from _ in Flow.Records()
                where _.OperationRef == _Ref
                select _).ToDictionary(a => a.Id);

            var entries =
                _Terminals
                .Where(a => a.Value is Element && a.Value.Type == ElementType.Flow)
                .ToArray()
                ;

            foreach (var entry in entries)
            {
                #region
                var eTerm = entry.Value;
                var xe = _XElements[eTerm.Id];

                if (!existentTerms.TryGetValue(eTerm.Id, out var dbTerm))
                    dbTerm = new();
                dbTerm.Id = eTerm.Id;
                dbTerm.Key = eTerm.Key;
                dbTerm.Name = eTerm.Name;
                dbTerm._Type = eTerm._Type;
                dbTerm.InFlows = eTerm.InFlows;
                dbTerm.OutFlows = eTerm.OutFlows;

                dbTerm.DataFlow = _DataFlow;

                // A flow element whose local name is neither `messageFlow` nor `sequenceFlow`
                // stops the whole analysis with an `OperationError`.
                switch (eTerm._Type)
                {
                    case "messageFlow":
                        dbTerm.Type = FlowType.Message;
                        break;
                    case "sequenceFlow":
                        dbTerm.Type = FlowType.Sequence;
                        break;
                    default:
                        throw new OperationError("89C37844A49B", "Bad flow type");
                }

                #endregion

                #region

                dbTerm.OperationRef = _Ref;
                // The source is looked up by key. A missing `sourceRef` gives the key "{_Ref}:",
                // which matches nothing because empty ids were dropped, so the flow is left
                // unlinked on that end.
                var sourceId = GetKey((string)xe.Attribute("sourceRef"));
                if (_Terminals.TryGetValue(sourceId, out var source))
                {
                    dbTerm.From = source;
                    source.OutFlows.Add(dbTerm);
                }
                var targetId = GetKey((string)xe.Attribute("targetRef"));
                if (_Terminals.TryGetValue(targetId, out var target))
                {
                    dbTerm.To = target;
                    target.InFlows.Add(dbTerm);
                }
                _Terminals[entry.Key] = dbTerm;
                #endregion                
            }
        }

        /// <summary>
        /// Builds a `Role` for each lane and assigns it to the nodes the lane lists. Each lane is
        /// processed only after its parent lane, so a node listed in both a parent and a nested
        /// lane ends up with the nested lane's role.
        /// </summary>
        private void AnalyzeLanes()
        {
            var dbRoles = (
                from _ in Role.Records()
                where _.OperationRef == _Ref
                select _).ToDictionary(a => a.Id);

            var pending = _Terminals.Values
                .Where(eLane => eLane.Type == ElementType.Lane)
                .ToHashSet();

            var xLanes = pending.ToDictionary(a => a, a => _XElements[a.Id]);
            var xLaneToELane = xLanes.ToDictionary(a => a.Value, a => a.Key);
            // Every lane gets an entry here; top-level lanes map to null.
            var eParents = xLanes.ToDictionary(a => a.Key, a => GetParentLane(a.Value));

            var roleProccessed = new Dictionary<IElement, Role>();
            // Each pass removes exactly one lane, so the loop ends. `GetTopmostPending` climbs to
            // the highest ancestor that is still pending, which guarantees that a parent's role is
            // built before its child's.
            while (0 < pending.Count)
            {
                var beginElement = GetTopmostPending(pending.First());
                var current = GetRole(beginElement);
                pending.Remove(beginElement);
                roleProccessed[beginElement] = current;
            }

            // This runs as a second pass because `ParentRole` needs the parent's record. Every
            // lane is in `roleProccessed` by now, so the indexer finds the parent.
            foreach (var entry in roleProccessed)
            {
                var elm = entry.Key;
                var role = entry.Value;
                if (eParents.TryGetValue(elm, out var eParent))
                    if (eParent != null)
                        role.ParentRole = roleProccessed[eParent];
            }

            // Stores the role under the lane's key. It then gives this role to each node named in
            // a `flowNodeRef` child, overwriting any role set by an outer lane processed earlier.
            Role GetRole(IElement eLane)
            {
                if (eLane == null)
                    return null;

                if (!dbRoles.TryGetValue(eLane.Id, out var role))
                    role = new();
                role.Id = eLane.Id;
                role.Key = eLane.Key;
                role.Name = eLane.Name;
                role._Type = eLane._Type;
                role.InFlows = eLane.InFlows;
                role.OutFlows = eLane.OutFlows;
                role.OperationRef = _Ref;
                _Terminals[role.Key] = role;

                var xLane = _XElements[role.Id];
                foreach (XElement item in xLane.Elements())
                {
                    if (item.Name == nsBpmn + "flowNodeRef")
                    {
                        var nodeId = GetKey(item.Value);
                        if (_Terminals.TryGetValue(nodeId, out var node))
                            node.Role = role;
                    }
                }

                return role;
            }

            #region help

            // Walks up past non-lane ancestors, such as a nested lane set, to the nearest
            // enclosing `lane`. Returns null at the root.
            System.Xml.Linq.XElement GetParent(XElement xLane)
            {
                var parentXLane = xLane.Parent;
                if (parentXLane == null)
                    return null;
                if (parentXLane.Name == nsBpmn + "lane")
                    return parentXLane;
                return GetParent(parentXLane);
            }

            IElement GetParentLane(XElement xLane)
            {
                var parentXLane = GetParent(xLane);
                if (parentXLane == null)
                    return null;
                // The parent lane must be one of the parsed lanes (it needs a non-empty id), or
                // this indexer throws.
                return xLaneToELane[parentXLane];
            }

            // Stops at the first ancestor that has no parent entry or that has already been
            // processed.
            IElement GetTopmostPending(IElement eLane)
            {
                var topmost = eLane;
                while (true)
                {
                    if (!eParents.TryGetValue(topmost, out var eParent))
                        return topmost;
                    if (!pending.Contains(eParent))
                        return topmost;
                    topmost = eParent;
                }
            }
            #endregion help
        }

        /// <summary>
        /// Inlines call activities and subprocesses, as the two flags allow, into this graph. The
        /// candidates are cast to `Operation`, and the array copy is needed because `Dive` adds to
        /// and removes from `_Terminals`.
        /// </summary>
        private void DiveIn()
        {
            if (!_DiveInSubprocesses && !_DiveInCalls)
                return;

            var candidates = Terminals
                .Where(a =>
                {
                    if (_DiveInCalls && a.Type == ElementType.Call)
                        return true;
                    if (_DiveInSubprocesses && a.Type == ElementType.SubProcess)
                        return true;
                    return false;
                })
                .Cast<Operation>();

            foreach (var candidate in candidates.ToArray())
            {
                Operation target = null;
                // A subprocess is its own target. A call is resolved through
                // `BusinessProcess.TryGet` only when `TargetRef` is set; otherwise it stays as it
                // is.
                if (candidate.Type == ElementType.SubProcess)
                {
                    target = candidate;
                }
                else if (candidate.Type == ElementType.Call)
                {
                    if (candidate.TargetRef != Guid.Empty)
                        target = BusinessProcess.TryGet(candidate.TargetRef, false)?.Operation;
                }

                if (CanDiveIn(target))
                    Dive(candidate, target);
            }
        }

        private void PopulateDataFlow()
        {
            foreach (var e in _Terminals.Values)
            {
                _DataFlow.AddElement(e);
            }
        }

        #region help

        /// <summary>
        /// Inlining needs a target with at least one terminal and exactly one start event.
        /// </summary>
        private bool CanDiveIn(Operation target)
        {
            if (target == null)
                return false;
            if (target.GetTerminals(_DiveInSubprocesses, _DiveInCalls).Count == 0)
                return false;
            if (target.StartEvents.Count != 1)
                return false;
            return true;
        }

        /// <summary>
        /// Replaces `from` with `to`'s elements. It prefixes their keys on the objects themselves;
        /// for example, key "B:ev1" inside "A:task1" becomes "A:task1:B:ev1". It also repoints
        /// their data flow and hangs their outermost container under `from`.
        /// </summary>
        private void Dive(Operation from, Operation to)
        {
            _Terminals.Remove(from.Key);
            foreach (var item in to.GetTerminals(_DiveInSubprocesses, _DiveInCalls))
            {
                item.Key = $"{from.Key}:{item.Key}";
                _Terminals[item.Key] = item;
                if (item is _IElement iel0)
                {
                    iel0.DataFlow = _DataFlow;
                    var iel = iel0;
                    // Climbs the container chain to the highest element that does not already
                    // belong to `from`, so nested containment from earlier dives is kept.
                    while (iel.Container != null && iel.Container != from)
                        iel = iel.Container as _IElement;
                    iel.Container = from;
                }
            }

            // The entry is the single start event, or else a new start event joined by new
            // sequence flows to each start. `from`'s incoming flows are then redirected to this
            // entry.
            Event sEvent;
            if (to.StartEvents.Count == 1)
                sEvent = to.StartEvents[0] as Event;
            else
            {
                sEvent = new Event
                {
                    Id = Guid.NewGuid().ToString(),
                    Key = Guid.NewGuid().ToString(),
                    Name = null,
                    _Type = "startEvent",
                    InFlows = new List<Flow>(),
                    OutFlows = new List<Flow>(),
                    DataFlow = _DataFlow,
                };
                _Terminals[sEvent.Key] = sEvent;
                foreach (var item in to.StartEvents)
                {
                    var seqFlow = new Flow
                    {
                        Id = Guid.NewGuid().ToString(),
                        Key = Guid.NewGuid().ToString(),
                        Name = null,
                        _Type = "sequenceFlow",
                        InFlows = new List<Flow>(),
                        OutFlows = new List<Flow>(),
                        DataFlow = _DataFlow,
                        From = sEvent,
                        To = item,
                    };
                    _Terminals[seqFlow.Key] = seqFlow;
                    sEvent.OutFlows.Add(seqFlow);
                    item.InFlows.Add(seqFlow);
                }
            }
            from.Entry = sEvent;
            foreach (var item in from.InFlows)
            {
                item.To = sEvent;
                sEvent.InFlows.Add(item);
            }

            // This mirrors the entry handling: the exit is the single end event or a new end event
            // fed by every end event, and `from`'s outgoing flows now leave from it.
            Event fEvent;
            if (to.EndEvents.Count == 1)
                fEvent = to.EndEvents[0] as Event;
            else
            {
                fEvent = new Event
                {
                    Id = Guid.NewGuid().ToString(),
                    Key = Guid.NewGuid().ToString(),
                    Name = null,
                    _Type = "endEvent",
                    InFlows = new List<Flow>(),
                    OutFlows = new List<Flow>(),
                    DataFlow = _DataFlow,
                };
                _Terminals[fEvent.Key] = fEvent;
                foreach (var item in to.EndEvents)
                {
                    var seqFlow = new Flow
                    {
                        Id = Guid.NewGuid().ToString(),
                        Key = Guid.NewGuid().ToString(),
                        Name = null,
                        _Type = "sequenceFlow",
                        InFlows = new List<Flow>(),
                        OutFlows = new List<Flow>(),
                        DataFlow = _DataFlow,
                        From = item,
                        To = fEvent,
                    };
                    _Terminals[seqFlow.Key] = seqFlow;
                    item.OutFlows.Add(seqFlow);
                    fEvent.InFlows.Add(seqFlow);
                }
            }
            from.Exit = fEvent;
            foreach (var item in from.OutFlows)
            {
                item.From = fEvent;
                fEvent.OutFlows.Add(item);

            }
        }

        /// <summary>
        /// Example: id "Task_1" becomes "{_Ref}:Task_1", with the Guid in its default hyphenated
        /// form.
        /// </summary>
        private string GetKey(string id)
        {
            return $"{_Ref}:{id}";
        }

        /// <summary>
        /// Returns the id of the nearest `process` element at or above `element`, or null if there
        /// is none.
        /// </summary>
        private static string GetProcessId(XElement element)
        {
            if (element == null)
                return null;
            if (element.Name == nsBpmn + "process")
                return (string)element.Attribute("id");
            return GetProcessId(element.Parent);
        }

        #endregion help

        /// <summary>ID -> XElement </summary>
        private Dictionary<string, XElement> _XElements;
        /// <summary>Key -> Element</summary>
        private Dictionary<string, IElement> _Terminals;
        private HashSet<IElement> _StartEvents;
        private HashSet<IElement> _EndEvents;
        /// <summary>
        /// Maps a process id, taken from a participant's `processRef`, to that participant's unit;
        /// a later participant with the same `processRef` overwrites an earlier one.
        /// </summary>
        private Dictionary<string, OrgUnit> _UnitByProcessId;

        private Guid _Ref;
        private XDocument _Data;
        private bool _DiveInSubprocesses;
        private bool _DiveInCalls;
        /// <summary>
        /// One instance is given to every element, including inlined ones, so all data queries
        /// resolve against the same graph.
        /// </summary>
        private DataFlow _DataFlow;

        /// <summary>
        /// The placeholder for every parsed element before a phase replaces it with a schema
        /// record. Elements that no phase replaces stay this type.
        /// </summary>
        [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
        private class Element : IElement, _IElement, ISupportsDataFlow
        {
            public string Id { get; set; }
            public string Key { get; set; }
            public string Name { get; set; }
            public ElementType Type { get; set; }
            public string _Type { get; set; }
            public List<Flow> InFlows { get; set; }
            public List<Flow> OutFlows { get; set; }

            public Guid Ref { get; set; }
            public Guid OperationRef { get; set; }
            public Guid TypeId { get; set; }

            public DataFlow DataFlow;
            /// <summary>
            /// This explicit setter lets `Dive` rebind the data flow through `_IElement`.
            /// </summary>
            DataFlow _IElement.DataFlow { set => DataFlow = value; }

            /// <summary>
            /// These delegate to the shared `DataFlow` with this element as the key; `DocActions`
            /// is always empty.
            /// </summary>
            public IReadOnlyList<IDocState> InData { get => DataFlow.GetInData(this); }
            public IReadOnlyList<IDocAction> DocActions { get => Array.Empty<IDocAction>(); }
            public IReadOnlyList<IDocState> ResultData { get => DataFlow.GetResultData(this); }
            public IReadOnlyList<IDocState> OutData { get => DataFlow.GetOutData(this); }

            /// <summary>
            /// Set by `Dive` to the operation this element was inlined from.
            /// </summary>
            public IElement Container { get; set; }
            public Role Role { get; set; }
        }
    }
}
