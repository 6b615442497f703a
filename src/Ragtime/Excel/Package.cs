using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ragtime.Excel
{
	/// <summary>
	/// An .xlsx workbook written straight to a file: sheets are streamed by SheetWriter, while the
	/// stylesheet and the shared string table are kept in memory and saved when the package is
	/// disposed.
	/// </summary>
	public class Package : IDisposable
	{
		readonly SpreadsheetDocument _Document;
		readonly WorkbookPart _WorkbookPart;
		readonly Sheets _Sheets;
		readonly Dictionary<string, int> _SharedStringIndexes = new Dictionary<string, int>();
		readonly List<string> _SharedStrings = new List<string>();
		bool _Disposed;

		public Stylesheet Stylesheet { get; }

		Package(SpreadsheetDocument document)
		{
			_Document = document;
			_WorkbookPart = document.AddWorkbookPart();
			_WorkbookPart.Workbook = new Workbook();
			_Sheets = _WorkbookPart.Workbook.AppendChild(new Sheets());

			Stylesheet = new Stylesheet();
			var stylesPart = _WorkbookPart.AddNewPart<WorkbookStylesPart>();
			stylesPart.Stylesheet = Stylesheet._Stylesheet;
		}

		/// <summary>
		/// Creates (or overwrites) the file.
		/// </summary>
		public static Package Create(string fileName)
			=> new Package(SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook));

		/// <summary>
		/// Adds an empty sheet after the existing ones; the returned writer fills it once opened.
		/// </summary>
		public SheetWriter AddSheet(string name)
		{
			var part = _WorkbookPart.AddNewPart<WorksheetPart>();
			var number = (uint)_Sheets.ChildElements.Count + 1;
			_Sheets.Append(new Sheet
			{
				Id = _WorkbookPart.GetIdOfPart(part),
				SheetId = number,
				Name = GetSheetName(name, number),
			});
			return new SheetWriter(this, part);
		}

		/// <summary>
		/// Index of the string in the shared string table; equal strings share one entry.
		/// </summary>
		internal int GetSharedString(string value)
		{
			if (!_SharedStringIndexes.TryGetValue(value, out var index))
			{
				index = _SharedStrings.Count;
				_SharedStrings.Add(value);
				_SharedStringIndexes[value] = index;
			}
			return index;
		}

		/// <summary>
		/// Excel allows up to 31 characters and none of : \ / ? * [ ]; names made unusable get the
		/// sheet's number.
		/// </summary>
		string GetSheetName(string name, uint number)
		{
			var result = new StringBuilder();
			foreach (var c in name ?? "")
				result.Append(":\\/?*[]".IndexOf(c) >= 0 ? '_' : c);
			var text = result.ToString().Trim().Trim('\'');
			if (text.Length > 31) text = text.Substring(0, 31);
			if (text.Length == 0) text = "Лист" + number;
			var existing = _Sheets.Elements<Sheet>().Select(a => a.Name?.Value).ToList();
			if (existing.Contains(text, StringComparer.OrdinalIgnoreCase))
			{
				var suffix = " (" + number + ")";
				text = (text.Length + suffix.Length > 31 ? text.Substring(0, 31 - suffix.Length) : text) + suffix;
			}
			return text;
		}

		public void Dispose()
		{
			if (_Disposed) return;
			_Disposed = true;

			Stylesheet.Save();

			if (_SharedStrings.Count > 0)
			{
				var part = _WorkbookPart.AddNewPart<SharedStringTablePart>();
				var table = new SharedStringTable();
				foreach (var value in _SharedStrings)
					table.AppendChild(new SharedStringItem(new Text(value) { Space = SpaceProcessingModeValues.Preserve }));
				table.Count = (uint)_SharedStrings.Count;
				table.UniqueCount = (uint)_SharedStrings.Count;
				part.SharedStringTable = table;
				table.Save();
			}

			_WorkbookPart.Workbook.Save();
			_Document.Dispose();
		}
	}
}
