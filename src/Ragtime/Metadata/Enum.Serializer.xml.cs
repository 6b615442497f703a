/*
 * Writes an Enum as one XML element. Scalar values become attributes, and Ui, Doc and each member
 * become child elements, in the shapes the parser reads back.
 */
using System;
using System.Xml;
using Ragtime;
using Ragtime.Metadata;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public class Serializer: ISerializer<Enum>
		{
			public void Serialize(string name, Enum value, XmlWriter w)
			{
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			/// <summary>
			/// An attribute is written only when the property info recorded at build time reports
			/// the value as explicit; other values are omitted.
			/// </summary>
			protected void SerializeAttributes(Enum value, XmlWriter w)
			{
				if (value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id)); // simple
				if (value[_ => _.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName); // simple
				if (value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace); // simple
				if (value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class); // simple
				if (value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name); // simple
				if (value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group); // simple
				if (value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal)); // simple
			}

			/// <summary>
			/// Ui and Doc are always written. Members follow in collection order, one EnumMember
			/// element each.
			/// </summary>
			protected void SerializeElements(Enum value, XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				foreach (var x1 in value.Members)
					new EnumMember.Serializer().Serialize("EnumMember", x1, w);
			}
		}
	}
}
