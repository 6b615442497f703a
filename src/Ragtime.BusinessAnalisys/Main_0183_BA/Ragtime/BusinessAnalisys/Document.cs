/*
 * Maps a Document record and its two child tables, StateModelState and StateModelTransition, to
 * database tables through LinqToDB, and declares each column's schema. Every mapped field carries
 * two attributes: Column, which LinqToDB uses to read and write rows, and ColumnDeclaration, which
 * gives nullability, length and any default. With IsColumnAttributeRequired set on each Table,
 * only fields that carry Column are mapped. The child tables are keyed by OwnerRef plus the
 * position N, not by their own Ref. Document.DbTool is the tool for the main table through its
 * RefObjectTool base and holds one tool per child table, so code can reach all three tables from a
 * single instance.
 */
namespace Main_0183_BA.Ragtime.BusinessAnalisys
{
	using System;
	using global::Ragtime.Data;
	using global::Ragtime.Metadata;
	using LinqToDB.Mapping;

	// Type: Ragtime.BusinessAnalisys.Document

	[MetadataAttribute("H4sIAAAAAAAACtVXy27bRhT9FYLrSnIs2XAASoFsSYiAuDFsudtgTA4dNhRHmBm5UVe1jHZjBwHSAg0CJEG7aFcFHDWqHVu2fmH4Jf2F3hmOKImk7AJxF93Q5DzOOffMvVfjvy/H1oPnbd84wJR5JCib9/JLpoEDmzhesF82u9zNrZkPKtY2dh/vfY1tbjSdsrmxUWys3a+t5UpL9XquVC0Vc+vL9dXc6kZxZfn+arFYqq6axpeojVkH2bhsbqN97rVxfr3LvAAzVg2Q77EeixaVzRqxu20ccLNi7XrGBupwpUb8JK7FRXgkRmIorsK+OZna8rsU+ekF4bFpNG251UXMcFHO9Xyc84ID4tnYNAoVa4cTivax5tW6niR1PYkFyT27DNcdT/KyCqddbBVmR6yHHqaI2k97lSbHbcBwGsR3wFGrMJ2yWhTZzx56DPh7GmVuSLJUOUf2U8k7QzQ7aEXIFan+ixpmNvWUH1ZBT1gND/uOjk4+TaPV68A74xRO1DR2vfzU3rfiVJyJATyvxLkYmoZ2J7/jfQt7lldWTGO762OWb7r1dof3ymadUkKnoy1CHhGZKXq8hl3U9XnZlPKVebOCpJSJoInD0dicrF9BzPg2rJnob4zxnRiL8/BwUYxt9DwFvYk5chBHTSdClikfaZhDTuSeIQaGGIffweif8DyFcZhR4C205+MtRLkm2OGI403iYF+9gZ3YxRTKTq7TXPOStihmYBaKwgUZ2xg5jwMfTsRFPsOLzqmQlRFzUbwWo/Bl0sGMPEgeJaZtD6oldXRDiH0ETl+BA5fhCfy9li5E+HuE+AqqEFtykztQIAFTZfZ/tKhBSRtUJ/Mx7Kus+ShOVVAtkpUP/0Zpi6TR39wJct1hO5gnoH+BgzyT4HDE/fAwfGmIP8Rv4r1aNlONUgUsuhCnsCR8IS6hPC5ghyyMK5kWcucYPj5GlRmeGFCeKWxZSeewH+y6FiO5Q2bWMPxe7RzefBwrS1kx1SjppIL6IGsVKI9VH/wvQlvAcNcBNtk6/Jykul/E3ocOdSw+JVhuLMtp6uj3SeOlyIXc+Ar5XfgCHWogs0P+rshkBxhAR7hQsw1Cv0EUOuomeoZlifaiFhmX+qQJT6dlIcW8Mqu3KJF3kQTbj+JaeTnIBnxEkJOBJYexk4D6GQ4KmjgU0xmcYz880XeHqQuxBO3DvQTCe5UUKj3SYevNsNVzFkc/vyoSHtNK6VWbd1MdOCIeKOchUW+FbwYHCwniuVsZZq2ZOKqdWV7o7V/yhzPtTrT/FnPmFkXSJ7yfb02EdPfOTFRpZ4qpC8VQfILm0BcDcAcaRQogptUIpdSFbhg1U1kJA91r+hM4fT0Jf4CPQ3UlGi32QFPNORzTf57Fsk+1SOxnBnZ2gb+K2kl4JCtSXrfUNeuDDDY8ivrXbNMqxP+0VP4BleyhcOkMAAA=", false)]
	[MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", null)]
	[MetadataItemAttribute(typeof(Document), "cc3f89d8-40ee-4a43-b2e6-6c35296334a6", "")]
	[Table("Ragtime_BusinessAnalisys_Document", IsColumnAttributeRequired = true)]
	public class Document
	{
		// Ref is the only primary key of the document table. IsIdentity is false, so the database
		// does not generate it and the value written is whatever the field holds.
		[Column(Name = "Ref",
			IsPrimaryKey = true,
			PrimaryKeyOrder = 0,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "Ref",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid Ref;

		// The document table and both child tables map FamilyRef with the same non-null Guid
		// shape.
		[Column(Name = "FamilyRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid FamilyRef;

		// The 50-character limit appears only in ColumnDeclaration; the Column attribute states no
		// length. The child tables declare Presentation the same way.
		[Column(Name = "Presentation",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = true,
			DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation",
			ExplicitDefault = null,
			Null = true,
			DataType = LinqToDB.DataType.NVarChar,
			Length = 50)]
		public string Presentation;

		// Non-null flag, like Killed below; a C# bool cannot hold null either, so reads and writes
		// never need a null case.
		[Column(Name = "Hidden",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Boolean)]
		public bool Hidden;

		// Non-null Guid. Nothing in this class generates, compares or checks it.
		[Column(Name = "Ver",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "Ver",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid Ver;

		[Column(Name = "Killed",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Boolean)]
		public bool Killed;

		// Declared non-null, so every row stores a Guid here; the column has no null to mark an
		// absent parent.
		[Column(Name = "ParentRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "ParentRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid ParentRef;

		// IsFolder and CanHaveChildren are separate non-null flags, and nothing in this class ties
		// one to the other.
		[Column(Name = "IsFolder",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "IsFolder",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Boolean)]
		public bool IsFolder;

		[Column(Name = "CanHaveChildren",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "CanHaveChildren",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Boolean)]
		public bool CanHaveChildren;

		[Column(Name = "LabelThumbprint",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "LabelThumbprint",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid LabelThumbprint;

		// Edition is the only column in this file with an ExplicitDefault, given as the string
		// "1". That default lives in the schema declaration only; a Document built in code still
		// starts with Edition 0, as any int field does, unless it is set.
		[Column(Name = "Edition",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Int32)]
		[ColumnDeclaration(Name = "Edition",
			ExplicitDefault = "1",
			Null = false,
			DataType = LinqToDB.DataType.Int32)]
		public int Edition;

		// Stored as DateTimeOffset, so the offset is kept along with the instant. CreateDate and
		// ModifyDate use the same type.
		[Column(Name = "CreateEditionDate",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		[ColumnDeclaration(Name = "CreateEditionDate",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset CreateEditionDate;

		[Column(Name = "CreateEditionUserRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "CreateEditionUserRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid CreateEditionUserRef;

		// DraftRef and HasDraft are stored as separate columns, and nothing in this class keeps
		// them in step.
		[Column(Name = "DraftRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "DraftRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid DraftRef;

		[Column(Name = "HasDraft",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "HasDraft",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Boolean)]
		public bool HasDraft;

		// The field name differs from the column name. LinqToDB maps by the Name given in Column,
		// so the column stays State. The DocumentState enum is stored as Int16, so its values must
		// fit in -32768 to 32767.
		[Column(Name = "State",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Int16)]
		[ColumnDeclaration(Name = "State",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Int16)]
		public DocumentState _State;

		[Column(Name = "CreateUserRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "CreateUserRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid CreateUserRef;

		[Column(Name = "CreateDate",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		[ColumnDeclaration(Name = "CreateDate",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset CreateDate;

		[Column(Name = "ModifyUserRef",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "ModifyUserRef",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid ModifyUserRef;

		[Column(Name = "ModifyDate",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		[ColumnDeclaration(Name = "ModifyDate",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset ModifyDate;

		// Nullable text, declared up to 1000 characters. This is the widest bounded text column
		// here, and both child tables declare the same width.
		[Column(Name = "LookupText",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = true,
			DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText",
			ExplicitDefault = null,
			Null = true,
			DataType = LinqToDB.DataType.NVarChar,
			Length = 1000)]
		public string LookupText;

		// Nullable and declared up to 255 characters, the same in both child tables.
		[Column(Name = "Name",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = true,
			DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Name",
			ExplicitDefault = null,
			Null = true,
			DataType = LinqToDB.DataType.NVarChar,
			Length = 255)]
		public string Name;

		// The DocumentType enum is stored as Int16, like _State, and is non-null. Here the field
		// name and the column name match.
		[Column(Name = "Type",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Int16)]
		[ColumnDeclaration(Name = "Type",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Int16)]
		public DocumentType Type;

		// 2147483647 is int.MaxValue. It declares the text with no practical bound, unlike the 50,
		// 255 and 1000 limits on the other text columns.
		[Column(Name = "Description",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = true,
			DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Description",
			ExplicitDefault = null,
			Null = true,
			DataType = LinqToDB.DataType.NVarChar,
			Length = 2147483647)]
		public string Description;

		// Non-null Guid, declared like the other reference columns, with no key role.
		[Column(Name = "MetadataId",
			IsPrimaryKey = false,
			IsIdentity = false,
			CanBeNull = false,
			DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "MetadataId",
			ExplicitDefault = null,
			Null = false,
			DataType = LinqToDB.DataType.Guid)]
		public System.Guid MetadataId;

		// Tool for the document table, which gets its behaviour from RefObjectTool<Document>. Both
		// child-table tools are created by field initializers when a DbTool is constructed, so
		// code can use dbTool.StateModelState or dbTool.StateModelTransition at once, without
		// creating them first.
		public class DbTool : global::Ragtime.Data.DbUpgrade.RefObjectTool<Document>
		{
			public StateModelState.DbTool StateModelState = new StateModelState.DbTool();
			public StateModelTransition.DbTool StateModelTransition = new StateModelTransition.DbTool();
		}

		// Child table of Document, addressed in the metadata path as TableParts[StateModelState].
		// Unlike Document, it has no Ver, Killed, draft or date columns.
		[MetadataAttribute(typeof(Document), "TableParts[StateModelState]", false)]
		[MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", null)]
		[MetadataItemAttribute(typeof(Document), "5e3e26fc-da32-b040-e5d4-50e892597917", "TableParts[StateModelState]")]
		[Table("Ragtime_BusinessAnalisys_Document_StateModelState", IsColumnAttributeRequired = true)]
		public class StateModelState
		{
			/// <summary>
			/// In a child table Ref is not part of the key. The mapping puts no key on it; rows are
			/// identified by OwnerRef and N.
			/// </summary>
			[Column(Name = "Ref",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "Ref",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid Ref;

			[Column(Name = "FamilyRef",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "FamilyRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid FamilyRef;

			[Column(Name = "Presentation",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "Presentation",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 50)]
			public string Presentation;

			/// <summary>
			/// First key column, with PrimaryKeyOrder 0. Together with N it forms a two-part key,
			/// so one owner can have many rows. For example, OwnerRef X with N = 1, 2 and 3 gives
			/// three distinct rows.
			/// </summary>
			[Column(Name = "OwnerRef",
				IsPrimaryKey = true,
				PrimaryKeyOrder = 0,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "OwnerRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid OwnerRef;

			/// <summary>
			/// Second key column, with PrimaryKeyOrder 1, numbering rows within one owner.
			/// Inserting two rows with the same OwnerRef and the same N collides on the key.
			/// </summary>
			[Column(Name = "N",
				IsPrimaryKey = true,
				PrimaryKeyOrder = 1,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Int32)]
			[ColumnDeclaration(Name = "N",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Int32)]
			public int N;

			[Column(Name = "LookupText",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "LookupText",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 1000)]
			public string LookupText;

			[Column(Name = "Name",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "Name",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 255)]
			public string Name;

			/// <summary>
			/// Non-null flag. It is the only column this table adds beyond the shared Ref,
			/// FamilyRef, Presentation, key, LookupText and Name columns.
			/// </summary>
			[Column(Name = "Terminal",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Boolean)]
			[ColumnDeclaration(Name = "Terminal",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Boolean)]
			public bool Terminal;

			/// <summary>
			/// Adds nothing of its own to TablePartTool&lt;StateModelState&gt;; all of its
			/// behaviour comes from that base, bound to this row type.
			/// </summary>
			public class DbTool : global::Ragtime.Data.DbUpgrade.TablePartTool<StateModelState>
			{
			}
		}

		// Second child table, addressed as TableParts[StateModelTransition]. It has the same
		// OwnerRef plus N key and the same shared columns as StateModelState. In place of Terminal
		// it has FromRef, ToRef, EdsSet, EdsDrop and IsBack.
		[MetadataAttribute(typeof(Document), "TableParts[StateModelTransition]", false)]
		[MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Document", "Ragtime.BusinessAnalisys.Document", null)]
		[MetadataItemAttribute(typeof(Document), "28085eb3-76a3-8c0e-a6a0-4966dfe6a545", "TableParts[StateModelTransition]")]
		[Table("Ragtime_BusinessAnalisys_Document_StateModelTransition", IsColumnAttributeRequired = true)]
		public class StateModelTransition
		{
			/// <summary>
			/// As in StateModelState, this Ref is not a key column; the mapping puts no key or
			/// uniqueness on it.
			/// </summary>
			[Column(Name = "Ref",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "Ref",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid Ref;

			[Column(Name = "FamilyRef",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "FamilyRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid FamilyRef;

			[Column(Name = "Presentation",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "Presentation",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 50)]
			public string Presentation;

			/// <summary>
			/// First part of the composite key. All transitions of one owner share this value and
			/// differ by N.
			/// </summary>
			[Column(Name = "OwnerRef",
				IsPrimaryKey = true,
				PrimaryKeyOrder = 0,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "OwnerRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid OwnerRef;

			/// <summary>
			/// Position within one owner. The pair (OwnerRef, N) must be unique, so each new
			/// transition of the same owner needs an N not already in use.
			/// </summary>
			[Column(Name = "N",
				IsPrimaryKey = true,
				PrimaryKeyOrder = 1,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Int32)]
			[ColumnDeclaration(Name = "N",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Int32)]
			public int N;

			[Column(Name = "LookupText",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "LookupText",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 1000)]
			public string LookupText;

			[Column(Name = "Name",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "Name",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 255)]
			public string Name;

			/// <summary>
			/// FromRef and ToRef are both non-null Guids, so every transition row carries a value
			/// for each. The mapping declares no foreign key linking either one to other rows.
			/// </summary>
			[Column(Name = "FromRef",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "FromRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid FromRef;

			[Column(Name = "ToRef",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Guid)]
			[ColumnDeclaration(Name = "ToRef",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Guid)]
			public System.Guid ToRef;

			/// <summary>
			/// EdsSet and EdsDrop are both nullable, and each is declared up to 50 characters.
			/// </summary>
			[Column(Name = "EdsSet",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "EdsSet",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 50)]
			public string EdsSet;

			[Column(Name = "EdsDrop",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = true,
				DataType = LinqToDB.DataType.NVarChar)]
			[ColumnDeclaration(Name = "EdsDrop",
				ExplicitDefault = null,
				Null = true,
				DataType = LinqToDB.DataType.NVarChar,
				Length = 50)]
			public string EdsDrop;

			/// <summary>
			/// Non-null Boolean with no ExplicitDefault. Its name matches the field that
			/// Main_0182_BA.Transition passes to AddField.
			/// </summary>
			[Column(Name = "IsBack",
				IsPrimaryKey = false,
				IsIdentity = false,
				CanBeNull = false,
				DataType = LinqToDB.DataType.Boolean)]
			[ColumnDeclaration(Name = "IsBack",
				ExplicitDefault = null,
				Null = false,
				DataType = LinqToDB.DataType.Boolean)]
			public bool IsBack;

			/// <summary>
			/// Empty, like StateModelState.DbTool; all of its behaviour comes from
			/// TablePartTool&lt;StateModelTransition&gt;.
			/// </summary>
			public class DbTool : global::Ragtime.Data.DbUpgrade.TablePartTool<StateModelTransition>
			{
			}
		}
	}
}
