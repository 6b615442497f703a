/*
 * Common read surface of a metadata object: database and display names, documentation, UI, raw XML
 * bytes, owner, header and CLR entity type. GetFields narrows fields by three optional flags, all
 * false by default. GetItem and GetCollection resolve a string path.
 */
using System;
using System.Collections.Generic;

namespace Ragtime.Metadata
{
  public interface IMetadataObject: IMetadataObjectBase
  {
    string DbName { get; }
    string NameRu { get; }
    string NamePlural { get; }
    IDocumentation Doc { get; }
    IMetadataUi Ui { get; }

    byte[] AsXmlBytes { get; }

    IMetadataObject Owner { get; }
    MetadataHeader GetHeader();
    Type EntityType { get; }
    IEnumerable<FieldBase> GetFields(bool @base = false, bool children = false, bool aux = false);
    Item GetItem(string path);
    Collection GetCollection(string path);
  }
}
