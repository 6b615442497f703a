/*
 * Starts a separate test program with trace and profiling switched on and checks the trace file
 * endpoint, profiling sessions with their exported trace, the records left by traced methods, and
 * the short log maintenance job. DiagnosticsFixture creates the database before starting the
 * program and then waits for its database job, and all tests share that one program through the
 * class fixture. The "program" collection keeps these tests from running in parallel with other
 * tests in the same collection. Trace files arrive gzip-compressed and are unpacked in memory by
 * Gunzip before being read as LiteDB databases or checked by their header.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// A program of its own with trace and profiling switched on (every data-service request kept as
	/// a profiling session), on its own database, host id (Redis keys) and private directory.
	/// </summary>
	public sealed class DiagnosticsFixture : IDisposable
	{
		/// <summary>
		/// ProcessId keeps concurrently running test processes on different databases; the same
		/// string is reused as the host id, so their Redis keys differ too.
		/// </summary>
		public static readonly string Database = "ragtime_diagnostics_" + Environment.ProcessId;
		public readonly string Directory = Path.Combine(Path.GetTempPath(), "ragtime-diagnostics-" + Guid.NewGuid().ToString("N"));
		public readonly TestProgram Program;

		public DiagnosticsFixture()
		{
			ProgramFixture.NewDatabase(Database);
			// Each setting is passed as a command-line override in the --section:key=value form.
			Program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database,
				"--ragtime:application:Directory=" + Directory, "--ragtime:trace:Enabled=true",
				"--ragtime:debug:Profiling:Enabled=true", "--ragtime:debug:Profiling:EnableImplicit=true", "--ragtime:debug:Profiling:LongSeconds=0");
			// The profiler's tables are made by the database job, which runs after the start.
			SecurityTests.WaitForDatabase(Program);
		}

		public void Dispose()
		{
			// The program is disposed before its directory is removed, so the recursive delete
			// runs after the program has stopped.
			Program.Dispose();
			System.IO.Directory.Delete(Directory, true);
		}
	}

	[Collection("program")]
	public class DiagnosticsTests : IClassFixture<DiagnosticsFixture>
	{
		readonly TestProgram _Program;
		public DiagnosticsTests(DiagnosticsFixture fixture) => _Program = fixture.Program;

		/// <summary>
		/// Reads the whole decompressed stream into memory; disposing the GZipStream also disposes
		/// the stream passed in.
		/// </summary>
		static byte[] Gunzip(Stream stream)
		{
			using (var gzip = new GZipStream(stream, CompressionMode.Decompress))
			using (var result = new MemoryStream())
			{
				gzip.CopyTo(result);
				return result.ToArray();
			}
		}

		[Fact]
		public void TraceListsItsFilesAndGivesThem()
		{
			// The list answer is file names separated by ';'; empty entries are dropped, so a
			// trailing separator adds no name.
			var files = _Program.Get("/$trace?list").Split(';', StringSplitOptions.RemoveEmptyEntries);
			Assert.NotEmpty(files);
			Assert.All(files, a => Assert.Matches(@"^Trace\.\d+\.db$", a));

			using (var http = new HttpClient())
			{
				var file = Gunzip(http.GetStreamAsync(_Program.Url + "/$trace?file=" + files[0]).Result);
				// Only the first 64 bytes are decoded, enough to find the LiteDB name in the file
				// header.
				Assert.Contains("LiteDB", System.Text.Encoding.ASCII.GetString(file, 0, 64));
				// A file name that leaves the trace directory is answered with status 500 instead
				// of a file.
				Assert.Equal(System.Net.HttpStatusCode.InternalServerError, http.GetAsync(_Program.Url + "/$trace?file=../../etc/passwd").Result.StatusCode);
			}
		}

		[Fact]
		public void DataServiceCallShowsUpAsProfilingSessionWithItsTrace()
		{
			// Ids of sessions that already exist; the Query call itself becomes a new session as
			// well.
			var before = ((JArray)_Program.Call("Ragtime.Debug.ProfilingSession", "Query")).Select(a => (Guid)a["Id"]).ToArray();
			_Program.Call("Ragtime.Application", "GetConfig");

			// The latest new one: that of the first Query call is new too.
			var session = ((JArray)_Program.Call("Ragtime.Debug.ProfilingSession", "Query")).Where(a => !before.Contains((Guid)a["Id"]))
				.OrderBy(a => (long)a["Started"]).Select(a => (Guid)a["Id"]).Last();
			Assert.Contains("Profiling Results", _Program.Get("/$profiler/results?id=" + session));

			// GetTrace returns the id of a blob holding the session's trace as an xlsx workbook,
			// whose cell texts live in xl/sharedStrings.xml.
			var blob = (string)_Program.Call("Ragtime.Debug.ProfilingSession", "GetTrace", new { sessionId = session });
			using (var http = new HttpClient())
			using (var xlsx = new ZipArchive(new MemoryStream(http.GetByteArrayAsync(_Program.Url + "/ragtime/blob?id=" + blob).Result)))
			using (var strings = new StreamReader(xlsx.GetEntry("xl/sharedStrings.xml").Open()))
			{
				var text = strings.ReadToEnd();
				// The header, then the Entry and Exit rows of the traced method GetConfig.
				foreach (var word in new[] { "MethodName", "Entry", "Exit", "Ragtime.ApplicationHandler", "GetConfig" })
					Assert.Contains(word, text);
			}
		}

		[Fact]
		public void TracedMethodsLeaveEntryExitAndExceptionRecordsInTheTraceFile()
		{
			_Program.Call("Ragtime.Application", "GetConfig");
			// A filter that is no array makes the traced DynamicFilterConverter.ReadJson throw.
			Assert.Throws<InvalidOperationException>(() => _Program.Call("Ragtime.Debug.ProfilingSession", "Query", new { filter = "bad" }));

			var file = _Program.Get("/$trace?list").Split(';').Max(StringComparer.Ordinal);
			using (var http = new HttpClient())
			using (var db = new LiteDB.LiteDatabase(new MemoryStream(Gunzip(http.GetStreamAsync(_Program.Url + "/$trace?file=" + file).Result))))
			{
				// Records of both calls above are expected in this one trace file.
				var records = Trace.Service.GetCollection(db).FindAll().ToList();
				Assert.Contains(records, a => a.Type == Trace.RecordType.Entry && a.ClassName == "Ragtime.ApplicationHandler" && a.MethodName == "GetConfig");
				Assert.Contains(records, a => a.Type == Trace.RecordType.Exit && a.ClassName == "Ragtime.ApplicationHandler" && a.MethodName == "GetConfig");
				// The Exception record carries a code; the one expected here belongs to the
				// ReadJson failure just provoked.
				Assert.Contains(records, a => a.Type == Trace.RecordType.Exception && a.MethodName == "ReadJson" && a.Code == "538AEF4FEAE7");
			}
		}

		[Fact]
		public void ShortLogMaintenanceRemovesOldHourLivedEntriesInBatchesAndKeepsFreshOnes()
		{
			// 501 hour-lived entries of three hours ago (two batches of the job) and one of now.
			var db = DiagnosticsFixture.Database;
			// Rows 1 to 501 are dated three hours back and row 502 now; every row gets the same
			// TimeToLive and the Op label that the final query filters on, and its series number
			// as Description.
			DatabaseJobTests.Execute(db, "insert into \"Ragtime_Log\" (\"LabelThumbprint\", \"ObjectRef\", \"TypeRef\", \"UserRef\", \"Date\", \"Description\", \"Op\", \"Severity\", \"TimeToLive\", \"ContextId\", \"Ref\")"
				+ " select gen_random_uuid(), gen_random_uuid(), gen_random_uuid(), gen_random_uuid(), now() - case when i > 501 then interval '0 hours' else interval '3 hours' end,"
				+ " i::text, 'maintenance test', 0, 5, gen_random_uuid(), gen_random_uuid() from generate_series(1, 502) i");
			const string job = "Ragtime.Log+ShortMaintainance";
			// RunJob runs the named job against this database; GetJobInfo then reports whether it
			// failed, and its error becomes the assertion message.
			MailingTests.RunJob(_Program, db, job);
			var info = _Program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId = job });
			Assert.False((bool)info["Failed"], (string)info["Error"]);
			// Only the fresh row may remain, and its Description is its series number, 502.
			Assert.Equal(new[] { "502" }, DatabaseJobTests.Query(db, "select \"Description\" from \"Ragtime_Log\" where \"Op\" = 'maintenance test'"));
		}
	}
}
