using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Ru;
using Lucene.Net.Documents;
using Lucene.Net.Util;
using System;

namespace Ragtime.Doc;




/// <summary>
/// What every documentation index shares: one analyzer for writing and searching, and the
/// fields of an indexed page. PageRef, PageId and Book are stored whole for exact terms; Title and
/// Text are analyzed and stored, so hits can be highlighted.
/// </summary>
public static class Service
{
    /// <summary>
    /// Russian stemming with Russian stop words; words of other languages are only lowercased.
    /// Analyzers are thread-safe, so one instance serves all indexes.
    /// </summary>
    public static readonly Analyzer DefaultAnalyzer = new RussianAnalyzer(LuceneVersion.LUCENE_48);

    public static Field NewPageRefField(Guid pageRef) => new StringField("PageRef", pageRef.ToString(), Field.Store.YES);

    public static Field NewPageIdField(string pageId) => new StringField("PageId", pageId, Field.Store.YES);

    public static Field NewBookField(string book) => new StringField("Book", book, Field.Store.YES);

    public static Field NewTitleField(string title) => new TextField("Title", title, Field.Store.YES);

    public static Field NewTextField(string text) => new TextField("Text", text ?? "", Field.Store.YES);
}
