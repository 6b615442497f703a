/*
 * Schema migration step that alters the Presentation column of the Operation table, together with
 * a snapshot of the Operation record that the step's table tool is typed on. Transition creates an
 * Operation.DbTool when it is constructed and, in UpdateSchema, hands that tool the field name.
 * The snapshot class carries the LinqToDB mapping and the column declarations, including
 * Presentation as a nullable NVarChar of length 255. Inside namespace Main_0186_BA, the name
 * Ragtime resolves first to the nested Main_0186_BA.Ragtime namespace, so the tool is built
 * against this snapshot rather than any same-named type outside it.
 */
using System;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Data.DbUpgrade;

namespace Main_0186_BA {
    [Use("Ragtime.BusinessAnalisys.Operation")]
    public class Transition : global::Ragtime.Data.DbUpgrade.Transition {

        /// <summary>
        /// The field initializer runs at construction, so the tool exists before UpdateSchema is
        /// called. The partly qualified type name resolves to the nested snapshot class below, the
        /// same type the new expression names in full.
        /// </summary>
        Ragtime.BusinessAnalisys.Operation.DbTool Operation = new Main_0186_BA.Ragtime.BusinessAnalisys.Operation.DbTool();

        public override void UpdateSchema() {
            // Passes only a field name. The matching ColumnDeclaration on the Presentation field
            // below declares NVarChar, nullable, length 255.
            Operation.AlterField("Presentation");
        }

    }

    
}

namespace Main_0186_BA.Ragtime.BusinessAnalisys {

    //
    /// <summary>
    /// Операция над данными.
    /// </summary>
    //
    [Metadata("H4sIAAAAAAAACpVVzW7TQBB+lZUvvRCnfymt5Lhqk0ZEQqRK0nO1tTfB4NiR14aGU1Mol1aquCEkQAiJc4iIGpq/V9h9El6B2bWdH6ct4hCvd3bmm5lvvnX+DCba7mnDRq+IRy3XySpr6qqCiGO4puXUs0rg11Lbyq6ulUmtdPKCGL6uFU09t57bW89sPU4V8hsbqc397XxqZ2crl9rM7Bw8XiusrhX297Q0OGrPcIPQJjaIXsZ132oQdT+glkMo3XOwbdEW1dIzH+mul5rEwz6UEx7pWt41dPaFTViPn7EOf8/6/FpLC6t2ZKEcbgrnrJJ0UeKjQzvwsJ10YH0FFQ0RWMOohlOGW1dQWtcqxAg8y2+hvEXxiU3MrOJ7AQnPfNfDdYJEXVklaulYtHQy19LxtAMZVLCIbUYhRVNB1VYT3qjvAcUKiiDVivUGrBmg/8hSn1imSZwocUiAVgkaDey1dPadjaD6W9ZhA37FRvyS/Uasi9gEOuuxX/AbQIcXCLZj2Pb5uTDxK96GoDE48za/ANOQXyIAEgEj8OnzdyEsvI/5mZaOE8LwYX1JdfYRICYAIfLe8LfA5TlgXQNKmL0P512oqy+f09MuGIT7rOAhimrtsNswHaAOp4Vp6ThlNOa05HCRykOPUOL4Ec95UsOB7Yth2pQkaV3PZBRUDmxC1WKt6rpPXaHuqhc4BvbD0c5Dl147xAPJA6xrLAvrkaBbbNlQ8nWBBLHTPmAaI2GN2Q9JGCfFCfhVF3LNtCItapHK9HOqmy8t55pESmQm+08i0b9lNWXoTlzxTOB+hgZv5CSF3noPZ/hPhgXUstKjDPd9KtSK8Rx0oR7YpAGTDzESwKFLPLhvoZ5Y5+HiG/j0jmKSJWOvTnypigWaPgh1A0U93k7JWzCGCcOGt+Mqfsgr2QMqpTh+zgLQYgACwQxALOI2glw6aIV14bbcQFx3ZaqYe+mJDYeea8Cy1EFkly1EWEshC619XexmShqs4rMYXTUIKRNslhy7NUdd0THJ6dJ9kuXQeQu4wm2P/13+AuYT42SSBgAA", false)]
    [MetadataLocationAttribute("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.Operation", "Ragtime.BusinessAnalisys.Operation", null)]
    [MetadataItem(typeof (Ragtime.BusinessAnalisys.Operation), "c2ca2567-fd33-4b8d-996c-459e71f01fba", "Операция")]
    [LinqToDB.Mapping.Table(IsColumnAttributeRequired = true, Name = "Ragtime_BusibessAnalisys_Operation")]
    public class Operation {

        /// <summary>
        /// Ref is the only primary key column, with PrimaryKeyOrder 0 and no other IsPrimaryKey
        /// field. Each field carries two attributes. The LinqToDB Column attribute maps it for
        /// queries, and because the table sets IsColumnAttributeRequired, members without it aren't
        /// mapped. The ColumnDeclaration also states nullability and length.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false, Name = "Ref")]
        [ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ref;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "FamilyRef")]
        [ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid FamilyRef;

        /// <summary>
        /// This is the column the migration step alters. LinqToDB marks it nullable, and its
        /// declaration caps it at 255 characters.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Presentation")]
        [ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 255)]
        public System.String Presentation;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Boolean, CanBeNull = false, Name = "Hidden")]
        [ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
        public System.Boolean Hidden;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "Ver")]
        [ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
        public System.Guid Ver;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Boolean, CanBeNull = false, Name = "Killed")]
        [ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
        public System.Boolean Killed;

        /// <summary>
        /// LookupText allows 1000 characters, more than Presentation's 255, while Id and Code below
        /// are limited to 50.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "LookupText")]
        [ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 1000)]
        public System.String LookupText;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Id")]
        [ColumnDeclaration(Name = "Id", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 50)]
        public System.String Id;

        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "OwnerRef")]
        [ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid OwnerRef;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Code")]
        [ColumnDeclaration(Name = "Code", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 50)]
        public System.String Code;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Name")]
        [ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 255)]
        public System.String Name;

        /// <summary>
        /// The enum is stored in a non-null Int16 column, so its values must fit in -32768..32767.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Int16, CanBeNull = false, Name = "Type")]
        [ColumnDeclaration(Name = "Type", DataType = LinqToDB.DataType.Int16)]
        public Ragtime.BusinessAnalisys.Schema.ElementType Type;
        
        /// <summary>
        /// Length 2147483647 equals Int32.MaxValue.
        /// </summary>
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.NVarChar, CanBeNull = true, Name = "Schema")]
        [ColumnDeclaration(Name = "Schema", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 2147483647)]
        public System.String Schema;
        
        [LinqToDB.Mapping.Column(DataType = LinqToDB.DataType.Guid, CanBeNull = false, Name = "TargetRef")]
        [ColumnDeclaration(Name = "TargetRef", DataType = LinqToDB.DataType.Guid)]
        public System.Guid TargetRef;

        /// <summary>
        /// Empty subclass that fixes RefObjectTool's type argument to this snapshot Operation. The
        /// migration step's tool field is of this type.
        /// </summary>
        public class DbTool : RefObjectTool<Operation> {

        }

    }

}
