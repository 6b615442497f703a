/*
 * Writes a DataPort as one XML element. Scalars become attributes, written only when the port's
 * property info marks them Explicit. Ui, Doc, Security and Record follow as child elements, then
 * one "Parameter" element for each parameter. These are the same names that DataPort.Parser reads
 * back.
 */
using System;
using System.Xml;

namespace Ragtime.Metadata {
	partial class DataPort {
		public class Serializer: ISerializer<DataPort> {

			public void Serialize(String name, DataPort value, XmlWriter w) {
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}

			protected void SerializeAttributes(DataPort value, XmlWriter w) {
				
				// Guid and Boolean values go through XmlConvert, which gives culture-independent
				// XML text.
				if (value[_ => _.Id].Explicit)				
					w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				
				if (value[_ => _.DbName].Explicit)				
					w.WriteAttributeString("DbName", value.DbName);
				
				if (value[_ => _.Namespace].Explicit)				
					w.WriteAttributeString("Namespace", value.Namespace);
				
				if (value[_ => _.Class].Explicit)				
					w.WriteAttributeString("Class", value.Class);
				
				if (value[_ => _.Name].Explicit)				
					w.WriteAttributeString("Name", value.Name);
				
				if (value[_ => _.NameRu].Explicit)				
					w.WriteAttributeString("NameRu", value.NameRu);
				
				if (value[_ => _.NamePlural].Explicit)				
					w.WriteAttributeString("NamePlural", value.NamePlural);
				
				if (value[_ => _.Group].Explicit)				
					w.WriteAttributeString("Group", value.Group);
				
				if (value[_ => _.Internal].Explicit)				
					w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				
				
			}

			protected void SerializeElements(DataPort value, XmlWriter w) {
				// Child elements are written in a fixed order. The parser dispatches by element
				// name, so it does not depend on this order.
				new DataPortUi.Serializer().Serialize("Ui", value.Ui, w);
				
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				
				new Security.Serializer().Serialize("Security", value.Security, w);
				
				new DataClass.Serializer().Serialize("Record", value.Record, w);
				
				foreach (var i in value.Parameters)
					new Parameter.Serializer().Serialize("Parameter", i, w);
				
			}

		}
	}
}
