using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.CodeDom.Compiler;

using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;

using LinqToDB;
using LinqToDB.Expressions;
using LinqToDB.Mapping;

using RefBooks;

using PresentationService = Ragtime.Presentation.Service;

namespace Regs {
    [GeneratedCodeAttribute("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACoVTTW7TQBS+ymhWIBHnhwaCZKdqcYqyCIQkXVeTmedoVHsmGtso2ZWyYMGaDQskOEEpVFRqFa4wPglX4NlOmioBIssa6f18P+/N/L755e7PopC8ARNLrTxad2qUgOJaSDXxaJoElRbdb7sHnA9gQrrCo0+FgFYjGFdqrFWr7D2r8cq4znilXg/2+GPR5E/GnJLRfAoePWQhUxwOlBilRmmkoeQliyCeMo5phIzLgEd7LFlWY5S2XV/ztv1sv9lFdob/efaBZOd2YS/tRR6wl241L3GHwFMjkznxZczGIaDCxKRASbXtHkvynE2Twtl/scgDPK/sd3udvcX02cOi/UhCKJby+mCkFpQM0hBi54VhKg1ZzutRn823ytHNAAJKjqWzVvB1RYkwEIx0PoDgUOvT2DEQnPBInWDfiqMbdKJpjt8xRuPcfAhYGib37N0nfHUKcpvxo/3h2Gv70946lHRmUwNxuWfkce5aNqBep0wl6GwD6xOqv8EBvbdX+ZDQyWK1ZgFcRiykZJhowybg/CPcZ4ZFeMlaG6GGR5sF25E2EUOLgZyB6GupkiLcN4hUCm/uGsQwjSK2If1L9s7e4nexQ3BPKyht7xbSWDfn5/rebcvzZQQq74pJoTRe3w/M9oDFKS7mLlc4eLTeAtZ0lYDZ0mAXX+hfYKrlE23/ARcWlGzUAwAA", true)]
        [MetadataLocationAttribute("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Regs\MatBalance.metadata")]
        [MetadataItemAttribute(typeof(MatBalanceReg), "7dde82fb-0a80-490c-b1ac-11f4c3d5c6bc", "")]
        [TableAttribute("MatBalanceReg", IsColumnAttributeRequired=true)]
        public class MatBalanceReg : IAny, Ragtime.AccReg.IItem {
            private Guid ΞId;
            private Ragtime.AccReg.ItemType ΞItemType;
            private Guid ΞOwnerRef;
            private Ragtime.RefObject.IReferencable ΞOwner;
            private Guid ΞOwnerTypeId;
            private string ΞOwnerTypeCaption;
            private int ΞOwnerEdition;
            private Guid ΞTransitionRef;
            private DateTime ΞPeriod;
            private string ΞDocNo;
            private DateTime ΞDocDate;
            private DateTimeOffset ΞCreateDate;
            private Guid ΞCreateUserRef;
            private User ΞCreateUser;
            private string ΞComment;
            private string ΞOwnerStatusName;
            private Decimal ΞSummaTypeAware;
            private Decimal ΞQuantityTypeAware;
            private Guid ΞMatRef;
            private ref_cmn_Mat ΞMat;
            private Guid ΞOkeiRef;
            private ref_cmn_OKEI ΞOkei;
            private Decimal ΞQuantity;
            private Decimal ΞSumma;
            
            public static Ragtime.Metadata.AccReg Metadata { get { return Cataloque.GetItem<Ragtime.Metadata.AccReg>(typeof(MatBalanceReg), true); } }
            public Ragtime.Metadata.AccReg GetMetadata() { return Metadata; }
            
            [ColumnAttribute("Id", DataType=LinqToDB.DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0)]
            [ColumnDeclarationAttribute(Name="Id", DataType=LinqToDB.DataType.Guid)]
            public Guid Id {
                get { return ΞId; }
                set { ΞId = value; }
            }
            public static Field IdMetadata { get { return Metadata.Fields.Get("Id"); } }
            
            [ColumnAttribute("ItemType", DataType=LinqToDB.DataType.Int32, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="ItemType", DataType=LinqToDB.DataType.Int32)]
            public Ragtime.AccReg.ItemType ItemType {
                get { return ΞItemType; }
                set { ΞItemType = value; }
            }
            public static Field ItemTypeMetadata { get { return Metadata.Fields.Get("ItemType"); } }
            public string ItemTypePresentation { get { return PresentationService.Get(Guid.Parse("674fb734-f2bd-4a33-a5bb-2d689205ee55"), ItemType, null); } }
            
