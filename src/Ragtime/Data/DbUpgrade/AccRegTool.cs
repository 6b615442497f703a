/*
 * Keeps the database schema of an accumulation register in step with its metadata: a main table
 * for record type R and a second table for L, named by the storage name plus "_Totals" and keyed
 * by TotalsKey. Every schema step reads the register's metadata; changes to fields and indexes go
 * to the main table and, where the field is a dimension or measure, also to the totals table.
 * Create and Remove do nothing when storage is not stored or is intrinsic. AlterDimensions rekeys
 * the main table, rebuilds the totals table empty and schedules a recalculation job to refill it.
 */
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.AccReg;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using System;
using System.Linq;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    public class AccRegTool<R, L> : Tool, ITool where R : class
    {
        public ITable<R> Table() => Database.GetTable<R>();

        /// <summary>
        /// Static in a generic class, so one cached value is shared by every instance of the same
        /// closed AccRegTool&lt;R, L&gt; type.
        /// </summary>
        private static Metadata.AccReg _Metadata;

        public Metadata.AccReg Metadata => Cached(ref _Metadata, () => GetMetadata<Metadata.AccReg>(typeof(R)));

        public void Create()
        {
            if (!Metadata.Storage.Stored || 
                Metadata.Storage.Intrinsic)
                return;

            // The main table is built before the totals table; Remove drops them in the same
            // order.
            CreateR();
            CreateT();
        }

        void CreateR()
        {
            DD.CreateTable(typeof(R));
            DD.CreatePrimaryKey(RDbName, Metadata.MainKey.GetFields());
            // Adds the dimension-plus-period index on top of the primary key.
            CreateMainIndex();

            // Storage.Name here is the same name as RDbName, so these are main-table indexes with
            // their full field lists.
            foreach (var i in Metadata.Indexes)
                DD.CreateIndex(Metadata.Storage.Name, i.Name, i.GetFields(), i.Unique);
        }

        void CreateT()
        {
            DD.CreateTable(typeof(L));
            // The totals table gets only the totals key and the dimension part of each index; it
            // gets no RNAME index.
            DD.CreatePrimaryKey(TDbName, Metadata.TotalsKey.GetFields());

            foreach (var i in Metadata.Indexes)
                CreateTotalsIndex(i);
        }

        public void Remove()
        {
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            DD.RemoveTable(RDbName);
            DD.RemoveTable(TDbName);
        }

        public void Reindex()
        {
            CreateMainIndex();

            foreach (var i in Metadata.Indexes)
            {
                // Each index is dropped from both tables and then recreated, so a changed field
                // list or uniqueness flag replaces the old definition.
                RemoveIndex(i.Name);
                AddIndex(i);
            }
        }

        public void AddField(string name)
        {
            DD.AddField(typeof(R), RDbName, name);

            // Fields that are neither dimension nor measure exist only in the main table, so the
            // totals table is left alone for them.
            if (IsDimensionOrMeasure(name))
                DD.AddField(typeof(L), TDbName, name);
        }

        public void RenameField(string name, string oldStorageName)
        {
            DD.RenameField(typeof(R), RDbName, name, oldStorageName);

            if (IsDimensionOrMeasure(name))
                DD.RenameField(typeof(L), TDbName, name, oldStorageName);
        }

        public void AlterField(string name)
        {
            DD.AlterField(typeof(R), RDbName, name);

            if (IsDimensionOrMeasure(name))
                DD.AlterField(typeof(L), TDbName, name);
        }

        public void RemoveField(string storageName)
        {
            // Dropped from both tables without the dimension or measure check used when adding.
            DD.RemoveField(RDbName, storageName);
            DD.RemoveField(TDbName, storageName);
        }

        public void AddIndex(string name)
            => AddIndex(Metadata.Indexes.Get(name));

        public void AddIndex(Metadata.Index index)
        {
            DD.CreateIndex(RDbName, index.Name, index.GetFields(), index.Unique);
            CreateTotalsIndex(index);
        }

        public void RemoveIndex(string name)
        {
            DD.RemoveIndex(RDbName, name);
            DD.RemoveIndex(TDbName, name);
        }

        public void AlterDimensions()
        {
            // Passes CreateR as the callback for the key change on the main table.
            DD.AlterPrimaryKey(typeof(R), Metadata.MainKey.GetFields(), () => CreateR(), hasIdentityColumns: false);

            // The totals table is dropped and recreated instead of altered because its key and
            // indexes derive from the dimensions; it starts empty until the scheduled job fills
            // it.
            DD.DropTable(TDbName);
            CreateT();
            RecalcTotalsJob.Schedule(Metadata);
        }

        void CreateMainIndex()
        {
            var storageName = Metadata.Storage.Name;
            var indexName = "RNAME";

            // Removing first lets the index be rebuilt when the dimension list changes.
            DD.RemoveIndex(storageName, indexName);

            // For dimensions Account and Item the index covers (Account, Item, Period).
            var fields = Metadata.Dimensions.GetFields().Append(Metadata.PeriodField);
            DD.CreateIndex(storageName, indexName, fields, unique: false);
        }

        void CreateTotalsIndex(Metadata.Index index)
        {
            var dimensions = Metadata.Dimensions.GetFieldNames().ToHashSet();
            // Keeps only dimension fields, in index order: for an index (Account, Amount, Item)
            // with dimensions Account and Item, the totals index is (Account, Item).
            var fields = index.GetFields().Where(e => dimensions.Contains(e.Name)).ToArray();

            // An index with no dimension fields, such as one over measures only, gets no totals
            // counterpart.
            if (fields.Length != 0)
                DD.CreateIndex(Metadata.Storage.Name + "_Totals",
                    index.Name, fields, index.Unique);
        }

        bool IsDimensionOrMeasure(string fieldName)
        {
            return Metadata.IsDimensionField(fieldName) ||
                Metadata.IsMeasureField(fieldName);
        }

        string RDbName => Metadata.Storage.Name;
        string TDbName => Metadata.Storage.Name + "_Totals";

    } // AccRegTool

} // namespace Ragtime.Data.DbUpgrade
