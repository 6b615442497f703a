/*
 * Keeps the tables of a reference object in step with its metadata: the main table, its indexes,
 * and one table per table part, each handled by a TablePartTool made through
 * Tool.CreateTablePartTool. Optional features (state model, hierarchy, history tracking, editions,
 * external reference, fulltext lookup) are added or removed as fixed sets of columns, some
 * followed by data backfills or scheduled jobs. Fulltext lookup builds requested during Create run
 * only after the surrounding transaction commits, and only when the connection is a Database.
 */
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using Ragtime.RefObject;
using System;
using System.Collections.Generic;
using static Ragtime.Utils;

namespace Ragtime.Data.DbUpgrade
{
    public class RefObjectTool<R> : Tool, ITool where R : class
    {
        public ITable<R> Table() => Database.GetTable<R>();

        private Metadata.RefObject _Metadata;

        public Metadata.RefObject Metadata => Cached(ref _Metadata, () => GetMetadata<Metadata.RefObject>(typeof(R)));

        public void Create()
        {
            if (!Metadata.Storage.Stored || 
                Metadata.Storage.Intrinsic)
                return;

            DD.CreateTable<R>();
            DD.CreatePrimaryKey(Metadata.Storage.Name, Metadata.Key.GetFields());

            // Indexes are added after the primary key exists.
            foreach (var i in Metadata.Indexes)
                AddIndex(i);

            (DD.Connection as Database)?.DoWhenTransactionCommited(db => FulltextLookupBuilder.Build(Metadata));

            // Each table part gets its own table and its own deferred lookup build after the owner
            // table is in place.
            foreach (var tablePart in Metadata.TableParts)
            {
                AddTablePart(tablePart);
                (DD.Connection as Database)?.DoWhenTransactionCommited(db => FulltextLookupBuilder.Build(tablePart));
            }
        }

        public void Remove()
        {
            if (!Metadata.Storage.Stored || Metadata.Storage.Intrinsic) return;
            // Table parts go first, then indexes, then the owner table itself.
            foreach (var i in Metadata.TableParts)
                RemoveTablePart(i);

            foreach (var i in Metadata.Indexes)
                RemoveIndex(i.Name);

            DD.RemoveTable(Metadata.Storage.Name);
        }

        public void Reindex()
        {
            foreach (var i in Metadata.Indexes)
            {
                RemoveIndex(i.Name);
                AddIndex(i);
            }

            foreach (var i in Metadata.TableParts)
                Tool.CreateTablePartTool(typeof(R), i.Name).Reindex();
        }

        /// <summary>
        /// Each call makes a fresh TablePartTool for the nested type of R with this name; an
        /// unknown name throws from CreateTablePartTool.
        /// </summary>
        public void AddTablePart(string name) => Tool.CreateTablePartTool(typeof(R), name).Create();
        public void AddTablePart(TablePart tablePart) => Tool.CreateTablePartTool(typeof(R), tablePart.Name).Create();
        public void RemoveTablePart(TablePart tablePart) => Tool.CreateTablePartTool(typeof(R), tablePart.Name).Remove();
        public void RemoveTablePart(string name) => Tool.CreateTablePartTool(typeof(R), name).Remove();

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
        /// The state model is a single "_State" column.
        /// </summary>
        public void AddStateModel() => AddField("_State");
        public void RemoveStateModel() => RemoveField("_State");

        /// <summary>
        /// A numerator is stored as a column with the numerator's own name.
        /// </summary>
        public void AddNumerator(string name) => AddField(name);
        public void RemoveNumerator(string name) => RemoveField(name);

        public void AddHierarchy()
        {
            AddField("ParentRef");
            AddField("IsFolder");
            AddField("CanHaveChildren");
        }

        public void RemoveHierarchy()
        {
            RemoveField("ParentRef");
            RemoveField("IsFolder");
            RemoveField("CanHaveChildren");
        }

        public void AddTrackHistory()
        {
            AddField("CreateUserRef");
            AddField("CreateDate");
            AddField("ModifyUserRef");
            AddField("ModifyDate");
        }

        public void RemoveTrackHistory()
        {
            RemoveField("CreateUserRef");
            RemoveField("CreateDate");
            RemoveField("ModifyUserRef");
            RemoveField("ModifyDate");
        }

        public void AddEditions()
        {
            // The five edition columns must exist before the updates below fill them.
            AddField("Edition");
            AddField("CreateEditionDate");
            AddField("CreateEditionUserRef");
            AddField("DraftRef");
            AddField("HasDraft");

            // Every existing row becomes edition 1, and its edition creation date and user are
            // copied from CreateDate and CreateUserRef, so those columns must already exist.
            Database.Execute($"UPDATE {Provider.Ident(Metadata.Storage.Name)} SET {Provider.Ident("Edition")} = 1");
            Database.Execute($"UPDATE {Provider.Ident(Metadata.Storage.Name)} SET {Provider.Ident("CreateEditionDate")} = {Provider.Ident("CreateDate")}");
            Database.Execute($"UPDATE {Provider.Ident(Metadata.Storage.Name)} SET {Provider.Ident("CreateEditionUserRef")} = {Provider.Ident("CreateUserRef")}");
        }

        public void RemoveEditions()
        {
            RemoveField("Edition");
            RemoveField("CreateEditionDate");
            RemoveField("CreateEditionUserRef");
            RemoveField("DraftRef");
            RemoveField("HasDraft");
        }

        public void AddExternalRef()
        {
            // The external reference field is taken from metadata; its column type is read from R
            // below.
            var field = Metadata.ExternalRefField;
            AddField(field.Name);

            var table = Metadata.Storage.Name;
            var c = DataDefinition.GetTableColumn(typeof(R), field.Name);
            DD.CreateIndex(table, "ByExternalRef", new[] { field }, unique: false);

            // Fills the ExternalRef column of each existing row with its Ref cast to the column's
            // SQL type.
            Database.Execute($"UPDATE {Provider.Ident(table)} SET {Provider.Ident("ExternalRef")} = CAST({Provider.Ident("Ref")} As {Provider.GetColumnType(c).Type})");
        }

        public void RemovExternalRef()
        {
            // The index is dropped before its column.
            RemoveIndex("ByExternalRef");
            RemoveField("ExternalRef");
        }

        public void AddFulltextLookup()
        {
            AddField("LookupText");
            // The column is added now; its contents are filled by a scheduled job, not in this
            // call.
            RebuildFulltextLookup();
        }

        public void RebuildFulltextLookup()
        {
            Ragtime.RefObject.RebuildFulltextLookupJob.Schedule(Metadata.Id, Metadata.Ui.Caption);
        }

        public void RemoveFulltextLookup()
        {
            // The fulltext index is dropped inside a Database.Use scope and before the column it
            // covers is removed.
            using (Database.Use())
            {
                DD.DropFulltextIndex(Metadata.Storage.Name);
            }
            RemoveField("LookupText");
        }

    } // RefObjectTool

} // namespace Ragtime.Data.DbUpgrade
