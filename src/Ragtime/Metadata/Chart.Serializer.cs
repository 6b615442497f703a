/*
 * Writes a Chart as one XML element with the given name. Attributes come first and child elements
 * after, the order XmlWriter needs because attributes must precede content. Name, Type, Title and
 * AggFunction are written as attributes only when the chart's property info marks them Explicit,
 * and the enums are written by their ToString names. Fields is always written as a nested element
 * by the FieldNames serializer.
 */
using System;
using System.Linq.Expressions;
using System.Xml;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class Serializer : ISerializer<Chart>
        {
            
            public void Serialize(string name, Chart value, XmlWriter w)
            {
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }
            
            protected void SerializeAttributes(Chart value, XmlWriter w)
            {
                // The lambda is looked up in the property info filled by Builder.Populate. An
                // unmarked value is left out, so reading the XML back leaves that builder property
                // untouched.
                if (value[_ => _.Name].Explicit)
                    w.WriteAttributeString("Name", value.Name);
                
                if (value[_ => _.Type].Explicit)
                    w.WriteAttributeString("Type", value.Type.ToString());
                
                if (value[_ => _.Title].Explicit)
                    w.WriteAttributeString("Title", value.Title);
                
                if (value[_ => _.AggFunction].Explicit)
                    w.WriteAttributeString("AggFunction", value.AggFunction.ToString());


            }
            
            protected void SerializeElements(Chart value, XmlWriter w)
            {

                // Fields has no Explicit check and is written on every call.
                new FieldNames.Serializer().Serialize("Fields", value.Fields, w);
            }
        }
    }
}
#nullable restore
