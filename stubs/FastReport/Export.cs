// Stand-in for FastReport (see Report.cs): writers of prepared pages. Every format places the
// printed objects (texts, check boxes, table cells) of each page: HTML and MHT by position,
// PDF as positioned text (standard Helvetica, so characters outside Latin-1 come out as '?'),
// XLSX and DOCX as a grid whose rows and columns are the distinct object positions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using FastReport.Table;

namespace FastReport.Export
{
	/// <summary>
	/// One printed object of a page, with its place in pixels from the page's top left corner.
	/// </summary>
	internal class PrintedItem
	{
		public ReportComponentBase Source;
		public float Left, Top, Width, Height;
		public string Text;
		public bool Clickable;
	}

	public abstract class ExportBase : IDisposable
	{
		public bool ShowProgress { get; set; }
		public bool OpenAfterExport { get; set; }
		/// <summary>
		/// Pages to write, 1-based, e.g. "1,3-5"; empty writes all.
		/// </summary>
		public string PageNumbers { get; set; } = "";

		public void Export(Report report, Stream stream)
		{
			if (report.PreparedPages == null) throw new InvalidOperationException("Отчет не подготовлен");
			DoExport(report, GetPageIndexes(report), stream);
		}

		protected abstract void DoExport(Report report, List<int> pages, Stream stream);

		List<int> GetPageIndexes(Report report)
		{
			var count = report.PreparedPages.Count;
			if (string.IsNullOrWhiteSpace(PageNumbers)) return Enumerable.Range(0, count).ToList();
			var result = new List<int>();
			foreach (var part in PageNumbers.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var range = part.Split('-');
				if (!int.TryParse(range[0].Trim(), out var from)) continue;
				var to = from;
				if (range.Length > 1 && !int.TryParse(range[1].Trim(), out to)) to = count;
				for (int i = Math.Max(from, 1); i <= Math.Min(to, count); i++)
					if (!result.Contains(i - 1)) result.Add(i - 1);
			}
			return result;
		}

		internal static List<PrintedItem> GetItems(ReportPage page)
		{
			var result = new List<PrintedItem>();
			foreach (var band in page.Bands)
				foreach (var item in band.Children.OfType<ReportComponentBase>())
				{
					if (item is TableBase table)
					{
						foreach (var cell in table.Cells)
							result.Add(Create(cell, cell.AbsLeft, cell.AbsTop, cell.Text));
					}
					else if (item is TextObjectBase text)
						result.Add(Create(item, item.AbsLeft, item.AbsTop, text.Text));
					else if (item is CheckBoxObject box)
						result.Add(Create(item, item.AbsLeft, item.AbsTop, box.Checked ? "☑" : "☐"));
				}
			return result;
		}

		static PrintedItem Create(ReportComponentBase source, float left, float top, string text) => new PrintedItem
		{
			Source = source,
			Left = left,
			Top = top,
			Width = source.Width,
			Height = source.Height,
			Text = text ?? "",
			Clickable = source is CheckBoxObject || source.HasClickListeners() || (source.Hyperlink.Kind == HyperlinkKind.Custom && source.Hyperlink.Value != ""),
		};

		internal static float PageHeight(List<PrintedItem> items) => items.Count == 0 ? 0 : items.Max(a => a.Top + a.Height);

		/// <summary>
		/// Rows and columns of a grid: the distinct tops and lefts of the items (rounded to a pixel).
		/// </summary>
		internal static (List<int> Rows, List<int> Columns) GetGrid(List<PrintedItem> items)
			=> (items.Select(a => (int)Math.Round(a.Top)).Distinct().OrderBy(a => a).ToList(),
				items.Select(a => (int)Math.Round(a.Left)).Distinct().OrderBy(a => a).ToList());

		public virtual void Dispose() { }
	}
}

namespace FastReport.Export.Html
{
	public class HTMLPageData
	{
		public string CSSText { get; set; }
		public string PageText { get; set; }
		public List<Stream> Pictures { get; } = new List<Stream>();
		public List<string> Guids { get; } = new List<string>();
	}

	public class HTMLExport : ExportBase
	{
		public enum ExportType { Default, WebPreview, WebPrint }

