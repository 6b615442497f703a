/*
 * Maps a waybill document to the doc_WayBill table and its lines to doc_WayBill_MatLine, each as a
 * class of public column fields. WayBill.DbTool builds on RefObjectTool<WayBill> and holds a
 * MatLine.DbTool in a field. Code that has the document's tool can therefore reach the line
 * table's tool through it. Each line carries an OwnerRef Guid and a line number N, which together
 * form its key. The document's Type column stores the WayBillType enum as a number.
 */
using Ragtime.Metadata;
using Ragtime.Data;
using Ragtime.Data.DbUpgrade;
using System;

namespace Main_0004_Gallanex.Docs
{
    // The metadata string is passed as is. IsColumnAttributeRequired limits LinqToDB's mapping to
    // fields that carry a Column attribute.
    [MetadataAttribute("H4sIAAAAAAAACs1Vy27TQBT9ldEsEF3YidOmTSEpSuIERSppaFMQq2jqTMqA7YnGY2hAlWhBYsGCDbBAQqIsWEeohUJfvzD5BX6AX+D6lTRJeSxYsIk91/dx7rnnTn4cneWvbTk2ekCFx7hbwIaexoi6Fm8zd7OAfdnRcvjaUn6VdlY27lFLolq7gNPFbHmhXDa0bKY8q82l00WtlK7ktGLFnC8XS9WyWYI0deJQr0ssWsAmt7zIUMC3Sa/EbBsv5cG6pN6pvvqmjuB3X50MXqgDpE5UH6kzdaq+DZ7CE36ROgTL4AnY9sHzM1gGu3D4pPpg7OdTQar8GrV8wWQPXfeJaA8rtcIjRinwkFyQTRojaXOrlaAJvq4zVCZdGRIxjgvKvMTJx4btC2JPugTQwyxVRu12XAFg1TlGzV4XDp4UQCpGMQh9jT0CaxaYWmf6sPD3Z28Q5IuaP1YHkHlX9TFa9W3q6bVOk/NlHsymIgQXwGLdd6ggkDMczWLJWJzPZXNaJrOQ0eaMRUPLZapFrZpbmJ81Zo1K1SxiVHOZZMS+RWwfIBgYFW2bP1ylvgdHKXwaW9Y9KiC/V8AdYntgLXNXMten8YehPfQ2/e7QYDKHuoGmIPbxHUrENkZVLhwi4ez6zgYVV8z57dTjevje4J7ssK3LM9vQUWrYEryHdE6xahJJx3lTr2BIwNSF5EUDCIKagCsMTMB4d7mQUbqJ4QVBEzU+qEN1Fgr0nDZO1dekQqymKHIyHZfEXvMdh0wk3QuxHo9wtqnFHGKPlBKZb3CX9sawA2O03eDMlaG5ISAw2uPMOZnBk7aTsVa2uoJ6kVMLFS5tyquopVvEthJ8l2emoENij7qSBIB/r+ZMNnuBVJvCd62E4ibZsGmDCBknv0HkMnMDyXBLD/kRvZDqeL0HL3CM5rrgfvfciu6BA5A/2IEhg+vYlZDEjIrAFTY1zdgdIFNAW8DwKHF+39MF7bQsx21B3KifitOVvXjxap06l6YgHTnF1sp9yqaLvVb7OqjnizrWx6cAJfRhSCpRfNjrL/p+D5h3Bs/VwWB3RE5c/KZPYENlpJNRyFto9UgdhkERXad/UNuUGUZGYOGN3IQpA3fYX6oye4GymDW5ZB+Dvf3X29AM1D26xy5ejglw//GyjvZ0TC6p4XLB+/A/e+knnRnK9OgHAAA=", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "Docs.WayBill", "Docs.WayBill", null)]
    [MetadataItemAttribute(typeof(WayBill), "0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0", "")]
    [global::LinqToDB.Mapping.Table("doc_WayBill", IsColumnAttributeRequired=true)]
    public class WayBill
    {
        public WayBill()
        {
        }

        // Ref is the document's only primary key column. The fields from Ref through
        // LabelThumbprint match those on the reference classes, while DocNo onward belong to the
        // document alone.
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

        // DocNo is nullable text of up to 50 characters.
        [global::LinqToDB.Mapping.Column("DocNo", CanBeNull=true, DataType=global::LinqToDB.DataType.NVarChar)]
        [ColumnDeclaration(Name="DocNo", DataType=global::LinqToDB.DataType.NVarChar, Length=50, Null=true)]
        public string DocNo;

        [global::LinqToDB.Mapping.Column("DocNo_NumberRef", CanBeNull=true, DataType=global::LinqToDB.DataType.Guid)]
        [ColumnDeclaration(Name="DocNo_NumberRef", DataType=global::LinqToDB.DataType.Guid, Null=true)]
        public Guid DocNo_NumberRef;

