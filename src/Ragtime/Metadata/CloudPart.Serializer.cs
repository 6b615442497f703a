/*
 * Writes a CloudPart as a single XML element named by the caller. All four properties are plain
 * strings written as attributes, each only when its recorded info is Explicit. There are no child
 * elements, so SerializeElements is empty but keeps the attributes-then-elements order.
 */
using System;
using System.Linq.Expressions;
using System.Xml;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class Serializer : ISerializer<CloudPart>
        {
            
            public void Serialize(string name, CloudPart value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }
            
            protected void SerializeAttributes(CloudPart value, XmlWriter w)
            {
                // The check reads the info recorded by Builder.Populate, and unmarked properties
                // are left off the element entirely.
                if (value[_ => _.Name].Explicit)
                    w.WriteAttributeString("Name", value.Name);
                
                if (value[_ => _.Caption].Explicit)
                    w.WriteAttributeString("Caption", value.Caption);
                
                if (value[_ => _.Icon].Explicit)
                    w.WriteAttributeString("Icon", value.Icon);
                
                if (value[_ => _.Type].Explicit)
                    w.WriteAttributeString("Type", value.Type);


            }
            
            protected void SerializeElements(CloudPart value, XmlWriter w)
            {
            }
        }
    }
}
#nullable restore
