/*
 * Keeps the database schema of a history register in step with its metadata: a main table for
 * record type R and a last-values table for L, named by the storage name plus "_Last" and keyed by
 * LastKey. Field and index changes are applied to the main table and, for dimension or measure
 * fields, mirrored into the last-values table. Create and Remove skip storage that is not stored
 * or is intrinsic. AlterDimensions rekeys the main table, recreates the last-values table empty
 * and schedules a job to recompute it.
 */
using LinqToDB;
using System;
using System.Linq;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Utils;
using Ragtime.Metadata;
using Ragtime.HistoryReg;

namespace Ragtime.Data.DbUpgrade
{
    public class HistoryRegTool<R, L> : Tool, ITool where R : class
    {
        public ITable<R> Table() => Database.GetTable<R>();

        /// <summary>
        /// Static in a generic class: one cached metadata object per closed HistoryRegTool&lt;R,
        /// L&gt; type, shared by all its instances.
        /// </summary>
        private static Metadata.HistoryReg _Metadata;

        public Metadata.HistoryReg Metadata => Cached(ref _Metadata, () => GetMetadata<Metadata.HistoryReg>(typeof(R)));

        public void Create()
        {
            if (!Metadata.Storage.Stored || 
                Metadata.Storage.Intrinsic)
                return;

            CreateR();
            // The last-values table is created after the main table; its key comes from LastKey,
            // not MainKey.
            CreateL();
        }

        void CreateR()
        {
            DD.CreateTable(typeof(R));
            DD.CreatePrimaryKey(RDbName, Metadata.MainKey.GetFields());
            CreateMainIndex();

            // These indexes use their full field lists on the main table; the last-values table
            // gets a filtered copy in CreateL.
            foreach (var i in Metadata.Indexes)
                DD.CreateIndex(Metadata.Storage.Name, i.Name, i.GetFields(), i.Unique);
        }

        void CreateL()
        {
            DD.CreateTable(typeof(L));
            DD.CreatePrimaryKey(LDbName, Metadata.LastKey.GetFields());

            foreach (var i in Metadata.Indexes)
                CreateLastValuesIndex(i);
        }

        public void Remove()
        {
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            DD.RemoveTable(RDbName);
            DD.RemoveTable(LDbName);
        }

        public void Reindex()
        {
            CreateMainIndex();

            foreach (var i in Metadata.Indexes)
            {
                // Drop-then-add on both tables so an edited index definition replaces the old one.
                RemoveIndex(i.Name);
                AddIndex(i);
            }
        }

        public void AddField(string name)
        {
            DD.AddField(typeof(R), RDbName, name);

            // Fields that are neither dimension nor measure live only in the main table.
            if (IsDimensionOrMeasure(name))
                DD.AddField(typeof(L), LDbName, name);
        }

        public void RenameField(string name, string oldStorageName)
        {
            DD.RenameField(typeof(R), RDbName, name, oldStorageName);

            if (IsDimensionOrMeasure(name))
                DD.RenameField(typeof(L), LDbName, name, oldStorageName);
        }

        public void AlterField(string name)
        {
            DD.AlterField(typeof(R), RDbName, name);

            if (IsDimensionOrMeasure(name))
                DD.AlterField(typeof(L), LDbName, name);
        }

        public void RemoveField(string storageName)
        {
            DD.RemoveField(RDbName, storageName);
            // Drops the column from both tables whatever kind of field it was.
            DD.RemoveField(LDbName, storageName);
        }

        public void AddIndex(string name)
            => AddIndex(Metadata.Indexes.Get(name));

        public void AddIndex(Metadata.Index index)
        {
            DD.CreateIndex(RDbName, index.Name, index.GetFields(), index.Unique);

            CreateLastValuesIndex(index);
        }

        public void RemoveIndex(string name)
        {
            DD.RemoveIndex(RDbName, name);
            DD.RemoveIndex(LDbName, name);
        }

        public void AlterDimensions()
        {
            // CreateR is handed over as the callback for the main-table key change.
            DD.AlterPrimaryKey(typeof(R), Metadata.MainKey.GetFields(), () => CreateR(), hasIdentityColumns: false);

            // The last-values table is rebuilt rather than altered because its key and indexes
            // follow the dimensions; its rows are refilled only by the job scheduled below.
            DD.DropTable(LDbName);

            CreateL();

            RecalcLastValuesJob.Schedule(Metadata);
        }

        void CreateMainIndex()
        {
            var storageName = Metadata.Storage.Name;
            var indexName = "RNAME";

            // Dropped first so the index can be rebuilt with a new dimension list.
            DD.RemoveIndex(storageName, indexName);

            // Dimensions followed by the period field: for dimensions Employee and Post the index
            // is (Employee, Post, Period).
            var fields = Metadata.Dimensions.GetFields().Append(Metadata.PeriodField);
            DD.CreateIndex(storageName, indexName, fields, unique: false);
        }

        void CreateLastValuesIndex(Metadata.Index index)
        {
            var dimensions = Metadata.Dimensions.GetFieldNames().ToHashSet();
            // Only dimension fields of the index are kept, in their order; an index over Employee
            // and Salary with dimension Employee becomes (Employee).
            var fields = index.GetFields().Where(e => dimensions.Contains(e.Name)).ToArray();

            // An index with no dimension fields is not created on the last-values table.
            if (fields.Length != 0)
                DD.CreateIndex(Metadata.Storage.Name + "_Last",
                    index.Name, fields, index.Unique);
        }

        bool IsDimensionOrMeasure(string fieldName)
        {
            return Metadata.IsDimensionField(fieldName) ||
                Metadata.IsMeasureField(fieldName);
        }

        string RDbName => Metadata.Storage.Name;
        string LDbName => Metadata.Storage.Name + "_Last";

    } // HistoryRegTool

} // namespace Ragtime.Data.DbUpgrade
