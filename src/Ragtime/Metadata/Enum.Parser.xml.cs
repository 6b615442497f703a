/*
 * Fills an Enum.Builder from an XML element. Recognized child elements and attributes set the
 * builder's properties. Ui and Doc are handed to their own parsers, which write into the builder's
 * existing child builders. Each EnumMember element produces a new member builder that is appended
 * to Members. Both methods return true when they handled the name and false otherwise.
 */
using System;
using System.Xml.Linq;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public class Parser: Parser<Enum.Builder>
		{
			public Parser(): this(null, null)
			{
			}

			/// <summary>
			/// Without a target, a new builder owned by owner is created. The parameterless form
			/// creates one with no owner.
			/// </summary>
			public Parser(Enum.Builder target, ItemBuilder owner)
				: base(target ?? new Enum.Builder(owner))
			{
			}

			public override bool ParseElement(XElement value, XElement e)
			{
				// Child elements are matched only in the parent element's XML namespace. An Id
				// element in any other namespace is not recognized.
				var ns = value.Name.Namespace;
				if (e.Name == ns + "Id")
					{ _Target.Id.Value = ParseGuid(e.Value); return true; }
				// (else if)
				else if (e.Name == ns + "DbName")
					{ _Target.DbName.Value = e.Value; return true; }
				// (else if)
				else if (e.Name == ns + "Namespace")
					{ _Target.Namespace.Value = e.Value; return true; }
				// (else if)
				else if (e.Name == ns + "Class")
					{ _Target.Class.Value = e.Value; return true; }
				// (else if)
				else if (e.Name == ns + "Name")
					{ _Target.Name.Value = e.Value; return true; }
				// (else if)
				else if (e.Name == ns + "Group")
					{ _Target.Group.Value = e.Value; return true; }
				// (else if)
				else if (e.Name == ns + "Ui")
				{
					new MetadataUi.Parser(_Target.Ui, _Target)
						.Parse(e);
					return true;
				}
				// (else if)
				else if (e.Name == ns + "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target)
						.Parse(e);
					return true;
				}
				// (else if)
				else if (e.Name == ns + "Internal")
					{ _Target.Internal.Value = ParseBool(e.Value); return true; }
				// (else if)
				else if (e.Name == ns + "EnumMember")
				{
					// The member parser is given no target, so it creates a member builder owned
					// by this enum's builder. Appending it here keeps members in document order.
					_Target.Members.Add(new EnumMember.Parser(null, _Target).Parse(e));
					return true;
				}
				// (else if)
				else
					return false;
			}

			/// <summary>
			/// Dotted names such as "Doc.Summary" are split at the first dot, and the remainder
			/// goes to the child parser. Scalar names with a suffix throw ArgumentException, and so
			/// does a null name.
			/// </summary>
			public override bool ParseAttribute(string name, string value)
			{
				string name2 = null;
				var p = name?.IndexOf('.') ?? -1;
				if (p >= 0)
				{
					name2 = name.Substring(p + 1);
					name = name.Substring(0, p);
				}
				else
					name2 = null;
				if (name == null) throw new ArgumentException("name");
				if (name == "Id")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Id.Value = ParseGuid(value);
					return true;
				}
				// (else if)
				if (name == "DbName")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.DbName.Value = value;
					return true;
				}
				// (else if)
				if (name == "Namespace")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Namespace.Value = value;
					return true;
				}
				// (else if)
				if (name == "Class")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Class.Value = value;
					return true;
				}
				// (else if)
				if (name == "Name")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Name.Value = value;
					return true;
				}
				// (else if)
				if (name == "Group")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Group.Value = value;
					return true;
				}
				// (else if)
				if (name == "Ui")
				{
					// A new parser is created for each attribute. It writes straight into
					// _Target.Ui, so discarding it loses nothing.
					new MetadataUi.Parser(_Target.Ui, _Target)
						.ParseAttribute(name2, value)
					;
					return true;
				}
				// (else if)
				if (name == "Doc")
				{
					new Documentation.Parser(_Target.Doc, _Target)
						.ParseAttribute(name2, value)
					;
					return true;
				}
				// (else if)
				if (name == "Internal")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					_Target.Internal.Value = ParseBool(value);
					return true;
				}
				// (else if)
				return false;
			}
		}
	}
}
