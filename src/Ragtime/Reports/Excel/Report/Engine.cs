/*
 * Exports an IQueryable<R> to one Excel worksheet as a background job, as a flat list, as rows
 * grouped by RowGroupFields, or as a pivot table. The constructor normalises the parameters, and
 * Run builds a column tree: row-group columns, then regular columns, then one pivot subtree. It
 * then writes the header rows and the data, recursing through the group levels with one
 * GetTableDataHandler query per expanded group, and finally sets widths and borders. All writing
 * shares the row cursor _RIndex, which only moves forward through MoveRIndex. It also shares the
 * column lists and index map that BuildColumns fills, so BuildColumns must run before anything is
 * written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Jobs;
using Ragtime.TableViewer;
using System.Drawing;
using Newtonsoft.Json;

using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.ConditionalFormatting;

namespace Ragtime.Reports.Excel.Report
{
	// Колонка определяет нижележащие ячейки:
	//  - либо две ячейки - пара "Заголовок/Значение".. Значение может быть агрегировано - колонка в Sum-области
	//  - либо несколько колонок, каждая из колонок - группа, в каждой группе одна или больше колонок
	public class Engine<R> : Job<Guid> where R : class
	{
		/// <summary>
		/// Normalised by RefineParameters in the constructor, so later code can rely on non-null
		/// Fields, RowGroupFields, ValueFields, Sort, Aggregates and SummarySettings.
		/// </summary>
		private Parameters<R> _Parameters;
		private IQueryable<R> _Data;
		private ExcelWorksheet _Sheet;
		/// <summary>
		/// Row where the next data row is written; starts at 1 in Run and advances through
		/// MoveRIndex.
		/// </summary>
		private int _RIndex;
		/// <summary>
		/// Root of the column tree; it has no title and is never written itself, only its children
		/// are.
		/// </summary>
		private Column<R> _Columns;
		public override string Title => "Экспорт в Excel: " + _Parameters.DocumentTitle;
		/// <summary>
		/// Maps a pivot column Path to its leaf column, so pivot values keyed by path can find
		/// their target cell column.
		/// </summary>
		private Dictionary<string, Column<R>> _ColumnByPath = new Dictionary<string, Column<R>>();
		private List<Column<R>> _RowGroupColumns = new List<Column<R>>();
		private List<Column<R>> _ValueColumns = new List<Column<R>>(); // Значения. Выбрана опция: выводить столбцы с обычными значениями.
		private List<Column<R>> _PivotColumns = new List<Column<R>>(); // Агрегирующие/многомерные колонки Pivot-таблицы.
		private List<Column<R>> _RegularColumns = new List<Column<R>>(); // Колонки с обычными значениями и неагрегирующими подытоговками.

		public Engine(Parameters<R> parameters, IQueryable<R> data)
		{
			_Parameters = RefineParameters(parameters);
			_Data = data;
		}

		/// <summary>
		/// Saves the workbook into a non-durable xlsx blob and returns what blob.Set returns; the
		/// package is disposed once the stream has been written.
		/// </summary>
		public override Guid Body()
		{
			var blob = new Blob() { MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", FileName = Utils.GetFileName(_Parameters.DocumentTitle, ".xlsx"), Durable = false };
			using (var package = Run())
				return blob.Set(stream => package.SaveAs(stream));
		}

		/// <summary>
		/// Sheet name falls back to "Данные" when there is no DocumentTitle.
		/// </summary>
		public ExcelPackage Run()
		{
			var package = new ExcelPackage();
			_Sheet = package.Workbook.Worksheets.Add(_Parameters.DocumentTitle ?? "Данные");
			_RIndex = 1;
			WriteDataPage();
			return package;
		}

		/// <summary>
		/// Mutates and returns the same Parameters instance.
		/// </summary>
		private Parameters<R> RefineParameters(Parameters<R> parameters)
		{
			if (parameters.PivotMode || parameters.Fields == null) parameters.Fields = new Field[0]; // В Pivot-режиме не используется
			if (parameters.PivotMode) parameters.PivotFields = parameters.PivotFields.Where(field => field.Pivoting == true).ToArray();                // Вывод только выбранных полей
			parameters.RowGroupFields = (parameters.RowGroupFields ?? new Field[0]).Where(field => field.Grouping == true).ToArray(); // Вывод только выбранных полей
			// Precedence makes this (no group fields and not pivot) or (ValueFields null); value
			// totals are therefore dropped for an ungrouped non-pivot export.
			if (parameters.RowGroupFields.Length == 0 && !parameters.PivotMode || parameters.ValueFields == null) parameters.ValueFields = new Field[0];
			parameters.ValueFields = parameters.ValueFields.Where(field => field.Totals == true).ToArray(); // Вывод только выбранных полей
			parameters.Sort = parameters.Sort ?? new DynamicSort();
			parameters.Aggregates = parameters.Aggregates ?? new Dictionary<Field, AggFunction>();
			parameters.SummarySettings = parameters.SummarySettings ?? new SummarySettings
			{
				ShowFullTotalsColumn = true,
				ShowPartialTotalsColumn = true,
				ShowFullTotalsRow = false,
				ShowPartialTotalsRow = true,
				PartialTotalsColumnOverrides = new Dictionary<string, bool>(),
				PartialTotalsRowOverrides = new Dictionary<string, bool>(),
			};

			return parameters;
		}
		private void WriteParamsPage()
		{
		}

		private void WriteDataPage()
		{
			// Построить дерево колонок с вычисленными индексами.
			BuildColumns();

			// Вывести строки заголовков колонок. (ColumnName/ColumnTitle или CaptionList)
			WriteColumns();

			// Группы или все строки
			if (_Parameters.RowGroupFields.Length == 0) WriteLeaves(null);
			else WriteGroup(new object[0]);

			// Форматирование
			Format();
		}

		/// <summary>
		/// Leaves are numbered left to right in the order GetLeaves returns them. For example, 2
		/// group fields, 1 regular field and a pivot subtree with 3 leaves give CIndex 1–2, 3 and
		/// 4–6.
		/// </summary>
		private void BuildColumns()
		{
			AddLog("Определяем список колонок", ErrorSeverity.Info);

			// левый блок
			_Columns = new Column<R>();

			foreach (var field in _Parameters.RowGroupFields)
			{
				var column = CreateRegularColumn(field);
				_Columns.Children.Add(column);
				_RowGroupColumns.Add(column);
			}

			foreach (var field in _Parameters.Fields)
			{
				var column = CreateRegularColumn(field);
				_Columns.Children.Add(column);
				_RegularColumns.Add(column);
				if (_Parameters.ValueFields.Contains(field)) _ValueColumns.Add(column);
			}

			// правый блок
			var pivotColumns = GetPivotColumns();
			if (pivotColumns != null)
				_Columns.Children.Add(CreatePivotColumn(pivotColumns));

			int cIndex = 1;

			// Заказать те, которые имеют Field - рисуются, не имеют Field - заголовки еще-какой-то-группы
			foreach (var column in _Columns.GetLeaves())
			{
				column.CIndex = cIndex++;
				if (column.Path != null) _ColumnByPath[column.Path] = column;
				if (column.IsPivot) _PivotColumns.Add(column); // Слева РегулярныеКолонки.Concat(ПивотКолонки)
			}

			// высоты колонок
			_Columns.Height = _Columns.Depth;
			_Columns.Level = 0;
		}

		private Column<R> CreateRegularColumn(Field field)
		{
			var result = new Column<R>// Заголовок колонки
			{
				Title = field.Ui.Caption,
				Field = field,
			};
			return result;
		}

		/// <summary>
		/// Builds the pivot subtree recursively, giving each node a link to its parent and taking
		/// Field from the catalogue only when the source column names one.
		/// </summary>
		private Column<R> CreatePivotColumn(GetTableDataResult.PivotColumn pivotColumn, Column<R> parent = null)
		{
			var result = new Column<R>();
			result.Title = pivotColumn.Presentation; //colName = fieldName_childName_childName // _.TripDate_2013_3
			if (pivotColumn.Field != null) result.Field = Cataloque.GetTableLike(typeof(R), true).Fields.Get(pivotColumn.Field);
			result.Totals = pivotColumn.Totals;
			result.Path = pivotColumn.Path;
			result.PivotFieldName = pivotColumn.PivotField;
			result.PivotParent = parent;
			if (pivotColumn.Children != null) foreach (var child in pivotColumn.Children) result.Children.Add(CreatePivotColumn(child, result));
			return result;
		}

		private void WriteColumns()
		{
			foreach (var column in _Columns.Children) WriteColumn(column, _RIndex);

			// Header rows are 1 through Depth − 1, because the untitled root level takes no row.
			var headerRange = _Sheet.Cells[1, 1, _Columns.Depth - 1, _Columns.EndCIndex];
			headerRange.Style.Border.BorderAround(ExcelBorderStyle.Thick);

			var firstPivotColumn = _PivotColumns.FirstOrDefault();

			// Заморозка строк
			// Заморозка колонок
			if (firstPivotColumn != null) _Sheet.View.FreezePanes(_Columns.Depth, firstPivotColumn.StartCIndex);

			// With _RIndex starting at 1, this leaves the cursor at Depth, the first row after the
			// headers.
			MoveRIndex(_Columns.Depth - 1); // Значения в ячейках с индексом строки на 1 меньше текущего. Можно сдвигать на +1 после вывода всех строк данных.
		}

		/// <summary>
		/// Writes one header cell merged over Height rows and over the column's leaf span, then
		/// places the children directly below it.
		/// </summary>
		private void WriteColumn(Column<R> column, int rIndex)
		{
			// Весь заголовок колонки - одна ячейка
			var cell = _Sheet.Cells[rIndex, column.StartCIndex, rIndex + column.Height - 1, column.EndCIndex];
			cell.Merge = true;
			cell.Value = column.Title;
			cell.Style.WrapText = true;
			cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
			cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
			cell.Style.Font.Bold = true;
			cell.Style.Border.BorderAround(ExcelBorderStyle.Thin);

			if (column.Children.Count > 1)
			{
				var totColumn = column.Children.FirstOrDefault(a => a.Totals == true);

				// When a totals child exists, the columns before it get an outline at this
				// column's Level and start collapsed, so only the totals stay visible. For
				// example, a group spanning columns 4–7 with its totals child at 7 collapses
				// columns 4–6.
				if (totColumn != null)
				{
					// Находим группу, которая должна быть свернута
					var start = column.StartCIndex;
					var end = totColumn.StartCIndex - 1;

					for (int i = start; i <= end; i++)
					{
						var col = _Sheet.Column(i);
						col.OutlineLevel = column.Level; // Установка уровня вложенности
						col.Collapsed = true;
					}
				}
			}

			foreach (var child in column.Children) // Строки выводятся рекурсиво. 
				WriteColumn(child, rIndex + column.Height);
		}

		/// <summary>
		/// Runs a separate query that asks only for the pivot column structure, with no pivot data,
		/// so headers can be laid out before any rows are fetched.
		/// </summary>
		private GetTableDataResult.PivotColumn GetPivotColumns()
		{
			if (_Parameters.PivotFields == null) return null;
			var firstArgs = NewDataArgs();
			firstArgs.GetPivotData = false;
			firstArgs.GetPivotColumns = true; // В этом случае DataForm.Result будет содержать только Columns

			// Выводить только группировочные строки, по которым есть данные.
			firstArgs.GroupByKeys = new string[] { };

			var firstHandler = new GetTableDataHandler<R>();
			firstHandler.Run(firstArgs, _Data);
			return firstHandler.Result.PivotColumns;
		}

		/// <summary>
		/// Fetches the groups one level below rowGroupKeys and, for each group, either recurses or
		/// writes its leaf rows, then writes that group's footer row. A sums row labelled "Итого:"
		/// follows at the end of the level when sum data came back.
		/// </summary>
		private void WriteGroup(object[] rowGroupKeys)
		{
			var level = rowGroupKeys.Length;
			var forms = GetData(rowGroupKeys);

			// Не обязательно возвращает значение. Результат сортируется.
			var groupColumn = _RowGroupColumns[rowGroupKeys.Length];
			// Prepare, when set, is run on every group row before any of them is written.
			if (groupColumn.Prepare != null) foreach (var row in forms.RowData) groupColumn.Prepare(row);

			var field = _Parameters.RowGroupFields[rowGroupKeys.Length];
			for (var i = 0; i < forms.RowData.Length; i++)
			{
				var row = forms.RowData[i];
				var startIndex = _RIndex;
				// The key path grows by this group's value and is used as a filter by the nested
				// GetData call.
				var nextLevelKeys = rowGroupKeys.Append(Record<R>.GetValueGetter(field)(row)).ToArray(); // Расширяем ключами этой группы

				// Если keys.Length = RowGroupFields.Length, то это лист. Иначе - внутренняя группа
				if (nextLevelKeys.Length == _Parameters.RowGroupFields.Length) // Лист
				{
					// In pivot mode leaf rows are not written; the last group level is shown only
					// by its footer row with pivot values.
					if (!_Parameters.PivotMode) WriteLeaves(nextLevelKeys);
				}
				else
					WriteGroup(nextLevelKeys); // Промежуточная группа

				WriteGroupFooter(level, row, forms.PivotData?[i], startIndex); // Footer - group row
			}
			if (forms.SumData != null) WriteValues(_ValueColumns, forms.SumData, true);
			if (forms.PivotSumData != null) WritePivotValues(forms.PivotSumData);
			if (forms.PivotSumData != null || forms.SumData != null)
			{
				var totalCell = _Sheet.Cells[_RIndex, 1];
				totalCell.Value = "Итого:";
				var documentRow = _Sheet.Cells[_RIndex, 1, _RIndex, _Columns.EndCIndex];
				documentRow.Style.Font.Bold = true;
				MoveRIndex(1);
			}
		}

		private void WriteGroupFooter(int level, R row, IDictionary<string, object> pivotData, int startRIndex)
		{
			// Only the deepest group level in pivot mode writes a plain one-row value; every other
			// footer gets a merged label and outlining.
			var isLastGroup = _Parameters.PivotMode && level == _Parameters.RowGroupFields.Length - 1;
			ExcelRange c;

			if (isLastGroup)
				c = WriteValue(_RowGroupColumns[level], row, true);
			else
			{
				// В случае не _Parameters.PivotMode строки одной из групп вложенных колонок 
				c = _Sheet.Cells[startRIndex, level + 1, _RIndex, level + 1];
				c.Merge = true;
				c.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
				c.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
				c.Style.Font.Bold = true;
				c.Value = _RowGroupColumns[level].GetValue(row);
				c.Style.Border.BorderAround(ExcelBorderStyle.Thin);
			}

			c.Style.WrapText = true;

			// В случае полного/пустого. Если не содержит данных, присоединяем пустые колонки
			if (_ValueColumns.Count > 0 && row != null) WriteValues(_ValueColumns, row, true);
			WritePivotValues(pivotData);

			if (!isLastGroup)
			{
				_Sheet.Row(_RIndex).Style.Font.Bold = true;

				// Встроенная группировка
				for (int i = startRIndex; i < _RIndex; i++)
				{
					var outlineRow = _Sheet.Row(i);
					if (outlineRow.OutlineLevel == 0)
					{
						outlineRow.OutlineLevel = level + 1;
						outlineRow.Collapsed = true;
					}
				}
			}

			if (!isLastGroup)
			{
				for (var i = level + 2; i <= _Columns.EndCIndex; i++) _Sheet.Cells[_RIndex, i].Style.Border.BorderAround(ExcelBorderStyle.Thin); // Неагрегирующее итоговая строка без колонки не рамочится.
			}

			MoveRIndex(1);
		}

		/// <summary>
		/// rowGroupKeys is null for the ungrouped export, which GetData treats as an empty key
		/// path.
		/// </summary>
		private void WriteLeaves(object[] rowGroupKeys)
		{
			// Заполнить DataForm.
			var forms = GetData(rowGroupKeys);

			// Не обязательно возвращает значение.
			foreach (var row in forms.RowData) Prepare(_RegularColumns, row);

			// If no rows come back, endIndex stays at startIndex and the formatting below touches
			// only the current, unwritten row.
			var startIndex = _RIndex;
			var endIndex = _RIndex;

			for (var i = 0; i < forms.RowData.Length; i++)
			{
				var row = forms.RowData[i];
				WriteValues(_RegularColumns, row, false);
				WritePivotValues(forms.PivotData?[i]);
				endIndex = _RIndex;

				MoveRIndex(1);
			}

			// Формат колонок в диапазоне
			foreach (var column in _RegularColumns) FormatRange(_Sheet.Cells[startIndex, column.CIndex, endIndex, column.CIndex], column);
		}

		private void Prepare(IEnumerable<Column<R>> columns, R row)
		{
			foreach (var c in columns)
				c.Prepare?.Invoke(row);
		}

		private ExcelRange WriteValue(Column<R> col, R row, bool format)
		{
			var range = _Sheet.Cells[_RIndex, col.CIndex];
			WriteValue(range, col, col.GetValue(row));
			if (format) FormatRange(range, col);
			return range;
		}

		private void WriteValue(ExcelRange range, Column<R> col, object value)
		{
			// When the column has a Field, a value equal to Utils.Default for its runtime type is
			// skipped and the cell stays empty; columns without a Field write the value as given.
			if (value != null && col.Field != null)
			{
				// Если нет Field, то записываем что есть
				if (value.Equals(Utils.Default(value.GetType()))) return;
			}

			range.Value = value;
		}

		private void WriteValues(IEnumerable<Column<R>> columns, R row, bool format)
		{
			foreach (var column in columns)
				WriteValue(column, row, format);
		}

		private void WritePivotValues(IDictionary<string, object> pivotData)
		{
			if (pivotData != null)
			{
				foreach (var name in pivotData.Keys)
				{
					// Every key must be the Path of a leaf column registered in BuildColumns; the
					// dictionary indexer throws on an unknown key.
					var column = _ColumnByPath[name];
					var range = _Sheet.Cells[_RIndex, column.CIndex];
					WriteValue(range, column, column.TransformValue(pivotData[name]));
					FormatRange(range, column);
				}
			}
		}

		private void FormatRange(ExcelRange range, Column<R> col)
		{
			if (col.NumberFormat != null) range.Style.Numberformat.Format = col.NumberFormat;
		}

		private GetTableDataResult<R> GetData(object[] rowGroupKeys)
		{
			rowGroupKeys = rowGroupKeys ?? new object[0];

			var dataArgs = NewDataArgs();
			// The grand total row is requested only at the top level, with no keys.
			dataArgs.GetTotalSumRow = rowGroupKeys.Length == 0;

			if (dataArgs.GetPivotData)
			{
				var index = rowGroupKeys.Length;
				var groupFields = _Parameters.RowGroupFields;
				// Only non-final group levels consult the partial-totals settings, a per-field
				// override first and then ShowPartialTotalsRow. With 3 group fields, levels 0 and
				// 1 use the settings, and level 2 keeps GetPivotData equal to PivotMode.
				if (groupFields.Length - 1 > index)
				{
					var field = groupFields[index];
					if (_Parameters.SummarySettings.PartialTotalsRowOverrides.ContainsKey(field.Name))
					{
						dataArgs.GetPivotData = _Parameters.SummarySettings.PartialTotalsRowOverrides[field.Name];
					}
					else
					{
						dataArgs.GetPivotData = _Parameters.SummarySettings.ShowPartialTotalsRow;
					}
				}
			}

			dataArgs.Slice = new(string Name, object Value)[rowGroupKeys.Length];
			for (var index = 0; index < rowGroupKeys.Length; index++)
			{
				var name = _Parameters.RowGroupFields[index].Name;
				var value = rowGroupKeys[index];
				dataArgs.Slice[index] = (name, value);
			}

			for (var index = 0; index < rowGroupKeys.Length; index++)
			{
				var field = _Parameters.RowGroupFields[index];
				var value = rowGroupKeys[index];
				string expr = "@_." + field.Name + " == @0";
				// A null or default key also matches rows where the field is null, so such rows
				// fall into the same group.
				if (value == null || value.Equals(Utils.Default(field.ValueType.Type)))
					expr += " || @_." + field.Name + " == null";

				dataArgs.TableFilter.Add(expr, field.ValueType.Type, value);
			}
			// Below the deepest level, the result is grouped by the next field: its name, its
			// type-id field, and its presentation (for references) or its column name.
			if (rowGroupKeys.Length < _Parameters.RowGroupFields.Length)
			{
				var field = _Parameters.RowGroupFields[rowGroupKeys.Length]; // GetTableData
				dataArgs.GroupByKeys = new[] { field.Name, field.TypeIdFieldName, field.IsReference ? field.ColName + ".Presentation" : field.ColName };
			}

			var handler = new GetTableDataHandler<R>();
			handler.Run(dataArgs, _Data);
			return handler.Result;
		}

		private GetTableDataArgs<R> NewDataArgs()
		{
			return new GetTableDataArgs<R>
			{
				SubsetFilter = _Parameters.SubsetFilter,
				TableFilter = _Parameters.UserFilter?.Clone() ?? new TableFilter(),
				Sort = _Parameters.Sort,
				ValueFields = _Parameters.ValueFields.Select(a => a.Name).ToArray(),
				PivotMode = _Parameters.PivotFields != null,
				PivotFields = _Parameters.PivotFields?.Select(a => a.Name).ToArray(),
				Aggregates = _Parameters.Aggregates.ToDictionary(a => a.Key.Name, a => a.Value),
				ColumnOrder = _Parameters.ColumnOrder, // Нельзя сделать массив массивов
				GetPivotData = _Parameters.PivotMode
			};
		}

		private void Format()
		{
			AddLog("Форматируем отчет", ErrorSeverity.Info);
			// The fixed widths below override autofit for every leaf column; autofit only remains
			// for columns that are not leaves. Autofit measures text through GDI+, found on Windows only.
			if (OperatingSystem.IsWindows()) _Sheet.Cells.AutoFitColumns();

			foreach (var column in _Columns.GetLeaves().OrderBy(a => a.CIndex))
			{
				var field = column.Field;

				// Leaf widths are set by value type: 20 for floats, 15 for integers, 30 for
				// strings or presentable fields, and 20 otherwise.
				if (field.ValueType.IsFloat) _Sheet.Column(column.StartCIndex).Width = 20;
				else if (field.ValueType.IsInteger) _Sheet.Column(column.StartCIndex).Width = 15;
				else if (field.ValueType.IsString || field.IsPresentable) _Sheet.Column(column.StartCIndex).Width = 30;
				else _Sheet.Column(column.StartCIndex).Width = 20;
			}

			// Every cell of the written area that still has no border side gets a hairline, while
			// borders already set keep their style.
			for (var c = 1; c <= _Columns.EndCIndex; c++)
			{
				for (var r = 1; r < _RIndex; r++)
				{
					var range = _Sheet.Cells[r, c];
					var border = range.Style.Border;
					if (border.Left.Style == ExcelBorderStyle.None) border.Left.Style = ExcelBorderStyle.Hair;
					if (border.Right.Style == ExcelBorderStyle.None) border.Right.Style = ExcelBorderStyle.Hair;
					if (border.Top.Style == ExcelBorderStyle.None) border.Top.Style = ExcelBorderStyle.Hair;
					if (border.Bottom.Style == ExcelBorderStyle.None) border.Bottom.Style = ExcelBorderStyle.Hair;
				}
			}

			var r2 = _Sheet.Cells[1, 1, _RIndex - 1, _Columns.EndCIndex];
			r2.Style.Border.BorderAround(ExcelBorderStyle.Thick);

			if (_PivotColumns.Count > 0)
			{
				var firstColumn = _PivotColumns.First();
				var lastColumn = _PivotColumns.Last();
				// A thick frame separates the pivot block, from the first pivot leaf through the
				// last one's end column, down to the last written row.
				var r3 = _Sheet.Cells[1, firstColumn.CIndex, _RIndex - 1, lastColumn.EndCIndex];
				r3.Style.Border.BorderAround(ExcelBorderStyle.Thick);
			}
		}

		/// <summary>
		/// Also reports progress with the current row cursor through SetProcess.
		/// </summary>
		private void MoveRIndex(int by = 1)
		{
			_RIndex += by;
			SetProcess(() => String.Format("Записано строк: {0}", _RIndex));
		}
	}
}
