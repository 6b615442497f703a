/*
 * Maps each Document record to a row of the Ragtime_BusinessAnalisys_Document table for LinqToDB,
 * while the Ragtime metadata attributes on the class tie the type to its metadata item and
 * location. The table sets IsColumnAttributeRequired, so only fields carrying a Column attribute
 * are read and written; a new field without one is left out of the mapping. Each field carries two
 * parallel attributes: LinqToDB's Column, used for queries, and Ragtime's ColumnDeclaration, which
 * alone holds the string lengths and the Null flag. The two must stay in step, so a change to a
 * column's name, type or nullability has to be made in both.
 */
using System;
using LinqToDB.SchemaProvider;
using LinqToDB.DataProvider;
using LinqToDB.Data;

namespace Main_0182_BA.Ragtime.BusinessAnalisys
{
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACtVV3U4TQRR+lc1c2xZpSyDZlpT+hCYqpC3XZNidhdH9aWamhHolNV6B4cYLY6JGL7wzKUgDQktfYfZJfAXP7C6U7hY0US+82XbPnPOd7zs/sz8ux/rynmNru4Rx6rkF9DA9hzTiGp5J3e0C6ggrtYiWi3qDWGtbT4khtLpZQOVytra4VFlM5eaq1VSulMumVuarC6mFcjY/v7SQzeZKC0h7gh3C29ggBdTA24I6JL3S4dQlnJdcbFPe5aFTAVU8o+MQV6CivkG1Mm6LgI18I6/khf9SDuVAjvweuj5atzsM20kH/wBpdUOFWphrFk5Z1CYp6u561CBIyxT1pvAY3iZR3ojXZpzX5g0hFbNKCcPM2OkW64I44GTWPNuEkumZyZHeYth4tko5JOgWBesQPTNl0jc4KQmBjR0FzCOXmFEPkYuK3oMK4QajgWA9Ex3oNUpsM6KvnkhrddvwnwsGLUPaBk1P6vde9uWZPIHnSJ7LAdIi+ekmfQ4x8/k80hodm/B03ao6bdEtoCpjHptYW573yFOjENkrxMIdWxSQoh9U5zYhReWa0HUJQ9sUrc9AZvwrrFvq79X4QY7lub9/l0YH7yWgHxOBTSxw3QyR1UyHHKaQY8OlyRNNjv0XYP0Gzz7Y4SQAb+Etm6xjJqIETYEFoMHWEAbbpE6jDNNE1hnhUCIcioTkDYLNNdeGPljY5uSu7mRmzcEU97dy6B/F6zaj+/EGEuZQWIJEwwageAj1HYHuS/8Qfq+U9hB/y/PsACpzU4hkTWAZXE5Dpf9fYWrMc4B1fPb8XjAhp7IfiGp5k97/Dr+Wl8R89wd4VZM3iYgBfoJWnSlIaGLP3/ePNPlVfpEfA7dbW6Zyg9OF7IOL/1pewthfQIQa+JFqvIocw8tpuHH+oQZrl8BWG3IO8VCaKzlUEWp2Bv6rIHJwf+nzc7M0VZjXTog6VjsIKQ+C++1fSDueneFvC6zzFfhMJG61MHsPbp4D+T2W5d7Fy9x8rIs/AXDFEWnhBwAA", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.Document",
        "Ragtime.BusinessAnalisys.Document", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(Document), "cc3f89d8-40ee-4a43-b2e6-6c35296334a6", "")]
    [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document", IsColumnAttributeRequired = true)]
    public partial class Document
    {
        // Ref is the only primary key column (order 0), so a Document row is identified by this
        // Guid alone, unlike the State and Transition table parts, which use a composite OwnerRef
        // and N key.
        [LinqToDB.Mapping.Column("Ref", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ref;
        [LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid FamilyRef;
        // Nullable text; the 50-character limit is declared only in ColumnDeclaration, not in the
        // LinqToDB Column attribute.
        [LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
        public string Presentation;
        [LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
        public bool Hidden;
        [LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ver;
        [LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
        public bool Killed;
        // CanBeNull is false, so a row must store some Guid here rather than NULL, even when there
        // is no parent to point at.
        [LinqToDB.Mapping.Column("ParentRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "ParentRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid ParentRef;
        [LinqToDB.Mapping.Column("IsFolder", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "IsFolder", DataType = LinqToDB.DataType.Boolean)]
        public bool IsFolder;
        [LinqToDB.Mapping.Column("CanHaveChildren", CanBeNull = false, DataType = LinqToDB.DataType.Boolean), global::Ragtime.Data.ColumnDeclaration(Name = "CanHaveChildren", DataType = LinqToDB.DataType.Boolean)]
        public bool CanHaveChildren;
        [LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
        public System.Guid LabelThumbprint;
        [LinqToDB.Mapping.Column("CreateUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "CreateUserRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid CreateUserRef;
        // DateTimeOffset keeps the offset with the instant, so CreateDate and ModifyDate values
        // saved with different offsets still compare by the same UTC moment.
        [LinqToDB.Mapping.Column("CreateDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset), global::Ragtime.Data.ColumnDeclaration(Name = "CreateDate", DataType = LinqToDB.DataType.DateTimeOffset)]
        public System.DateTimeOffset CreateDate;
        [LinqToDB.Mapping.Column("ModifyUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "ModifyUserRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid ModifyUserRef;
        [LinqToDB.Mapping.Column("ModifyDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset), global::Ragtime.Data.ColumnDeclaration(Name = "ModifyDate", DataType = LinqToDB.DataType.DateTimeOffset)]
        public System.DateTimeOffset ModifyDate;
        // Nullable, with a declared length of 1000 characters, which is longer than Presentation
        // (50) and Name (255).
        [LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
        public string LookupText;
        [LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
        public string Name;
        // The enum is stored as Int16, so its members must stay inside the Int16 range (-32768 to
        // 32767). The current values, Electronic = 0 and Primary = 1, fit, and each row keeps the
        // number rather than the name.
        [LinqToDB.Mapping.Column("Type", CanBeNull = false, DataType = LinqToDB.DataType.Int16), global::Ragtime.Data.ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Int16)]
        public DocumentType Type;
        // The declared length is int.MaxValue characters, the widest of the Document text columns,
        // against 50, 255 and 1000 for the others.
        [LinqToDB.Mapping.Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar), global::Ragtime.Data.ColumnDeclaration(Name = "Description", DataType = LinqToDB.DataType.NVarChar, Length = int.MaxValue, Null = true)]
        public string Description;
        [LinqToDB.Mapping.Column("MetadataId", CanBeNull = false, DataType = LinqToDB.DataType.Guid), global::Ragtime.Data.ColumnDeclaration(Name = "MetadataId", DataType = LinqToDB.DataType.Guid)]
        public System.Guid MetadataId;
    }
}
