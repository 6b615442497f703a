using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.TableViewer;
using Ragtime.Reports.FastReport;

namespace Reports
{
	/// <metadata>4a0e0122-6131-4c52-8f05-122c3a1a039f</metadata>
	[GeneratedCode("Ragtime", "0"), Metadata("H4sIAAAAAAAACpWUy27TQBSGX2U0+7gU0iaR4lQ4boEFpYRULBCqRs4EjWp7jD2GZteWSl2wYFNYILGABWIZVa0ITZq8wvEr8AK8Asd2kjaTQGHjy8z837n8x/7VH1XX9jyXvOJhJKRv0mXjFiXcd2RL+C9MGqt2oUzXatUGD2SoyIOWSS1rfaNy1y4X7pRW7UKxUi8VrBVrpVC8XSnZxWK5vFxepWSTeTwKmMNNmmujfM2kT1nHEq5La9VtQeosUFlg+ARduIA+Xs/gErrJO0ruhTIOcOsEhnCRvIEBnMNlcpi8pWSpVt1iIfIUD2e5Dd6mBC9NaVJbOpExiUe2hfHXcA3+MhYhxxJVGPMshs0Uq7ssimZj3OesRQnSEfQNESNEdUnKucYcwg+scUNwtzVWo2BTUtLsBPgSqRBbPJvVz6MPBLUz1UI3y0TjYGJcq+gEq8DTCwF5yFTUFB6fA6bbGu0L9GC0qKQJ61prc7nOlIq5T2LPYxr5c5ba4CqtFneEx9w5wlbII+4rlur0rmlHJ97L19Hk5HipLn2FkGfP57I4TPbTRkFvYZV/Nn9MnPh/BfqHCXjIVDafWquHcIrm7U/nFm+WlLuREfL2juP5O6ibq/nRLhfzsPdwZqB132FgULK+F2AP8y8bEcZUoqEex8xXQnU01kdMrA+95BjOkwMcpFMY3uyZcPRR+prO4c12//esLE0N0p7zH07tN30n1wbeBAAA", true)]
	[MetadataLocation("MyFirstApplication.Main", "Reports.WayBill", "Reports.WayBill", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\WayBill.metadata")]
	[MetadataItem(typeof(WayBill), "bbef9ad8-376d-49c7-b5b5-4297d4488186", "")]
	public class WayBill: Ragtime.Reports.FastReport.Report, Ragtime.Reports.FastReport.IRuntime
	{
		public static Ragtime.Metadata.Report Metadata { get { return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Report>(typeof(WayBill), true); } }
		public Ragtime.Metadata.Report GetMetadata() { return Metadata; }

		private void SetData_WayBillHead(IEnumerable<WayBillHead> data, Action close) { ((Ragtime.Reports.FastReport.IRuntime)this).RegisterData(data, "WayBillHead", close); }

		public WayBill(Parameters parameters): base(Metadata, Template, parameters ?? new Parameters()) { }

		public Parameters GetParameters() { return GetParameters(true) as Parameters; }
		bool Ragtime.Reports.FastReport.IRuntime.Prepare(FastReport.Report report)
		{
			var runtime = this as Ragtime.Reports.FastReport.IRuntime;
			runtime.BeginPrepare(report);
			try
			{
				var localParameters = runtime.PrepareParameters(report);
				DoPrepare(report);
				runtime.PrepareParameters(report);
				runtime.RegisterData(report);
				runtime.PrepareReport(report);
				return true;
			}
			finally { runtime.EndPrepare(report); }
		}

		private void DoPrepare(FastReport.Report report)
		{
			var wayBill = GetParameters().WayBill;
			report.ReportInfo.Name = wayBill.Presentation;
			var wayBillHead = new List<WayBillHead>() {
				new WayBillHead() {
					DocDate = wayBill.DocDate,
					DocNo = wayBill.DocNo,
					Presentation = wayBill.Presentation,
					TotalSumma = wayBill.TotalSumma,
					Type = wayBill.Type,
					WayBillRows = wayBill.MatLines.Select(a => new WayBillHead.WayBillContent() {
						Mat = a.Mat,
						Okei = a.Okei,
						Price = a.Price,
						Quantity = a.Quantity,
						Summa = a.Summa }).ToArray()
				}
			};
			SetData_WayBillHead(wayBillHead, null);
		}

		public static Ragtime.Runtime.Resource Template = new Ragtime.Runtime.Resource(@"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\WayBill.frx");
		[Metadata(typeof(WayBill), "Parameters", true)]
		public class Parameters: Ragtime.Data.Parameters
		{
			private Guid ΞWayBillRef;
			private Docs.WayBill ΞWayBill;

			public static Ragtime.Metadata.Parameter.Collection Metadata { get { return Reports.WayBill.Metadata.AllParameters; } }

			public Guid WayBillRef { get { Requested.Add(WayBillRefMetadata); return ΞWayBillRef; } set { ΞWayBillRef = value; } }

			public string WayBillPresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("0a5c7cc1-52c3-400a-b0e8-aed6cabfcdb0"), WayBillRef); } }

			public Docs.WayBill WayBill { get { return Ragtime.CodeHelper.GetCached(WayBillRef, ref ΞWayBill); } set { Ragtime.CodeHelper.SetCached(ref ΞWayBill, value, a => WayBillRef = a); } }

			public static Ragtime.Metadata.Parameter WayBillRefMetadata { get { return Metadata.Get("WayBillRef"); } }

			public override void Complete() { }
			public override void Validate() { ValidateRequired(Metadata); }

			public Ragtime.TableViewer.TableFilter GetFilter<T>() { return GetFilter<T>(Metadata); }
		}

