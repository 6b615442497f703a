namespace Ragtime.Doc.Static;




/// <summary>
/// A link from a page to another page, by the target page id.
/// </summary>
public class Link
{
    public string Title { get; set; }

    public string PageId { get; set; }
}
