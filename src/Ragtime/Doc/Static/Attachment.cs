using LiteDB;

namespace Ragtime.Doc.Static;




/// <summary>
/// A file attached to a page. Name is unique within the page; Id joins page id and name.
/// </summary>
public class Attachment
{
    [BsonId]
    public string Id { get; set; }

    public string PageId { get; set; }

    public string Name { get; set; }

    public string Title { get; set; }

    public string MimeType { get; set; }

    public string FileName { get; set; }

    public byte[] Content { get; set; }
}
