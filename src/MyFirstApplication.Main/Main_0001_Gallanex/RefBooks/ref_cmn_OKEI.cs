/*
 * Maps the ref_cmn_OKEI table to a plain class whose public fields are its columns. It nests a
 * DbTool, derived from RefObjectTool<ref_cmn_OKEI>, which the Main_0001_Gallanex Transition holds
 * in a field and calls during its schema step. Each field carries two attributes. LinqToDB's
 * Column attribute is used for reading and writing rows, and ColumnDeclaration states the declared
 * shape, including lengths and nullability. When a column changes, both attributes need editing.
 */
using Ragtime.Metadata;
using System;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using System.Runtime.CompilerServices;

namespace Main_0001_Gallanex.RefBooks
{
    /// <summary>
    /// The metadata string is passed through unread. The Table attribute sets
    /// IsColumnAttributeRequired, so LinqToDB maps only fields that carry a Column attribute, and a
    /// new field added without one is ignored.
    /// </summary>
    [MetadataAttribute("H4sIAAAAAAAACqWTzW7TQBSFX2U0K1jYcepAG8l2JdoURSBaNek6Go/HlWHsicZjRFiBkMqilVghoUrAKwBq1Epp01e4fpK+AtdO2tJQVfws/Hdm7j3nfrYvJufe6qtUkpdC54nKfNq0HUpExlWUZLs+LUxsrdDVwNsW8Wb4XHBDupFP3XBlud166Fqx43Kr1W45FltaalssikMnirkbtpcpecZSkQ8ZFz7F8kdKvchnok+1iAc8zQabTzpdGnjrigfwEY7gBM7gpNwr9wneHsMpjMs3MK7FD+QefIFD3PbpvteoKrye4IVOzIg8LpiObnYd1BoljcDbScgaG5p6vssW9FLakoVm8tcFrNhIhIzmUddUJCjZSezrHocwhSNK+qMhrudGIypKekZptivsXvIa1SZi3C6kyO1u3EmHZuTTjtZKX6t9pZ6qivFcX7Ctzgu2n+EbUjmteUzhBz4hFxjfHcT93yAbhZS3hPmKESZ1kDHByz8kaz5w/oJGZctkb5SGSv7OpdyzSfmufAsTm2CC73gcw5n952gW/dFgXeRcJzdMcKhpPeykPJjPPnOtp57DuLLHivezj7dCsTDRlha5yEw9190xb8XU10XGmcG3gn0bV39n8BP4hSma0gMAAA==", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "RefBooks.ref_cmn_OKEI", "RefBooks.ref_cmn_OKEI", null)]
    [MetadataItemAttribute(typeof(ref_cmn_OKEI), "3b879463-f03c-4940-a229-adfb0dfc3b97", "")]
    [global::LinqToDB.Mapping.Table("ref_cmn_OKEI", IsColumnAttributeRequired=true)]
    public class ref_cmn_OKEI
    {
        public ref_cmn_OKEI()
        {
        }

        /// <summary>
        /// Ref is the only primary key column (PrimaryKeyOrder 0), so a row's identity rests on
        /// this one Guid, and two rows with the same Ref conflict.
        /// </summary>
        [global::LinqToDB.Mapping.Column("Ref", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
        [ColumnDeclaration(Name="Ref", DataType=global::LinqToDB.DataType.Guid)]
        public Guid Ref;

        [global::LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="FamilyRef", DataType=global::LinqToDB.DataType.Guid)]
        public Guid FamilyRef;

        /// <summary>
        /// Presentation is nullable text declared at 50 characters. The length appears only on
        /// ColumnDeclaration, never on the Column attribute.
        /// </summary>
        [global::LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Presentation", DataType=global::LinqToDB.DataType.NVarChar, Length=50, Null=true)]
        public string Presentation;

        /// <summary>
        /// Hidden and Killed are non-null booleans, so a row object built with the empty
        /// constructor holds false for both until they are set.
        /// </summary>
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

        /// <summary>
        /// LookupText is the widest text column at 1000 characters, against 150 for FullName, 50
        /// for Presentation, 30 for Name and NationalSymbol, and 10 for Code.
        /// </summary>
        [global::LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="LookupText", DataType=global::LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
        public string LookupText;

        [global::LinqToDB.Mapping.Column("Code", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Code", DataType=global::LinqToDB.DataType.NVarChar, Length=10, Null=true)]
        public string Code;

        [global::LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Name", DataType=global::LinqToDB.DataType.NVarChar, Length=30, Null=true)]
        public string Name;

        [global::LinqToDB.Mapping.Column("FullName", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="FullName", DataType=global::LinqToDB.DataType.NVarChar, Length=150, Null=true)]
        public string FullName;

        [global::LinqToDB.Mapping.Column("NationalSymbol", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="NationalSymbol", DataType=global::LinqToDB.DataType.NVarChar, Length=30, Null=true)]
        public string NationalSymbol;

        /// <summary>
        /// DbTool declares no members of its own, so every table operation comes from
        /// RefObjectTool&lt;ref_cmn_OKEI&gt;. The Transition keeps one instance in its refbook
        /// field.
        /// </summary>
        public class DbTool : RefObjectTool<ref_cmn_OKEI>
        {
        }
    }
}
