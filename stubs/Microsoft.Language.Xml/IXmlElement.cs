// Stand-in for the Microsoft.Language.Xml package (not served by any registry here):
// only the members the Ragtime code uses.
using System.Collections.Generic;

namespace Microsoft.Language.Xml
{
	/// <summary>
	/// An XML element: its name, its text, its attributes (name/value pairs in document order)
	/// and its child elements.
	/// </summary>
	public interface IXmlElement
	{
		string Name { get; }

		string Value { get; }

		IEnumerable<KeyValuePair<string, string>> Attributes { get; }

		IEnumerable<IXmlElement> Elements { get; }
	}
}
