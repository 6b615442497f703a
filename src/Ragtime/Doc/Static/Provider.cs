/*
 * Serves documentation from a LiteDB-backed container and a Lucene index under the private
 * application directory, implementing IProvider. Pages, attachments, images and content are read
 * straight from the container. The hierarchy map, the list of roots and the list of books are kept
 * in a memory cache shared by all instances, and the index reader is opened once per process. Page
 * paths and hierarchy ids both come from the same walk up the node parent links.
 */
using LiteDB;
using Lucene.Net.Index;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ragtime.Doc.Static;




public class Provider : IProvider
{
    public Provider(LiteDatabase db)
    {
        var dir = System.IO.Path.Combine(Application.PrivateDirectory, "Doc.Index");
        Container = new Container(db, dir);
    }




    private readonly Container Container;

    /// <summary>
    /// Static, so every Provider instance returns the same reader once it has been opened.
    /// </summary>
    private static IndexReader _Reader;




    string IProvider.Id => GetType().FullName;



    (bool success, Guid pageRef) IProvider.GetPageRef(string pageId)
    {
        var page = Container.GetPageById(pageId);
        if (page is null) return (false, Guid.Empty);
        return (true, CreateRefFromPageId(page.Id));
    }

    (bool success, PageDto page) IProvider.GetPage(string pageId, bool editorMode)
    {
        var page = Container.GetPageById(pageId);
        if (page is null) return (false, null);
        PageContent content;
        // For pages with external content nothing is read from the container, and an empty
        // PageContent is used instead.
        if (!page.HasExternalContent)
            content = Container.GetPageContent(page.Id);
        else
            content = new PageContent();
        var attachments = Container.GetPageAttachments(pageId);

        // Null Links and Properties become empty arrays, null content bytes become an empty
        // string, and HierarchyId is the root node of the page's branch.
        var dto = new PageDto
        {
            Ref = CreateRefFromPageId(page.Id),
            Id = page.Id,
            Book = page.Book,
            Title = page.Title,
            HierarchyId = GetBranch(page?.Id).FirstOrDefault()?.Id,
            TableOfContents = content.TableOfContent?.Select(convert).ToArray(),
            Content = content.Content == null ? "" : Ragtime.Utils.FromUtf8(content.Content, true),
            Isolate = page.HasExternalContent,
            CommitDate = page.CommitDate,
            CommitAuthor = page.CommitAuthor,
            Links = (page.Links ?? new Link[0]).Select(e => new LinkDto { Title = e.Title, PageId = e.PageId }).ToArray(),
            Properties = (page.Properties ?? new Property[0]).Select(e => new PropertyDto { Name = e.Name, Value = e.Value }).ToArray(),
            Attachments = attachments.Select(e => new AttachmentDto { Name = e.Name, Title = e.Title, MimeType = e.MimeType, FileName = e.FileName }).ToArray(),
        };

        return (true, dto);

        // Recursively copies a table-of-contents entry and its children; null children stay null.
        static Tree<HeaderRefDto> convert(PageTocEntry e)
        {
            var item = new Tree<HeaderRefDto>
            {
                Value = new HeaderRefDto { Id = e.Id, Presentation = e.Title },
                Children = e.Children?.Select(convert).ToArray(),
            };
            return item;
        }
    }

    (bool success, IEnumerable<(string, string)> value) IProvider.GetPagePath(string pageId, bool editorMode)
    {
        // The pairs come root first, as node id and title; a page with no node gives failure.
        var branch = GetBranch(pageId);
        if (branch.Count == 0) return (false, null);
        return (true, branch.Select(e => (e.Id, e.Title)));
    }

    (bool success, HierarchyDto value) IProvider.GetHierarchy(string hierarchyId, bool editorMode)
    {
        // Builds a map from each node id to its child nodes and keeps it for 15 minutes of sliding
        // idle time. Every node gets an entry, so a leaf maps to an empty list. A parent's entry
        // is created on demand when a child is seen before its parent.
        var hierarchy = _Cache.GetOrCreate("Hierarchies", e =>
        {
            var map = new Dictionary<string, List<HierarchyNode>>();
            foreach (var node in Container.GetHierarchy())
            {
                if (!map.ContainsKey(node.Id))
                    map[node.Id] = new List<HierarchyNode>();

                if (!string.IsNullOrWhiteSpace(node.ParentId))
                {
                    if (!map.TryGetValue(node.ParentId, out var list))
                    {
                        list = new List<HierarchyNode>();
                        map[node.ParentId] = list;
                    }
                    list.Add(node);
                }
            }

            e.Value = map;
            e.SlidingExpiration = TimeSpan.FromMinutes(15);
            return map;
        });

        var node = Container.GetNode(hierarchyId);
        var book = Container.GetPageById(node?.PageId)?.Book;
        if (node is null) return (false, null);
        // A hidden node returns null and is filtered out, dropping its whole subtree; children are
        // ordered by Order, then Title.
        Tree<PageLinkDto> convert(HierarchyNode node)
        {
            if (node.Hidden) return null;
            var result = new Tree<PageLinkDto> { Value = new PageLinkDto { Id = node.PageId, Presentation = node.Title, NodeId = node.Id } };
            if (hierarchy.TryGetValue(node.Id, out var sublist))
                result.Children = sublist.OrderBy(e => e.Order).ThenBy(e => e.Title).Select(convert).Where(e => e != null).ToArray();
            return result;
        }
        // The tree has a single root, the requested node, and this provider never marks it
        // editable.
        var dto = new HierarchyDto
        {
            Tree = new[] { convert(node) },
            Book = book,
            Editable = false,
        };
        return (true, dto);
    }

