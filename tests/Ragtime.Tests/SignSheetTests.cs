using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Sign sheets (issue 14) through the data service of a program of their own, mailing to a local SMTP sink.
	/// </summary>
	public class SignSheetTests
	{
		const string Sheet = "Ragtime.SignSheet.SignSheet";
		static readonly Guid SheetType = new Guid("fbdd5241-29dc-4c3c-a488-6b4e31b9752f");
		static readonly Guid ParticipantType = new Guid("93b92288-d54d-455b-825c-5858abd7cb17");
		static readonly Guid RoleType = new Guid("2d574b57-aa82-4ed5-94c0-36263294cd72");
		static readonly Guid WayBillType = new Guid("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0");
		static readonly string Database = "ragtime_sign_" + Environment.ProcessId;

		[Fact]
		public void TwoApprovalsSignTheWayBillAndARejectionReturnsIt()
		{
			using var smtp = new SmtpSink();
			ProgramFixture.NewDatabase(Database);
			using var program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database,
				"--ragtime:mail:Host=127.0.0.1", "--ragtime:mail:Port=" + smtp.Port);
			SecurityTests.WaitForDatabase(program);
			var admin = SecurityTests.Login(program, SecurityTests.Admin, "");
			JToken Write(Guid typeId, object data) => program.Call("Ragtime.RefObject", "Write", new { typeId, data }, admin);
			var adminRole = program.Call("Ragtime.Security.Role", "GetEditableRoles", null, admin).Single(r => (string)r["Name"] == SecurityTests.Admin)["Ref"];
			var nodes = program.Call("Ragtime.Security.PermissionObjectTree", "GetValues", new { ownerRef = adminRole }, admin)["Nodes"]
				.Where(n => n["PermissionObject"]?.Type == JTokenType.String).ToArray();
			foreach (var action in nodes.SelectMany(n => n["Actions"]))
				action["Enabled"] = true;
			program.Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = adminRole, values = nodes }, admin);

			program.Call("Ragtime.SignSheet.SignGathering", "Save", new { gathering = new { Code = "Sign", Name = "Подписание", AcceptTransitionName = "Sign", RejectTransitionName = "PriceCheckedToDraft" } }, admin);
			var role = (string)Write(RoleType, new { Name = "Директор" })["Ref"];
			var users = new string[2];
			var participants = new string[2];
			for (var i = 0; i < 2; i++)
			{
				var user = (string)Write(new Guid(SecurityTests.UserType), new { Name = "signer" + i, Active = true, Email = $"signer{i}@localhost" })["Ref"];
				program.Call("Ragtime.Security.User", "SetPasswordFromUI", new { userRef = user, value = "pw" }, admin);
				users[i] = SecurityTests.Login(program, "signer" + i, "pw");
				participants[i] = (string)Write(ParticipantType, new { Name = "Signer", LastName = "N" + i, RoleRef = role, UserRef = user })["Ref"];
			}

			// A way bill in PriceChecked and a started sheet for its Sign transition, both signers approving in turn.
			string WayBill()
			{
				var bill = (string)Write(WayBillType, new { })["Ref"];
				foreach (var name in new[] { "CheckMat", "CheckPrice" })
					program.Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = WayBillType, @ref = bill, name }, admin);
				return bill;
			}
			string Start(string bill)
			{
				var sheet = (string)Write(SheetType, new
				{
					DocDate = DateTime.Today, DocumentTypeId = WayBillType, DocumentTypeCaption = "Накладная", TransitionName = "Sign", TransitionCaption = "Подписать", DocumentRef = bill, DateApprovalPlan = DateTime.Today.AddDays(3),
					Nodes = participants.Select(p => new { Action = 2, RoleRef = role, ParticipantRef = p }).ToArray()
				})["Ref"];
				program.Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = SheetType, @ref = sheet, name = "Start" }, admin);
				Assert.Matches("(?m)^To:.*signer0@localhost", smtp.Next());
				return sheet;
			}
			int State(Guid typeId, string @ref) => (int)program.Call("Ragtime.RefObject", "Get", new { typeId, @ref }, admin)["_State"];

			var bill1 = WayBill();
			var sheet1 = Start(bill1);
			Assert.Equal(1, (int)program.Call(Sheet, "GetMyCount", null, users[0]));
			program.Call(Sheet, "Approve", new { sheetRef = sheet1, notes = "да" }, users[0]);
			Assert.Matches("(?m)^To:.*signer1@localhost", smtp.Next());
			Assert.Throws<InvalidOperationException>(() => program.Call(Sheet, "Approve", new { sheetRef = sheet1, notes = "ещё раз" }, users[0]));
			program.Call(Sheet, "Approve", new { sheetRef = sheet1, notes = "да" }, users[1]);
			Assert.Equal(20, State(WayBillType, bill1)); // Signed

			var bill2 = WayBill();
			var sheet2 = Start(bill2);
			program.Call(Sheet, "Reject", new { sheetRef = sheet2, notes = "нет" }, users[0]);
			Assert.Equal(0, State(WayBillType, bill2)); // Draft
			Assert.Equal(0, (int)program.Call(Sheet, "GetMyCount", null, users[0]));
			program.Dispose();
			ProgramFixture.NewDatabase(Database, drop: true);
		}
	}
}
