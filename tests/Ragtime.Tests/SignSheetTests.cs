/*
 * Drives the sign-sheet service of a program started for these tests alone, with its mail sent to
 * a local SMTP sink. The fixture makes a fresh database and starts the program against it. It
 * grants the administrator every action of the permission tree and writes a role, two signer users
 * with participants, and a gathering inserted straight through SQL. Each test brings a new way
 * bill to PriceChecked and writes a sheet with nodes of (action, signer), then starts it. Signers
 * then act through data-service calls, and the tests check sheet and way bill states and that the
 * expected signer is mailed at each step.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Sign sheets through the data service of a program of their own, mailing to a local SMTP sink.
	/// </summary>
	public class SignSheetTests : IClassFixture<SignSheetTests.Fixture>
	{
		/// <summary>
		/// Every sign-sheet call goes to this service; the GUIDs below are type ids handed to the
		/// RefObject calls as they stand.
		/// </summary>
		const string Sheet = "Ragtime.SignSheet.SignSheet";
		static readonly Guid SheetType = new Guid("fbdd5241-29dc-4c3c-a488-6b4e31b9752f");
		static readonly Guid ParticipantType = new Guid("93b92288-d54d-455b-825c-5858abd7cb17");
		static readonly Guid RoleType = new Guid("2d574b57-aa82-4ed5-94c0-36263294cd72");
		static readonly Guid WayBillType = new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0");
		/// <summary>
		/// Action numbers stored on sheet nodes; Approve is also the action of the gathering's
		/// participant row.
		/// </summary>
		const int Endorse = 1, Approve = 2, PreliminaryControl = 3;
		/// <summary>
		/// The process id in the name keeps side-by-side runs on one server apart; the name is also
		/// the program's host id.
		/// </summary>
		static readonly string Database = "ragtime_sign_" + Environment.ProcessId;

		/// <summary>
		/// A program of its own mailing to a sink; the administrator with every permission, a gathering "Sign" for way bills,
		/// a sign role and two signers (users with mail addresses, logged in).
		/// </summary>
		public sealed class Fixture : IDisposable
		{
			/// <summary>
			/// Made before the program, since its port goes into the program's mail arguments.
			/// </summary>
			public readonly SmtpSink Smtp = new SmtpSink();
			public readonly TestProgram Program;
			public readonly string Admin, Role;
			/// <summary>
			/// Users holds the login tokens and Participants the participant refs; index i is
			/// signer i for Act, Mailed and the nodes of Start.
			/// </summary>
			public readonly string[] Users = new string[2], Participants = new string[2];

			public Fixture()
			{
				// Drops and recreates the database (clearing the host's Redis keys) before the
				// program starts on it.
				ProgramFixture.NewDatabase(Database);
				Program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database,
					"--ragtime:mail:Host=127.0.0.1", "--ragtime:mail:Port=" + Smtp.Port);
				// Calls before the database is ready would fail, so every setup call below waits
				// for it.
				SecurityTests.WaitForDatabase(Program);
				Admin = SecurityTests.Login(Program, SecurityTests.Admin, "");
				// Single throws unless exactly one editable role is named as SecurityTests.Admin.
				var adminRole = Program.Call("Ragtime.Security.Role", "GetEditableRoles", null, Admin).Single(r => (string)r["Name"] == SecurityTests.Admin)["Ref"];
				// Only nodes whose PermissionObject is a string are enabled and written back;
				// nodes without one are left out of SetValues.
				var nodes = Program.Call("Ragtime.Security.PermissionObjectTree", "GetValues", new { ownerRef = adminRole }, Admin)["Nodes"]
					.Where(n => n["PermissionObject"]?.Type == JTokenType.String).ToArray();
				foreach (var action in nodes.SelectMany(n => n["Actions"]))
					action["Enabled"] = true;
				Program.Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = adminRole, values = nodes }, Admin);

				// This one role is linked to both participants, the gathering's participant row
				// and every sheet node.
				Role = (string)Write(RoleType, new { Name = "Директор" })["Ref"];
				for (var i = 0; i < 2; i++)
				{
					// The mail address is what Mailed later matches in the To header; each user
					// gets password "pw" and is logged in for a token.
					var user = (string)Write(new Guid(SecurityTests.UserType), new { Name = "signer" + i, Active = true, Email = $"signer{i}@localhost" })["Ref"];
					Program.Call("Ragtime.Security.User", "SetPasswordFromUI", new { userRef = user, value = "pw" }, Admin);
					Users[i] = SecurityTests.Login(Program, "signer" + i, "pw");
					Participants[i] = (string)Write(ParticipantType, new { Name = "Signer", LastName = "N" + i, RoleRef = Role, UserRef = user })["Ref"];
				}
				// The gathering settings (no service writes them): way bills' "Sign" is approved by every signer of the role.
				var gathering = Guid.NewGuid();
				// One gathering for way bills with code Sign: accepting runs Sign, rejecting
				// PriceCheckedToDraft, revoking PriceCheckedToMatChecked, which the tests see as
				// way bill states 20, 0 and 10.
				Sql("insert into \"Ragtime_SignSheet_Gathering\" (\"Ref\", \"Code\", \"Name\", \"DocumentTypeId\", \"AcceptTransitionName\", \"RejectTransitionName\", \"RevokeTransitionName\", \"Days\") values (@p0, 'Sign', 'Подписание', @p1, 'Sign', 'PriceCheckedToDraft', 'PriceCheckedToMatChecked', 3)", gathering, WayBillType);
				// A single participant row, N = 1, giving Approve to the role.
				Sql("insert into \"Ragtime_SignSheet_Gathering_Participant\" (\"OwnerRef\", \"N\", \"Action\", \"RoleRef\") values (@p0, 1, @p1, @p2)", gathering, Approve, new Guid(Role));
			}

			public object Sql(string sql, params object[] values)
			{
				using (var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={Database};Username=ragtime;Password=ragtime"))
				using (var command = new Npgsql.NpgsqlCommand(sql, db))
				{
					db.Open();
					for (var i = 0; i < values.Length; i++)
						command.Parameters.AddWithValue("p" + i, values[i]);
					return command.ExecuteScalar();
				}
			}

			/// <summary>
			/// Writes as the administrator and gives the written object, from which callers take
			/// Ref.
			/// </summary>
			public JToken Write(Guid typeId, object data) => Program.Call("Ragtime.RefObject", "Write", new { typeId, data }, Admin);

			public void Dispose()
			{
				// The program is stopped before its database is dropped.
				Program.Dispose();
				Smtp.Dispose();
				ProgramFixture.NewDatabase(Database, drop: true);
			}
		}

		readonly Fixture _Fixture;
		public SignSheetTests(Fixture fixture) => _Fixture = fixture;

		/// <summary>A way bill brought to PriceChecked.</summary>
		string WayBill()
		{
			// An empty way bill taken through CheckMat and CheckPrice ends in PriceChecked, the
			// state the gathering's reject and revoke transitions lead from.
			var bill = (string)_Fixture.Write(WayBillType, new { })["Ref"];
			foreach (var name in new[] { "CheckMat", "CheckPrice" })
				Transition(WayBillType, bill, name);
			return bill;
		}

		/// <summary>
		/// Transitions always run as the administrator, not as a signer.
		/// </summary>
		void Transition(Guid typeId, string @ref, string name) => _Fixture.Program.Call("Ragtime.RefObject", "ExecuteTransition", new { typeId, @ref, name }, _Fixture.Admin);

		int State(Guid typeId, string @ref) => (int)_Fixture.Program.Call("Ragtime.RefObject", "Get", new { typeId, @ref }, _Fixture.Admin)["_State"];

		/// <summary>
		/// The method name is also passed as the notes, and the call runs with the signer's own
		/// token.
		/// </summary>
		void Act(string method, string sheet, int signer) => _Fixture.Program.Call(Sheet, method, new { sheetRef = sheet, notes = method }, _Fixture.Users[signer]);

		/// <summary>
		/// (?m) lets ^ match the To: header at the start of any line of the message.
		/// </summary>
		void Mailed(int signer) => Assert.Matches("(?m)^To:.*signer" + signer + "@localhost", _Fixture.Smtp.Next());

		/// <summary>A started sheet for the bill's Sign transition with the nodes (action, signer); the first awaited signer is mailed.</summary>
		string Start(string bill, params (int Action, int Signer)[] nodes) => Start(bill, DateTime.Today.AddDays(3), nodes);

		/// <summary>
		/// The plan date, null included, goes into all three plan fields. Each node gets the role
		/// and the participant of its signer. After Start the sheet must be in state 1 and the
		/// first node's signer mailed.
		/// </summary>
		string Start(string bill, DateTime? plan, params (int Action, int Signer)[] nodes)
		{
			var sheet = (string)_Fixture.Write(SheetType, new
			{
				DocDate = DateTime.Today, DocumentTypeId = WayBillType, DocumentTypeCaption = "Накладная", TransitionName = "Sign", TransitionCaption = "Подписать", DocumentRef = bill,
				DatePreControlPlan = plan, DateEndorsementPlan = plan, DateApprovalPlan = plan,
				Nodes = nodes.Select(n => new { Action = n.Action, RoleRef = _Fixture.Role, ParticipantRef = _Fixture.Participants[n.Signer] }).ToArray()
			})["Ref"];
			Transition(SheetType, sheet, "Start");
			Assert.Equal(1, State(SheetType, sheet)); // InProcess
			Mailed(nodes[0].Signer);
			return sheet;
		}

		/// <summary>
		/// Signer0 has one awaited step and approves, which mails signer1. A second approval by
		/// signer0 is refused. Signer1's approval then sets the sheet to 2 and runs Sign on the
		/// bill, giving 20.
		/// </summary>
		[Fact]
		public void TwoApprovalsSignTheWayBillOnceEach()
		{
			var bill = WayBill();
			var sheet = Start(bill, (Approve, 0), (Approve, 1));
			Assert.Equal(1, (int)_Fixture.Program.Call(Sheet, "GetMyCount", null, _Fixture.Users[0]));
			Act("Approve", sheet, 0);
			Mailed(1);
			Assert.Contains("не ожидает утверждения", Assert.Throws<InvalidOperationException>(() => Act("Approve", sheet, 0)).Message); // not twice
			Act("Approve", sheet, 1);
			Assert.Equal(2, State(SheetType, sheet)); // Accepted
			Assert.Equal(20, State(WayBillType, bill)); // Signed
		}

		/// <summary>
		/// The first signer's rejection ends the sheet at 3 and runs PriceCheckedToDraft, so the
		/// bill is back at 0. DocExists is true for this bill and false for a random ref.
		/// </summary>
		[Fact]
		public void ARejectionEndsTheSheetAndReturnsTheWayBillToDraft()
		{
			var bill = WayBill();
			var sheet = Start(bill, (Approve, 0), (Approve, 1));
			Act("Reject", sheet, 0);
			Assert.Equal(3, State(SheetType, sheet)); // Rejected
			Assert.Equal(0, State(WayBillType, bill)); // Draft
			Assert.True((bool)_Fixture.Program.Call(Sheet, "DocExists", new { documentTypeId = WayBillType, documentRef = bill }, _Fixture.Users[0]));
			Assert.False((bool)_Fixture.Program.Call(Sheet, "DocExists", new { documentTypeId = WayBillType, documentRef = Guid.NewGuid() }, _Fixture.Users[0]));
		}

		/// <summary>
		/// Each act mails the signer of the next node: control by signer0, endorsement by signer1,
		/// approval by signer0. Cancelling the accepted sheet returns it to Draft, but the bill
		/// stays Signed.
		/// </summary>
		[Fact]
		public void PhasesRunControlEndorseApproveAndCancelLeavesTheWayBillSigned()
		{
			var bill = WayBill();
			var sheet = Start(bill, (PreliminaryControl, 0), (Endorse, 1), (Approve, 0));
			Act("PreliminaryControl", sheet, 0);
			Mailed(1);
			Act("Endorse", sheet, 1);
			Mailed(0);
			Act("Approve", sheet, 0);
			Assert.Equal(20, State(WayBillType, bill)); // Signed
			Transition(SheetType, sheet, "Cancel");
			Assert.Equal(0, State(SheetType, sheet)); // Draft
			Assert.Equal(20, State(WayBillType, bill)); // Signed
		}

		/// <summary>
		/// Revoking while the approval waits runs PriceCheckedToMatChecked, giving 10, and signer0
		/// has nothing left to count.
		/// </summary>
		[Fact]
		public void RevokeTakesTheSheetBackToDraftAndRunsTheRevokeTransition()
		{
			var bill = WayBill();
			var sheet = Start(bill, (Approve, 0));
			Transition(SheetType, sheet, "Revoke");
			Assert.Equal(0, State(SheetType, sheet)); // Draft
			Assert.Equal(10, State(WayBillType, bill)); // MatChecked
			Assert.Equal(0, (int)_Fixture.Program.Call(Sheet, "GetMyCount", null, _Fixture.Users[0]));
		}

		/// <summary>
		/// The GetTableData_ and GetRowCount_ ids are used as they stand. The first table gives the
		/// gathering row, checked by Code, and the second its participant row, checked by
		/// RolePresentation. The same count call made by a signer is refused.
		/// </summary>
		[Fact]
		public void TheGatheringAndItsRowsShowInTheirGeneratedTables()
		{
			JToken Rows(string id) => _Fixture.Program.Call("Ragtime.SignSheet.SignGathering", "GetTableData_" + id, new { args = new { startRow = 0, endRow = 100 } }, _Fixture.Admin)["rowData"];
			Assert.Equal("Sign", (string)Rows("f4aa85ff384a4338b0a5fcb3b17a06e9").Single()["Code"]);
			Assert.Equal("Директор", (string)Rows("3098f7af5414c33bbf6bc3aed6bdb2a7").Single()["RolePresentation"]);
			Assert.Throws<InvalidOperationException>(() => _Fixture.Program.Call("Ragtime.SignSheet.SignGathering", "GetRowCount_f4aa85ff384a4338b0a5fcb3b17a06e9", new { args = new { } }, _Fixture.Users[0]));
		}

		/// <summary>
		/// With null plan dates Start still checks state 1 and the first mail; the revoke then ends
		/// the sheet.
		/// </summary>
		[Fact]
		public void ASheetWithoutPlanDatesStartsAndMails()
		{
			var sheet = Start(WayBill(), null, (Approve, 1));
			Transition(SheetType, sheet, "Revoke");
		}

		/// <summary>
		/// Signer1 may not delegate signer0's step and gets the rights error. Signer0 may delegate
		/// his own step, and the delegate, signer1, is mailed.
		/// </summary>
		[Fact]
		public void ASignerWithoutTheDelegationRightDelegatesOnlyHisOwnSteps()
		{
			var sheet = Start(WayBill(), (Approve, 0));
			object Delegation(int from, int to) => new { sheetRef = sheet, roleRef = _Fixture.Role, participantRef = _Fixture.Participants[to], position = "Зам.", oldParticipantRef = _Fixture.Participants[from] };
			Assert.Contains("Недостаточно прав", Assert.Throws<InvalidOperationException>(() => _Fixture.Program.Call(Sheet, "DelegatedParticipant", Delegation(0, 1), _Fixture.Users[1])).Message);
			_Fixture.Program.Call(Sheet, "DelegatedParticipant", Delegation(0, 1), _Fixture.Users[0]);
			Mailed(1);
			Transition(SheetType, sheet, "Revoke");
		}

		/// <summary>
		/// The administrator delegates signer1's later step to signer0, which mails signer0. After
		/// signer0's first approval the next mail goes to signer0 again, and signer1 has no awaited
		/// step. Signer0's second approval signs the bill.
		/// </summary>
		[Fact]
		public void AnApprovalPassesOverADelegatedStepToItsDelegate()
		{
			var bill = WayBill();
			var sheet = Start(bill, (Approve, 0), (Approve, 1));
			_Fixture.Program.Call(Sheet, "DelegatedParticipant", new { sheetRef = sheet, roleRef = _Fixture.Role, participantRef = _Fixture.Participants[0], position = "Зам.", oldParticipantRef = _Fixture.Participants[1] }, _Fixture.Admin);
			Mailed(0);
			Act("Approve", sheet, 0);
			Mailed(0); // the delegate, not signer1 whose step is delegated
			Assert.Equal(0, (int)_Fixture.Program.Call(Sheet, "GetMyCount", null, _Fixture.Users[1]));
			Act("Approve", sheet, 0);
			Assert.Equal(20, State(WayBillType, bill)); // Signed
		}

		/// <summary>
		/// Only the administrator passes CheckDelegationPermissions. The resend mails signer0
		/// again. After delegating to signer1, signer0's approval is refused and signer1 finds
		/// himself on the awaited node; his approval signs the bill.
		/// </summary>
		[Fact]
		public void ADelegateGetsTheMailAndApprovesInsteadOfTheSigner()
		{
			Assert.True((bool)_Fixture.Program.Call(Sheet, "CheckDelegationPermissions", null, _Fixture.Admin));
			Assert.False((bool)_Fixture.Program.Call(Sheet, "CheckDelegationPermissions", null, _Fixture.Users[0]));
			var bill = WayBill();
			var sheet = Start(bill, (Approve, 0));
			_Fixture.Program.Call(Sheet, "ResendLetterToParticipant", new { sheetRef = sheet, participantRef = _Fixture.Participants[0] }, _Fixture.Admin);
			Mailed(0);
			_Fixture.Program.Call(Sheet, "DelegatedParticipant", new { sheetRef = sheet, roleRef = _Fixture.Role, participantRef = _Fixture.Participants[1], position = "Зам.", oldParticipantRef = _Fixture.Participants[0] }, _Fixture.Admin);
			Mailed(1);
			Assert.Throws<InvalidOperationException>(() => Act("Approve", sheet, 0));
			Assert.Equal(_Fixture.Participants[1], (string)_Fixture.Program.Call(Sheet, "GetParticipantNode", new { sheetRef = sheet }, _Fixture.Users[1])["ParticipantRef"]);
			Act("Approve", sheet, 1);
			Assert.Equal(20, State(WayBillType, bill)); // Signed
		}

		/// <summary>
		/// The source sheet has no nodes and is never started; Create with sourceRef gives a copy
		/// whose write must get a DocNo different from the source's.
		/// </summary>
		[Fact]
		public void ACopiedSheetGetsANumberOfItsOwn()
		{
			var source = _Fixture.Write(SheetType, new { DocDate = DateTime.Today, DocumentTypeId = WayBillType, DocumentTypeCaption = "Накладная", TransitionName = "Sign", TransitionCaption = "Подписать", DocumentRef = WayBill() });
			var copy = _Fixture.Program.Call("Ragtime.RefObject", "Create", new { typeId = SheetType, sourceRef = (string)source["Ref"] }, _Fixture.Admin);
			var written = _Fixture.Write(SheetType, copy);
			Assert.NotEqual((string)source["DocNo"], (string)written["DocNo"]);
		}
	}
}
