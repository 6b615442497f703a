/*
 * Maps the ref_cmn_Mat table to a class of public column fields, with a nested DbTool over
 * RefObjectTool<ref_cmn_Mat> that the Transition in this namespace creates and calls. The fields
 * match those of ref_cmn_OKEI from Ref through Name. Presentation and Name are 255 characters
 * here, and FullName and NationalSymbol are absent.
 */
using Ragtime.Metadata;
using System;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using System.Runtime.CompilerServices;

namespace Main_0002_Gallanex.RefBooks
{
    /// <summary>
    /// The metadata string is passed through as is. With IsColumnAttributeRequired set, LinqToDB
    /// maps only fields that carry a Column attribute.
    /// </summary>
    [MetadataAttribute("H4sIAAAAAAAACqVSW0rDQBTdyjD/SdvYNCkkKVirFHyUPr7LJLkp0SQTJhOxfom/7kB0D0UsFGp1C9OVuAUntbZYRBB/Bu65955z7mHe529W4yqO0CWwLKSJjStqGSNIPOqHycjGOQ8UEzccqwvBmXsOHkdt38ZuxdwLjLqmkCqYStUtm0q9bLiKVjMMTffNWlU3MDolMWQp8cDGcn2f0ovsE7Qxg2DoxcnwhHDsWAfUc8SDmCxvxXR5I2ZiIubLO6tU4FYPvJyFfIyOcsL8b6vDFYRRybEGIWqSlK9u2KXCX61OlDMS/TQgGQ5DiPy1vSb1AaNBqG4578WreMaoP05lP+NMxoNRj1NGRqD2wmuJVmR03TyCTG0HrTjlYxu3GKNsi/YpPaZFrmt8R7Z4d2Qfpb+ZeBFTsZAGnmS1kPX0dyOarv/TSYdBBgknhYs/aG1Y+yxPPMLlNZK4tPk8zgdvkGA4cQIAAA==", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "RefBooks.ref_cmn_Mat", "RefBooks.ref_cmn_Mat", null)]
    [MetadataItemAttribute(typeof(ref_cmn_Mat), "b183f792-a4e8-4b08-907b-267725d86457", "")]
    [global::LinqToDB.Mapping.Table("ref_cmn_Mat", IsColumnAttributeRequired=true)]
    public class ref_cmn_Mat
    {
        public ref_cmn_Mat()
        {
        }

        /// <summary>
        /// Ref alone forms the primary key at order 0, so each row is found by this one Guid.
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

        /// <summary>
        /// Hidden and Killed cannot be null, so an object built with the default constructor writes
        /// false for both unless set.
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

        [global::LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="LookupText", DataType=global::LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
        public string LookupText;

        /// <summary>
        /// Code is capped at 10 characters and Name at 255, and both allow null.
        /// </summary>
        [global::LinqToDB.Mapping.Column("Code", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Code", DataType=global::LinqToDB.DataType.NVarChar, Length=10, Null=true)]
        public string Code;

        [global::LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="Name", DataType=global::LinqToDB.DataType.NVarChar, Length=255, Null=true)]
        public string Name;

        /// <summary>
        /// DbTool adds nothing of its own. The Create call in this namespace's Transition comes
        /// from RefObjectTool&lt;ref_cmn_Mat&gt;.
        /// </summary>
        public class DbTool : RefObjectTool<ref_cmn_Mat>
        {
        }
    }
}
