/*
 * Builds a metadata object from a LINQ to XML element.
 */
using System.Xml.Linq;

namespace Ragtime.Metadata
{
    public interface IBuilder
    {
        IMetadataObjectBase Build(XElement source);
    }
}