		[GeneratedCode("Ragtime", "0"), Metadata(typeof(WayBill), "Records[WayBillHead]", false)]
		[MetadataLocation("MyFirstApplication.Main", "Reports.WayBill", "Reports.WayBill", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\WayBill.metadata")]
		[MetadataItem(typeof(WayBill), "363ba0b7-3027-c909-cd35-456d6b995f2f", "Records[WayBillHead]")]
		[Table("WayBillHead", IsColumnAttributeRequired = true)]
		public class WayBillHead
		{
			private string ΞDocNo;
			private DateTime ΞDocDate;
			private Docs.WayBillType ΞType;
			private decimal ΞTotalSumma;
			private string ΞPresentation;
			private WayBillContent[] ΞWayBillRows;

			public static Ragtime.Metadata.DataClass Metadata { get { return WayBill.Metadata.Records.Get("WayBillHead"); } }
			public Ragtime.Metadata.DataClass GetMetadata() { return Metadata; }

			[Column("DocNo", CanBeNull = true, DataType = DataType.NVarChar)]
			[ColumnDeclaration(Name = "DocNo", DataType = DataType.NVarChar, Length = 30, Null = true)]
			public string DocNo { get { return ΞDocNo; } set { ΞDocNo = value; } }
			public static Ragtime.Metadata.Field DocNoMetadata { get { return Metadata.Fields.Get("DocNo"); } }

			[Column("DocDate", CanBeNull = false, DataType = DataType.DateTime2)]
			[ColumnDeclaration(Name = "DocDate", DataType = DataType.DateTime2)]
			public DateTime DocDate { get { return ΞDocDate; } set { ΞDocDate = value; } }
			public static Ragtime.Metadata.Field DocDateMetadata { get { return Metadata.Fields.Get("DocDate"); } }

			[Column("Type", CanBeNull = false, DataType = DataType.Int16)]
			[ColumnDeclaration(Name = "Type", DataType = DataType.Int16)]
			public Docs.WayBillType Type { get { return ΞType; } set { ΞType = value; } }
			public static Ragtime.Metadata.Field TypeMetadata { get { return Metadata.Fields.Get("Type"); } }
			public string TypePresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("f515abdd-d008-4d4f-bef2-640d8bcfe754"), Type); } }

			[Column("TotalSumma", CanBeNull = false, DataType = DataType.Decimal)]
			[ColumnDeclaration(Name = "TotalSumma", DataType = DataType.Decimal, Precision = 18)]
			public decimal TotalSumma { get { return ΞTotalSumma; } set { ΞTotalSumma = value; } }
			public static Ragtime.Metadata.Field TotalSummaMetadata { get { return Metadata.Fields.Get("TotalSumma"); } }

			[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
			[ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 30, Null = true)]
			public string Presentation { get { return ΞPresentation; } set { ΞPresentation = value; } }
			public static Ragtime.Metadata.Field PresentationMetadata { get { return Metadata.Fields.Get("Presentation"); } }

			[Column("WayBillRows", CanBeNull = true, DataType = DataType.NVarChar)]
			[ColumnDeclaration(Name = "WayBillRows", DataType = DataType.NVarChar, Length = 4000, Null = true)]
			public WayBillContent[] WayBillRows { get { return ΞWayBillRows; } set { ΞWayBillRows = value; } }
			public static Ragtime.Metadata.Field WayBillRowsMetadata { get { return Metadata.Fields.Get("WayBillRows"); } }

			public static ITable<WayBillHead> Table() { return Ragtime.Data.Database.GetTable<WayBillHead>(); }
			public static ITable<T> Table<T>() where T: WayBillHead { return Ragtime.Data.Database.GetTable<T>(); }
			public static ITable<WayBillHead> Table(bool withCalculatedFields) { return Ragtime.Data.Database.GetTable<WayBillHead>(); }

