/*
 * Reads an XML request body, turns each value element under the root into a decimal, and writes
 * back one unformatted totals element carrying their count and sum.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ragtime.Runtime;

namespace Ragtime.Example.Services
{
	/// <summary>
	/// An example XML service: POST &lt;values&gt;&lt;value&gt;2&lt;/value&gt;…&lt;/values&gt; to /example/totals,
	/// get &lt;totals count="…" sum="…"/&gt; back.
	/// </summary>
	[XmlService("/example/totals")]
	public class Totals : IXmlService
	{
		public async Task ProcessRequest(Uri address, IPAddress? remoteIpAddress, Stream request, Stream response)
		{
			// Only direct value children of the root are read; nested or differently named
			// elements are ignored.
			var values = (await XDocument.LoadAsync(request, LoadOptions.None, default)).Root.Elements("value").Select(e => (decimal)e).ToArray();
			// With no values, count and sum are both 0; values 2 and 3.5 give count 2 and sum 5.5.
			var answer = new XElement("totals", new XAttribute("count", values.Length), new XAttribute("sum", values.Sum()));
			await answer.SaveAsync(response, SaveOptions.DisableFormatting, default);
		}
	}
}
