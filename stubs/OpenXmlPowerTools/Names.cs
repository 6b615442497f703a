// Stand-in for the OpenXmlPowerTools package (not served on NuGet), written from this code's calls:
// the XML names the callers and the converter use, and reading a package part as an XDocument.
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXmlPowerTools
{
	/// <summary>Names in the XHTML namespace, used for the converter's output.</summary>
	public static class Xhtml
	{
		public static readonly XNamespace xhtml = "http://www.w3.org/1999/xhtml";
		public static readonly XName html = xhtml + "html";
		public static readonly XName head = xhtml + "head";
		public static readonly XName meta = xhtml + "meta";
		public static readonly XName title = xhtml + "title";
		public static readonly XName style = xhtml + "style";
		public static readonly XName body = xhtml + "body";
		public static readonly XName p = xhtml + "p";
		public static readonly XName span = xhtml + "span";
		public static readonly XName b = xhtml + "b";
		public static readonly XName i = xhtml + "i";
		public static readonly XName u = xhtml + "u";
		public static readonly XName br = xhtml + "br";
		public static readonly XName a = xhtml + "a";
		public static readonly XName img = xhtml + "img";
		public static readonly XName table = xhtml + "table";
		public static readonly XName tr = xhtml + "tr";
		public static readonly XName td = xhtml + "td";
	}

	/// <summary>Attribute names without a namespace.</summary>
	public static class NoNamespace
	{
		public static readonly XName src = "src";
		public static readonly XName alt = "alt";
		public static readonly XName style = "style";
		public static readonly XName href = "href";
		public static readonly XName @class = "class";
		public static readonly XName charset = "charset";
		public static readonly XName colspan = "colspan";
		public static readonly XName rowspan = "rowspan";
	}

	/// <summary>Dublin Core names, as found in the core file properties part.</summary>
	public static class DC
	{
		public static readonly XNamespace dc = "http://purl.org/dc/elements/1.1/";
		public static readonly XName title = dc + "title";
		public static readonly XName creator = dc + "creator";
		public static readonly XName subject = dc + "subject";
	}

	public static class PartExtensions
	{
		/// <summary>Reads the part's XML; an empty part gives an empty document.</summary>
		public static XDocument GetXDocument(this OpenXmlPart part)
		{
			using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				if (stream.Length == 0) return new XDocument();
				using (var reader = XmlReader.Create(stream))
					return XDocument.Load(reader);
			}
		}
	}
}
