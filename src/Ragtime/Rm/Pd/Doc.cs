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
    /// Документ
    /// </summary>
    [GeneratedCode("Ragtime", "0")]
    [global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACoWS30rDMBTGXyXkvl3dH+ig6djaDYoyZp3gndQ224JtM9pU3J3gC3jnvU8w9GY45l4hexJfwbTN5iyiF4Hky8nvnO8jn+ut0bmPQnCHk5TQGMETVYMAxz4NSDxFMGMTRYcd03Cjq/MMJwvgBAg2e3XbsvS+0ugO+kpTtyyla7V1xWppWqut6b12qwnB0ItwOvd8jKDrTRmJsOpG6igobxC0qQ9N44LRxJtiqY2C61wGNdM4xQswIDgMUgSdoJDcqBBkbS6OF3OxIzGDQIJUeWlDcElUy5uzwld+tvHEy0KGIEsy/AtQFu+pKUtEBhA4qY1TPyGSVD4+ZvNnvuRv/IOvxXoV6/3/XnmLPw3Y1C9qKj74C1/xbZVvGmckvh3TI/ge/SN6VVLFAxGvw3AExjMiAj6MM/MEU8ZdK6FiI2evmhhmYUgmBB983FAafhspNSdmjXrFxBPf8M3uUQS22j0UoS35puy5/2jmF5D63OqcAgAA", true)]
    [MetadataLocationAttribute("Ragtime", "Ragtime.Rm.Pd.Doc", "Ragtime.Rm.Pd.Doc", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Rm\\Pd\\Doc.metadata")]
    [MetadataItemAttribute(typeof(Doc), "4b2dcc8e-3afe-48cc-ac98-c5005908b954", "")]
    [Table(Name = "Pd_Doc", IsColumnAttributeRequired = true)]
    public class Doc
    {
        private int ΞId;
        private string ΞCaption;
        private int ΞTypeId;
        private DocType ΞType;
        private bool ΞNullified;

        /// <summary>
        /// Список записей
        /// </summary>
        public static IQueryable<Doc> Records(bool withNullified)
        {
            IQueryable<Doc> result = Table();
            if (!withNullified)
                result = result.Where(_ => !_.Nullified);
            return result;
        }

        /// <summary>
        /// Метаданные
        /// </summary>
        public static RmXQuery Metadata => Cataloque.GetItem<RmXQuery>(typeof(Doc), true);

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

        [Column(Name = "DocTypeID", DataType = DataType.Int32, CanBeNull = false)]
        [ColumnDeclaration(Name = "DocTypeID", DataType = LinqToDB.DataType.Int32)]
        public int TypeId
        {
            get => ΞTypeId;
            set { ΞTypeId = value; }
        }

        /// <summary>
        /// Метаданные: <see cref="TypeId"/>
        /// </summary>
        public static Field TypeIdMetadata => Metadata.Fields.Get("TypeId");

        [Association(ExpressionPredicate = nameof(Type_AssociationPredicate))]
        public DocType Type
        {
            get => DocType.CodeHelper.GetCached(ref ΞType, Type_GetKey());
            set => DocType.CodeHelper.SetCached(ref ΞType, value, Type_SetKey);
        }

        /// <summary>
        /// Получить значение ключа для свойства <see cref="Type"/>
        /// </summary>
        private DocType.Key Type_GetKey() => new DocType.Key() { Id = TypeId };

        /// <summary>
        /// Задать значение ключа для свойства <see cref="Type"/>
        /// </summary>
        private void Type_SetKey(DocType e) { TypeId = (int)e.Id; }

        /// <summary>
        /// Предикат для свойства <see cref="Type"/>
        /// </summary>
        private static Expression<Func<Doc, DocType, bool>> Type_AssociationPredicate() => (_this, that) => _this.TypeId == that.Id;

        /// <summary>
        /// Presentation(TypeId)
        /// </summary>
        public string TypeIdPresentation => global::Ragtime.Presentation.Service.Get(Guid.Parse("9a5df5a6-f023-4c76-a7ad-48de76605403"), Type_GetKey());

        [Column(Name = "Nullified", DataType = DataType.Int32, CanBeNull = false)]
        [ColumnDeclaration(Name = "Nullified", DataType = LinqToDB.DataType.Int32)]
        public bool Nullified
        {
            get => ΞNullified;
            set { ΞNullified = value; }
        }

        /// <summary>
        /// Метаданные: <see cref="Nullified"/>
        /// </summary>
        public static Field NullifiedMetadata => Metadata.Fields.Get("Nullified");

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<Doc> Table() => Database.GetTable<Doc>();

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<T> Table<T>() where T : Doc => Database.GetTable<T>();

        /// <summary>
        /// Таблица
        /// </summary>
        public static ITable<Doc> Table(bool withCalculatedFields) => Database.GetTable<Doc>();

        /// <summary>
        /// Список записей
        /// </summary>
        public static IQueryable<Doc> Records()
        {
            IQueryable<Doc> result = null;
            DoGetRecords(ref result);
            return result ?? Table();
        }

        private static void DoGetRecords(ref IQueryable<Doc> result)
        {
            result = Records(false);
        }

        /// <summary>
        /// Code helper
        /// </summary>
        public static class CodeHelper
        {
            /// <summary>
            /// Get cached
            /// </summary>
            public static Doc GetCached(ref Doc _cache, Doc.Key key)
            {
                if ((_cache == null) || (_cache.Id != key.Id))
                {
                    _cache = Doc.Table().FirstOrDefault(_ => _.Id == key.Id);
                    if (_cache == null)
                        _cache = new Doc { Id = key.Id };
                }
                return _cache;
            }

            /// <summary>
            /// Set cached
            /// </summary>
            public static void SetCached(ref Doc _cache, Doc value, Action<Doc> setKey)
            {
                if (value == null)
                    value = new Doc();
                _cache = value;
                setKey(value);
            }
        }

        /// <summary>
        /// Presentation provider
        /// </summary>
        public class PresentationProvider : global::Ragtime.Presentation.ProviderBase<Doc.Key>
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
                    var q = Database.GetTable<Doc>().Where(_ => keys.Contains(_.Id));
                    return q.Select(_ => new { _.Id, _.Caption }).ToArray()
                        .Select(a =>
                        {
                            var key = new Key { Id = a.Id };
                            return (key, a.Caption?.ToString() ?? string.Format("{0}", a.Id));
                        });
                }
            }

            public static readonly global::Ragtime.Presentation.IProvider Provider = new PresentationProvider();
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
