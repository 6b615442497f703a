/*
 * Keeps a Lucene full-text index of pages on disk in step with page changes. Update and Remove key
 * entries by page reference and commit at once, through one lazily created shared writer, which
 * Reader also uses for near-real-time searches.
 */
using System;
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Store;

using Ragtime;

namespace Ragtime.Doc.Dynamic
{
public class Indexer
{
  // Public Static Methods
		
	public static void Update(
		Page page)
	{
		var doc = new Document();
		
		doc.Add(Service.NewPageRefField(page.Ref));
		doc.Add(Service.NewPageIdField(page.Id));
		doc.Add(Service.NewBookField(Book.GetBookId(page.BookRef)));
		
		if(page.Title.IsNotNullOrEmpty())
			doc.Add(Service.NewTitleField(page.Title));
		
		doc.Add(Service.NewTextField(page.GetText()));
		
		var term = new Term("PageRef", page.Ref.ToString());
		
		// UpdateDocument deletes every document whose PageRef term matches and then adds the new
		// one, so repeated updates leave one entry per page.
		Writer.UpdateDocument(term, doc);
		// Committed at once: uncommitted changes are lost when the process ends.
		Writer.Commit();
	}
	 
	public static void Remove(
		Guid pageRef)
	{
		var term = new Term("PageRef", pageRef.ToString());
		
		Writer.DeleteDocuments(term);
		Writer.Commit();
	}
	
	
	public static IndexReader Reader
	{ 
		// Passing true applies pending deletes, so removed pages do not appear in the new reader.
		get	{ return Writer.GetReader(true); }
	}
	
	static IndexWriter Writer
	{ 
		get	{ return _Writer.Cached(() =>
			{
				var p = Path.Combine(Application.PrivateDirectory, "Ragtime.Doc.Dynamic");
				
				System.IO.Directory.CreateDirectory(p);
				
				var analyzer = Service.DefaultAnalyzer;
				
				var directory = new MMapDirectory(p);
			
				var config = new IndexWriterConfig(Lucene.Net.Util.LuceneVersion.LUCENE_48, analyzer);
				
				return new IndexWriter(directory, config);
			});
		}
	}
	
	static Cache<IndexWriter> _Writer = new Cache<IndexWriter>();
}
}
