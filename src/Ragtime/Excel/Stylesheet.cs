/*
 * Builds the styles part of a spreadsheet document around an Open XML Stylesheet element. The
 * constructor creates each style collection and puts a default entry at index 0 (a Calibri 11
 * font, an empty fill, an empty border, base cell formats and the Normal style), so other formats
 * can refer to id 0. Every Add method goes through GetOrAdd, which hashes the element's XML
 * together with its collection type and returns the id already given to an identical element
 * instead of appending a duplicate. Save should follow the last Add, since it sets each Count from
 * the children present at that moment.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;

namespace Ragtime.Excel
{
	public class Stylesheet
	{
		/// <summary>
		/// All style collections below hang off this element.
		/// </summary>
		internal DocumentFormat.OpenXml.Spreadsheet.Stylesheet _Stylesheet = new DocumentFormat.OpenXml.Spreadsheet.Stylesheet();

		// 1 .. 163 reserved for built-in number formats
		uint _NextNumberingFormatId = 165;

		internal Stylesheet()
		{
			_Stylesheet.Fonts = new DocumentFormat.OpenXml.Spreadsheet.Fonts();
			AddFont(new Font()
			{
				FontName = new FontName() { Val = "Calibri" },
				FontSize = new FontSize() { Val = 11 }
			});

			_Stylesheet.Fills = new DocumentFormat.OpenXml.Spreadsheet.Fills();
			AddFill(new Fill() { PatternFill = new PatternFill() { PatternType = PatternValues.None } });

			_Stylesheet.Borders = new DocumentFormat.OpenXml.Spreadsheet.Borders();
			AddBorder(new Border()
			{
				LeftBorder = new LeftBorder(),
				RightBorder = new RightBorder(),
				TopBorder = new TopBorder(),
				BottomBorder = new BottomBorder(),
				DiagonalBorder = new DiagonalBorder()
			});

			_Stylesheet.CellStyleFormats = new DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats();
			AddCellStyleFormat(new CellFormat()
			{
				NumberFormatId = 0,
				FontId = 0,
				FillId = 0,
				BorderId = 0
			});

			_Stylesheet.CellFormats = new DocumentFormat.OpenXml.Spreadsheet.CellFormats();
			AddCellFormat(new CellFormat()
			{
				NumberFormatId = 0,
				FontId = 0,
				FillId = 0,
				BorderId = 0,
				FormatId = 0
			});

			_Stylesheet.NumberingFormats = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormats();

			_Stylesheet.CellStyles = new DocumentFormat.OpenXml.Spreadsheet.CellStyles();
			AddCellStyle(new CellStyle()
			{
				Name = "Normal",
				FormatId = 0,
				BuiltinId = 0
			});

			_Stylesheet.DifferentialFormats = new DocumentFormat.OpenXml.Spreadsheet.DifferentialFormats();

			_Stylesheet.TableStyles = new DocumentFormat.OpenXml.Spreadsheet.TableStyles();
			_Stylesheet.TableStyles.DefaultTableStyle = "TableStyleMedium9"; // Жирные линии, светлая сетка, затененный заголовок.
			_Stylesheet.TableStyles.DefaultPivotStyle = "PivotStyleLight16"; // Жирные линии, светлая сетка, затененный заголовок.
		}

		/// <summary>
		/// Maps a hash of the collection type and element XML to the id returned for it; one
		/// dictionary serves all collections, and the type name in the key keeps them apart.
		/// </summary>
		private Dictionary<Guid, uint> _Ids = new Dictionary<Guid, uint>();

		/// <summary>
		/// Without getId, the id is the element's zero-based position: the first font gets 0 and
		/// the next distinct one gets 1. With getId, the callback runs only for new elements, so
		/// counters advance just when something is appended. A duplicate is not appended by this
		/// call.
		/// </summary>
		private uint GetOrAdd<T>(OpenXmlCompositeElement collection, T element, Func<T, uint> getId = null) where T : OpenXmlElement
		{
			var hash = Utils.MurmurGuid(new BinaryKeyBuilder().Append(collection.GetType().FullName).Append(element.OuterXml).Build(true));
			if (!_Ids.TryGetValue(hash, out UInt32 v))
			{
				v = (getId?.Invoke(element)) ?? (UInt32)collection.ChildElements.Count;
				collection.AppendChild<T>(element);
				_Ids[hash] = v;
			}
			return v;
		}

		public uint AddFont(Font f) => GetOrAdd(_Stylesheet.Fonts, f);
		public uint AddFill(Fill f) => GetOrAdd(_Stylesheet.Fills, f);
		public uint AddBorder(Border b) => GetOrAdd(_Stylesheet.Borders, b);
		public uint AddDifferentialFormats(DifferentialFormat f) => GetOrAdd(_Stylesheet.DifferentialFormats, f);
		public uint AddTableStyle(TableStyle s) => GetOrAdd(_Stylesheet.TableStyles, s);

		uint _NextCellStyleFormatId = 0;
		public uint AddCellStyleFormat(CellFormat f)
		{
			// FormatId is reset to 0 before hashing so matching does not depend on an id the
			// caller set; afterwards the element receives its assigned id, which also lands in the
			// stored XML when the element was just appended.
			f.FormatId = 0U;
			var r = GetOrAdd(_Stylesheet.CellStyleFormats, f, _ => _NextCellStyleFormatId++);
			f.FormatId = r;
			return r;
		}

		uint _NextCellFormatId = 0;
		public uint AddCellFormat(CellFormat f)
		{
			// Every cell format is stored with FormatId 0, pointing at the default cell style
			// format; ids come from a separate counter that starts at 0, so the constructor's base
			// format gets 0.
			f.FormatId = 0U;
			return GetOrAdd(_Stylesheet.CellFormats, f, _ => _NextCellFormatId++);
		}

		/// <summary>
		/// Registers the format code as a numbering format and returns a cell format that applies
		/// it; passing the same code twice yields the same ids both times.
		/// </summary>
		public uint AddCellFormat(string numberFormatCode)
		{
			var numberFormatId = AddNumberingFormat(new NumberingFormat()
			{
				FormatCode = StringValue.FromString(numberFormatCode)
			});

			return AddCellFormat(new CellFormat()
			{
				NumberFormatId = numberFormatId,
				ApplyNumberFormat = true
			});
		}

		/// <summary>
		/// Custom numbering ids start at 165 and rise by one per new format: the first distinct
		/// code gets 165, the second 166, and a repeated code returns its earlier id.
		/// NumberFormatId is zeroed before hashing so it does not affect matching.
		/// </summary>
		public uint AddNumberingFormat(NumberingFormat f)
		{
			f.NumberFormatId = 0U;
			var r = GetOrAdd(_Stylesheet.NumberingFormats, f, _ => _NextNumberingFormatId++);
			f.NumberFormatId = r;
			return r;
		}

		uint _NextCellStyleId = 0;
		/// <summary>
		/// Ids come from their own counter, so the Normal style added by the constructor takes 0.
		/// </summary>
		public uint AddCellStyle(CellStyle s)
		{
			return GetOrAdd(_Stylesheet.CellStyles, s, _ => _NextCellStyleId++);
		}

		internal void Save()
		{
			// Counts are taken from the children present now, so elements added after Save are not
			// counted until Save runs again.
			_Stylesheet.Fonts.Count = (UInt32)_Stylesheet.Fonts.ChildElements.Count;
			_Stylesheet.Fills.Count = (UInt32)_Stylesheet.Fills.ChildElements.Count;
			_Stylesheet.Borders.Count = (UInt32)_Stylesheet.Borders.ChildElements.Count;
			_Stylesheet.CellStyleFormats.Count = (UInt32)_Stylesheet.CellStyleFormats.ChildElements.Count;
			_Stylesheet.CellFormats.Count = (UInt32)_Stylesheet.CellFormats.ChildElements.Count;
			_Stylesheet.NumberingFormats.Count = (UInt32)_Stylesheet.NumberingFormats.ChildElements.Count;
			_Stylesheet.CellStyles.Count = (UInt32)_Stylesheet.CellStyles.ChildElements.Count;
			_Stylesheet.DifferentialFormats.Count = (UInt32)_Stylesheet.DifferentialFormats.ChildElements.Count;
			_Stylesheet.TableStyles.Count = (UInt32)_Stylesheet.TableStyles.ChildElements.Count;
			_Stylesheet.Save();
		}
	}
}
