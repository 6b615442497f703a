/*
 * Adds a Price column to the ref_cmn_Mat reference table and declares the table's full row
 * mapping. Transition.UpdateSchema passes the name "Price" to AddField on a DbTool, which is
 * RefObjectTool closed over ref_cmn_Mat. That string matches the Column name of the Price field at
 * the end of the class, a not-null Money column. The using static import makes DbTool in the
 * transition mean ref_cmn_Mat.DbTool.
 */
using Ragtime.Data.DbUpgrade;
using static Main_0008_Gallanex.RefBooks.ref_cmn_Mat;

namespace Main_0008_Gallanex {
	[Use("RefBooks.ref_cmn_Mat", "refbook")]
	public class Transition : Ragtime.Data.DbUpgrade.Transition {

		#region DbUpgrade.Transition

		public override void UpdateSchema() {
			// The field is named by a plain string, so renaming the Price column without changing
			// this argument leaves the two out of step.
			refbook.AddField("Price");
		}
		#endregion

		private DbTool refbook = new DbTool();
	}
}

namespace Main_0008_Gallanex.RefBooks {
	using Ragtime.Data;
	using Ragtime.Metadata;
	using System;
	using LinqToDB;
	using LinqToDB.Mapping;

	/// <summary>
	/// Only fields with a Column attribute are mapped, because IsColumnAttributeRequired is set on
	/// the Table attribute below.
	/// </summary>
	[Metadata("H4sIAAAAAAAACqVTy27TQBT9ldHs7SQmqV3JdiVKiiIoiZp0HU3s62qo7YnGY9Swqrqgiy5YsUGwgR+IUCMi9cEvjL+kv9Abu03ACCTEZkY6M/fcc86dubv64e6cJDF5AzLjIvVoy2xSAmkgQp4eeTRXkeHQHd89gKg/eQ2BIr3Qo5OW8ySyty2DtcEx2pOmY2w37Ylhbdm21QmdrXbHpuQVSyCbsgA8iuVPhTjOKtCjEqJxkKTjfaao7z4Tga8/6XlxphfFqV7qub4qLtzGCneHEOSSqxl5njMZ/lI6LiFKGr57yMkum6rSg/6ib/U3pDulj+AgziWLfz4qLsq6PQ5x+CBqV4RAySE3N0wf8folJaPZFM8zJTEUSoZKSHYE5pC/RbSFgR3kMWRmL+omUzXzaFdKITfoSIiXYpXmA15ru1prbT9jAkt9rRf6ptKL+1Iv/i7E6nT+U0n/GDhOqibmg740sft3fW0iEyDJZgj9F93en5rWyAeSB3WfX4tznPgZupsX70nxrjQ8f7QZQsATFm98VvC+SGFWEu0JmTDl0YifQDgQPFUlPJBYWD1nC7mEYnGGl3DF/uvMcAd8TkrmiP6mFTJIFVvJ/IfQ1/GOZJ4GTFXEjfXf8e8Bdr3f5XADAAA=", false)]
	[MetadataLocation("MyFirstApplication.Main", "RefBooks.ref_cmn_Mat", "RefBooks.ref_cmn_Mat", null)]
	[MetadataItem(typeof(ref_cmn_Mat), "b183f792-a4e8-4b08-907b-267725d86457", "")]
	[Table("ref_cmn_Mat", IsColumnAttributeRequired = true)]
	public class ref_cmn_Mat {
		/// <summary>
		/// Ref alone is the primary key.
		/// </summary>
		[Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
		public Guid Ref;                   // Ref
		[Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
		public Guid FamilyRef;             // FamilyRef
		[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation;        // Presentation
		[Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
		public bool Hidden;                // Hidden
		/// <summary>
		/// Ver is a required Guid, not a number, so it cannot be compared by size.
		/// </summary>
		[Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
		public Guid Ver;                   // Ver
		[Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
		public bool Killed;                // Killed
		[Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
		public Guid LabelThumbprint;       // LabelThumbprint
		/// <summary>
		/// LookupText allows 1000 characters, far more than Presentation and Name at 255 or Code at
		/// 10; all four are nullable.
		/// </summary>
		[Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText;          // LookupText
		[Column("Code", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Code", DataType = DataType.NVarChar, Length = 10, Null = true)]
		public string Code;                // Code
		[Column("Name", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Name;                // Name
		[Column("OkeiRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "OkeiRef", DataType = DataType.Guid)]
		public Guid OkeiRef;               // OkeiRef
		/// <summary>
		/// Both the Column and the ColumnDeclaration mark Price as not null, so rows that existed
		/// before the column was added still need a value in it.
		/// </summary>
		[Column("Price", CanBeNull = false, DataType = DataType.Money)]
		[ColumnDeclaration(Name = "Price", DataType = DataType.Money)]
		public decimal Price;              // Price

		/// <summary>
		/// Empty subclass that closes RefObjectTool over this row type; the transition creates an
		/// instance of it.
		/// </summary>
		public class DbTool : RefObjectTool<ref_cmn_Mat> { }
	}
}
