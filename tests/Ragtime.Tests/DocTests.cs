/*
 * Drives the documentation service of a running program through data-service calls and HTTP
 * endpoints: a static book read from a LiteDB store and a Lucene index, dynamic books built from
 * RefObject pages, search, moves, editions, archiving, removal, logging and book permissions. The
 * DocProgram fixture copies the program folder, writes the static book into the copy before the
 * program starts, gives the program its own database and logs in as admin, so every Call carries
 * that token. NewBook creates a dynamic book with two pages, uploads a generated .docx as the
 * first page's content and activates that page. Each test uses its own book names and search
 * words.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using LiteDB;
using Lucene.Net.Index;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The documentation server through the running program: a copy of the program folder whose
	/// LiteDB store and private folder hold one static book ("handbook"), its own database for the
	/// dynamic books, and the admin user's token for the calls.
	/// </summary>
	[Collection("doc")]
	public class DocTests : IClassFixture<DocTests.DocProgram>
	{
		/// <summary>
		/// Type ids passed as typeId to the Ragtime.RefObject calls for pages, books and roles.
		/// </summary>
		const string PageType = "b0400f35-e6a1-4a5b-8733-bc7b493c8668";
		const string BookType = "e08617fd-9902-40bb-a609-dc2e9655797e";
		const string RoleType = "2867dba4-923e-4538-a571-952676418c96";

		public sealed class DocProgram : IDisposable
		{
			/// <summary>
			/// ProcessId keeps concurrently running test processes on different databases; the same
			/// name also serves as the host id.
			/// </summary>
			public static readonly string Database = "ragtime_doc_" + Environment.ProcessId;
			public readonly string Folder = Path.Combine(Path.GetTempPath(), "ragtime-doc-tests-" + Guid.NewGuid().ToString("N"));
			public readonly TestProgram Program;
			public readonly string User;

			public DocProgram()
			{
				// The program runs from its own copy of the folder, so the static store and index
				// written into it stay out of the shared program's folder.
				TestProgram.CopyTo(Folder);
				var privateDirectory = Path.Combine(Folder, "private");
				// The store and index are written before TestProgram is started on this folder.
				WriteStaticBook(Path.Combine(Folder, "MyFirstApplication.db"), Path.Combine(privateDirectory, "Doc.Index"));

				// Its own database and host id (the prefix of its Redis keys), as the shared program has.
				ProgramFixture.NewDatabase(Database);
				Program = new TestProgram(Folder, new[] { "--ragtime:data:Db:Main:Database=" + Database,
					"--ragtime:host:Id=" + Database, "--ragtime:application:Directory=" + privateDirectory });
				// The database job of the new database (which makes the admin user) runs after the
				// program starts serving.
				try
				{
					// WaitForDatabase's result goes straight to Login, so the login happens only
					// after the database job has made the admin user; the admin password is empty.
					User = SecurityTests.Login(SecurityTests.WaitForDatabase(Program), SecurityTests.Admin, "");
				}
				catch
				{
					// xunit disposes no fixture whose constructor failed.
					Dispose();
					throw;
				}
			}

			/// <summary>The static store as a publisher leaves it: a root page with one child, an image, and their index.</summary>
			static void WriteStaticBook(string dbFile, string indexDirectory)
			{
				// Pages, contents, hierarchy nodes and images refer to each other only by these
				// string ids, and the collection names and the Ragtime_Doc--Images/<id> file id
				// are the ones the static-book test reads back through the program.
				using (var db = new LiteDatabase(dbFile))
				{
					db.GetCollection<Doc.Static.Page>("Ragtime_Doc__Pages").Upsert(new[]
					{
						new Doc.Static.Page { Id = "handbook", Book = "handbook", Title = "Handbook" },
						new Doc.Static.Page { Id = "handbook.tides", Book = "handbook", Title = "Tides" },
					});
					// Only the child page has content; the root page handbook has none.
					db.GetCollection<Doc.PageContent>("Ragtime_Doc__Contents").Upsert(new Doc.PageContent
					{
						PageId = "handbook.tides", PageTitle = "Tides", MimeType = "text/html", FilenameExtension = ".html",
						Content = "<p>The moon pulls the tides twice a day.</p>".AsUtf8(),
					});
					// Hierarchy nodes have their own ids n1 and n2; the menu, fetchHierarchy and
					// search paths answer with these node ids rather than page ids.
					db.GetCollection<Doc.Static.HierarchyNode>("Ragtime_Doc__Hierarchy").Upsert(new[]
					{
						new Doc.Static.HierarchyNode { Id = "n1", PageId = "handbook", Title = "Handbook" },
						new Doc.Static.HierarchyNode { Id = "n2", ParentId = "n1", PageId = "handbook.tides", Title = "Tides" },
					});
					db.GetCollection<Doc.Image>("Ragtime_Doc__Images").Upsert(new Doc.Image { Id = "moon", FilePath = "moon.png" });
					// These stored bytes are compared byte for byte by the image check in the last
					// test.
					db.FileStorage.Upload("Ragtime_Doc--Images/moon", "moon.png", new MemoryStream(new byte[] { 0x89, 0x50, 0x4E, 0x47 }));
				}
				Directory.CreateDirectory(indexDirectory);
				// The index is built with the service's own analyzer and field builders so the
				// program's searches match it; the page ref is a fresh Guid tied to no stored row.
				using (var writer = new IndexWriter(Lucene.Net.Store.FSDirectory.Open(indexDirectory),
					new IndexWriterConfig(Lucene.Net.Util.LuceneVersion.LUCENE_48, Doc.Service.DefaultAnalyzer)))
				{
					writer.AddDocument(new Lucene.Net.Documents.Document
					{
						Doc.Service.NewPageRefField(Guid.NewGuid()), Doc.Service.NewPageIdField("handbook.tides"),
						Doc.Service.NewBookField("handbook"), Doc.Service.NewTitleField("Tides"),
						Doc.Service.NewTextField("The moon pulls the tides twice a day."),
					});
					// Commit writes the added document to the index directory before the writer is
					// disposed.
					writer.Commit();
				}
			}

			public void Dispose()
			{
				Program.Dispose();
				// drop: true removes the database the constructor created; an IOException while
				// deleting the folder is ignored.
				ProgramFixture.NewDatabase(Database, drop: true);
				try { Directory.Delete(Folder, true); } catch (IOException) { }
			}
		}

		readonly DocProgram _Doc;
		public DocTests(DocProgram doc) => _Doc = doc;

		/// <summary>
		/// Every call goes out with the admin token obtained by the fixture.
		/// </summary>
		JToken Call(string service, string method, object parameters = null) => _Doc.Program.Call(service, method, parameters, _Doc.User);

		/// <summary>
		/// Asks for the first ten hits and returns only the items array.
		/// </summary>
		JToken Search(string word) => Call("Ragtime.Doc", "search", new { searchString = word, start = 0, count = 10 })["items"];

		/// <summary>A dynamic book "<paramref name="book"/>" with pages "book.a" and "book.b" under its root; "book.a" holds the docx.</summary>
		(JObject a, JObject b) NewBook(string book, string sentence)
		{
			// The book record comes first because the next call uses the book's root page
			// book.Root as the parent.
			Call("Ragtime.RefObject", "Write", new { typeId = BookType, data = new { Id = book, Description = book + " book" } });
			// CreateNew returns a new page that Write then saves with Id and Title; b is created
			// with createChild false next to a, so both end up under the root.
			var a = Write(Call("Ragtime.Doc.Dynamic.Page", "CreateNew", new { currentPageId = book + ".Root", createChild = true }), book + ".a", "Page A");
			var b = Write(Call("Ragtime.Doc.Dynamic.Page", "CreateNew", new { currentPageId = book + ".a", createChild = false }), book + ".b", "Page B");

			a["ContentType"] = 2;
			a["SourceFileName"] = "a.docx";
			// The source file name and the base64 .docx go into page a before UpdateContent reads
			// them.
			a["Source64"] = Convert.ToBase64String(Docx(sentence));
			// UpdateContent is called on a page, so it is posted as a raw batch call with a as
			// this; the changed page comes back in the result's this and is saved by the following
			// Write.
			var answer = _Doc.Program.Post(new { user = _Doc.User, calls = new[] { new { service = "Ragtime.Doc.Dynamic.Page", method = "UpdateContent", @params = new { }, @this = a } } });
			a = (JObject)Call("Ragtime.RefObject", "Write", new { typeId = PageType, data = answer["results"][0]["this"] });
			// After Activate the page becomes searchable, and the later tests about editions and
			// archiving depend on that.
			a = (JObject)Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = PageType, @ref = a["Ref"], name = "Activate" });
			return (a, b);
		}

		JObject Write(JToken page, string id, string title)
		{
			page["Id"] = id;
			page["Title"] = title;
			return (JObject)Call("Ragtime.RefObject", "Write", new { typeId = PageType, data = page });
		}

		static byte[] Docx(string sentence)
		{
			var stream = new MemoryStream();
			// Disposing the WordprocessingDocument writes the package into the stream, so ToArray
			// is called after the using.
			using (var doc = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
				doc.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new Paragraph(new Run(new Text(sentence)))));
			return stream.ToArray();
		}

		/// <summary>
		/// In editor mode the menu lists the book's root page by its page id; its nodeId is the id
		/// that fetchHierarchy accepts.
		/// </summary>
		string RootNode(string book) => (string)Call("Ragtime.Doc", "fetchMainMenu", new { editorMode = true }).Single(e => (string)e["id"] == book + ".Root")["nodeId"];

		[Fact]
		public void NewBookIsListedWithBothPagesAndTheDocxAsHtml()
		{
			var (a, _) = NewBook("atlas", "Glaciers carve deep valleys.");

			// Without editorMode the menu still lists the new book, with its description as
			// presentation.
			Assert.Contains(Call("Ragtime.Doc", "fetchMainMenu"), e => (string)e["id"] == "atlas.Root" && (string)e["presentation"] == "atlas book");
			var tree = Call("Ragtime.Doc", "fetchHierarchy", new { id = RootNode("atlas"), editorMode = true })["tree"][0];
			// a and b appear under the root in the order they were created.
			Assert.Equal(new[] { "atlas.a", "atlas.b" }, tree["children"].Select(e => (string)e["value"]["id"]));

			var page = Call("Ragtime.Doc", "fetchPage", new { id = "atlas.a" });
			Assert.Equal("Page A", (string)page["title"]);
			Assert.Equal("atlas", (string)page["book"]);
			// A dynamic page is isolated: its body comes through /$doc.content.
			Assert.True((bool)page["isolate"]);
			Assert.Contains("<p>Glaciers carve deep valleys.</p>", _Doc.Program.Get("/$doc.content?id=atlas.a"));
			// Editors get the source .docx back as the page's attachment "Content".
			var source = Convert.FromBase64String((string)Call("Ragtime.Doc", "getAttachment", new { pageId = "atlas.a", name = "Content", editorMode = true }));
			using (var docx = WordprocessingDocument.Open(new MemoryStream(source), false))
				Assert.Equal("Glaciers carve deep valleys.", docx.MainDocumentPart.Document.Body.InnerText);
		}

		[Fact]
		public void SearchFindsTheActivePageWithTheWordHighlighted()
		{
			NewBook("bestiary", "Narwhals sing under the ice.");

			// The lowercase query finds Narwhals, and the hit text marks the matched word with
			// <B>.
			var hit = Assert.Single(Search("narwhals"));
			Assert.Equal("bestiary.a", (string)hit["page"]["id"]);
			Assert.EndsWith("<B>Narwhals</B> sing under the ice.", (string)hit["text"]);
			// path runs from the book root down to the hit page.
			Assert.Equal(new[] { "bestiary.Root", "bestiary.a" }, hit["path"].Select(e => (string)e["id"]));
		}

		[Fact]
		public void PageMovedUnderTheOtherShowsThere()
		{
			var (a, _) = NewBook("compass", "North is up.");

			// refPageRef is the Ref of page a, so b becomes a's child and the root keeps a as its
			// only child.
			Call("Ragtime.Doc.Dynamic.Page", "PlacePage", new { pageId = "compass.b", refPageRef = a["Ref"], placeAsChild = true });

			var tree = Call("Ragtime.Doc", "fetchHierarchy", new { id = RootNode("compass"), editorMode = true })["tree"][0];
			var child = Assert.Single(tree["children"]);
			Assert.Equal("compass.a", (string)child["value"]["id"]);
			Assert.Equal("compass.b", (string)Assert.Single(child["children"])["value"]["id"]);
			// Not under itself or its own child.
			Assert.Throws<InvalidOperationException>(() =>
				Call("Ragtime.Doc.Dynamic.Page", "PlacePage", new { pageId = "compass.a", refPageRef = Call("Ragtime.Doc.Dynamic.Page", "GetById", new { pageId = "compass.b", editorMode = true })["Ref"], placeAsChild = true }));
		}

		[Fact]
		public void NewEditionReplacesTheSearchedTextWhenActivated()
		{
			var (a, _) = NewBook("diary", "Herons wait patiently.");

			// NewEdition makes a draft of the active page with Edition 2; the draft then takes the
			// same UpdateContent and Write steps as in NewBook, here with an HTML source.
			var draft = Call("Ragtime.RefObject", "NewEdition", new { typeId = PageType, @ref = a["Ref"] });
			Assert.Equal(2, (int)draft["Edition"]);
			draft["ContentType"] = 4;
			draft["Source64"] = Convert.ToBase64String("<p>Pelicans dive boldly.</p>".AsUtf8());
			var answer = _Doc.Program.Post(new { user = _Doc.User, calls = new[] { new { service = "Ragtime.Doc.Dynamic.Page", method = "UpdateContent", @params = new { }, @this = draft } } });
			draft = Call("Ragtime.RefObject", "Write", new { typeId = PageType, data = answer["results"][0]["this"] });
			// Until the draft is activated readers get the active edition.
			Assert.Single(Search("herons"));
			// Activating the draft replaces the indexed text, so the old word leaves the search
			// and the new one enters it.
			Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = PageType, @ref = draft["Ref"], name = "Activate" });

			Assert.Empty(Search("herons"));
			Assert.Equal("diary.a", (string)Assert.Single(Search("pelicans"))["page"]["id"]);
			Assert.Contains("Pelicans dive boldly.", _Doc.Program.Get("/$doc.content?id=diary.a"));
		}

		[Fact]
		public void ArchivedPageLeavesTheSearchAndReadersGetTheNotice()
		{
			var (a, _) = NewBook("glacier", "Moraines mark old ice.");

			Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = PageType, @ref = a["Ref"], name = "Archive" });
			Assert.Empty(Search("moraines"));
			// An archived page's content endpoint answers with the archive notice instead of the
			// body.
			Assert.Equal("Страница находится в архиве", _Doc.Program.Get("/$doc.content?id=glacier.a"));

			// BackToActive puts the page back into the search.
			Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = PageType, @ref = a["Ref"], name = "BackToActive" });
			Assert.Single(Search("moraines"));
		}

		[Fact]
		public void ClearedAndRemovedPagesLeaveTheSearch()
		{
			var (a, _) = NewBook("ember", "Sparks drift upward.");
			NewBook("flint", "Sparks fly sideways.");
			// Both books contain the word, so there are two hits before the changes.
			Assert.Equal(2, Search("sparks").Count());

			// ClearContent leaves ember.a with an empty body; Remove with deleteChildren false
			// removes flint.a but leaves its sibling flint.b.
			Call("Ragtime.Doc.Dynamic.Page", "ClearContent", new { @ref = a["Ref"] });
			Call("Ragtime.Doc.Dynamic.Page", "Remove", new { pageId = "flint.a", deleteChildren = false });

			Assert.Empty(Search("sparks"));
			Assert.Equal("", _Doc.Program.Get("/$doc.content?id=ember.a"));
			// A removed page is answered by fetchPage with the $error page.
			Assert.Equal("$error", (string)Call("Ragtime.Doc", "fetchPage", new { id = "flint.a" })["id"]);
			// The other page of the book stays; the root cannot be removed.
			Assert.Equal("flint.b", (string)Assert.Single(Call("Ragtime.Doc", "fetchHierarchy", new { id = RootNode("flint"), editorMode = true })["tree"][0]["children"])["value"]["id"]);
			// Removing the root is refused even when deleteChildren is true.
			Assert.Throws<InvalidOperationException>(() => Call("Ragtime.Doc.Dynamic.Page", "Remove", new { pageId = "flint.Root", deleteChildren = true }));
		}

		[Fact]
		public void UnknownPageGivesTheNotFoundPage()
		{
			var page = Call("Ragtime.Doc", "fetchPage", new { id = "no.such.page" });

			Assert.Equal("$error", (string)page["id"]);
			// The not-found page comes back with id $error and a notice as its content.
			Assert.Equal("Страница не найдена", (string)page["content"]);
		}

		[Fact]
		public void FetchedPageIsWrittenToTheLog()
		{
			Call("Ragtime.Doc", "fetchPage", new { id = "handbook.tides" });

			// The record is written after the answer.
			using (var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={DocProgram.Database};Username=ragtime;Password=ragtime"))
			using (var command = new Npgsql.NpgsqlCommand("select count(*) from \"Ragtime_Log\" where \"Op\" = $1 and \"TypePresentation\" like $2", db))
			{
				db.Open();
				command.Parameters.Add(new Npgsql.NpgsqlParameter { Value = Doc.Log.OpPageFetchedSuccess });
				command.Parameters.Add(new Npgsql.NpgsqlParameter { Value = "PageId: handbook.tides;%" });
				// Polls up to 50 times with 100 ms pauses, about five seconds, before the test
				// fails.
				for (var i = 0; (long)command.ExecuteScalar() == 0; i++)
				{
					Assert.True(i < 50, "no log record of the fetched page");
					System.Threading.Thread.Sleep(100);
				}
			}
		}

		[Fact]
		public void BookDeniedToTheUsersRoleGivesTheNoticeUntilTheUserIsGranted()
		{
			var suffix = Guid.NewGuid().ToString("N");
			// The fresh suffix keeps the role name and the user login distinct from any earlier
			// ones.
			var role = (string)Call("Ragtime.RefObject", "Write", new { typeId = RoleType, data = new { Name = "Читатель " + suffix } })["Ref"];
			var user = SecurityTests.NewUser(_Doc.Program, _Doc.User, "reader-" + suffix, "pw", role);
			// The role may not view the static book; the user's own grant overrides it.
			SetBookView(role, false);
			var reader = SecurityTests.Login(_Doc.Program, "reader-" + suffix, "pw");
			JToken Read(string method, object parameters = null) => _Doc.Program.Call("Ragtime.Doc", method, parameters, reader);

			var page = Read("fetchPage", new { id = "handbook.tides" });
			// While the view is denied, the page comes back with a security notice as content, the
			// menu hides node n1 and search finds nothing.
			Assert.Equal("Доступ к странице закрыт системой безопасности", (string)page["content"]);
			Assert.DoesNotContain(Read("fetchMainMenu"), e => (string)e["id"] == "n1");
			Assert.Empty(Read("search", new { searchString = "moon", start = 0, count = 10 })["items"]);

			SetBookView(user, true);
			Assert.Equal("<p>The moon pulls the tides twice a day.</p>", (string)Read("fetchPage", new { id = "handbook.tides" })["content"]);
			Assert.Contains(Read("fetchMainMenu"), e => (string)e["id"] == "n1");
			Assert.Single(Read("search", new { searchString = "moon", start = 0, count = 10 })["items"]);
		}

		/// <summary>
		/// Sets one action of the handbook permission object on ownerRef, which may be a role ref
		/// or a user ref, as both calls above show.
		/// </summary>
		void SetBookView(string ownerRef, bool enabled) =>
			Call("Ragtime.Security.PermissionObjectTree", "SetValues", new { ownerRef, values = new[] { new { PermissionObject = "Ragtime.Doc.Security/handbook",
				Actions = new[] { new { Id = "a4d23d1f-7d1a-43c2-8802-82bf7df1b6b0", Enabled = enabled } } } } });

		[Fact]
		public void StaticBookComesFromTheStoreWithItsHtmlImageAndIndex()
		{
			// /doc serves the documentation page shell.
			Assert.Contains("<title>Documentation</title>", _Doc.Program.Get("/doc"));
			Assert.Contains(Call("Ragtime.Doc", "fetchMainMenu"), e => (string)e["id"] == "n1" && (string)e["presentation"] == "Handbook");
			// The static book is addressed by its hierarchy node id n1, whereas dynamic books are
			// addressed by the root's nodeId from the menu.
			var tree = Call("Ragtime.Doc", "fetchHierarchy", new { id = "n1" })["tree"][0];
			Assert.Equal("handbook.tides", (string)Assert.Single(tree["children"])["value"]["id"]);

			var page = Call("Ragtime.Doc", "fetchPage", new { id = "handbook.tides" });
			Assert.Equal("<p>The moon pulls the tides twice a day.</p>", (string)page["content"]);
			// hierarchyId links the page back to its node n1.
			Assert.Equal("n1", (string)page["hierarchyId"]);

			var hit = Assert.Single(Search("moon"));
			Assert.Equal("The <B>moon</B> pulls the tides twice a day.", (string)hit["text"]);
			Assert.Equal(new[] { "n1", "n2" }, hit["path"].Select(e => (string)e["id"]));

			using (var http = new HttpClient())
			{
				var image = http.GetAsync(_Doc.Program.Url + "/$doc.image?id=moon").Result;
				// The media type is expected to follow from the stored file name moon.png.
				Assert.Equal("image/png", image.Content.Headers.ContentType.MediaType);
				Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image.Content.ReadAsByteArrayAsync().Result);
			}
		}
	}
}
