using LiteDB;

namespace Ragtime.Doc.Static;




/// <summary>
/// A node of a book's page tree. ParentId is null or empty for a root; a hidden node is left out
/// together with its subtree. Siblings sort by Order, then Title.
/// </summary>
public class HierarchyNode
{
    [BsonId]
    public string Id { get; set; }

    public string ParentId { get; set; }

    public string PageId { get; set; }

    public string Title { get; set; }

    public int Order { get; set; }

    public bool Hidden { get; set; }
}
