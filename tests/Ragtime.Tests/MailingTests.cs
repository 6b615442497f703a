using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The what's-new mailing: the MailerJob periodical of a program of its own (database, host id, SMTP sink),
	/// run now by expiring its scheduler key in Redis, as the scheduler does each 10 minutes.
	/// </summary>
	[Collection("program")]
	public class MailingTests
	{
		const string RoleType = "2867dba4-923e-4538-a571-952676418c96";
		const string RoleConfigType = "0073c71c-51b9-423b-b924-43cc8a772377";
		const string JobId = "Ragtime.Mailing.MailerJob";

		[Fact]
		public void MailerJobMailsTheFlaggedRolesUsersOnce()
		{
			var database = "ragtime_mailing_" + Environment.ProcessId;
			using var smtp = new SmtpSink();
			using var program = Start(database, smtp);
			var users = Users(program);

			RunJob(program, database);
			var to = new[] { smtp.Next(), smtp.Next() }.Select(m => m.Split("\r\n").First(l => l.StartsWith("To: ")).Substring(4)).OrderBy(a => a).ToArray();
			Assert.Equal(users.Take(2).OrderBy(a => a).ToArray(), to);
			Assert.Equal(to, WaitForSent(database, 2));

			// A second run: nothing new to tell.
			RunJob(program, database);
			Assert.Null(smtp.TryNext(TimeSpan.FromSeconds(3)));
			Assert.Equal(to, Sent(database));
			program.Dispose();
			ProgramFixture.NewDatabase(database, drop: true);
		}

		[Fact]
		public void DisabledMailerJobSendsNothing()
		{
			var database = "ragtime_mailoff_" + Environment.ProcessId;
			using var smtp = new SmtpSink();
			using var program = Start(database, smtp, "--ragtime:mailing:Disabled=true");
			Users(program);

			Expire(database);
			Assert.Null(smtp.TryNext(TimeSpan.FromSeconds(5)));
			Assert.Null(program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = JobId })["Title"]?.Value<string>());
			Assert.Empty(Sent(database));
			program.Dispose();
			ProgramFixture.NewDatabase(database, drop: true);
		}

		static TestProgram Start(string database, SmtpSink smtp, params string[] more)
		{
			ProgramFixture.NewDatabase(database);
			var program = new TestProgram(new[] { "--ragtime:data:Db:Main:Database=" + database, "--ragtime:host:Id=" + database,
				"--ragtime:mail:Host=127.0.0.1", "--ragtime:mail:Port=" + smtp.Port }.Concat(more).ToArray());
			SecurityTests.WaitForDatabase(program);
			return program;
		}

		/// <summary>A role flagged WhatsNew with two users, a role not flagged with a third; their addresses.</summary>
		static string[] Users(TestProgram program)
		{
			var admin = SecurityTests.Login(program, SecurityTests.Admin, "");
			JToken Write(string typeId, object data) => program.Call("Ragtime.RefObject", "Write", new { typeId, data }, admin);
			var flagged = (string)Write(RoleType, new { Name = "Читатели новостей" })["Ref"];
			var other = (string)Write(RoleType, new { Name = "Прочие" })["Ref"];
			var users = new[] { ("anna", flagged), ("boris", flagged), ("vera", other) };
			foreach (var (name, role) in users)
				Write(SecurityTests.UserType, new { Name = name, Active = true, Email = name + "@localhost", RoleRefs = new[] { role } });
			// Flagged last, so that a run of the job in between sees all the users or none.
			var data = program.Call("Ragtime.RefObject", "Get", new { typeId = RoleType, @ref = flagged }, admin);
			data["Traits"] = JArray.FromObject(new[] { new { TypeId = RoleConfigType, Data = new { WhatsNew = true } } });
			Write(RoleType, data);
			return users.Select(u => u.Item1 + "@localhost").ToArray();
		}

		/// <summary>Starts the job now (its scheduler key expires) once no run is going on, and waits until the run is done.</summary>
		internal static void RunJob(TestProgram program, string host, string jobId = JobId)
		{
			using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("localhost"))
			{
				var key = "[" + host + "]Ragtime.Jobs.Job+{0}/" + jobId;
				for (var i = 0; redis.GetDatabase().KeyExists(string.Format(key, "Running")); i++)
				{
					Assert.True(i < 300, "the job does not end");
					Thread.Sleep(200);
				}
				redis.GetDatabase().KeyDelete(string.Format(key, "Info"));
			}
			Expire(host, jobId);
			for (var i = 0; program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId })["Completed"]?.Value<bool>() != true; i++)
			{
				Assert.True(i < 300, "the job did not end: " + program.Output);
				Thread.Sleep(200);
			}
		}

		/// <summary>Expires the scheduler's key of the job (set again after each run).</summary>
		static void Expire(string host, string jobId = JobId)
		{
			using var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("localhost");
			for (var i = 0; !redis.GetDatabase().KeyExpire("[" + host + "]Ragtime.Jobs.Scheduler+Scheduled/" + jobId, TimeSpan.FromMilliseconds(1)); i++)
			{
				Assert.True(i < 300, "the job is not scheduled");
				Thread.Sleep(200);
			}
		}

		/// <summary>The addresses of MailerLog's sent records.</summary>
		static string[] Sent(string database)
		{
			using var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={database};Username=ragtime;Password=ragtime");
			db.Open();
			using var command = new Npgsql.NpgsqlCommand("select \"Email\" from \"Ragtime_Mailing_MailerLog\" where \"Sent\" order by 1", db);
			using var reader = command.ExecuteReader();
			var result = new System.Collections.Generic.List<string>();
			while (reader.Read())
				result.Add(reader.GetString(0));
			return result.ToArray();
		}

		static string[] WaitForSent(string database, int count)
		{
			for (var i = 0; ; i++)
			{
				var sent = Sent(database);
				if (sent.Length >= count || i >= 100)
					return sent;
				Thread.Sleep(200);
			}
		}
	}
}