		public ExportType ExportMode { get; set; }
		public string StylePrefix { get; set; } = "";
		public bool Pictures { get; set; } = true;
		public bool EmbedPictures { get; set; }
		public string WebImagePrefix { get; set; } = "";
		/// <summary>
		/// Click handler markup: {0} report id, {1} "click", {2} "object,page,left,top".
		/// </summary>
		public string OnClickTemplate { get; set; } = "";
		public string ReportID { get; set; } = "";
		public bool EnableMargins { get; set; }
		public float Zoom { get; set; } = 1;
		public bool Layers { get; set; } = true;
		public bool SinglePage { get; set; }
		public bool Navigator { get; set; }
		public bool Print { get; set; }
		public bool Preview { get; set; }
		public bool SubFolder { get; set; }

		public List<HTMLPageData> PreparedPages { get; } = new List<HTMLPageData>();
		public int Count => PreparedPages.Count;
		/// <summary>
		/// The single page written for printing (Print with SinglePage).
		/// </summary>
		public HTMLPageData PrintPageData { get; private set; }

		/// <summary>
		/// Web mode: the result goes to PreparedPages and the stream may be null.
		/// </summary>
		public void Init_WebMode()
		{
			Navigator = false;
			SubFolder = false;
		}

		const float Margin = 37.8f;

