namespace Ragtime.Doc;




/// <summary>
/// One heading of a page's table of contents; Id is the anchor within the page. Children is null
/// for a heading without subheadings.
/// </summary>
public class PageTocEntry
{
    public string Id { get; set; }

    public string Title { get; set; }

    public PageTocEntry[] Children { get; set; }
}
