using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The application's way bills and reports (003) through the running program.
	/// </summary>
	[Collection("program")]
	public class WayBillTests
	{
		const string WayBillTypeId = "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0";
		const string MatRestsService = "Ragtime.Reports.FastReport.0a4f623f-e73a-47c6-aa27-bdde2e75d67a";
		const string MatBalService = "Ragtime.Reports.FastReport.5eb64151-61f5-4f95-9689-34690c312df6";

		readonly TestProgram _Program;
		public WayBillTests(ProgramFixture fixture) => _Program = fixture.Program;

		[Fact]
		public void StateModelResolvesEveryTransitionOfTheGeneratedCode()
		{
			var model = _Program.Call("Ragtime.RefObject", "GetStateModel", new { typeId = WayBillTypeId });

			// The numbers of the generated Docs.WayBillTransition enum, Unexecute included.
			var expected = new[] { "CheckMat", "CheckPrice", "Sign", "Execute", "Unexecute", "MatCheckedToDraft", "PriceCheckedToDraft",
				"SignedToDraft", "PriceCheckedToMatChecked", "SignedToMatChecked", "SignedToPriceChecked" };
			var members = model["TransitionEnum"]["Members"];
			Assert.Equal(expected, members.Select(a => (string)a["Name"]));
			Assert.Equal(Enumerable.Range(0, expected.Length), members.Select(a => (int)a["Value"]));

			var unexecute = model["Transitions"].Single(a => (string)a["Name"] == "Unexecute");
			Assert.Equal("Executed", (string)unexecute["From"]);
			Assert.Equal("Signed", (string)unexecute["To"]);
		}

		[Fact]
		public void MatRestsAndMatBalRunFromTheirTemplatesAndExport()
		{
			var parameters = new { FromDate = "2041-03-01", ToDate = "2041-03-31" };

			var rests = Start(MatRestsService, parameters);
			Assert.Contains("Обороты товаров с", Html(rests));

			var bal = Start(MatBalService, parameters);
			Assert.Contains("Баланс за период с", Html(bal));

			var blob = (string)_Program.Call("Ragtime.Reports.FastReport", "Export", new { args = new { instanceId = bal, format = "xlsx" } });
			Assert.StartsWith("PK", _Program.Get("/ragtime/blob?id=" + blob));
		}

		/// <summary>Starts a report and gives its instance id.</summary>
		string Start(string service, object parameters)
			=> (string)_Program.Call(service, "Start", new { args = new { instanceId = Guid.Empty, parameters } });

		/// <summary>The report's page once prepared (the report runs in the background).</summary>
		string Html(string instanceId)
		{
			for (var i = 0; ; i++)
			{
				var page = _Program.Call("Ragtime.Reports.FastReport", "Get", new { args = new { instanceId, page = 0, paged = false, zoom = 1 } });
				var html = (string)page["html"];
				if (!string.IsNullOrEmpty(html) || i == 100)
					return html;
				Thread.Sleep(100);
			}
		}
	}
}
