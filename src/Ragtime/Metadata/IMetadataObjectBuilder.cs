/*
 * Builder side of a metadata object. Identity and grouping are Property values, next to UI caption
 * and icon properties and documentation. Build turns an XElement source into the finished
 * IMetadataObject. FullName is a plain string, not a Property.
 */
using System;
using System.Xml.Linq;

namespace Ragtime.Metadata
{
  public interface IMetadataObjectBuilder : IBuilder
  {
    Property<Guid> Id { get; }
    Property<string> Name { get; }
    Property<string> Namespace { get; }
    Property<string> Class { get; }
    Property<string> Group { get; }
    string FullName { get; }
    IMetadataUiBuilder Ui { get; }
    Documentation.Builder Doc { get; }

    IMetadataObject Build(XElement source);
  }

  public interface IMetadataUiBuilder
  {
    Property<string> Caption { get; }
    Property<string> CaptionPlural { get; }
    Property<string> Icon { get; }
  }
}
