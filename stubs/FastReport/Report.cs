// Stand-in for the FastReport library (not served by any package registry). It keeps only the
// members Ragtime uses: it loads a .frx template (pages, bands, text and check box objects,
// tables, the data dictionary), fills the bands with the registered data row by row (expressions
// in [brackets], hyperlinks, BeforePrint and Click events), and writes the prepared pages out as
// HTML, MHT, PDF, XLSX or DOCX (see Export.cs). Layout is one prepared page per template page;
// fonts, pictures, formats and scripts of the template are not interpreted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FastReport.Data;
using FastReport.Table;

namespace FastReport
{
	public enum Language { CSharp, Vb }

	public enum HyperlinkKind { URL, PageNumber, Bookmark, DetailReport, DetailPage, Custom }

	public class Hyperlink
	{
		public HyperlinkKind Kind { get; set; } = HyperlinkKind.URL;
		public string Expression { get; set; } = "";
		/// <summary>
		/// The evaluated Expression of a printed object (or the fixed value of the template).
		/// </summary>
		public string Value { get; set; } = "";

		internal Hyperlink Clone() => (Hyperlink)MemberwiseClone();
	}

	public class ReportInfo
	{
		public string Name { get; set; } = "";
	}

	/// <summary>
	/// Any named part of a report: pages, bands, objects, data sources.
	/// </summary>
	public class Base : IDisposable
	{
		public string Name { get; set; } = "";
		public Base Parent { get; internal set; }
		internal List<Base> Children = new List<Base>();

		public Report Report
		{
			get
			{
				// Printed objects and data sources know their report directly; template objects
				// through their parents.
				for (Base x = this; x != null; x = x.Parent)
				{
					if (x is Report r) return r;
					if (x._Report != null) return x._Report;
				}
				return null;
			}
			internal set => _Report = value;
		}
		Report _Report;

		/// <summary>
		/// This object's descendants, depth first.
		/// </summary>
		public List<Base> AllObjects
		{
			get
			{
				var result = new List<Base>();
				void Add(Base b) { foreach (var c in b.Children) { result.Add(c); Add(c); } }
				Add(this);
				return result;
			}
		}

		internal void AddChild(Base child)
		{
			child.Parent = this;
			Children.Add(child);
		}

		/// <summary>
		/// A copy for a prepared page: same settings and event handlers, own hyperlink, no children.
		/// </summary>
		internal virtual Base CloneForPrint()
		{
			var result = (Base)MemberwiseClone();
			result.Children = new List<Base>();
			result.Parent = null;
			return result;
		}

		public virtual void Dispose() { }

		internal virtual void Load(XElement e)
		{
			Name = (string)e.Attribute("Name") ?? "";
		}
	}

