/*
 * Writes a Config as an XML element named by the caller. Scalar properties become attributes,
 * written only when their recorded property info is marked Explicit. Nested parts become child
 * elements, and each collection item becomes a repeated FieldGroup, Field or DataClass element.
 * These are the same names Config.Parser accepts.
 */
using System.Xml;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Serializer
		// -------------------------------------------------------------------------
		public partial class Serializer : ISerializer<Config>
		{
			public void Serialize(string name, Config value, XmlWriter w)
			{
				w.WriteStartElement(name);
				// Attributes are written before elements because XmlWriter only allows attributes
				// on the start tag, before any child content.
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			//  . . . . . . . .  . . . . . . . .  . . . . . . . .  . . . . . . . .  . . . . . . . .  . . . . . . . .  . . . . . . . .
			protected void SerializeAttributes(Config value, XmlWriter w)
			{
				// XmlConvert writes the Guid and the booleans in XML form, for example "true" and
				// "false", which the parser's ParseGuid and ParseBool read back.
				if(value[_ => _.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if(value[_ => _.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
				if(value[_ => _.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
				if(value[_ => _.Class].Explicit) w.WriteAttributeString("Class", value.Class);
				if(value[_ => _.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if(value[_ => _.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
				if(value[_ => _.Group].Explicit) w.WriteAttributeString("Group", value.Group);
				if(value[_ => _.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				if(value[_ => _.CanBeUser].Explicit) w.WriteAttributeString("CanBeUser", XmlConvert.ToString(value.CanBeUser));
			}

			protected void SerializeElements(Config value, XmlWriter w)
			{
				new MetadataUi.Serializer().Serialize("Ui", value.Ui, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new Security.Serializer().Serialize("Security", value.Security, w);
				new FieldNames.Serializer().Serialize("Key", value.Key, w);
				// A new serializer is created per item, and items are written in collection order.
				foreach(var c in value.RootFieldGroups) new FieldGroup.Serializer().Serialize("FieldGroup", c, w);
				foreach(var c in value.Fields) new Field.Serializer().Serialize("Field", c, w);
				foreach(var c in value.Children) new DataClass.Serializer().Serialize("DataClass", c, w);
			}
		}
	}
}