		protected override void DoExport(Report report, List<int> pages, Stream stream)
		{
			PreparedPages.Clear();
			var css = GetCss();
			if (SinglePage)
			{
				var text = new StringBuilder();
				foreach (var index in pages)
					text.Append(GetPageText(report, index));
				PreparedPages.Add(new HTMLPageData { CSSText = css, PageText = text.ToString() });
				if (Print) PrintPageData = PreparedPages[0];
			}
			else
				foreach (var index in pages)
					PreparedPages.Add(new HTMLPageData { CSSText = css, PageText = GetPageText(report, index) });

			if (stream != null)
			{
				var html = new StringBuilder();
				html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
					.Append(WebUtility.HtmlEncode(report.ReportInfo.Name))
					.Append("</title>").Append(css).Append("</head><body");
				if (Print) html.Append(" onload=\"window.print()\"");
				html.Append('>');
				foreach (var page in PreparedPages) html.Append(page.PageText);
				html.Append("</body></html>");
				var bytes = Encoding.UTF8.GetBytes(html.ToString());
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		string GetCss() => "<style type=\"text/css\">"
			+ $".{StylePrefix}page{{position:relative;background:#fff;margin:0 auto 8px auto;box-shadow:0 0 4px #999;}}"
			+ $".{StylePrefix}obj{{position:absolute;overflow:hidden;white-space:pre-wrap;font-family:Arial,sans-serif;font-size:{(10 * Zoom).ToString("0.##", CultureInfo.InvariantCulture)}pt;}}"
			+ $".{StylePrefix}click{{cursor:pointer;}}"
			+ "@media print{." + StylePrefix + "page{box-shadow:none;page-break-after:always;}}"
			+ "</style>";

		string GetPageText(Report report, int index)
		{
			var page = report.PreparedPages.GetPage(index);
			var items = GetItems(page);
			var margin = EnableMargins ? Margin : 0;
			var width = (page.Width + 2 * margin) * Zoom;
			var height = (PageHeight(items) + 2 * margin) * Zoom;
			var result = new StringBuilder();
			result.Append($"<div class=\"{StylePrefix}page\" style=\"width:{Px(width)};height:{Px(height)}\">");
			foreach (var item in items)
			{
				if (!string.IsNullOrEmpty(item.Source.Bookmark))
					result.Append($"<a name=\"{WebUtility.HtmlEncode(item.Source.Bookmark)}\"></a>");
				result.Append($"<div class=\"{StylePrefix}obj");
				if (item.Clickable && OnClickTemplate != "") result.Append($" {StylePrefix}click");
				result.Append($"\" style=\"left:{Px((item.Left + margin) * Zoom)};top:{Px((item.Top + margin) * Zoom)};width:{Px(item.Width * Zoom)};height:{Px(item.Height * Zoom)}\"");
				if (item.Clickable && OnClickTemplate != "")
				{
					// Whole pixels, so the receiver parses them in any culture.
					var value = $"{item.Source.Name},{index + 1},{Math.Floor(item.Left).ToString(CultureInfo.InvariantCulture)},{Math.Floor(item.Top).ToString(CultureInfo.InvariantCulture)}";
					result.Append(" onclick=\"").Append(WebUtility.HtmlEncode(string.Format(OnClickTemplate, ReportID, "click", value))).Append('"');
				}
				else if (item.Source.Hyperlink.Kind == HyperlinkKind.URL && item.Source.Hyperlink.Value != "")
					result.Append(" onclick=\"window.open('").Append(WebUtility.HtmlEncode(item.Source.Hyperlink.Value.Replace("'", "\\'"))).Append("')\"");
				result.Append('>').Append(WebUtility.HtmlEncode(item.Text)).Append("</div>");
			}
			result.Append("</div>");
			return result.ToString();
		}

		static string Px(float value) => value.ToString("0.##", CultureInfo.InvariantCulture) + "px";
	}
}

namespace FastReport.Export.Mht
{
	/// <summary>
	/// The single-page HTML export as a MIME web archive.
	/// </summary>
	public class MHTExport : ExportBase
	{
		protected override void DoExport(Report report, List<int> pages, Stream stream)
		{
			var html = new MemoryStream();
			using (var export = new Html.HTMLExport { SinglePage = true, PageNumbers = PageNumbers })
				export.Export(report, html);
			var boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
			var text = new StringBuilder();
			text.Append("MIME-Version: 1.0\r\n");
			text.Append($"Content-Type: multipart/related; boundary=\"{boundary}\"; type=\"text/html\"\r\n\r\n");
			text.Append($"--{boundary}\r\n");
			text.Append("Content-Type: text/html; charset=\"utf-8\"\r\n");
			text.Append("Content-Transfer-Encoding: base64\r\n");
			text.Append("Content-Location: report.html\r\n\r\n");
			text.Append(Convert.ToBase64String(html.ToArray(), Base64FormattingOptions.InsertLineBreaks));
			text.Append($"\r\n--{boundary}--\r\n");
			var bytes = Encoding.ASCII.GetBytes(text.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}

namespace FastReport.Export.Pdf
{
	/// <summary>
	/// A PDF page per prepared page with its texts at their places. Texts use a TrueType font of
	/// the system (DejaVu Sans, Liberation Sans or Arial, embedded), so any script shows; without
	/// one they fall back to Helvetica, where characters outside Latin-1 come out as '?'.
	/// </summary>
	public class PDFExport : ExportBase
	{
		public enum ExportType { Default, WebPrint }

		public string Title { get; set; } = "";
		public bool ShowPrintDialog { get; set; }
		public ExportType ExportMode { get; set; }

		const float PtPerPx = 0.75f;
		const float FontSize = 9;

		static readonly string[] FontFiles =
		{
			"/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
			"/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf",
			"/usr/share/fonts/TTF/DejaVuSans.ttf",
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
		};

		protected override void DoExport(Report report, List<int> pages, Stream stream)
		{
			var font = TrueTypeFont.Load(FontFiles);
			var used = new SortedDictionary<ushort, char>();

			// 1 catalog, 2 pages, 3 font, 4 info, then a page and its content per page, then the
			// parts of an embedded font.
			var objects = new List<string> { null, null, null, null };
			var kids = new List<int>();
			foreach (var index in pages)
			{
				var page = report.PreparedPages.GetPage(index);
				var items = GetItems(page);
				var width = Math.Max(page.Width * PtPerPx, 595);
				var height = Math.Max(PageHeight(items) * PtPerPx + 56, 842);
				var content = new StringBuilder();
				foreach (var item in items.Where(a => a.Text.Length > 0))
				{
					var lines = item.Text.Replace("\r", "").Split('\n');
					for (int l = 0; l < lines.Length; l++)
					{
						var x = item.Left * PtPerPx + 28;
						var y = height - 28 - item.Top * PtPerPx - FontSize * (l + 1);
						var text = font == null ? "(" + Escape(lines[l]) + ")" : "<" + font.Encode(lines[l], used) + ">";
						content.Append($"BT /F1 {N(FontSize)} Tf {N(x)} {N(y)} Td {text} Tj ET\n");
					}
				}
				var data = content.ToString();
				kids.Add(objects.Count + 1);
				objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {N(width)} {N(height)}] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
				objects.Add($"<< /Length {data.Length} >>\nstream\n{data}endstream");
			}

			var catalog = "<< /Type /Catalog /Pages 2 0 R";
			if (ShowPrintDialog) catalog += " /OpenAction << /S /JavaScript /JS (this.print\\({bUI: true}\\);) >>";
			objects[0] = catalog + " >>";
			objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids.Select(a => a + " 0 R"))}] /Count {kids.Count} >>";
			objects[3] = $"<< /Title {TextString(Title != "" ? Title : report.ReportInfo.Name)} /Producer (Ragtime FastReport stand-in) >>";
			if (font == null)
				objects[2] = "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>";
			else
			{
				int cid = objects.Count + 1;
				objects[2] = $"<< /Type /Font /Subtype /Type0 /BaseFont /{font.Name} /Encoding /Identity-H /DescendantFonts [{cid} 0 R] /ToUnicode {cid + 3} 0 R >>";
				var widths = string.Join(" ", used.Keys.Select(g => $"{g} [{font.Width(g)}]"));
				objects.Add($"<< /Type /Font /Subtype /CIDFontType2 /BaseFont /{font.Name} /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor {cid + 1} 0 R /DW 1000 /W [{widths}] /CIDToGIDMap /Identity >>");
				objects.Add($"<< /Type /FontDescriptor /FontName /{font.Name} /Flags 32 /FontBBox [{font.BBox}] /ItalicAngle 0 /Ascent {font.Ascent} /Descent {font.Descent} /CapHeight {font.Ascent} /StemV 80 /FontFile2 {cid + 2} 0 R >>");
				var file = Latin1.GetString(font.Data);
				objects.Add($"<< /Length {file.Length} /Length1 {file.Length} >>\nstream\n{file}\nendstream");
				var map = new StringBuilder();
				map.Append("/CIDInit /ProcSet findresource begin 12 dict begin begincmap /CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def ");
				map.Append("/CMapName /Adobe-Identity-UCS def /CMapType 2 def 1 begincodespacerange <0000> <FFFF> endcodespacerange\n");
				foreach (var part in used.Select(a => a).Chunk(100))
				{
					map.Append($"{part.Length} beginbfchar\n");
					foreach (var pair in part) map.Append($"<{pair.Key:X4}> <{(int)pair.Value:X4}>\n");
					map.Append("endbfchar\n");
				}
				map.Append("endcmap CMapName currentdict /CMap defineresource pop end end");
				objects.Add($"<< /Length {map.Length} >>\nstream\n{map}\nendstream");
			}

