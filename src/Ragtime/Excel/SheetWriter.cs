using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;

namespace Ragtime.Excel
{
	/// <summary>
	/// Streams one sheet: Open starts the worksheet, WriteData the cell area, WriteRow a row, and
	/// WriteCell fills the row's cells left to right. Each scope ends when its result is disposed,
	/// so rows are never held in memory.
	/// </summary>
	public class SheetWriter : IDisposable
	{
		/// <summary>
		/// Longest text Excel keeps in one cell.
		/// </summary>
		const int MaxCellText = 32767;

		readonly Package _Package;
		readonly WorksheetPart _Part;
		OpenXmlWriter _Writer;
		int _RowIndex = -1;
		int _ColumnIndex;
		bool _InRow;
		bool _Closed;

		internal SheetWriter(Package package, WorksheetPart part)
		{
			_Package = package;
			_Part = part;
		}

		public SheetWriter Open()
		{
			OperationError.ThrowIf(_Writer != null, "4C19E7B2A05D", "Лист уже открыт");
			_Writer = OpenXmlWriter.Create(_Part);
			_Writer.WriteStartElement(new Worksheet());
			return this;
		}

		public IDisposable WriteData()
		{
			CheckOpen();
			_Writer.WriteStartElement(new SheetData());
			return new Scope(() => _Writer.WriteEndElement());
		}

		/// <summary>
		/// Starts a row: the given one (0-based) or the one after the last written. Rows must go
		/// downwards.
		/// </summary>
		public IDisposable WriteRow(int? index = null)
		{
			CheckOpen();
			OperationError.ThrowIf(_InRow, "9B3E0D6F21A8", "Предыдущая строка не закрыта");
			var rowIndex = index ?? _RowIndex + 1;
			OperationError.ThrowIf(rowIndex <= _RowIndex, "E52A7C49B1D3", "Строки листа пишутся только сверху вниз");

			_RowIndex = rowIndex;
			_ColumnIndex = 0;
			_InRow = true;
			_Writer.WriteStartElement(new Row(), new[] { new OpenXmlAttribute("r", null, (rowIndex + 1).ToString(CultureInfo.InvariantCulture)) });
			return new Scope(() =>
			{
				_Writer.WriteEndElement();
				_InRow = false;
			});
		}

		/// <summary>
		/// Writes the next cell of the row. Numbers, dates (as serial dates, to be shown through a
		/// date Style), times and booleans keep their types; other values are written as text,
		/// inline or, with Shared, through the shared string table. Null leaves the cell empty.
		/// </summary>
		public void WriteCell(object value, uint? Style = null, bool Shared = false)
		{
			CheckOpen();
			OperationError.ThrowIf(!_InRow, "1F6D8A3C7E20", "Ячейка вне строки");

			var reference = GetColumnName(_ColumnIndex++) + (_RowIndex + 1).ToString(CultureInfo.InvariantCulture);
			var cell = new Cell { CellReference = reference };
			if (Style != null) cell.StyleIndex = Style.Value;

			switch (value)
			{
				case null:
					if (Style == null) return;
					break;
				case bool b:
					cell.DataType = CellValues.Boolean;
					cell.CellValue = new CellValue(b ? "1" : "0");
					break;
				case DateTime d:
					cell.CellValue = new CellValue(d.ToOADate().ToString(CultureInfo.InvariantCulture));
					break;
				case DateTimeOffset d:
					cell.CellValue = new CellValue(d.DateTime.ToOADate().ToString(CultureInfo.InvariantCulture));
					break;
				case TimeSpan t:
					cell.CellValue = new CellValue(t.TotalDays.ToString(CultureInfo.InvariantCulture));
					break;
				case double d when double.IsNaN(d) || double.IsInfinity(d):
					WriteText(cell, d.ToString(CultureInfo.CurrentCulture), Shared);
					break;
				case float f when float.IsNaN(f) || float.IsInfinity(f):
					WriteText(cell, f.ToString(CultureInfo.CurrentCulture), Shared);
					break;
				case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _:
				case long _: case ulong _: case float _: case double _: case decimal _:
					cell.CellValue = new CellValue(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
					break;
				default:
					WriteText(cell, value.ToString(), Shared);
					break;
			}
			_Writer.WriteElement(cell);
		}

		void WriteText(Cell cell, string text, bool shared)
		{
			if (text.Length > MaxCellText) text = text.Substring(0, MaxCellText);
			if (shared)
			{
				cell.DataType = CellValues.SharedString;
				cell.CellValue = new CellValue(_Package.GetSharedString(text).ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				cell.DataType = CellValues.InlineString;
				cell.InlineString = new InlineString(new Text(text) { Space = SpaceProcessingModeValues.Preserve });
			}
		}

		/// <summary>
		/// 0 gives "A", 25 "Z", 26 "AA".
		/// </summary>
		static string GetColumnName(int index)
		{
			var result = "";
			index++;
			while (index > 0)
			{
				var m = (index - 1) % 26;
				result = (char)('A' + m) + result;
				index = (index - m - 1) / 26;
			}
			return result;
		}

		void CheckOpen()
		{
			OperationError.ThrowIf(_Writer == null || _Closed, "0A8D5E3B6C71", "Лист не открыт");
		}

		public void Dispose()
		{
			if (_Writer == null || _Closed) return;
			_Closed = true;
			_Writer.WriteEndElement();
			_Writer.Close();
		}

		class Scope : IDisposable
		{
			Action _End;
			public Scope(Action end) { _End = end; }
			public void Dispose()
			{
				var end = _End;
				_End = null;
				end?.Invoke();
			}
		}
	}
}
