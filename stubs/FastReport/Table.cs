// Stand-in for FastReport (see Report.cs): table objects.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FastReport.Table
{
	public class TableColumn
	{
		public float Width;
		public float AbsLeft;
	}

	public class TableRow
	{
		public float Height;
		public float AbsTop;
	}

	public class TableCell : TextObject { }

	/// <summary>
	/// A grid of text cells; cells are addressed as [column, row].
	/// </summary>
	public class TableBase : ReportComponentBase
	{
		public List<TableColumn> Columns { get; private set; } = new List<TableColumn>();
		public List<TableRow> Rows { get; private set; } = new List<TableRow>();
		TableCell[,] _Cells = new TableCell[0, 0];

		public int ColumnCount => Columns.Count;
		public int RowCount => Rows.Count;

		public TableCell this[int column, int row] => _Cells[column, row];

		internal void LoadCells(XElement e)
		{
			foreach (var x in e.Elements().Where(a => a.Name.LocalName == "TableColumn"))
				Columns.Add(new TableColumn { Width = Number(x, "Width") });
			var rows = e.Elements().Where(a => a.Name.LocalName == "TableRow").ToList();
			foreach (var x in rows)
				Rows.Add(new TableRow { Height = Number(x, "Height") });
			_Cells = new TableCell[Columns.Count, Rows.Count];
			for (int r = 0; r < rows.Count; r++)
			{
				var cells = rows[r].Elements().Where(a => a.Name.LocalName == "TableCell").ToList();
				for (int c = 0; c < Columns.Count; c++)
				{
					var cell = new TableCell();
					if (c < cells.Count) cell.Load(cells[c]);
					cell.Parent = this;
					_Cells[c, r] = cell;
				}
			}
			Layout();
		}

		/// <summary>
		/// Column and row positions follow from the widths and heights; cells take their place.
		/// </summary>
		void Layout()
		{
			float left = AbsLeft;
			foreach (var column in Columns) { column.AbsLeft = left; left += column.Width; }
			float top = AbsTop;
			foreach (var row in Rows) { row.AbsTop = top; top += row.Height; }
			for (int c = 0; c < Columns.Count; c++)
				for (int r = 0; r < Rows.Count; r++)
				{
					var cell = _Cells[c, r];
					// Each cell here covers exactly one column and one row. FastReport's TableCell
					// also has ColSpan and RowSpan, which this stub neither reads nor applies, and
					// rows keep their loaded heights rather than growing to fit their text.
					cell.Left = Columns[c].AbsLeft - AbsLeft;
					cell.Top = Rows[r].AbsTop - AbsTop;
					cell.Width = Columns[c].Width;
					cell.Height = Rows[r].Height;
				}
		}

		/// <summary>
		/// Fills the cells of a printed copy from the template's cells.
		/// </summary>
		internal void PrintCells(TableBase template, Report report)
		{
			var columns = Columns = template.Columns.Select(a => new TableColumn { Width = a.Width }).ToList();
			var rows = Rows = template.Rows.Select(a => new TableRow { Height = a.Height }).ToList();
			_Cells = new TableCell[columns.Count, rows.Count];
			for (int c = 0; c < columns.Count; c++)
				for (int r = 0; r < rows.Count; r++)
				{
					var source = template[c, r];
					var cell = (TableCell)source.CloneForPrint();
					cell.Text = Expressions.Fill(report, source.Text);
					if (cell.Hyperlink.Expression != "")
						cell.Hyperlink.Value = System.Convert.ToString(report.Calc(cell.Hyperlink.Expression), CultureInfo.CurrentCulture) ?? "";
					cell.Parent = this;
					_Cells[c, r] = cell;
				}
		}

		internal void Relayout() => Layout();

		/// <summary>
		/// The cells, row by row.
		/// </summary>
		internal IEnumerable<TableCell> Cells
		{
			get
			{
				for (int r = 0; r < RowCount; r++)
					for (int c = 0; c < ColumnCount; c++)
						yield return _Cells[c, r];
			}
		}
	}
}
