/*
 * Exports the records of an IQueryable to an .xlsx file as a background job that returns the id of
 * a non-durable blob. Run narrows the data with the optional subset filter and then the optional
 * user filter. It builds one column per visible field of R from the metadata catalogue and writes
 * a header row and then the data rows to a single sheet. Rows are read in batches of 1000, with a
 * cancellation check and a progress log entry for each batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Reports.Excel.Table
{
	/// <summary>
	/// Prepare, when set, runs for every record of a batch before any row of that batch is written.
	/// GetValue then gives the cell value. Style is a stylesheet cell-format index, or null for the
	/// default format.
	/// </summary>
	class Column<R>
	{
		public string Title;
		public Action<R> Prepare;
		public Func<R, object> GetValue;
		public uint? Style;
	}

	public class Parameters<R>
	{
		public Data.DynamicFilter<R> SubsetFilter;
		public TableViewer.TableFilter UserFilter;
		public string DocumentTitle;
	}

	public class Engine<R> : Jobs.Job<Guid>
		where R : class
	{
		Parameters<R> _Parameters;
		IQueryable<R> _Data;

		public Engine(Parameters<R> parameters, IQueryable<R> data)
		{
			_Parameters = parameters;
			_Data = data;
		}

		public override string Title => "Экспорт в Excel: " + _Parameters.DocumentTitle;

		public override Guid Body()
		{
			var blob = new Blob
			{
				MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
				FileName = Utils.GetFileName(_Parameters.DocumentTitle, ".xlsx"),
				Durable = false,
			};

			// The data file is fully written and the package closed before Set registers the blob,
			// whose Guid is the job result.
			Run(blob.GetDataFileName());
			return blob.Set();
		}

		public void Run(string fileName)
		{
			using (var package = Ragtime.Excel.Package.Create(fileName))
			{
				var data = _Data;
				// With both filters null the whole source is exported.
				if (_Parameters.SubsetFilter != null)
					data = _Parameters.SubsetFilter.Apply(data);
				if (_Parameters.UserFilter != null)
					data = _Parameters.UserFilter.Apply(data);

				AddLog("Подготовка", ErrorSeverity.Info);
				var columns = BuildColumns(package);
				SiphonData(package, data, columns);
			}
		}

		IReadOnlyList<Column<R>> BuildColumns(Ragtime.Excel.Package package)
		{
			var list = new List<Column<R>>();
			// Columns follow the catalogue's field order. Fields that are internal, hidden in
			// lists or auxiliary get no column.
			foreach (var field in Metadata.Cataloque.GetTableLike(typeof(R), true).Fields)
			{
				if (field.Internal || field.Ui.HiddenInList || field.IsAuxiliary)
					continue;

				var column = new Column<R>();
				column.Title = field.Ui.Caption;

				Func<R, object> getValue;
				getValue = Data.Record<R>.GetValueGetter(field);
				// For presentable fields Prepare captures the raw value getter and loads its
				// presentation, and GetValue reads that presentation. GetValue therefore depends
				// on Prepare having run for the same record, which WriteData guarantees.
				if (field.IsPresentable)
				{
					column.GetValue = Data.Record<R>.GetPresentationGetter(field);
					column.Prepare = r => Presentation.Service.Load(field, getValue(r));
				}
				else
					column.GetValue = getValue;

				// Each date-like column adds its own dd/mm/yyyy cell format to the stylesheet.
				if (field.ValueType.IsDateLike)
					column.Style = package.Stylesheet.AddCellFormat("dd/mm/yyyy");

				list.Add(column);
			}
			return list;
		}

		void SiphonData(Ragtime.Excel.Package package, IQueryable<R> data, IReadOnlyList<Column<R>> columns)
		{
			string sheetName = "Данные";
			using (var writer = package.AddSheet(sheetName).Open())
			{
				using (writer.WriteData())
				{
					// The header must be written first because it takes row 0, and data rows are
					// appended after it.
					WriteTitle(writer, columns);
					WriteData(writer, data, columns);
				}
			}
		}

		void WriteTitle(Ragtime.Excel.SheetWriter writer, IReadOnlyList<Column<R>> columns)
		{
			using (writer.WriteRow(0))
			{
				foreach (var column in columns)
				{
					writer.WriteCell(column.Title, 0, true);
				}
			}

		}

		void WriteData(Ragtime.Excel.SheetWriter writer, IQueryable<R> data, IReadOnlyList<Column<R>> columns)
		{
			int n = 0;
			const int step = 1000;
			// For example, 2500 records give batches of 1000, 1000 and 500, logged as 1000, 2000
			// and 2500. A cancel request takes effect only at the start of the next batch.
			foreach (var part in data.Batch(step))
			{
				AbortIfCancellationRequested();

				// Every record of the batch is prepared in a first pass, so all presentation loads
				// finish before any row of the batch is written.
				for (int i = 0; i < part.Count; ++i)
				{
					var r = part[i];
					for (int j = 0; j < columns.Count; ++j)
						columns[j].Prepare?.Invoke(r);
				}

				for (int i = 0; i < part.Count; ++i)
				{
					var r = part[i];
					// No row index is passed, so each row follows the previous one.
					using (writer.WriteRow())
					{
						for (int j = 0; j < columns.Count; ++j)
						{
							var c = columns[j];
							writer.WriteCell(c.GetValue(r), Style: c.Style);
						}
					}
				}

				n += part.Count;
				AddLog($"Обработано записей: {n}", ErrorSeverity.Info);
			}
		}
	}
}
