/*
 * Writes a built RefObject as one XML element. Scalar settings become attributes, written only
 * when ΞInfo marks them explicit. Nested parts become child elements, followed by one element per
 * collection member. The names written are those that Parser and the designer read back.
 */
using System;
using System.Xml;

namespace Ragtime.Metadata
{
	public partial class RefObject
	{
		// - Serializer
		
		public class Serializer : ISerializer<RefObject>
		{
			public void Serialize(string name, RefObject value, XmlWriter w)
			{
				// The caller picks the element name. AsXmlBytes passes the type name.
				w.WriteStartElement(name);
				SerializeAttributes(value, w);
				SerializeElements(value, w);
				w.WriteEndElement();
			}
			
			protected void SerializeAttributes(RefObject value, XmlWriter w) {
				// Only explicit settings are written, so defaults such as DbName "Main" or the
				// derived plural are left out and recomputed when read back. Guids and booleans
				// use XmlConvert formatting.
				if(value[_=>_.Id].Explicit) w.WriteAttributeString("Id", XmlConvert.ToString(value.Id));
				if(value[_=>_.DbName].Explicit) w.WriteAttributeString("DbName", value.DbName);
				if(value[_=>_.Namespace].Explicit) w.WriteAttributeString("Namespace", value.Namespace);
				if(value[_=>_.Class].Explicit) w.WriteAttributeString("Class", value.Class);
				if(value[_=>_.Name].Explicit) w.WriteAttributeString("Name", value.Name);
				if(value[_=>_.NamePlural].Explicit) w.WriteAttributeString("NamePlural", value.NamePlural);
				if(value[_=>_.Group].Explicit) w.WriteAttributeString("Group", value.Group);
				// The enum is written as its name, which ParseEnum reads back.
				if(value[_=>_.Hierarchy].Explicit) w.WriteAttributeString("Hierarchy", value.Hierarchy.ToString());
				if(value[_=>_.Internal].Explicit) w.WriteAttributeString("Internal", XmlConvert.ToString(value.Internal));
				if(value[_=>_.TrackHistory].Explicit) w.WriteAttributeString("TrackHistory", XmlConvert.ToString(value.TrackHistory));
				if(value[_=>_.UseAttachments].Explicit) w.WriteAttributeString("UseAttachments", XmlConvert.ToString(value.UseAttachments));
				if(value[_=>_.UseDiscussion].Explicit) w.WriteAttributeString("UseDiscussion", XmlConvert.ToString(value.UseDiscussion));
				if(value[_=>_.UseEditions].Explicit) w.WriteAttributeString("UseEditions", XmlConvert.ToString(value.UseEditions));
				if(value[_=>_.UseFulltextLookup].Explicit) w.WriteAttributeString("UseFulltextLookup", XmlConvert.ToString(value.UseFulltextLookup));
				if(value[_=>_.UseExternalRef].Explicit) w.WriteAttributeString("UseExternalRef", XmlConvert.ToString(value.UseExternalRef));
			}

			protected void SerializeElements(RefObject value, XmlWriter w) {
				// Single parts are written unconditionally, in the order Ui, Folder, Storage, Doc,
				// Security, StateModel.
				new RefObjectUi.Serializer().Serialize("Ui", value.Ui, w);
				new FieldNames.Serializer().Serialize("Folder", value.Folder, w);
				new TableStorage.Serializer().Serialize("Storage", value.Storage, w);
				new Documentation.Serializer().Serialize("Doc", value.Doc, w);
				new Security.Serializer().Serialize("Security", value.Security, w);
				new StateModel.Serializer().Serialize("StateModel", value.StateModel, w);
				// Each collection member gets a singular element name matching the Parser's
				// element cases.
				foreach(var i in value.Parameters) new Parameter.Serializer().Serialize("Parameter", i, w);
				foreach(var i in value.RootFieldGroups) new FieldGroup.Serializer().Serialize("FieldGroup", i, w);
				foreach(var i in value.Fields) new Field.Serializer().Serialize("Field", i, w);
				foreach(var i in value.TableParts) new TablePart.Serializer().Serialize("TablePart", i, w);
				foreach(var i in value.Indexes) new Index.Serializer().Serialize("Index", i, w);
				foreach(var i in value.Motions) new Motion.Serializer().Serialize("Motion", i, w);
			}
		}
	}
}
