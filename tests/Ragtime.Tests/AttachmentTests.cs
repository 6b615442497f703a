/*
 * Each test drives the running program through service calls and HTTP, as the user returned by
 * SecurityTests.LoginWithReferenceBooks, and makes its own records with fresh codes. Records are
 * written through Ragtime.RefObject Write, which returns the stored record, including
 * server-filled fields such as Ref, Presentation and Size. Blobs are fetched over HTTP from
 * /ragtime/blob. Batch transitions, export and import run as jobs, which are polled through
 * Ragtime.Jobs.Manager until completed. Two tests change or lock rows straight in the PostgreSQL
 * database named by ProgramFixture.Database, and the export test starts a second program over a
 * newly made database.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Blobs, attachments, discussions, assignments, export/import and the job manager,
	/// through the data service of the running program, as the predefined administrator.
	/// </summary>
	[Collection("program")]
	public class AttachmentTests
	{
		/// <summary>
		/// Ids passed as typeId to the RefObject service and as OwnerTypeId or Type values inside
		/// records.
		/// </summary>
		static readonly Guid MaterialType = new Guid("b183f792-a4e8-4b08-907b-267725d86457");
		static readonly Guid OkeiType = new Guid("3b879463-f03c-4940-a229-adfb0dfc3b97");
		static readonly Guid AttachmentType = new Guid("f8bb1fcb-e30f-4748-a491-8f38475bcd3c");
		static readonly Guid AttachmentKindType = new Guid("e107b019-47a4-41c5-a35a-52fec13c5160");
		static readonly Guid DiscussionType = new Guid("eccdfcc5-4f6e-4db1-9aca-e2dbb82383d4");
		static readonly Guid AssignmentType = new Guid("6555413e-dfc8-4321-a0ff-f5c5da407e34");
		const string Docx = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
		/// <summary>
		/// Method name of the Discussion service's list query: "Query" followed by DiscussionType
		/// written without dashes; it takes a filter of field, operator and value.
		/// </summary>
		const string ListDiscussions = "Queryeccdfcc54f6e4db19acae2dbb82383d4";

		readonly TestProgram _Program;
		readonly string _User;

		public AttachmentTests(ProgramFixture fixture)
		{
			_Program = fixture.Program;
			// xUnit builds a new instance for each test, so each test logs in once, here, and uses
			// that user for all its calls.
			_User = SecurityTests.LoginWithReferenceBooks(_Program);
		}

		JToken Call(string service, string method, object parameters = null) => _Program.Call(service, method, parameters, _User);

		static JObject Write(TestProgram program, string user, Guid typeId, JObject data) =>
			(JObject)program.Call("Ragtime.RefObject", "Write", new { typeId, data }, user);

		JObject Write(Guid typeId, JObject data) => Write(_Program, _User, typeId, data);

		/// <summary>
		/// The first 10 hex digits of a new GUID, so that records written by different tests and
		/// runs differ in Code.
		/// </summary>
		static string NewCode() => Guid.NewGuid().ToString("N").Substring(0, 10);

		JObject NewMaterial(string name)
		{
			// Each material gets a unit of its own, referenced through OkeiRef; the export test
			// counts on this pair when it expects 4 records for 2 materials.
			var unit = Write(OkeiType, new JObject { ["Name"] = "kg", ["Code"] = NewCode() });
			return Write(MaterialType, new JObject { ["Name"] = name, ["Code"] = NewCode(), ["OkeiRef"] = unit["Ref"], ["Price"] = 12.5m });
		}

		/// <summary>
		/// The body is read into bytes before the client is disposed; the response is handed back
		/// only for its headers.
		/// </summary>
		static byte[] GetBlob(TestProgram program, JToken id, out HttpResponseMessage response)
		{
			using (var http = new HttpClient())
			{
				response = http.GetAsync(program.Url + "/ragtime/blob?id=" + id + "&action=download").Result;
				return response.Content.ReadAsByteArrayAsync().Result;
			}
		}

		/// <summary>The job's info once it is completed, with its whole log.</summary>
		static JObject WaitForJob(TestProgram program, string user, JToken jobId)
		{
			// Up to 600 polls 100 ms apart, about a minute; each poll asks for the result and the
			// log from its first entry, so the returned info carries both.
			for (var i = 0; i < 600; i++)
			{
				var info = (JObject)program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId, result = true, logStart = 0 }, user);
				if ((bool)info["Completed"])
					return info;
				Thread.Sleep(100);
			}
			throw new TimeoutException("job " + jobId + " did not complete");
		}

		[Fact]
		public void UploadedFileComesBackByteForByteWithItsNameOnce()
		{
			// Zero, 255 and a CR LF pair are included, so any text decoding or newline translation
			// on the way would change the bytes.
			var bytes = new byte[] { 0, 1, 2, 255, 254, (byte)'a', 13, 10 };
			var id = (string)_Program.Call("Ragtime.Blob", "Upload", new { data = Convert.ToBase64String(bytes) });

			using (var http = new HttpClient())
			{
				// The filename parameter becomes the name in Content-Disposition.
				var response = http.GetAsync(_Program.Url + "/ragtime/blob?id=" + id + "&filename=report.bin&action=download").Result;
				Assert.Equal(bytes, response.Content.ReadAsByteArrayAsync().Result);
				Assert.Equal("application/octet-stream", response.Content.Headers.ContentType.MediaType);
				Assert.Equal("attachment; filename=\"report.bin\"", response.Content.Headers.GetValues("Content-Disposition").Single());

				// an uploaded blob is not durable: it is read once, then gone
				Assert.False(http.GetAsync(_Program.Url + "/ragtime/blob?id=" + id).Result.IsSuccessStatusCode);
			}
		}

		/// <summary>
		/// The package is written into the stream only when the document is disposed, which is why
		/// ToArray comes after the inner using ends.
		/// </summary>
		static byte[] MakeDocx(string title, string text, string cell)
		{
			using (var stream = new MemoryStream())
			{
				using (var doc = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
				{
					doc.AddMainDocumentPart().Document = new Document(new Body(
						new Paragraph(new Run(new Text(text))),
						new Paragraph(new Run(new RunProperties(new Bold()), new Text("bold part"))),
						new Table(new TableRow(new TableCell(new Paragraph(new Run(new Text(cell))))))));
					// The core property title is what the preview is expected to show as the HTML
					// title.
					doc.PackageProperties.Title = title;
				}
				return stream.ToArray();
			}
		}

		[Fact]
		public void DocxAttachedToMaterialPreviewsAsHtmlAndSignalsItsOwner()
		{
			var material = NewMaterial("Preview steel");
			var kind = Write(AttachmentKindType, new JObject { ["Name"] = "Specification", ["Code"] = NewCode() });
			var docx = MakeDocx("Spec sheet", "Steel grade 20", "Cell A1");

			// a client subscribed to the owner's attachments hears of the new one
			var key = $"Attachments.For({material["Ref"]})";
			// Sync posts one batch call under this appInstanceId; the first call must be empty and
			// serves as the baseline, and after the write the entry for the key must carry 1.
			var appInstanceId = Guid.NewGuid().ToString();
			JToken Sync() => _Program.Post(new { user = _User, appInstanceId, calls = new[] { new { service = "Ragtime.Signal", method = "Sync", @params = new { keys = new[] { key } } } } })["results"][0]["result"];
			Assert.Empty(Sync());

			// Draft must be true when an attachment is created (see NewAttachmentMustBeDraft);
			// Data2 carries the file as base64, and the Size returned equals its byte count.
			var attachment = Write(AttachmentType, new JObject
			{
				["OwnerRef"] = material["Ref"],
				["OwnerTypeId"] = MaterialType,
				["TypeRef"] = kind["Ref"],
				["FileName"] = "spec.docx",
				["MimeType"] = Docx,
				["Draft"] = true,
				["Data2"] = Convert.ToBase64String(docx),
			});
			Assert.Equal(docx.Length, (int)attachment["Size"]);
			Assert.Equal("Specification", (string)attachment["Presentation"]);
			Assert.Equal(1, (int)Sync().Single(s => (string)s["key"] == key)["data"]);

			// GetPreviewData gives the converted HTML as base64; the checks expect the package
			// title in title, the plain run in p, the bold run in b, and the cell text somewhere
			// after the first td.
			var html = Encoding.UTF8.GetString(Convert.FromBase64String((string)Call("Ragtime.RefObject.Attachment", "GetPreviewData", new { @ref = attachment["Ref"] })));
			Assert.Contains("<title>Spec sheet</title>", html);
			Assert.Contains("<p>Steel grade 20</p>", html);
			Assert.Contains("<b>bold part</b>", html);
			Assert.Contains("Cell A1", html.Substring(html.IndexOf("<td>")));

			// GetPreviewBlob and GetData give blob ids; the first serves the same HTML as
			// text/html, the second the original bytes under the attachment's FileName.
			var preview = GetBlob(_Program, Call("Ragtime.RefObject.Attachment", "GetPreviewBlob", new { @ref = attachment["Ref"] }), out var response);
			Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
			Assert.Equal(html, Encoding.UTF8.GetString(preview));

			Assert.Equal(docx, GetBlob(_Program, Call("Ragtime.RefObject.Attachment", "GetData", new { @ref = attachment["Ref"] }), out response));
			Assert.Contains("spec.docx", response.Content.Headers.GetValues("Content-Disposition").Single());
		}

		[Fact]
		public void NewAttachmentMustBeDraft()
		{
			var material = NewMaterial("Final steel");
			var kind = Write(AttachmentKindType, new JObject { ["Name"] = "Act", ["Code"] = NewCode() });
			// The service reports a refused write as an InvalidOperationException, and the message
			// is matched only on a fragment of the server's text.
			var error = Assert.Throws<InvalidOperationException>(() => Write(AttachmentType, new JObject
			{
				["OwnerRef"] = material["Ref"],
				["OwnerTypeId"] = MaterialType,
				["TypeRef"] = kind["Ref"],
				["FileName"] = "a.txt",
				["MimeType"] = "text/plain",
				["Draft"] = false,
				["Data2"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("final")),
			}));
			Assert.Contains("не являющееся черновиком", error.Message);
		}

		[Fact]
		public void NonDraftAttachmentTakesACommentChangeButNotNewData()
		{
			var material = NewMaterial("Signed steel");
			var kind = Write(AttachmentKindType, new JObject { ["Name"] = "Certificate", ["Code"] = NewCode() });
			var attachment = Write(AttachmentType, new JObject
			{
				["OwnerRef"] = material["Ref"],
				["OwnerTypeId"] = MaterialType,
				["TypeRef"] = kind["Ref"],
				["FileName"] = "c.txt",
				["MimeType"] = "text/plain",
				["Draft"] = true,
				["Data2"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("first")),
			});
			// the owner left its draft state (as a transition of a document with a state model does)
			using (var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={ProgramFixture.Database};Username=ragtime;Password=ragtime"))
			{
				db.Open();
				// The update goes around the service; the count of 1 confirms that the Ref matched
				// exactly one row.
				using var command = new Npgsql.NpgsqlCommand("update \"Ragtime_Attachment\" set \"Draft\" = false where \"Ref\" = @ref", db);
				command.Parameters.AddWithValue("ref", Guid.Parse((string)attachment["Ref"]));
				Assert.Equal(1, command.ExecuteNonQuery());
			}
			JObject Read() => (JObject)Call("Ragtime.RefObject", "Get", new { typeId = AttachmentType, @ref = attachment["Ref"] });

			var changed = Read();
			changed["Comment"] = "checked";
			changed["Data2"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("second"));
			// Changing Comment and Data2 together is refused as a whole.
			var error = Assert.Throws<InvalidOperationException>(() => Write(AttachmentType, changed));
			Assert.Contains("не являющееся черновиком", error.Message);

			// the record as read (without its file data) with only the comment changed
			var commented = Read();
			commented["Comment"] = "checked";
			Assert.Equal("checked", (string)Write(AttachmentType, commented)["Comment"]);
		}

		JArray Discussion(JToken objectRef) => (JArray)Call("Ragtime.RefObject.Discussion", ListDiscussions, new { filter = new object[] { "ObjectRef", "==", objectRef } });

		[Fact]
		public void DiscussionMessageIsListedForItsRecordAndRemoved()
		{
			var material = NewMaterial("Talk steel");
			var other = NewMaterial("Quiet steel");
			var message = Write(DiscussionType, new JObject { ["ObjectRef"] = material["Ref"], ["Text"] = "Is grade 20 in stock?" });
			// Presentation is the author's name followed by the text twice, joined by ": ".
			Assert.Equal("Администратор системы: Is grade 20 in stock?: Is grade 20 in stock?", (string)message["Presentation"]);

			Assert.Equal("Is grade 20 in stock?", (string)Discussion(material["Ref"]).Single()["Text"]);
			Assert.Empty(Discussion(other["Ref"]));

			// KillSingle takes the record as @this rather than as params; Post reports a failed
			// call in results[0].error instead of throwing, hence the null check.
			var answer = _Program.Post(new { user = _User, calls = new[] { new { service = "Ragtime.RefObject.Discussion", method = "KillSingle", @params = new { }, @this = message } } });
			Assert.Null(answer["results"][0]["error"]);
			Assert.Empty(Discussion(material["Ref"]));
		}

		[Fact]
		public void DiscussionMessageIsNotEditedOnceANewerOneIsLeft()
		{
			var material = NewMaterial("Edited steel");
			var first = Write(DiscussionType, new JObject { ["ObjectRef"] = material["Ref"], ["Text"] = "First" });
			first["Text"] = "First, corrected";
			// The returned record replaces the local one, so later writes start from the stored
			// state.
			first = Write(DiscussionType, first);
			// The pause makes the second message come strictly after the first.
			Thread.Sleep(20);
			Write(DiscussionType, new JObject { ["ObjectRef"] = material["Ref"], ["Text"] = "Second" });

			first["Text"] = "First, again";
			var error = Assert.Throws<InvalidOperationException>(() => Write(DiscussionType, first));
			Assert.Contains("уже оставлена более новая", error.Message);
			// The refused write leaves the corrected text in place.
			Assert.Contains(Discussion(material["Ref"]), m => (string)m["Text"] == "First, corrected");
		}

		JObject Transition(JObject assignment, string name) =>
			(JObject)Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = AssignmentType, @ref = assignment["Ref"], name });

		JObject NewAssignment(string content)
		{
			var me = Call("Ragtime.Security.User", "GetCurrent");
			return Write(AssignmentType, new JObject { ["Content"] = content, ["Type"] = MaterialType, ["ExecutorRef"] = me["Ref"] });
		}

		[Fact]
		public void AssignmentMovesThroughItsStatesAndRefusesMovesNotAllowed()
		{
			var assignment = NewAssignment("Count the stock");
			Assert.Equal(0, (int)assignment["_State"]); // Draft

			var error = Assert.Throws<InvalidOperationException>(() => Transition(assignment, "Accept"));
			Assert.Equal("Нельзя выполнить переход 'Принять' из состояния 'Черновик'", error.Message);

			// Traced: Draft 0, Create gives 1, Accept gives 2, Execute gives 4; Execute is refused
			// from 1 and Reject from 4, while Reject from 1 gives 3. Error messages use the
			// display names of transitions and states.
			assignment = Transition(assignment, "Create");
			Assert.Equal(1, (int)assignment["_State"]);
			Assert.Throws<InvalidOperationException>(() => Transition(assignment, "Execute"));
			assignment = Transition(assignment, "Accept");
			Assert.Equal(2, (int)assignment["_State"]);
			assignment = Transition(assignment, "Execute");
			Assert.Equal(4, (int)assignment["_State"]);
			Assert.Throws<InvalidOperationException>(() => Transition(assignment, "Reject"));

			var rejected = Transition(NewAssignment("Paint the shelf"), "Create");
			Assert.Equal(3, (int)Transition(rejected, "Reject")["_State"]);
		}

		[Fact]
		public void BatchTransitionJobReportsProgressAndResultAndStopsWhenCancelled()
		{
			var me = Call("Ragtime.Security.User", "GetCurrent");
			var writes = Enumerable.Range(0, 150).Select(i => new
			{
				service = "Ragtime.RefObject",
				method = "Write",
				@params = new { typeId = AssignmentType, data = new { Content = "Task " + i, Type = MaterialType, ExecutorRef = me["Ref"] } }
			}).ToArray();
			// All 150 writes go in one batch, and the refs are taken in the order of the results.
			var refs = _Program.Post(new { user = _User, calls = writes })["results"].Select(r => r["result"]["Ref"]).ToArray();

			// a small job runs to its end and gives its result
			var jobId = Call("Ragtime.RefObject.BatchTransition", "Start", new { typeId = AssignmentType, refs = refs.Take(3), transition = "Create" });
			var info = WaitForJob(_Program, _User, jobId);
			Assert.Equal("Групповой переход", (string)info["Title"]);
			Assert.False((bool)info["Failed"]);
			// Result is a JSON string whose content is itself a JSON string, hence the parse
			// followed by the cast to string.
			Assert.Equal("\nОбработка завершена\nУспешно обработано: 3\nНе обработано: 0", (string)JToken.Parse((string)info["Result"]));

			// a long one reports what it works on while it runs (at most once a second), and stops when cancelled;
			// a row that it is to write stays locked till it has run for a second, another till it is cancelled
			Npgsql.NpgsqlConnection Hold(JToken @ref)
			{
				var db = new Npgsql.NpgsqlConnection($"Host=127.0.0.1;Database={ProgramFixture.Database};Username=ragtime;Password=ragtime");
				db.Open();
				using var command = new Npgsql.NpgsqlCommand("select 1 from \"Ragtime_Assignment\" where \"Ref\" = @ref for update", db, db.BeginTransaction());
				command.Parameters.AddWithValue("ref", Guid.Parse((string)@ref));
				command.ExecuteNonQuery();
				return db;
			}
			// refs[10] and refs[20] are in the job's list (positions 7 and 17 after Skip(3)). The
			// job waits on the first until it is released after about 1.1 s, then runs on to the
			// second, which keeps it from finishing before Cancel.
			using var first = Hold(refs[10]);
			using var second = Hold(refs[20]);
			jobId = Call("Ragtime.RefObject.BatchTransition", "Start", new { typeId = AssignmentType, refs = refs.Skip(3), transition = "Create" });
			Thread.Sleep(1100);
			first.Close();
			// Polls every 10 ms, up to about 10 s, until Message is set; the job must not complete
			// meanwhile.
			for (var i = 0; ; i++)
			{
				info = (JObject)Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId });
				Assert.False((bool)info["Completed"]);
				if ((string)info["Message"] != null)
					break;
				Assert.True(i < 1000);
				Thread.Sleep(10);
			}
			Assert.StartsWith("Task ", (string)info["Message"]);
			Assert.Equal(JTokenType.Null, info["Result"].Type);
			Call("Ragtime.Jobs.Manager", "Cancel", new { jobId });
			// The second lock is released only after Cancel, so the job sees the request when it
			// resumes.
			second.Close();

			info = WaitForJob(_Program, _User, jobId);
			Assert.True((bool)info["CancellationRequested"]);
			Assert.Contains(info["Log"], l => (string)l["Text"] == "Запрошена отмена работы");
			var result = (string)JToken.Parse((string)info["Result"]);
			Assert.Contains("Обработка прервана", result);
			// The count after "Успешно обработано: " must be between 1 and 146: of the 147 rows in
			// the job, at least one was done and at least one was not.
			var done = int.Parse(result.Split("Успешно обработано: ")[1].Split('\n')[0]);
			Assert.InRange(done, 1, refs.Length - 4);
			var states = Call("Ragtime.RefObject.BatchTransition", "GetStates", new { typeId = AssignmentType, refs });
			// The comparison is element by element, so GetStates must give each distinct state
			// once: both 0 (left undone) and 1 (done by the job or by the first small job).
			Assert.Equal(new[] { 0, 1 }, states.Select(s => (int)s).OrderBy(s => s));
		}

		[Fact]
		public void ExportedMaterialsImportIntoAnEmptyDatabaseEqual()
		{
			var steel = NewMaterial("Export steel");
			var copper = NewMaterial("Export copper");
			var jobId = Call("Ragtime.RefObject", "Export", new { typeId = MaterialType, refs = new[] { steel["Ref"], copper["Ref"] } });
			var info = WaitForJob(_Program, _User, jobId);
			Assert.False((bool)info["Failed"], (string)info["Error"]);
			var zip = GetBlob(_Program, JToken.Parse((string)info["Result"]), out var response);
			// The file name comes URL-encoded in Content-Disposition, hence the decode before
			// matching.
			Assert.Contains("Товары.zip", System.Net.WebUtility.UrlDecode(response.Content.Headers.GetValues("Content-Disposition").Single()));

			// the materials and the units they refer to, one JSON file each
			using (var archive = new ZipArchive(new MemoryStream(zip)))
				Assert.Equal(4, archive.Entries.Count(e => JObject.Parse(new StreamReader(e.Open()).ReadToEnd())["$type"] != null));

			// The process id in the name keeps concurrent runs from sharing a database.
			var database = "ragtime_att_import_" + Environment.ProcessId;
			ProgramFixture.NewDatabase(database);
			using (var other = new TestProgram("--ragtime:data:Db:Main:Database=" + database, "--ragtime:host:Id=" + database))
			{
				var user = SecurityTests.LoginWithReferenceBooks(other);
				// Reading the material fails here, which shows the new database does not hold it
				// before the import.
				Assert.Throws<InvalidOperationException>(() => other.Call("Ragtime.RefObject", "Get", new { typeId = MaterialType, @ref = steel["Ref"] }, user));

				string Import()
				{
					// The zip is uploaded again for each import, since an uploaded blob can be
					// read only once.
					var blobId = other.Call("Ragtime.Blob", "Upload", new { data = Convert.ToBase64String(zip) });
					var imported = WaitForJob(other, user, other.Call("Ragtime.ImportExport", "Import", new { blobId }, user));
					Assert.Equal("true", (string)imported["Result"]);
					return (string)imported["Message"];
				}
				Assert.Equal("Готово. Импортировано: 4, пропущено: 0, ошибок: 0", Import());

				foreach (var material in new[] { steel, copper })
				{
					var read = (JObject)other.Call("Ragtime.RefObject", "Get", new { typeId = MaterialType, @ref = material["Ref"] }, user);
					// Equal Ref and OkeiRef values show that the import keeps the exported ids.
					foreach (var field in new[] { "Ref", "FamilyRef", "Presentation", "Code", "Name", "OkeiRef", "OkeiPresentation", "Price", "Killed", "Hidden" })
						Assert.Equal(material[field], read[field]);
				}

				// records already there with the same deletion mark are skipped
				Assert.Equal("Готово. Импортировано: 0, пропущено: 4, ошибок: 0", Import());
			}
		}
	}
}
