using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data;
using Ragtime.Metadata;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.WhatsNew
{
    /// <summary>
    /// Что нового в программе: the "whatsNew" entries of the program's and every unit's manifest,
    /// newest first, as a data port (table viewer and spreadsheet export).
    /// </summary>
    /// <remarks>
    /// The metadata attribute holds this declaration, gzip-compressed and Base64-encoded:
    /// <code>
    /// <DataPort Id="2fabc2e0-b1c8-4e38-bbd3-61a29197794b" Namespace="Ragtime.WhatsNew" Name="WhatsNew" Ui.Caption="Что нового в программе">
    ///   <Parameter Name="DateFrom" Type="DateTime" Ui.Caption="Начиная с даты" />
    ///   <Record Id="5f7c56a2-e54f-dc92-b47a-1232802ff8e9" Name="Record">
    ///     <Field Name="Id" Type="string" Ui.Caption="Идентификатор" />
    ///     <Field Name="Date" Type="DateTime" Ui.Caption="Дата" />
    ///     <Field Name="Category" Type="string" Ui.Caption="Категория" />
    ///     <Field Name="Product" Type="string" Ui.Caption="Продукт" />
    ///     <Field Name="Title" Type="string" Ui.Caption="Заголовок" />
    ///     <Field Name="Text" Type="string" Ui.Caption="Описание" />
    ///     <Field Name="Tasks" Type="string" Ui.Caption="Задачи" />
    ///   </Record>
    /// </DataPort>
    /// </code>
    /// </remarks>
    [GeneratedCode("Ragtime", "0")]
    [MetadataLocation("Ragtime", "Ragtime.WhatsNew.WhatsNew", "Ragtime.WhatsNew.WhatsNew")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAC/4WTzWrCQBCA7z7FsvdVE7UmYPRgEXopUiw9b5KNDVUjm+3frbWFHnropdBSaHvsVayC2KqvsPtGncRIQfwhJGRY9ptvdmZLlat2C10wHvpBx8JaOosR6ziB63eaFj4XHjFwpZwq7VNB6wEX6MC1sO5R29FZltiaY5A8yxnEtt0c2dOobmpmsWjmbYwOaZuFXeowCx/RpvDbLH1ySkV4yC4Xixb+j4/9dJV2RSwhv1RPzpCcypkcwPsdBQMk5+omiuDbl7/wjHA5hVCpTjnABOMJFFRZjQdtjBrX3SRuQPaVJO+yrx7kGLL01RNSt0gO4a+nHjHKxNwj5gTcjQsueEWnsEd1wgp5j7iOqRM7X6RE03O6kdU9z2DmsqbFtlgNIDWftdxk5cBdKoWCw/muCL2CwEhOofaxugexSaQjZ+omEVqhRWXtKPE5JvTX76/CnmbAr7c6vcWEUdQCOPaxelrPqvPAPXfEVtRn3L2hupMT1VuPafiixbZCXqD14CJ/ktGYbACxq+0yH3IO1dwCbQonPdpAoeFZuFNnuJij5dRkFv2HK5NZ3ply6g+EPjiMZgMAAA==", true)]
    [MetadataItem(typeof(WhatsNew), "2fabc2e0-b1c8-4e38-bbd3-61a29197794b", "")]
    public class WhatsNew
    {
        public static Ragtime.Metadata.DataPort Metadata { get => Cataloque.GetItem<Ragtime.Metadata.DataPort>(typeof(WhatsNew), true); }
        public Ragtime.Metadata.DataPort GetMetadata() => Metadata;

        /// <summary>
        /// Entries dated on or after from (all of them when from is the default), newest first. An
        /// entry listed by several manifests is taken once, by its id.
        /// </summary>
        public static Record[] GetRecords(DateTime from)
        {
            var manifests = new[] { Application.Manifest }.Concat(Application.Units.Select(a => a.Manifest));
            return manifests
                .Where(a => a?.WhatsNew != null)
                .SelectMany(a => a.WhatsNew)
                .Where(a => a != null && a.Date >= from)
                .GroupBy(a => a.Id ?? a.Title ?? "")
                .Select(a => a.First())
                .OrderByDescending(a => a.Date)
                .Select(a => new Record
                {
                    Id = a.Id,
                    Date = a.Date,
                    Category = a.Categoty,
                    Product = a.Product,
                    Title = a.Title,
                    Text = a.Text,
                    Tasks = a.Tasks == null ? null : string.Join(", ", a.Tasks)
                })
                .ToArray();
        }

        public class Instance : DataPort.Instance<Record>
        {
            public new Parameters Parameters { get => base.Parameters as Parameters; }

            public Instance(Parameters parameters) : base(WhatsNew.Metadata, parameters)
            {
            }

            protected override void Prepare()
            {
                SetData(GetRecords(Parameters?.DateFrom ?? DateTime.MinValue));
            }
        }

        [Ragtime.Metadata.MetadataAttribute(typeof(WhatsNew), "Parameters", true)]
        public class Parameters : Ragtime.Data.Parameters
        {
            public static Parameter.Collection Metadata { get => WhatsNew.Metadata.Parameters; }

            /// <summary>
            /// Начиная с даты; the default date means no lower bound.
            /// </summary>
            public DateTime DateFrom { get { Requested.Add(DateFromMetadata); return ΞDateFrom; } set { ΞDateFrom = value; } }
            public static Parameter DateFromMetadata { get => Metadata.Get("DateFrom"); }

            public override void Complete()
            {
            }

            public override void Validate()
            {
                ValidateRequired(Metadata);
            }

            public TableViewer.TableFilter GetFilter<T>()
            {
                return GetFilter<T>(Metadata);
            }

            DateTime ΞDateFrom;
        }

        [GeneratedCode("Ragtime", "0")]
        [MetadataLocation("Ragtime", "Ragtime.WhatsNew.WhatsNew", "Ragtime.WhatsNew.WhatsNew")]
        [MetadataItem(typeof(WhatsNew), "5f7c56a2-e54f-dc92-b47a-1232802ff8e9", "Record")]
        [Ragtime.Metadata.MetadataAttribute(typeof(WhatsNew), "Record", false)]
        [Table("Record", IsColumnAttributeRequired = true)]
        public class Record
        {
            public static DataClass Metadata { get => WhatsNew.Metadata.Record; }
            public DataClass GetMetadata() => Metadata;

            [Column("Id", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Id", DataType = DataType.NVarChar, Length = 100, Null = true)]
            public string Id { get; set; }
            public static Field IdMetadata { get => Metadata.Fields.Get("Id"); }

            [Column("Date", CanBeNull = false, DataType = DataType.DateTime)]
            [ColumnDeclaration(Name = "Date", DataType = DataType.DateTime)]
            public DateTime Date { get; set; }
            public static Field DateMetadata { get => Metadata.Fields.Get("Date"); }

            [Column("Category", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Category", DataType = DataType.NVarChar, Length = 255, Null = true)]
            public string Category { get; set; }
            public static Field CategoryMetadata { get => Metadata.Fields.Get("Category"); }

            [Column("Product", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Product", DataType = DataType.NVarChar, Length = 255, Null = true)]
            public string Product { get; set; }
            public static Field ProductMetadata { get => Metadata.Fields.Get("Product"); }

            [Column("Title", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Title", DataType = DataType.NVarChar, Length = 1000, Null = true)]
            public string Title { get; set; }
            public static Field TitleMetadata { get => Metadata.Fields.Get("Title"); }

            [Column("Text", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Text", DataType = DataType.NVarChar, Length = int.MaxValue, Null = true)]
            public string Text { get; set; }
            public static Field TextMetadata { get => Metadata.Fields.Get("Text"); }

            [Column("Tasks", CanBeNull = true, DataType = DataType.NVarChar)]
            [ColumnDeclaration(Name = "Tasks", DataType = DataType.NVarChar, Length = 4000, Null = true)]
            public string Tasks { get; set; }
            public static Field TasksMetadata { get => Metadata.Fields.Get("Tasks"); }

            public static ITable<Record> Table() => Database.GetTable<Record>();
            public static ITable<T> Table<T>() where T : Record => Database.GetTable<T>();
            public static ITable<Record> Table(bool withCalculatedFields) => Database.GetTable<Record>();
        }
    }
}
