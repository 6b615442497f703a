/*
 * Checks where settings are stored and read: a start-screen value kept per user or for everyone,
 * the start screen chosen by user, then role, then application, and two data services called
 * without a token. Each settings test builds its own roles and users through the administrator, so
 * the constructor waits for the database job. Values go through the config storage for one config
 * type, with the scope sent as a number.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Stored settings, the start screen, the Test dashboard and the what's-new data port, as a
	/// client calls them through the data service.
	/// </summary>
	[Collection("program")]
	public class SettingsTests
	{
		const string StartScreenConfig = "b5dd17af-e94c-4373-b71a-ec03d27de411";
		const string RoleType = "2867dba4-923e-4538-a571-952676418c96";
		const string ViewAction = "a4d23d1f-7d1a-43c2-8802-82bf7df1b6b0";
		const string UpdateAction = "8b171389-013f-4440-920a-7cf431901cc8";
		// Ragtime.Config.Scope; enums travel as numbers.
		const int Global = 0, User = 1;

		readonly TestProgram _Program;
		public SettingsTests(ProgramFixture fixture)
		{
			_Program = fixture.Program;
			// The settings and the users are in the database: the admin logs in once the database job is done.
			SecurityTests.WaitForDatabase(_Program);
		}

		/// <summary>
		/// Logs the administrator in with the empty password each time it is called.
		/// </summary>
		string Admin() => SecurityTests.Login(_Program, SecurityTests.Admin, "");

		/// <summary>A role with the given start screen, allowed to view and change the start screen settings.</summary>
		Guid NewRole(string admin, string startScreen)
		{
			// Each role gets a unique name. startScreen is null for a role without one of its own.
			var name = "role-" + Guid.NewGuid().ToString("N");
			var role = _Program.Call("Ragtime.RefObject", "Write", new { typeId = RoleType, data = new { Name = name, FullName = name, StartScreen = startScreen } }, admin);
			var roleRef = (Guid)role["Ref"];
			var actions = new[] { new { Id = ViewAction, Enabled = true }, new { Id = UpdateAction, Enabled = true } };
			// Grants view and update on the start-screen config. The first test shows a user
			// without this grant is refused a global write.
			_Program.Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = roleRef, values = new[] { new { PermissionObject = "Ragtime.Config/Ragtime.StartScreen.Config", Actions = actions } } }, admin);
			return roleRef;
		}

		/// <summary>A new user with the roles given; returns its token.</summary>
		string NewUser(string admin, params Guid[] roles)
		{
			// Returns a token, not the user's Ref. With no roles passed, the user gets no config
			// rights.
			var name = "user-" + Guid.NewGuid().ToString("N");
			var user = _Program.Call("Ragtime.RefObject", "Write", new { typeId = SecurityTests.UserType, data = new { Name = name, FullName = name, Active = true, RoleRefs = roles } }, admin);
			_Program.Call("Ragtime.Security.User", "SetPasswordFromUI", new { userRef = (Guid)user["Ref"], value = "secret" }, admin);
			return SecurityTests.Login(_Program, name, "secret");
		}

		void Write(string user, int scope, string url)
			=> _Program.Call("Ragtime.Config.Storage", "Write", new { typeId = StartScreenConfig, scope, value = new JObject { ["Data"] = url }.ToString() }, user);

		/// <summary>
		/// Reads with user scope. When the user has stored nothing, the global value comes back.
		/// </summary>
		string Read(string user) => (string)_Program.Call("Ragtime.Config.Storage", "Get", new { typeId = StartScreenConfig, scope = User }, user)["Data"];

		/// <summary>
		/// Passes force as true. The answer is the start-screen url as a string.
		/// </summary>
		string StartScreen(string user) => (string)_Program.Call("Ragtime.StartScreen", "GetViewData", new { force = true }, user);

		[Fact]
		public void UserSettingIsReadBackOnlyForThatUserAndGlobalForAll()
		{
			var admin = Admin();
			var role = NewRole(admin, null);
			var first = NewUser(admin, role);
			var second = NewUser(admin, role);

			// Takes the global value as it stands, whatever earlier tests left, to compare with
			// after first writes its own.
			var global = Read(second);
			Write(first, User, "/first");
			Assert.Equal("/first", Read(first));
			Assert.Equal(global, Read(second));

			Write(second, Global, "/everyone");
			Assert.Equal("/everyone", Read(second));
			Assert.Equal("/first", Read(first));
			// A brand-new user with no roles reads the global value.
			Assert.Equal("/everyone", Read(NewUser(admin)));

			// Without the role's permission the global setting may not be changed.
			Assert.Throws<InvalidOperationException>(() => Write(NewUser(admin), Global, "/mine"));
			// The refused write left the global value as it was.
			Assert.Equal("/everyone", Read(second));
		}

		[Fact]
		public void StartScreenFollowsTheUserOverTheRoleOverTheApplication()
		{
			var admin = Admin();
			var role = NewRole(admin, "/role");
			var withOwn = NewUser(admin, role);
			var withRole = NewUser(admin, role);
			var withNone = NewUser(admin);

			Write(withRole, Global, "/application");
			Write(withOwn, User, "/own");

			// The user's own value wins. Otherwise the role's start screen applies, and otherwise
			// the global value.
			Assert.Equal("/own", StartScreen(withOwn));
			Assert.Equal("/role", StartScreen(withRole));
			Assert.Equal("/application", StartScreen(withNone));
		}

		[Fact]
		public void TestDashboardReturnsItsData()
		{
			// Called without a token. With P1 = 1, the dashboard returns four rows whose Summa
			// adds up to 50000.
			var rows = (JArray)_Program.Call("Ragtime.Analysis.CrossFilterDashboard.a71b3f2b-63cd-4cdb-b4b2-beb8082eee8b", "GetData", new { parameters = new { P1 = 1 } });

			Assert.Equal(new[] { "Стол", "Стул", "Шкаф", "Комод" }, rows.Select(a => (string)a["Name"]));
			Assert.Equal(50000, rows.Sum(a => (double)a["Summa"]));
		}

		[Fact]
		public void DataPortInstanceHoldsItsRowsUntilClosed()
		{
			const string service = "Ragtime.WhatsNew.WhatsNew", id = "_5f7c56a2e54fdc92b47a1232802ff8e9";
			// OpenInstance returns the id that the row count and the close call refer to, and the
			// three method names share the same suffix.
			var instance = (string)_Program.Call(service, "OpenInstance" + id, new { args = new { Parameters = new { } } });
			int Rows() => (int)_Program.Call(service, "GetRowCount" + id, new { args = new { instanceId = instance } });

			Assert.True(Rows() >= 1);
			_Program.Call(service, "CloseInstance" + id, new { id = instance });
			// After CloseInstance, the count for that id is 0 rather than an error.
			Assert.Equal(0, Rows());
		}

		[Fact]
		public void WhatsNewGetDataReturnsTheManifestsEntries()
		{
			// GetData answers with a blob id. The blob is fetched without a token and comes
			// gzip-compressed, so it is inflated and read as UTF-8.
			var blob = (string)_Program.Call("Ragtime.ExcelApplication.2fabc2e0b1c84e38bbd361a29197794b", "GetData",
				new { args = new { Parameters = new { }, Fields = new[] { "Date", "Title", "Tasks" }, ServiceFields = false, Current = new object[0] } });

			using (var http = new HttpClient())
			using (var gzip = new GZipStream(http.GetStreamAsync(_Program.Url + "/ragtime/blob?id=" + blob).Result, CompressionMode.Decompress))
			using (var text = new StreamReader(gzip, Encoding.UTF8))
			{
				var data = text.ReadToEnd();
				// The text should hold a column caption and an entry title.
				Assert.Contains("Заголовок", data);
				Assert.Contains("Первый выпуск", data);
			}
		}
	}
}
