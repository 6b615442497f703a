/*
 * Exercises the unit-of-measure and material reference books through the generic record service,
 * each book's own table service and the blob download. Every call carries one token per running
 * program. The constructor logs the administrator in once per program URL, grants the
 * administrators' role every action on all reference books, and caches the token in a static
 * dictionary so that later instances skip the login. Tests that need records of their own give
 * them codes from NewPrefix, so that their filters leave out rows written by other tests or by
 * earlier runs against the same database. Write, WriteOkei and WriteMat return the saved record as
 * the server sends it back. Its Ref and Ver then feed later reads, locks and rewrites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The reference books (units of measure and materials) through the generic ref-object
	/// service and the table viewer, as the administrator who first gives himself the rights on all
	/// reference books.
	/// </summary>
	[Collection("program")]
	public class RefBooksTests
	{
		/// <summary>
		/// Each book is addressed in three ways: by type id for the generic services, by service
		/// name for its table calls, and by the same id without dashes, which is appended to the
		/// table method names, as in "GetTableData_" + OkeiMethods.
		/// </summary>
		const string Okei = "3b879463-f03c-4940-a229-adfb0dfc3b97", OkeiService = "RefBooks.ref_cmn_OKEI", OkeiMethods = "3b879463f03c4940a229adfb0dfc3b97";
		const string Mat = "b183f792-a4e8-4b08-907b-267725d86457", MatService = "RefBooks.ref_cmn_Mat", MatMethods = "b183f792a4e84b08907b267725d86457";

		/// <summary>
		/// Tokens by program URL, shared by all instances of the class and guarded by locking the
		/// dictionary itself in the constructor.
		/// </summary>
		static readonly Dictionary<string, string> _Tokens = new Dictionary<string, string>();
		/// <summary>
		/// Bumped with Interlocked.Increment, so two prefixes made in one run never get the same
		/// counter part.
		/// </summary>
		static int _Counter;

		readonly TestProgram _Program;
		readonly string _Token;

		public RefBooksTests(ProgramFixture fixture)
		{
			_Program = fixture.Program;
			// Only the first instance for a URL pays for the login and the permission grant. The
			// lock keeps two instances from both doing it.
			lock (_Tokens)
			{
				if (!_Tokens.TryGetValue(_Program.Url, out _Token))
					_Tokens[_Program.Url] = _Token = SecurityTests.LoginWithReferenceBooks(_Program);
			}
		}

		/// <summary>
		/// Every call in these tests goes through here, so every test acts as the administrator
		/// holding the reference-book rights.
		/// </summary>
		JToken Call(string service, string method, object parameters) => _Program.Call(service, method, parameters, _Token);

		/// <summary>A code no other test uses: the prefix and a number.</summary>
		static string NewPrefix() => "T" + System.Threading.Interlocked.Increment(ref _Counter) + "-" + (DateTime.UtcNow.Ticks % 1000);

		/// <summary>
		/// The record goes as data. The answer is the saved record with its Ref, Ver and
		/// Presentation, which the tests read back.
		/// </summary>
		JToken Write(string typeId, object data) => Call("Ragtime.RefObject", "Write", new { typeId, data });

		JToken WriteOkei(string code, string name) => Write(Okei, new { Code = code, Name = name });

		/// <summary>
		/// The material points to its unit by the unit record's Ref, so okei must be a record
		/// already written and not only a code.
		/// </summary>
		JToken WriteMat(string code, string name, JToken okei, decimal price = 0)
			=> Write(Mat, new { Code = code, Name = name, OkeiRef = (string)okei["Ref"], Price = price });

		/// <summary>
		/// Builds a filter model keyed by field name, in the text startsWith form the table
		/// services take. Passing the test's prefix narrows a query to that test's rows.
		/// </summary>
		static object StartsWith(string field, string text) => new Dictionary<string, object> { [field] = new { filterType = "text", type = "startsWith", filter = text } };

		[Fact]
		public void OkeiRecordsAreCreatedAndReadBackWithTheirPresentations()
		{
			// Create only builds a blank record. Its Ref is still null and its log holds the
			// creation entry.
			var created = Call("Ragtime.RefObject", "Create", new { typeId = Okei });
			Assert.Equal(JTokenType.Null, created["Ref"].Type);
			Assert.Equal("Документ: Создание", (string)created["Log"][0]["Op"]);

			var pieces = WriteOkei("796", "шт");
			var kilos = WriteOkei("166", "кг");
			// Both records are read back by Ref. An equal Ver shows that the read returns the
			// version the write produced.
			foreach (var (written, name) in new[] { (pieces, "шт"), (kilos, "кг") })
			{
				var read = Call("Ragtime.RefObject", "Get", new { typeId = Okei, @ref = (string)written["Ref"] });
				Assert.Equal(name, (string)read["Presentation"]);
				Assert.Equal((string)written["Ver"], (string)read["Ver"]);
			}
			var list = Call("Ragtime.Lookup", "GetList", new { typeId = Okei });
			// The lookup list carries the record's Ref as Value. The expected LookupText joins the
			// name and the code, here кг and 166.
			Assert.Contains(list, a => (string)a["Value"] == (string)kilos["Ref"] && (string)a["Presentation"] == "кг" && (string)a["LookupText"] == "кг 166");
		}

		[Fact]
		public void MaterialPresentationNamesItsUnitOfMeasure()
		{
			var prefix = NewPrefix();
			// The unit takes the prefix as its code too, so it cannot clash with units from other
			// tests.
			var okei = WriteOkei(prefix, "уп");
			var nail = WriteMat(prefix, "Гвоздь", okei, 12.5m);
			// The material's presentation puts its unit's name in brackets after its own name:
			// Гвоздь with уп gives Гвоздь (уп).
			Assert.Equal("Гвоздь (уп)", (string)nail["Presentation"]);
			var read = Call("Ragtime.RefObject", "Get", new { typeId = Mat, @ref = (string)nail["Ref"] });
			Assert.Equal("Гвоздь (уп)", (string)read["Presentation"]);
			Assert.Equal("уп", (string)read["OkeiPresentation"]);
			Assert.Equal(12.5m, (decimal)read["Price"]);
		}

		[Fact]
		public void ValidationRefusesRepeatedCodeMissingFieldsAndTooLongCode()
		{
			var prefix = NewPrefix();
			var okei = WriteOkei(prefix, "м");
			// A second unit with the same code fails, and the message quotes both the book's name
			// and the code.
			var repeated = Assert.Throws<InvalidOperationException>(() => WriteOkei(prefix, "метр"));
			Assert.Equal($"Справочник \"ОКЕИ\": Запись с кодом \"{prefix}\" уже существует", repeated.Message);
			var noName = Assert.Throws<InvalidOperationException>(() => WriteOkei(prefix + "a", ""));
			Assert.StartsWith("Поле 'Наименование': значение не указано.", noName.Message);
			// An eleven-character code is expected to be refused as too long.
			var tooLong = Assert.Throws<InvalidOperationException>(() => WriteOkei("12345678901", "км"));
			Assert.StartsWith("Поле 'Код' слишком длинное.", tooLong.Message);
			// A material without OkeiRef is refused because the unit is missing.
			var noUnit = Assert.Throws<InvalidOperationException>(() => Write(Mat, new { Code = prefix, Name = "Шуруп" }));
			Assert.StartsWith("Поле 'Ед.изм.': значение не указано.", noUnit.Message);

			// Rewriting a record under its own code is no repetition.
			var renamed = Write(Okei, new { Ref = (string)okei["Ref"], Ver = (string)okei["Ver"], Code = prefix, Name = "метр" });
			// Because the write passes the record's own Ref and current Ver, it updates that
			// record, so the same code is accepted and the new name shows in the presentation.
			Assert.Equal("метр", (string)renamed["Presentation"]);
		}

		[Fact]
		public void TableDataPagesSortsAndFiltersAndAgreesWithRowCountAndTotals()
		{
			var prefix = NewPrefix();
			// Codes are written out of order (1, 3, 2), so only the descending sort can put them
			// in order.
			foreach (var n in new[] { "1", "3", "2" })
				WriteOkei(prefix + n, "ед" + n);
			var filterModel = StartsWith("Code", prefix);
			var sortModel = new[] { new { colId = "Code", sort = "desc" } };

			// Rows 0 to 2, with endRow exclusive, give two rows: codes 3 and 2. lastRow stays null
			// because more rows may follow.
			var page1 = Call(OkeiService, "GetTableData_" + OkeiMethods, new { args = new { startRow = 0, endRow = 2, filterModel, sortModel } });
			Assert.Equal(new[] { prefix + "3", prefix + "2" }, page1["rowData"].Select(a => (string)a["Code"]));
			Assert.Equal(JTokenType.Null, page1["lastRow"].Type);
			// nodeId lists each returned row's Ref, in the same order as rowData.
			Assert.Equal(page1["rowData"].Select(a => (string)a["Ref"]), page1["nodeId"].Select(a => (string)a));
			// The page from 2 to 4 holds only the last row, so lastRow now reports the total of 3.
			var page2 = Call(OkeiService, "GetTableData_" + OkeiMethods, new { args = new { startRow = 2, endRow = 4, filterModel, sortModel } });
			Assert.Equal(new[] { prefix + "1" }, page2["rowData"].Select(a => (string)a["Code"]));
			Assert.Equal(3, (int)page2["lastRow"]);

			// Row count and totals take the filter as userFilter rather than filterModel, and both
			// agree with the three rows paged above.
			Assert.Equal(3, (int)Call(OkeiService, "GetRowCount_" + OkeiMethods, new { args = new { userFilter = filterModel } }));
			Assert.Equal(3, (int)Call(OkeiService, "GetTotals_" + OkeiMethods, new { args = new { userFilter = filterModel } })["count"]);
			// SelectAll returns the selection of every filtered row. Passing only its first two
			// items as the selection makes the totals count just those two.
			var selected = Call(OkeiService, "SelectAll_" + OkeiMethods, new { args = new { userFilter = filterModel } });
			Assert.Equal(2, (int)Call(OkeiService, "GetTotals_" + OkeiMethods, new { args = new { selection = selected.Take(2) } })["count"]);
			// GetFilterValues lists the values of one field under the filter. Their order is not
			// relied on, so they are sorted before the comparison.
			var values = Call(OkeiService, "GetFilterValues_" + OkeiMethods, new { args = new { field = "Name", userFilter = filterModel } });
			Assert.Equal(new[] { "ед1", "ед2", "ед3" }, values.Select(a => (string)a["Name"]).OrderBy(a => a));
		}

		[Fact]
		public void FilterModelsAndSubsetFiltersAreParsedIntoConditions()
		{
			var prefix = NewPrefix();
			var okei = WriteOkei(prefix, "т");
			// Prices 10, 20 and 30 let each number filter below keep a different subset.
			WriteMat(prefix + "1", "Балка", okei, 10);
			WriteMat(prefix + "2", "Брус", okei, 20);
			WriteMat(prefix + "3", "Доска", okei, 30);
			// Returns the matching codes sorted, so no assertion depends on the server's order.
			// Each call below also passes the prefix filter on Code.
			string[] Codes(object args) => Call(MatService, "GetTableData_" + MatMethods, new { args })["rowData"].Select(a => (string)a["Code"]).OrderBy(a => a).ToArray();
			var mine = new { filterType = "text", type = "startsWith", filter = prefix };

			// The range takes both ends: prices 10 and 20 match, and 30 does not.
			Assert.Equal(new[] { prefix + "1", prefix + "2" }, Codes(new { filterModel = new { Code = mine, Price = new { filterType = "number", type = "inRange", filter = 10, filterTo = 20 } } }));
			// notEqual drops Балка, leaving codes 2 and 3.
			Assert.Equal(new[] { prefix + "2", prefix + "3" }, Codes(new { filterModel = new { Code = mine, Name = new { filterType = "text", type = "notEqual", filter = "Балка" } } }));
			// greaterThan is strict, so 20 is left out and only 30 stays.
			Assert.Equal(new[] { prefix + "3" }, Codes(new { filterModel = new { Code = mine, Price = new { filterType = "number", type = "greaterThan", filter = 20 } } }));
			// A set filter with an empty value list matches nothing instead of being ignored.
			Assert.Empty(Codes(new { filterModel = new { Code = mine, Name = new { filterType = "set", values = new string[0] } } }));
			// A subset filter is one condition triple, or a list of triples joined by "or". Here,
			// name Балка or price at least 30 gives codes 1 and 3.
			Assert.Equal(new[] { prefix + "1", prefix + "3" }, Codes(new { filterModel = new { Code = mine }, subsetFilter = new object[] { new object[] { "Name", "=", "Балка" }, "or", new object[] { "Price", ">=", 30 } } }));
			// "in" takes a list of values. With a null among them, only Брус is found.
			Assert.Equal(new[] { prefix + "2" }, Codes(new { filterModel = new { Code = mine }, subsetFilter = new object[] { "Name", "in", new[] { "Брус", null } } }));
			// "<>" keeps the two rows whose name is not Доска.
			Assert.Equal(new[] { prefix + "1", prefix + "2" }, Codes(new { filterModel = new { Code = mine }, subsetFilter = new object[] { "Name", "<>", "Доска" } }));

			// The service's own query takes the same subset filters.
			var query = Call(MatService, "Queryb183f792a4e84b08907b267725d86457", new { filter = new object[] { new object[] { "Code", "=", prefix + "2" } } });
			// The one matching row's presentation includes its unit in brackets.
			Assert.Equal("Брус (т)", (string)Assert.Single(query)["Presentation"]);
			// An operator the parser does not know, here "like", makes the call fail with a
			// message containing "Bad filter".
			var bad = Assert.Throws<InvalidOperationException>(() => Call(MatService, "Queryb183f792a4e84b08907b267725d86457", new { filter = new object[] { "Code", "like", "x" } }));
			Assert.Contains("Bad filter", bad.Message);
		}

		[Fact]
		public void ExcelExportGivesWorkbookWhoseRowsAreTheRecords()
		{
			var prefix = NewPrefix();
			var okei = WriteOkei(prefix, "рул");
			WriteMat(prefix + "1", "Обои", okei, 5);
			WriteMat(prefix + "2", "Плёнка", okei, 7);
			// The export returns a blob id rather than the file. The workbook is built from the
			// given title and fields and the same filter and sort request the table uses.
			var blob = (string)Call(MatService, "ExcelExport_" + MatMethods, new
			{
				args = new { title = "Товары " + prefix, fields = new[] { "Code", "Name", "Price" }, request = new { filterModel = StartsWith("Code", prefix), sortModel = new[] { new { colId = "Code", sort = "asc" } } } }
			});

			using (var http = new HttpClient())
			{
				// The blob is fetched over plain HTTP from the program's URL with no token. The
				// test expects action=download to send it as an attachment.
				var response = http.GetAsync(_Program.Url + "/ragtime/blob?id=" + blob + "&action=download").Result;
				Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", response.Content.Headers.ContentType.MediaType);
				Assert.StartsWith("attachment;", response.Content.Headers.ContentDisposition.ToString());
				using (var zip = new ZipArchive(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result)))
				{
					// An xlsx file is a zip archive whose cell texts sit in xl/sharedStrings.xml.
					// The regex takes the content of each t element in order of appearance.
					var strings = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
					var texts = Regex.Matches(strings, "<t[^>]*>([^<]*)</t>").Select(a => a.Groups[1].Value).ToList();
					// The title and headers are filtered out, leaving the rows in ascending code
					// order with each code before its name.
					Assert.Equal(new[] { prefix + "1", "Обои", prefix + "2", "Плёнка" }, texts.Where(a => a.StartsWith(prefix) || a == "Обои" || a == "Плёнка"));
					// The header shows the field's caption rather than the field name Name.
					Assert.Contains("Наименование", texts);
				}
			}
		}

		[Fact]
		public void KilledRecordLeavesTheDefaultListAndComesBackOnRevive()
		{
			var prefix = NewPrefix();
			var okei = WriteOkei(prefix, "пара");
			// Kill and Revive take a list of refs and report which of them succeeded.
			var refs = new[] { (string)okei["Ref"] };
			int Listed() => (int)Call(OkeiService, "GetRowCount_" + OkeiMethods, new { args = new { userFilter = StartsWith("Code", prefix) } });

			var killed = Call("Ragtime.RefObject", "Kill", new { typeId = Okei, refs });
			Assert.Equal(refs, killed["success"].Select(a => (string)a));
			// After Kill, the record drops out of the row count and of the book's query, yet Get
			// still returns it flagged as Killed.
			Assert.Equal(0, Listed());
			Assert.Empty(Call(OkeiService, "Query" + OkeiMethods, new { filter = new[] { "Code", prefix } }));
			Assert.True((bool)Call("Ragtime.RefObject", "Get", new { typeId = Okei, @ref = refs[0] })["Killed"]);

			Call("Ragtime.RefObject", "Revive", new { typeId = Okei, refs });
			// Revive brings the count back to one.
			Assert.Equal(1, Listed());
			// A second Revive of the same record succeeds for none of the refs. It returns an
			// error message instead of throwing.
			var again = Call("Ragtime.RefObject", "Revive", new { typeId = Okei, refs });
			Assert.Empty(again["success"]);
			Assert.Contains("Запись не помечена как удаленная", (string)again["errorMessage"]);
		}

		[Fact]
		public void EditLockTakenByOneClientRefusesAnotherUntilReleased()
		{
			var okei = WriteOkei(NewPrefix(), "лист");
			// The lock names the record and the version the client holds.
			var lockParams = new { typeId = Okei, @ref = (string)okei["Ref"], ver = (string)okei["Ver"] };
			// Posts a single call under its own appInstanceId, so one token can act as two
			// clients. Errors come back inside the result entry rather than as an exception, so
			// each call asserts that none is there.
			JToken As(string client, string service, string method, object parameters)
			{
				var answer = _Program.Post(new { user = _Token, appInstanceId = client, calls = new[] { new { service, method, @params = parameters } } });
				Assert.Null(answer["results"][0]["error"]);
				return answer["results"][0]["result"];
			}

			var first = As("client-a", "Ragtime.RefObject", "ObtainLock", lockParams);
			// Status 0 grants the lock, and Target carries the record's presentation.
			Assert.Equal(0, (int)first["Status"]);
			Assert.Equal("лист", (string)first["Target"]);
			// Another client asking for the same record gets status 1 while client-a holds it.
			Assert.Equal(1, (int)As("client-b", "Ragtime.RefObject", "ObtainLock", lockParams)["Status"]);
			// The lock appears in the lock service's list under the Id that ObtainLock returned.
			Assert.Contains(As("client-a", "Ragtime.EditLock.Lock", "GetList", new { }), a => (string)a["Id"] == (string)first["Id"]);

			// Once client-a releases it, client-b can obtain the lock and gets a new Id.
			As("client-a", "Ragtime.RefObject", "ReleaseLock", new { id = (string)first["Id"] });
			var second = As("client-b", "Ragtime.RefObject", "ObtainLock", lockParams);
			Assert.Equal(0, (int)second["Status"]);
			Assert.NotEqual((string)first["Id"], (string)second["Id"]);
			// A lock asked for an outdated version is refused as outdated.
			As("client-b", "Ragtime.EditLock.Lock", "Release", new { id = (string)second["Id"] });
			// A random Guid never matches the record's Ver, so status 2 is expected. The second
			// client's lock is released first, so the refusal cannot come from a held lock.
			Assert.Equal(2, (int)As("client-a", "Ragtime.RefObject", "ObtainLock", new { typeId = Okei, @ref = (string)okei["Ref"], ver = Guid.NewGuid() })["Status"]);
		}

		[Fact]
		public void FullTextLookupFindsMaterialByPartOfItsName()
		{
			var prefix = NewPrefix();
			var okei = WriteOkei(prefix, "кор");
			var nails = WriteMat(prefix + "1", "Гвозди строительные", okei);
			var plugs = WriteMat(prefix + "2", "Дюбель распорный", okei);
			// lookupText is combined with the prefix filter, so only this test's two materials are
			// searched.
			JToken Found(string lookupText) => Call(MatService, "GetTableData_" + MatMethods, new { args = new { lookupText, filterModel = StartsWith("Code", prefix) } })["rowData"];

			// Another form of the word, and the beginnings of two words.
			Assert.Equal((string)nails["Ref"], (string)Assert.Single(Found("гвоздь"))["Ref"]);
			// Each word of the lookup text matches the start of a word in the name.
			Assert.Equal((string)plugs["Ref"], (string)Assert.Single(Found("дюб расп"))["Ref"]);
			// A word found in neither name finds nothing.
			Assert.Empty(Found("шуруп"));
		}
	}
}
