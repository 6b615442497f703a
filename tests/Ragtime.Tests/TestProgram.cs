using System;
using System.Diagnostics;
using System.IO;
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
	/// One program for the tests of the "program" collection, on a new database "ragtime_test" and an
	/// emptied Redis (the database job keeps its state there).
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public const string Database = "ragtime_test";
		public readonly TestProgram Program;

		public ProgramFixture()
		{
			NewDatabase(Database);
			Program = new TestProgram("--ragtime:data:Db:Main:Database=" + Database);
		}

		public static void NewDatabase(string name)
		{
			using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("localhost,allowAdmin=true"))
				redis.GetServer(redis.GetEndPoints()[0]).FlushAllDatabases();
			using (var db = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Database=postgres;Username=ragtime;Password=ragtime"))
			{
				db.Open();
				foreach (var sql in new[] { $"drop database if exists {name} with (force)", $"create database {name}" })
					using (var command = new Npgsql.NpgsqlCommand(sql, db))
						command.ExecuteNonQuery();
			}
		}

		public void Dispose() => Program.Dispose();
	}

	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
