#pragma warning disable 612,1591,1573
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using FR = FastReport;
using System.CodeDom.Compiler;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.Data;
using Ragtime.Reports.FastReport;

namespace Reports {
    [GeneratedCode("Ragtime", "0")]
    [MetadataLocation("MyFirstApplication.Main", "Reports.MatBal", "Reports.MatBal", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\MatBal.metadata")]
    [MetadataItemAttribute(typeof(Reports.MatBal), "5eb64151-61f5-4f95-9689-34690c312df6", "")]
    [MetadataAttribute("H4sIAAAAAAAACo2TzU7bQBDHX2W1dzu4JBaR4iDlwxVSW2gazmhlb9CK2Ouu1xXcClXhwAFVggsSKogXsBARiBD3FdZP0ldgHFsgHB9ysL2zu/Obmf+M/0//tdb3vTH6QUXIuG9hQ1/BiPoOd5m/a+FIjrQ1vN5uDWjAhUQbroUb/Y5ZNxqGZhp2Q6vbzYbWNNea2mrdbK50V40PPdvE6AvxaBgQh1o49w3zPQt/JrJDxrjd2maoSwI5j6v+qFhN4Zmlhxh9FDwKYPNcJeop/aWe1QQOjtJTjGrt1hYRAJJUFEBbcK9HJMVoeBCAna2HzAN7m+lvEW4wGtDvERMUipAiopWwIV8C9VcllTC4TrpjEoYFDOr8xHw463EnywBK+JmVpGKkEjBO1CQ9UjFoYTM6dguvLnfLAS/B6x7B3UTdqRggMUb9/UDQMG8baKrnbrX3LDgY0FGJdgU6P+ai5kD4PqpJiQ9+Q551b9ThfC/UBR3tOJ6/A8iFMJt7lC3GuVD3OoAf1LO+mO6rSwm1JZhTLv+2UGoGuZ2h9HieeYUEhW+J+E0SIb9GxJdMHlQIO9Wg6ARlyPkLgmWzCC3Oh8ClDvNgYhe4keeRzQjUeIe8BsJh+jvrWDawSzA2/BIC5n5ZQN93ly3tCTZmoONxFbP2Oruwzv/Y9gu13YBLHwQAAA==", true)]
    public class MatBal : Ragtime.Reports.FastReport.Report, Ragtime.Reports.FastReport.IRuntime {
        
        public static Ragtime.Metadata.Report Metadata {
            get {
                return Cataloque.GetItem<Ragtime.Metadata.Report>(typeof(Reports.MatBal), true);
            }
        }
        
        public Ragtime.Metadata.Report GetMetadata() {
            return Reports.MatBal.Metadata;
        }
        
        private void SetData_BalLine(System.Collections.Generic.IEnumerable<Reports.MatBal.BalLine> data, System.Action close) {
            ((Ragtime.Reports.FastReport.IRuntime)(this)).RegisterData(((System.Collections.IEnumerable)(data)), "BalLine", close);
        }
        
        public MatBal(Reports.MatBal.Parameters parameters) : 
                base(Reports.MatBal.Metadata, Template, ((Ragtime.Data.Parameters)(parameters ?? new Reports.MatBal.Parameters()))) {
        }
        
        public new Reports.MatBal.Parameters GetParameters() {
            return (base.GetParameters(true) as Reports.MatBal.Parameters);
        }
        
        public static Ragtime.Runtime.Resource Template = new Ragtime.Runtime.Resource("C:\\Work\\MyFirstApplication\\MyFirstApplication.Main\\Src\\Reports\\MatBal.frx");
        
        bool Ragtime.Reports.FastReport.IRuntime.Prepare(FastReport.Report report) {
            Ragtime.Reports.FastReport.IRuntime runtime = this;
            runtime.BeginPrepare(report);
            try {
                var parameters = runtime.PrepareParameters(report);
                
                DoPrepare(report);
                runtime.PrepareParameters(report);
                runtime.RegisterData(report);
                runtime.PrepareReport(report);
                return true;
            }
            finally {
                runtime.EndPrepare(report);
            }
        }
        
        private void DoPrepare(FastReport.Report report) {
            var FromDate = GetParameters().FromDate;
            var ToDate = GetParameters().ToDate;
            report.ReportInfo.Name = string.Format("Баланс за период с {0} по {1}", FromDate, ToDate);
            
            var balance = new Regs.MatBalanceReg.Balance();
            balance.AtStart(FromDate);
            var BalanceStart = balance.Run().ToList();
            
            balance = new Regs.MatBalanceReg.Balance();
            balance.AtEnd(ToDate);
            var BalanceEnd = balance.Run().ToList();
            
            var turnover = new Regs.MatBalanceReg.Turnover();
            turnover.From(FromDate);
            turnover.ToEnd(ToDate);
            var Turnover = turnover.Run().ToList();
            
            var rows = Turnover.Select(a => a.MatRef).Union(BalanceStart.Select(a => a.MatRef)).Union(BalanceEnd.Select(a => a.MatRef)).
            ToDictionary(a => a, a => new Reports.MatBal.BalLine{MatRef = a});
            
            BalanceStart.ForEach(a => rows[a.MatRef].StartQuantity = a.Quantity);
            BalanceEnd.ForEach(a => rows[a.MatRef].EndQuantity = a.Quantity);
            
            Turnover.ForEach(a => { rows[a.MatRef].SummaOut = a.SummaReceipt; rows[a.MatRef].SummaIn = a.SummaExpence; });
            
            SetData_BalLine(rows.Values, null);
        }
        
        [MetadataAttribute(typeof(Reports.MatBal), "Parameters", true)]
        public class Parameters : Ragtime.Data.Parameters {
            
            public static Ragtime.Metadata.Parameter.Collection Metadata {
                get {
                    return Reports.MatBal.Metadata.AllParameters;
                }
            }
            
            private System.DateTime ΞFromDate;
            
            public System.DateTime FromDate {
                get {
                    Requested.Add(FromDateMetadata);
                    return this.ΞFromDate;
                }
                set {
                    this.ΞFromDate = value;
                }
            }
            
            public static Ragtime.Metadata.Parameter FromDateMetadata {
                get {
                    return Reports.MatBal.Parameters.Metadata.Get("FromDate");
                }
            }
            
            private System.DateTime ΞToDate;
            
            public System.DateTime ToDate {
                get {
                    Requested.Add(ToDateMetadata);
                    return this.ΞToDate;
                }
                set {
                    this.ΞToDate = value;
                }
            }
            
            public static Ragtime.Metadata.Parameter ToDateMetadata {
                get {
                    return Reports.MatBal.Parameters.Metadata.Get("ToDate");
                }
            }
            
            public override void Complete() {
            }
            
            public override void Validate() {
                ValidateRequired(Reports.MatBal.Parameters.Metadata);
            }
            
            public Ragtime.TableViewer.TableFilter GetFilter<T>() {
                return base.GetFilter<T>(Reports.MatBal.Parameters.Metadata);
            }
        }
        
        [GeneratedCode("Ragtime", "0")]
        [MetadataLocation("MyFirstApplication.Main", "Reports.MatBal", "Reports.MatBal", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\MatBal.metadata")]
        [MetadataItemAttribute(typeof(Reports.MatBal), "79aa5be0-ad22-6fb1-bde9-6c059bdadcf4", "Records[BalLine]")]
        [MetadataAttribute(typeof(Reports.MatBal), "Records[BalLine]", false)]
        [TableAttribute("BalLine", IsColumnAttributeRequired=true)]
        public class BalLine {
            
            private System.Collections.Specialized.BitVector32 ΞHasValue;
            
            public static Ragtime.Metadata.DataClass Metadata {
                get {
                    return ((Ragtime.Metadata.DataClass)(Reports.MatBal.Metadata.Records.Get("BalLine")));
                }
            }
            
            public Ragtime.Metadata.DataClass GetMetadata() {
                return Reports.MatBal.BalLine.Metadata;
            }
            
            private string ΞCode;
            
            [Ragtime.Metadata.VirtualField("Mat.Code", "MatRef")]
            [LinqToDB.ExpressionMethod("ΞCodeExpression")]
            public string Code {
                get {
                    if (GetHasValue(0))
                    return this.ΞCode;
                    else {
                        return ΞCodeLambda(this);
                    }
                }
                set {
                    this.ΞCode = value;
                    SetHasValue(0, true);
                }
            }
            
            private static System.Func<Reports.MatBal.BalLine, string> ΞCodeLambda {
                get {
                    return (a) => a.Mat.Code;
                }
            }
            
            private static System.Linq.Expressions.Expression<System.Func<Reports.MatBal.BalLine, string>> ΞCodeExpression() {
                return ((@_) => @_.Mat.Code);
            }
            
            public static Ragtime.Metadata.Field CodeMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("Code");
                }
            }
            
            private System.Guid ΞMatRef;
            
            [Ragtime.Data.ColumnDeclaration(Name="MatRef", DataType=(LinqToDB.DataType.Guid))]
            [LinqToDB.Mapping.Column(CanBeNull=false, DataType=LinqToDB.DataType.Guid, Name="MatRef")]
            public System.Guid MatRef {
                get {
                    return this.ΞMatRef;
                }
                set {
                    this.ΞMatRef = value;
                }
            }
            
            public static Ragtime.Metadata.Field MatRefMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("MatRef");
                }
            }
            
            private RefBooks.ref_cmn_Mat ΞMat;
            
            [LinqToDB.Mapping.Association(ThisKey="MatRef", OtherKey="Ref", CanBeNull=true)]
            public RefBooks.ref_cmn_Mat Mat {
                get {
                    return CodeHelper.GetCached(this.MatRef, ref this.ΞMat);
                }
                set {
                    CodeHelper.SetCached(ref this.ΞMat, value, a => this.MatRef = a);
                }
            }
            
            public string MatPresentation {
                get {
                    return Ragtime.Presentation.Service.Get(System.Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), this.MatRef);
                }
            }
            
            private System.Guid ΞOkeiRef;
            
            [Ragtime.Metadata.VirtualField("Mat.OkeiRef", "MatRef")]
            [LinqToDB.ExpressionMethod("ΞOkeiRefExpression")]
            public System.Guid OkeiRef {
                get {
                    if (GetHasValue(1))
                    return this.ΞOkeiRef;
                    else {
                        return ΞOkeiRefLambda(this);
                    }
                }
                set {
                    this.ΞOkeiRef = value;
                    SetHasValue(1, true);
                }
            }
            
            private static System.Func<Reports.MatBal.BalLine, System.Guid> ΞOkeiRefLambda {
                get {
                    return (a) => a.Mat.OkeiRef;
                }
            }
            
            private static System.Linq.Expressions.Expression<System.Func<Reports.MatBal.BalLine, System.Guid>> ΞOkeiRefExpression() {
                return ((@_) => @_.Mat.OkeiRef);
            }
            
            public static Ragtime.Metadata.Field OkeiRefMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("OkeiRef");
                }
            }
            
            private RefBooks.ref_cmn_OKEI ΞOkei;
            
            [LinqToDB.ExpressionMethod("ΞOkeiExpression")]
            public RefBooks.ref_cmn_OKEI Okei {
                get {
                    return CodeHelper.GetCached(this.OkeiRef, ref this.ΞOkei);
                }
                set {
                    CodeHelper.SetCached(ref this.ΞOkei, value, a => this.OkeiRef = a);
                }
            }
            
            private static System.Linq.Expressions.Expression<System.Func<Reports.MatBal.BalLine, RefBooks.ref_cmn_OKEI>> ΞOkeiExpression() {
                return ((@_) => @_.Mat.Okei);
            }
            
            public string OkeiPresentation {
                get {
                    return Ragtime.Presentation.Service.Get(System.Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), this.OkeiRef);
                }
            }
            
            private decimal ΞPrice;
            
            [Ragtime.Metadata.VirtualField("Mat.Price", "MatRef")]
            [LinqToDB.ExpressionMethod("ΞPriceExpression")]
            public decimal Price {
                get {
                    if (GetHasValue(2))
                    return this.ΞPrice;
                    else {
                        return ΞPriceLambda(this);
                    }
                }
                set {
                    this.ΞPrice = value;
                    SetHasValue(2, true);
                }
            }
            
            private static System.Func<Reports.MatBal.BalLine, decimal> ΞPriceLambda {
                get {
                    return (a) => a.Mat.Price;
                }
            }
            
            private static System.Linq.Expressions.Expression<System.Func<Reports.MatBal.BalLine, decimal>> ΞPriceExpression() {
                return ((@_) => @_.Mat.Price);
            }
            
            public static Ragtime.Metadata.Field PriceMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("Price");
                }
            }
            
            private decimal ΞStartQuantity;
            
            [Ragtime.Data.ColumnDeclaration(Name="StartQuantity", DataType=(LinqToDB.DataType.Decimal), Precision=18)]
            [LinqToDB.Mapping.Column(CanBeNull=false, DataType=LinqToDB.DataType.Decimal, Name="StartQuantity")]
            public decimal StartQuantity {
                get {
                    return this.ΞStartQuantity;
                }
                set {
                    this.ΞStartQuantity = value;
                }
            }
            
            public static Ragtime.Metadata.Field StartQuantityMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("StartQuantity");
                }
            }
            
            private decimal ΞSummaOut;
            
            [Ragtime.Data.ColumnDeclaration(Name="SummaOut", DataType=(LinqToDB.DataType.Decimal), Precision=18)]
            [LinqToDB.Mapping.Column(CanBeNull=false, DataType=LinqToDB.DataType.Decimal, Name="SummaOut")]
            public decimal SummaOut {
                get {
                    return this.ΞSummaOut;
                }
                set {
                    this.ΞSummaOut = value;
                }
            }
            
            public static Ragtime.Metadata.Field SummaOutMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("SummaOut");
                }
            }
            
            private decimal ΞSummaIn;
            
            [Ragtime.Data.ColumnDeclaration(Name="SummaIn", DataType=(LinqToDB.DataType.Decimal), Precision=18)]
            [LinqToDB.Mapping.Column(CanBeNull=false, DataType=LinqToDB.DataType.Decimal, Name="SummaIn")]
            public decimal SummaIn {
                get {
                    return this.ΞSummaIn;
                }
                set {
                    this.ΞSummaIn = value;
                }
            }
            
            public static Ragtime.Metadata.Field SummaInMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("SummaIn");
                }
            }
            
            private decimal ΞEndQuantity;
            
            [Ragtime.Data.ColumnDeclaration(Name="EndQuantity", DataType=(LinqToDB.DataType.Decimal), Precision=18)]
            [LinqToDB.Mapping.Column(CanBeNull=false, DataType=LinqToDB.DataType.Decimal, Name="EndQuantity")]
            public decimal EndQuantity {
                get {
                    return this.ΞEndQuantity;
                }
                set {
                    this.ΞEndQuantity = value;
                }
            }
            
            public static Ragtime.Metadata.Field EndQuantityMetadata {
                get {
                    return Reports.MatBal.BalLine.Metadata.Fields.Get("EndQuantity");
                }
            }
            
            private bool GetHasValue(int flag) {
                return ΞHasValue[(1 << flag)];
            }
            
            private void SetHasValue(int flag, bool value = true) {
                ΞHasValue[(1 << flag)] = value;
            }
            
            public static ITable<Reports.MatBal.BalLine> Table() => Database.GetTable<Reports.MatBal.BalLine>();
            
            public static ITable<T> Table<T>() where T : Reports.MatBal.BalLine => Database.GetTable<T>();
            
            public static ITable<Reports.MatBal.BalLine> Table(bool withCalculatedFields) => Database.GetTable<Reports.MatBal.BalLine>();
        }
        
        [MetadataAttribute(typeof(Reports.MatBal), "DataSources", true)]
        private class DataSources {
        }
    }
}
