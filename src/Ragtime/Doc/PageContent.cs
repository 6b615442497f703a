using LiteDB;

namespace Ragtime.Doc;




/// <summary>
/// The body of one page as served to the browser: the bytes with their MIME type and the file
/// extension used when the page is offered as a file. TableOfContent is null when the page has
/// none.
/// </summary>
public class PageContent
{
    [BsonId]
    public string PageId { get; set; }

    public string PageTitle { get; set; }

    public string MimeType { get; set; }

    public string FilenameExtension { get; set; }

    public byte[] Content { get; set; }

    public PageTocEntry[] TableOfContent { get; set; }
}
