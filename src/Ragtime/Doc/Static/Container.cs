using LiteDB;
using Lucene.Net.Index;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ragtime.Doc.Static;




/// <summary>
/// The static documentation store: pages, their contents, attachments, the page tree and images
/// in the application's LiteDB database, and the full-text index in a Lucene folder of its own.
/// </summary>
public class Container
{
    public readonly LiteDatabase Database;

    /// <summary>
    /// The Lucene folder of the pages' full-text index; an empty index is committed there on
    /// first use, so readers can always open it.
    /// </summary>
    public readonly Lucene.Net.Store.Directory Index;


    public Container(LiteDatabase db, string indexDirectory)
    {
        Database = db;
        System.IO.Directory.CreateDirectory(indexDirectory);
        Index = Lucene.Net.Store.FSDirectory.Open(indexDirectory);
        if (!DirectoryReader.IndexExists(Index))
        {
            var config = new IndexWriterConfig(Lucene.Net.Util.LuceneVersion.LUCENE_48, Service.DefaultAnalyzer);
            using (var writer = new IndexWriter(Index, config))
                writer.Commit();
        }
    }




    public Page GetPageById(string pageId) => pageId is null ? null : Pages.FindById(pageId);

    public PageContent GetPageContent(string pageId) => pageId is null ? null : Contents.FindById(pageId);

    public IEnumerable<Attachment> GetPageAttachments(string pageId) => Attachments.Find(e => e.PageId == pageId);

    public Attachment GetPageAttachment(string pageId, string name) => Attachments.FindOne(e => e.PageId == pageId && e.Name == name);

    /// <summary>
    /// Books named by any stored page, each once.
    /// </summary>
    public IEnumerable<string> GetBooks() => Pages.FindAll().Select(e => e.Book).Where(e => e != null).Distinct();




    public IEnumerable<HierarchyNode> GetHierarchy() => Nodes.FindAll();

    /// <summary>
    /// Nodes without a parent.
    /// </summary>
    public IEnumerable<HierarchyNode> GetHierarchyRoots() => Nodes.FindAll().Where(e => string.IsNullOrWhiteSpace(e.ParentId));

    public HierarchyNode GetNode(string nodeId) => nodeId is null ? null : Nodes.FindById(nodeId);

    public HierarchyNode GetNodeForPage(string pageId) => pageId is null ? null : Nodes.FindOne(e => e.PageId == pageId);




    public Image GetImageById(string imageId) => imageId is null ? null : Images.FindById(imageId);

    /// <summary>
    /// Writes the image bytes to the stream; nothing is written for an image without stored bytes.
    /// </summary>
    public void GetImageContent(string imageId, Stream stream)
    {
        var fileId = GetImageFileId(imageId);
        if (Database.FileStorage.Exists(fileId))
            Database.FileStorage.Download(fileId, stream);
    }




    private static string GetImageFileId(string imageId) => PREFIX + "--Images/" + imageId;

    private ILiteCollection<Page> Pages => Database.GetCollection<Page>(PREFIX + "__Pages");
    private ILiteCollection<PageContent> Contents => Database.GetCollection<PageContent>(PREFIX + "__Contents");
    private ILiteCollection<Attachment> Attachments => Database.GetCollection<Attachment>(PREFIX + "__Attachments");
    private ILiteCollection<HierarchyNode> Nodes => Database.GetCollection<HierarchyNode>(PREFIX + "__Hierarchy");
    private ILiteCollection<Image> Images => Database.GetCollection<Image>(PREFIX + "__Images");

    const string PREFIX = "Ragtime_Doc";
}