			var output = new MemoryStream();
			void Write(string s) { var b = Latin1.GetBytes(s); output.Write(b, 0, b.Length); }
			Write("%PDF-1.4\n");
			var offsets = new List<long>();
			for (int i = 0; i < objects.Count; i++)
			{
				offsets.Add(output.Position);
				Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
			}
			var xref = output.Position;
			Write($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
			foreach (var offset in offsets) Write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
			Write($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R /Info 4 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			output.Position = 0;
			output.CopyTo(stream);
		}

		static readonly Encoding Latin1 = Encoding.Latin1;

		static string N(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

		/// <summary>
		/// Text for a PDF string in the standard font: Latin-1 only, with (, ) and \ escaped.
		/// </summary>
		static string Escape(string text)
		{
			var result = new StringBuilder();
			foreach (var c in text)
			{
				if (c == '(' || c == ')' || c == '\\') result.Append('\\').Append(c);
				else if (c < 32) result.Append(' ');
				else if (c > 255) result.Append('?');
				else result.Append(c);
			}
			return result.ToString();
		}

		/// <summary>
		/// A document text string (title): UTF-16 with byte order mark, in hex.
		/// </summary>
		static string TextString(string text)
			=> "<FEFF" + string.Concat((text ?? "").Select(c => ((int)c).ToString("X4"))) + ">";

		/// <summary>
		/// What the export needs of a TrueType font file: glyph ids by character (cmap format 4),
		/// advance widths, bounding box and vertical metrics, in thousandths of the em.
		/// </summary>
		class TrueTypeFont
		{
			public byte[] Data;
			public string Name;
			public string BBox;
			public int Ascent, Descent;
			int _UnitsPerEm;
			ushort[] _Advances;
			readonly Dictionary<char, ushort> _Glyphs = new Dictionary<char, ushort>();

			public static TrueTypeFont Load(IEnumerable<string> files)
			{
				foreach (var file in files)
				{
					try
					{
						if (!File.Exists(file)) continue;
						var font = new TrueTypeFont { Data = File.ReadAllBytes(file) };
						font.Name = new string(Path.GetFileNameWithoutExtension(file).Where(char.IsLetterOrDigit).ToArray());
						if (font.Parse()) return font;
					}
					catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is IndexOutOfRangeException || e is ArgumentException)
					{
					}
				}
				return null;
			}

			int U16(int at) => (Data[at] << 8) | Data[at + 1];
			int S16(int at) => (short)U16(at);
			int U32(int at) => (Data[at] << 24) | (Data[at + 1] << 16) | (Data[at + 2] << 8) | Data[at + 3];

			bool Parse()
			{
				var tables = new Dictionary<string, int>();
				var count = U16(4);
				for (int i = 0; i < count; i++)
				{
					var at = 12 + 16 * i;
					tables[Encoding.ASCII.GetString(Data, at, 4)] = U32(at + 8);
				}
				if (!new[] { "head", "hhea", "hmtx", "cmap" }.All(tables.ContainsKey)) return false;

				var head = tables["head"];
				_UnitsPerEm = U16(head + 18);
				BBox = string.Join(" ", new[] { 36, 38, 40, 42 }.Select(o => Scale(S16(head + o))));
				var hhea = tables["hhea"];
				Ascent = Scale(S16(hhea + 4));
				Descent = Scale(S16(hhea + 6));
				var metrics = U16(hhea + 34);
				var hmtx = tables["hmtx"];
				_Advances = new ushort[metrics];
				for (int i = 0; i < metrics; i++) _Advances[i] = (ushort)U16(hmtx + 4 * i);

				var cmap = tables["cmap"];
				int subtable = -1;
				for (int i = 0; i < U16(cmap + 2); i++)
				{
					var platform = U16(cmap + 4 + 8 * i);
					var encoding = U16(cmap + 6 + 8 * i);
					var offset = cmap + U32(cmap + 8 + 8 * i);
					if (U16(offset) == 4 && (platform == 3 && encoding == 1 || platform == 0)) { subtable = offset; break; }
				}
				if (subtable < 0) return false;

				var segments = U16(subtable + 6) / 2;
				var ends = subtable + 14;
				var starts = ends + 2 * segments + 2;
				var deltas = starts + 2 * segments;
				var ranges = deltas + 2 * segments;
				for (int s = 0; s < segments; s++)
				{
					int end = U16(ends + 2 * s), start = U16(starts + 2 * s), delta = S16(deltas + 2 * s), range = U16(ranges + 2 * s);
					for (int c = start; c <= end && c < 0xFFFF; c++)
					{
						int glyph;
						if (range == 0) glyph = (c + delta) & 0xFFFF;
						else
						{
							var at = ranges + 2 * s + range + 2 * (c - start);
							glyph = U16(at);
							if (glyph != 0) glyph = (glyph + delta) & 0xFFFF;
						}
						if (glyph != 0) _Glyphs[(char)c] = (ushort)glyph;
					}
				}
				return _Glyphs.Count > 0;
			}

			int Scale(int units) => units * 1000 / _UnitsPerEm;

			public int Width(ushort glyph) => Scale(_Advances[Math.Min(glyph, _Advances.Length - 1)]);

			/// <summary>
			/// The text as 4-digit hex glyph ids; characters the font lacks become glyph 0.
			/// </summary>
			public string Encode(string text, IDictionary<ushort, char> used)
			{
				var result = new StringBuilder();
				foreach (var c in text)
				{
					var glyph = c < 32 ? _Glyphs.GetValueOrDefault(' ') : _Glyphs.GetValueOrDefault(c);
					if (glyph != 0) used[glyph] = c < 32 ? ' ' : c;
					result.Append(glyph.ToString("X4"));
				}
				return result.ToString();
			}
		}
	}
}

namespace FastReport.Export.OoXML
{
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Packaging;
	using S = DocumentFormat.OpenXml.Spreadsheet;
	using W = DocumentFormat.OpenXml.Wordprocessing;

