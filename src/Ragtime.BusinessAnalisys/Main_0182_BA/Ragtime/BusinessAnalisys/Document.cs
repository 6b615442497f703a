/*
 * Maps the State table part of Document to the table Ragtime_BusinessAnalisys_Document_State. It
 * uses the same two-attribute scheme as the Document columns: LinqToDB's Column for queries, and
 * Ragtime's ColumnDeclaration holding the lengths and Null flags. Rows are keyed by OwnerRef
 * together with N, not by Ref, so each row belongs to exactly one owner and is told apart within
 * that owner by N. The class is partial, and its DbTool is declared next to Document.DbTool, which
 * holds an instance of it in its State field.
 */
using System;
using LinqToDB.SchemaProvider;
using LinqToDB.DataProvider;
using LinqToDB.Data;

namespace Main_0182_BA.Ragtime.BusinessAnalisys
{
    public partial class Document
    {
        [global::Ragtime.Metadata.Metadata(typeof(Document), "TableParts[State]", false)]
        [global::Ragtime.Metadata.MetadataLocation(
            "Ragtime.BusinessAnalisys",
            "Ragtime.BusinessAnalisys.Document",
            "Ragtime.BusinessAnalisys.Document", null
        )]
        [global::Ragtime.Metadata.MetadataItem(typeof(Document), "112ce939-b93a-fd25-3b7c-5beebfe2ea60", "TableParts[State]")]
        [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_State", IsColumnAttributeRequired = true)]
        public partial class State
        {
            /// <summary>
            /// Ref is not a key column in this table part, so a lookup by key needs both OwnerRef
            /// and N.
            /// </summary>
            [LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
            public Guid Ref;
            [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
            public Guid FamilyRef;
            [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
            public string Presentation;
            /// <summary>
            /// First column of the composite key (order 0); LinqToDB updates and deletes that go by
            /// key match on this column and N together.
            /// </summary>
            [LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
            public Guid OwnerRef;
            /// <summary>
            /// Second key column (order 1), an Int32 within the owner: for owner A, rows (A, 0) and
            /// (A, 1) are distinct, while a second (A, 1) repeats the key.
            /// </summary>
            [LinqToDB.Mapping.Column("N", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 1, DataType = LinqToDB.DataType.Int32), global::Ragtime.Data.ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
            public Int32 N;
            [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
            public string LookupText;
            [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
            public string Name;
            [LinqToDB.Mapping.Column("Terminal", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "Terminal", DataType = LinqToDB.DataType.Boolean)]
            public Boolean Terminal;
        }
    }
}
