/*
 * Maps the WayBill document to the doc_WayBill table and its material lines to
 * doc_WayBill_MatLine. Each field pairs a LinqToDB Column attribute with a Ragtime column
 * declaration that states type, length and nullability. Because both tables set
 * IsColumnAttributeRequired, only fields marked with Column are mapped. The nested DbTool classes
 * are the handles for schema upgrade: the Transition in Main_0005_Gallanex calls AddStateModel on
 * WayBill.DbTool, and that tool owns a MatLine.DbTool for the lines table.
 */
using System;

using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using static Ragtime.Data.DbUpgrade.StdTables;
using Ragtime.Metadata;

namespace Main_0005_Gallanex.Docs
{
    // Registers the class as the Docs.WayBill item of MyFirstApplication.Main; the encoded
    // Metadata string is passed as is, and the guid with an empty path marks the document itself
    // rather than one of its parts.
    [MetadataLocation(
        "MyFirstApplication.Main", 
        "Docs.WayBill", "Docs.WayBill",
        null), Metadata("H4sIAAAAAAAACs1X3W4bRRR+ldVe0PbCduzUiQN2Kv9WkZrUxA5cWpP1OF2y3rFmZ0kMqtSkCC6ChIQAISQE5QJuoyiBkKTJK4xfgRfgFTgzO+v9T3pREDe298yc833znZ9Z/315U320P7a0jzF1TGLX9GJ+QdewbZChae/UdJeNchX90Wp1E4+ebn+EDaatDWv6Qr3cXG42i7lyqbmYe7iwUM81FtqVXL3dWmrWG51mqwFhNtAYOxNk4JreIobjGWr6h2jaMC1LX62CdZX/yI/5Bb+Ez1P+enbEzzT+mh9r/IZf84vZS/iGT42fg2X2AmynsPN3sMwO4eGEH4PxuFoQoao9bLjUZFPtsYvocI40kI+6VoAdjFC0gxWTITEGPhuxumVqTTRhUogoL4D5SvcXu5ZLkRXfIqjLKB0TW0OFALQ2iK71pxN4cBgFUXVNkcj3zE/AWgaltsz8HPivz77TIJ53+Ct+BpEP+bGubboWdvJroz4hT4jITZtSQkHFDXeMKYKYMjUrjeLKUqVcyZVKy6Xcw+JKMVcpdeq5TmV5abG4WGx3WnVdW7NNZiLrA2S5QKGoa3XLInub2HXgkVEXK8uWgynEd2r6CFkOWJvEZqbtYrUwt8vdLXcyN7TMMbZFTYHvp7BzG9MucdjI3L//4LmudQgdIwZLtlx6t7X0vJDctlotzE8Hv6WyCYFbiOGohPwbyBeIlqqjlwvh1AeK0tEn4zwjlHnhYnkUTjGMX/g5v5G1GiqTa/6nj6AKy/OMhyMMWT13PEaxoK8k16uA5xAb5hhZQdF45nVi42mEOyiGh11i2kyauxQcvZYuhSoOvvHQz3B7f0Kx420aaLV3dth72iBvIMvw+d1/kKAOgR1sMyQI317YpXI5pWr71LUNX+I+2rZwF1Gmgq8j9sS0RfUQIy/1oVMpter02ZGu2DymxJ2EuvUVbADxZweQZNgamQ6+TwAC0yyRTbUdKGNgW9Phq0HIrpOneDQwxvYA/ILztMcTNlU9uDbaIKxF0Ygl1Hq6i80k2Lf8NA/V8we/ykezABD5uUvBr3h51oxz/wycD2Zf8LPZYSCOAn/fRdCszKuTwOUHOOolP5dOnlzXd1RbwgwpQ9D7xUrMVIJx9oZVWU6pLNOIN9mvom/fdjfI6g5GWnpzxMj9j5s16NNIuRTmzSWuPei4dTLElvrtT0+vaNU1ELuI+G9QIC/kUDuBar3wT7An79bmM2zsypYoRGOCTa5huHH9+yUeOdTQ/rV+IsHElD5KAQpqo4GMXW8hAOqToPvCVKRXgkw5rcbegEjP3LFjFMIAWSSEWwi+FNfiJ/lOcwMNeQCXiCz2MGp7H15q1AUXAHtBsyCVTwC6GAf9HsDEC9YlAKoO28B77SG8FRBb3uWi8lSDiEFNEVzmYlFBBOnvUAKjQBERgzNcANGThvQ9h3n1ZWhKC7EzcVT2PaRweAEXTfJdgJ/7mU0D8zLswUTDCiA/kdnZExDpkedZ9IL7oUTYIFmZGTrPDpzSBOkyqcUIxtdeg89eSm3ka7e8FSJNn4aaWvdZur1V5FjhJ+X8F88ZljTrsJnFn8Lh3h1z8N7tEiTp9EI6/IdEoiokqdzSoalksgeyR6QQvs4K83+mq/8A9g+6+M4OAAA=", false)]
    [MetadataItem(
        typeof(Docs.WayBill),
        "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0", "")]
    [Table("doc_WayBill", IsColumnAttributeRequired = true)]
    public class WayBill
    {
        // Ref is the only primary key column of the header table, a non-null Guid.
        [Column("Ref", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)] public System.Guid Ref;
        [Column("FamilyRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)] public System.Guid FamilyRef;
        // Declared as NVarChar of length 255 that allows null, so a longer presentation does not
        // fit the column.
        [Column("Presentation", DataType = DataType.NVarChar, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = (int)(255), Null = true)] public System.String Presentation;
        [Column("Hidden", DataType = DataType.Boolean, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)] public System.Boolean Hidden;
        [Column("Ver", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)] public System.Guid Ver;
        [Column("Killed", DataType = DataType.Boolean, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)] public System.Boolean Killed;
        [Column("LabelThumbprint", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)] public System.Guid LabelThumbprint;
        // State is stored as a 16-bit integer but read as the WayBillState enum; the field is
        // named _State while the column stays State, so queries use the field name and SQL sees
        // the column name.
        [Column("State", DataType = DataType.Int16, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "State", DataType = DataType.Int16)] public Main_0005_Gallanex.Docs.WayBillState _State;
        [Column("DocNo", DataType = DataType.NVarChar, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "DocNo", DataType = DataType.NVarChar, Length = (int)(50), Null = true)] public System.String DocNo;
        [Column("DocNo_NumberRef", DataType = DataType.Guid, CanBeNull = true), Ragtime.Data.ColumnDeclaration(Name = "DocNo_NumberRef", DataType = DataType.Guid, Null = true)] public System.Guid DocNo_NumberRef;
        [Column("DocDate", DataType = DataType.DateTime2, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "DocDate", DataType = DataType.DateTime2)] public System.DateTime DocDate;
        // Type is also an enum kept in an Int16 column, so its numeric values must fit the 16-bit
        // range.
        [Column("Type", DataType = DataType.Int16, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "Type", DataType = DataType.Int16)] public Main_0005_Gallanex.Docs.WayBillType Type;
        // TotalSumma uses Money; this class holds no logic tying it to the line Summa values.
        [Column("TotalSumma", DataType = DataType.Money, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "TotalSumma", DataType = DataType.Money)] public System.Decimal TotalSumma;

        // Upgrade handle for the header table; its operations come from RefObjectTool, and
        // AddStateModel is called on it by this namespace's Transition.
        public class DbTool : RefObjectTool<WayBill>
        {
            /// <summary>
            /// Lines tool created together with the header tool, so a transition reaches both
            /// tables through one object.
            /// </summary>
            public MatLine.DbTool MatLine = new MatLine.DbTool();
        }

        // The lines type refers back to the WayBill metadata through the TableParts[MatLine] path
        // instead of carrying its own encoded string, and shares the owner's location.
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
            /// OwnerRef and N form the composite primary key in that order, so one OwnerRef may
            /// hold many lines as long as each N differs; rows (A,1) and (A,2) can coexist, but a
            /// second (A,1) conflicts with the key.
            /// </summary>
            [Column("OwnerRef", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)] public System.Guid OwnerRef;
            [Column("N", DataType = DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "N", DataType = DataType.Int32)] public System.Int32 N;
            [Column("MatRef", DataType = DataType.Guid, CanBeNull = false), Ragtime.Data.ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)] public System.Guid MatRef;
            /// <summary>
            /// Decimal with precision 18 and scale 5 allows 13 digits before the point and 5 after,
            /// for example 1234567890123.12345.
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
