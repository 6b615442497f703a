using System.Xml;
using System.Xml.XPath;

namespace Ragtime.Metadata
{
  /// <summary>Интерфейс сериализатора, чтобы без генериков обращаться к сериализатору</summary>
  public interface ISerializer<TItem>
  {
    /// <summary>
    /// Writes the item under the given element name.
    /// </summary>
    void Serialize(string name, TItem item, XmlWriter writer);
  }
}
