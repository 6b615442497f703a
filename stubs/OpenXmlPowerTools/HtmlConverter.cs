// Stand-in for the OpenXmlPowerTools package (not served on NuGet), written from this code's calls:
// converts the body of a plain Word document to an XHTML page — paragraphs (Heading styles as h1..h6),
// bold/italic/underlined runs, tabs and line breaks, tables, hyperlinks and pictures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using V = DocumentFormat.OpenXml.Vml;

namespace OpenXmlPowerTools
{
	public static class HtmlConverter
	{
		private const string BaseCss =
			"table { border-collapse: collapse; } td { border: 1px solid #999; padding: 2px 6px; vertical-align: top; }";

		/// <summary>Builds the &lt;html&gt; element for the document's main part.</summary>
		public static XElement ConvertToHtml(WordprocessingDocument doc, HtmlConverterSettings settings)
		{
			// This only reads the document. OpenXmlPowerTools first accepts tracked revisions and
			// simplifies the markup in the document itself before converting.
			if (doc == null) throw new ArgumentNullException(nameof(doc));
			var converter = new Converter(doc.MainDocumentPart, settings ?? new HtmlConverterSettings());
			var body = new XElement(Xhtml.body);
			var docBody = doc.MainDocumentPart?.Document?.Body;
			if (docBody != null) converter.AddBlocks(body, docBody);

			var html = new XElement(Xhtml.html,
				new XElement(Xhtml.head,
					new XElement(Xhtml.meta, new XAttribute(NoNamespace.charset, "UTF-8")),
					new XElement(Xhtml.title, settings?.PageTitle ?? ""),
					new XElement(Xhtml.style, BaseCss + (settings?.AdditionalCss != null ? " " + settings.AdditionalCss : ""))),
				body);

			// an empty non-void element must keep its end tag, else HTML parsers read "<td />" as an open tag
			foreach (var e in html.Descendants().Where(e => e.IsEmpty && e.Name != Xhtml.br && e.Name != Xhtml.img && e.Name != Xhtml.meta))
				e.Value = "";
			return html;
		}

		private class Converter
		{
			private static readonly Regex HeadingRx = new Regex(@"^heading\s*([1-6])$", RegexOptions.IgnoreCase);
			private readonly MainDocumentPart part;
			private readonly HtmlConverterSettings settings;
			private readonly Dictionary<string, string> styleNames;

			public Converter(MainDocumentPart part, HtmlConverterSettings settings)
			{
				this.part = part;
				this.settings = settings;
				styleNames = part?.StyleDefinitionsPart?.Styles?.Elements<Style>()
					.Where(s => s.StyleId?.Value != null)
					.GroupBy(s => s.StyleId.Value)
					.ToDictionary(g => g.Key, g => g.First().StyleName?.Val?.Value ?? "")
					?? new Dictionary<string, string>();
			}

			/// <summary>Block content: paragraphs, tables, and containers (content controls etc.) holding them.</summary>
			public void AddBlocks(XElement target, OpenXmlElement parent)
			{
				foreach (var child in parent.ChildElements)
				{
					if (child is Paragraph p) target.Add(ConvertParagraph(p));
					else if (child is Table t) target.Add(ConvertTable(t));
					else if (child is SectionProperties || child is SdtProperties || child is SdtEndCharProperties) continue;
					else if (child.HasChildren) AddBlocks(target, child);
				}
			}

			private XElement ConvertParagraph(Paragraph p)
			{
				var styleId = p.ParagraphProperties?.ParagraphStyleId?.Val?.Value;
				var element = new XElement(HeadingLevel(styleId) is int level ? Xhtml.xhtml + ("h" + level) : Xhtml.p);
				// The class gets no CSS rule here. OpenXmlPowerTools with this setting writes a
				// rule for each class it makes into the page's style sheet.
				if (styleId != null && settings.FabricateCssClasses)
					element.Add(new XAttribute(NoNamespace.@class, (settings.CssClassPrefix ?? "") + styleId));

				var justification = p.ParagraphProperties?.Justification?.Val;
				if (justification != null)
				{
					var align = justification.Value == JustificationValues.Center ? "center"
						: justification.Value == JustificationValues.Right || justification.Value == JustificationValues.End ? "right"
						: justification.Value == JustificationValues.Both ? "justify" : null;
					if (align != null) element.Add(new XAttribute(NoNamespace.style, "text-align: " + align));
				}

				AddInline(element, p);
				// an empty paragraph still takes a line, as in Word
				if (!element.Nodes().Any()) element.Add("\u00A0");
				return element;
			}

			private int? HeadingLevel(string styleId)
			{
				if (styleId == null) return null;
				var m = HeadingRx.Match(styleId);
				if (!m.Success && styleNames.TryGetValue(styleId, out var name)) m = HeadingRx.Match(name);
				return m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : (int?)null;
			}

			/// <summary>Inline content: runs, hyperlinks, and containers (fields, content controls, insertions) holding them.</summary>
			private void AddInline(XElement target, OpenXmlElement parent)
			{
				foreach (var child in parent.ChildElements)
				{
					if (child is Run r) AddRun(target, r);
					else if (child is Hyperlink h)
					{
						var a = new XElement(Xhtml.a);
						var href = HyperlinkTarget(h);
						if (href != null) a.Add(new XAttribute(NoNamespace.href, href));
						AddInline(a, h);
						target.Add(a);
					}
					else if (child is DeletedRun || child is MoveFromRun || child is OpenXmlLeafElement) continue;
					else if (child.HasChildren) AddInline(target, child);
				}
			}

