/*
 * Three xUnit facts: a report run through the Excel engine, the indexes the package's stylesheet
 * hands out, and the metadata of the Month enum. The first fact configures a host id and fills the
 * metadata catalogue, then filters the Test query's rows and runs the engine into a temporary
 * xlsx. It reopens that file read-only with the Open XML SDK and reads every row's cells as text.
 * The second fact writes styles through the package and checks the saved file, and the third needs
 * no file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Extensions.Configuration;
using Ragtime.Reports.Excel.Table;
using Xunit;

namespace Ragtime.Tests
{
	/// <summary>
	/// The Excel report engine is a library: nothing in the program calls it. This runs the README's
	/// example in the test process, over the rows of the Test dashboard's query.
	/// </summary>
	public class ExcelReportTests
	{
		[Fact]
		public void ReadmeExampleWritesTheQueryRowsToAnXlsx()
		{
			// Only the host id is configured, from an in-memory source.
			Configuration.Set(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["ragtime:host:Id"] = "excel-report-test" }));
			Metadata.Cataloque.Initialize(typeof(ErrorSeverity));
			Metadata.Cataloque.Initialize(typeof(Ragtime.Test.Test));
			var fileName = Path.Combine(Path.GetTempPath(), "report-" + System.Guid.NewGuid() + ".xlsx");

			// README: "Excel reports"
			var query = new Ragtime.Test.Test().GetData(null).AsQueryable().Where(a => a.Summa >= 10000);
			var engine = new Engine<Ragtime.Test.Test.Record>(new Parameters<Ragtime.Test.Test.Record> { DocumentTitle = "Мебель" }, query);
			engine.Run(fileName);

			using (var document = SpreadsheetDocument.Open(fileName, false))
			{
				var strings = document.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(a => a.InnerText).ToList();
				// A shared-string cell holds an index into the shared string table, read on the
				// line above; any other cell carries its own text, such as a number.
				string Text(Cell cell) => cell.DataType?.Value == CellValues.SharedString ? strings[int.Parse(cell.CellValue.Text)] : cell.InnerText;
				var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>()
					.Select(row => row.Elements<Cell>().Select(Text).ToArray()).ToArray();

				// One row before the records, then the three records whose Summa is at least
				// 10000.
				Assert.Equal(4, rows.Length);
				// Picks from each data row the first cell that is one of the three names, so the
				// order of the records is checked as well.
				Assert.Equal(new[] { "Стол", "Шкаф", "Комод" }, rows.Skip(1).Select(a => a.First(c => c == "Стол" || c == "Шкаф" || c == "Комод")));
				Assert.Contains("20000", rows[2]);
			}
			File.Delete(fileName);
		}

		[Fact]
		public void CellStyleKeepsTheCellStyleFormatItRefersTo()
		{
			var fileName = Path.Combine(Path.GetTempPath(), "styles-" + System.Guid.NewGuid() + ".xlsx");
			using (var package = Ragtime.Excel.Package.Create(fileName))
			{
				package.Stylesheet.AddCellStyleFormat(new CellFormat { NumberFormatId = 14, FontId = 0, FillId = 0, BorderId = 0 });
				// Keeps the index this format got, so the cell style added next can refer to it.
				var format = package.Stylesheet.AddCellStyleFormat(new CellFormat { NumberFormatId = 10, FontId = 0, FillId = 0, BorderId = 0 });
				// The asserts expect the second added format at index 2 of the saved file and this
				// style at index 1, so one entry of each list comes before the added ones.
				Assert.Equal(1U, package.Stylesheet.AddCellStyle(new CellStyle { Name = "Percent", FormatId = format }));
			}

			using (var document = SpreadsheetDocument.Open(fileName, false))
				Assert.Equal(2U, document.WorkbookPart.WorkbookStylesPart.Stylesheet.CellStyles.Elements<CellStyle>().Single(a => a.Name == "Percent").FormatId.Value);
			File.Delete(fileName);
		}

		[Fact]
		public void MonthMetadataAndEnumNameMarchInLatinLetters()
		{
			var month = (Metadata.Enum)Metadata.Cataloque.Initialize(typeof(Month));

			Assert.Equal("March", month.Members.Single(m => m.Value == 3).Name);
			Assert.Equal((Month)3, System.Enum.Parse<Month>("March"));
		}
	}
}
