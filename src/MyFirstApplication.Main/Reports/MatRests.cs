using Ragtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using LinqToDB.Mapping;
using LinqToDB;
using RefBooks;

namespace Reports
{
	[Ragtime.Metadata.MetadataLocation("MyFirstApplication.Main", "Reports.MatRests", "Reports.MatRests", "C:\\Work\\MyFirstApplication\\MyFirstApplication.Main\\Src\\Reports\\MatRests.metadata")]
	[Ragtime.Metadata.MetadataItem(typeof(Reports.MatRests), "0a4f623f-e73a-47c6-aa27-bdde2e75d67a", "")]
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.Metadata("H4sIAAAAAAAACo2TzU7bQBDHX2W1dzsQaMwhDjKxg5DKV5qc0cpeVytir1mvEdySIMiBK1wq9QOeIKpARYGkr7B+kr5CxzFQxYmqHCzN2DO/mfnP+M/z7+rmWdBBp1TEjIcmXtVXMKKhyz0WfjZxIn1tA2/Wqk0acSHRjmfiFWu9USmvNTTHWLO0daNe0SyrbGhbtu2UHeODXTEsjPZIQOOIuNTEeW6cvzPxLpFNGoNfq7YZqpNITiurb2kv7ashPCP1hNTL1HxMu+pJDdWzmqifGG0LnkQQewPuKL2AoEc1TvvpNUalWvWACKggqXit1BA8sImkGLXOI/Azu8UC8NtM/1f4DqMmPUmYoDCdFAldCGvxJVDf1WQhDMJJvUPieFaDjyyE7zZ3sy5gjG42lhoiNQFnAMODHiBTg9GO95pZ516x6BfIesDIOYsEjfM1Al/PI0uz6dPCfgFwn4kLcnez3v0Wz1bmb3F+HOuC+kduEB5B3hxr/5iyeditetBhZb/Uiz7f03tKAfVJEiEPExJKJs8LwK+ZIGNob5DfwdsKPOqygHTmWG+YnbC4nOyW0stcreUY+wmMPQP5AY30loM4ofe/kUbAGMOOrxZxSu8XA3b+A9X+AkbpHI2uAwAA", true)]
	public class MatRests: Ragtime.Reports.FastReport.Report, Ragtime.Reports.FastReport.IRuntime
	{
		[Ragtime.Metadata.Metadata(typeof(Reports.MatRests), "Parameters", true)]
		public class Parameters: Ragtime.Data.Parameters
		{
			private DateTime ΞFromDate;
			private DateTime ΞToDate;

			public static Ragtime.Metadata.Parameter.Collection Metadata => Reports.MatRests.Metadata.AllParameters;

			public DateTime FromDate { set => ΞFromDate = value; get { Requested.Add(FromDateMetadata); return ΞFromDate; } }
			public static Ragtime.Metadata.Parameter FromDateMetadata => Metadata.Get("FromDate");

			public DateTime ToDate { set => ΞToDate = value; get { Requested.Add(ToDateMetadata); return ΞToDate; } }
			public static Ragtime.Metadata.Parameter ToDateMetadata => Metadata.Get("ToDate");

			public override void Complete()
			{
			}

			public override void Validate()
			{
				ValidateRequired(Reports.MatRests.Metadata.AllParameters);
			}

			public Ragtime.TableViewer.TableFilter GetFilter<T>()
			{
				return base.GetFilter<T>(Reports.MatRests.Metadata.AllParameters);
			}
		}

		[Ragtime.Metadata.MetadataItem(typeof(Reports.MatRests), "73b7448a-fe53-4283-b98e-af9db15f623b", "Records[MatRestLine]")]
		[Ragtime.Metadata.MetadataLocation("MyFirstApplication.Main", "Reports.MatRests", "Reports.MatRests", "C:\\Work\\MyFirstApplication\\MyFirstApplication.Main\\Src\\Reports\\MatRests.metadata")]
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		[Table(Name = "MatRestLine", IsColumnAttributeRequired = true)]
		[Ragtime.Metadata.Metadata(typeof(Reports.MatRests), "Records[MatRestLine]", false)]
		public class MatRestLine
		{
			private System.Collections.Specialized.BitVector32 ΞHasValue;
			private string ΞCode;
			private Guid ΞMatRef;
			private RefBooks.ref_cmn_Mat ΞMat;
			private Guid ΞOkeiRef;
			private RefBooks.ref_cmn_OKEI ΞOkei;
			private decimal ΞStartQuantity;
			private decimal ΞQuantityIn;
			private decimal ΞQuantityOut;
			private decimal ΞEndQuantity;

			public static Ragtime.Metadata.DataClass Metadata => Reports.MatRests.Metadata.Records.Get("MatRestLine");
			public Ragtime.Metadata.DataClass GetMetadata() => Metadata;

			[ExpressionMethod("ΞCodeExpression"), Ragtime.Metadata.VirtualField("Mat.Code", "MatRef")]
			public string Code { set { ΞCode = value; SetHasValue(0, true); } get => GetHasValue(0) ? ΞCode : ΞCodeLambda(this); }
			private static Expression<Func<MatRestLine, String>> ΞCodeExpression() { return _ => _.Mat.Code; }
			private static Func<MatRestLine, string> ΞCodeLambda => a => a.Mat.Code;
			public static Ragtime.Metadata.Field CodeMetadata => Metadata.Fields.Get("Code");

			[Column(Name = "MatRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
			[Ragtime.Data.ColumnDeclaration(Name = "MatRef", DataType = LinqToDB.DataType.Guid)]
			public Guid MatRef { set => ΞMatRef = value; get => ΞMatRef; }
			public static Ragtime.Metadata.Field MatRefMetadata => Metadata.Fields.Get("MatRef");

			[Association(ThisKey = "MatRef", OtherKey = "Ref", CanBeNull = true)]
			public RefBooks.ref_cmn_Mat Mat { set => CodeHelper.SetCached(ref ΞMat, value, a => MatRef = a); get => CodeHelper.GetCached(MatRef, ref ΞMat); }
			public string MatPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("b183f792-a4e8-4b08-907b-267725d86457"), MatRef);

			[ExpressionMethod("ΞOkeiRefExpression"), Ragtime.Metadata.VirtualField("Mat.OkeiRef", "MatRef")]
			public Guid OkeiRef { set { ΞOkeiRef = value; SetHasValue(1, true); } get => GetHasValue(1) ? ΞOkeiRef : ΞOkeiRefLambda(this); }
			private static Expression<Func<MatRestLine, Guid>> ΞOkeiRefExpression() { return _ => _.Mat.OkeiRef; }
			private static Func<MatRestLine, Guid> ΞOkeiRefLambda => a => a.Mat.OkeiRef;
			public static Ragtime.Metadata.Field OkeiRefMetadata => Metadata.Fields.Get("OkeiRef");

			[ExpressionMethod("ΞOkeiExpression")]
			public RefBooks.ref_cmn_OKEI Okei
			{
				set => CodeHelper.SetCached(ref ΞOkei, value, a => OkeiRef = a); get => CodeHelper.GetCached(OkeiRef, ref ΞOkei);
			}
			private static Expression<Func<MatRestLine, RefBooks.ref_cmn_OKEI>> ΞOkeiExpression() { return _ => _.Mat.Okei; }
			public string OkeiPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("3b879463-f03c-4940-a229-adfb0dfc3b97"), OkeiRef);

			[Column(Name = "StartQuantity", CanBeNull = false, DataType = LinqToDB.DataType.Decimal)]
			[Ragtime.Data.ColumnDeclaration(Name = "StartQuantity", DataType = LinqToDB.DataType.Decimal, Precision = 18)]
			public decimal StartQuantity { set => ΞStartQuantity = value; get => ΞStartQuantity; }
			public static Ragtime.Metadata.Field StartQuantityMetadata => Metadata.Fields.Get("StartQuantity");

			[Column(Name = "QuantityIn", CanBeNull = false, DataType = LinqToDB.DataType.Decimal)]
			[Ragtime.Data.ColumnDeclaration(Name = "QuantityIn", DataType = LinqToDB.DataType.Decimal, Precision = 18)]
			public decimal QuantityIn { set => ΞQuantityIn = value; get => ΞQuantityIn; }
			public static Ragtime.Metadata.Field QuantityInMetadata => Metadata.Fields.Get("QuantityIn");

			[Column(Name = "QuantityOut", CanBeNull = false, DataType = LinqToDB.DataType.Decimal)]
			[Ragtime.Data.ColumnDeclaration(Name = "QuantityOut", DataType = LinqToDB.DataType.Decimal, Precision = 18)]
			public decimal QuantityOut { set => ΞQuantityOut = value; get => ΞQuantityOut; }
			public static Ragtime.Metadata.Field QuantityOutMetadata => Metadata.Fields.Get("QuantityOut");

			[Column(Name = "EndQuantity", CanBeNull = false, DataType = LinqToDB.DataType.Decimal)]
			[Ragtime.Data.ColumnDeclaration(Name = "EndQuantity", DataType = LinqToDB.DataType.Decimal, Precision = 18)]
			public decimal EndQuantity { set => ΞEndQuantity = value; get => ΞEndQuantity; }
			public static Ragtime.Metadata.Field EndQuantityMetadata => Metadata.Fields.Get("EndQuantity");

			private bool GetHasValue(int flag) { return ΞHasValue[1 << flag]; }
			private void SetHasValue(int flag, bool value = true) { ΞHasValue[1 << flag] = value; }

			public static ITable<MatRestLine> Table() => Ragtime.Data.Database.GetTable<MatRestLine>();
			public static ITable<T> Table<T>() where T : MatRestLine => Ragtime.Data.Database.GetTable<T>();
			public static ITable<MatRestLine> Table(bool withCalculatedFields) => Ragtime.Data.Database.GetTable<MatRestLine>();
		}

		public static Ragtime.Runtime.Resource Template = new Ragtime.Runtime.Resource("C:\\Work\\MyFirstApplication\\MyFirstApplication.Main\\Src\\Reports\\MatRests.frx");

		private void SetData_MatRestLine(IEnumerable<MatRestLine> data, Action close)
		{
			(this as Ragtime.Reports.FastReport.IRuntime).RegisterData(data, "MatRestLine", close);
		}

		public static Ragtime.Metadata.Report Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Report>(typeof(Reports.MatRests), true);
		public Ragtime.Metadata.Report GetMetadata() => Metadata;

		public MatRests(Parameters parameters)
			: base(Metadata, Template, parameters ?? new Parameters())
		{
		}

		public Reports.MatRests.Parameters GetParameters() { return base.GetParameters(true) as Reports.MatRests.Parameters; }

		bool Ragtime.Reports.FastReport.IRuntime.Prepare(FastReport.Report report)
		{
			Ragtime.Reports.FastReport.IRuntime runtime = this;

			runtime.BeginPrepare(report);

			try
			{
				var parameters = runtime.PrepareParameters(report);

				DoPrepare(report);

				runtime.PrepareParameters(report);
				runtime.RegisterData(report);
				runtime.PrepareReport(report);

				return true;
			}
			finally
			{
				runtime.EndPrepare(report);
			}
		}

		[Ragtime.Metadata.Metadata(typeof(Reports.MatRests), "DataSources", true)]
		private class DataSources
		{
		}

		private void DoPrepare(FastReport.Report report)
		{
			var FromDate = GetParameters().FromDate;
			var ToDate = GetParameters().ToDate;

			report.ReportInfo.Name = $"Обороты товаров с {FromDate} по {ToDate}";
			
			var vBalanceStart = new Regs.MatBalanceReg.Balance();
			vBalanceStart.AtStart(FromDate);
			var vBalanceStartRecords = vBalanceStart.Run().ToList();

			var vBalanceEnd = new Regs.MatBalanceReg.Balance();
			vBalanceEnd.AtEnd(ToDate);
			var vBalanceEndRecords = vBalanceEnd.Run().ToList();

			var vTurnover = new Regs.MatBalanceReg.Turnover();
			vTurnover.From(FromDate);
			vTurnover.ToEnd(ToDate);
			var vTurnoverRecords = vTurnover.Run().ToList();

			var rows = vTurnoverRecords.Select(a => a.MatRef).Union(vBalanceStartRecords.Select(a => a.MatRef)).Union(vBalanceEndRecords.Select(a => a.MatRef)).
				ToDictionary(a => a, a => new MatRestLine() { MatRef = a });

			vBalanceStartRecords.ForEach(a => rows[a.MatRef].StartQuantity = a.Quantity);
			vBalanceEndRecords.ForEach(a => rows[a.MatRef].EndQuantity = a.Quantity);
			vTurnoverRecords.ForEach(a =>
			{
				rows[a.MatRef].QuantityIn = a.QuantityReceipt;
				rows[a.MatRef].QuantityOut = a.QuantityExpence;
			}
			);

			SetData_MatRestLine(rows.Values, null);
		}
	}
}
