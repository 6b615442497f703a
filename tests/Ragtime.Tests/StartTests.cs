/*
 * Checks the program shared by the "program" collection: it serves its manifest, its main page
 * with the configured title, its config and the Alive call, and gives an HTTP error for an example
 * path. The metadata catalogue must list the OKEI reference book with its UI caption.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	[Collection("program")]
	public class StartTests
	{
		readonly TestProgram _Program;
		public StartTests(ProgramFixture fixture) => _Program = fixture.Program;

		[Fact]
		public void StartsAndServesManifestMainPageAndConfig()
		{
			var manifest = JObject.Parse(_Program.Get("/manifest.json"));
			Assert.NotNull(manifest["debug"]);
			Assert.Contains("<title>My First Application</title>", _Program.Get("/"));
			Assert.Equal("My First Application", (string)_Program.Call("Ragtime.Application", "GetConfig")["Title"]);
			Assert.Null(_Program.Call("Ragtime.Application", "Alive"));
			// No unit of the program declares a SOAP or XML service (examples/ does).
			Assert.Throws<System.Net.Http.HttpRequestException>(() => _Program.Get("/example/totals"));
		}

		[Fact]
		public void CatalogueHoldsTheMetadataDecodedFromTheAttributes()
		{
			// Single fails unless exactly one catalogue item has this FullName.
			var items = _Program.Call("Ragtime.Metadata.Cataloque", "GetItems", new { fullName = "Ragtime.Metadata.RefObject" });
			var okei = Assert.Single(items, i => (string)i["FullName"] == "RefBooks.ref_cmn_OKEI");
			Assert.Equal("ОКЕИ", (string)okei["Ui"]["Caption"]);
		}
	}
}
