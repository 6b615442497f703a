/*
 * Starts an in-process data service on a free local port and posts batches of calls to it. The
 * tests check dispatch by method name, binding of Ui method arguments by name with defaults, that
 * a failing call gives an error entry while the rest of the batch still runs, and the order in
 * which the service's events are raised. Probe and UiProbe are registered through
 * Service.Initialize on the Ragtime.Tests unit when Host is built, and Host also runs Database's
 * init so that UseDb calls get a scope. EventTests checks the order of named handlers in Event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.AspNet;
using Ragtime.Data;
using Ragtime.DataService;
using Xunit;

namespace Ragtime.Tests
{
	// Probes of the dispatch rules, registered the way a unit's services are (Service.Initialize).
	[Service("Ragtime.Tests.Probe")]
	public static class Probe
	{
		/// <summary>
		/// Registered under its own name, Echo, and run with a database scope, so the answer gains
		/// " with db".
		/// </summary>
		[Method]
		static void Echo(Call call) => call.SetResult(call.GetParam<string>("text") + (Database.Used ? " with db" : ""));

		/// <summary>
		/// Reachable only as "renamed": a call to Named gets an error. Without UseDb the suffix is
		/// absent.
		/// </summary>
		[Method("renamed", UseDb = false)]
		static void Named(Call call) => call.SetResult("renamed" + (Database.Used ? " with db" : ""));

		/// <summary>
		/// The ApplicationError thrown here comes back as the call's error message.
		/// </summary>
		[Method(UseDb = false)]
		static void Fail(Call call) => throw new ApplicationError("probe failed");
	}

	public static class UiProbe
	{
		/// <summary>
		/// Arguments bind by name from params, and omitted ones take their defaults. For example,
		/// first a and third ? give "a2?".
		/// </summary>
		[Ragtime.Client.Ui(UseDb = false)]
		public static string Join(string first, int second = 2, string third = "!") => first + second + third;
	}

	[Collection("data service")]
	public class DataServiceTests : IClassFixture<DataServiceTests.Host>
	{
		public sealed class Host : IDisposable
		{
			public readonly string Url;
			readonly WebApplication _App;

			/// <summary>The settings of the tests' own data service: the database postgres of this machine.</summary>
			public static void Configure() =>
				Configuration.Set(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
				{
					["ragtime:host:Id"] = "tests",
					["ragtime:data:Db:Main:ProviderName"] = "PostgreSQL",
					["ragtime:data:Db:Main:Server"] = "127.0.0.1",
					["ragtime:data:Db:Main:Database"] = "postgres",
					["ragtime:data:Db:Main:User"] = "ragtime",
					["ragtime:data:Db:Main:Password"] = "ragtime",
				}));

			public Host()
			{
				Configure();
				Service.Initialize(new Runtime.Unit(new Ragtime.Unit.Reference { Name = "Ragtime.Tests" }));
				// The core's own [Init] of Database: UseDb calls get a database scope.
				new Runtime.Unit(new Ragtime.Unit.Reference { Name = "Ragtime" }).Invoke<Runtime.InitAttribute>(typeof(Database));

				var builder = WebApplication.CreateBuilder();
				// Port 0 lets the system choose a free port, which is read back from _App.Urls
				// once the app has started.
				builder.WebHost.UseUrls("http://127.0.0.1:0");
				_App = builder.Build();
				var handler = new DataServiceHandler();
				// The handler is mapped under its own Path, and Url appends that same path.
				_App.Map(handler.Path, handler.Use);
				_App.StartAsync().Wait();
				Url = _App.Urls.First() + handler.Path;
			}

			public JArray Calls(params object[] calls)
			{
				using (var http = new HttpClient())
				{
					var content = new StringContent(JsonConvert.SerializeObject(new { calls }), Encoding.UTF8, "application/json");
					// Blocks on the POST and returns the results array, one entry per call, in
					// order.
					return (JArray)JObject.Parse(http.PostAsync(Url, content).Result.Content.ReadAsStringAsync().Result)["results"];
				}
			}

			public void Dispose() => _App.StopAsync().Wait();
		}

		readonly Host _Host;
		public DataServiceTests(Host host) => _Host = host;

		[Fact]
		public void MethodNamesAndUiArgumentsByName()
		{
			var results = _Host.Calls(
				new { service = "Ragtime.Tests.Probe", method = "Echo", @params = new { text = "hi" } },
				new { service = "Ragtime.Tests.Probe", method = "renamed" },
				new { service = "Ragtime.Tests.Probe", method = "Named" },
				new { service = "Ragtime.Tests.UiProbe", method = "Join", @params = new { third = "?", first = "a" } });

			Assert.Equal("hi with db", (string)results[0]["result"]);
			Assert.Equal("renamed", (string)results[1]["result"]);
			Assert.NotNull(results[2]["error"]);
			Assert.Equal("a2?", (string)results[3]["result"]);
		}

		[Fact]
		public void FailingCallsAnswerErrorsAndTheNextCallsRun()
		{
			var results = _Host.Calls(
				new { service = "Ragtime.Tests.Probe", method = "Missing" },
				new { service = "Ragtime.Tests.Probe", method = "Fail" },
				new { service = "Ragtime.Tests.UiProbe", method = "Join", @params = new { first = "b", second = 3 } });

			Assert.Contains("Ragtime.Tests.Probe.Missing", (string)results[0]["error"]["message"]);
			Assert.Contains("probe failed", (string)results[1]["error"]["message"]);
			Assert.Equal("b3!", (string)results[2]["result"]);
		}

		[Fact]
		public void EventsAreRaisedInOrder()
		{
			var order = new List<string>();
			// Each handler records its own name. The finally block removes them from the static
			// events, so they cannot record calls made by other tests.
			Action<Context> onAuthenticate = _ => order.Add("OnAuthenticate"), beforeRequest = _ => order.Add("BeforeRequest"),
				beforeCalls = _ => order.Add("BeforeCalls"), afterRequest = _ => order.Add("AfterRequest");
			Action<Call> beforeCall = c => order.Add("BeforeCall " + c.Method), afterCall = c => order.Add("AfterCall " + c.Method);
			Service.OnAuthenticate += onAuthenticate; Service.BeforeRequest += beforeRequest; Service.BeforeCalls += beforeCalls;
			Service.BeforeCall += beforeCall; Service.AfterCall += afterCall; Service.AfterRequest += afterRequest;
			try
			{
				_Host.Calls(new { service = "Ragtime.Tests.Probe", method = "renamed" }, new { service = "Ragtime.Tests.Probe", method = "Fail" });
			}
			finally
			{
				Service.OnAuthenticate -= onAuthenticate; Service.BeforeRequest -= beforeRequest; Service.BeforeCalls -= beforeCalls;
				Service.BeforeCall -= beforeCall; Service.AfterCall -= afterCall; Service.AfterRequest -= afterRequest;
			}

			// Fail's error still raises AfterCall, and the batch ends with a single AfterRequest.
			Assert.Equal(new[] { "OnAuthenticate", "BeforeRequest", "BeforeCalls", "BeforeCall renamed", "AfterCall renamed",
				"BeforeCall Fail", "AfterCall Fail", "AfterRequest" }, order);
		}
	}

	public class EventTests
	{
		[Fact]
		public void HandlersFollowTheNamesTheyComeAfter()
		{
			var order = new List<string>();
			var e = new Event<Action>();
			// presentation is added first with Numerator listed after its own name, yet it runs
			// after the handler added as Numerator.
			e.Add(() => order.Add("presentation"), "Presentation", "Numerator");
			e.Add(() => order.Add("plain"));
			e.Add(() => order.Add("numerator"), "Numerator");
			Action last = () => order.Add("removed");
			e += last;
			// Adding and then removing the same handler leaves no trace of it.
			e -= last;

			e.Delegate();

			Assert.Equal(new[] { "plain", "numerator", "presentation" }, order);
			// An Event with no handlers has a null Delegate.
			Assert.Null(new Event<Action>().Delegate);
		}
	}
}
