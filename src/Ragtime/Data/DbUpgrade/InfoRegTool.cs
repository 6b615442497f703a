/*
 * Keeps the single table of an information register in step with its metadata: creation with the
 * key from Metadata.Key and all declared indexes, removal, and per-field and per-index changes,
 * each applied to the storage table. Create and Remove do nothing for unstored or intrinsic
 * storage.
 */
using LinqToDB;
using LinqToDB.Data;
using System;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Utils;
using Ragtime.Metadata;

namespace Ragtime.Data.DbUpgrade
{
    public class InfoRegTool<R> : Tool, ITool where R : class
    {
        public ITable<R> Table() => Database.GetTable<R>();

        /// <summary>
        /// Instance field, so each InfoRegTool loads its metadata separately.
        /// </summary>
        private Metadata.InfoReg _Metadata;

        public Metadata.InfoReg Metadata => Cached(ref _Metadata, () => GetMetadata<Metadata.InfoReg>(typeof(R)));

        public void Create()
        {
            // Registers kept outside the database, or built in, have no table to create here.
            if (!Metadata.Storage.Stored || 
                Metadata.Storage.Intrinsic)
                return;

            DD.CreateTable<R>();
            DD.CreatePrimaryKey(Metadata.Storage.Name, Metadata.Key.GetFields());

            foreach (var i in Metadata.Indexes)
                AddIndex(i);
        }

        public void Remove()
        {
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            DD.RemoveTable(Metadata.Storage.Name);
        }

        public void Reindex()
        {
            // Every index is dropped and recreated, so a changed definition takes effect.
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
        /// Create is handed over as the callback for the key change.
        /// </summary>
        public void AlterKey() => DD.AlterPrimaryKey(typeof(R), Metadata.Key.GetFields(), Create, hasIdentityColumns: false);

    } // InfoRegTool

} // namespace Ragtime.Data.DbUpgrade
