/*
 * Tests way bills and their reports through a program with its own database and host id. The
 * constructor waits until an administrator login succeeds outside service mode, then resets the
 * shared static state whenever the program URL changes. Most tests share a lazily built 2031
 * scenario: a material bought 10 at 5.00 on 10 May and sold 4 at 7.00 on 20 May, both taken to
 * Executed. Tests that change movements build their own years, so their rows stay out of the 2031
 * reports. Every call goes through Call, which retries while the database is in service mode.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The application's way bills and reports through the running program.
	/// </summary>
	[Collection("program")]
	public class WayBillTests : IClassFixture<WayBillTests.WayBillProgram>
	{
		/// <summary>
		/// The program on its own database and Redis keys (host id) of this test run, so that the database
		/// service's jobs that other tests of the collection start don't hold its database in service mode,
		/// and test runs side by side don't drop or write each other's database.
		/// </summary>
		public sealed class WayBillProgram : IDisposable
		{
			/// <summary>
			/// Process id in the name, so side-by-side runs neither drop nor write each other's
			/// database.
			/// </summary>
			public static readonly string Database = "ragtime_wbtest_" + Environment.ProcessId;
			public readonly TestProgram Program;

			public WayBillProgram()
			{
				ProgramFixture.NewDatabase(Database);
				Program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database);
			}

			public void Dispose()
			{
				Program.Dispose();
				ProgramFixture.NewDatabase(Database, drop: true);
			}
		}

		/// <summary>
		/// The report service names end in ids used as they stand.
		/// </summary>
		const string WayBillTypeId = "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0";
		const string MatRestsService = "Ragtime.Reports.FastReport.0a4f623f-e73a-47c6-aa27-bdde2e75d67a";
		const string MatBalService = "Ragtime.Reports.FastReport.5eb64151-61f5-4f95-9689-34690c312df6";

		readonly TestProgram _Program;
		public WayBillTests(WayBillProgram fixture)
		{
			_Program = fixture.Program;
			// The static scenario, user and URL are shared by every test instance; a new fixture
			// program has another URL, so the state is rebuilt for it.
			lock (typeof(WayBillTests))
				if (_Scenario2031 == null || _ProgramUrl != _Program.Url)
				{
					// The database job of the start comes first: it creates the tables and the
					// administrator, holding the database in service mode meanwhile.
					for (var i = 0; ; i++)
					{
						// A raw Post, so the dbUnderMaintenance flag can be read. The loop ends
						// only when the flag is false and the login gave a result, after at most
						// 1200 tries of 100 ms.
						var answer = _Program.Post(new { user = (string)null, calls = new[] { new { service = "Ragtime.Security.User", method = "Login", @params = new { loginName = "Администратор", password = "" } } } });
						if ((bool?)answer["dbUnderMaintenance"] == false && answer["results"]?[0]?["result"] != null)
							break;
						Assert.True(i < 1200, "the database job did not end: " + answer);
						Thread.Sleep(100);
					}
					_ProgramUrl = _Program.Url;
					// The cached token belongs to the former program, so it is dropped.
					_User = null;
					// Built once, on the first test that reads Scenario2031.Value.
					_Scenario2031 = new Lazy<Scenario>(() => NewScenario(2031));
				}
		}
		static string _ProgramUrl;

		[Fact]
		public void StateModelResolvesEveryTransitionOfTheGeneratedCode()
		{
			var model = Call("Ragtime.RefObject", "GetStateModel", new { typeId = WayBillTypeId });

			// The numbers of the generated Docs.WayBillTransition enum, Unexecute included.
			var expected = new[] { "CheckMat", "CheckPrice", "Sign", "Execute", "Unexecute", "MatCheckedToDraft", "PriceCheckedToDraft",
				"SignedToDraft", "PriceCheckedToMatChecked", "SignedToMatChecked", "SignedToPriceChecked" };
			// Names and values are compared in order, so the members must be numbered 0 to 10 just
			// as listed.
			var members = model["TransitionEnum"]["Members"];
			Assert.Equal(expected, members.Select(a => (string)a["Name"]));
			Assert.Equal(Enumerable.Range(0, expected.Length), members.Select(a => (int)a["Value"]));

			var unexecute = model["Transitions"].Single(a => (string)a["Name"] == "Unexecute");
			// Unexecute leads from Executed back to Signed.
			Assert.Equal("Executed", (string)unexecute["From"]);
			Assert.Equal("Signed", (string)unexecute["To"]);
		}

		[Fact]
		public void BuyAndSaleAreNumberedPerYearAndSummed()
		{
			var s = Scenario2031.Value;
			// Numbers 000001 and 000002 of 2031 hold only because this scenario writes the first
			// bills of that year; the totals are 10 × 5.00 and 4 × 7.00.
			Assert.Equal("000001/2031", (string)s.Buy["DocNo"]);
			Assert.Equal("000002/2031", (string)s.Sale["DocNo"]);
			Assert.Equal(50.00m, (decimal)s.Buy["TotalSumma"]);
			Assert.Equal(28.00m, (decimal)s.Sale["TotalSumma"]);
			Assert.Equal(Executed, (int)Get(s.Buy)["_State"]);
			Assert.Equal(Executed, (int)Get(s.Sale)["_State"]);
		}

		[Fact]
		public void LineSummaIsRoundedAndTheTotalSumsTheRoundedLines()
		{
			var mat = NewMaterial();
			// 3 × 0.335 = 1.005 is rounded half to even to 1.00; 1 × 2.125 = 2.125 to 2.12.
			var bill = NewWayBill(0, "2033-01-10", Line(mat, 3, 0.335m), Line(mat, 1, 2.125m));
			Assert.Equal(new[] { 1.00m, 2.12m }, bill["MatLines"].Select(a => (decimal)a["Summa"]));
			// Summing the rounded lines gives 1.00 + 2.12 = 3.12, where the unrounded 1.005 +
			// 2.125 would give 3.13.
			Assert.Equal(3.12m, (decimal)bill["TotalSumma"]);
		}

		[Fact]
		public void MatRestsGivesStartInOutEndOfTheMonth()
		{
			var s = Scenario2031.Value;
			// After the first three texts of the row come start, in, out and end: 0, the buy of
			// 10, the sale of 4, and 6.
			Assert.Equal(new[] { "0.00000", "10.00000", "4.00000", "6.00000" }, Row(MatRestsService, "2031-05-01", "2031-05-31", s.MatCode).Skip(3));
		}

		[Fact]
		public void MatRestsOfTheNextMonthStartsFromTheTotals()
		{
			var s = Scenario2031.Value;
			// June starts from May's end of 6 and has no movements.
			Assert.Equal(new[] { "6.00000", "0.00000", "0.00000", "6.00000" }, Row(MatRestsService, "2031-06-01", "2031-06-30", s.MatCode).Skip(3));
		}

		[Fact]
		public void MatRestsInsideTheMonthWindsTheTotalsBack()
		{
			var s = Scenario2031.Value;
			// The buy of 10 is on 10 May, the sale of 4 on 20 May.
			Assert.Equal(new[] { "0.00000", "10.00000", "0.00000", "10.00000" }, Row(MatRestsService, "2031-05-01", "2031-05-15", s.MatCode).Skip(3));
			// From the 16th the start is the 10 bought, and the sale of 4 leaves 6.
			Assert.Equal(new[] { "10.00000", "0.00000", "4.00000", "6.00000" }, Row(MatRestsService, "2031-05-16", "2031-05-31", s.MatCode).Skip(3));
		}

		[Fact]
		public void MatBalGivesTheMaterialsRow()
		{
			var s = Scenario2031.Value;
			// Start quantity, money out for the buy, money in for the sale, end quantity.
			Assert.Equal(new[] { "0.00000", "50.00", "28.00", "6.00000" }, Row(MatBalService, "2031-05-01", "2031-05-31", s.MatCode).Skip(4));

			// The report must be prepared, which Html waits for, before Export. An xlsx file is a
			// ZIP package, whose bytes begin with "PK".
			var instance = Start(MatBalService, new { FromDate = "2031-05-01", ToDate = "2031-05-31" });
			Html(instance);
			var blob = (string)Call("Ragtime.Reports.FastReport", "Export", new { args = new { instanceId = instance, format = "xlsx" } }, s.User);
			Assert.StartsWith("PK", _Program.Get("/ragtime/blob?id=" + blob));
		}

		[Fact]
		public void PrintFormShowsTheWayBillAndPrintsToPdf()
		{
			var s = Scenario2031.Value;
			// The print form of the 2031 buy; its texts must show the number and the total of
			// 50.00, and its PDF must begin with "%PDF".
			var instance = Start(WayBillReportService, new { WayBillRef = (string)s.Buy["Ref"] });
			var texts = Texts(Html(instance));
			Assert.Contains(texts, a => a.StartsWith("Накладная № 000001/2031 от "));
			Assert.Contains("Итого: 50.00", texts);

			var blob = (string)Call("Ragtime.Reports.FastReport", "Print", new { args = new { instanceId = instance, mode = "pdf" } }, s.User);
			Assert.StartsWith("%PDF", _Program.Get("/ragtime/blob?id=" + blob));
		}

		[Fact]
		public void KillingAnExecutedWayBillIsRefused()
		{
			var s = Scenario2031.Value;
			// Kill answers rather than throws: success is empty and errorMessage must contain the
			// state name checked, while the bill stays not killed.
			var result = Call("Ragtime.RefObject", "Kill", new { typeId = WayBillTypeId, refs = new[] { (string)s.Buy["Ref"] } }, s.User);
			Assert.Empty(result["success"]);
			Assert.Contains("Черновик", (string)result["errorMessage"]);
			Assert.False((bool)Get(s.Buy)["Killed"]);
		}

		[Fact]
		public void ATransitionNotAllowedFromTheStateIsRefused()
		{
			var s = Scenario2031.Value;
			// CheckMat is refused from Executed, and the state is unchanged.
			var error = Assert.Throws<InvalidOperationException>(() => Transition(s.Buy, "CheckMat"));
			Assert.Contains("Нельзя выполнить переход", error.Message);
			Assert.Equal(Executed, (int)Get(s.Buy)["_State"]);
		}

		[Fact]
		public void UnexecuteRemovesTheSalesMovements()
		{
			// Its own year 2032. Unexecuting the sale returns it to Signed and removes its
			// movements, so May shows only the buy of 10.
			var s = NewScenario(2032);
			Assert.Equal(Signed, (int)Transition(s.Sale, "Unexecute")["_State"]);
			Assert.Equal(new[] { "0.00000", "10.00000", "0.00000", "10.00000" }, Row(MatRestsService, "2032-05-01", "2032-05-31", s.MatCode).Skip(3));
		}

		[Fact]
		public void RepostRewritesTheMovementsWithTheSameValues()
		{
			// Its own year 2034. The repost replaces the movements later, so the loop polls until
			// no old id is left, at most 100 times. The rows are then compared by item type,
			// quantity, sum and number.
			var s = NewScenario(2034);
			var before = Movements(s);
			Call("Ragtime.RefObject", "Repost", new { typeId = WayBillTypeId, refs = new[] { (string)s.Buy["Ref"], (string)s.Sale["Ref"] } }, s.User);
			JToken[] after = null;
			for (var i = 0; i < 100 && (after == null || after.Any(a => before.Any(b => (string)b["Id"] == (string)a["Id"]))); i++)
			{
				Thread.Sleep(100);
				after = Movements(s);
			}
			// New rows (new ids) with the same item types, quantities and sums.
			Assert.DoesNotContain(after, a => before.Any(b => (string)b["Id"] == (string)a["Id"]));
			string Key(JToken a) => $"{a["ItemType"]} {a["Quantity"]} {a["Summa"]} {a["DocNo"]}";
			Assert.Equal(before.Select(Key).OrderBy(a => a), after.Select(Key).OrderBy(a => a));
		}

		[Fact]
		public void NodeIdLookupGivesOnlyPermittedWayBills()
		{
			var s = Scenario2031.Value;
			// A new user who was granted nothing, named uniquely per run.
			var name = "nobody-" + Guid.NewGuid().ToString("N");
			SecurityTests.NewUser(_Program, User, name, "pw");
			var nobody = SecurityTests.Login(_Program, name, "pw");

			var lookup = new { nodeIds = new[] { (string)s.Buy["Ref"] } };
			// The lookup method's id is used as it stands; the permitted User gets the bill and
			// the new user gets none.
			Assert.Single(Call("Docs.WayBill", "GetByNodeId_0a5c7cc152c3400ab0e8aed6cabfcdb0", lookup, User));
			Assert.Empty(Call("Docs.WayBill", "GetByNodeId_0a5c7cc152c3400ab0e8aed6cabfcdb0", lookup, nobody));
		}

		[Fact]
		public void BatchTransitionReleasesTheLockOfAWayBillThatHasADraftEdition()
		{
			// Its own year 2035. The update must hit exactly one row.
			var bill = NewWayBill(0, "2035-02-10", Line(NewMaterial(), 1, 1.00m));
			// a draft of its next edition exists (no state of a way bill lets the service make one)
			using (var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={WayBillProgram.Database};Username=ragtime;Password=ragtime"))
			{
				db.Open();
				using var command = new Npgsql.NpgsqlCommand("update \"doc_WayBill\" set \"HasDraft\" = true where \"Ref\" = @ref", db);
				command.Parameters.AddWithValue("ref", Guid.Parse((string)bill["Ref"]));
				Assert.Equal(1, command.ExecuteNonQuery());
			}
			// the calls of one client (the batch job's lock is that client's)
			var client = Guid.NewGuid().ToString();
			// Every call posts the same appInstanceId, so the batch job, ObtainLock and
			// ReleaseLock are made by one client.
			JToken Client(string service, string method, object parameters) =>
				_Program.Post(new { user = User, appInstanceId = client, calls = new[] { new { service, method, @params = parameters } } })["results"][0]["result"];

			var jobId = Client("Ragtime.RefObject.BatchTransition", "Start", new { typeId = WayBillTypeId, refs = new[] { bill["Ref"] }, transition = "CheckMat" });
			// Polls the job until Completed, at most 600 tries of 100 ms.
			for (var i = 0; !(bool)Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId }, User)["Completed"]; i++)
			{
				Assert.True(i < 600, "the batch transition did not end");
				Thread.Sleep(100);
			}
			// skipped, as its draft edition is to be edited instead, and left unlocked
			Assert.Equal(0, (int)Get(bill)["_State"]);
			// State 0 shows the bill was not moved. A lock on its current Ver, with Status 0,
			// shows the job left it free, and it is then released.
			var @lock = Client("Ragtime.RefObject", "ObtainLock", new { typeId = WayBillTypeId, @ref = (string)bill["Ref"], ver = (string)Get(bill)["Ver"] });
			Assert.Equal(0, (int)@lock["Status"]);
			Client("Ragtime.RefObject", "ReleaseLock", new { id = (string)@lock["Id"] });
		}

		// --- a new user's way: the administrator grants himself the way bills and reference books,
		// then writes a unit, a material and two way bills, and takes them to Executed

		const int Signed = 20, Executed = 30;
		const string MatTypeId = "b183f792-a4e8-4b08-907b-267725d86457";
		const string OkeiTypeId = "3b879463-f03c-4940-a229-adfb0dfc3b97";
		const string WayBillReportService = "Ragtime.Reports.FastReport.bbef9ad8-376d-49c7-b5b5-4297d4488186";

		/// <summary>
		/// User is the token that wrote the scenario; MatCode is the code that starts its report
		/// rows.
		/// </summary>
		class Scenario
		{
			public string User, MatCode;
			public JToken Buy, Sale;
		}

		static Lazy<Scenario> _Scenario2031;
		Lazy<Scenario> Scenario2031 => _Scenario2031;
		static string _User;
		/// <summary>
		/// Counter that keeps material and unit codes apart within a run.
		/// </summary>
		static int _Codes;

		Scenario NewScenario(int year)
		{
			var mat = NewMaterial();
			// The buy is written first, so it takes the year's first number. Both bills go through
			// CheckMat, CheckPrice, Sign and Execute, the buy before the sale.
			var buy = NewWayBill(0, year + "-05-10", Line(mat, 10, 5.00m));
			var sale = NewWayBill(1, year + "-05-20", Line(mat, 4, 7.00m));
			foreach (var bill in new[] { buy, sale })
				foreach (var name in new[] { "CheckMat", "CheckPrice", "Sign", "Execute" })
					Transition(bill, name);
			return new Scenario { User = _User, MatCode = (string)mat["Code"], Buy = buy, Sale = sale };
		}

		string User
		{
			get
			{
				// Locked so parallel tests grant the permissions only once per program. The
				// admin's first role gets every action of the RefObjectGuard/all and
				// Docs_Doc_Guard/WayBill nodes enabled.
				lock (typeof(WayBillTests))
				{
					if (_User != null) return _User;
					var user = SecurityTests.Login(_Program, SecurityTests.Admin, "");
					var me = Call("Ragtime.Security.User", "GetCurrent", null, user);
					var role = (string)Call("Ragtime.RefObject", "Get", new { typeId = SecurityTests.UserType, @ref = (string)me["Ref"] }, user)["RoleRefs"][0];
					var nodes = Call("Ragtime.Security.PermissionObjectTree", "GetValues", new { ownerRef = role }, user)["Nodes"]
						.Where(a => (string)a["PermissionObject"] == "RefObjectGuard/all" || (string)a["PermissionObject"] == "Docs_Doc_Guard/WayBill").ToArray();
					foreach (var action in nodes.SelectMany(a => a["Actions"]))
						action["Enabled"] = true;
					Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef = role, values = nodes }, user);
					return _User = user;
				}
			}
		}

		JToken Write(string typeId, JToken data) => Call("Ragtime.RefObject", "Write", new { typeId, data }, User);
		JToken Create(string typeId) => Call("Ragtime.RefObject", "Create", new { typeId }, User);
		JToken Get(JToken bill) => Call("Ragtime.RefObject", "Get", new { typeId = WayBillTypeId, @ref = (string)bill["Ref"] }, User);
		JToken Transition(JToken bill, string name) => Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = WayBillTypeId, @ref = (string)bill["Ref"], name }, User);

		JToken NewMaterial()
		{
			// Counter plus 100 × (second + 1): the third material at second 41 gives 3 + 4200 =
			// 4203, so U4203 and M4203.
			var code = Interlocked.Increment(ref _Codes) + 100 * (DateTime.Now.Second + 1);
			// Create gives a new object, which is filled in and written.
			var okei = Create(OkeiTypeId);
			okei["Code"] = "U" + code;
			okei["Name"] = "шт";
			okei = Write(OkeiTypeId, okei);
			var mat = Create(MatTypeId);
			mat["Code"] = "M" + code;
			mat["Name"] = "Гвозди " + code;
			mat["OkeiRef"] = okei["Ref"];
			return Write(MatTypeId, mat);
		}

		static JObject Line(JToken mat, decimal quantity, decimal price) => new JObject { ["MatRef"] = mat["Ref"], ["Quantity"] = quantity, ["Price"] = price };

		JToken NewWayBill(int type, string date, params JObject[] lines)
		{
			var bill = Create(WayBillTypeId);
			bill["Type"] = type;
			bill["DocDate"] = date;
			bill["MatLines"] = new JArray(lines);
			return Write(WayBillTypeId, bill);
		}

		/// <summary>
		/// Queries the whole register and keeps only rows owned by the scenario's two bills.
		/// </summary>
		JToken[] Movements(Scenario s) => Call("Regs.MatBalanceReg", "Query", null, User)
			.Where(a => (string)a["OwnerRef"] == (string)s.Buy["Ref"] || (string)a["OwnerRef"] == (string)s.Sale["Ref"]).ToArray();

		/// <summary>The texts of the report's row that starts with the material's code.</summary>
		string[] Row(string service, string from, string to, string code)
		{
			// The row starts at the first text equal to the code and takes 7 texts, or 8 for the
			// materials balance report.
			var texts = Texts(Html(Start(service, new { FromDate = from, ToDate = to })));
			var i = Array.IndexOf(texts, code);
			Assert.True(i >= 0, "no row for " + code + " in: " + string.Join(" | ", texts));
			return texts.Skip(i).Take(service == MatBalService ? 8 : 7).ToArray();
		}

		/// <summary>
		/// Gives the HTML-decoded text of every div with no nested tags, in page order.
		/// </summary>
		internal static string[] Texts(string html) => System.Text.RegularExpressions.Regex.Matches(html, ">([^<>]*)</div>").Select(a => System.Net.WebUtility.HtmlDecode(a.Groups[1].Value)).ToArray();

		/// <summary>
		/// A data-service call, again while the database is in service mode (the database job, or a
		/// job of the database service that another test of the collection starts, holds it so).
		/// </summary>
		JToken Call(string service, string method, object parameters = null, string user = null)
		{
			// Only the service-mode message is retried, at most 1200 times at 100 ms; any other
			// error, or that message after the last try, reaches the test.
			for (var i = 0; ; i++)
			{
				try
				{
					return _Program.Call(service, method, parameters, user);
				}
				catch (InvalidOperationException e) when (e.Message.Contains("режиме обслуживания") && i < 1200)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>Starts a report and gives its instance id.</summary>
		string Start(string service, object parameters)
			=> (string)Call(service, "Start", new { args = new { instanceId = Guid.Empty, parameters } }, User);

		/// <summary>
		/// Passes this class's retrying Call, so a report read waits out service mode too.
		/// </summary>
		string Html(string instanceId) => ReportHtml(Call, instanceId, User);

		/// <summary>The report's page once prepared (the report runs in the background), through the call given.</summary>
		internal static string ReportHtml(Func<string, string, object, string, JToken> call, string instanceId, string user)
		{
			// An empty page or an error means not yet prepared. From the hundredth try an error is
			// no longer caught, and an empty page fails the assertion.
			for (var i = 0; ; i++)
			{
				// Get answers once the report's background job has prepared it.
				try
				{
					var html = (string)call("Ragtime.Reports.FastReport", "Get", new { args = new { instanceId, page = 0, paged = false, zoom = 1 } }, user)["html"];
					if (!string.IsNullOrEmpty(html))
						return html;
				}
				catch (InvalidOperationException) when (i < 100)
				{
				}
				Assert.True(i < 100, "the report was not prepared");
				Thread.Sleep(100);
			}
		}
	}
}
