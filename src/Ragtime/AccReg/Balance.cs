/*
 * Builds one SQL script that computes the balances of an accumulation register as of a period, and
 * runs it in a single call. Run appends the steps to a shared ScriptBuilder in a fixed order. It
 * creates a buffer table, then finds for each dimension combination the earliest totals period at
 * or after the requested one. It copies those totals rows into the buffer and adds the motion rows
 * that lie between the two periods, with receipts negated. Finally it sums the buffer into a '##'
 * table and drops the intermediate tables. The file also defines a job that recalculates totals
 * through reflection, and a sorter that places such jobs after the last repost job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Serialization;

namespace Ragtime.AccReg
{
    public class Balance<M, B> : Utility<M>
    where M : IItem
    where B : class
    {
        /// <summary>
        /// With no Period call, or a call with null, the script asks for totals at or after
        /// MAX_DATE.
        /// </summary>
        DateTime _Period = MAX_DATE;
        /// <summary>
        /// Filter values keyed by column name. Each value becomes a WHERE term in the periods query
        /// and a parameter when Run executes the script.
        /// </summary>
        Filter _Filter = new Filter(Columns);
        /// <summary>
        /// Collects the statements of every step. Nothing reaches the database until Run executes
        /// _Sql.Result.
        /// </summary>
        ScriptBuilder _Sql = new ScriptBuilder();
        /// <summary>
        /// Bound to the provider current at construction, while _Provider below reads
        /// Database.Current on each use.
        /// </summary>
        readonly DataDefinition _DD = new DataDefinition(Database.Current.Provider);

        /// <summary>
        /// Set by CreateBuffer, CreatePeriods and AggregateBuffer. Later steps read these names, so
        /// the steps must run in the order Run calls them.
        /// </summary>
        string _BufferTable;
        string _PeriodsTable;
        string _BalanceTable;

        Provider _Provider => Database.Current.Provider;
        string Ident(string value) => _Provider.Ident(value);
        string Param(string value) => _Provider.Param(value);
        string Bool(bool value) => _Provider.Bool(value);

        /// <summary>
        /// Returns this so calls can be chained before Run.
        /// </summary>
        protected Balance<M, B> Period(DateTime? value)
        {
            _Period = value ?? MAX_DATE;
            return this;
        }

        /// <summary>
        /// A null value removes the condition, because Filter.Set drops the entry.
        /// </summary>
        protected Balance<M, B> Filter(string name, object value)
        {
            _Filter.Set(name, value);
            return this;
        }

        public virtual ITable<B> Run()
        {
            CreateBuffer();
            CreatePeriods();
            PopulateBufferWithTotals();
            PopulateBufferWithMotion();
            AggregateBuffer();

            // "Period" matches Param("Period") used in the periods and motion queries. Filter
            // parameters carry the filter names, with an index suffix for array values.
            var parameters = _Filter.GetParameters().Append(new DataParameter("Period", _Period)).ToArray();
            Database.Execute(_Sql.Result, parameters);

            var result = Database.GetTable<B>().TableName(_BalanceTable);
            Database.RegisterTempTable(_BalanceTable, result);
            return result;
        }

        void CreateBuffer()
        {
            // The '#' prefix names a session-local temp table, as in SQL Server.
            _BufferTable = "#" + Prefix + "_Buffer";
            _Sql.Add(_DD.ScriptCreateTable(_BufferTable, DimensionColumns.Concat(MeasureColumns)))
                .Add(";")
                .NewLines(2);
        }

        void CreatePeriods()
        {
            _PeriodsTable = "#" + Prefix + "_Periods";
            // The primary key on the dimension fields holds because the INSERT below groups by
            // exactly those columns, giving one row per combination.
            _Sql.Add(_DD.ScriptCreateTable(_PeriodsTable, DimensionColumns.Append(PeriodColumn)))
                .Add(";")
                .Add(_DD.ScriptCreatePrimaryKey(_PeriodsTable, DimensionFields))
                .Add(";")
                .NewLines(2);

            // Example: totals exist at Jan 31 and Feb 28 and the requested period is Feb 10, so
            // MIN(Period) picks Feb 28. Filter terms use alias T and are ANDed with the period
            // condition.
            _Sql.Add("INSERT INTO " + Ident(_PeriodsTable))
                .NewLine()
                .Add("SELECT")
                .Items(DimensionColumns, a => Ident(a.Name))
                .Item("MIN(" + Ident("Period") + ") as Period").AddList(", ")
                .NewLine()
                .Add("FROM " + Ident(Metadata.Storage.Name + "_Totals") + " as T")
                .NewLine()
                .Add("WHERE")
                .Items(_Filter.Names, a => _Filter.GetExpression(a, "T"))
                .Item(Ident("Period") + " >= " + Param("Period")).AddList(" AND ")
                .NewLine()
                .Add("GROUP BY").AddList(", ", DimensionColumns, a => Ident(a.Name))
                .Add(";")
                .NewLines(2);
        }

        /// <summary>
        /// Joining on the chosen period and all dimensions copies exactly one totals row per
        /// combination found in the periods table.
        /// </summary>
        void PopulateBufferWithTotals()
        {
            _Sql.Add("INSERT INTO " + Ident(_BufferTable))
                .NewLine()
                .Add("SELECT")
                .Items(DimensionColumns, a => "T." + Ident(a.Name))
                .Items(MeasureColumns, a => "T." + Ident(a.Name))
                .AddList(", ")
                .NewLine()
                .Add("FROM " + Ident(Metadata.Storage.Name + "_Totals") + " AS T JOIN " + Ident(_PeriodsTable) + " AS P")
                .NewLine()
                .Add("ON")
                .Item("T." + Ident("Period") + " = P." + Ident("Period"))
                .Items(DimensionColumns, a => "T." + Ident(a.Name) + " = P." + Ident(a.Name))
                .AddList(" AND ")
                .Add(";")
                .NewLines(2);
        }

        /// <summary>
        /// Takes the motion dated from the requested period up to, but not including, the totals
        /// period. Receipts are negated and other items keep their sign. Example: a total of 100 at
        /// Feb 28, a receipt of 30 on Feb 15 and another item of 10 on Feb 20 give buffer rows 100,
        /// -30 and 10, which sum to 80. The filter reaches these rows only through the join with
        /// the periods table.
        /// </summary>
        void PopulateBufferWithMotion()
        {
            _Sql.Add("INSERT INTO " + Ident(_BufferTable))
                .NewLine()
                .Add("SELECT")
                .Items(DimensionColumns, a => "M." + Ident(a.Name))
                .Items(MeasureColumns, a => $"CASE M.{Ident("ItemType")} WHEN {(int)ItemType.Receipt} THEN -{Ident(a.Name)} ELSE {Ident(a.Name)} END")
                .AddList(", ")
                .NewLine()
                .Add("FROM " + Ident(Metadata.Storage.Name) + " AS M JOIN " + Ident(_PeriodsTable) + " AS P ON")
                .Items(DimensionColumns, a => "M." + Ident(a.Name) + " = P." + Ident(a.Name))
                .AddList(" AND ")
                .NewLine()
                .Add("WHERE M." + Ident("Period") + " < P." + Ident("Period") + " AND M." + Ident("Period") + " >= " + Param("Period"))
                .Add(";")
                .NewLines(2);
        }

        void AggregateBuffer()
        {
            // '##' names a global temp table, which unlike the '#' tables is visible beyond the
            // session that created it.
            _BalanceTable = "##" + Prefix + "_Balance";
            _Sql.Add(_DD.ScriptCreateTable(_BalanceTable, DimensionColumns.Concat(MeasureColumns)))
                .Add(";")
                .Add(_DD.ScriptCreatePrimaryKey(_BalanceTable, DimensionFields))
                .Add(";")
                .NewLines(2);

            // Sums the totals row and the motion rows of each combination into one row, so the
            // primary key on the dimensions holds.
            _Sql.Add("INSERT INTO " + Ident(_BalanceTable))
                .NewLine()
                .Add("SELECT")
                .Items(DimensionColumns, a => Ident(a.Name))
                .Items(MeasureColumns, a => "SUM(" + Ident(a.Name) + ") AS " + Ident(a.Name))
                .AddList(", ")
                .NewLine()
                .Add("FROM " + Ident(_BufferTable))
                .NewLine()
                .Add("GROUP BY").AddList(", ", DimensionColumns, a => Ident(a.Name))
                .Add(";")
                .NewLines(2);

            // Only the balance table survives the script. Run returns it to the caller.
            _Sql.Add("DROP TABLE " + Ident(_PeriodsTable)).Add(";")
                .Add("DROP TABLE " + Ident(_BufferTable)).Add(";")
                .NewLines(2);
        }
    }

    public class RecalcTotalsJob : DbService.Job
    {
        /// <summary>
        /// Combines the job type with TypeId, so two jobs for the same register share a key.
        /// </summary>
        public override string Key => $"{GetType().FullName}/{TypeId}";
        public override string Title => "Пересчет итогов: " + TypeCaption;
        /// <summary>
        /// Only TypeId carries DataMember, and Run needs nothing else.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public Guid TypeId;
        public string TypeCaption;

        public static RecalcTotalsJob Create<T>()
        {
            var metadata = Cataloque.GetItem<Metadata.AccReg>(typeof(T), true);
            return new RecalcTotalsJob { TypeId = metadata.Id, TypeCaption = metadata.Ui.Caption };
        }

        public static void Schedule<T>()
        where T : IItem
        {
            Create<T>().Schedule();
        }

        public static void Schedule(Metadata.AccReg metadata)
        {
            new RecalcTotalsJob { TypeId = metadata.Id, TypeCaption = metadata.Ui.Caption }.Schedule();
        }

        /// <summary>
        /// Resolves the register type by id and invokes its parameterless `_RecalcTotals` with a
        /// null target, so that method must be static.
        /// </summary>
        public override void Run()
        {
            var accreg = Cataloque.GetType(TypeId, true);
            accreg.GetMethod("_RecalcTotals").Invoke(null, new object[] { });
        }


        [Runtime.Init]
        static void Initialize() => RegisterSorter(_Sort);

        /// <summary>
        /// Moves every recalc job to just after the last repost job and keeps the relative order of
        /// both groups. Example: [RecalcA, RepostX, Y, RepostZ, W] gives otherJobs [X, Y, Z, W] and
        /// lastRepostIndex 2, so the result is [X, Y, Z, RecalcA, W].
        /// </summary>
        static IEnumerable<DbService.Job> _Sort(IEnumerable<DbService.Job> jobs)
        {
            var recalcJobs = new List<DbService.Job>();
            var otherJobs = new List<DbService.Job>();

            var lastRepostIndex = -1;
            foreach (var job in jobs)
            {
                if (IsRecalcJob(job)) recalcJobs.Add(job);
                else
                {
                    otherJobs.Add(job);
                    if (IsRepostJob(job)) lastRepostIndex = otherJobs.Count - 1;
                }
            }

            // With no repost job or no recalc job, the original sequence is returned unchanged.
            if(lastRepostIndex == -1 || recalcJobs.Count == 0) return jobs;
            otherJobs.InsertRange(lastRepostIndex + 1, recalcJobs);
            return otherJobs;
        }

        internal static bool IsRepostJob(DbService.Job job) => job is RepostJob;
        internal static bool IsRecalcJob(DbService.Job job) => job is RecalcTotalsJob;
    }
}
