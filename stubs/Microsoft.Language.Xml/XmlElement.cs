// Stand-in for the Microsoft.Language.Xml package (not served by any registry here):
// an IXmlElement adapter over System.Xml.Linq's XElement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Language.Xml
{
	/// <summary>
	/// IXmlElement over an XElement. Names are given as written in the document
	/// ("prefix:local" when the element or attribute carries a prefix).
	/// </summary>
	public sealed class XmlElement : IXmlElement
	{
		public XmlElement(XElement element)
		{
			Element = element ?? throw new ArgumentNullException(nameof(element));
		}

		/// <summary>The wrapped element.</summary>
		public XElement Element { get; }

		public string Name => QualifiedName(Element, Element.Name);

		/// <summary>The text of the element and all its descendants.</summary>
		public string Value => Element.Value;

		public IEnumerable<KeyValuePair<string, string>> Attributes =>
			Element.Attributes().Select(a => new KeyValuePair<string, string>(AttributeName(a), a.Value));

		public IEnumerable<IXmlElement> Elements => Element.Elements().Select(x => (IXmlElement)new XmlElement(x));

		/// <summary>Parses XML text and returns its root element.</summary>
		public static XmlElement Parse(string text) => new XmlElement(XDocument.Parse(text, LoadOptions.PreserveWhitespace).Root);

		public override string ToString() => Element.ToString();

		static string AttributeName(XAttribute a)
		{
			if (a.IsNamespaceDeclaration)
				return a.Name.Namespace == XNamespace.None ? "xmlns" : "xmlns:" + a.Name.LocalName;

			return QualifiedName(a.Parent, a.Name);
		}

		static string QualifiedName(XElement scope, XName name)
		{
			if (name.Namespace == XNamespace.None || scope == null)
				return name.LocalName;

			var prefix = scope.GetPrefixOfNamespace(name.Namespace);
			return string.IsNullOrEmpty(prefix) ? name.LocalName : prefix + ":" + name.LocalName;
		}
	}
}
