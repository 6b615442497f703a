namespace Ragtime.Rm.Pd
{
    using Data;
    using LinqToDB;
    using LinqToDB.Mapping;
    using Metadata;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Вид документа
    /// </summary>
    [GeneratedCode("Ragtime", "0")]
    [global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACm2QTUrEMBTHrxLevp3qtJ0Rmg5lYqEIolXBnZQ2lsCkLWkq9hQu9RiiO0fGK8STeAXTmi5GXbxA/h8/eO9r+xGs7vkG3VHRsrrCcGA7gGiV1wWrSgydvLWWsAqDlF+fd1T0KCkwHEUeib3It2LncG6564VvRYuIWO6SHC983/FcZw7oNOO0bbKcYkizUjJO7ZTbZ8WPg4HU+WXfUAiDC1mLrKRGb4qbyUKzMDihPYoZ3RQthkSXtZTyUTD5QRzSGFglARmYbUwC6IrZ66yR437D/w9heCdGK4XefL+kntT758M/RZP43U1aQttcMFOXotP4PeCjelavaqe2el70vI3w2XTl8Bs34g7RmQEAAA==", true)]
    [MetadataLocationAttribute("Ragtime", "Ragtime.Rm.Pd.DocType", "Ragtime.Rm.Pd.DocType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Rm\\Pd\\DocType.metadata")]
    [MetadataItemAttribute(typeof(DocType), "9a5df5a6-f023-4c76-a7ad-48de76605403", "")]
    [Table(Name = "pd_DocType", IsColumnAttributeRequired = true)]
    public class DocType
    {
        private int ΞId;
        private string ΞName;
        private string ΞCaption;

        /// <summary>
        /// Список записей
        /// </summary>
        public static IQueryable<DocType> Records()
        {
            IQueryable<DocType> result = null;
            return result ?? Table();
        }

        /// <summary>
        /// Метаданные
        /// </summary>
        public static RmXQuery Metadata => Cataloque.GetItem<RmXQuery>(typeof(DocType), true);

        /// <summary>
        /// Метаданные
        /// </summary>
        public RmXQuery GetMetadata() => Metadata;

        [Column(Name = "ID", DataType = DataType.Int32, CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
        [ColumnDeclaration(Name = "ID", DataType = LinqToDB.DataType.Int32)]
        public int Id
        {
            get => ΞId;
            set { ΞId = value; }
        }

        /// <summary>
        /// Метаданные: <see cref="Id"/>
        /// </summary>
        public static Field IdMetadata => Metadata.Fields.Get("Id");

        [Column(Name = "Name", DataType = DataType.NVarChar, CanBeNull = true)]
        [ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
        public string Name
        {
            get => ΞName;
            set { ΞName = value; }
        }

        /// <summary>
        /// Метаданные: <see cref="Name"/>
        /// </summary>
        public static Field NameMetadata => Metadata.Fields.Get("Name");

        [Column(Name = "Caption", DataType = DataType.NVarChar, CanBeNull = true)]
        [ColumnDeclaration(Name = "Caption", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true)]
        public string Caption
        {
            get => ΞCaption;
            set { ΞCaption = value; }
        }

        /// <summary>
        /// Метаданные: <see cref="Caption"/>
        /// </summary>
        public static Field CaptionMetadata => Metadata.Fields.Get("Caption");

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<DocType> Table() => Database.GetTable<DocType>();

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<T> Table<T>() where T : DocType => Database.GetTable<T>();

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<DocType> Table(bool withCalculatedFields) => Database.GetTable<DocType>();

        /// <summary>
        /// Code helper
        /// </summary>
        public static class CodeHelper
        {
            /// <summary>
            /// Get cached
            /// </summary>
            public static DocType GetCached(ref DocType _cache, DocType.Key key)
            {
                if ((_cache == null) || (_cache.Id != key.Id))
                {
                    _cache = DocType.Table().FirstOrDefault(_ => _.Id == key.Id);
                    if (_cache == null)
                        _cache = new DocType { Id = key.Id };
                }
                return _cache;
            }

            /// <summary>
            /// Set cached
            /// </summary>
            public static void SetCached(ref DocType _cache, DocType value, Action<DocType> setKey)
            {
                if (value == null)
                    value = new DocType();
                _cache = value;
                setKey(value);
            }
        }

        /// <summary>
        /// Presentation provider
        /// </summary>
        public class PresentationProvider : global::Ragtime.Presentation.ProviderBase<DocType.Key>
        {
            /// <summary>
            /// Готово
            /// </summary>
            public override bool Ready => !Database.InServiceMode;

            /// <summary>
            /// Получить значения для провайдера
            /// </summary>
            protected override IEnumerable<(Key, string)> GetPresentations(ISet<Key> values, Guid typeId)
            {
                var keys = values.Select(a => a.Id).ToArray();
                using (Database.UseMarsClone())
                {
                    var q = Database.GetTable<DocType>().Where(_ => keys.Contains(_.Id));
                    return q.Select(_ => new { _.Id, _.Caption }).ToArray()
                        .Select(a =>
                        {
                            var key = new Key { Id = a.Id };
                            return (key, a.Caption?.ToString() ?? string.Format("{0}", a.Id));
                        });
                }
            }

            public static readonly Presentation.IProvider Provider = new PresentationProvider();
        }

        /// <summary>
        /// Ключ
        /// </summary>
        public struct Key
        {
            public int Id;
        }
    }
}