    PageLinkDto[] IProvider.GetMainMenu(string[] subset, bool editorMode)
    {
        // The root nodes are cached for 15 minutes of sliding idle time. The books come from
        // GetBooks, narrowed to subset when one is given, and a root is kept only if its page
        // belongs to one of them.
        var list = _Cache.GetOrCreate("Hierarchy.Root", e =>
        {
            var list = Container.GetHierarchyRoots().ToArray();
            e.Value = list;
            e.SlidingExpiration = TimeSpan.FromMinutes(15);
            return list;
        });
        var books = GetBooks().Where(book => subset == null || subset.Contains(book));
        var nodes = list.Where(node => books.Contains(GetBook(node)));
        var result = nodes.OrderBy(e => e.Order).ThenBy(e => e.Title).Select(e => new PageLinkDto { Id = e.Id, Presentation = e.Title }).ToArray();
        return result;
    }

    (bool success, byte[] bytes) IProvider.GetAttachment(string pageId, string name, bool editorMode)
    {
        // The is var pattern binds the lookup result and tests it for null in one expression.
        if (Container.GetPageAttachment(pageId, name) is var attachment && attachment is null) return (false, null);
        return (true, attachment.Content);
    }

    (bool success, (Image image, byte[] bytes) result) IProvider.GetImage(string imageId)
    {
        if (Container.GetImageById(imageId) is var info && info is null) return (false, (null, null));
        var stream = new MemoryStream();
        Container.GetImageContent(imageId, stream);
        return (true, (info, stream.ToArray()));
    }

    (bool success, PageContent page) IProvider.GetPageContent(string pageId, bool editorMode)
    {
        if (Container.GetPageContent(pageId) is var page && page is null) return (false, null);
        return (true, page);
    }

    IndexReader IProvider.GetIndex()
    {
        // Double-checked locking: the outer check skips the lock once the reader exists, and the
        // inner one stops two threads from both opening it.
        if (_Reader is null)
        {
            lock (_ReaderLock)
            {
                if (_Reader is null)
                    _Reader = DirectoryReader.Open(Container.Index);
            }
        }
        return _Reader;
    }

    private static object _ReaderLock = new object();






    private static readonly IMemoryCache _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());



    /// <summary>
    /// Lists the container's books, filtered case-insensitively by the configured Books list, or
    /// all of them when none is configured; this cache entry has no expiration set.
    /// </summary>
    public string[] GetBooks() => _Cache.GetOrCreate("AllBooks", e =>
    {
        var set = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        var subset = Config.Get().Books?.ToHashSet(StringComparer.InvariantCultureIgnoreCase);
        foreach (var book in Container.GetBooks())
            if (subset is null || subset.Contains(book))
                set.Add(book);
        var result = set.ToArray();
        e.Value = result;
        return result;
    });








    /// <summary>
    /// Walks from the page's node up through ParentId links and then reverses the list, so a page C
    /// under B under A yields A, B, C. When no node is found for the page, the list is empty.
    /// </summary>
    private IReadOnlyList<HierarchyNode> GetBranch(string leafPageId)
    {
        var branch = new List<HierarchyNode>();
        var node = Container.GetNodeForPage(leafPageId);
        while (node != null)
        {
            branch.Add(node);
            if (node.ParentId is null)
                node = null;
            else
                node = Container.GetNode(node.ParentId);
        }
        branch.Reverse();
        return branch;
    }





    private string GetBook(HierarchyNode node) => Container.GetPageById(node.PageId)?.Book;





    /// <summary>
    /// The ref is computed by MurmurGuid from the UTF-8 bytes of the page id.
    /// </summary>
    private static Guid CreateRefFromPageId(string pageId)
    {
        return Ragtime.Utils.MurmurGuid(pageId.AsUtf8());
    }
}
