/*
 * Maps the Transition table part of Document to the table
 * Ragtime_BusinessAnalisys_Document_Transition, with the same layout as State. It shares State's
 * Ref, FamilyRef, Presentation, OwnerRef, N, LookupText and Name columns, and OwnerRef together
 * with N forms the composite key. On top of these it adds FromRef and ToRef, two nullable text
 * columns named EdsSet and EdsDrop, and the IsBack flag. Its DbTool, declared with the other
 * database tools, is held by Document.DbTool in its Transition field.
 */
using System;
using LinqToDB.SchemaProvider;
using LinqToDB.DataProvider;
using LinqToDB.Data;

namespace Main_0182_BA.Ragtime.BusinessAnalisys
{
    public partial class Document
    {
        [global::Ragtime.Metadata.Metadata(typeof(Document), "TableParts[Transition]", false)]
        [global::Ragtime.Metadata.MetadataLocation(
            "Ragtime.BusinessAnalisys",
            "Ragtime.BusinessAnalisys.Document",
            "Ragtime.BusinessAnalisys.Document", null
        )]
        [global::Ragtime.Metadata.MetadataItem(typeof(Document), "b283f184-b5e4-dca3-0191-794af2f516d0", "TableParts[Transition]")]
        [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_Transition", IsColumnAttributeRequired = true)]
        public partial class Transition
        {
            [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
            public Guid Ref;
            [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
            public Guid FamilyRef;
            [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
            public string Presentation;
            /// <summary>
            /// First column of the composite key (order 0); all rows of one owner share this value
            /// and differ only by N.
            /// </summary>
            [LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
            public Guid OwnerRef;
            /// <summary>
            /// Second key column (order 1). State uses the same OwnerRef and N scheme in its own
            /// table, so an N value is unique only within one table part of one owner, not across
            /// State and Transition together.
            /// </summary>
            [LinqToDB.Mapping.Column("N", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 1, DataType = LinqToDB.DataType.Int32), global::Ragtime.Data.ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
            public Int32 N;
            [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
            public string LookupText;
            [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
            public string Name;
            /// <summary>
            /// FromRef and ToRef are plain non-null Guid columns with no association declared in
            /// this mapping, so LinqToDB does not join them to another table on its own.
            /// </summary>
            [LinqToDB.Mapping.Column("FromRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "FromRef", DataType = LinqToDB.DataType.Guid)]
            public Guid FromRef;
            [LinqToDB.Mapping.Column("ToRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "ToRef", DataType = LinqToDB.DataType.Guid)]
            public Guid ToRef;
            /// <summary>
            /// EdsSet and EdsDrop have the same nullable 50-character limit as Presentation,
            /// declared only in ColumnDeclaration.
            /// </summary>
            [LinqToDB.Mapping.Column("EdsSet", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "EdsSet", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
            public string EdsSet;
            [LinqToDB.Mapping.Column("EdsDrop", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "EdsDrop", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
            public string EdsDrop;
            /// <summary>
            /// Non-null, so every transition row stores an explicit true or false.
            /// </summary>
            [LinqToDB.Mapping.Column("IsBack", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "IsBack", DataType = LinqToDB.DataType.Boolean)]
            public Boolean IsBack;
        }
    }
}
