using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// Blobs, attachments, discussions, assignments, export/import and the job manager (issue 8),
	/// through the data service of the running program.
	/// </summary>
	[Collection("program")]
	public class AttachmentTests
	{
		public static readonly Guid MaterialType = new Guid("b183f792-a4e8-4b08-907b-267725d86457");
		static readonly Guid AttachmentType = new Guid("f8bb1fcb-e30f-4748-a491-8f38475bcd3c");
		static readonly Guid DiscussionType = new Guid("eccdfcc5-4f6e-4db1-9aca-e2dbb82383d4");
		static readonly Guid AssignmentType = new Guid("6555413e-dfc8-4321-a0ff-f5c5da407e34");
		const string Docx = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";

		readonly TestProgram _Program;
		readonly string _User;

		public AttachmentTests(ProgramFixture fixture)
		{
			_Program = fixture.Program;
			_User = Login(_Program);
		}

		public static string Login(TestProgram program) =>
			(string)program.Call("Ragtime.Security.User", "Login", new { loginName = "admin", password = "admin" });

		JToken Call(string service, string method, object parameters = null) => _Program.Call(service, method, parameters, _User);

		public static JObject Write(TestProgram program, string user, Guid typeId, JObject data) =>
			(JObject)program.Call("Ragtime.RefObject", "Write", new { typeId, data }, user);

		public static JObject NewMaterial(TestProgram program, string user, string name) =>
			Write(program, user, MaterialType, new JObject { ["Name"] = name, ["Code"] = name.Substring(0, Math.Min(10, name.Length)) });

		/// <summary>The job's info once it is completed (the job manager keeps it in Redis).</summary>
		public static JObject WaitForJob(TestProgram program, string user, string jobId)
		{
			for (var i = 0; i < 600; i++)
			{
				var info = (JObject)program.Call("Ragtime.Jobs.Manager", "GetJobInfo", new { jobId, result = true, logStart = 0 }, user);
				if ((bool)info["Completed"])
					return info;
				Thread.Sleep(100);
			}
			throw new TimeoutException("job " + jobId + " did not complete");
		}

		public static byte[] GetBlob(TestProgram program, string id, out HttpResponseMessage response)
		{
			using (var http = new HttpClient())
			{
				response = http.GetAsync(program.Url + "/ragtime/blob?id=" + id + "&action=download").Result;
				return response.Content.ReadAsByteArrayAsync().Result;
			}
		}

		[Fact]
		public void UploadedFileComesBackByteForByteWithItsNameOnce()
		{
			var bytes = new byte[] { 0, 1, 2, 255, 254, (byte)'a', 13, 10 };
			var id = (string)_Program.Call("Ragtime.Blob", "Upload", new { data = Convert.ToBase64String(bytes) });

			using (var http = new HttpClient())
			{
				var response = http.GetAsync(_Program.Url + "/ragtime/blob?id=" + id + "&filename=report%201.bin&action=download").Result;
				Assert.Equal(bytes, response.Content.ReadAsByteArrayAsync().Result);
				Assert.Equal("application/octet-stream", response.Content.Headers.ContentType.MediaType);
				Assert.StartsWith("attachment;", response.Content.Headers.GetValues("Content-Disposition").Single());
				Assert.Contains("report", response.Content.Headers.GetValues("Content-Disposition").Single());

				// an uploaded blob is not durable: it is read once, then gone
				Assert.False(http.GetAsync(_Program.Url + "/ragtime/blob?id=" + id).Result.IsSuccessStatusCode);
			}
		}

		static byte[] MakeDocx(string title, string text, string cell)
		{
			using (var stream = new MemoryStream())
			{
				using (var doc = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
				{
					doc.AddMainDocumentPart().Document = new Document(new Body(
						new Paragraph(new Run(new Text(text))),
						new Paragraph(new Run(new RunProperties(new Bold()), new Text("bold part"))),
						new Table(new TableRow(new TableCell(new Paragraph(new Run(new Text(cell))))))));
					doc.AddCoreFilePropertiesPart();
					doc.PackageProperties.Title = title;
				}
				return stream.ToArray();
			}
		}

		[Fact]
		public void DocxAttachedToMaterialPreviewsAsHtml()
		{
			var material = NewMaterial(_Program, _User, "Preview mat");
			var docx = MakeDocx("Spec sheet", "Steel grade 20", "Cell A1");

			// the attachments signal is delivered to a client subscribed to the owner's key
			var key = $"Attachments.For({material["Ref"]})";
			var appInstanceId = Guid.NewGuid().ToString();
			JToken Sync() => _Program.Post(new { user = _User, appInstanceId, calls = new[] { new { service = "Ragtime.Signal", method = "Sync", @params = new { keys = new[] { key } } } } })["results"][0]["result"];
			Sync();

			var attachment = Write(_Program, _User, AttachmentType, new JObject
			{
				["OwnerRef"] = material["Ref"],
				["OwnerTypeId"] = MaterialType,
				["FileName"] = "spec.docx",
				["MimeType"] = Docx,
				["Draft"] = true,
				["Data2"] = Convert.ToBase64String(docx),
			});
			Assert.Equal(docx.Length, (int)attachment["Size"]);

			var signal = Sync().Single(s => (string)s["key"] == key);
			Assert.Equal(1, (int)signal["data"]);

			var html = Encoding.UTF8.GetString(Convert.FromBase64String((string)Call("Ragtime.RefObject.Attachment", "GetPreviewData", new { @ref = attachment["Ref"] })));
			Assert.Contains("<title>Spec sheet</title>", html);
			Assert.Contains("<p>Steel grade 20</p>", html);
			Assert.Contains("<b>bold part</b>", html);
			Assert.Contains("<td><p>Cell A1</p></td>", html);

			var blob = GetBlob(_Program, (string)Call("Ragtime.RefObject.Attachment", "GetPreviewBlob", new { @ref = attachment["Ref"] }), out var response);
			Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
			Assert.Equal(html, Encoding.UTF8.GetString(blob));

			// the file itself comes back as it was attached
			Assert.Equal(docx, GetBlob(_Program, (string)Call("Ragtime.RefObject.Attachment", "GetData", new { @ref = attachment["Ref"] }), out _));
		}

		[Fact]
		public void AttachmentOutOfDraftIsNotChanged()
		{
			var material = NewMaterial(_Program, _User, "Final mat");
			var attachment = new JObject
			{
				["OwnerRef"] = material["Ref"],
				["OwnerTypeId"] = MaterialType,
				["FileName"] = "a.txt",
				["MimeType"] = "text/plain",
				["Draft"] = false,
				["Data2"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("final")),
			};
			var error = Assert.Throws<InvalidOperationException>(() => Write(_Program, _User, AttachmentType, attachment));
			Assert.Contains("черновиком", error.Message);
		}

		JArray Discussions(JToken objectRef) => (JArray)Call("Ragtime.RefObject.Discussion", "Queryeccdfcc54f6e4db19acae2dbb82383d4",
			new { filter = new object[] { "ObjectRef", "==", objectRef } });

		[Fact]
		public void DiscussionMessageIsListedForItsRecordAndRemoved()
		{
			var material = NewMaterial(_Program, _User, "Talk mat");
			var other = NewMaterial(_Program, _User, "Quiet mat");
			var message = Write(_Program, _User, DiscussionType, new JObject { ["ObjectRef"] = material["Ref"], ["Text"] = "Is grade 20 in stock?" });

			var listed = Discussions(material["Ref"]);
			Assert.Equal("Is grade 20 in stock?", (string)listed.Single()["Text"]);
			Assert.Empty(Discussions(other["Ref"]));

			var answer = _Program.Post(new { user = _User, calls = new[] { new { service = "Ragtime.RefObject.Discussion", method = "KillSingle", @params = new { }, @this = message } } });
			Assert.Null(answer["results"][0]["error"]);
			Assert.Empty(Discussions(material["Ref"]));
		}

		JObject Transition(JObject entity, string name) =>
			(JObject)Call("Ragtime.RefObject", "ExecuteTransition", new { typeId = AssignmentType, @ref = entity["Ref"], name });

		static string State(JObject entity) => (string)entity["_State"];

		[Fact]
		public void AssignmentMovesThroughItsStatesAndRefusesMovesNotAllowed()
		{
			var assignment = Write(_Program, _User, AssignmentType, new JObject { ["Content"] = "Count the stock" });
			Assert.Equal("0", State(assignment));

			Assert.ThrowsAny<Exception>(() => Transition(assignment, "Accept"));
			assignment = Transition(assignment, "Create");
			Assert.Equal("1", State(assignment));
			Assert.ThrowsAny<Exception>(() => Transition(assignment, "Execute"));
			assignment = Transition(assignment, "Reject");
			Assert.Equal("3", State(assignment));
		}
	}
}