            [ColumnAttribute("OwnerRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="OwnerRef", DataType=LinqToDB.DataType.Guid)]
            public Guid OwnerRef {
                get { return ΞOwnerRef; }
                set { ΞOwnerRef = value; }
            }
            public static Field OwnerRefMetadata { get { return Metadata.Fields.Get("OwnerRef"); } }
            
            [AssociationAttribute(ThisKey="OwnerRef,OwnerTypeId", OtherKey="Ref,TypeId", CanBeNull=true)]
            public Ragtime.RefObject.IReferencable Owner {
                get { return CodeHelper.GetCached(OwnerRef, OwnerTypeId, ref ΞOwner); }
                set { CodeHelper.SetCached(ref ΞOwner, value, a => OwnerRef = a, a => OwnerTypeId = a); }
            }
            public string OwnerPresentation { get { return PresentationService.Get(OwnerTypeId, OwnerRef, null); } }
            
            [ColumnAttribute("OwnerTypeId", DataType=LinqToDB.DataType.Guid, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="OwnerTypeId", DataType=LinqToDB.DataType.Guid)]
            public Guid OwnerTypeId {
                get { return ΞOwnerTypeId; }
                set { ΞOwnerTypeId = value; }
            }
            public static Field OwnerTypeIdMetadata { get { return Metadata.Fields.Get("OwnerTypeId"); } }
            
            [ColumnAttribute("OwnerTypeCaption", DataType=LinqToDB.DataType.NVarChar, CanBeNull=true)]
            [ColumnDeclarationAttribute(Name="OwnerTypeCaption", DataType=LinqToDB.DataType.NVarChar, Length=50, Null=true)]
            public string OwnerTypeCaption {
                get { return ΞOwnerTypeCaption; }
                set { ΞOwnerTypeCaption = value; }
            }
            public static Field OwnerTypeCaptionMetadata { get { return Metadata.Fields.Get("OwnerTypeCaption"); } }
            
            [ColumnAttribute("OwnerEdition", DataType=LinqToDB.DataType.Int32, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="OwnerEdition", DataType=LinqToDB.DataType.Int32)]
            public int OwnerEdition {
                get { return ΞOwnerEdition; }
                set { ΞOwnerEdition = value; }
            }
            public static Field OwnerEditionMetadata { get { return Metadata.Fields.Get("OwnerEdition"); } }
            
            [ColumnAttribute("TransitionRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="TransitionRef", DataType=LinqToDB.DataType.Guid)]
            [DoNotUseAttribute("Чтобы разрешить использование TransitionRef укажите UseTransitionRef='true' в метаданных регистра накоплений")]
            public Guid TransitionRef {
                get { return ΞTransitionRef; }
                set { ΞTransitionRef = value; }
            }
            public static Field TransitionRefMetadata { get { return Metadata.Fields.Get("TransitionRef"); } }
            
            [ColumnAttribute("Period", DataType=LinqToDB.DataType.Date, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="Period", DataType=LinqToDB.DataType.Date)]
            public DateTime Period {
                get { return ΞPeriod; }
                set { ΞPeriod = value; }
            }
            public static Field PeriodMetadata { get { return Metadata.Fields.Get("Period"); } }
            
            [ColumnAttribute("DocNo", DataType=LinqToDB.DataType.NVarChar, CanBeNull=true)]
            [ColumnDeclarationAttribute(Name="DocNo", DataType=LinqToDB.DataType.NVarChar, Length=30, Null=true)]
            public string DocNo {
                get { return ΞDocNo; }
                set { ΞDocNo = value; }
            }
            public static Field DocNoMetadata { get { return Metadata.Fields.Get("DocNo"); } }
            
            [ColumnAttribute("DocDate", DataType=LinqToDB.DataType.Date, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="DocDate", DataType=LinqToDB.DataType.Date)]
            public DateTime DocDate {
                get { return ΞDocDate; }
                set { ΞDocDate = value; }
            }
            public static Field DocDateMetadata { get { return Metadata.Fields.Get("DocDate"); } }
            
            [ColumnAttribute("CreateDate", DataType=LinqToDB.DataType.DateTimeOffset, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="CreateDate", DataType=LinqToDB.DataType.DateTimeOffset)]
            public DateTimeOffset CreateDate {
                get { return ΞCreateDate; }
                set { ΞCreateDate = value; }
            }
            public static Field CreateDateMetadata { get { return Metadata.Fields.Get("CreateDate"); } }
            
            [ColumnAttribute("CreateUserRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="CreateUserRef", DataType=LinqToDB.DataType.Guid)]
            public Guid CreateUserRef {
                get { return ΞCreateUserRef; }
                set { ΞCreateUserRef = value; }
            }
            public static Field CreateUserRefMetadata { get { return Metadata.Fields.Get("CreateUserRef"); } }
            
            [AssociationAttribute(ThisKey="CreateUserRef", OtherKey="Ref", CanBeNull=true)]
            public User CreateUser {
                get { return CodeHelper.GetCached(CreateUserRef, ref ΞCreateUser); }
                set { CodeHelper.SetCached(ref ΞCreateUser, value, a => CreateUserRef = a); }
            }
            public string CreateUserPresentation { get { return PresentationService.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef, null); } }
            
            [ColumnAttribute("Comment", DataType=LinqToDB.DataType.NVarChar, CanBeNull=true)]
            [ColumnDeclarationAttribute(Name="Comment", DataType=LinqToDB.DataType.NVarChar, Length=100, Null=true)]
            public string Comment {
                get { return ΞComment; }
                set { ΞComment = value; }
            }
            public static Field CommentMetadata { get { return Metadata.Fields.Get("Comment"); } }
            
            [ColumnAttribute("OwnerStatusName", DataType=LinqToDB.DataType.NVarChar, CanBeNull=true)]
            [ColumnDeclarationAttribute(Name="OwnerStatusName", DataType=LinqToDB.DataType.NVarChar, Length=100, Null=true)]
            public string OwnerStatusName {
                get { return ΞOwnerStatusName; }
                set { ΞOwnerStatusName = value; }
            }
            public static Field OwnerStatusNameMetadata { get { return Metadata.Fields.Get("OwnerStatusName"); } }
            
            [ExpressionMethodAttribute("ΞSummaTypeAwareExpression")]
            [VirtualFieldAttribute(null, null)]
            public Decimal SummaTypeAware {
                get { return GetHasValue(0) ? ΞSummaTypeAware : ΞSummaTypeAwareLambda(this); }
                set { ΞSummaTypeAware = value; SetHasValue(0); }
            }
            private static Expression<Func<MatBalanceReg, Decimal>> ΞSummaTypeAwareExpression() { var _ = Expression.Parameter(typeof(MatBalanceReg), "_"); return Expression.Lambda<Func<MatBalanceReg, Decimal>>(Expression.Condition(Expression.Equal(Expression.Convert(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_ItemType")), typeof(Int32)), Expression.Constant(1, typeof(int))), Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_Summa")), Expression.Condition(Expression.Equal(Expression.Convert(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_ItemType")), typeof(Int32)), Expression.Constant(2, typeof(int))), Expression.Negate(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_Summa")), typeof(Decimal).GetMethod("op_UnaryNegation")), Expression.Constant(new Decimal(0), typeof(Decimal)))), _); }
            private static Func<MatBalanceReg, Decimal> ΞSummaTypeAwareLambda { get { return a => a.ItemType == Ragtime.AccReg.ItemType.Receipt ? a.Summa : a.ItemType == Ragtime.AccReg.ItemType.Expence ? -a.Summa : 0M; } }
            public static Field SummaTypeAwareMetadata { get { return Metadata.Fields.Get("SummaTypeAware"); } }
            
            [ExpressionMethodAttribute("ΞQuantityTypeAwareExpression")]
            [VirtualFieldAttribute(null, null)]
            public Decimal QuantityTypeAware {
                get { return GetHasValue(1) ? ΞQuantityTypeAware : ΞQuantityTypeAwareLambda(this); }
                set { ΞQuantityTypeAware = value; SetHasValue(1); }
            }
            private static Expression<Func<MatBalanceReg, Decimal>> ΞQuantityTypeAwareExpression() { var _ = Expression.Parameter(typeof(MatBalanceReg), "_"); return Expression.Lambda<Func<MatBalanceReg, Decimal>>(Expression.Condition(Expression.Equal(Expression.Convert(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_ItemType")), typeof(Int32)), Expression.Constant(1, typeof(int))), Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_Quantity")), Expression.Condition(Expression.Equal(Expression.Convert(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_ItemType")), typeof(Int32)), Expression.Constant(2, typeof(int))), Expression.Negate(Expression.Property(_, typeof(MatBalanceReg).GetMethod("get_Quantity")), typeof(Decimal).GetMethod("op_UnaryNegation")), Expression.Constant(new Decimal(0), typeof(Decimal)))), _); }
            private static Func<MatBalanceReg, Decimal> ΞQuantityTypeAwareLambda { get { return a => a.ItemType == Ragtime.AccReg.ItemType.Receipt ? a.Quantity : a.ItemType == Ragtime.AccReg.ItemType.Expence ? -a.Quantity : 0M; } }
            public static Field QuantityTypeAwareMetadata { get { return Metadata.Fields.Get("QuantityTypeAware"); } }
            
            [ColumnAttribute("MatRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="MatRef", DataType=LinqToDB.DataType.Guid)]
            public Guid MatRef {
                get { return ΞMatRef; }
                set { ΞMatRef = value; }
            }
            public static Field MatRefMetadata { get { return Metadata.Fields.Get("MatRef"); } }
            
            [AssociationAttribute(ThisKey="MatRef", OtherKey="Ref", CanBeNull=true)]
            public ref_cmn_Mat Mat {
                get { return CodeHelper.GetCached(MatRef, ref ΞMat); }
                set { CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); }
            }
            public string MatPresentation { get { return PresentationService.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef, null); } }
            
            [ExpressionMethodAttribute("ΞOkeiRefExpression")]
            [VirtualFieldAttribute("Mat.OkeiRef", "MatRef")]
            public Guid OkeiRef {
                get { return GetHasValue(2) ? ΞOkeiRef : ΞOkeiRefLambda(this); }
                set { ΞOkeiRef = value; SetHasValue(2); }
            }
            private static Expression<Func<MatBalanceReg, Guid>> ΞOkeiRefExpression() { return _ => _.Mat.OkeiRef; }
            private static Func<MatBalanceReg, Guid> ΞOkeiRefLambda { get { return a => a.Mat.OkeiRef; } }
            public static Field OkeiRefMetadata { get { return Metadata.Fields.Get("OkeiRef"); } }
            
            [ExpressionMethodAttribute("ΞOkeiExpression")]
            public ref_cmn_OKEI Okei {
                get { return CodeHelper.GetCached(OkeiRef, ref ΞOkei); }
                set { CodeHelper.SetCached(ref ΞOkei, value, a => OkeiRef = a); }
            }
            private static Expression<Func<MatBalanceReg, ref_cmn_OKEI>> ΞOkeiExpression() { return _ => _.Mat.Okei; }
            public string OkeiPresentation { get { return PresentationService.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef, null); } }
            
            [ColumnAttribute("Quantity", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="Quantity", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
            public Decimal Quantity {
                get { return ΞQuantity; }
                set { ΞQuantity = value; }
            }
            public static Field QuantityMetadata { get { return Metadata.Fields.Get("Quantity"); } }
            
            [ColumnAttribute("Summa", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
            [ColumnDeclarationAttribute(Name="Summa", DataType=LinqToDB.DataType.Money)]
            public Decimal Summa {
                get { return ΞSumma; }
                set { ΞSumma = value; }
            }
            public static Field SummaMetadata { get { return Metadata.Fields.Get("Summa"); } }
            
            private BitVector32 ΞHasValue = new BitVector32();
            private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
            private void SetHasValue(int flag, bool value = true) { ΞHasValue[1 << flag] = value; }
            
            public MatBalanceReg() {}
            
            public static ITable<MatBalanceReg> Table() {
                return Database.GetTable<MatBalanceReg>();
            }
            public static ITable<T> Table<T>() where T: MatBalanceReg {
                return Database.GetTable<T>();
            }
            public static ITable<MatBalanceReg> Table(bool withCalculatedFields) {
                var result = Table();
                return result;
            }
            public static UnsecuredGuard Guard {
                get { return new UnsecuredGuard(); }
            }
            public static IQueryable<MatBalanceReg> PermittedRecords() { return Records(); }
            public static IQueryable<MatBalanceReg> Records() { return Table(true); }
            public static IQueryable<MatBalanceReg> Records(IRefObject owner) { return Records().Where(_ => _.OwnerTypeId == owner.GetMetadata().Id && _.OwnerRef == owner.Ref); }
            public static List<MatBalanceReg> GetMotion(IRefObject owner, Predicate<MatBalanceReg> predicate) { return new Ragtime.AccReg.Writer<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Load(owner, predicate); }
            public static void Mutate(Mutation mutation) {
                Complete(mutation);
                Validate(mutation);
                using (var transactionScope = Database.Current.EnterTransaction(IsolationLevel.Unspecified)) { new Ragtime.AccReg.Writer<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Mutate(mutation); transactionScope.Commit(); }
            }
            public static void Complete(Mutation mutation) {
                if(mutation.Records != null) {
                    new Ragtime.AccReg.Writer<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Complete(mutation);
                    ApplyRules(mutation);
                }
            }
            public static void ApplyRules(Mutation mutation) {
                if(mutation.Records != null) {
                    foreach(var row in mutation.Records) {
                        if(NullOrEmpty.IsNullOrEmpty(row.Id)) row.Id = DbId.New();
                        if(row.OwnerTypeCaption != null && row.OwnerTypeCaption.Length > 50) row.OwnerTypeCaption = row.OwnerTypeCaption.Substring(0, 50);
                        if(NullOrEmpty.IsNotNull(row.Period)) row.Period = DateUtils.Truncate(row.Period, Ragtime.DateGranularity.Day);
                        if(row.DocNo != null && row.DocNo.Length > 30) row.DocNo = row.DocNo.Substring(0, 30);
                        if(row.Comment != null && row.Comment.Length > 100) row.Comment = row.Comment.Substring(0, 100);
                        if(row.OwnerStatusName != null && row.OwnerStatusName.Length > 100) row.OwnerStatusName = row.OwnerStatusName.Substring(0, 100);
                    }
                }
            }
            public static void Validate(Mutation mutation) {
                if(mutation.Records != null) {
                    if(mutation.Owner is IHasEditions) OperationError.ThrowIf((mutation.Owner as IHasEditions).IsOldEdition, "6DA2976166DE.MatBalanceReg", "mutation.Owner.IsOldEdition");
                    foreach(var row in mutation.Records) {
                        ApplicationError.ThrowIf(row.OwnerTypeCaption != null && row.OwnerTypeCaption.Length > 50, () => @"Поле 'Тип документа' слишком длинное. ");
                        ApplicationError.ThrowIf(row.DocNo != null && row.DocNo.Length > 30, () => @"Поле '№ документа' слишком длинное. ");
                        ApplicationError.ThrowIf(row.Comment != null && row.Comment.Length > 100, () => @"Поле 'Комментарий' слишком длинное. ");
                        ApplicationError.ThrowIf(row.OwnerStatusName != null && row.OwnerStatusName.Length > 100, () => @"Поле 'Статус документа' слишком длинное. ");
                    }
                }
            }
            public static void Truncate() {
                Database.Execute("TRUNCATE TABLE [MatBalanceReg]");
                Database.Execute("TRUNCATE TABLE [MatBalanceReg_Totals]");
            }
            public static void _RecalcTotals() { new Ragtime.AccReg.TotalsWriter<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Recreate(); }
            public static void _Rewrite(IEnumerable<MatBalanceReg.Mutation> mutations, bool ignoreTotals) { foreach(var mutation in mutations) Complete(mutation); new Ragtime.AccReg.Rewriter<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Rewrite(mutations, ignoreTotals); }
            public static List<MatBalanceReg> _Load(IEnumerable<MatBalanceReg.Mutation> mutations, Predicate<MatBalanceReg> predicate) { return new Ragtime.AccReg.Rewriter<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Load(mutations, predicate); }
            public static List<MatBalanceReg> _Aggregate(IEnumerable<MatBalanceReg> motion) { return new Ragtime.AccReg.Writer<MatBalanceReg, MatBalanceReg.TotalsRecord>(new Assistent()).Aggregate(motion, null); }
            
            private static void Copy(MatBalanceReg.TurnoverRecord from, MatBalanceReg to) {
                to.MatRef = from.MatRef;
                to.Summa = from.Summa;
                to.Quantity = from.Quantity;
            }
            private static void Copy(MatBalanceReg.BalanceRecord from, MatBalanceReg to) {
                to.MatRef = from.MatRef;
                to.Summa = from.Summa;
                to.Quantity = from.Quantity;
            }
            public MatBalanceReg Clone() { return (MatBalanceReg)MemberwiseClone(); }
            
            [InitAttribute]
            private static void ΞApiInitΞ() {}
            
            [MetadataAttribute(typeof(MatBalanceReg), "TurnoverRecord", false)]
            [GeneratedCodeAttribute("Ragtime", "0")]
            [MetadataLocationAttribute("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Regs\MatBalance.metadata")]
            [MetadataItemAttribute(typeof(MatBalanceReg), "1d636179-2633-f0ff-cbea-34d4c02f4865", "TurnoverRecord")]
            [TableAttribute("TurnoverRecord", IsColumnAttributeRequired=true)]
            public class TurnoverRecord {
                private Guid ΞMatRef;
                private ref_cmn_Mat ΞMat;
                private Decimal ΞSumma;
                private Decimal ΞQuantity;
                private Decimal ΞSummaReceipt;
                private Decimal ΞSummaExpence;
                private Decimal ΞQuantityReceipt;
                private Decimal ΞQuantityExpence;
                private Guid ΞOkeiRef;
                private ref_cmn_OKEI ΞOkei;
                
                public static DataClass Metadata { get { return MatBalanceReg.Metadata.TurnoverRecord; } }
                public DataClass GetMetadata() { return Metadata; }
                
                [ColumnAttribute("MatRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0)]
                [ColumnDeclarationAttribute(Name="MatRef", DataType=LinqToDB.DataType.Guid)]
                public Guid MatRef {
                    get { return ΞMatRef; }
                    set { ΞMatRef = value; }
                }
                public static Field MatRefMetadata { get { return Metadata.Fields.Get("MatRef"); } }
                
                [AssociationAttribute(ThisKey="MatRef", OtherKey="Ref", CanBeNull=true)]
                public ref_cmn_Mat Mat {
                    get { return CodeHelper.GetCached(MatRef, ref ΞMat); }
                    set { CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); }
                }
                public string MatPresentation { get { return PresentationService.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef, null); } }
                
                [ColumnAttribute("Summa", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Summa", DataType=LinqToDB.DataType.Money)]
                public Decimal Summa {
                    get { return ΞSumma; }
                    set { ΞSumma = value; }
                }
                public static Field SummaMetadata { get { return Metadata.Fields.Get("Summa"); } }
                
                [ColumnAttribute("Quantity", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Quantity", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal Quantity {
                    get { return ΞQuantity; }
                    set { ΞQuantity = value; }
                }
                public static Field QuantityMetadata { get { return Metadata.Fields.Get("Quantity"); } }
                
                [ColumnAttribute("SummaReceipt", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="SummaReceipt", DataType=LinqToDB.DataType.Money)]
                public Decimal SummaReceipt {
                    get { return ΞSummaReceipt; }
                    set { ΞSummaReceipt = value; }
                }
                public static Field SummaReceiptMetadata { get { return Metadata.Fields.Get("SummaReceipt"); } }
                
                [ColumnAttribute("SummaExpence", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="SummaExpence", DataType=LinqToDB.DataType.Money)]
                public Decimal SummaExpence {
                    get { return ΞSummaExpence; }
                    set { ΞSummaExpence = value; }
                }
                public static Field SummaExpenceMetadata { get { return Metadata.Fields.Get("SummaExpence"); } }
                
                [ColumnAttribute("QuantityReceipt", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="QuantityReceipt", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal QuantityReceipt {
                    get { return ΞQuantityReceipt; }
                    set { ΞQuantityReceipt = value; }
                }
                public static Field QuantityReceiptMetadata { get { return Metadata.Fields.Get("QuantityReceipt"); } }
                
                [ColumnAttribute("QuantityExpence", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="QuantityExpence", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal QuantityExpence {
                    get { return ΞQuantityExpence; }
                    set { ΞQuantityExpence = value; }
                }
                public static Field QuantityExpenceMetadata { get { return Metadata.Fields.Get("QuantityExpence"); } }
                
                [ExpressionMethodAttribute("ΞOkeiRefExpression")]
                [VirtualFieldAttribute("Mat.OkeiRef", "MatRef")]
                public Guid OkeiRef {
                    get { return GetHasValue(0) ? ΞOkeiRef : ΞOkeiRefLambda(this); }
                    set { ΞOkeiRef = value; SetHasValue(0); }
                }
                private static Expression<Func<MatBalanceReg.TurnoverRecord, Guid>> ΞOkeiRefExpression() { return _ => _.Mat.OkeiRef; }
                private static Func<MatBalanceReg.TurnoverRecord, Guid> ΞOkeiRefLambda { get { return a => a.Mat.OkeiRef; } }
                public static Field OkeiRefMetadata { get { return Metadata.Fields.Get("OkeiRef"); } }
                
                [ExpressionMethodAttribute("ΞOkeiExpression")]
                public ref_cmn_OKEI Okei {
                    get { return CodeHelper.GetCached(OkeiRef, ref ΞOkei); }
                    set { CodeHelper.SetCached(ref ΞOkei, value, a => OkeiRef = a); }
                }
                private static Expression<Func<MatBalanceReg.TurnoverRecord, ref_cmn_OKEI>> ΞOkeiExpression() { return _ => _.Mat.Okei; }
                public string OkeiPresentation { get { return PresentationService.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef, null); } }
                
                private BitVector32 ΞHasValue = new BitVector32();
                private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
                private void SetHasValue(int flag, bool value = true) { ΞHasValue[1 << flag] = value; }
            }
            
            [MetadataAttribute(typeof(MatBalanceReg), "BalanceRecord", false)]
            [GeneratedCodeAttribute("Ragtime", "0")]
            [MetadataLocationAttribute("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Regs\MatBalance.metadata")]
            [MetadataItemAttribute(typeof(MatBalanceReg), "aea583d4-052e-a02f-f025-15b686cf2c47", "BalanceRecord")]
            [TableAttribute("BalanceRecord", IsColumnAttributeRequired=true)]
            public class BalanceRecord {
                private Guid ΞMatRef;
                private ref_cmn_Mat ΞMat;
                private Decimal ΞSumma;
                private Decimal ΞQuantity;
                private Guid ΞOkeiRef;
                private ref_cmn_OKEI ΞOkei;
                
                public static DataClass Metadata { get { return MatBalanceReg.Metadata.BalanceRecord; } }
                public DataClass GetMetadata() { return Metadata; }
                
                [ColumnAttribute("MatRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0)]
                [ColumnDeclarationAttribute(Name="MatRef", DataType=LinqToDB.DataType.Guid)]
                public Guid MatRef {
                    get { return ΞMatRef; }
                    set { ΞMatRef = value; }
                }
                public static Field MatRefMetadata { get { return Metadata.Fields.Get("MatRef"); } }
                
                [AssociationAttribute(ThisKey="MatRef", OtherKey="Ref", CanBeNull=true)]
                public ref_cmn_Mat Mat {
                    get { return CodeHelper.GetCached(MatRef, ref ΞMat); }
                    set { CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); }
                }
                public string MatPresentation { get { return PresentationService.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef, null); } }
                
                [ColumnAttribute("Summa", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Summa", DataType=LinqToDB.DataType.Money)]
                public Decimal Summa {
                    get { return ΞSumma; }
                    set { ΞSumma = value; }
                }
                public static Field SummaMetadata { get { return Metadata.Fields.Get("Summa"); } }
                
                [ColumnAttribute("Quantity", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Quantity", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal Quantity {
                    get { return ΞQuantity; }
                    set { ΞQuantity = value; }
                }
                public static Field QuantityMetadata { get { return Metadata.Fields.Get("Quantity"); } }
                
                [ExpressionMethodAttribute("ΞOkeiRefExpression")]
                [VirtualFieldAttribute("Mat.OkeiRef", "MatRef")]
                public Guid OkeiRef {
                    get { return GetHasValue(0) ? ΞOkeiRef : ΞOkeiRefLambda(this); }
                    set { ΞOkeiRef = value; SetHasValue(0); }
                }
                private static Expression<Func<MatBalanceReg.BalanceRecord, Guid>> ΞOkeiRefExpression() { return _ => _.Mat.OkeiRef; }
                private static Func<MatBalanceReg.BalanceRecord, Guid> ΞOkeiRefLambda { get { return a => a.Mat.OkeiRef; } }
                public static Field OkeiRefMetadata { get { return Metadata.Fields.Get("OkeiRef"); } }
                
                [ExpressionMethodAttribute("ΞOkeiExpression")]
                public ref_cmn_OKEI Okei {
                    get { return CodeHelper.GetCached(OkeiRef, ref ΞOkei); }
                    set { CodeHelper.SetCached(ref ΞOkei, value, a => OkeiRef = a); }
                }
                private static Expression<Func<MatBalanceReg.BalanceRecord, ref_cmn_OKEI>> ΞOkeiExpression() { return _ => _.Mat.Okei; }
                public string OkeiPresentation { get { return PresentationService.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef, null); } }
                
                private BitVector32 ΞHasValue = new BitVector32();
                private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
                private void SetHasValue(int flag, bool value = true) { ΞHasValue[1 << flag] = value; }
            }
            
            [MetadataAttribute(typeof(MatBalanceReg), "TotalsRecord", false)]
            [GeneratedCodeAttribute("Ragtime", "0")]
            [MetadataLocationAttribute("MyFirstApplication.Main", "Regs.MatBalanceReg", "Regs.MatBalanceReg", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Regs\MatBalance.metadata")]
            [MetadataItemAttribute(typeof(MatBalanceReg), "14d582d2-79e6-b440-3932-778f875e93b9", "TotalsRecord")]
            [TableAttribute("MatBalanceReg_Totals", IsColumnAttributeRequired=true)]
            public class TotalsRecord: Ragtime.AccReg.ITotalsItem {
                private DateTime ΞPeriod;
                private Guid ΞMatRef;
                private ref_cmn_Mat ΞMat;
                private Decimal ΞSumma;
                private Decimal ΞQuantity;
                private Decimal ΞSummaReceipt;
                private Decimal ΞSummaExpence;
                private Decimal ΞQuantityReceipt;
                private Decimal ΞQuantityExpence;
                
                public static DataClass Metadata { get { return MatBalanceReg.Metadata.TotalsRecord; } }
                public DataClass GetMetadata() { return Metadata; }
                
                [ColumnAttribute("Period", DataType=LinqToDB.DataType.Date, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=1)]
                [ColumnDeclarationAttribute(Name="Period", DataType=LinqToDB.DataType.Date)]
                public DateTime Period {
                    get { return ΞPeriod; }
                    set { ΞPeriod = value; }
                }
                public static Field PeriodMetadata { get { return Metadata.Fields.Get("Period"); } }
                
                [ColumnAttribute("MatRef", DataType=LinqToDB.DataType.Guid, CanBeNull=false, IsPrimaryKey=true, PrimaryKeyOrder=0)]
                [ColumnDeclarationAttribute(Name="MatRef", DataType=LinqToDB.DataType.Guid)]
                public Guid MatRef {
                    get { return ΞMatRef; }
                    set { ΞMatRef = value; }
                }
                public static Field MatRefMetadata { get { return Metadata.Fields.Get("MatRef"); } }
                
                [AssociationAttribute(ThisKey="MatRef", OtherKey="Ref", CanBeNull=true)]
                public ref_cmn_Mat Mat {
                    get { return CodeHelper.GetCached(MatRef, ref ΞMat); }
                    set { CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); }
                }
                public string MatPresentation { get { return PresentationService.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef, null); } }
                
                [ColumnAttribute("Summa", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Summa", DataType=LinqToDB.DataType.Money)]
                public Decimal Summa {
                    get { return ΞSumma; }
                    set { ΞSumma = value; }
                }
                public static Field SummaMetadata { get { return Metadata.Fields.Get("Summa"); } }
                
                [ColumnAttribute("Quantity", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="Quantity", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal Quantity {
                    get { return ΞQuantity; }
                    set { ΞQuantity = value; }
                }
                public static Field QuantityMetadata { get { return Metadata.Fields.Get("Quantity"); } }
                
                [ColumnAttribute("SummaReceipt", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="SummaReceipt", DataType=LinqToDB.DataType.Money)]
                public Decimal SummaReceipt {
                    get { return ΞSummaReceipt; }
                    set { ΞSummaReceipt = value; }
                }
                public static Field SummaReceiptMetadata { get { return Metadata.Fields.Get("SummaReceipt"); } }
                
                [ColumnAttribute("SummaExpence", DataType=LinqToDB.DataType.Money, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="SummaExpence", DataType=LinqToDB.DataType.Money)]
                public Decimal SummaExpence {
                    get { return ΞSummaExpence; }
                    set { ΞSummaExpence = value; }
                }
                public static Field SummaExpenceMetadata { get { return Metadata.Fields.Get("SummaExpence"); } }
                
                [ColumnAttribute("QuantityReceipt", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="QuantityReceipt", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal QuantityReceipt {
                    get { return ΞQuantityReceipt; }
                    set { ΞQuantityReceipt = value; }
                }
                public static Field QuantityReceiptMetadata { get { return Metadata.Fields.Get("QuantityReceipt"); } }
                
                [ColumnAttribute("QuantityExpence", DataType=LinqToDB.DataType.Decimal, CanBeNull=false)]
                [ColumnDeclarationAttribute(Name="QuantityExpence", DataType=LinqToDB.DataType.Decimal, Precision=18, Scale=5)]
                public Decimal QuantityExpence {
                    get { return ΞQuantityExpence; }
                    set { ΞQuantityExpence = value; }
                }
                public static Field QuantityExpenceMetadata { get { return Metadata.Fields.Get("QuantityExpence"); } }
                
                public MatBalanceReg.TotalsRecord Clone() { return (MatBalanceReg.TotalsRecord)MemberwiseClone(); }
            }
            
            public class Filter {
                public Guid? MatRef;
                public Guid? OwnerRef;
                public Guid? OwnerTypeId;
                public string DocNo;
            }
            
            [ServiceAttribute("Regs.MatBalanceReg")]
            internal class ΞDataServiceΞ {
                
                [MethodAttribute]
                public static void Query(Call call) {
                    var result = DynamicFilterHelper.Where(MatBalanceReg.PermittedRecords(), call.TryGetParam<DynamicFilter<MatBalanceReg>>("filter")).ToArray();
                    call.SetResult(result, new SerializerSettings(false, true));
                }
            }
            
            public class Mutation: Ragtime.AccReg.Mutation<MatBalanceReg> {}
            
            public class Balance: Ragtime.AccReg.Balance<MatBalanceReg, MatBalanceReg.BalanceRecord> {
                public MatBalanceReg.Balance AtStart(DateTime? value) { base.Period(value); return this; }
                public MatBalanceReg.Balance AtEnd(DateTime? value) { if (value.HasValue) { value = DateUtils.Increment(value.Value, Ragtime.DateGranularity.Day); } base.Period(value); return this; }
                public MatBalanceReg.Balance AtEnd() { base.Period(null); return this; }
                public MatBalanceReg.Balance MatRef(Guid? value) { base.Filter("MatRef", value); return this; }
                public MatBalanceReg.Balance MatRef(IEnumerable<Guid> value) { base.Filter("MatRef", value.Select(a => (object)a).ToArray()); return this; }
                public override ITable<MatBalanceReg.BalanceRecord> Run() { return base.Run(); }
            }
            public class Turnover: Ragtime.AccReg.Turnover<MatBalanceReg, MatBalanceReg.TurnoverRecord> {
                public MatBalanceReg.Turnover From(DateTime? value) { base.From(value); return this; }
                public MatBalanceReg.Turnover ToStart(DateTime? value) { base.To(value); return this; }
                public MatBalanceReg.Turnover ToEnd(DateTime? value) { if (value.HasValue) value = DateUtils.Increment(value.Value, Ragtime.DateGranularity.Day); base.To(value); return this; }
                public MatBalanceReg.Turnover MatRef(Guid? value) { base.Filter("MatRef", value); return this; }
                public MatBalanceReg.Turnover MatRef(IEnumerable<Guid> value) { base.Filter("MatRef", value.Select(a => (object)a).ToArray()); return this; }
                public override ITable<MatBalanceReg.TurnoverRecord> Run() { return base.Run(); }
            }
            
            private class Assistent: Ragtime.AccReg.IAssistent<MatBalanceReg, MatBalanceReg.TotalsRecord> {
                
                public IEnumerable<MatBalanceReg> OrderByDimensions(IEnumerable<MatBalanceReg> records) { return records.OrderBy(a => a.MatRef); }
                
                public IQueryable<MatBalanceReg> OrderByDimensions(IQueryable<MatBalanceReg> records) { return records.OrderBy(_ => _.MatRef); }
                
                public IQueryable<MatBalanceReg.TotalsRecord> GetTotals(MatBalanceReg dimensions) { return Database.GetTable<MatBalanceReg.TotalsRecord>().Where(_ => _.MatRef == dimensions.MatRef); }
                
                public MatBalanceReg.TotalsRecord NewTotal(DateTime period, MatBalanceReg dimensions) { return new MatBalanceReg.TotalsRecord { Period = period, MatRef = dimensions.MatRef }; }
                
                public MatBalanceReg.TotalsRecord CloneTotal(DateTime period, MatBalanceReg.TotalsRecord source, Boolean cloneTurnover) { var result = source.Clone(); result.Period = period; if(!(cloneTurnover)) { result.SummaReceipt = 0M; result.SummaExpence = 0M; result.QuantityReceipt = 0M; result.QuantityExpence = 0M; } return result; }
                
                public MatBalanceReg CloneMotion(MatBalanceReg source) { return source.Clone(); }
                
                public void AddExpence(MatBalanceReg.TotalsRecord target, MatBalanceReg source) { target.SummaExpence += source.Summa; target.QuantityExpence += source.Quantity; }
                
                public void AddReceipt(MatBalanceReg.TotalsRecord target, MatBalanceReg source) { target.SummaReceipt += source.Summa; target.QuantityReceipt += source.Quantity; }
                
                public void AddTurnover(MatBalanceReg.TotalsRecord target, MatBalanceReg.TotalsRecord source) { target.SummaExpence += source.SummaExpence; target.SummaReceipt += source.SummaReceipt; target.QuantityExpence += source.QuantityExpence; target.QuantityReceipt += source.QuantityReceipt; }
                
                public void AddBalance(MatBalanceReg.TotalsRecord target, MatBalanceReg source, int sign) { target.Summa += source.Summa * sign; target.Quantity += source.Quantity * sign; }
                
                public void AddBalance(MatBalanceReg.TotalsRecord target, MatBalanceReg.TotalsRecord source) { target.Summa += source.Summa; target.Quantity += source.Quantity; }
                
                public void AddMeasure(MatBalanceReg target, MatBalanceReg source) { target.Summa += source.Summa; target.Quantity += source.Quantity; }
                
                public void Invert(MatBalanceReg target) { target.Summa *= -1; target.Quantity *= -1; }
                
                public byte[] GetAggKey(MatBalanceReg m) { return new BinaryKeyBuilder().Append(m.Comment).Append((Int32)m.ItemType).Append(m.Period).Append(m.MatRef).Append(m.OwnerTypeId).Append(m.CreateUserRef).Build(); }
                
                public byte[] GetDimensionsKey(MatBalanceReg m) { return new BinaryKeyBuilder().Append(m.MatRef).Build(); }
                
                public byte[] GetDimensionsKey(MatBalanceReg.TotalsRecord t) { return new BinaryKeyBuilder().Append(t.MatRef).Build(); }
                
                public Boolean SameDimensions(MatBalanceReg a, MatBalanceReg b) { return a.MatRef == b.MatRef; }
                
                public Boolean IsEmpty(MatBalanceReg m) { return m.Summa == 0M && m.Quantity == 0M; }
            }
        }
}
