/*
 * Runs full-text queries over one or more Lucene index readers combined into a MultiReader,
 * limited to a fixed set of books. Search parses the query against the Text field and collects the
 * top hits up to the end of the requested window. Each hit becomes a SearchItemDto with a
 * highlighted title and text and a path fetched from the server. A query-parse error comes back as
 * a message instead of items.
 */
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Highlight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ragtime.Doc.Server;

public class Searcher
{
    private MultiReader _Reader;
    private readonly Server _Server;
    private readonly IEnumerable<string> _Books;

    public Searcher(Server server, IndexReader[] readers, IEnumerable<string> books)
    {
        _Server = server;
        _Reader = new MultiReader(readers);
        _Books = books;
    }

    public SearchResultDto Search(string searchString, int start, int count)
    {
        if (start < 0) throw new ArgumentException(nameof(start));
        if (count < 0) throw new ArgumentException(nameof(count));

        // Adds one SHOULD clause per book, so a document passes the filter when its Book term
        // equals any of them.
        var bookClauses = new BooleanQuery();
        foreach (var book in _Books)
            bookClauses.Add(new BooleanClause(new TermQuery(new Term("Book", book)), Occur.SHOULD));
        var filter = new QueryWrapperFilter(bookClauses);

        try
        {
            var analyzer = Service.DefaultAnalyzer;
            var parser = new Lucene.Net.QueryParsers.Flexible.Standard.StandardQueryParser(analyzer);
            var query = parser.Parse(searchString, "Text");
            var searcher = new IndexSearcher(_Reader);
            // Collects start + count hits and later skips start of them, capped at the index size
            // and kept at least 1 for an empty index. For example, start 20, count 10 and MaxDoc
            // 100 give 30 hits and return items 21 to 30. The long cast keeps the sum from
            // overflowing int.
            var numHits = (int)Math.Min((long)start + count, Math.Max(_Reader.MaxDoc, 1));
            var collector = TopScoreDocCollector.Create(numHits, true);
            searcher.Search(query, filter, collector);
            var scoreDocs = collector.GetTopDocs().ScoreDocs;
            var page = new List<SearchItemDto>(scoreDocs.Length);
            var highlighter = new Lucene.Net.Search.Highlight.Highlighter(new Lucene.Net.Search.Highlight.SimpleHTMLFormatter(), new Lucene.Net.Search.Highlight.QueryScorer(query));

            foreach (var hit in scoreDocs.Skip(start))
            {
                var doc_id = hit.Doc;
                var document = searcher.Doc(doc_id);
                var page_id = document.Get("PageId");

                var item = new SearchItemDto
                {
                    Page = new PageLinkDto { Id = page_id, Presentation = Highlight(doc_id, document, "Title", highlighter) },
                    Path = _Server.GetPagePath(page_id, false),
                    Text = Highlight(doc_id, document, "Text", highlighter),
                };
                page.Add(item);
            }

            var result = new SearchResultDto
            {
                Items = page.ToArray(),
            };
            return result;
        }
        catch (Lucene.Net.QueryParsers.Flexible.Core.QueryNodeException ex)
        {
            var result = new SearchResultDto
            {
                Error = "Ошибка в тексте запроса. (" + ex.Message + ")",
            };
            return result;
        }
    }





    /// <summary>
    /// Returns the first non-null fragment among up to 8 best fragments of the stored field, with
    /// matches marked by the HTML formatter, or null when there is none.
    /// </summary>
    private string Highlight(int docId, Document doc, string field, Lucene.Net.Search.Highlight.Highlighter highlighter)
    {
        var text = doc.Get(field);
        var tokenStream = TokenSources.GetAnyTokenStream(_Reader, docId, field, Service.DefaultAnalyzer);
        var frag = highlighter.GetBestTextFragments(tokenStream, text, false, 8);
        for (int j = 0; j < frag.Length; j++)
        {
            if (frag[j] != null)
                return frag[j].ToString();
        }
        return null;
    }

    private Searcher(Server server, IEnumerable<string> books)
    {
        _Server = server;
        _Books = books;
    }
}
