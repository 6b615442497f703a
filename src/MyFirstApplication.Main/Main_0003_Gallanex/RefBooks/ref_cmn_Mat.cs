/*
 * Declares ref_cmn_Mat for Main_0003_Gallanex with the same table name and the same metadata item
 * identifier as the Main_0002_Gallanex class. It keeps every column of that class and adds one
 * more, the non-null Guid OkeiRef. The Transition in this namespace passes the string OkeiRef to
 * AddField, which matches the field name and the column name given in both attributes. Renaming
 * the field therefore means changing all three places together. The nested DbTool is declared
 * exactly as before.
 */
using Ragtime.Metadata;
using System;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using System.Runtime.CompilerServices;

namespace Main_0003_Gallanex.RefBooks
{
    /// <summary>
    /// This metadata string differs from the Main_0002_Gallanex one, while the identifier string
    /// passed to MetadataItemAttribute is the same in both declarations.
    /// </summary>
    [MetadataAttribute("H4sIAAAAAAAACqVSy07CQBT9lcnsWx4CrUlbEhEN8QHhsSbT9pZUSodMp0ZcEbes3Rjd+AXEQCQB9ReGL/EXHB6Ckmhi3Mwk584959xz5336ZuSvOgG6BBb5NDRxSk1iBKFDXT9smTjmnqLjvGVUwSvbF+BwVHJNbKf0PU/bTyskA7qSsZO6sp/UbCWd07R01tVzmayG0TnpQNQlDphYth9Q2o5WoIkZeE2nEzbPCMeWcUgdS9yL4fxGjOd9MRFDMZ0PjMQCN2rgxMznPXQcE+Z+a20uIYwSltHwUYF0+XIG8ShexZOk6+NPsBLEjARfS/PBsu/Ih8BdmypQFzBq+OqW6U4+H2FU73VlPeJMhoJRjVNGWqDW/GuJpmRg1TiASC15xU6X90xcZIyyLVqn9JQu0lzjO7KLc0f2QSYwETMxFi8rv/KeiPHvRtLZ7D+dlNvgy03tmLkVI1WqP4uZKplAkmyXUD4pln4S3SGvMIgg5GTB+odBNpbrLA4dwmVUkjix+Y/WB+2ZQ7/EAgAA", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "RefBooks.ref_cmn_Mat", "RefBooks.ref_cmn_Mat", null)]
    [MetadataItemAttribute(typeof(ref_cmn_Mat), "b183f792-a4e8-4b08-907b-267725d86457", "")]
    [global::LinqToDB.Mapping.Table("ref_cmn_Mat", IsColumnAttributeRequired=true)]
    public class ref_cmn_Mat
    {
        public ref_cmn_Mat()
        {
        }

        /// <summary>
        /// Ref stays the only primary key column, so adding OkeiRef leaves row identity unchanged.
        /// </summary>
        [global::LinqToDB.Mapping.Column("Ref", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
        [ColumnDeclaration(Name="Ref", DataType=global::LinqToDB.DataType.Guid)]
        public Guid Ref;

        [global::LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="FamilyRef", DataType=global::LinqToDB.DataType.Guid)]
        public Guid FamilyRef;

        [global::LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Presentation", DataType=global::LinqToDB.DataType.NVarChar, Length=255, Null=true)]
        public string Presentation;

        [global::LinqToDB.Mapping.Column("Hidden", CanBeNull=false, DataType=global::LinqToDB.DataType.Boolean)]
        [ColumnDeclaration(Name="Hidden", DataType=global::LinqToDB.DataType.Boolean)]
        public bool Hidden;

        [global::LinqToDB.Mapping.Column("Ver", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="Ver", DataType=global::LinqToDB.DataType.Guid)]
        public Guid Ver;

        [global::LinqToDB.Mapping.Column("Killed", CanBeNull=false, DataType=global::LinqToDB.DataType.Boolean)]
        [ColumnDeclaration(Name="Killed", DataType=global::LinqToDB.DataType.Boolean)]
        public bool Killed;

        [global::LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="LabelThumbprint", DataType=global::LinqToDB.DataType.Guid)]
        public Guid LabelThumbprint;

        [global::LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="LookupText", DataType=global::LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
        public string LookupText;

        [global::LinqToDB.Mapping.Column("Code", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Code", DataType=global::LinqToDB.DataType.NVarChar, Length=10, Null=true)]
        public string Code;

        [global::LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Name", DataType=global::LinqToDB.DataType.NVarChar, Length=255, Null=true)]
        public string Name;

        /// <summary>
        /// OkeiRef is declared with CanBeNull false. Unlike the string columns, this C# field can
        /// never hold null; an object that never sets it carries the default Guid.
        /// </summary>
        [global::LinqToDB.Mapping.Column("OkeiRef", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="OkeiRef", DataType=global::LinqToDB.DataType.Guid)]
        public Guid OkeiRef;

        /// <summary>
        /// DbTool exposes only the inherited RefObjectTool&lt;ref_cmn_Mat&gt; operations, including
        /// the AddField call the Transition makes.
        /// </summary>
        public class DbTool : RefObjectTool<ref_cmn_Mat>
        {
        }
    }
}