			[GeneratedCode("Ragtime", "0"), Metadata(typeof(WayBill), "Records[WayBillHead].Children[WayBillContent]", false)]
			[MetadataLocation("MyFirstApplication.Main", "Reports.WayBill", "Reports.WayBill", @"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Reports\WayBill.metadata")]
			[MetadataItem(typeof(WayBill), "74cdcd61-7021-8c73-978e-ecb83be4491e", "Records[WayBillHead].Children[WayBillContent]")]
			[Table("WayBillContent", IsColumnAttributeRequired = true)]
			public class WayBillContent
			{
				private Guid ΞMatRef;
				private RefBooks.ref_cmn_Mat ΞMat;
				private Guid ΞOkeiRef;
				private RefBooks.ref_cmn_OKEI ΞOkei;
				private decimal ΞQuantity;
				private decimal ΞPrice;
				private decimal ΞSumma;

				public static Ragtime.Metadata.DataClass Metadata { get { return WayBill.Metadata.Records.Get("WayBillHead").Children.Get("WayBillContent"); } }
				public Ragtime.Metadata.DataClass GetMetadata() { return Metadata; }

				[Column("MatRef", CanBeNull = false, DataType = DataType.Guid)]
				[ColumnDeclaration(Name = "MatRef", DataType = DataType.Guid)]
				public Guid MatRef { get { return ΞMatRef; } set { ΞMatRef = value; } }
				public static Ragtime.Metadata.Field MatRefMetadata { get { return Metadata.Fields.Get("MatRef"); } }

				[Association(ThisKey = "MatRef", OtherKey = "Ref", CanBeNull = true)]
				public RefBooks.ref_cmn_Mat Mat { get { return Ragtime.CodeHelper.GetCached(MatRef, ref ΞMat); } set { Ragtime.CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); } }
				public string MatPresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef); } }

				[ExpressionMethod("ΞOkeiRefExpression")]
				[VirtualField("Mat.OkeiRef", "MatRef")]
				public Guid OkeiRef { get { if (GetHasValue(0)) return ΞOkeiRef; else { return ΞOkeiRefLambda(this); } } set { ΞOkeiRef = value; SetHasValue(0); } }
				private static Expression<Func<WayBillContent, Guid>> ΞOkeiRefExpression() { return @_ => @_.Mat.OkeiRef; }
				private static Func<WayBillContent, Guid> ΞOkeiRefLambda { get { return new Func<WayBillContent, Guid>(a => a.Mat.OkeiRef); } }
				public static Ragtime.Metadata.Field OkeiRefMetadata { get { return Metadata.Fields.Get("OkeiRef"); } }

				[ExpressionMethod("ΞOkeiExpression")]
				public RefBooks.ref_cmn_OKEI Okei { get { return Ragtime.CodeHelper.GetCached(OkeiRef, ref ΞOkei); } set { Ragtime.CodeHelper.SetCached(ref ΞOkei, value, a => OkeiRef = a); } }
				private static Expression<Func<WayBillContent, RefBooks.ref_cmn_OKEI>> ΞOkeiExpression() { return @_ => @_.Mat.Okei; }
				public string OkeiPresentation { get { return Ragtime.Presentation.Service.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef); } }

				[Column("Quantity", CanBeNull = false, DataType = DataType.Decimal)]
				[ColumnDeclaration(Name = "Quantity", DataType = DataType.Decimal, Precision = 18)]
				public decimal Quantity { get { return ΞQuantity; } set { ΞQuantity = value; } }
				public static Ragtime.Metadata.Field QuantityMetadata { get { return Metadata.Fields.Get("Quantity"); } }

				[Column("Price", CanBeNull = false, DataType = DataType.Decimal)]
				[ColumnDeclaration(Name = "Price", DataType = DataType.Decimal, Precision = 18)]
				public decimal Price { get { return ΞPrice; } set { ΞPrice = value; } }
				public static Ragtime.Metadata.Field PriceMetadata { get { return Metadata.Fields.Get("Price"); } }

				[Column("Summa", CanBeNull = false, DataType = DataType.Decimal)]
				[ColumnDeclaration(Name = "Summa", DataType = DataType.Decimal, Precision = 18)]
				public decimal Summa { get { return ΞSumma; } set { ΞSumma = value; } }
				public static Ragtime.Metadata.Field SummaMetadata { get { return Metadata.Fields.Get("Summa"); } }

	private BitVector32 ΞHasValue = default(BitVector32);
	private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
	private void SetHasValue(int flag, bool value = true) { ΞHasValue[1 << flag] = value; }

				public static ITable<WayBillContent> Table() { return Ragtime.Data.Database.GetTable<WayBillContent>(); }
				public static ITable<T> Table<T>() where T: WayBillContent { return Ragtime.Data.Database.GetTable<T>(); }
				public static ITable<WayBillContent> Table(bool withCalculatedFields) { return Ragtime.Data.Database.GetTable<WayBillContent>(); }
			}
		}

		[Metadata(typeof(WayBill), "DataSources", true)]
		private class DataSources
		{
		}
	}
}