	public class ReportComponentBase : Base
	{
		public float Left { get; set; }
		public float Top { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public bool Visible { get; set; } = true;
		public string Bookmark { get; set; } = "";
		public Hyperlink Hyperlink { get; private set; } = new Hyperlink();
		internal string BookmarkExpression = "";

		public float AbsLeft => Left + ((Parent as ReportComponentBase)?.AbsLeft ?? 0);
		public float AbsTop => Top + ((Parent as ReportComponentBase)?.AbsTop ?? 0);
		public RectangleF AbsBounds => new RectangleF(AbsLeft, AbsTop, Width, Height);

		public event EventHandler Click;
		public event EventHandler BeforePrint;

		public bool HasClickListeners() => Click != null;
		public void OnClick(EventArgs e) => Click?.Invoke(this, e ?? EventArgs.Empty);
		internal void OnBeforePrint() => BeforePrint?.Invoke(this, EventArgs.Empty);

		internal override Base CloneForPrint()
		{
			var result = (ReportComponentBase)base.CloneForPrint();
			result.Hyperlink = Hyperlink.Clone();
			return result;
		}

		internal override void Load(XElement e)
		{
			base.Load(e);
			Left = Number(e, "Left");
			Top = Number(e, "Top");
			Width = Number(e, "Width");
			Height = Number(e, "Height");
			Visible = (string)e.Attribute("Visible") != "false";
			BookmarkExpression = (string)e.Attribute("Bookmark") ?? "";
			if (Enum.TryParse<HyperlinkKind>((string)e.Attribute("Hyperlink.Kind") ?? "", out var kind)) Hyperlink.Kind = kind;
			Hyperlink.Expression = (string)e.Attribute("Hyperlink.Expression") ?? "";
			Hyperlink.Value = (string)e.Attribute("Hyperlink.Value") ?? "";
			if (Hyperlink.Expression != "" && e.Attribute("Hyperlink.Kind") == null) Hyperlink.Kind = HyperlinkKind.Custom;
		}

		internal static float Number(XElement e, string name)
			=> float.TryParse((string)e.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
	}

	public class TextObjectBase : ReportComponentBase
	{
		public string Text { get; set; } = "";

		internal override void Load(XElement e)
		{
			base.Load(e);
			Text = (string)e.Attribute("Text") ?? "";
		}
	}

	public class TextObject : TextObjectBase { }

	public class CheckBoxObject : ReportComponentBase
	{
		public bool Checked { get; set; }
		/// <summary>
		/// The data column ("Source.Column") the box shows.
		/// </summary>
		public string DataColumn { get; set; } = "";

		internal override void Load(XElement e)
		{
			base.Load(e);
			Checked = (string)e.Attribute("Checked") != "false";
			DataColumn = (string)e.Attribute("DataColumn") ?? "";
		}
	}

	/// <summary>
	/// A horizontal strip of a page: printed once (titles, headers, footers) or once per data row.
	/// </summary>
	public class BandBase : ReportComponentBase
	{
		/// <summary>
		/// Element name of the band in the template, e.g. "ReportTitleBand".
		/// </summary>
		public string Kind { get; internal set; } = "";
		public List<ReportComponentBase> Objects => Children.OfType<ReportComponentBase>().Where(a => !(a is BandBase)).ToList();
	}

	public class DataBand : BandBase
	{
		public DataSourceBase DataSource { get; set; }
		internal string DataSourceName = "";
		public BandBase Header { get; internal set; }
		public BandBase Footer { get; internal set; }
		/// <summary>
		/// Bands printed under each row of this band.
		/// </summary>
		public List<BandBase> Bands => Children.OfType<BandBase>().Where(a => a != Header && a != Footer).ToList();
	}

	public class ReportPage : Base
	{
		public List<BandBase> Bands => Children.OfType<BandBase>().ToList();
		public float Width { get; internal set; } = 793.7f;
	}

	public class PreparedPages
	{
		internal readonly List<ReportPage> Pages = new List<ReportPage>();
		public int Count => Pages.Count;
		public ReportPage GetPage(int index) => index >= 0 && index < Pages.Count ? Pages[index] : null;
		public void ModifyPage(int index, ReportPage page)
		{
			if (index >= 0 && index < Pages.Count && page != null) Pages[index] = page;
		}
	}

	public class Report : Base
	{
		public Language ScriptLanguage { get; set; } = Language.CSharp;
		public string[] ReferencedAssemblies { get; set; } = new string[0];
		public ReportInfo ReportInfo { get; } = new ReportInfo();
		public Dictionary Dictionary { get; }
		public PreparedPages PreparedPages { get; private set; }
		public bool NeedRefresh { get; private set; }
		public event EventHandler StartReport;
		public event EventHandler FinishReport;

		public List<ReportPage> Pages => Children.OfType<ReportPage>().ToList();

		public Report()
		{
			Dictionary = new Dictionary(this);
		}

		public static Report FromStream(Stream stream)
		{
			var report = new Report();
			report.Load(XDocument.Load(stream).Root);
			return report;
		}

		internal override void Load(XElement e)
		{
			base.Load(e);
			if (Enum.TryParse<Language>((string)e.Attribute("ScriptLanguage") ?? "", out var language)) ScriptLanguage = language;
			ReferencedAssemblies = ((string)e.Attribute("ReferencedAssemblies") ?? "")
				.Split(new[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a != "").ToArray();
			ReportInfo.Name = (string)e.Attribute("ReportInfo.Name") ?? "";

			foreach (var x in e.Elements())
			{
				if (x.Name.LocalName == "Dictionary") Dictionary.Load(x);
				else if (x.Name.LocalName == "ReportPage")
				{
					var page = new ReportPage();
					page.Load(x);
					var paperWidth = ReportComponentBase.Number(x, "PaperWidth");
					if (paperWidth > 0) page.Width = paperWidth * 96f / 25.4f;
					AddChild(page);
					LoadChildren(page, x);
				}
			}
			// Bands find their data sources once the dictionary is read.
			foreach (var band in AllObjects.OfType<DataBand>())
				band.DataSource = Dictionary.FindDataSource(band.DataSourceName);
		}

		static void LoadChildren(Base owner, XElement e)
		{
			foreach (var x in e.Elements())
			{
				var name = x.Name.LocalName;
				Base item;
				if (name == "DataBand") item = new DataBand { DataSourceName = (string)x.Attribute("DataSource") ?? "" };
				else if (name.EndsWith("Band")) item = new BandBase { Kind = name };
				else if (name == "TextObject" || name == "RichObject" || name == "HtmlObject") item = new TextObject();
				else if (name == "CheckBoxObject") item = new CheckBoxObject();
				else if (name == "TableObject") item = new TableBase();
				else if (name.EndsWith("Object")) item = new ReportComponentBase();
				else continue;

				item.Load(x);
				owner.AddChild(item);
				if (item is TableBase table) table.LoadCells(x);
				else LoadChildren(item, x);

				if (owner is DataBand data && item is BandBase band)
				{
					if (name == "DataHeaderBand") data.Header = band;
					else if (name == "DataFooterBand") data.Footer = band;
				}
			}
		}

		public void RegisterData(IEnumerable data, string name) => Dictionary.RegisterData(data, name);

		public DataSourceBase GetDataSource(string name) => Dictionary.FindDataSource(name);

		public void SetParameterValue(string name, object value)
		{
			var parameter = Dictionary.Parameters.FindByName(name);
			if (parameter == null)
			{
				parameter = new Parameter(name) { DataType = value?.GetType() };
				Dictionary.Parameters.Add(parameter);
			}
			parameter.Value = value;
		}

		/// <summary>
		/// Fills the bands with data: every page of the template gives one prepared page.
		/// </summary>
		public void PreparePhase1()
		{
			StartReport?.Invoke(this, EventArgs.Empty);
			var pages = new PreparedPages();
			foreach (var page in Pages)
			{
				var prepared = new ReportPage { Name = page.Name, Width = page.Width, Report = this };
				float top = 0;
				foreach (var band in page.Bands)
					top = PrintBand(band, prepared, top);
				pages.Pages.Add(prepared);
			}
			PreparedPages = pages;
		}

		/// <summary>
		/// Ends the preparation started by PreparePhase1.
		/// </summary>
		public void PreparePhase2()
		{
			NeedRefresh = false;
			FinishReport?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks for the report to be prepared again (done by InteractiveRefresh).
		/// </summary>
		public void Refresh() => NeedRefresh = true;

		public void InteractiveRefresh()
		{
			PreparePhase1();
			PreparePhase2();
		}

		float PrintBand(BandBase band, ReportPage page, float top)
		{
			if (band is DataBand data)
			{
				var source = data.DataSource;
				if (source == null) return top;
				source.Init();
				if (source.RowCount > 0 && data.Header != null) top = PrintOnce(data.Header, page, top);
				for (int i = 0; i < source.RowCount; i++)
				{
					source.CurrentRowNo = i;
					top = PrintOnce(data, page, top);
					foreach (var child in data.Bands)
						top = PrintBand(child, page, top);
				}
				if (source.RowCount > 0 && data.Footer != null) top = PrintOnce(data.Footer, page, top);
				return top;
			}
			// Bands inside another band (the data band of a group header, a child band) follow it.
			top = PrintOnce(band, page, top);
			foreach (var child in band.Children.OfType<BandBase>())
				top = PrintBand(child, page, top);
			return top;
		}

		float PrintOnce(BandBase band, ReportPage page, float top)
		{
			band.Visible = true;
			band.OnBeforePrint();
			if (!band.Visible) return top;

			var printed = (BandBase)band.CloneForPrint();
			printed.Top = top;
			printed.Report = this;
			page.AddChild(printed);
			foreach (var item in band.Objects)
				printed.AddChild(Print(item));
			foreach (var table in printed.Children.OfType<TableBase>())
				table.Relayout();
			return top + band.Height;
		}

		ReportComponentBase Print(ReportComponentBase item)
		{
			item.OnBeforePrint();
			var printed = (ReportComponentBase)item.CloneForPrint();
			if (printed.Hyperlink.Expression != "")
				printed.Hyperlink.Value = Convert.ToString(Calc(printed.Hyperlink.Expression), CultureInfo.CurrentCulture) ?? "";
			if (item.BookmarkExpression != "")
				printed.Bookmark = Convert.ToString(Calc(item.BookmarkExpression), CultureInfo.CurrentCulture) ?? "";
			if (printed is TextObjectBase text)
				text.Text = Expressions.Fill(this, text.Text);
			if (printed is CheckBoxObject box && box.DataColumn != "")
			{
				var value = Calc(box.DataColumn);
				if (value is bool b && !box.HasClickListeners()) box.Checked = b;
			}
			if (printed is TableBase table)
				table.PrintCells(item as TableBase, this);
			return printed;
		}

		/// <summary>
		/// Evaluates an expression over the current data rows, parameters and registered functions.
		/// </summary>
		public object Calc(string expression) => Expressions.Evaluate(this, expression);

		internal DataBand FindBand(string name) => AllObjects.OfType<DataBand>().FirstOrDefault(a => a.Name == name);
	}
}