        // DocDate is a non-null DateTime2 column. A document written without setting it carries
        // DateTime.MinValue, which DateTime2 is wide enough to store.
        [global::LinqToDB.Mapping.Column("DocDate", CanBeNull=false, DataType=global::LinqToDB.DataType.DateTime2)]
        [ColumnDeclaration(Name="DocDate", DataType=global::LinqToDB.DataType.DateTime2)]
        public DateTime DocDate;

        // Type is stored as an Int16 column holding the enum's numbers, Buy as 0 and Sale as 1.
        // Renumbering WayBillType would change the meaning of rows already stored.
        [global::LinqToDB.Mapping.Column("Type", CanBeNull=false, DataType=global::LinqToDB.DataType.Int16)]
        [ColumnDeclaration(Name="Type", DataType=global::LinqToDB.DataType.Int16)]
        public WayBillType Type;

        // TotalSumma is a non-null Money column kept on the document row itself.
        [global::LinqToDB.Mapping.Column("TotalSumma", CanBeNull=false, DataType=global::LinqToDB.DataType.Money)]
        [ColumnDeclaration(Name="TotalSumma", DataType=global::LinqToDB.DataType.Money)]
        public decimal TotalSumma;

        // Besides what RefObjectTool<WayBill> provides, DbTool adds one field, so each document
        // tool instance creates and owns its own line tool.
        public class DbTool : RefObjectTool<WayBill>
        {
            /// <summary>
            /// The field shares the name MatLine with the nested line class. In the type position
            /// and after new, C# resolves MatLine.DbTool to the line class's tool, not to this
            /// field.
            /// </summary>
            public MatLine.DbTool MatLine = new MatLine.DbTool();
        }

        // The line class passes typeof(WayBill) and the path TableParts[MatLine] to its metadata
        // attributes instead of an encoded string, so it names the document type rather than
        // itself.
        [MetadataAttribute(typeof(WayBill), "TableParts[MatLine]", false)]
        [MetadataLocationAttribute("MyFirstApplication.Main", "Docs.WayBill", "Docs.WayBill", null)]
        [MetadataItemAttribute(typeof(WayBill), "ee3ce48d-f9cc-bbec-f7e5-56c2d8807297", "TableParts[MatLine]")]
        [global::LinqToDB.Mapping.Table("doc_WayBill_MatLine", IsColumnAttributeRequired=true)]
        public class MatLine
        {
            public MatLine()
            {
            }

            /// <summary>
            /// OwnerRef (order 0) and N (order 1) form a composite key. Two lines of the same
            /// document share OwnerRef and must differ in N, for example N 1 and N 2 under one
            /// waybill's Ref value.
            /// </summary>
            [global::LinqToDB.Mapping.Column("OwnerRef", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid, IsPrimaryKey=true, PrimaryKeyOrder=0)]
            [ColumnDeclaration(Name="OwnerRef", DataType=global::LinqToDB.DataType.Guid)]
            public Guid OwnerRef;

            [global::LinqToDB.Mapping.Column("N", CanBeNull=false, DataType=global::LinqToDB.DataType.Int32, IsPrimaryKey=true, PrimaryKeyOrder=1)]
            [ColumnDeclaration(Name="N", DataType=global::LinqToDB.DataType.Int32)]
            public int N;

            /// <summary>
            /// MatRef is a non-null Guid. No key or link to another table is declared for it here.
            /// </summary>
            [global::LinqToDB.Mapping.Column("MatRef", CanBeNull=false, DataType=global::LinqToDB.DataType.Guid)]
            [ColumnDeclaration(Name="MatRef", DataType=global::LinqToDB.DataType.Guid)]
            public Guid MatRef;

            /// <summary>
            /// Quantity is Decimal(18,5), which holds up to 13 digits before the point and 5 after.
            /// So 2.5 fits as 2.50000, while 0.123456 has one more decimal place than the column
            /// keeps.
            /// </summary>
            [global::LinqToDB.Mapping.Column("Quantity", CanBeNull=false, DataType=global::LinqToDB.DataType.Decimal)]
            [ColumnDeclaration(Name="Quantity", DataType=global::LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
            public decimal Quantity;

            /// <summary>
            /// Price and Summa use the Money type like TotalSumma, a different SQL type from
            /// Quantity's Decimal(18,5).
            /// </summary>
            [global::LinqToDB.Mapping.Column("Price", CanBeNull=false, DataType=global::LinqToDB.DataType.Money)]
            [ColumnDeclaration(Name="Price", DataType=global::LinqToDB.DataType.Money)]
            public decimal Price;

            [global::LinqToDB.Mapping.Column("Summa", CanBeNull=false, DataType=global::LinqToDB.DataType.Money)]
            [ColumnDeclaration(Name="Summa", DataType=global::LinqToDB.DataType.Money)]
            public decimal Summa;

            /// <summary>
            /// The line tool derives from TablePartTool&lt;MatLine&gt; rather than RefObjectTool.
            /// It is reached through the MatLine field on WayBill.DbTool.
            /// </summary>
            public class DbTool : TablePartTool<MatLine>
            {
            }
        }
    }
}
