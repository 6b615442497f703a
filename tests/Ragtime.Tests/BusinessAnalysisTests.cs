/*
 * Drives the business-analysis services end to end through a running TestProgram. Each test stores
 * a process whose root operation carries a BPMN diagram, then checks how the server analyses it
 * into operations, events, flows, numbering, document states and rule sets. The constructor waits
 * out database maintenance, logs in as the administrator and grants the guard's actions, so every
 * later Call and CallThis goes out as that user. Call sends one service call and returns its
 * result. CallThis returns the whole answer entry of a call made on a 'this' object. WaitJob polls
 * until a background job started by a call ends and parses its result, while NewProcess,
 * WriteSubProcess and WayBillDocument build the objects the tests start from.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The business analysis unit through the data service, as the administrator with the
	/// rights of the business-process guard.
	/// </summary>
	[Collection("program")]
	public class BusinessAnalysisTests
	{
		/// <summary>
		/// Type ids passed as typeId to the Ragtime.RefObject calls below: processes are written
		/// with ProcessType, operations with OperationType, documents with DocumentType, document
		/// actions with DocActionType and flows with FlowType.
		/// </summary>
		const string ProcessType = "3a3a116d-f9eb-43df-b167-1450fddea4e0";
		const string OperationType = "c2ca2567-fd33-4b8d-996c-459e71f01fba";
		const string DocumentType = "cc3f89d8-40ee-4a43-b2e6-6c35296334a6";
		const string DocActionType = "fae86d91-e82c-4ee7-acdd-f78c006f02cb";
		const string FlowType = "26236846-f738-4def-9182-43cdc570c53b";
		/// <summary>
		/// Service names used by Call for the process and operation methods.
		/// </summary>
		const string Process = "Ragtime.BusinessAnalisys.BusinessProcess";
		const string Operation = "Ragtime.BusinessAnalisys.Operation";
		/// <summary>
		/// Compared with returned Refs and job results, and passed to Renumber as operationRef.
		/// </summary>
		const string Empty = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// The XML prolog and the opening definitions element, shared by every diagram here; each
		/// diagram appends its own process and closes the element itself.
		/// </summary>
		const string Head = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<bpmn:definitions xmlns:bpmn=\"http://www.omg.org/spec/BPMN/20100524/MODEL\" id=\"D\">";

		/// <summary>Start, Task_A, the sub-process Sub_1, Task_B, end, joined by sequence flows F1..F4.</summary>
		const string Diagram = Head + @"
  <bpmn:process id=""P1"">
    <bpmn:startEvent id=""Start_1"" name=""Start"" />
    <bpmn:task id=""Task_A"" name=""Receive order"" />
    <bpmn:subProcess id=""Sub_1"" name=""Ship goods"" />
    <bpmn:task id=""Task_B"" name=""Check stock"" />
    <bpmn:endEvent id=""End_1"" name=""Done"" />
    <bpmn:sequenceFlow id=""F1"" sourceRef=""Start_1"" targetRef=""Task_A"" />
    <bpmn:sequenceFlow id=""F2"" sourceRef=""Task_A"" targetRef=""Sub_1"" />
    <bpmn:sequenceFlow id=""F3"" sourceRef=""Sub_1"" targetRef=""Task_B"" />
    <bpmn:sequenceFlow id=""F4"" sourceRef=""Task_B"" targetRef=""End_1"" />
  </bpmn:process>
</bpmn:definitions>";

		/// <summary>
		/// The diagram that WriteSubProcess gives to Sub_1: Pack and Send in a row, which Renumber
		/// numbers under the parent's [02] as [02.01] and [02.02].
		/// </summary>
		const string SubDiagram = Head + @"
  <bpmn:process id=""P2"">
    <bpmn:startEvent id=""S2"" />
    <bpmn:task id=""Pack"" name=""Pack"" />
    <bpmn:task id=""Send"" name=""Send"" />
    <bpmn:endEvent id=""E2"" />
    <bpmn:sequenceFlow id=""G1"" sourceRef=""S2"" targetRef=""Pack"" />
    <bpmn:sequenceFlow id=""G2"" sourceRef=""Pack"" targetRef=""Send"" />
    <bpmn:sequenceFlow id=""G3"" sourceRef=""Send"" targetRef=""E2"" />
  </bpmn:process>
</bpmn:definitions>";

		/// <summary>
		/// One program shared by every test of the "program" collection, so the tests here all run
		/// against the same database.
		/// </summary>
		readonly TestProgram _Program;
		/// <summary>
		/// The value returned by Login, sent as the user on every call.
		/// </summary>
		readonly string _User;

		public BusinessAnalysisTests(ProgramFixture fixture)
		{
			_Program = fixture.Program;
			// The database job of a new database may still run.
			for (var i = 0; (bool)_Program.Post(new { calls = new object[0] })["dbUnderMaintenance"]; i++)
			{
				// Each pass sends an empty batch and reads dbUnderMaintenance. 1200 passes of 100
				// ms cap the wait at about two minutes before the test fails.
				Assert.True(i < 1200, "the database stays under maintenance");
				Thread.Sleep(100);
			}
			// Must come before GrantProcessGuard, which reads the current user and its role
			// through Call and so needs _User.
			_User = SecurityTests.Login(_Program, SecurityTests.Admin, "");
			GrantProcessGuard();
		}

		[Fact]
		public void ProcessIsStoredAndAnalysedIntoOperationsEventsAndFlows()
		{
			// Create on the process type returns an object that has not been written: its Ref is
			// null and its log has a single entry.
			var created = Call("Ragtime.RefObject", "Create", new { typeId = ProcessType });
			Assert.Equal(JTokenType.Null, created["Ref"].Type);
			Assert.Equal("Создан документ", (string)created["Log"].Single()["Description"]);
			// Writing the process stores the diagram, and the server analyses it into the objects
			// read below.
			var (process, op) = NewProcess("Stored");

			// GetPresentations lists the root operation's operations. Start_1 and End_1 are not
			// among them, only the two tasks and the sub-process.
			var operations = Call(Operation, "GetPresentations", new { @ref = op });
			// Order sorts the ids into the diagram's sequence, so the comparison does not depend
			// on the order in which the server answers.
			Assert.Equal(new[] { "Task_A", "Sub_1", "Task_B" }, operations.Select(a => (string)a["Id"]).OrderBy(Order));

			// TryGet finds the event and flow that the analysis made for the diagram's ids. A Ref
			// other than Empty shows that they were stored.
			var start = Call("Ragtime.BusinessAnalisys.Event", "TryGet", new { operationRef = op, id = "Start_1", name = "Start" });
			var flow = Call("Ragtime.BusinessAnalisys.Flow", "TryGet", new { operationRef = op, id = "F1", name = (string)null });
			Assert.NotEqual(Empty, (string)start["Ref"]);
			Assert.NotEqual(Empty, (string)flow["Ref"]);
			var events = Call("Ragtime.BusinessAnalisys.Event", "Queryc577ce9df96144039086b09ef6889fbd");
			Assert.Contains(events, e => (string)e["Ref"] == (string)start["Ref"] && (string)e["Name"] == "Start");
			// The operations' table data for rows 0 to 100 must include the root operation just
			// written.
			var table = Call(Operation, "GetTableData_c2ca2567fd334b8d996c459e71f01fba", new { args = new { startRow = 0, endRow = 100 } });
			Assert.Contains(table["rowData"], r => (string)r["Ref"] == op);

			// Sub_1 has no process of its own yet, so the lookup answers with the parent process
			// and the element's operation.
			var sub = Call(Process, "TryGetProcessOrSubprocess", new { parentOperationRef = op, operationId = "Sub_1", name = "Ship goods" });
			Assert.Equal(process, (string)sub["Ref"]);
			Assert.Equal("Sub_1", (string)sub["Operation"]["Id"]);
			// GetByOperationRef maps the root operation back to its process.
			Assert.Equal(process, (string)Call(Process, "GetByOperationRef", new { operationRef = op })["Ref"]);
		}

		[Fact]
		public void RenumberNumbersOperationsAlongTheFlows()
		{
			var (process, op) = NewProcess("Renumbered");
			var sub = WriteSubProcess(op);

			// With Empty as operationRef the process is numbered from its root operation. Numbers
			// follow the flows F1..F4, and the operations of a sub-process take its number as a
			// prefix.
			Call(Process, "Renumber", new { processRef = process, operationRef = Empty });

			// Presentations are sorted as text. The two-digit padding makes text order match
			// number order, for example [02] before [03].
			Assert.Equal(new[] { "[01] Receive order", "[02] Ship goods", "[03] Check stock" },
				Call(Operation, "GetPresentations", new { @ref = op }).Select(a => (string)a["Presentation"]).OrderBy(a => a));
			Assert.Equal(new[] { "[02.01] Pack", "[02.02] Send" },
				Call(Operation, "GetPresentations", new { @ref = sub }).Select(a => (string)a["Presentation"]).OrderBy(a => a));
		}

		[Fact]
		public void GetSchemasGivesTheProcessAndItsSubProcessAsBpmn()
		{
			var (process, op) = NewProcess("Schemas");
			var sub = WriteSubProcess(op);

			// GetSchemas runs as a job. Its parsed result is an array of operations, each with its
			// BPMN schema, for edition 1.
			var items = (JArray)WaitJob((string)Call(Process, "GetSchemas", new { processRef = process, edition = 1 }));

			// The root operation comes first and its sub-process second, each carrying its own
			// diagram.
			Assert.Equal(new[] { op, sub }, items.Select(a => (string)a["Ref"]));
			Assert.Contains("<bpmn:subProcess id=\"Sub_1\"", (string)items[0]["Schema"]);
			Assert.Contains("<bpmn:task id=\"Pack\"", (string)items[1]["Schema"]);
		}

		[Fact]
		public void ConvertedOperationBecomesAProcessAndBack()
		{
			var (process, op) = NewProcess("Converted");
			var sub = WriteSubProcess(op);

			// Converting the sub-process operation ends in a job whose result is the Ref of the
			// new process.
			var called = (string)WaitJob((string)Call(Process, "StartConvertToBusinessProcess", new { operationRef = sub }));
			// After the conversion, Sub_1 resolves to that new process, which keeps the
			// sub-process operation as its OperationRef.
			var target = Call(Process, "TryGetProcessOrSubprocess", new { parentOperationRef = op, operationId = "Sub_1", name = "" });
			Assert.Equal(called, (string)target["Ref"]);
			Assert.Equal(sub, (string)target["OperationRef"]);

			// Converting back returns the parent process. Sub_1 then resolves to the parent again,
			// with the same operation and the Type 3 that WriteSubProcess gave it.
			Assert.Equal(process, (string)WaitJob((string)Call(Process, "StartConvertToOperation", new { processRef = called })));
			var back = Call(Process, "TryGetProcessOrSubprocess", new { parentOperationRef = op, operationId = "Sub_1", name = "" });
			Assert.Equal(process, (string)back["Ref"]);
			Assert.Equal(sub, (string)back["Operation"]["Ref"]);
			Assert.Equal(3, (int)back["Operation"]["Type"]);
		}

		[Fact]
		public void AProcessConvertsToAnOperationWhileTheRegisterHasAFolder()
		{
			// A folder is written to the process register first. Both conversion jobs must still
			// complete without failing.
			Write(ProcessType, new { Name = "Folder " + Guid.NewGuid().ToString("N"), IsFolder = true });
			var (process, op) = NewProcess("Beside a folder");
			var sub = WriteSubProcess(op);

			var called = (string)WaitJob((string)Call(Process, "StartConvertToBusinessProcess", new { operationRef = sub }));
			Assert.Equal(process, (string)WaitJob((string)Call(Process, "StartConvertToOperation", new { processRef = called })));
		}

		[Fact]
		public void APoolWithoutProcessIsLeftOutOfTheAnalysis()
		{
			// Puts a collaboration whose participant names no process in front of P1. The analysis
			// must still yield exactly P1's three operations.
			var (_, op) = NewProcess("Black box", Diagram.Replace("<bpmn:process id=\"P1\">",
				"<bpmn:collaboration id=\"C\"><bpmn:participant id=\"Pool\" name=\"Customer\" /></bpmn:collaboration>\n  <bpmn:process id=\"P1\">"));

			Assert.Equal(new[] { "Task_A", "Sub_1", "Task_B" }, Call(Operation, "GetPresentations", new { @ref = op }).Select(a => (string)a["Id"]).OrderBy(Order));
		}

		[Fact]
		public void UnloadThenLoadCopiesAnOperationAndRefusesAnotherApplication()
		{
			var (_, op) = NewProcess("Copied");
			// TryGet finds the operations that the analysis made for Task_A and Task_B.
			var a = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_A", name = "Receive order" });
			var b = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_B", name = "Check stock" });

			// Unload gives A as JSON. Load writes that content over B's Ref under the id Task_B,
			// so the copy has A's name, B's diagram id and a Ref other than A's.
			var json = (string)Call(Operation, "Unload", new { @ref = (string)a["Ref"] });
			var copy = Call(Operation, "Load", new { @ref = (string)b["Ref"], ownerRef = op, id = "Task_B", json });
			Assert.Equal("Receive order", (string)copy["Name"]);
			Assert.Equal("Task_B", (string)copy["Id"]);
			Assert.NotEqual((string)a["Ref"], (string)copy["Ref"]);

			// Only AppId is changed. Load must refuse this JSON with an InvalidOperationException
			// whose message holds the checked phrase.
			var foreign = JObject.Parse(json);
			foreign["AppId"] = "another";
			var error = Assert.Throws<InvalidOperationException>(() =>
				Call(Operation, "Load", new { @ref = (string)copy["Ref"], ownerRef = op, id = "Task_B", json = foreign.ToString() }));
			Assert.Contains("другой базы данных", error.Message);
		}

		[Fact]
		public void SetLabelRenamesAnOperationAndExportPacksTheProcess()
		{
			var (process, op) = NewProcess("Exported");
			// Makes sure Task_A's operation exists before it is relabelled.
			Call(Operation, "TryGet", new { ownerRef = op, id = "Task_A", name = "Receive order" });

			// SetLabel answers true when it changes the label and false when the label is already
			// the same, so the second call changes nothing.
			Assert.True((bool)Call(Process, "SetLabel", new { operationRef = op, id = "Task_A", label = "Take order" }));
			Assert.False((bool)Call(Process, "SetLabel", new { operationRef = op, id = "Task_A", label = "Take order" }));
			// Renumber has not run here, so the presentation is the bare new label.
			Assert.Contains(Call(Operation, "GetPresentations", new { @ref = op }), a => (string)a["Presentation"] == "Take order");

			// Export runs as a job whose result must not be Empty.
			Assert.NotEqual(Empty, (string)WaitJob((string)Call(Process, "Export", new { refs = new[] { process } })));
		}

		[Fact]
		public void ImportStateModelFillsStatesAndTransitionsOfTheWayBill()
		{
			// A fresh way-bill document with its state model already imported and written.
			var doc = WayBillDocument();

			// The states come out of ImportStateModel in this order.
			Assert.Equal(new[] { "Draft", "MatChecked", "PriceChecked", "Signed", "Executed" }, doc["StateModelStates"].Select(s => (string)s["Name"]));
			// Unexecute leads back out of Executed, so no state of the way bill is terminal
			Assert.False((bool)doc["StateModelStates"].Single(s => (string)s["Name"] == "Executed")["Terminal"]);
			// Unexecute leads to Signed, and CheckMat leads from Draft to MatChecked.
			var unexecute = doc["StateModelTransitions"].Single(t => (string)t["Name"] == "Unexecute");
			Assert.Equal(State(doc, "Signed"), (string)unexecute["ToRef"]);
			var check = doc["StateModelTransitions"].Single(t => (string)t["Name"] == "CheckMat");
			Assert.Equal(State(doc, "Draft"), (string)check["FromRef"]);
			Assert.Equal(State(doc, "MatChecked"), (string)check["ToRef"]);
		}

		[Fact]
		public void DocumentFlowFollowsTheActionsAlongTheFlows()
		{
			var (_, op) = NewProcess("Documents");
			var doc = WayBillDocument();
			var a = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_A", name = "Receive order" });
			var b = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_B", name = "Check stock" });
			// Task_A declares the way bill as a draft, Task_B moves it on to "MatChecked".
			Write(DocActionType, new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 2, DocTypeRef = doc["Ref"], StateRef = State(doc, "Draft") });
			Write(DocActionType, new { OwnerRef = b["Ref"], OwnerTypeId = OperationType, Type = 1, DocTypeRef = doc["Ref"], TransitionRef = Transition(doc, "CheckMat") });

			// Asks the DocState service about one element of the root operation and keeps only the
			// state refs.
			string[] States(string method, string element) => Call("Ragtime.BusinessAnalisys.DocState", method, new { ownerRef = op, elementId = element })
				.Select(s => (string)s["StateRef"]).ToArray();
			// Nothing comes into Task_A from Start_1. Draft leaves Task_A and reaches Task_B
			// through Sub_1, which has no actions. After CheckMat, Task_B's result is MatChecked,
			// which arrives at End_1 over F4.
			Assert.Empty(States("GetIn", "Task_A"));
			Assert.Equal(new[] { State(doc, "Draft") }, States("GetOut", "Task_A"));
			Assert.Equal(new[] { State(doc, "Draft") }, States("GetIn", "Task_B"));
			Assert.Equal(new[] { State(doc, "MatChecked") }, States("GetResult", "Task_B"));
			Assert.Equal(new[] { State(doc, "MatChecked") }, States("GetIn", "End_1"));

			// F4 leads from Task_B to End_1, and the way bill is its only route candidate.
			var routes = Call("Ragtime.BusinessAnalisys.Flow", "GetRouteCandidates", new { ownerRef = op, elementId = "F4" });
			Assert.Equal((string)doc["Ref"], (string)Assert.Single(routes)["DocTypeRef"]);
		}

		[Fact]
		public void DocActionAutoFillAndCalculateFollowTheStateModel()
		{
			var (_, op) = NewProcess("Actions");
			var doc = WayBillDocument();
			var a = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_A", name = "Receive order" });

			// A declaration names a state, not a transition; a transition leads to its target state.
			var declaration = CallThis("Ragtime.BusinessAnalisys.DocAction", "AutoFill", new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 2,
				DocTypeRef = doc["Ref"], StateRef = State(doc, "Draft"), TransitionRef = Transition(doc, "CheckMat") })["this"];
			// For a declaration, AutoFill sets N to 1 and clears the TransitionRef that was passed
			// in.
			Assert.Equal(1, (int)declaration["N"]);
			Assert.Equal(JTokenType.Null, declaration["TransitionRef"].Type);
			// For a transition row, AutoFill fills StateRef with the transition's target state.
			var transition = CallThis("Ragtime.BusinessAnalisys.DocAction", "AutoFill", new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 1,
				DocTypeRef = doc["Ref"], TransitionRef = Transition(doc, "CheckMat") })["this"];
			Assert.Equal(State(doc, "MatChecked"), (string)transition["StateRef"]);

			// Calculate is run with StateRef as the changed source. Executed, which the import did
			// not mark terminal, does not make the action a termination.
			var terminal = CallThis("Ragtime.BusinessAnalisys.DocAction", "Calculate", new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 2,
				DocTypeRef = doc["Ref"], StateRef = State(doc, "Executed") }, new { sources = new[] { "StateRef" } });
			Assert.False((bool)terminal["this"]["IsTermination"]);
			// A Type 0 row with no document or state also calculates to not terminating.
			var manual = CallThis("Ragtime.BusinessAnalisys.DocAction", "Calculate", new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 0 },
				new { sources = new[] { "StateRef" } });
			Assert.False((bool)manual["this"]["IsTermination"]);
		}

		[Fact]
		public void RuleSetsAreReadOnlyOnceTheProcessLeavesDraft()
		{
			var (process, op) = NewProcess("Rules");
			var a = Call(Operation, "TryGet", new { ownerRef = op, id = "Task_A", name = "Receive order" });
			// Reads whether Name is read-only in the rule set that GetRuleSet returns for
			// operation a.
			bool NameReadOnly() => (bool)CallThis("Ragtime.RefObject", "GetRuleSet", a, new { typeId = OperationType })["result"]["Name"]["readOnly"];

			Assert.False(NameReadOnly());
			// MakeDraftProject moves the process to _State 1, and after that the names of its
			// operations are read-only.
			var project = Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = ProcessType, @ref = process, name = "MakeDraftProject" });
			Assert.Equal(1, (int)project["_State"]);
			Assert.True(NameReadOnly());
		}

		[Fact]
		public void ElementsWithoutOperationGetRuleSetsAndPassValidation()
		{
			// A new flow, event, role and organisational unit name no operation yet; the operation is not required.
			foreach (var typeId in new[] { FlowType, "c577ce9d-f961-4403-9086-b09ef6889fbd", "a1b1973d-0a4f-4413-bf70-807ede1ab144", "7e4fbf34-b198-4948-8113-85ff0135091f" })
				Assert.False((bool)CallThis("Ragtime.RefObject", "GetRuleSet", new { Id = "New" }, new { typeId })["result"]["Id"]["readOnly"]);

			// A flow written with only an Id is stored and gets a Ref.
			Assert.NotEqual(Empty, (string)Write(FlowType, new { Id = "New" })["Ref"]);
		}

		[Fact]
		public void AnalyserIgnoresUnknownElementsAndFlowsWithoutTarget()
		{
			// A diagram with an element type the analyser does not know (U) and a flow F2 that has
			// no targetRef.
			var (process, op) = NewProcess("Odd", Head + @"
  <bpmn:process id=""P3"">
    <bpmn:startEvent id=""S"" />
    <bpmn:task id=""A"" name=""A"" />
    <bpmn:fancyWidget id=""U"" name=""Unknown"" />
    <bpmn:sequenceFlow id=""F1"" sourceRef=""S"" targetRef=""A"" />
    <bpmn:sequenceFlow id=""F2"" sourceRef=""A"" />
  </bpmn:process>
</bpmn:definitions>");
			var doc = WayBillDocument();
			var a = Call(Operation, "TryGet", new { ownerRef = op, id = "A", name = "A" });
			// A declares the way bill as a draft, so F2 has a document to carry.
			Write(DocActionType, new { OwnerRef = a["Ref"], OwnerTypeId = OperationType, Type = 2, DocTypeRef = doc["Ref"], StateRef = State(doc, "Draft") });

			// The unknown element is neither an operation nor a container.
			Assert.Equal("A", (string)Assert.Single(Call(Operation, "GetPresentations", new { @ref = op }))["Id"]);
			// Resolving U fails, and the message names its element type as None.
			var error = Assert.Throws<InvalidOperationException>(() => Call(Process, "TryGetProcessOrSubprocess", new { parentOperationRef = op, operationId = "U", name = "" }));
			Assert.Contains("Bad element type: None", error.Message);
			// U gets no incoming document states.
			Assert.Empty(Call("Ragtime.BusinessAnalisys.DocState", "GetIn", new { ownerRef = op, elementId = "U" }));

			// The flow without target still carries what its source gives out, and numbering ends there.
			var routes = Call("Ragtime.BusinessAnalisys.Flow", "GetRouteCandidates", new { ownerRef = op, elementId = "F2" });
			Assert.Equal((string)doc["Ref"], (string)Assert.Single(routes)["DocTypeRef"]);
			// After renumbering, A is the only operation and is numbered [01].
			Call(Process, "Renumber", new { processRef = process, operationRef = Empty });
			Assert.Equal("[01] A", (string)Assert.Single(Call(Operation, "GetPresentations", new { @ref = op }))["Presentation"]);
		}

		#region Helpers

		/// <summary>
		/// Sort key for the three operation ids, by their place in Diagram's flow: Task_A gives 0,
		/// Sub_1 gives 1, and Task_B or any other id gives 2.
		/// </summary>
		static int Order(string id) => id == "Task_A" ? 0 : id == "Sub_1" ? 1 : 2;

		(string process, string op) NewProcess(string name, string schema = Diagram)
		{
			// Writes a process with a nested root operation that carries the diagram. The answer
			// holds both the process Ref and the root operation's OperationRef.
			var process = Write(ProcessType, new { Name = name, Operation = new { Name = name, Schema = schema } });
			return ((string)process["Ref"], (string)process["OperationRef"]);
		}

		/// <summary>Stores the sub-process Sub_1 of the process's root operation with a diagram of its own.</summary>
		string WriteSubProcess(string op)
		{
			// Sub_1's operation exists once the root diagram has been analysed. Giving it a schema
			// and Type 3, then writing it back, makes it a sub-process with its own diagram.
			var sub = (JObject)Call(Operation, "TryGet", new { ownerRef = op, id = "Sub_1", name = "Ship goods" });
			sub["Schema"] = SubDiagram;
			sub["Type"] = 3;
			return (string)Write(OperationType, sub)["Ref"];
		}

		/// <summary>A document of the program's way-bill type with the state model imported and written.</summary>
		JToken WayBillDocument()
		{
			// Finds the metadata id of Docs.WayBill among the catalogue's RefObject items. Single
			// fails the test unless it is listed exactly once.
			var items = Call("Ragtime.Metadata.Cataloque", "GetItems", new { fullName = "Ragtime.Metadata.RefObject" });
			var wayBill = (string)items.Single(i => (string)i["FullName"] == "Docs.WayBill")["Id"];
			// The document is written first, then ImportStateModel runs on the written object, and
			// the filled result is written again. The token returned therefore holds stored state
			// and transition Refs.
			var doc = Write(DocumentType, new { Name = "Way bill", MetadataId = wayBill });
			doc = CallThis("Ragtime.BusinessAnalisys.Document", "ImportStateModel", doc)["this"];
			return Write(DocumentType, doc);
		}

		/// <summary>
		/// Single throws if the name is missing or appears twice, so asking for an unknown state
		/// fails the test at once.
		/// </summary>
		static string State(JToken doc, string name) => (string)doc["StateModelStates"].Single(s => (string)s["Name"] == name)["Ref"];

		static string Transition(JToken doc, string name) => (string)doc["StateModelTransitions"].Single(s => (string)s["Name"] == name)["Ref"];

		/// <summary>
		/// Returns the object as the server wrote it, including its Ref.
		/// </summary>
		JToken Write(string typeId, object data) => Call("Ragtime.RefObject", "Write", new { typeId, data });

		/// <summary>
		/// The tests above rely on a call error surfacing here as an InvalidOperationException.
		/// </summary>
		JToken Call(string service, string method, object parameters = null) => _Program.Call(service, method, parameters, _User);

		/// <summary>A call on "this"; the whole entry comes back ("result", "this").</summary>
		JToken CallThis(string service, string method, object @this, object parameters = null)
		{
			// Posts a single call that carries the @this object; params fall back to an empty
			// object.
			var answer = _Program.Post(new { user = _User, calls = new[] { new { service, method, @params = parameters ?? new { }, @this } } });
			var entry = answer["results"][0];
			// Fails the test with the server's error message when the entry has one.
			Assert.True(entry["error"] == null, (string)entry["error"]?["message"]);
			return entry;
		}

		JToken WaitJob(string jobId)
		{
			for (var i = 0; ; i++)
			{
				// result = true asks for the result text, which is parsed as JSON once the job
				// completes. 300 polls of 100 ms give a job about 30 seconds.
				var info = Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId, result = true, logStart = 0 });
				if ((bool)info["Completed"])
				{
					Assert.False((bool)info["Failed"], (string)info["Error"]);
					return JToken.Parse((string)info["Result"]);
				}
				Assert.True(i < 300, "the job did not end: " + jobId);
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Gives the administrator's role every action of the business-process guard (the role is made
		/// with the rights on security only): the base actions first, then the transitions listed back.
		/// </summary>
		void GrantProcessGuard()
		{
			var user = Call("Ragtime.Security.User", "GetCurrent");
			var items = Call("Ragtime.Metadata.Cataloque", "GetItems", new { fullName = "Ragtime.Metadata.RefObject" });
			var userType = (string)items.Single(i => (string)i["FullName"] == "Ragtime.Security.User")["Id"];
			// The role is the first of the current user's RoleRefs, read with the user type's id
			// found in the catalogue.
			var role = (string)Call("Ragtime.RefObject", "Get", new { typeId = userType, @ref = (string)user["Ref"] })["RoleRefs"][0];
			const string guard = "Ragtime_BusinessAnalisys_Securty__Guard/Ragtime.BusinessAnalisys";
			var actions = new[] { "A4D23D1F-7D1A-43C2-8802-82BF7DF1B6B0", "DF146C3E-CA7D-4E5C-94B0-11B0437D18E8", "8B171389-013F-4440-920A-7CF431901CC8", "9D82BAC8-20B9-4497-BA0D-86FDFF043CF6" };
			var nodes = Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = role,
				values = new[] { new { PermissionObject = guard, Actions = actions.Select(id => new { Id = id, Enabled = true }) } } });
			// Every action id the first answer lists for the guard is collected, and the second
			// SetValues enables each of them.
			var all = nodes.Single(n => (string)n["PermissionObject"] == guard)["Actions"].Select(a => (string)a["Id"]);
			Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = role,
				values = new[] { new { PermissionObject = guard, Actions = all.Select(id => new { Id = id, Enabled = true }) } } });
		}

		#endregion
	}
}
