/*
 * Holds an editable form of an enum description for a design tree. Scalar settings are browsable
 * properties, and Ui, Doc and the member list are child designer nodes. LoadElement and
 * LoadAttribute read values from a parsed XML tree. Each returns true when it recognized the name
 * and false otherwise, so unrecognized names are left to the caller. Child elements, and dotted
 * attribute names, are passed on to the matching child designer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Language.Xml;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public class Designer: DesignerBase, IDesignObject
		{
			/// <summary>
			/// The parameterless constructor leaves the caption null.
			/// </summary>
			public Designer(): this(null)
			{
			}

			#region Members

			MetadataUi.Designer ΞUi = new MetadataUi.Designer("Ui");
			Documentation.Designer ΞDoc = new Documentation.Designer("Doc");
			EnumMember.CollectionDesigner ΞMembers = new EnumMember.CollectionDesigner("Members");

			#endregion

			#region IDesignObject Members

			/// <summary>
			/// The children are added as Ui, Doc, Members, which is the order they appear under
			/// this node.
			/// </summary>
			public Designer(string caption)
			{
				this._Caption = caption;
				_Children.Add(ΞUi);
				_Children.Add(ΞDoc);
				_Children.Add(ΞMembers);
			}

			/// <summary>
			/// The image bytes are decoded only when the icon's data is requested, not when the
			/// icon is created.
			/// </summary>
			protected override Design.Icon GetIcon()
				=> new Design.Icon(ΞIconId
					, () => Convert.FromBase64String(
						"iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAA4UlEQVR4XqWTIQ7CMBiFX6EkCBAIAksWEHUIkqHAdYZwBi4wDQGHGJoENBfgEBgqUZBM4GYIgoQDTI4xQ9N065J9uv/r+7+0JI5jlIFAwy80iiIbgADAoCcEwCmyEa/Ljr2vR+jojj1mu2uRF5AOD5cP6Aj2AyQBTA3IPCwjh1KTRHVAhebJchY3VGoUz7OPz/2kb1BAFnpTH5a70TcoIsuaeAgOI8i0nTkSQmqSJa8jU6035XdgltVodUgCVIwNTJgaFAoIEyFMul2Vle6bF8D7s62w+YrhjyKLcGRQ+jt/ATbDVLQx9exMAAAAAElFTkSuQmCC")
					);

			/// <summary>
			/// Shows "?" until a Name has been loaded.
			/// </summary>
			protected override string GetCaption() => "Enum: " + (Name ?? "?");
			IDesignNode IDesignObject.Node { get => this; }

			#endregion

			#region Properties

			[Browsable(true), DescriptionAttribute("Id")]
			public Guid Id { get; set; }
			[Browsable(true), DescriptionAttribute("Имя БД")]
			public string DbName { get; set; }
			[Browsable(true), DescriptionAttribute("Пространство имен")]
			public string Namespace { get; set; }
			[Browsable(true), DescriptionAttribute("Класс (как часть пространства имен)")]
			public string Class { get; set; }
			[Browsable(true), DescriptionAttribute("Наименование")]
			public string Name { get; set; }
			[Browsable(true), DescriptionAttribute("Визуальная группа. Члены разделены прямым слешом (/)")]
			public string Group { get; set; }
			[Browsable(true), DescriptionAttribute("Только на сервере")]
			public bool Internal { get; set; }

			#endregion // Properties

			#region Read from file

			/// <summary>
			/// Element names map one to one onto properties. Each EnumMember element appends a new
			/// member designer and loads into it, so members keep document order.
			/// </summary>
			public override bool LoadElement(IXmlElement value, IXmlElement e)
			{
				if (e.Name == "Id")
				{
					Id = Parser.ParseGuid(e.Value);
					return true;
				}
				if (e.Name == "DbName")
				{
					DbName = e.Value;
					return true;
				}
				if (e.Name == "Namespace")
				{
					Namespace = e.Value;
					return true;
				}
				if (e.Name == "Class")
				{
					Class = e.Value;
					return true;
				}
				if (e.Name == "Name")
				{
					Name = e.Value;
					return true;
				}
				if (e.Name == "Group")
				{
					Group = e.Value;
					return true;
				}
				if (e.Name == "Ui")
				{
					ΞUi.Load(e);
					return true;
				}
				if (e.Name == "Doc")
				{
					ΞDoc.Load(e);
					return true;
				}
				if (e.Name == "Internal")
				{
					Internal = Parser.ParseBool(e.Value);
					return true;
				}
				if (e.Name == "EnumMember")
				{
					ΞMembers.Append().Load(e);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Splits the name at the first dot, so "Ui.Caption" becomes name "Ui" and name2
			/// "Caption", and name2 is forwarded to the Ui designer. Scalar properties throw
			/// ArgumentException when the name has a dotted suffix. A null name leaves p at -1 and
			/// then throws. Members has no attribute form, so it returns false.
			/// </summary>
			public override bool LoadAttribute(string name, string value)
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
					Id = Parser.ParseGuid(value);
					return true;
				}
				// (else if)
				if (name == "DbName")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					DbName = value;
					return true;
				}
				// (else if)
				if (name == "Namespace")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					Namespace = value;
					return true;
				}
				// (else if)
				if (name == "Class")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					Class = value;
					return true;
				}
				// (else if)
				if (name == "Name")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					Name = value;
					return true;
				}
				// (else if)
				if (name == "Group")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					Group = value;
					return true;
				}
				// (else if)
				if (name == "Ui")
				{
					ΞUi.LoadAttribute(name2, value);
					return true;
				}
				// (else if)
				if (name == "Doc")
				{
					ΞDoc.LoadAttribute(name2, value);
					return true;
				}
				// (else if)
				if (name == "Internal")
				{
					if (name2 != null) throw new ArgumentException("Bad name: {0}", name);
					Internal = Parser.ParseBool(value);
					return true;
				}
				// (else if)
				return false;
			}

			#endregion // Read from file

			/// <summary>
			/// Fixed identifier passed with the icon from GetIcon.
			/// </summary>
			static Guid ΞIconId = Guid.Parse("4d60b7bb-ac07-443c-85e7-45363c54b090");
		} // Designer 
	} // Enum
} // Ragtime.Metadata
