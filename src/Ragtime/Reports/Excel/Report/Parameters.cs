/*
 * Holds the options for one Excel export: the query filters, the field selections, the aggregates,
 * the sort order, the column order, the title and the totals settings; Engine normalises it before
 * use.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Dev;
using Ragtime.TableViewer;

namespace Ragtime.Reports.Excel.Report
{
	public class Parameters<R> where R : class
	{
		// Выполнение запроса
		public DynamicFilter<R> SubsetFilter; // Связь как свойство в D-тесте
		public TableFilter UserFilter;

		// Поля
		public Field[] Fields;
		public Field[] RowGroupFields;
		public Field[] PivotFields;
		public Field[] ValueFields;
		public Dictionary<Field, AggFunction> Aggregates;

		// Сортировка
		public DynamicSort Sort;

		// Опции
		public ColumnTreeNode[] ColumnOrder;
		/// <summary>
		/// True whenever PivotFields is set, even to an empty array.
		/// </summary>
		public bool PivotMode => PivotFields != null;
		public string DocumentTitle;
		public SummarySettings SummarySettings;
	}
}
