/*
 * Defines the JSON shapes sent to the documentation client, with Newtonsoft attributes giving each
 * member a camelCase name. The server and providers build pages, hierarchies and search results
 * from these types. Tree<T> nests values recursively, both for the page hierarchy and for a page's
 * table of contents. PageLinkDto is reused as a hierarchy node, a main-menu entry, a search hit
 * and a step of a search result's path.
 */
using Newtonsoft.Json;
using System;

namespace Ragtime.Doc;




public class AppInfoDto
{
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("icon")]
    public string Icon { get; set; }

    [JsonProperty("logo")]
    public string Logo { get; set; }

    [JsonProperty("extraPageInfo")]
    public bool ExtraPageInfo { get; set; }

    [JsonProperty("canEdit")]
    public bool CanEdit { get; set; }
}






public class LinkDto
{
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("pageId")]
    public string PageId { get; set; }
}




public class PropertyDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }
}





/// <summary>
/// Uses public fields rather than properties; Newtonsoft serializes public fields under these names
/// in the same way.
/// </summary>
public class AttachmentDto
{
    [JsonProperty("title")]
    public string Title;

    [JsonProperty("name")]
    public string Name;

    [JsonProperty("mimeType")]
    public string MimeType;

    [JsonProperty("fileName")]
    public string FileName;
}


public class PageLinkDto
{
    [JsonProperty("presentation")]
    public string Presentation { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("nodeId")]
    public string NodeId { get; set; }

    [JsonProperty("order")]
    public int Order { get; set; }
}


public class HeaderRefDto
{
    [JsonProperty("presentation")]
    public string Presentation { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}


public class PageDto
{
    [JsonProperty("ref")]
    public Guid Ref { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    /// <summary>
    /// The id of the first node of the page's branch, which is the root of the hierarchy that holds
    /// the page, or null when the page has no node.
    /// </summary>
    [JsonProperty("hierarchyId")]
    public string HierarchyId { get; set; }

    [JsonProperty("book")]
    public string Book { get; set; }

    [JsonProperty("tableOfContents")]
    public Tree<HeaderRefDto>[] TableOfContents { get; set; }

    [JsonProperty("content")]
    public string Content { get; set; }

    /// <summary>
    /// True when the page's content is held outside the container; the provider then reads no
    /// content for it.
    /// </summary>
    [JsonProperty("isolate")]
    public bool Isolate { get; set; }

    [JsonProperty("commitDate")]
    public DateTimeOffset CommitDate { get; set; }

    [JsonProperty("commitAuthor")]
    public string CommitAuthor { get; set; }

    [JsonProperty("links")]
    public LinkDto[] Links { get; set; }

    [JsonProperty("properties")]
    public PropertyDto[] Properties { get; set; }

    [JsonProperty("attachments")]
    public AttachmentDto[] Attachments { get; set; }
}






/// <summary>
/// Children may be null, as for table-of-contents entries that have no children, so readers must
/// check it before walking the tree.
/// </summary>
public class Tree<T>
{
    [JsonProperty("value")]
    public T Value;

    [JsonProperty("children")]
    public Tree<T>[] Children;
}



public class HierarchyDto
{
    [JsonProperty("tree")]
    public Tree<PageLinkDto>[] Tree;

    [JsonProperty("book")]
    public string Book;

    [JsonProperty("editable")]
    public bool Editable;

    [JsonProperty("providerId")]
    public string ProviderId;
}


/// <summary>
/// A successful search sets Items, and a query-parse failure sets Error instead.
/// </summary>
public class SearchResultDto
{
    [JsonProperty("items")]
    public SearchItemDto[] Items { get; set; }

    [JsonProperty("error")]
    public string Error { get; set; }
}


public class SearchItemDto
{
    [JsonProperty("page")]
    public PageLinkDto Page { get; set; }

    [JsonProperty("path")]
    public PageLinkDto[] Path { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("debug")]
    public string Debug { get; set; }
}
