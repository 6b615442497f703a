/*
 * Describes the Document table at upgrade step 0185, together with two child tables for its state
 * model: states and transitions. The outer class maps the document row. The nested StateModelState
 * and StateModelTransition classes each map their own table, keyed by OwnerRef plus N.
 * Document.DbTool is a RefObjectTool that also holds a TablePartTool for each child table, so code
 * working on this schema reaches both child tables through one object.
 */
using System;
using Ragtime;
using Ragtime.Data.DbUpgrade;
using Ragtime.BusinessAnalisys;
using Ragtime.Metadata;
using Ragtime.Data;

namespace Main_0185_BA.Ragtime.BusinessAnalisys
{
    // The encoded metadata and the MetadataItem id link this class to its metadata entry; both
    // child classes follow the same scheme, with their own ids and a TableParts path.
    [Metadata(@"H4sIAAAAAAAACs1X3U4bRxR+ldVe1zbBBhFp7chgW7EUEgSmt2jYnSXbrD3W7BjiXhWjthcQIaWVWlVqo/aivapE3LghYPArzD5JX6FnZsfr/TP5gUq9MfbMnHO+c77vnBn+uZwYD563XW0fU88hnbJ+L7+ga7hjEsvp7JX1HrNzK/qDirGJ7Se7X2CTaU2rrK+tFRsr92srudJCvZ4rVUvF3OpifTm3vFZcWry/XCyWqsu69hi1sddFJi7rm2iPOW2cX+15Tgd7XrWDXMfre8Ghsl4jZq+NO0yvGNuOtoa6TKLh3/NrfuEf8TEf8St/oE+3NtweRW76gH+sa01TmNrI02yUsx0X55zOPnFMrGuFirHFCEV7WMVVuHaSuHZCQMJm28N1yxFxvQqjPWwUoivGQwdTRM2n/UqT4Tb4sBrEtaCiRmG2ZbQoMp89dDyI31deYksiSpUxZD4VcSOBootG4Lki0H9Ww55JHVkPo6A2jIaDXUtlJz51rdXvwnePUWBU17ad/Ky8P/Mz/pYP4fOKn/ORrqnq5LecL8FmcWlJ1zZ7LvbyTbve7rJ+Wa9TSuhstUXIIyKUotZr2EY9l5V1AV8WLwpIQJkCmlY4WIvB+g3ATN7nK5L9jTn+wif83D+cl2MbPU+5XscMWYihphV4FpIPMMQ8J7Sn8aHGJ/5XsPoXfJ7BOuxI5y206+INRJkKsMUQw+vEwq78BuXENqbQduJcZqxf+bV/6A/g83Sax2w/7IbEKf9U/2jB7yhEiZJsUOzBLgrKDaE3MbKedFxQhI1cD8/TSSFLkbHMfuRjwJlgMEOHSSlh2nYAfEo6I6j9GCp0BQxc+ifw91pUK/C/S4grXRVCSm5iBxq048k2/wCKXsnQI/9rCPgmk57YCRhVH09OFND/naEGJW0oWrIdQZ6iad7wM1nTFslqhw9B2iJp7z/diee65W1hlu5AmJXgHAgcQJedavxP/jt/JY9FhpFAAYcu+Bkc8V/wS5gOF2Ah5sKVUKWwnAgFBIPJP9FgOqV8i0FyDvaim/lYWES0MxN0Nh1LC1k51SjpppJ6LUYVhDyW18B/kdqcCHedYNNbhds0NfyD6AMY0Mf8XSLKjVNhJh31fXrvUGSDNj5Hbg9+AQ65kDkR/pDBxAAawkC6kLsNQg8QhQtlHT3DokX7wQ0RNvb0Dppti0YK4wpVb1AinmKJaN/B2Be1HGY7fESQleFLLGMr4eoHIAruMGimt8DjwD9RT6dZFUIIqg73ksNQikLKI522MgZTByI/xgfqLVV1XXKAw8t2Xlni5kFGIR6RU9VkvdTNECAaSkpAwe913+zszw0Q7t0qgmIhw7/aSb7VNP/bpKIStEzZVKwszuX1b/FmSTMT2H8qMTHrIK0poNvTEni6G1aiJZuiUiUrph55I/5OPqqGUDaYXjfXJeo5xKNcl1KMjoLRL/p2qCZjGEe9Jf1v4MehfL+OP4EShSHGSYjrdqSIcdsiMRHHPGeJ+GWgX/9IDBXxYJYP5deiAv5RMIKjc7cQ/ttZ+Rel4OtFqw4AAA==", false)]
    [MetadataLocation(@"Ragtime.BusinessAnalisys", @"Ragtime.BusinessAnalisys.Document", @"Ragtime.BusinessAnalisys.Document")]
    [MetadataItem(typeof(Document), @"cc3f89d8-40ee-4a43-b2e6-6c35296334a6", @"")]
    [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document", IsColumnAttributeRequired=true)]
    public class Document
    {
		// The child-table tools are public fields set by initializers, so they exist as soon as a
		// Document.DbTool is constructed.
		public class DbTool : RefObjectTool<Document> 
		{
			/// <summary>
			/// Tool for the Ragtime_BusinessAnalisys_Document_State table, typed to StateModelState
			/// rows.
			/// </summary>
			public StateModelState.DbTool StateModelState = new StateModelState.DbTool();

			/// <summary>
			/// Tool for the Ragtime_BusinessAnalisys_Document_Transition table; that table name
			/// ends in Transition, not StateModelTransition.
			/// </summary>
			public StateModelTransition.DbTool StateModelTransition = new StateModelTransition.DbTool();

		}

        // Metadata here points at the Document type with the path TableParts[StateModelState]
        // instead of an encoded payload, marking this as a child of Document stored in its own
        // table.
        [Metadata(typeof(Document), @"TableParts[StateModelState]", false)]
        [MetadataLocation(@"Ragtime.BusinessAnalisys", @"Ragtime.BusinessAnalisys.Document", @"Ragtime.BusinessAnalisys.Document")]
		[MetadataItem(typeof(Document), @"5e3e26fc-da32-b040-e5d4-50e892597917", @"TableParts[StateModelState]")]
        [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_State", IsColumnAttributeRequired=true)]
		public class StateModelState
		{
            /// <summary>
            /// Ref is mapped but is not part of the key here; rows are identified by OwnerRef and N
            /// together.
            /// </summary>
            [ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("Ref", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid Ref;
            [ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid FamilyRef;
            [ColumnDeclaration(Name="Presentation", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
            [LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string Presentation;
            /// <summary>
            /// OwnerRef is key column 0 and N is key column 1. One OwnerRef can therefore have many
            /// rows, each with its own N. For example, owner A with N 1 and owner A with N 2 are
            /// two rows, but a second A with N 1 would clash.
            /// </summary>
            [ColumnDeclaration(Name="OwnerRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("OwnerRef", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=LinqToDB.DataType.Guid)]
            public System.Guid OwnerRef;
            [ColumnDeclaration(Name="N", DataType=LinqToDB.DataType.Int32)]
            [LinqToDB.Mapping.Column("N", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=1, DataType=LinqToDB.DataType.Int32)]
            public int N;
            [ColumnDeclaration(Name="LookupText", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=1000)]
            [LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string LookupText;
            [ColumnDeclaration(Name="Name", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
            [LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string Name;
            [ColumnDeclaration(Name="Terminal", DataType=LinqToDB.DataType.Boolean)]
            [LinqToDB.Mapping.Column("Terminal", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
            public bool Terminal;
			/// <summary>
			/// Empty subclass that fixes TablePartTool to state rows; Document.DbTool creates one
			/// as its StateModelState field.
			/// </summary>
			public class DbTool : TablePartTool<StateModelState> 
			{
			}
		}

        // Same child-table setup as StateModelState, with its own id and the path
        // TableParts[StateModelTransition].
        [Metadata(typeof(Document), @"TableParts[StateModelTransition]", false)]
        [MetadataLocation(@"Ragtime.BusinessAnalisys", @"Ragtime.BusinessAnalisys.Document", @"Ragtime.BusinessAnalisys.Document")]
		[MetadataItem(typeof(Document), @"28085eb3-76a3-8c0e-a6a0-4966dfe6a545", @"TableParts[StateModelTransition]")]
        [LinqToDB.Mapping.Table("Ragtime_BusinessAnalisys_Document_Transition", IsColumnAttributeRequired=true)]
		public class StateModelTransition
		{
            /// <summary>
            /// Ref, FamilyRef and Presentation repeat the state table's columns with the same names
            /// and types.
            /// </summary>
            [ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("Ref", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid Ref;
            [ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid FamilyRef;
            [ColumnDeclaration(Name="Presentation", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
            [LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string Presentation;
            /// <summary>
            /// Same composite key as the state table: OwnerRef first, then N.
            /// </summary>
            [ColumnDeclaration(Name="OwnerRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("OwnerRef", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=LinqToDB.DataType.Guid)]
            public System.Guid OwnerRef;
            [ColumnDeclaration(Name="N", DataType=LinqToDB.DataType.Int32)]
            [LinqToDB.Mapping.Column("N", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=1, DataType=LinqToDB.DataType.Int32)]
            public int N;
            [ColumnDeclaration(Name="LookupText", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=1000)]
            [LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string LookupText;
            [ColumnDeclaration(Name="Name", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
            [LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string Name;
            /// <summary>
            /// FromRef and ToRef are non-null, so each transition row holds both ends; no mapping
            /// attribute links them to rows of the state table.
            /// </summary>
            [ColumnDeclaration(Name="FromRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("FromRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid FromRef;
            [ColumnDeclaration(Name="ToRef", DataType=LinqToDB.DataType.Guid)]
            [LinqToDB.Mapping.Column("ToRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
            public System.Guid ToRef;
            /// <summary>
            /// EdsSet and EdsDrop are nullable text with a declared limit of 50 characters, a fifth
            /// of the 255 allowed for Name.
            /// </summary>
            [ColumnDeclaration(Name="EdsSet", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=50)]
            [LinqToDB.Mapping.Column("EdsSet", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string EdsSet;
            [ColumnDeclaration(Name="EdsDrop", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=50)]
            [LinqToDB.Mapping.Column("EdsDrop", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
            public string EdsDrop;
            [ColumnDeclaration(Name="IsBack", DataType=LinqToDB.DataType.Boolean)]
            [LinqToDB.Mapping.Column("IsBack", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
            public bool IsBack;
			/// <summary>
			/// Empty subclass that fixes TablePartTool to transition rows; Document.DbTool holds
			/// one as its StateModelTransition field.
			/// </summary>
			public class DbTool : TablePartTool<StateModelTransition> 
			{
			}
		}

        // Ref alone is the primary key of the document table, unlike the child tables, whose keys
        // are OwnerRef plus N.
        [ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("Ref", CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0, DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ref;
        [ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid FamilyRef;
        [ColumnDeclaration(Name="Presentation", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
		[LinqToDB.Mapping.Column("Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string Presentation;
        [ColumnDeclaration(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool Hidden;
        [ColumnDeclaration(Name="Ver", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid Ver;
        [ColumnDeclaration(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool Killed;
        // ParentRef, IsFolder and CanHaveChildren are all non-null, so every row, folder or not,
        // stores a ParentRef Guid and both flags.
        [ColumnDeclaration(Name="ParentRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("ParentRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid ParentRef;
        [ColumnDeclaration(Name="IsFolder", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("IsFolder", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool IsFolder;
        [ColumnDeclaration(Name="CanHaveChildren", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("CanHaveChildren", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool CanHaveChildren;
        [ColumnDeclaration(Name="LabelThumbprint", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("LabelThumbprint", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid LabelThumbprint;
        // Edition is the only column with an ExplicitDefault, here "1". The default sits only in
        // the ColumnDeclaration, so the LinqToDB mapping writes whatever the field holds. A newly
        // constructed Document holds 0 there until the field is assigned.
        [ColumnDeclaration(Name="Edition", ExplicitDefault="1", DataType=LinqToDB.DataType.Int32)]
		[LinqToDB.Mapping.Column("Edition", CanBeNull=false, DataType=LinqToDB.DataType.Int32)]
		public int Edition;
        // DateTimeOffset keeps each stored time's offset from UTC, and CreateDate and ModifyDate
        // use the same type.
        [ColumnDeclaration(Name="CreateEditionDate", DataType=LinqToDB.DataType.DateTimeOffset)]
		[LinqToDB.Mapping.Column("CreateEditionDate", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset CreateEditionDate;
        [ColumnDeclaration(Name="CreateEditionUserRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("CreateEditionUserRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid CreateEditionUserRef;
        // DraftRef and HasDraft are separate non-null columns; the mapping does not link them, so
        // each is written as its own value.
        [ColumnDeclaration(Name="DraftRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("DraftRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid DraftRef;
        [ColumnDeclaration(Name="HasDraft", DataType=LinqToDB.DataType.Boolean)]
		[LinqToDB.Mapping.Column("HasDraft", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
		public bool HasDraft;
        // The field is named _State but maps to the column State. DocumentState is stored as
        // Int16, so its values must fit -32768 to 32767.
        [ColumnDeclaration(Name="State", DataType=LinqToDB.DataType.Int16)]
		[LinqToDB.Mapping.Column("State", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
		public DocumentState _State;
        // The creator and modifier references and their two times are all non-null, so every row
        // stores each of the four.
        [ColumnDeclaration(Name="CreateUserRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("CreateUserRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid CreateUserRef;
        [ColumnDeclaration(Name="CreateDate", DataType=LinqToDB.DataType.DateTimeOffset)]
		[LinqToDB.Mapping.Column("CreateDate", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset CreateDate;
        [ColumnDeclaration(Name="ModifyUserRef", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("ModifyUserRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid ModifyUserRef;
        [ColumnDeclaration(Name="ModifyDate", DataType=LinqToDB.DataType.DateTimeOffset)]
		[LinqToDB.Mapping.Column("ModifyDate", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
		public System.DateTimeOffset ModifyDate;
        // LookupText and Name allow null and have declared limits of 1000 and 255 characters.
        [ColumnDeclaration(Name="LookupText", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=1000)]
		[LinqToDB.Mapping.Column("LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string LookupText;
        [ColumnDeclaration(Name="Name", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=255)]
		[LinqToDB.Mapping.Column("Name", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string Name;
        // DocumentType is stored as Int16 in the same way as State.
        [ColumnDeclaration(Name="Type", DataType=LinqToDB.DataType.Int16)]
		[LinqToDB.Mapping.Column("Type", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
		public DocumentType Type;
        // Length 2147483647 is Int32.MaxValue, the widest text declaration in this file.
        [ColumnDeclaration(Name="Description", Null=true, DataType=LinqToDB.DataType.NVarChar, Length=2147483647)]
		[LinqToDB.Mapping.Column("Description", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
		public string Description;
        // MetadataId is a required Guid column stored on every document row.
        [ColumnDeclaration(Name="MetadataId", DataType=LinqToDB.DataType.Guid)]
		[LinqToDB.Mapping.Column("MetadataId", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
		public System.Guid MetadataId;
    }
}
