/*
 * Maps the WayBill document to doc_WayBill and its material lines to doc_WayBill_MatLine. Each
 * field pairs a LinqToDB Column attribute with a Ragtime column declaration that states type,
 * length, nullability and, for Edition, a default. Besides the document fields, the header has an
 * Edition counter with CreateEditionDate and CreateEditionUserRef, a DraftRef with a HasDraft
 * flag, and create and modify user and date columns. With IsColumnAttributeRequired set, only
 * fields marked Column are mapped. The nested DbTool classes give upgrade code one handle for the
 * header that also owns the lines tool.
 */
using System;

using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Data.DbUpgrade.StdTables;
using Ragtime.Metadata;

namespace Main_0006_Gallanex.Docs
{
    // Registers the class as the Docs.WayBill item of MyFirstApplication.Main; the encoded
    // Metadata string is passed as is, and the guid with an empty path marks the document itself
    // rather than a part of it.
    [MetadataLocation(
        "MyFirstApplication.Main", 
        "Docs.WayBill", "Docs.WayBill",
        null), Metadata("H4sIAAAAAAAACs1X3W4bRRR+ldVe0PbC3tipEwdsV/4tkZo0JA5cWpP1OFmy3rFmZ0kMqtSkCC6ChIQAISQE5QJuoyiBkKTJK4xfgRfgFTgzO+v9ddKLFnFje8/MnO873/mZ9T+XN5VH+0Nb+wRT1yJOVS/k53QNOybpW852VffYIFfWH9Uq63jwdOtjbDJtuV/V5+ql5mKzWciVis353MO5uXquMdcu5+rt1kKz3ug0Ww1ws4qG2B0hE1f1FjFd31DVP0LjhmXbeq0C1hr/iR/zC34Jn6f81eSIn2n8FT/W+A2/5heTF/ANnxo/B8vkOdhOYecfYJkcwsMJPwbjccUQriob2PSoxcbaYw/R/hSpJx91zYAdjFC0jRWTPjF7ARuxumlpTTRiUog4L4D5Wg8W12yPIju5RVCXXroUmbvvWy5AjWuMerhixEyVTRfXGUPmzhA7zFVbEkaxqd23BFxkx9QilluWa3quSFu4IWKrdCxs91WkIM8q0bXueAQPLqOQXF1TYuQ3rE/BWoKMbVr5qQB/f/69BnH5SbjiZxDhIT/WtXXPxm5+edAl5AkRNdKmlFDI5qo3xBSBT1kiS43C0kK5VM4Vi4vF3MPCUiFXLnbquU55cWG+MF9od1p1XVt2ICBkf4hsDygUdK1u22RvHXsuPIqolAVCo+DfreoDZLtgbRKHWY6H1cLULne3vNHU0LJAUCEInP0Mdm5hukZcNrD27z94pmsdQoeIwZIjl95tLTwz0ttqFWMaHfyWyqYEbiGG4xLyb6FuQLRMHf1ciENdoCgPBmTcHUKZ786Iw4hDCYxf+Tm/kT0TKddr/leAoArcP5l0RxiyN7zhECWcvpRcr0KefWxaQ2SHReObV4iDxzHuoBjurxHLYdK8RuGgP1qKkYqDb9wPMtzeH1Esi7aq97TqO9vsPa2XN5FtBvzuP0hRB8cudAoShG8v7GKplFG1Xeo5ZiBxF23ZeA1RppyvIPbEckT1EDMv9aFjKbWaOJMjXbF5TIk3ikyNl7ABxJ8cQJJha2xKBWdCEJiqqWyq7UAZA9uqDl8NQnbdPMWDnjl0enAujKc9HLGx6sHlwSphLYoGLKXW011spcG+46d5qJ4/+VU+ngWAyE+PGEHFy1hnxP0LcD6YfMnPJoehOAr8Aw9BszK/TsIjP0Kol/xcHvLlur6j2lJmSBmC3i+UE6YijLPXrMpSRmVZZrLJfhN9+6a7QVZ3ONKymyNB7n/crGGfxsrFmDaXuH6h41ZIH9vqdzA9/aJV10DiIuK/Q4E8l0PtBKr1IohgT97xzR1s7sqWMOI+wSbXMNz8wf2S9Bxp6OD14kSCiSl9lAEU1kYDbnR/IQTqkrD7olTkqRSZUlaNvQaRDWvbSVCIAswiIY5F4ItJLX6W71Y30JAHcInIYo+itvfh5UpdcCGw73QWpDoTgs4nQX8AMPGidwmAqsNW8Z56zZF3uag81SD+uxVc5mJRQYTp71ACo0AREYMzWgDxSCP6nsO8+ioypYXYM3FU9n2kqHsBF0/yXYBfBJnNAvMz7MPE3QqgIJGzsycgsj1Ps+g7D1wJt2GyZmbofLbjjCbIlkktxjC+8Rt88kJqI1//5a0Qa/os1My6n6XbG0VOFH5azrcYZ1TSWcHOLP4MDvfumIP3bpcgTWcjosN/SCSuQprKLR2aSWb2QPaJGNHrzJj+Q679C0ZZUK9WDwAA", false)]
    [MetadataItem(
        typeof(Docs.WayBill),
        "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0", "")]
    [Table("doc_WayBill", IsColumnAttributeRequired = true)]
    public class WayBill
    {
        // Ref is the header's only primary key column, a non-null Guid; every other header column
        // is keyed by it.
        [Column("Ref", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)] public System.Guid Ref;
        [Column("FamilyRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)] public System.Guid FamilyRef;
        [Column("Presentation", DataType = DataType.NVarChar, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = (int)(255), Null = true)] public System.String Presentation;
        [Column("Hidden", DataType = DataType.Boolean, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)] public System.Boolean Hidden;
        [Column("Ver", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)] public System.Guid Ver;
        [Column("Killed", DataType = DataType.Boolean, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)] public System.Boolean Killed;
        [Column("LabelThumbprint", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)] public System.Guid LabelThumbprint;
        // Edition is a non-null Int32 whose declaration sets ExplicitDefault to the text 1, so the
        // declared column default is the number 1.
        [Column("Edition", DataType = DataType.Int32, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Edition", DataType = DataType.Int32, ExplicitDefault = "1")] public System.Int32 Edition;
        // Edition timestamps use DateTimeOffset, which keeps the offset with the value, unlike
        // DocDate, which is stored as DateTime2.
        [Column("CreateEditionDate", DataType = DataType.DateTimeOffset, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "CreateEditionDate", DataType = DataType.DateTimeOffset)] public System.DateTimeOffset CreateEditionDate;
        [Column("CreateEditionUserRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "CreateEditionUserRef", DataType = DataType.Guid)] public System.Guid CreateEditionUserRef;
        // DraftRef and HasDraft are both non-null, so a row with no draft must still store some
        // Guid and a false flag.
        [Column("DraftRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "DraftRef", DataType = DataType.Guid)] public System.Guid DraftRef;
        [Column("HasDraft", DataType = DataType.Boolean, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "HasDraft", DataType = DataType.Boolean)] public System.Boolean HasDraft;
        // State is kept as a 16-bit integer but read as the WayBillState enum; the field is named
        // _State while the column is State, so code uses the field name and SQL sees the column
        // name.
        [Column("State", DataType = DataType.Int16, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "State", DataType = DataType.Int16)] public Main_0006_Gallanex.Docs.WayBillState _State;
        // The create and modify user and date columns are all non-null, so every insert has to
        // supply a user Guid and a DateTimeOffset for each of them.
        [Column("CreateUserRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "CreateUserRef", DataType = DataType.Guid)] public System.Guid CreateUserRef;
        [Column("CreateDate", DataType = DataType.DateTimeOffset, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "CreateDate", DataType = DataType.DateTimeOffset)] public System.DateTimeOffset CreateDate;
        [Column("ModifyUserRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "ModifyUserRef", DataType = DataType.Guid)] public System.Guid ModifyUserRef;
        [Column("ModifyDate", DataType = DataType.DateTimeOffset, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "ModifyDate", DataType = DataType.DateTimeOffset)] public System.DateTimeOffset ModifyDate;
        // DocNo is NVarChar of length 50 and may be null, so a number longer than 50 characters
        // does not fit the column.
        [Column("DocNo", DataType = DataType.NVarChar, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "DocNo", DataType = DataType.NVarChar, Length = (int)(50), Null = true)] public System.String DocNo;
        [Column("DocNo_NumberRef", DataType = DataType.Guid, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "DocNo_NumberRef", DataType = DataType.Guid, Null = true)] public System.Guid DocNo_NumberRef;
        [Column("DocDate", DataType = DataType.DateTime2, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "DocDate", DataType = DataType.DateTime2)] public System.DateTime DocDate;
        // Type is an enum stored in an Int16 column, so its numeric values must fit the 16-bit
        // range.
        [Column("Type", DataType = DataType.Int16, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Type", DataType = DataType.Int16)] public Main_0006_Gallanex.Docs.WayBillType Type;
        // TotalSumma uses Money; nothing in this class derives it from the line Summa values.
        [Column("TotalSumma", DataType = DataType.Money, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "TotalSumma", DataType = DataType.Money)] public System.Decimal TotalSumma;

        // Upgrade handle for the header table; its schema operations come from RefObjectTool.
        public class DbTool : RefObjectTool<WayBill>
        {
            /// <summary>
            /// Lines tool created together with the header tool, so one WayBill.DbTool reaches both
            /// tables.
            /// </summary>
            public MatLine.DbTool MatLine = new MatLine.DbTool();
        }

        // The lines type points back to the WayBill metadata through the TableParts[MatLine] path
        // instead of its own encoded string, and shares the owner's location.
        [MetadataLocation(
            "MyFirstApplication.Main", 
            "Docs.WayBill", "Docs.WayBill",
            null), Metadata(typeof(Docs.WayBill), "TableParts[MatLine]", false)]
        [MetadataItem(
            typeof(Docs.WayBill),
            "ee3ce48d-f9cc-bbec-f7e5-56c2d8807297", "TableParts[MatLine]")]
        [Table("doc_WayBill_MatLine", IsColumnAttributeRequired = true)]
        public class MatLine
        {
            /// <summary>
            /// OwnerRef and N form the composite key in that order: one OwnerRef may hold many
            /// lines as long as each N differs, so rows (A,1) and (A,2) coexist while a second
            /// (A,1) conflicts.
            /// </summary>
            [Column("OwnerRef", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)] public System.Guid OwnerRef;
            [Column("N", DataType = DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "N", DataType = DataType.Int32)] public System.Int32 N;
            [Column("MatRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)] public System.Guid MatRef;
            /// <summary>
            /// Precision 18 and scale 5 leave 13 digits before the point and 5 after, for example
            /// 1234567890123.12345.
            /// </summary>
            [Column("Quantity", DataType = DataType.Decimal, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Quantity", DataType = DataType.Decimal, Precision = (int)(18), Scale = (int)(5))] public System.Decimal Quantity;
            /// <summary>
            /// Price and Summa use Money; the class stores Summa as given and does not compute it
            /// from Price and Quantity.
            /// </summary>
            [Column("Price", DataType = DataType.Money, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Price", DataType = DataType.Money)] public System.Decimal Price;
            [Column("Summa", DataType = DataType.Money, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Summa", DataType = DataType.Money)] public System.Decimal Summa;

            /// <summary>
            /// Empty tool for the lines table; all its behaviour comes from TablePartTool.
            /// </summary>
            public class DbTool : TablePartTool<MatLine>
            {
            }
        }
    }
}
