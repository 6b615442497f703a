using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The program as the README starts it: its own process, from its build folder, on a free
	/// port of 127.0.0.1; extra arguments override appsettings.json (e.g. "--ragtime:data:Db:Main:Database=x").
	/// </summary>
	public sealed class TestProgram : IDisposable
	{
		public static string Folder => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
			"../../../../../build/MyFirstApplication/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net10.0"));

		public readonly string Url;
		public readonly StringBuilder Output = new StringBuilder();
		readonly Process _Process;
		readonly HttpClient _Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

		public TestProgram(params string[] args) : this(Folder, args) { }

		/// <summary>Copies the program's build folder into the folder given, to start it there with other manifests or stores.</summary>
		public static void CopyTo(string folder)
		{
			foreach (var file in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
			{
				var target = Path.Combine(folder, Path.GetRelativePath(Folder, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target)!);
				File.Copy(file, target);
			}
		}

		/// <summary>The program started from another folder (e.g. a copy with other manifests).</summary>
		public TestProgram(string folder, string[] args)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
			start.ArgumentList.Add("MyFirstApplication.dll");
			start.ArgumentList.Add("--urls");
			start.ArgumentList.Add(Url);
			foreach (var arg in args)
				start.ArgumentList.Add(arg);
			_Process = Process.Start(start)!;
			_Process.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
			_Process.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
			_Process.BeginOutputReadLine();
			_Process.BeginErrorReadLine();

			for (var i = 0; ; i++)
			{
				Assert.False(_Process.HasExited, "the program stopped: " + Output);
				try
				{
					Get("/manifest.json");
					break;
				}
				catch (HttpRequestException) when (i < 600)
				{
					Thread.Sleep(100);
				}
			}
		}

		public string Get(string path) => _Http.GetStringAsync(Url + path).GetAwaiter().GetResult();

		public JObject Post(object request)
		{
			var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
			var response = _Http.PostAsync(Url + "/ragtime/data", content).Result;
			return JObject.Parse(response.Content.ReadAsStringAsync().Result);
		}

		/// <summary>One data-service call; its result, or an exception with the call's error message.</summary>
		public JToken Call(string service, string method, object parameters = null, string user = null)
		{
			var answer = Post(new { user, calls = new[] { new { service, method, @params = parameters ?? new { } } } });
			var entry = answer["results"]?[0] ?? answer;
			if (entry["error"] != null)
				throw new InvalidOperationException((string)entry["error"]["message"]);
			return entry["result"];
		}

		public void Dispose()
		{
			if (!_Process.HasExited)
				_Process.Kill(entireProcessTree: true);
			_Process.WaitForExit();
			_Http.Dispose();
		}
	}

	/// <summary>
	/// One program for the tests of the "program" collection, on a new database of this test run,
	/// named also as the host id, which prefixes the program's keys in Redis.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public static readonly string Database = "ragtime_test_" + Environment.ProcessId;
		public static readonly string[] Args = { "--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + Database };
		public readonly TestProgram Program;

		public ProgramFixture()
		{
			NewDatabase(Database);
			Program = new TestProgram(Args);
		}

		/// <summary>Makes the database anew (or drops it); a new one also gets no Redis keys of the host id of its name
		/// left by an earlier run of the same process id, such as the database job's saved state.</summary>
		public static void NewDatabase(string name, bool drop = false)
		{
			if (!drop)
				ClearHost(name);
			using (var db = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Database=postgres;Username=ragtime;Password=ragtime"))
			{
				db.Open();
				foreach (var sql in drop ? new[] { $"drop database if exists {name} with (force)" }
					: new[] { $"drop database if exists {name} with (force)", $"create database {name}" })
					using (var command = new Npgsql.NpgsqlCommand(sql, db))
						command.ExecuteNonQuery();
			}
		}

		/// <summary>Deletes the program's keys in Redis under the host id given.</summary>
		public static void ClearHost(string host)
		{
			using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("localhost,allowAdmin=true"))
				foreach (var key in redis.GetServer(redis.GetEndPoints()[0]).Keys(pattern: "[[]" + host + "]*").ToArray())
					redis.GetDatabase().KeyDelete(key);
		}

		public void Dispose()
		{
			Program.Dispose();
			NewDatabase(Database, drop: true);
		}
	}

	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

	/// <summary>
	/// The program with one more unit, loaded as the README shows: a copy of the program's folder, the
	/// unit's DLL and manifest beside it, the unit named in the program's manifest.
	/// </summary>
	public class UnitProgram : IDisposable
	{
		public readonly TestProgram Program;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "ragtime-unit-" + Guid.NewGuid().ToString("N"));

		public readonly string Database;

		/// <param name="project">the unit's project folder from the root, e.g. "examples/Ragtime.Example.Services"</param>
		/// <param name="database">a database of its own, made anew, its name also the host id</param>
		public UnitProgram(string project, string database)
		{
			Database = database;
			ProgramFixture.NewDatabase(Database);
			TestProgram.CopyTo(Folder);
			var unit = Path.GetFileName(project);
			var output = TestProgram.Folder.Replace(Path.Combine("build", "MyFirstApplication"), project);
			foreach (var file in new[] { unit + ".dll", unit + ".manifest" })
				File.Copy(Path.Combine(output, file), Path.Combine(Folder, file));
			var manifestFile = Path.Combine(Folder, "MyFirstApplication.manifest");
			var manifest = JObject.Parse(File.ReadAllText(manifestFile));
			((JArray)manifest["dependencies"]).Add(new JObject { ["name"] = unit });
			File.WriteAllText(manifestFile, manifest.ToString());
			Program = new TestProgram(Folder, Args(Database));
		}

		public string[] Args(string host) => new[] { "--ragtime:data:Db:Main:Database=" + Database, "--ragtime:host:Id=" + host };

		public void Dispose()
		{
			Program.Dispose();
			Directory.Delete(Folder, true);
			ProgramFixture.NewDatabase(Database, drop: true);
		}
	}
}
