/*
 * Pairs a design node with loading from a parsed XML element.
 */
using Microsoft.Language.Xml;

namespace Ragtime.Metadata.Design
{
    public interface IDesignObject
    {
        IDesignNode Node { get; }

        void Load(IXmlElement value);
    }
}
