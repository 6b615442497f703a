using LiteDB;
using System;

namespace Ragtime.Doc.Static;




/// <summary>
/// A stored page: its header, links and properties. The body lives apart in PageContent under the
/// same id, unless HasExternalContent says it is kept elsewhere.
/// </summary>
public class Page
{
    [BsonId]
    public string Id { get; set; }

    public string Book { get; set; }

    public string Title { get; set; }

    public bool HasExternalContent { get; set; }

    public DateTime CommitDate { get; set; }

    public string CommitAuthor { get; set; }

    public Link[] Links { get; set; }

    public Property[] Properties { get; set; }
}
