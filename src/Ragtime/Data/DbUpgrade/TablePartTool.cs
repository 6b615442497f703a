/*
 * Keeps the table of one table part in step with its metadata: creation with a primary key of
 * owner reference and row number, optional Ref and Presentation columns with a unique index when
 * the part is referencable, and the declared indexes, plus removal and per-field and per-index
 * changes. Fulltext lookup support is added as a "LookupText" column filled by a scheduled job,
 * and removed by dropping the fulltext index before the column.
 */
using LinqToDB;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using Ragtime.RefObject;
using System;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    public class TablePartTool<R> : Tool, ITool where R : class
    {
        public ITable<R> Table() => Database.GetTable<R>();

        private TablePart _Metadata;

        public TablePart Metadata => Cached(ref _Metadata, () => GetMetadata<TablePart>(typeof(R)));

        public void Create()
        {
            if (!Metadata.Storage.Stored || 
                Metadata.Storage.Intrinsic)
                return;

            DD.CreateTable<R>();
            // The key is (OwnerRef, N): one row per line number within each owner.
            DD.CreatePrimaryKey(Metadata.Storage.Name, new[] { Metadata.OwnerRefField, Metadata.NField });

            // Ref columns and their REF index come before the declared indexes, so those indexes
            // can include Ref.
            if (Metadata.Referencable)
                SetReferencable(true);

            foreach (var i in Metadata.Indexes)
                AddIndex(i);
        }

        public void Remove()
        {
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            foreach (var i in Metadata.Indexes)
                RemoveIndex(i.Name);

            // Declared indexes are dropped before the table; the REF index is not dropped
            // separately here.
            DD.RemoveTable(Metadata.Storage.Name);
        }

        public void Reindex()
        {
            foreach (var i in Metadata.Indexes)
            {
                RemoveIndex(i.Name);
                AddIndex(i);
            }
        }

        public void AddField(string name)
            => DD.AddField(typeof(R), Metadata.Storage.Name, name);

        public void AlterField(string name)
            => DD.AlterField(typeof(R), Metadata.Storage.Name, name);

        public void RenameField(string name, string oldStorageName)
            => DD.RenameField(typeof(R), Metadata.Storage.Name, name, oldStorageName);

        public void RemoveField(string storageName)
            => DD.RemoveField(Metadata.Storage.Name, storageName);

        public void AddIndex(string name)
            => AddIndex(Metadata.Indexes.Get(name));

        public void AddIndex(Metadata.Index index)
            => DD.CreateIndex(Metadata.Storage.Name, index.Name, index.GetFields(), index.Unique);

        public void RemoveIndex(string name) => DD.RemoveIndex(Metadata.Storage.Name, name);

        /// <summary>
        /// True adds Ref and Presentation with a unique REF index on Ref. False drops the index,
        /// then both columns.
        /// </summary>
        public void SetReferencable(bool onOff)
        {
            if (onOff)
            {
                AddField("Ref");
                AddField("Presentation");
                // Unique, so each Ref names one row across the whole table.
                DD.CreateIndex(Metadata.Storage.Name, "REF", new[] { Metadata.RefField }, unique: true);
            }
            else
            {
                // The index goes first because it depends on the Ref column dropped next.
                RemoveIndex("REF");
                RemoveField("Ref");
                RemoveField("Presentation");
            }
        }

        public void AddFulltextLookup()
        {
            AddField("LookupText");
            // The new column stays unfilled until the scheduled job runs.
            Ragtime.RefObject.RebuildFulltextLookupJob.Schedule(Metadata.Id, Metadata.Ui.Caption);
        }

        public void RemoveFulltextLookup()
        {
            // The fulltext index is dropped inside a Database.Use scope before its column is
            // removed.
            using (Database.Use())
            {
                DD.DropFulltextIndex(Metadata.Storage.Name);
            }
            RemoveField("LookupText");
        }

    } // TablePartTool

} // namespace Ragtime.Data.DbUpgrade
