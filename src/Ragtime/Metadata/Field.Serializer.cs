/*
 * Writes a built Field as one XML element. The element holds the FieldBase attributes and then
 * this field's own explicitly set settings as attributes. After those come the FieldBase child
 * elements and then the Storage, Rules and Numerator sub-elements, each written by its own
 * serializer. Explicit flags are read through the Field indexer, which reads the ΞInfo records
 * that Builder.Populate sets.
 */
using System.Linq.Expressions;
using System.Xml;
#nullable enable

namespace Ragtime.Metadata
{
    public partial class Field
    {
        public class Serializer : FieldBase.Serializer, ISerializer<Field>
        {
            /// <summary>
            /// Attributes are written before child elements, as XmlWriter requires.
            /// </summary>
            public void Serialize(string name, Field value, XmlWriter w)
            {
                // The caller supplies the element name, so the same serializer can write a field
                // under any tag.
                w.WriteStartElement(name);
                SerializeAttributes(value, w);
                SerializeElements(value, w);
                w.WriteEndElement();
            }

            /// <summary>
            /// Only explicitly set values are written, so defaults are derived again when the XML
            /// is read back. Totals, Grouping and Pivoting are written only when they hold a value,
            /// since null has no attribute form.
            /// </summary>
            protected void SerializeAttributes(Field value, XmlWriter w)
            {
                // Shared FieldBase attributes are written before the attributes specific to Field.
                base.SerializeAttributes(value, w);
                // Explicit comes from the Field indexer, which looks up the ΞInfo entry set by
                // Builder.Populate for this property.
                if(value[_ => _.Expression].Explicit)
                    w.WriteAttributeString("Expression", value.Expression);
                // XmlConvert writes booleans as lowercase "true" or "false", the XML Schema form.
                if(value[_ => _.Default].Explicit)
                    w.WriteAttributeString("Default", XmlConvert.ToString(value.Default));
                if(value[_ => _.Unstable].Explicit)
                    w.WriteAttributeString("Unstable", XmlConvert.ToString(value.Unstable));
                if(value[_ => _.RowId].Explicit)
                    w.WriteAttributeString("RowId", XmlConvert.ToString(value.RowId));
                if(value[_ => _.FilterType].Explicit)
                    w.WriteAttributeString("FilterType", value.FilterType);
                if(value[_ => _.Totals].Explicit && value.Totals.HasValue)
                    w.WriteAttributeString("Totals", XmlConvert.ToString(value.Totals.Value));
                if(value[_ => _.Grouping].Explicit && value.Grouping.HasValue)
                    w.WriteAttributeString("Grouping", XmlConvert.ToString(value.Grouping.Value));
                if(value[_ => _.Pivoting].Explicit && value.Pivoting.HasValue)
                    w.WriteAttributeString("Pivoting", XmlConvert.ToString(value.Pivoting.Value));
                if(value[_ => _.AggFunctions].Explicit)
                    w.WriteAttributeString("AggFunctions", value.AggFunctions);
                // Enum settings are written by their ToString names rather than as numbers.
                if(value[_ => _.AggFunction].Explicit)
                    w.WriteAttributeString("AggFunction", value.AggFunction.ToString());
                if(value[_ => _.ChartDataType].Explicit)
                    w.WriteAttributeString("ChartDataType", value.ChartDataType.ToString());
                if(value[_ => _.FulltextLookup].Explicit)
                    w.WriteAttributeString("FulltextLookup", value.FulltextLookup.ToString());
                if(value[_ => _.DoNotUseReason].Explicit)
                    w.WriteAttributeString("DoNotUseReason", value.DoNotUseReason);
                if(value[_ => _.RecNo].Explicit)
                    w.WriteAttributeString("RecNo", XmlConvert.ToString(value.RecNo));
                if(value[_ => _.NonClonable].Explicit)
                    w.WriteAttributeString("NonClonable", XmlConvert.ToString(value.NonClonable));
            }

            /// <summary>
            /// The Storage, Rules and Numerator elements are written every time, whether or not
            /// anything in them was set explicitly.
            /// </summary>
            protected void SerializeElements(Field value, XmlWriter w)
            {
                // The element names Storage, Rules and Numerator match the names that GetChildItem
                // in Field resolves back to these nested items.
                base.SerializeElements(value, w);
                new FieldStorage.Serializer().Serialize("Storage", value.Storage, w);
                new FieldRules.Serializer().Serialize("Rules", value.Rules, w);
                new Numerator.Serializer().Serialize("Numerator", value.Numerator, w);
            }
        }
    }
}
