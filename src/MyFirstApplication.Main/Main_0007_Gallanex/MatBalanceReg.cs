/*
 * Declares the row mapping of an accumulation-style register over materials, its totals table, and
 * the upgrade step that creates them. Transition.UpdateSchema calls Create on a DbTool that is
 * AccRegTool closed over MatBalanceReg and TotalsRecord, so both mapped classes reach the tool
 * through its type arguments. Each MatBalanceReg row holds a material reference, a quantity and a
 * sum together with owner, transition, period and document columns. TotalsRecord keeps one row per
 * material and period, with Summa, Quantity and their Receipt and Expence columns. LinqToDB maps
 * only fields marked with Column, since both tables set IsColumnAttributeRequired.
 */
using Ragtime;

using System;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using Ragtime.Metadata;
using LinqToDB;
using LinqToDB.Mapping;
using static Main_0007_Gallanex.Regs.MatBalanceReg;

namespace Main_0007_Gallanex {
	/// <summary>
	/// The using static import above makes DbTool here mean MatBalanceReg.DbTool, and global::
	/// makes the base class name resolve from the root namespace rather than from the enclosing
	/// one.
	/// </summary>
	[Use("Regs.MatBalanceReg", "reg")]
	public class Transition : global::Ragtime.Data.DbUpgrade.Transition {

		public override void UpdateSchema() {
			reg.Create();
		}

		/// <summary>
		/// The field initializer builds the tool when the transition is constructed, so
		/// UpdateSchema can use it without any set-up call.
		/// </summary>
		private DbTool reg = new DbTool();
	}
}

namespace Main_0007_Gallanex.Regs {

