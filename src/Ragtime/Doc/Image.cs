using LiteDB;

namespace Ragtime.Doc;




/// <summary>
/// An image shown in pages. The bytes are kept in the file storage; FilePath is the original file
/// name, whose extension gives the content type.
/// </summary>
public class Image
{
    [BsonId]
    public string Id { get; set; }

    public string FilePath { get; set; }
}