	/// <summary>
	/// A sheet per prepared page; numbers stay numbers.
	/// </summary>
	public class Excel2007Export : ExportBase
	{
		protected override void DoExport(Report report, List<int> pages, Stream stream)
		{
			var buffer = new MemoryStream();
			using (var document = SpreadsheetDocument.Create(buffer, SpreadsheetDocumentType.Workbook))
			{
				var workbook = document.AddWorkbookPart();
				workbook.Workbook = new S.Workbook();
				var sheets = workbook.Workbook.AppendChild(new S.Sheets());
				uint number = 1;
				foreach (var index in pages)
				{
					var items = GetItems(report.PreparedPages.GetPage(index));
					var (rows, columns) = GetGrid(items);
					var data = new S.SheetData();
					foreach (var row in rows)
					{
						var r = new S.Row { RowIndex = (uint)(rows.IndexOf(row) + 1) };
						foreach (var item in items.Where(a => (int)Math.Round(a.Top) == row).OrderBy(a => a.Left))
						{
							var column = columns.IndexOf((int)Math.Round(item.Left));
							var cell = new S.Cell { CellReference = ColumnName(column) + r.RowIndex.Value };
							if (decimal.TryParse(item.Text.Replace('\u00a0', ' ').Replace(" ", ""), NumberStyles.Number, CultureInfo.CurrentCulture, out var value) && item.Text.Trim().Length > 0)
								cell.CellValue = new S.CellValue(value.ToString(CultureInfo.InvariantCulture));
							else
							{
								cell.DataType = S.CellValues.InlineString;
								cell.InlineString = new S.InlineString(new S.Text(item.Text) { Space = SpaceProcessingModeValues.Preserve });
							}
							if (r.Elements<S.Cell>().All(a => a.CellReference != cell.CellReference))
								r.Append(cell);
						}
						data.Append(r);
					}
					var part = workbook.AddNewPart<WorksheetPart>();
					part.Worksheet = new S.Worksheet(data);
					sheets.Append(new S.Sheet { Id = workbook.GetIdOfPart(part), SheetId = number, Name = "Страница " + number });
					number++;
				}
				workbook.Workbook.Save();
			}
			buffer.Position = 0;
			buffer.CopyTo(stream);
		}