	[Table("MatBalanceReg", IsColumnAttributeRequired = true)]
	[Metadata("H4sIAAAAAAAACoVTy27TQBT9ldGsQGqcBw0EyU7VNinKIhCSdF3djK+jUe2ZaGyjZFfKggVrNiwqISHWpVBRqVX4hcmX8AtcO0lTJUBkWSPdx7nn3Mfv21/u3jgK2Rs0sdTK42WnxBkqoX2phh5Pk6BQ43t1d1+ILg4ZxarY410YJjJCp40J+JDAztJwqA1y1vI9/sz3sVYJBoUS1EqF3eclURiUQRTK5WBXPPGr4ulAcNafjNDjBxCCEriv/H5qlCYynL2ECOMRCHJT4Xhu8HgbkkU0WXndbWhRtxf2m53Ozug/n31gs3M7tVf2MjPYK7eYhbg9FKmRyYQ1ZAyDEIlhYlLiWqy7x5IdwijJ9f8Xiz2i99p+tzezt+Q+e5ynH0kM/QW9Dhqpfc66aYix88KASkPI6nq8AZONcFLTxYCzY+msGHy1X+wFQWDQ15n44EDr09gxGJyISJ1QzhK/FTSjUYbdNEZTzxoYQBomD6Q9LPbqFOVmtY/2h2Nv7E9753DWHI8MxvNNoDrOfcoa1OsUVEKq1rA+UZNuqTnv7XXWIGrcdDliH4WMIOSsl2gDQ3T+Ye6AgYjWsLZmqni8mlc70iYCkhjIMfodLVWSmzuGkObEq9sa0UujCNaof569s3f0XW4h3NYK57K3E6mskrN3tXOb9Bp0PCrLilnOlG5suRvkbSPEKQ3m3pcr2FlNgWJaysfxQmCLbvgvMMX5Edf/AMCeYfD2AwAA", false)]
	[MetadataLocation("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", null)]
	[MetadataItem(typeof(MatBalanceReg), "7dde82fb-0a80-490c-b1ac-11f4c3d5c6bc", "")]
	public class MatBalanceReg {
		/// <summary>
		/// Single-column primary key; no other field of this class sets IsPrimaryKey.
		/// </summary>
		[Column("Id", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "Id", DataType = DataType.Guid)]
		public Guid Id;                    // Id
		/// <summary>
		/// Stored as a two-byte integer column and mapped to the ItemType type from Ragtime.AccReg.
		/// </summary>
		[Column("ItemType", CanBeNull = false, DataType = DataType.Int16)]
		[ColumnDeclaration(Name = "ItemType", DataType = DataType.Int16)]
		public Ragtime.AccReg.ItemType ItemType;// ItemType
		[Column("OwnerRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)]
		public Guid OwnerRef;              // OwnerRef
		[Column("OwnerTypeId", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "OwnerTypeId", DataType = DataType.Guid)]
		public Guid OwnerTypeId;           // OwnerTypeId
		/// <summary>
		/// Nullable and capped at 50 characters by its ColumnDeclaration; the Column attribute
		/// carries no length, so only the declaration sets it.
		/// </summary>
		[Column("OwnerTypeCaption", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "OwnerTypeCaption", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string OwnerTypeCaption;    // OwnerTypeCaption
		[Column("OwnerEdition", CanBeNull = false, DataType = DataType.Int32)]
		[ColumnDeclaration(Name = "OwnerEdition", DataType = DataType.Int32)]
		public int OwnerEdition;           // OwnerEdition
		[Column("TransitionRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "TransitionRef", DataType = DataType.Guid)]
		public Guid TransitionRef;         // TransitionRef
		/// <summary>
		/// Period and DocDate use DateTime2, which holds no offset, while CreateDate below uses
		/// DateTimeOffset and keeps one.
		/// </summary>
		[Column("Period", CanBeNull = false, DataType = DataType.DateTime2)]
		[ColumnDeclaration(Name = "Period", DataType = DataType.DateTime2)]
		public DateTime Period;            // Period
		/// <summary>
		/// Nullable, at most 30 characters.
		/// </summary>
		[Column("DocNo", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "DocNo", DataType = DataType.NVarChar, Length = 30, Null = true)]
		public string DocNo;               // DocNo
		[Column("DocDate", CanBeNull = false, DataType = DataType.DateTime2)]
		[ColumnDeclaration(Name = "DocDate", DataType = DataType.DateTime2)]
		public DateTime DocDate;           // DocDate
		[Column("CreateDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
		[ColumnDeclaration(Name = "CreateDate", DataType = DataType.DateTimeOffset)]
		public DateTimeOffset CreateDate;  // CreateDate
		[Column("CreateUserRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "CreateUserRef", DataType = DataType.Guid)]
		public Guid CreateUserRef;         // CreateUserRef
		[Column("Comment", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "Comment", DataType = DataType.NVarChar, Length = 100, Null = true)]
		public string Comment;             // Comment
		[Column("OwnerStatusName", CanBeNull = true, DataType = DataType.NVarChar)]
		[ColumnDeclaration(Name = "OwnerStatusName", DataType = DataType.NVarChar, Length = 100, Null = true)]
		public string OwnerStatusName;     // OwnerStatusName
		[Column("MatRef", CanBeNull = false, DataType = DataType.Guid)]
		[ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)]
		public Guid MatRef;                // MatRef
		/// <summary>
		/// Precision 18 and scale 5 allow up to 13 digits before the point and 5 after, so a value
		/// such as 12.345678 cannot be stored with all six of its fractional digits.
		/// </summary>
		[Column("Quantity", CanBeNull = false, DataType = DataType.Decimal)]
		[ColumnDeclaration(Name = "Quantity", DataType = DataType.Decimal, Precision = 18, Scale = 5)]
		public decimal Quantity;           // Quantity
		/// <summary>
		/// Summa uses the Money data type rather than Decimal(18,5), so sums and quantities are
		/// stored in different column types.
		/// </summary>
		[Column("Summa", CanBeNull = false, DataType = DataType.Money)]
		[ColumnDeclaration(Name = "Summa", DataType = DataType.Money)]
		public decimal Summa;              // Summa

		/// <summary>
		/// Empty subclass that closes the generic AccRegTool over the row and totals types; the
		/// transition creates an instance of this type.
		/// </summary>
		public class DbTool : AccRegTool<MatBalanceReg, TotalsRecord> { }

		/// <summary>
		/// Totals table for the register, nested here and tied to the parent by the
		/// typeof(MatBalanceReg) argument of its Metadata attribute.
		/// </summary>
		[Table("MatBalanceReg_Totals", IsColumnAttributeRequired = true)]
		[Metadata(typeof(MatBalanceReg), nameof(TotalsRecord), false)]
		[MetadataLocation("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", null)]
		[MetadataItem(typeof(MatBalanceReg), "14d582d2-79e6-b440-3932-778f875e93b9", nameof(TotalsRecord))]
		public class TotalsRecord {
			/// <summary>
			/// The composite key puts MatRef first (order 0) and Period second (order 1) even
			/// though Period is declared first; PrimaryKeyOrder, not field order, sets the key
			/// column order.
			/// </summary>
			[Column("Period", CanBeNull = false, DataType = DataType.DateTime2, IsPrimaryKey = true, PrimaryKeyOrder = 1)]
			[ColumnDeclaration(Name = "Period", DataType = DataType.DateTime2)]
			public DateTime Period;            // Period
			[Column("MatRef", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
			[ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)]
			public Guid MatRef;                // MatRef
			[Column("Summa", CanBeNull = false, DataType = DataType.Money)]
			[ColumnDeclaration(Name = "Summa", DataType = DataType.Money)]
			public decimal Summa;              // Summa
			[Column("Quantity", CanBeNull = false, DataType = DataType.Decimal)]
			[ColumnDeclaration(Name = "Quantity", DataType = DataType.Decimal, Precision = 18, Scale = 5)]
			public decimal Quantity;           // Quantity
			/// <summary>
			/// The Receipt and Expence columns reuse the type of their base column: Money for the
			/// sums and Decimal(18,5) for the quantities.
			/// </summary>
			[Column("SummaReceipt", CanBeNull = false, DataType = DataType.Money)]
			[ColumnDeclaration(Name = "SummaReceipt", DataType = DataType.Money)]
			public decimal SummaReceipt;       // SummaReceipt
			[Column("SummaExpence", CanBeNull = false, DataType = DataType.Money)]
			[ColumnDeclaration(Name = "SummaExpence", DataType = DataType.Money)]
			public decimal SummaExpence;       // SummaExpence
			[Column("QuantityReceipt", CanBeNull = false, DataType = DataType.Decimal)]
			[ColumnDeclaration(Name = "QuantityReceipt", DataType = DataType.Decimal, Precision = 18, Scale = 5)]
			public decimal QuantityReceipt;    // QuantityReceipt
			[Column("QuantityExpence", CanBeNull = false, DataType = DataType.Decimal)]
			[ColumnDeclaration(Name = "QuantityExpence", DataType = DataType.Decimal, Precision = 18, Scale = 5)]
			public decimal QuantityExpence;    // QuantityExpence
		}
	}
}
