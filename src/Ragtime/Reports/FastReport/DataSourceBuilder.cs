/*
 * Builds a FastReport business-object data source for a metadata table and fills in its tree of
 * columns. Build registers an empty array of the table's entity type with the report dictionary.
 * It then hands the resulting data source to Fill, which reworks the columns: a property whose
 * type is a known table receives that table's field columns, a field with a static reference pulls
 * in its enum-like table's fields, and array or generic collection properties become nested child
 * data sources. The constructor indexes every known table and all of its descendants by entity
 * type. The _Path set stops recursion into a table that is already being filled higher up the same
 * branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using FastReport.Data;
using FastReport.Utils;
using Ragtime.Metadata;

namespace Ragtime.Reports.FastReport
{
    internal class DataSourceBuilder
    {
        /// <summary>
        /// The known tables and their Children, at any depth, go into one lookup by entity type, so
        /// a column is recognised as a reference wherever its table sits in the metadata tree.
        /// </summary>
        public DataSourceBuilder(Dictionary dictionary, IEnumerable<ITableLike> knownTables)
        {
            _Dictionary = dictionary;

            _Tables = new Dictionary<Type, ITableLike>();
            foreach (var t in knownTables)
                Preload(t);
        }


        public void Build(String name, ITableLike metadata)
        {
            // An empty array of the entity type is enough for the dictionary to describe the
            // columns, and Fill then reworks those columns by looking the data source up under the
            // same name.
            _Dictionary.RegisterBusinessObject(Array.CreateInstance(metadata.EntityType, 0), name, 1, true);
            Fill(metadata, _Dictionary.FindByName(name) as BusinessObjectDataSource);
        }


        private void Preload(ITableLike table)
        {
            // When two tables share an entity type, the one preloaded later replaces the earlier
            // one in the lookup.
            _Tables[table.EntityType] = table;

            foreach (var t in table.Children)
                Preload(t);
        }


        private void Fill(ITableLike table, Column dataSource)
        {
            // Add returns false when the table is already on the current recursion chain. For
            // example, if A has a B column and B has an A column, the inner A is left unfilled
            // instead of recursing forever.
            if (!_Path.Add(table))
                return;

            foreach (Column column in dataSource.Columns)
            {
                Type type = column.PropDescriptor.PropertyType;
                ITableLike refTable;

                // A column typed as a known table gets that table's field columns, and with
                // registerChildren true its own references and collections are expanded too.
                if (_Tables.TryGetValue(type, out refTable))
                {
                    Fill(refTable, column, true);
                    continue;
                }

                // A column named X counts as an enum-like reference when the table has a field
                // XRef marked as a static reference. Only the target table's fields are added, and
                // its children are not expanded.
                var referenceField = table.Fields.TryGet(column.Name + "Ref");
                if (referenceField?.IsStaticReference == true)
                {
                    var enumTable = referenceField.RefTo.TargetObject as ITableLike;
                    if (enumTable != null)
                        Fill(enumTable, column, false);
                    continue;
                }
            }


            // This second pass looks at the entity's own properties, so a collection property is
            // found even when no column was generated for it.
            var entityType = Cataloque.GetType(table, true);
            var properties = TypeDescriptor.GetProperties(entityType);
            foreach (PropertyDescriptor entityProperty in properties)
            {
                PropertyDescriptor refProperty = null;
                ITableLike refTable = null;

                Type refType = entityProperty.PropertyType;

                // A property qualifies when it is an array T[] or a generic type whose first type
                // argument is a known table.
                if (refType.IsArray && _Tables.TryGetValue(refType.GetElementType(), out refTable))
                    refProperty = entityProperty;

                else if (refType.IsGenericType && _Tables.TryGetValue(refType.GetGenericArguments()[0], out refTable))
                    refProperty = entityProperty;

                if (refProperty != null)
                {
                    // Any plain column already registered under the property name is dropped, so
                    // the collection appears once, as a nested data source.
                    var existedColumn = dataSource.Columns.FindByAlias(refProperty.Name);
                    if (existedColumn != null)
                        dataSource.Columns.Remove(existedColumn);

                    var refDataType = refProperty.PropertyType;
                    // The name is made unique across the whole dictionary, while Alias and
                    // PropName keep the property name for binding.
                    var child = new BusinessObjectDataSource
                    {
                        Name = _Dictionary.CreateUniqueName(refProperty.Name),
                        Alias = refProperty.Name,
                        DataType = refDataType,
                        PropName = refProperty.Name,
                        PropDescriptor = refProperty,
                        Enabled = true,
                    };

                    dataSource.Columns.Add(child);
                    Fill(refTable, child, true);
                }
            }

            // Removing the table from _Path makes the set track the current path rather than
            // everything visited, so the same table can still be filled on a sibling branch.
            _Path.Remove(table);
        }


        /// <summary>
        /// Adds one column per field and skips collection-typed fields, which the other Fill turns
        /// into child sources. A static-reference field adds a ColName column, and a presentable
        /// field adds a ColName + "Presentation" column, so a field with ColName "Status" also
        /// yields "StatusPresentation".
        /// </summary>
        private void Fill(ITableLike table, Column dataSource, bool registerChildren)
        {
            var entityType = Cataloque.GetType(table, true);
            PropertyDescriptorCollection entityProperties = TypeDescriptor.GetProperties(entityType);

            foreach (var field in table.GetFields(true, false, false))
            {
                PropertyDescriptor entityProperty = entityProperties.Find(field.Name, false);

                Type refType = entityProperty.PropertyType;
                if (refType.IsArray && _Tables.ContainsKey(refType.GetElementType()))
                    continue;
                if (refType.IsGenericType && _Tables.ContainsKey(refType.GetGenericArguments()[0]))
                    continue;

                dataSource.Columns.Add(Create(entityProperty, field.Name));

                if (field.IsStaticReference)
                    dataSource.Columns.Add(Create(entityProperties.Find(field.ColName, false), field.ColName));

                if (field.IsPresentable)
                    dataSource.Columns.Add(Create(entityProperties.Find(field.ColName + "Presentation", false), field.ColName + "Presentation"));
            }

            // With registerChildren set, the other Fill then expands this table's references and
            // collections. Enum-like tables pass false and stay flat.
            if (registerChildren)
                Fill(table, dataSource);
        }


        /// <summary>
        /// Picks the bound control from the property type: byte[] or any Image type gets Picture,
        /// Boolean gets CheckBox, and everything else gets Text.
        /// </summary>
        internal static Column Create(PropertyDescriptor property, String name)
        {
            Type refDataType = property.PropertyType;
            var column = new Column
            {
                Name = name,
                Alias = name,
                DataType = refDataType,
                PropName = name,
                PropDescriptor = property,
                Enabled = true,
            };

            if (refDataType == typeof(byte[]) || typeof(Image).IsAssignableFrom(refDataType))
                column.BindableControl = ColumnBindableControl.Picture;
            else if (refDataType == typeof(Boolean))
                column.BindableControl = ColumnBindableControl.CheckBox;
            else
                column.BindableControl = ColumnBindableControl.Text;

            return column;
        }


        private Dictionary _Dictionary;
        private Dictionary<Type, ITableLike> _Tables;
        /// <summary>
        /// Holds only the tables on the current Fill recursion chain.
        /// </summary>
        private HashSet<ITableLike> _Path = new HashSet<ITableLike>();
    }
}