		static string ColumnName(int index)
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
	}

	/// <summary>
	/// A table per prepared page, pages separated by page breaks.
	/// </summary>
	public class Word2007Export : ExportBase
	{
		protected override void DoExport(Report report, List<int> pages, Stream stream)
		{
			var buffer = new MemoryStream();
			using (var document = WordprocessingDocument.Create(buffer, WordprocessingDocumentType.Document))
			{
				var main = document.AddMainDocumentPart();
				var body = new W.Body();
				main.Document = new W.Document(body);
				bool first = true;
				foreach (var index in pages)
				{
					if (!first) body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
					first = false;
					var items = GetItems(report.PreparedPages.GetPage(index));
					var (rows, columns) = GetGrid(items);
					if (rows.Count == 0) continue;
					var table = new W.Table(new W.TableProperties(new W.TableBorders(
						new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 2 },
						new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 2 })));
					table.Append(new W.TableGrid(columns.Select(_ => new W.GridColumn())));
					foreach (var row in rows)
					{
						var cells = new string[columns.Count];
						foreach (var item in items.Where(a => (int)Math.Round(a.Top) == row))
						{
							var column = columns.IndexOf((int)Math.Round(item.Left));
							cells[column] = cells[column] == null ? item.Text : cells[column] + " " + item.Text;
						}
						var tr = new W.TableRow();
						foreach (var text in cells)
						{
							var paragraph = new W.Paragraph();
							var lines = (text ?? "").Replace("\r", "").Split('\n');
							var run = new W.Run();
							for (int l = 0; l < lines.Length; l++)
							{
								if (l > 0) run.Append(new W.Break());
								run.Append(new W.Text(lines[l]) { Space = SpaceProcessingModeValues.Preserve });
							}
							paragraph.Append(run);
							tr.Append(new W.TableCell(paragraph));
						}
						table.Append(tr);
					}
					body.Append(table);
				}
				main.Document.Save();
			}
			buffer.Position = 0;
			buffer.CopyTo(stream);
		}
	}
}
