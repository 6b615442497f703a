/*
 * Creates or repopulates a database full-text index over the LookupText column of an object table
 * or a table-part table. The static entry points do nothing unless the metadata enables full-text
 * lookup, and they derive the key index name from the table name. Rebuild drops the index,
 * regenerates each record's lookup text, writes the texts back in batches through temporary
 * tables, then creates the index again.
 */
using Ragtime.Data;
using Ragtime.Metadata;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using System;

namespace Ragtime.RefObject
{
    public class FulltextLookupBuilder
    {
        /// <summary>
        /// The key index is PK_ plus the table name, e.g. PK_Orders for table Orders.
        /// </summary>
        public static void Build(Ragtime.Metadata.RefObject metadata)
        {
            if (metadata.UseFulltextLookup)
            {
                var tableName = metadata.Storage.Name;
                new FulltextLookupBuilder(null, tableName, "PK_" + tableName).Build();
            }
        }

        public static void Rebuild(IQueryable<IHasFulltextLookup> records, Ragtime.Metadata.RefObject metadata)
        {
            if (metadata.UseFulltextLookup)
            {
                var tableName = metadata.Storage.Name;
                new FulltextLookupBuilder(records, tableName, "PK_" + tableName).Rebuild();
            }
        }

        /// <summary>
        /// Table parts key the index on AK_&lt;table&gt;_REF instead of the primary key.
        /// </summary>
        public static void Build(TablePart metadata)
        {
            if (metadata.UseFulltextLookup)
            {
                var tableName = metadata.Storage.Name;
                new FulltextLookupBuilder(null, tableName, "AK_" + tableName + "_REF").Build();
            }
        }

        public static void Rebuild(IQueryable<IHasFulltextLookup> records, TablePart metadata)
        {
            if (metadata.UseFulltextLookup)
            {
                var tableName = metadata.Storage.Name;
                new FulltextLookupBuilder(records, tableName, "AK_" + tableName + "_REF").Rebuild();
            }
        }

        FulltextLookupBuilder(IQueryable<IHasFulltextLookup> records, string tableName, string keyIndexName)
        {
            _Records = records;
            _TableName = tableName;
            _KeyIndexName = keyIndexName;
        }

        IQueryable<IHasFulltextLookup> _Records;
        string _TableName;
        string _KeyIndexName;

        /// <summary>
        /// Only creates the index; stored LookupText values are not touched, and _Records is null
        /// on this path.
        /// </summary>
        void Build()
        {
            using (var scope = Database.Use())
            {
                var dd = new DataDefinition(scope.Database.Provider);
                dd.CreateFulltextIndex(_TableName, nameof(IHasFulltextLookup.LookupText), _KeyIndexName);
            }
        }

        void Rebuild()
        {
            using (var scope = Database.Use())
            {
                var dd = new DataDefinition(scope.Database.Provider);
                // If an exception escapes the loop below, CreateFulltextIndex at the end is not
                // reached and the table is left without the index.
                dd.DropFulltextIndex(_TableName);

                foreach (var record in _Records)
                {
                    record.GenerateLookupText();
                    // Records whose generated text is null or empty are not buffered, so their
                    // stored LookupText keeps its previous value.
                    if (record.LookupText.IsNotNullOrEmpty())
                        _Buffer.Add(new Buffer { Ref = record.Ref, LookupText = record.LookupText });

                    // Flushes once the buffer exceeds 1000 entries, i.e. in batches of 1001; the
                    // call after the loop writes the remainder.
                    if (_Buffer.Count > 1000)
                        WriteBuffer();
                }
                WriteBuffer();

                dd.CreateFulltextIndex(_TableName, nameof(IHasFulltextLookup.LookupText), _KeyIndexName);
            }
        }

        /// <summary>
        /// Row shape of the temporary table; LookupText holds up to 1000 characters.
        /// </summary>
        [Table]
        class Buffer
        {
            [Column, Ragtime.Data.ColumnDeclaration(
                FieldName = "Ref",
                Name = "Ref",
                DataType = LinqToDB.DataType.Guid,
                Null = false)]
            public Guid Ref;

            [Column, Ragtime.Data.ColumnDeclaration(
                FieldName = "LookupText",
                Name = "LookupText",
                DataType = LinqToDB.DataType.NVarChar,
                Length = 1000,
                Null = true)]
            public string LookupText;
        }

        readonly List<Buffer> _Buffer = new List<Buffer>();

        void WriteBuffer()
        {
            if (_Buffer.Count == 0)
                return;

            using (Database.UseMarsClone())
            {
                // The temp table name ends with the last 12 characters of a fresh GUID, so each
                // batch gets its own table.
                var stamp = Guid.NewGuid().ToString();
                var name = "#FulltextLookupRebuilderTemp_" + stamp.Substring(stamp.Length - 12);
                var tableTemp = Database.CreateTempTable<Buffer>(name);

                Database.BulkCopy(_Buffer, tableTemp);

                // Copies each buffered text onto the row with the same Ref; the buffer is then
                // cleared for the next batch.
                Database.Execute($@"UPDATE {Ident(_TableName)} SET
    LookupText = B.LookupText
FROM {Ident(_TableName)} AS T JOIN {Ident(name)} AS B ON B.Ref=T.Ref");
                _Buffer.Clear();

                Database.DropTempTable(tableTemp);
            }
        }

        internal static string Ident(string value) => Database.Current.Provider.Ident(value);
    }
}
