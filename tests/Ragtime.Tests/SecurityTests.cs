/*
 * Checks login, token authentication, password changes and permission guards by calling the
 * running program's services. The tokens belong to the administrator or to users made on the fly.
 * The constructor waits for the database job, because users and permissions live in the database.
 * Test users and roles get names with a fresh Guid so they do not collide across tests or runs.
 * Each one is made by the administrator, given a password, then logged in to get its own token.
 * WaitForDatabase, Login, NewUser, Refused and LoginWithReferenceBooks are public statics that the
 * other test classes use as well.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Log in, tokens, passwords and guards through the data service of the running program.
	/// </summary>
	[Collection("program")]
	public class SecurityTests
	{
		/// <summary>
		/// Login name of the built-in administrator, whose password in the shared test database is
		/// empty.
		/// </summary>
		public const string Admin = "Администратор";
		/// <summary>
		/// Type id of the user book, public for other classes that write users.
		/// </summary>
		public const string UserType = "59326d0b-1eb1-4c24-944c-cd24c2206de4";
		const string RoleType = "2867dba4-923e-4538-a571-952676418c96";
		const string OkeiType = "3b879463-f03c-4940-a229-adfb0dfc3b97";
		/// <summary>
		/// Action ids passed to the permission tree when granting or denying.
		/// </summary>
		const string ViewAction = "a4d23d1f-7d1a-43c2-8802-82bf7df1b6b0";
		const string CreateAction = "df146c3e-ca7d-4e5c-94b0-11b0437d18e8";

		readonly TestProgram _Program;
		/// <summary>
		/// Every test here starts only after the database job has completed.
		/// </summary>
		public SecurityTests(ProgramFixture fixture) => _Program = WaitForDatabase(fixture.Program);

		/// <summary>The program answers while its database job still runs: wait until the job is done.</summary>
		public static TestProgram WaitForDatabase(TestProgram program)
		{
			// Polls every 200 ms. The null-conditional operators treat a missing answer or field
			// as not done, and 600 tries give up after about two minutes.
			for (var i = 0; program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = "Ragtime.Data.DbService" })?["Completed"]?.Value<bool>() != true; i++)
			{
				Assert.True(i < 600, "the database job did not end");
				System.Threading.Thread.Sleep(200);
			}
			return program;
		}

		/// <summary>
		/// Logs the administrator in (waiting out the database job) and gives the administrators'
		/// role every action on all reference books, as an administrator would in the permissions tree.
		/// </summary>
		public static string LoginWithReferenceBooks(TestProgram program)
		{
			// The login waits for the database. The token then reads the editable roles, and
			// Single throws unless exactly one of them has the administrators' role name.
			var user = Login(WaitForDatabase(program), Admin, "");
			var role = program.Call("Ragtime.Security.Role", "GetEditableRoles", null, user).Single(r => (string)r["Name"] == "Администратор");
			var tree = program.Call("Ragtime.Security.PermissionObjectTree", "GetValues", new { ownerRef = role["Ref"] }, user);
			// The node for all reference books is taken from the role's own tree. Every action on
			// it is switched on, and the edited node is sent back to SetValues as the only value.
			var node = tree["Nodes"].Single(n => (string)n["PermissionObject"] == "RefObjectGuard/all");
			foreach (var action in node["Actions"])
				action["Enabled"] = true;
			program.Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = role["Ref"], values = new[] { node } }, user);
			return user;
		}

		/// <summary>
		/// Returns the token as a string. A refused login throws InvalidOperationException carrying
		/// the server's message, which Refused relies on.
		/// </summary>
		public static string Login(TestProgram program, string name, string password) =>
			(string)program.Call("Ragtime.Security.User", "Login", new { loginName = name, password });

		/// <summary>
		/// Asserts that the call throws InvalidOperationException and returns the message for
		/// comparison.
		/// </summary>
		public static string Refused(Action call) => Assert.Throws<InvalidOperationException>(call).Message;

		/// <summary>
		/// Posts an empty batch of calls. The answer's authenticated flag tells whether the token
		/// is known: null and garbage tokens give false.
		/// </summary>
		bool Authenticated(string token) => (bool)_Program.Post(new { user = token, calls = new object[0] })["authenticated"];

		JToken Write(string typeId, object data, string token) => _Program.Call("Ragtime.RefObject", "Write", new { typeId, data }, token);

		/// <summary>A new active user with the given password (set by the admin) and roles.</summary>
		public static string NewUser(TestProgram program, string admin, string name, string password, params string[] roleRefs)
		{
			// Writes an active user with the roles given, then sets its password with the admin's
			// token. Returns the user's Ref, not a token.
			var user = (string)program.Call("Ragtime.RefObject", "Write", new { typeId = UserType, data = new { Name = name, Active = true, RoleRefs = roleRefs } }, admin)["Ref"];
			program.Call("Ragtime.Security.User", "SetPasswordFromUI", new { userRef = user, value = password }, admin);
			return user;
		}

		/// <summary>
		/// Sends one permission object with one enabled action for the owner, which may be a role
		/// or a user.
		/// </summary>
		void Grant(string admin, string ownerRef, string permissionObject, string action) =>
			_Program.Call("Ragtime.Security.PermissionObjectTree", "SetValues",
				new { ownerRef, values = new[] { new { PermissionObject = permissionObject, Actions = new[] { new { Id = action, Enabled = true } } } } }, admin);

		[Fact]
		public void AdminLogsInAndItsTokenAuthenticatesCalls()
		{
			var token = Login(_Program, Admin, "");
			Assert.False(string.IsNullOrEmpty(token));

			Assert.True(Authenticated(token));
			Assert.Equal(Admin, (string)_Program.Call("Ragtime.Security.User", "GetCurrent", null, token)["Name"]);
			Assert.False(Authenticated(null));
			Assert.False(Authenticated("not a token"));
			// Without a token, GetCurrent answers with a null name instead of throwing.
			Assert.Null((string)_Program.Call("Ragtime.Security.User", "GetCurrent")["Name"]);
		}

		[Fact]
		public void WrongPasswordUnknownOrInactiveUserIsRefused()
		{
			// A wrong password, an unknown name and an inactive user all get this one message.
			const string refused = "Неверное имя пользователя или пароль";
			Assert.Equal(refused, Refused(() => Login(_Program, Admin, "wrong")));
			Assert.Equal(refused, Refused(() => Login(_Program, "nobody-" + Guid.NewGuid(), "")));

			var admin = Login(_Program, Admin, "");
			var name = "gone-" + Guid.NewGuid().ToString("N");
			// The inactive user gets a valid password, so only its Active flag can make the login
			// fail.
			var user = (string)Write(UserType, new { Name = name, Active = false }, admin)["Ref"];
			_Program.Call("Ragtime.Security.User", "SetPasswordFromUI", new { userRef = user, value = "pw" }, admin);
			Assert.Equal(refused, Refused(() => Login(_Program, name, "pw")));
		}

		[Fact]
		public void AdminOfANewDatabaseGetsThePasswordOfTheSetting()
		{
			// A database named after the process id keeps parallel runs apart. The finally block
			// drops it even when the test fails.
			var database = "ragtime_admin_" + Environment.ProcessId;
			ProgramFixture.NewDatabase(database);
			try
			{
				// A second program starts on its own database and host id, with the admin password
				// passed as a setting. WaitForDatabase lets its database job finish before the
				// login.
				using (var program = new TestProgram("--ragtime:data:Db:Main:Database=" + database, "--ragtime:host:Id=" + database, "--ragtime:security:AdminPassword=tide"))
				{
					Assert.False(string.IsNullOrEmpty(Login(WaitForDatabase(program), Admin, "tide")));
					// The empty password of the shared database does not work here.
					Assert.Equal("Неверное имя пользователя или пароль", Refused(() => Login(program, Admin, "")));
				}
			}
			finally
			{
				ProgramFixture.NewDatabase(database, drop: true);
			}
		}

		[Fact]
		public void ChangedPasswordWorksAtNextLoginAndOnlyTheOwnerOrSecurityMayChangeIt()
		{
			var admin = Login(_Program, Admin, "");
			var name = "ivan-" + Guid.NewGuid().ToString("N");
			NewUser(_Program, admin, name, "first");
			var ivan = Login(_Program, name, "first");

			const string service = "Ragtime.Security.User";
			// Each refusal is checked before the real change: a wrong old password, new passwords
			// that differ, and no token at all.
			Assert.Equal("Старый пароль неверен", Refused(() => _Program.Call(service, "ChangePassword", new { old = "bad", new1 = "second", new2 = "second" }, ivan)));
			Assert.Equal("Новые пароли не совпадают", Refused(() => _Program.Call(service, "ChangePassword", new { old = "first", new1 = "second", new2 = "other" }, ivan)));
			Assert.Equal("Вы не вошли в систему", Refused(() => _Program.Call(service, "ChangePassword", new { old = "first", new1 = "second", new2 = "second" })));
			_Program.Call(service, "ChangePassword", new { old = "first", new1 = "second", new2 = "second" }, ivan);

			// After the change, the old password is refused and the new one yields a token that
			// authenticates.
			Refused(() => Login(_Program, name, "first"));
			Assert.True(Authenticated(Login(_Program, name, "second")));

			// Another user's password needs the Security update permission, which ivan lacks.
			var adminRef = (string)_Program.Call(service, "GetCurrent", null, admin)["Ref"];
			// Changing someone else's password is refused outright.
			Assert.StartsWith("Недостаточно прав", Refused(() => _Program.Call(service, "SetPasswordFromUI", new { userRef = adminRef, value = "x" }, ivan)));
			// The admin's empty password still works, so ivan's attempt changed nothing.
			Assert.True(Authenticated(Login(_Program, Admin, "")));
		}

		[Fact]
		public void NewBooksCommandIsListedAndPermittedOnlyToWhoMayViewTheBook()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			var user = NewUser(_Program, admin, "olga-" + suffix, "pw");
			var olga = Login(_Program, "olga-" + suffix, "pw");
			// A book may be viewed unless denied.
			Assert.Contains("Ragtime.Doc.Dynamic.Book." + NewBook(admin, "old" + suffix.Substring(0, 8)), Permitted(olga));

			// A book's command id is "Ragtime.Doc.Dynamic.Book." followed by the Id of the book
			// record.
			var book = NewBook(admin, "new" + suffix.Substring(0, 8));
			// Denies view on this one book for olga's user record directly, with Disabled instead
			// of Enabled.
			_Program.Call("Ragtime.Security.PermissionObjectTree", "SetValues",
				new { ownerRef = user, values = new[] { new { PermissionObject = "Ragtime.Doc.Security/" + book, Actions = new[] { new { Id = ViewAction, Disabled = true } } } } }, admin);
			var command = "Ragtime.Doc.Dynamic.Book." + book;
			// The command exists in GetAll, but GetPermitted drops it for olga only.
			Assert.Contains(_Program.Call("Ragtime.AppCommand", "GetAll", null, admin), c => (string)c["id"] == command);
			Assert.Contains(command, Permitted(admin));
			Assert.DoesNotContain(command, Permitted(olga));
		}

		[Fact]
		public void DenyingABookTakesItsCommandFromWhoListedItBefore()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			// The first book is never denied, so it must stay permitted and show that the deny
			// removes just one book.
			var first = "Ragtime.Doc.Dynamic.Book." + NewBook(admin, "a" + suffix.Substring(0, 8));
			var second = NewBook(admin, "b" + suffix.Substring(0, 8));
			var user = NewUser(_Program, admin, "gleb-" + suffix, "pw");
			var gleb = Login(_Program, "gleb-" + suffix, "pw");
			// gleb lists his commands before the deny, so the next call shows the deny reaching a
			// user who has already listed them.
			Assert.Contains("Ragtime.Doc.Dynamic.Book." + second, Permitted(gleb));

			_Program.Call("Ragtime.Security.PermissionObjectTree", "SetValues",
				new { ownerRef = user, values = new[] { new { PermissionObject = "Ragtime.Doc.Security/" + second, Actions = new[] { new { Id = ViewAction, Disabled = true } } } } }, admin);
			var permitted = Permitted(gleb);
			Assert.Contains(first, permitted);
			Assert.DoesNotContain("Ragtime.Doc.Dynamic.Book." + second, permitted);
		}

		/// <summary>
		/// Called with an empty ownerRef and the caller's token. The result is the list of
		/// permitted command ids.
		/// </summary>
		string[] Permitted(string token) => _Program.Call("Ragtime.AppCommand", "GetPermitted", new { ownerRef = Guid.Empty }, token).Select(c => (string)c).ToArray();
		/// <summary>
		/// Writes a record of the book type. The server echoes its Id, which becomes part of the
		/// command id.
		/// </summary>
		string NewBook(string admin, string id) => (string)Write("e08617fd-9902-40bb-a609-dc2e9655797e", new { Id = id, Description = id }, admin)["Id"];

		[Fact]
		public void EffectivePermissionsReportListsTheRoleGrantedAndItsUser()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			var role = (string)Write(RoleType, new { Name = "Учетчик " + suffix }, admin)["Ref"];
			NewUser(_Program, admin, "anna-" + suffix, "pw", role);
			// View is granted to the role only, so anna holds it through her role.
			Grant(admin, role, "RefObjectGuard/ref_cmn_OKEI", ViewAction);

			var parameters = new { ObjectName = "RefObjectGuard/ref_cmn_OKEI", ObjectCaption = "Единицы измерения", ActionId = ViewAction, ActionCaption = "Просмотреть" };
			// Starting the report returns an instance id. Its parameters name the permission
			// object and the action together with their captions.
			var instanceId = (string)_Program.Call("Ragtime.Reports.FastReport.cd7b8a42-44e7-4549-9099-a383b7b545e8", "Start",
				new { args = new { instanceId = Guid.Empty, parameters } }, admin);
			// Rows: permitted, is a user, name, roles.
			var texts = WayBillTests.Texts(WayBillTests.ReportHtml(_Program.Call, instanceId, admin)).ToList();
			Assert.Contains("Единицы измерения: Просмотреть", texts);
			// LastIndexOf is used because the role's name also appears in anna's row. The test
			// expects the last occurrence to be the role's own row, with the cells permitted True
			// and is-a-user False before it.
			Assert.Equal(new[] { "True", "False", "Учетчик " + suffix }, texts.Skip(texts.LastIndexOf("Учетчик " + suffix) - 2).Take(3));
			// anna's row: permitted True, is-a-user True, her name, then her role.
			Assert.Equal(new[] { "True", "True", "anna-" + suffix, "Учетчик " + suffix }, texts.Skip(texts.IndexOf("anna-" + suffix) - 2).Take(4));
		}

		[Fact]
		public void EditableRolesAreThoseTheUserMayUpdate()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			var role = (string)Write(RoleType, new { Name = "Редактор " + suffix }, admin)["Ref"];
			var user = NewUser(_Program, admin, "oleg-" + suffix, "pw");
			var oleg = Login(_Program, "oleg-" + suffix, "pw");
			// oleg has no roles and no grants, so no role is editable for him.
			Assert.Empty(_Program.Call("Ragtime.Security.Role", "GetEditableRoles", null, oleg));
			// The update permission on security management makes every role editable.
			Grant(admin, user, "Security/", "8b171389-013f-4440-920a-7cf431901cc8");
			// With the update action on Security/, every role becomes editable, including the one
			// just made.
			Assert.Contains(_Program.Call("Ragtime.Security.Role", "GetEditableRoles", null, oleg), r => (string)r["Ref"] == role);
		}

		[Fact]
		public void ReferenceBookRecordNeedsTheViewPermission()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			var role = (string)Write(RoleType, new { Name = "Кладовщик " + suffix }, admin)["Ref"];
			var user = NewUser(_Program, admin, "petr-" + suffix, "pw", role);
			// The user may create units of measure but his role may not view them.
			Grant(admin, user, "RefObjectGuard/ref_cmn_OKEI", CreateAction);
			var petr = Login(_Program, "petr-" + suffix, "pw");
			var name = "u" + suffix.Substring(0, 6);
			// Creating the unit works with the create grant alone.
			var okei = (string)Write(OkeiType, new { Code = "999", Name = name }, petr)["Ref"];

			var get = new { typeId = OkeiType, @ref = okei };
			// Reading it back is refused, because neither the user nor the role has view.
			Assert.Equal("Недостаточно прав, чтобы выполнить действие 'Просмотреть'", Refused(() => _Program.Call("Ragtime.RefObject", "Get", get, petr)));

			// Granting view to the role is enough for petr.
			Grant(admin, role, "RefObjectGuard/ref_cmn_OKEI", ViewAction);
			Assert.Equal(name, (string)_Program.Call("Ragtime.RefObject", "Get", get, petr)["Name"]);
			var tree = _Program.Call("Ragtime.Security.PermissionObjectTree", "GetValues", new { ownerRef = role }, admin);
			// The role's tree is marked IsRole and shows view enabled on the unit book.
			Assert.True((bool)tree["IsRole"]);
			Assert.Contains((JArray)tree["Nodes"], n => (string)n["PermissionObject"] == "RefObjectGuard/ref_cmn_OKEI"
				&& (bool?)n["Actions"].First(a => (string)a["Id"] == ViewAction)["Enabled"] == true);
		}

		[Fact]
		public void UserMovedIntoAFolderIsCountedUnderIt()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			// A folder that may have children. With no users under it, GetTreeSize counts just the
			// folder, hence 1.
			var folder = (string)Write(UserType, new { Name = "folder-" + suffix, IsFolder = true, CanHaveChildren = true }, admin)["Ref"];
			// The written user comes back as a JObject. It is edited and written again whole, so
			// the second write carries everything the first one returned.
			var user = (JObject)Write(UserType, new { Name = "moved-" + suffix, Active = false }, admin);
			int Size() => (int)_Program.Call("Ragtime.Hierarchy.Service", "GetTreeSize", new { typeId = UserType, roots = new[] { folder } }, admin);
			Assert.Equal(1, Size());

			// the cached tree follows the move at once
			user["ParentRef"] = folder;
			Write(UserType, user, admin);
			// The count is 2 right after the write, with no wait.
			Assert.Equal(2, Size());
		}

		[Fact]
		public void ExportNeedsTheViewPermission()
		{
			// The admin needs the reference-book rights to write the two units.
			var admin = LoginWithReferenceBooks(_Program);
			var suffix = Guid.NewGuid().ToString("N");
			var first = Write(OkeiType, new { Code = "997", Name = "a" + suffix.Substring(0, 6) }, admin)["Ref"];
			var second = Write(OkeiType, new { Code = "998", Name = "b" + suffix.Substring(0, 6) }, admin)["Ref"];
			NewUser(_Program, admin, "vera-" + suffix, "pw");
			var vera = Login(_Program, "vera-" + suffix, "pw");

			// vera has no roles, and export is refused with the same message for one record and
			// for two.
			foreach (var refs in new[] { new[] { first }, new[] { first, second } })
				Assert.Equal("Недостаточно прав, чтобы выполнить действие 'Просмотреть'",
					Refused(() => _Program.Call("Ragtime.RefObject", "Export", new { typeId = OkeiType, refs }, vera)));
		}

		[Fact]
		public void StateModelExtensionRemovalNeedsTheUpdatePermission()
		{
			var admin = Login(_Program, Admin, "");
			var suffix = Guid.NewGuid().ToString("N");
			NewUser(_Program, admin, "gleb-" + suffix, "pw");
			var gleb = Login(_Program, "gleb-" + suffix, "pw");
			// A user without any grants is refused.
			Assert.StartsWith("Недостаточно прав", Refused(() => _Program.Call("Ragtime.StateModel.Extension", "Remove", new { typeId = OkeiType, state = 1 }, gleb)));
		}
	}
}