			private string HyperlinkTarget(Hyperlink h)
			{
				if (h.Id?.Value != null)
				{
					var rel = part?.HyperlinkRelationships.FirstOrDefault(x => x.Id == h.Id.Value);
					if (rel != null) return rel.Uri.OriginalString + (h.Anchor?.Value != null ? "#" + h.Anchor.Value : "");
				}
				return h.Anchor?.Value != null ? "#" + h.Anchor.Value : null;
			}

			private void AddRun(XElement target, Run run)
			{
				var props = run.RunProperties;
				XElement outer = null, inner = null;
				void Wrap(XName name)
				{
					var e = new XElement(name);
					if (inner == null) outer = e; else inner.Add(e);
					inner = e;
				}
				// Formatting becomes b, i and u elements here. OpenXmlPowerTools writes runs as
				// span elements that carry their formatting as CSS.
				if (IsOn(props?.Bold)) Wrap(Xhtml.b);
				if (IsOn(props?.Italic)) Wrap(Xhtml.i);
				if (props?.Underline?.Val == null ? props?.Underline != null : props.Underline.Val.Value != UnderlineValues.None) Wrap(Xhtml.u);
				var content = inner ?? target;

				foreach (var child in run.ChildElements)
				{
					switch (child)
					{
						case Text t: content.Add(t.Text); break;
						case TabChar _: content.Add("\t"); break;
						case Break _:
						case CarriageReturn _: content.Add(new XElement(Xhtml.br)); break;
						case NoBreakHyphen _: content.Add("\u2011"); break;
						case Drawing d: content.Add(ConvertDrawing(d)); break;
						case Picture pict: content.Add(ConvertVmlPicture(pict)); break;
					}
				}
				if (outer != null && outer.DescendantNodes().Any()) target.Add(outer);
			}

			private static bool IsOn(OnOffType value) => value != null && (value.Val == null || value.Val.Value);

			private XElement ConvertDrawing(Drawing d)
			{
				var blip = d.Descendants<A.Blip>().FirstOrDefault();
				var docPr = d.Descendants<DW.DocProperties>().FirstOrDefault();
				var extent = d.Descendants<DW.Extent>().FirstOrDefault();
				XAttribute style = null;
				if (extent?.Cx != null && extent.Cy != null)
				{
					// 914400 EMU to the inch, 96 px to the inch
					style = new XAttribute(NoNamespace.style, string.Format(CultureInfo.InvariantCulture,
						"width: {0}px; height: {1}px;", Math.Round(extent.Cx.Value / 9525.0), Math.Round(extent.Cy.Value / 9525.0)));
				}
				var alt = docPr?.Description?.Value ?? docPr?.Title?.Value;
				return ConvertImage(blip?.Embed?.Value, style, string.IsNullOrEmpty(alt) ? null : alt);
			}

			private XElement ConvertVmlPicture(Picture pict)
			{
				var data = pict.Descendants<V.ImageData>().FirstOrDefault();
				var shapeStyle = pict.Descendants<V.Shape>().FirstOrDefault()?.Style?.Value;
				var style = shapeStyle == null ? null : new XAttribute(NoNamespace.style, shapeStyle);
				return ConvertImage(data?.RelationshipId?.Value, style, data?.Title?.Value);
			}

			private XElement ConvertImage(string relId, XAttribute style, string alt)
			{
				if (relId == null || settings.ImageHandler == null || part == null) return null;
				if (!(part.Parts.FirstOrDefault(x => x.RelationshipId == relId).OpenXmlPart is ImagePart imagePart)) return null;
				byte[] bytes;
				using (var stream = imagePart.GetStream(FileMode.Open, FileAccess.Read))
				using (var ms = new MemoryStream())
				{
					stream.CopyTo(ms);
					bytes = ms.ToArray();
				}
				return settings.ImageHandler(new ImageInfo
				{
					ContentType = imagePart.ContentType,
					Bitmap = new EmbeddedImage(bytes, imagePart.ContentType),
					ImgStyleAttribute = style,
					AltText = alt,
				});
			}

			private XElement ConvertTable(Table table)
			{
				var element = new XElement(Xhtml.table);
				var rows = table.Elements<TableRow>().Select(r => GridCells(r)).ToList();
				for (int i = 0; i < rows.Count; i++)
				{
					var tr = new XElement(Xhtml.tr);
					foreach (var (cell, column, span) in rows[i])
					{
						var merge = cell.TableCellProperties?.VerticalMerge;
						if (merge != null && (merge.Val == null || merge.Val.Value == MergedCellValues.Continue)) continue;
						var td = new XElement(Xhtml.td);
						if (span > 1) td.Add(new XAttribute(NoNamespace.colspan, span));
						if (merge != null)
						{
							// a restarted vertical merge spans the following rows continuing it in the same column
							int rowSpan = 1;
							while (i + rowSpan < rows.Count && rows[i + rowSpan].Any(c => c.Column == column
								&& c.Cell.TableCellProperties?.VerticalMerge is VerticalMerge vm
								&& (vm.Val == null || vm.Val.Value == MergedCellValues.Continue)))
								rowSpan++;
							if (rowSpan > 1) td.Add(new XAttribute(NoNamespace.rowspan, rowSpan));
						}
						AddBlocks(td, cell);
						tr.Add(td);
					}
					element.Add(tr);
				}
				return element;
			}

			/// <summary>The row's cells with the grid column each starts at and the columns it spans.</summary>
			private static List<(TableCell Cell, int Column, int Span)> GridCells(TableRow row)
			{
				var cells = new List<(TableCell, int, int)>();
				int column = row.TableRowProperties?.GetFirstChild<GridBefore>()?.Val?.Value ?? 0;
				foreach (var cell in row.Elements<TableCell>())
				{
					int span = Math.Max(1, cell.TableCellProperties?.GridSpan?.Val?.Value ?? 1);
					cells.Add((cell, column, span));
					column += span;
				}
				return cells;
			}
		}
	}
}
