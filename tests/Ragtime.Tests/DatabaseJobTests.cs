/*
 * Checks the database job that builds and upgrades the schema. It runs once on the shared
 * program's new database, and again on throwaway databases where copies of the program start with
 * edited unit manifests. RunPhase does the work of each phase: it copies the program folder, edits
 * the manifests, clears the host's saved state and runs the copy until the job ends. Query,
 * Execute and Connect reach PostgreSQL directly through Npgsql to inspect tables, columns and step
 * rows. DatabaseTests covers transaction scopes and data definition inside the test process, on
 * the data-service tests' database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LinqToDB;
using Newtonsoft.Json.Linq;
using Ragtime.Data;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The database job (Ragtime.DbService.DbInit.Job) as a new user meets it: on a new database, on a
	/// database left at an earlier step, with a failing step. Programs with other manifests run from a
	/// copy of the program folder, each on its own database and its own Redis key prefix (host id).
	/// </summary>
	[Collection("program")]
	public class DatabaseJobTests
	{
		/// <summary>
		/// The id under which the job manager reports the database job.
		/// </summary>
		const string JobId = "Ragtime.Data.DbService";
		readonly TestProgram _Program;
		public DatabaseJobTests(ProgramFixture fixture) => _Program = fixture.Program;

		[Fact]
		public void NewDatabaseGetsEveryUnitsTablesAndAdminAndSecondStartChangesNothing()
		{
			var info = WaitForJob(_Program);
			Assert.False((bool)info["Failed"], (string)info["Error"]);
			// Tables from several units must exist in the public schema.
			var tables = Query(ProgramFixture.Database, "select table_name from information_schema.tables where table_schema = 'public'");
			foreach (var table in new[] { "Ragtime_Security_User", "Ragtime_Enum_Record", "ref_cmn_Mat", "doc_WayBill", "MatBalanceReg",
				"Ragtime_BusinessAnalisys_Document", "Ragtime_Doc_Book", "Ragtime_Exchange_IS", "Ragtime_Mailing_MailerLog", "Ragtime_SignSheet_Sheet" })
				Assert.Contains(table, tables);
			// every known step is marked done, none run
			Assert.Equal(15, Query(ProgramFixture.Database, "select 1 from \"Ragtime_Data_DbUpgrade\" where \"Schema\" and \"Data\" and \"Cleanup\" and \"Order\" > 0").Count);
			Assert.DoesNotContain(info["Log"], a => ((string)a["Text"]).StartsWith("Переход"));
			var users = Query(ProgramFixture.Database, "select \"Presentation\" from \"Ragtime_Security_User\"");
			Assert.Contains("Администратор системы", users);

			// Snapshot is taken before a second program starts on the same database. After it
			// stops, the columns, step flags, user versions and enum count must be unchanged.
			var before = Snapshot(ProgramFixture.Database);
			using (var second = new TestProgram(ProgramFixture.Args))
			{
				Thread.Sleep(3000);
				var again = WaitForJob(second);
				// The second start reports the same first log entry Ref, so it shows the job info
				// of the first run and not that of a new run.
				Assert.Equal((string)info["Log"][0]["Ref"], (string)again["Log"][0]["Ref"]);
			}
			Assert.Equal(before, Snapshot(ProgramFixture.Database));
		}

		[Fact]
		public void UpgradeFromAnEarlierStepRunsTheLaterStepsInOrderAndTheQueuedJobs()
		{
			// The database and the host id both include the process id, so each test run gets its
			// own database and Redis prefix.
			string db = "ragtime_dbupgrade_" + Environment.ProcessId, host = db;
			ProgramFixture.NewDatabase(db);
			// the new database without the application's steps and tables, then its steps 1..4 by their own code
			RunPhase(db, host, WithoutApplication);
			// Keeps the first four Main steps and drops the BA steps for this start.
			var early = RunPhase(db, host, m => { Steps(m, "MyFirstApplication.Main", 4); m["Ragtime.BusinessAnalisys"].Remove("dbTransitions"); });
			Assert.Equal(new[] { "1", "2", "3", "4" }, Query(db, "select \"Order\" from \"Ragtime_Data_DbUpgrade\" where \"Order\" > 0 order by 1"));
			Assert.Contains(early["Log"], a => (string)a["Text"] == "Переход: Main_1_Gallanex(Schema)");
			// A waybill row added between the phases gives the later steps something to repost.
			Execute(db, "insert into \"doc_WayBill\"(\"Ref\", \"FamilyRef\", \"Presentation\") values ($1, $2, $3)", Guid.NewGuid(), Guid.NewGuid(), "Накладная 1");

			// all steps, listed out of order: the next start runs 5..9 and the BA steps in order
			var info = RunPhase(db, host, m => { foreach (var unit in new[] { "MyFirstApplication.Main", "Ragtime.BusinessAnalisys" }) m[unit]["dbTransitions"] = new JArray(((JArray)m[unit]["dbTransitions"]).Reverse()); });
			Assert.False((bool)info["Failed"], (string)info["Error"]);
			// A step number is the part after the first underscore of a log text; the entry for
			// Main_1_Gallanex(Schema) gives 1. Distinct merges the several entries one step
			// writes.
			var steps = info["Log"].Select(a => (string)a["Text"]).Where(a => a.StartsWith("Переход: "))
				.Select(a => int.Parse(a.Split('_')[1])).Distinct().ToArray();
			// Although the manifests list the steps in reverse, they run in ascending order,
			// Main's 5..9 before the BA steps.
			Assert.Equal(new[] { 5, 6, 7, 8, 9, 182, 183, 184, 185, 186, 187 }, steps);
			Assert.Equal(15, Query(db, "select 1 from \"Ragtime_Data_DbUpgrade\" where \"Schema\" and \"Data\" and \"Cleanup\" and \"Order\" > 0").Count);
			// Main_0009 queues the waybill's repost and the register's totals; the job runs them
			Assert.Contains(info["Log"], a => ((string)a["Text"]).StartsWith("Перепроведение: "));
			Assert.Contains(info["Log"], a => ((string)a["Text"]).StartsWith("Пересчет итогов: "));
			// The queue of jobs is empty once the database job has run them.
			Assert.Empty(Query(db, "select 1 from \"Ragtime_DbService_JobInfo\""));
		}

		[Fact]
		public void FailingStepIsRolledBackWithItsFlagAndRunsAgainNextStart()
		{
			string db = "ragtime_dbfail_" + Environment.ProcessId, host = db;
			ProgramFixture.NewDatabase(db);
			RunPhase(db, host, WithoutApplication);
			// step 3 names a class that is not there: its transaction is rolled back, step 4 does not run
			var failed = RunPhase(db, host, m => { Steps(m, "MyFirstApplication.Main", 4); m["MyFirstApplication.Main"]["dbTransitions"][2]["className"] = "Main_0003_Gallanex.Missing"; m["Ragtime.BusinessAnalisys"].Remove("dbTransitions"); });
			Assert.True((bool)failed["Failed"]);
			Assert.Contains("Main_0003_Gallanex.Missing", (string)failed["Error"]);
			// Steps 1 and 2 stay recorded, and the OkeiRef column is absent, so step 3's schema
			// change was rolled back.
			Assert.Equal(new[] { "1", "2" }, Query(db, "select \"Order\" from \"Ragtime_Data_DbUpgrade\" where \"Order\" > 0 order by 1"));
			Assert.DoesNotContain("OkeiRef", Query(db, "select column_name from information_schema.columns where table_name = 'ref_cmn_Mat'"));

			// The next start, with the real step 3, goes on from step 3 and adds the column.
			var info = RunPhase(db, host, m => { Steps(m, "MyFirstApplication.Main", 4); m["Ragtime.BusinessAnalisys"].Remove("dbTransitions"); });
			Assert.False((bool)info["Failed"], (string)info["Error"]);
			Assert.Equal(new[] { "1", "2", "3", "4" }, Query(db, "select \"Order\" from \"Ragtime_Data_DbUpgrade\" where \"Order\" > 0 order by 1"));
			Assert.Contains("OkeiRef", Query(db, "select column_name from information_schema.columns where table_name = 'ref_cmn_Mat'"));
		}

		[Fact]
		public void StartStaysBehindItsGuardAndJobsCanBeCancelled()
		{
			WaitForJob(_Program);
			// With the job finished, a direct Start call is refused with the guard's message.
			var e = Assert.Throws<InvalidOperationException>(() => _Program.Call("Ragtime.DbService.DbInit", "Start"));
			Assert.Contains("Запуск обслуживания базы данных", e.Message);

			// Cancel records the request in the job info, and its log line is the last one.
			_Program.Call("Ragtime.Jobs.Manager", "Cancel", new { jobId = "Ragtime.Tests.Cancelled" });
			var info = _Program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = "Ragtime.Tests.Cancelled", logStart = 0 });
			Assert.True((bool)info["CancellationRequested"]);
			Assert.Equal("Запрошена отмена работы", (string)info["Log"].Last()["Text"]);
		}

		[Fact]
		public void PeriodicalJobRunsOnItsSchedule()
		{
			// DataPort maintenance: every minute, first run 6..60 s after the scheduler starts
			for (var i = 0; ; i++)
			{
				// Polls once a second, up to 100 times, which covers the first run's delay of up
				// to 60 seconds.
				var info = _Program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = "Ragtime.DataPort.Maintenance", result = true });
				if ((bool)info["Completed"])
				{
					Assert.False((bool)info["Failed"], (string)info["Error"]);
					Assert.Equal("true", (string)info["Result"]);
					return;
				}
				Assert.True(i < 100, "the periodical job did not run");
				Thread.Sleep(1000);
			}
		}

		// ---

		static JToken WaitForJob(TestProgram program)
		{
			for (var i = 0; ; i++)
			{
				var info = program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = JobId, logStart = 0, result = true });
				if ((bool)info["Completed"])
					return info;
				// 300 polls of 500 ms; on timeout the message includes the program's output.
				Assert.True(i < 300, "the database job did not end: " + program.Output);
				Thread.Sleep(500);
			}
		}

		/// <summary>One start of a copy of the program whose unit manifests <paramref name="edit"/> changed; the job's info.</summary>
		static JToken RunPhase(string db, string host, Action<Dictionary<string, JObject>> edit)
		{
			// The folder is named after host and removed first, so leftovers from an earlier run
			// do not mix in.
			var folder = Path.Combine(Path.GetTempPath(), host);
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			TestProgram.CopyTo(folder);
			// Manifests are keyed by file name without the extension, which is the unit name the
			// edits use.
			var manifests = Directory.GetFiles(folder, "*.manifest").ToDictionary(a => Path.GetFileNameWithoutExtension(a), a => JObject.Parse(File.ReadAllText(a)));
			edit(manifests);
			foreach (var m in manifests)
				File.WriteAllText(Path.Combine(folder, m.Key + ".manifest"), m.Value.ToString());
			// the job runs when the saved manifest date (kept in Redis under the host id) differs
			ProgramFixture.ClearHost(host);
			try
			{
				// The copy runs on db with host as its id. using disposes it before the finally
				// block deletes the folder.
				using (var program = new TestProgram(folder, new[] { "--ragtime:data:Db:Main:Database=" + db, "--ragtime:host:Id=" + host }))
					return WaitForJob(program);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>The application's tables and steps left out, the BA steps too (its tables stay).</summary>
		static void WithoutApplication(Dictionary<string, JObject> m)
		{
			// Removing metadataObjects leaves Main's tables out, and its steps become an empty
			// list.
			m["MyFirstApplication.Main"].Remove("metadataObjects");
			m["MyFirstApplication.Main"]["dbTransitions"] = new JArray();
			m["Ragtime.BusinessAnalisys"].Remove("dbTransitions");
		}

		/// <summary>
		/// Keeps the first count entries in manifest order; 4 keeps steps 1..4.
		/// </summary>
		static void Steps(Dictionary<string, JObject> manifests, string unit, int count)
			=> manifests[unit]["dbTransitions"] = new JArray(manifests[unit]["dbTransitions"].Take(count));

		/// <summary>
		/// Joins ordered columns, step flags, users' Ref and Ver, and the enum row count into one
		/// text. Equal texts mean none of these changed.
		/// </summary>
		static string Snapshot(string db) => string.Join("\n",
			Query(db, "select table_name || '.' || column_name from information_schema.columns where table_schema = 'public' order by 1")
			.Concat(Query(db, "select \"Order\" || \"Schema\"::text || \"Data\"::text || \"Cleanup\"::text from \"Ragtime_Data_DbUpgrade\" order by 1"))
			.Concat(Query(db, "select \"Ref\"::text || \"Ver\"::text from \"Ragtime_Security_User\" order by 1"))
			.Concat(Query(db, "select count(*)::text from \"Ragtime_Enum_Record\"")));

		internal static void Execute(string db, string sql, params object[] values)
		{
			using (var connection = Connect(db))
			using (var command = new Npgsql.NpgsqlCommand(sql, connection))
			{
				// Values bind in order to the positional parameters $1, $2 and so on.
				foreach (var value in values)
					command.Parameters.Add(new Npgsql.NpgsqlParameter { Value = value });
				command.ExecuteNonQuery();
			}
		}

		internal static List<string> Query(string db, string sql)
		{
			// Collects the first column of every row as text.
			var result = new List<string>();
			using (var connection = Connect(db))
			using (var command = new Npgsql.NpgsqlCommand(sql, connection))
			using (var reader = command.ExecuteReader())
				while (reader.Read())
					result.Add(Convert.ToString(reader.GetValue(0)));
			return result;
		}

		static Npgsql.NpgsqlConnection Connect(string db)
		{
			// Uses the same server and credentials as Host.Configure.
			var connection = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={db};Username=ragtime;Password=ragtime");
			connection.Open();
			return connection;
		}
	}

	/// <summary>
	/// Transactions and data definition in the test process, on the database the data-service tests use.
	/// </summary>
	[Collection("data service")]
	public class DatabaseTests
	{
		static UseScope Use()
		{
			// Sets the configuration that Database.Use connects with.
			DataServiceTests.Host.Configure();
			return Database.Use();
		}

		[Fact]
		public void PostponedActionRunsAfterTheOutermostCommitThoughANestedScopeEndedBefore()
		{
			using (Use())
			{
				var db = Database.Current;
				var ran = new List<string>();
				using (var outer = db.EnterTransaction())
				{
					// Registered inside the outer transaction. Committing the nested one does not
					// run it; only outer.Commit does.
					db.DoWhenTransactionCommited(_ => ran.Add("committed"));
					using (var nested = db.EnterTransaction())
						nested.Commit();
					Assert.Empty(ran);
					outer.Commit();
				}
				// This transaction ends without Commit, so its postponed action never runs.
				using (db.EnterTransaction())
					db.DoWhenTransactionCommited(_ => ran.Add("rolled back"));
				Assert.Equal(new[] { "committed" }, ran);
			}
		}

		[Fact]
		public void NotNullBinaryColumnIsAddedAndAlteredWithAnEmptyDefault()
		{
			using (Use())
			{
				var table = "binary_" + Guid.NewGuid().ToString("N");
				// A temp table with one row already in it, so the new NOT NULL column needs a
				// value for that row.
				Database.Execute($"create temp table \"{table}\" (\"N\" int)");
				Database.Execute($"insert into \"{table}\" values (1)");
				var dd = new DataDefinition(Database.Current.Provider);
				dd.AddField(table, new ColumnDeclarationAttribute("Data", "Data", DataType.VarBinary));
				// The second AddField on the same column goes through the existing column instead
				// of adding a new one.
				dd.AddField(table, new ColumnDeclarationAttribute("Data", "Data", DataType.VarBinary));
				Database.Execute($"insert into \"{table}\" (\"N\") values (2)");
				// Both the old row and the row inserted without Data hold empty bytes, so the
				// summed length is 0.
				Assert.Equal(0, Database.Execute<int>($"select sum(length(\"Data\")) from \"{table}\""));
			}
		}
	}
}
