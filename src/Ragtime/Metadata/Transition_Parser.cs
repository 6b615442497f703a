/*
 * Transition.Parser reads a System.Xml.Linq description into a Transition.Builder. It is given an
 * existing builder or creates a new one under the given owner. Element and attribute values go
 * into the builder's Property.Value. Ui, BackUi and Doc are handed to new child parsers that write
 * into the builder's existing nested builders, with _Target as their owner. It returns false for
 * unknown names so the base Parser can handle them.
 */
using System;
using System.Xml.Linq;
using System.Linq.Expressions;

namespace Ragtime.Metadata
{
	using Collection = Ragtime.Metadata.Collection;
	
	
	
	using Icon = Ragtime.Metadata.Design.Icon;

	#region Parser

	// Переход
	public partial class Transition
	{

		// Разборщик xml-описания
		public class Parser : Parser<Transition.Builder>
		{
			// Конструктор
			public Parser() : this(null, null) { }

			// Конструктор
			public Parser(Builder target, ItemBuilder owner)
				: base(target != null ? target : new Builder(owner))
			{
            }
			public override bool ParseElement(XElement value, XElement e)
			{
				// Child element names are matched in the parent element's namespace, so a "Name"
				// child in another namespace is not matched.
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Id") { _Target.Id.Value = ParseGuid(e.Value); return true; }
				if (e.Name == ns + "Name") { _Target.Name.Value = e.Value; return true; }
				if (e.Name == ns + "BackName") { _Target.BackName.Value = e.Value; return true; }
				if (e.Name == ns + "From") { _Target.From.Value = e.Value; return true; }
				if (e.Name == ns + "To") { _Target.To.Value = e.Value; return true; }
				if (e.Name == ns + "Internal") { _Target.Internal.Value = ParseBool(e.Value); return true; }
				// A new parser is made for each Ui element, but every one writes into the same
				// _Target.Ui builder.
				if (e.Name == ns + "Ui") { new TransitionUi.Parser(_Target.Ui, _Target).Parse(e); return true; }
				if (e.Name == ns + "BackUi") { new TransitionUi.Parser(_Target.BackUi, _Target).Parse(e); return true; }
				if (e.Name == ns + "Doc") { new Documentation.Parser(_Target.Doc, _Target).Parse(e); return true; }
				if (e.Name == ns + "IsUser") { _Target.IsUser.Value = ParseBool(e.Value); return true; }
				if (e.Name == ns + "SignGathering") { _Target.SignGathering.Value = e.Value; return true; }
				return false;
			}

			public override bool ParseAttribute(string name, string value)
			{
				string suffix = null;
				// Splits at the first dot, for example "Doc.Summary" into "Doc" and suffix
				// "Summary".
				var j = (name != null) ? name.IndexOf('.') : -1;
				if (j >= 0)
				{
					suffix = name.Substring(j + 1);
					name = name.Substring(0, j);
				}
				else
					suffix = null;

				// A null name skips the split and throws here.
				if (name == null) throw new ArgumentException("name");

				// Scalar attributes reject any suffix, so "To.Extra" throws ArgumentException.
				if (name == "Id") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.Id.Value = ParseGuid(value); return true; }
				if (name == "Name") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.Name.Value = value; return true; }
				if (name == "BackName") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.BackName.Value = value; return true; }
				if (name == "From") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.From.Value = value; return true; }
				if (name == "To") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.To.Value = value; return true; }
				if (name == "Internal") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.Internal.Value = ParseBool(value); return true; }
				// The suffix, null for a plain "Ui", is passed to a child parser that writes into
				// the same nested builder.
				if (name == "Ui") { new TransitionUi.Parser(_Target.Ui, _Target).ParseAttribute(suffix, value); return true; }
				if (name == "BackUi") { new TransitionUi.Parser(_Target.BackUi, _Target).ParseAttribute(suffix, value); return true; }
				if (name == "Doc") { new Documentation.Parser(_Target.Doc, _Target).ParseAttribute(suffix, value); return true; }
				if (name == "IsUser") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.IsUser.Value = ParseBool(value); return true; }
				if (name == "SignGathering") { if (suffix != null) throw new ArgumentException("Bad name: {0}", name); _Target.SignGathering.Value = value; return true; }
				return false;
			}
		}
		#endregion Parser
	}
}
