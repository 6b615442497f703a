/*
 * Computes turnover for a date range by building one SQL script and running it in Run. Whole
 * months come from the precomputed totals table, and the partial months at either end come from
 * the motion rows; when the range lies inside one month, motion covers all of it. Both sources are
 * summed per dimension combination into a temporary result table. CreateBuffer,
 * PopulateBufferWithTotals, PopulateBufferWithMotion and AggregateBuffer each append statements to
 * the shared _Sql builder, so they must run in that order. The parameters those statements
 * reference are supplied only when Run executes the script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using LinqToDB;
using LinqToDB.Data;

namespace Ragtime.AccReg
{
    public class Turnover<M, T> : Utility<M>
        where T : class
        where M : IItem
    {
        /// <summary>
        /// In the generated SQL _From is inclusive and _To exclusive; the defaults give an open
        /// range from the earliest date up to MAX_DATE.
        /// </summary>
        private DateTime _From = DateTime.MinValue;
        private DateTime _To = Utility<M>.MAX_DATE;
        /// <summary>
        /// Conditions set through Filter are added to both the totals and the motion queries, each
        /// against its own table alias, and their parameters are passed in Run.
        /// </summary>
        private Filter _Filter = new Filter(Utility<M>.Columns);
        private ScriptBuilder _Sql = new ScriptBuilder();

        private readonly DataDefinition _DD = new DataDefinition(Database.Current.Provider);
        private Provider _Provider { get => Database.Current.Provider; }
        private string Ident(string value) => this._Provider.Ident(value);
        private string Param(string value) => this._Provider.Param(value);
        private string Bool(bool value) => this._Provider.Bool(value);

        private string _BufferTable;
        private string _TurnoverTable;

        /// <summary>
        /// Each measure's declaration is reused under a suffixed name, not null with default 0, so
        /// every buffer row holds a number on both the receipt and the expense side.
        /// </summary>
        public static readonly Ragtime.Data.IColumnDeclaration[] ReceiptColumns = Utility<M>.MeasureFields.Select(a => {
            var builder = new ColumnDeclarationBuilder(Utility<M>.Columns[a.Name]);
            builder.Name = a.Name + "Receipt";
            builder.Null = false;
            builder.ExplicitDefault = "0";
            return builder.Build();
        }).ToArray();

        /// <summary>
        /// Expense side of ReceiptColumns, using the Expence suffix that the SQL below relies on.
        /// </summary>
        public static readonly Ragtime.Data.IColumnDeclaration[] ExpenceColumns = Utility<M>.MeasureFields.Select(a => {
            var builder = new ColumnDeclarationBuilder(Utility<M>.Columns[a.Name]);
            builder.Name = a.Name + "Expence";
            builder.Null = false;
            builder.ExplicitDefault = "0";
            return builder.Build();
        }).ToArray();

        /// <summary>
        /// A null value resets the lower bound to DateTime.MinValue, so calling From() with no
        /// argument clears an earlier bound; it returns this for chaining.
        /// </summary>
        public Turnover<M, T> From(DateTime? value = default(DateTime?))
        {
            this._From = ((value.HasValue ? value.GetValueOrDefault() : DateTime.MinValue));
            return this;
        }

        /// <summary>
        /// A null value resets the upper bound to MAX_DATE.
        /// </summary>
        public Turnover<M, T> To(DateTime? value = default(DateTime?))
        {
            this._To = ((value.HasValue ? value.GetValueOrDefault() : Utility<M>.MAX_DATE));
            return this;
        }

        protected Turnover<M, T> Filter(string name, object value)
        {
            this._Filter.Set(name, value);
            return this;
        }
        
        public virtual LinqToDB.ITable<T> Run()
        {
            this.CreateBuffer();
            this.PopulateBufferWithTotals();
            this.PopulateBufferWithMotion();
            this.AggregateBuffer();
            var pValues = new List<LinqToDB.Data.DataParameter>();
            pValues.AddRange(this._Filter.GetParameters());
            pValues.Add(new LinqToDB.Data.DataParameter("PeriodFrom", _From));
            pValues.Add(new LinqToDB.Data.DataParameter("PeriodTo", _To));
            LinqToDB.ITable<T> qr = null;
            // When both ends fall in the same month, PeriodFromPlus is not before PeriodToMinus,
            // so the totals query selects nothing and the motion query takes its third branch over
            // the full From to To range.
            var insideOneMonth = DateUtils.Truncate(_From, DateGranularity.Month) == DateUtils.Truncate(_To, DateGranularity.Month);
            // Example: a From on the 15th of month 3 truncates to the 1st of month 3, which
            // differs, so PeriodFromPlus becomes the 1st of month 4. A From already on the 1st
            // stays as is, so that month is read from totals.
            DateTime periodFromPlus = DateUtils.Truncate(_From, DateGranularity.Month);
            if (periodFromPlus != _From) periodFromPlus = periodFromPlus.AddMonths(1);
            pValues.Add(new LinqToDB.Data.DataParameter("PeriodFromPlus", periodFromPlus));
            // With To on the 10th of month 6, PeriodToMinus is the 1st of month 6. Totals then
            // cover months 4 and 5, and motion covers the two fragments either side of them.
            DateTime periodToMinus = DateUtils.Truncate(_To, DateGranularity.Month);
            pValues.Add(new LinqToDB.Data.DataParameter("PeriodToMinus", periodToMinus));
            pValues.Add(new LinqToDB.Data.DataParameter("InsideOneMonth", insideOneMonth));
            Database.Execute((this._Sql.Result), pValues.ToArray());
            // The returned table points at the aggregated temporary table and is registered with
            // Database under that name.
            qr = LinqToDB.LinqExtensions.TableName<T>(Database.GetTable<T>(), this._TurnoverTable);
            Database.RegisterTempTable<T>(this._TurnoverTable, qr);

            return qr;
        }

        private void CreateBuffer()
        {
            // The Prefix keeps buffer names distinct between instances. Columns are in dimension,
            // net, receipt, expense order, matching the SELECT lists of both INSERT statements,
            // which name no columns.
            this._BufferTable = "#" + this.Prefix + "_Buffer";
            this._Sql.Add
            (
                this._DD.ScriptCreateTable(this._BufferTable, Utility<M>.DimensionColumns.Concat(Utility<M>.MeasureColumns).Concat(Turnover<M, T>.ReceiptColumns).Concat(Turnover<M, T>.ExpenceColumns))
            )
            .Add(";").NewLines(2);
        }

        private void PopulateBufferWithTotals()
        {
            // The totals table keeps receipt and expense, and the net measure is rebuilt as
            // receipt minus expense. Only periods from PeriodFromPlus up to but not including
            // PeriodToMinus are taken, that is, the whole months inside the range.
            this._Sql.Add("INSERT INTO " + this.Ident(this._BufferTable))
            .NewLine()
            .Add("SELECT")
            .Items(Utility<M>.DimensionColumns, a => (this.Ident(a.Name)))
            .Items(Utility<M>.MeasureColumns, a => ("(" + this.Ident(a.Name + "Receipt") + " - " + this.Ident(a.Name + "Expence") + ") AS " + this.Ident(a.Name)))
            .Items(Utility<M>.MeasureColumns, a => (this.Ident(a.Name + "Receipt") + " AS " + this.Ident(a.Name + "Receipt")))
            .Items(Utility<M>.MeasureColumns, a => (this.Ident(a.Name + "Expence") + " AS " + this.Ident(a.Name + "Expence")))
            .AddList(", ")
            .NewLine()
            .Add("FROM " + this.Ident(Utility<M>.Metadata.Storage.Name + "_Totals") + " as T")
            .NewLine()
            .Add("WHERE")
            .Item("T." + this.Ident("Period") + " >= " + this.Param("PeriodFromPlus"))
            .Item("T." + this.Ident("Period") + " < " + this.Param("PeriodToMinus"))
            .Items(this._Filter.Names, a => (this._Filter.GetExpression(a, "T")))
            .AddList(" AND ")
            .Add(";").NewLines(2);
        }

        private void PopulateBufferWithMotion()
        {
            this._Sql.Add("INSERT INTO " + this.Ident(this._BufferTable))
            .NewLine()
            .Add("SELECT")
            .Items(Utility<M>.DimensionColumns, a => ("M." + this.Ident(a.Name)))
            .Items(Utility<M>.MeasureColumns, a => (string.Format(@"CASE M.{0} WHEN {1} THEN -{2} ELSE {3} END AS {4}", this.Ident("ItemType"), (int)ItemType.Expence, this.Ident(a.Name), this.Ident(a.Name), this.Ident(a.Name))))
            .Items(Utility<M>.MeasureColumns, a => (string.Format(@"CASE M.{0} WHEN {1} THEN 0 ELSE {2} END AS {3}", this.Ident("ItemType"), (int)ItemType.Expence, this.Ident(a.Name), this.Ident(a.Name + "Receipt"))))
            .Items(Utility<M>.MeasureColumns, a => (string.Format(@"CASE M.{0} WHEN {1} THEN {2} ELSE 0 END AS {3}", this.Ident("ItemType"), (int)ItemType.Expence, this.Ident(a.Name), this.Ident(a.Name + "Expence"))))
            .AddList(", ")
            .NewLine()
            .Add("FROM " + this.Ident(Utility<M>.Metadata.Storage.Name) + " as M")
            .NewLine()
            .Add("WHERE")
            .Item(
                "(" +
                "(M." + this.Ident("Period") + " >= " + this.Param("PeriodFrom") + " AND M." + this.Ident("Period") + " < " + this.Param("PeriodFromPlus") + " AND " + this.Param("InsideOneMonth")    + " = " + this.Bool(false) + ") OR " +
                "(M." + this.Ident("Period") + " < " + this.Param("PeriodTo")   + " AND M." + this.Ident("Period") + " >= " + this.Param("PeriodToMinus") + " AND " + this.Param("InsideOneMonth")    + " = " + this.Bool(false) + ") OR " +
                "(M." + this.Ident("Period") + " >= " + this.Param("PeriodFrom") + " AND M." + this.Ident("Period") + " < " + this.Param("PeriodTo")      + " AND " + this.Param("InsideOneMonth")    + " = " + this.Bool(true) + ")" +
                ")" 
            )
            .Items(this._Filter.Names, a => (this._Filter.GetExpression(a, "M")))
            .AddList(" AND ")
            .Add(";").NewLines(2);
        }

        private void AggregateBuffer()
        {
            // This table is named with a double hash, unlike the buffer. It is kept after the
            // script while the buffer is dropped, so Run can return it. Its primary key on the
            // dimension fields matches the GROUP BY below, which yields one row per dimension
            // combination.
            this._TurnoverTable = "##" + this.Prefix + "_Turnover";
            this._Sql.Add
            (
                this._DD.ScriptCreateTable(this._TurnoverTable, Utility<M>.DimensionColumns.Concat(Utility<M>.MeasureColumns).Concat(Turnover<M, T>.ReceiptColumns).Concat(Turnover<M, T>.ExpenceColumns))
            )
            .Add(";")
            .Add(this._DD.ScriptCreatePrimaryKey(this._TurnoverTable, Utility<M>.DimensionFields))
            .Add(";").NewLines(2);

            this._Sql.Add("INSERT INTO " + this.Ident(this._TurnoverTable))
            .NewLine()
            .Add("SELECT")
            .Items(Utility<M>.DimensionColumns, a => (this.Ident(a.Name) ?? ""))
            .Items(Utility<M>.MeasureColumns, a => ("SUM(" + this.Ident(a.Name) + ") AS " + this.Ident(a.Name)))
            .Items(Utility<M>.MeasureColumns, a => ("SUM(" + this.Ident(a.Name + "Receipt") + ") AS " + this.Ident(a.Name + "Receipt")))
            .Items(Utility<M>.MeasureColumns, a => ("SUM(" + this.Ident(a.Name + "Expence") + ") AS " + this.Ident(a.Name + "Expence")))
            .AddList(", ")
            .NewLine()
            .Add("FROM " + this.Ident(this._BufferTable))
            .NewLine()
            .Add("GROUP BY")
            .AddList<Ragtime.Data.IColumnDeclaration>(", ", Utility<M>.DimensionColumns, a => (this.Ident(a.Name) ?? ""))
            .Add(";").NewLines(2);

            // The buffer is needed only for the aggregation and is dropped within the same script.
            this._Sql.Add("DROP TABLE " + this.Ident(this._BufferTable))
            .Add(";").NewLines(2);
        }
    }
}
