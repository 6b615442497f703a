/*
 * Runs end-to-end checks against the example services unit, which the class fixture starts once
 * and shares between both tests. One test fetches the calculator's WSDL and posts a SOAP Add call,
 * and the other posts a list of values and reads back XML totals.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>The example unit of examples/, loaded as the README shows: beside the program, named in its manifest.</summary>
	public class XmlAndSoapServiceTests : IClassFixture<XmlAndSoapServiceTests.ExampleProgram>
	{
		public sealed class ExampleProgram : UnitProgram
		{
			/// <summary>
			/// The second argument embeds the process id, so concurrently running test processes
			/// pass different names.
			/// </summary>
			public ExampleProgram() : base("examples/Ragtime.Example.Services", "ragtime_example_" + Environment.ProcessId) { }
		}

		readonly TestProgram _Program;
		public XmlAndSoapServiceTests(ExampleProgram example) => _Program = example.Program;

		[Fact]
		public void SoapServiceAnswersAndServesItsWsdl()
		{
			Assert.Contains("ICalculator", _Program.Get("/example/calculator.asmx?wsdl"));

			using (var http = new HttpClient())
			{
				var request = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
					+ "<Add xmlns=\"http://ragtime.example/\"><a>2</a><b>40</b></Add></s:Body></s:Envelope>", Encoding.UTF8, "text/xml");
				// The action URI keeps its surrounding quotes, as SOAP 1.1 writes this header.
				request.Headers.Add("SOAPAction", "\"http://ragtime.example/ICalculator/Add\"");
				var answer = XDocument.Parse(http.PostAsync(_Program.Url + "/example/calculator.asmx", request).Result.Content.ReadAsStringAsync().Result);
				// Single() fails unless exactly one AddResult element comes back, whose value must
				// be 2 + 40.
				Assert.Equal("42", answer.Descendants(XName.Get("AddResult", "http://ragtime.example/")).Single().Value);
			}
		}

		[Fact]
		public void XmlServiceAnswersTheXmlComputedFromTheRequest()
		{
			using (var http = new HttpClient())
			{
				var response = http.PostAsync(_Program.Url + "/example/totals",
					new StringContent("<values><value>2</value><value>3.5</value></values>")).Result;
				Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
				var totals = XDocument.Parse(response.Content.ReadAsStringAsync().Result).Root;
				Assert.Equal("2", (string)totals.Attribute("count"));
				// Two values give count 2, and 2 + 3.5 gives sum 5.5.
				Assert.Equal("5.5", (string)totals.Attribute("sum"));
			}
		}
	}
}
