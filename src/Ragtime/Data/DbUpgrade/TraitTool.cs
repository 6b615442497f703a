/*
 * Creates, removes and reindexes the storage of trait type R from its metadata. It issues data
 * definition calls for the table, primary key, indexes and table parts, and offers single field
 * and index changes for upgrade code. The metadata is resolved from typeof(R) on first use and
 * cached.
 */
using LinqToDB;
using Ragtime.Metadata;

namespace Ragtime.Data.DbUpgrade
{
    public class TraitTool<R> : Tool, ITool
        where R : class
    {
        #region Private

        private Metadata.Trait _Metadata;

        #endregion

        #region Public

        public ITable<R> Table() => Database.GetTable<R>();

        public Metadata.Trait Metadata => Utils.Cached(ref _Metadata, () => GetMetadata<Metadata.Trait>(typeof(R)));

        public void Create()
        {
            // Traits that are not stored, or whose storage is intrinsic, have no table to build.
            // Otherwise the table is built first, then its primary key, indexes and table parts.
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            DD.CreateTable<R>();
            DD.CreatePrimaryKey(Metadata.Storage.Name, Metadata.Key.GetFields());
            foreach (var index in Metadata.Indexes)
                AddIndex(index);
            foreach (var tablePart in Metadata.TableParts)
                AddTablePart(tablePart);
        }

        public void Remove()
        {
            // Removal runs in reverse of Create: table parts and indexes go before the table
            // itself.
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            foreach (var tablePart in Metadata.TableParts)
                RemoveTablePart(tablePart);
            foreach (var index in Metadata.Indexes)
                RemoveIndex(index.Name);
            DD.RemoveTable(Metadata.Storage.Name);
        }

        public void Reindex()
        {
            foreach (var index in Metadata.Indexes)
            {
                // Each index is dropped and recreated in turn; each table part then reindexes its
                // own storage.
                RemoveIndex(index.Name);
                AddIndex(index);
            }

            foreach (var tablePart in Metadata.TableParts)
                CreateTablePartTool(typeof(R), tablePart.Name).Reindex();
        }

        public void AddTablePart(string name) => CreateTablePartTool(typeof(R), name).Create();

        public void AddTablePart(TablePart tablePart) => CreateTablePartTool(typeof(R), tablePart.Name).Create();

        public void RemoveTablePart(TablePart tablePart) => CreateTablePartTool(typeof(R), tablePart.Name).Remove();

        public void RemoveTablePart(string name) => CreateTablePartTool(typeof(R), name).Remove();

        public void AddField(string name) => DD.AddField(typeof(R), Metadata.Storage.Name, name);

        public void AlterField(string name) => DD.AlterField(typeof(R), Metadata.Storage.Name, name);

        public void RenameField(string name, string oldStorageName) => DD.RenameField(typeof(R), Metadata.Storage.Name, name, oldStorageName);

        public void RemoveField(string storageName) => DD.RemoveField(Metadata.Storage.Name, storageName);

        /// <summary>
        /// Looks the index up by name in the metadata, then creates it.
        /// </summary>
        public void AddIndex(string name) => AddIndex(Metadata.Indexes.Get(name));

        public void AddIndex(Index index) => DD.CreateIndex(Metadata.Storage.Name, index.Name, index.GetFields(), index.Unique);

        public void RemoveIndex(string name) => DD.RemoveIndex(Metadata.Storage.Name, name);

        #endregion
    }
}
