using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using System.Linq;
using Ragtime.Rm.Pd;
using Ragtime.DataService;
using Ragtime.Data;

namespace Ragtime.Private
{
	using Doc = Ragtime.Rm.Pd.Doc;

	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.RefObject.Record")]
	class _6b6fda221eda4e22b635c0b8284c95ca_DataService : HandlerBase
	{

		[Method("GetTableData_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Record> h = new GetTableDataHandler<Record>();
	 		GetTableDataArgs<Record, object> args = call.GetParam<GetTableDataArgs<Record, object>>("args");
	 		IQueryable<Record> rows = Record.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetFilterValues_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Record> h = new GetFilterValuesHandler<Record>();
	 		GetFilterValuesArgs<Record, object> args = call.GetParam<GetFilterValuesArgs<Record, object>>("args");
	 		IQueryable<Record> rows = Record.PermittedRecords();
	 		object[] r = h.Run(args, rows);
	 		call.SetResult(r, true);
		}

		[Method("SelectAll_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void SelectAll(Call call)
		{
	 		SelectAllArgs<Record, object> args = call.GetParam<SelectAllArgs<Record, object>>("args");
			IQueryable<Record> rows = Record.PermittedRecords();
			IQueryable<string> s = rows.Where(args.SubsetFilter).Where(args.UserFilter).Select(NodeId.GetSelector<Record>());
			call.SetResult(s.ToArray(), false);
		}

		[Method("GetByNodeId_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var t = Record.PermittedRecords();
			var rows = t.Where(NodeId.GetFilter<Record>(nodeIds));
			call.SetResult(rows.ToArray(), false);
		}


		[Method("OpenInstance_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Record> args = call.GetParam<ExcelExportArgs<Record>>("args");
	 		ExcelExportHandler h = new ExcelExportHandler();
	 		var s = h.Run(args);
			call.SetResult(s, false);
		}

		[Method("GetTotals_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Record> h = new GetTotalsHandler<Record>();
	 		GetTotalsArgs<Record, object> args = call.GetParam<GetTotalsArgs<Record, object>>("args");
	 		IQueryable<Record> rows = Record.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetRowCount_6b6fda221eda4e22b635c0b8284c95ca")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Record> h = new GetRowCountHandler<Record>();
	 		GetRowCountArgs<Record, object> args = call.GetParam<GetRowCountArgs<Record, object>>("args");
	 		IQueryable<Record> rows = Record.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, false);
		}

	}


	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Rm.Pd.Doc")]
	class _4b2dcc8e3afe48ccac98c5005908b954_DataService : HandlerBase
	{

		[Method("GetTableData_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Doc> h = new GetTableDataHandler<Doc>();
	 		GetTableDataArgs<Doc, object> args = call.GetParam<GetTableDataArgs<Doc, object>>("args");
	 		IQueryable<Doc> rows = Doc.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetFilterValues_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Doc> h = new GetFilterValuesHandler<Doc>();
	 		GetFilterValuesArgs<Doc, object> args = call.GetParam<GetFilterValuesArgs<Doc, object>>("args");
	 		IQueryable<Doc> rows = Doc.Records();
	 		object[] r = h.Run(args, rows);
	 		call.SetResult(r, true);
		}

		[Method("SelectAll_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void SelectAll(Call call)
		{
	 		SelectAllArgs<Doc, object> args = call.GetParam<SelectAllArgs<Doc, object>>("args");
			IQueryable<Doc> rows = Doc.Records();
			IQueryable<string> s = rows.Where(args.SubsetFilter).Where(args.UserFilter).Select(NodeId.GetSelector<Doc>());
			call.SetResult(s.ToArray(), false);
		}

		[Method("GetByNodeId_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var t = Doc.Table();
			var rows = t.Where(NodeId.GetFilter<Doc>(nodeIds));
			call.SetResult(rows.ToArray(), false);
		}


		[Method("OpenInstance_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Doc> args = call.GetParam<ExcelExportArgs<Doc>>("args");
	 		ExcelExportHandler h = new ExcelExportHandler();
	 		var s = h.Run(args);
			call.SetResult(s, false);
		}

		[Method("GetTotals_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Doc> h = new GetTotalsHandler<Doc>();
	 		GetTotalsArgs<Doc, object> args = call.GetParam<GetTotalsArgs<Doc, object>>("args");
	 		IQueryable<Doc> rows = Doc.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetRowCount_4b2dcc8e3afe48ccac98c5005908b954")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Doc> h = new GetRowCountHandler<Doc>();
	 		GetRowCountArgs<Doc, object> args = call.GetParam<GetRowCountArgs<Doc, object>>("args");
	 		IQueryable<Doc> rows = Doc.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, false);
		}

	}


	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Rm.Pd.DocType")]
	class _9a5df5a6f0234c76a7ad48de76605403_DataService : HandlerBase
	{

		[Method("GetTableData_9a5df5a6f0234c76a7ad48de76605403")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<DocType> h = new GetTableDataHandler<DocType>();
	 		GetTableDataArgs<DocType, object> args = call.GetParam<GetTableDataArgs<DocType, object>>("args");
	 		IQueryable<DocType> rows = DocType.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetFilterValues_9a5df5a6f0234c76a7ad48de76605403")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<DocType> h = new GetFilterValuesHandler<DocType>();
	 		GetFilterValuesArgs<DocType, object> args = call.GetParam<GetFilterValuesArgs<DocType, object>>("args");
	 		IQueryable<DocType> rows = DocType.Records();
	 		object[] r = h.Run(args, rows);
	 		call.SetResult(r, true);
		}

		[Method("SelectAll_9a5df5a6f0234c76a7ad48de76605403")]
		public static void SelectAll(Call call)
		{
	 		SelectAllArgs<DocType, object> args = call.GetParam<SelectAllArgs<DocType, object>>("args");
			IQueryable<DocType> rows = DocType.Records();
			IQueryable<string> s = rows.Where(args.SubsetFilter).Where(args.UserFilter).Select(NodeId.GetSelector<DocType>());
			call.SetResult(s.ToArray(), false);
		}

		[Method("GetByNodeId_9a5df5a6f0234c76a7ad48de76605403")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var t = DocType.Table();
			var rows = t.Where(NodeId.GetFilter<DocType>(nodeIds));
			call.SetResult(rows.ToArray(), false);
		}


		[Method("OpenInstance_9a5df5a6f0234c76a7ad48de76605403")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_9a5df5a6f0234c76a7ad48de76605403")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_9a5df5a6f0234c76a7ad48de76605403")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<DocType> args = call.GetParam<ExcelExportArgs<DocType>>("args");
	 		ExcelExportHandler h = new ExcelExportHandler();
	 		var s = h.Run(args);
			call.SetResult(s, false);
		}

		[Method("GetTotals_9a5df5a6f0234c76a7ad48de76605403")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<DocType> h = new GetTotalsHandler<DocType>();
	 		GetTotalsArgs<DocType, object> args = call.GetParam<GetTotalsArgs<DocType, object>>("args");
	 		IQueryable<DocType> rows = DocType.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetRowCount_9a5df5a6f0234c76a7ad48de76605403")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<DocType> h = new GetRowCountHandler<DocType>();
	 		GetRowCountArgs<DocType, object> args = call.GetParam<GetRowCountArgs<DocType, object>>("args");
	 		IQueryable<DocType> rows = DocType.Records();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, false);
		}

	}


	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Service("Ragtime.Security.Label")]
	class _ac9d250f13a54dbfa10ffaf1a55add2a_DataService : HandlerBase
	{

		[Method("GetTableData_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void GetTableData(Call call)
		{
			GetTableDataHandler<Label> h = new GetTableDataHandler<Label>();
	 		GetTableDataArgs<Label, object> args = call.GetParam<GetTableDataArgs<Label, object>>("args");
	 		IQueryable<Label> rows = Label.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetFilterValues_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void GetFilterValues(Call call)
		{
			GetFilterValuesHandler<Label> h = new GetFilterValuesHandler<Label>();
	 		GetFilterValuesArgs<Label, object> args = call.GetParam<GetFilterValuesArgs<Label, object>>("args");
	 		IQueryable<Label> rows = Label.PermittedRecords();
	 		object[] r = h.Run(args, rows);
	 		call.SetResult(r, true);
		}

		[Method("SelectAll_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void SelectAll(Call call)
		{
	 		SelectAllArgs<Label, object> args = call.GetParam<SelectAllArgs<Label, object>>("args");
			IQueryable<Label> rows = Label.PermittedRecords();
			IQueryable<string> s = rows.Where(args.SubsetFilter).Where(args.UserFilter).Select(NodeId.GetSelector<Label>());
			call.SetResult(s.ToArray(), false);
		}

		[Method("GetByNodeId_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void GetByNodeId(Call call)
		{
			string[] nodeIds = call.GetParam<string[]>("nodeIds");
			var t = Label.PermittedRecords();
			var rows = t.Where(NodeId.GetFilter<Label>(nodeIds));
			call.SetResult(rows.ToArray(), false);
		}


		[Method("OpenInstance_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void OpenInstance(Call call)
		{
		}

		[Method("CloseInstance_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void CloseInstance(Call call)
		{
		}

		[Method("ExcelExport_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void ExcelExport(Call call)
		{
			ExcelExportArgs<Label> args = call.GetParam<ExcelExportArgs<Label>>("args");
	 		ExcelExportHandler h = new ExcelExportHandler();
	 		var s = h.Run(args);
			call.SetResult(s, false);
		}

		[Method("GetTotals_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void GetTotals(Call call)
		{
			GetTotalsHandler<Label> h = new GetTotalsHandler<Label>();
	 		GetTotalsArgs<Label, object> args = call.GetParam<GetTotalsArgs<Label, object>>("args");
	 		IQueryable<Label> rows = Label.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, new SerializerSettings(direct: false, presentations: true, depth: SerializationDepth.Object, @internal: false, @readonly: false, useClientOffset: true, prettyLook: false, typeNameHandling: Newtonsoft.Json.TypeNameHandling.None, traceWriter: null, nullValueHandling: Newtonsoft.Json.NullValueHandling.Include, ignore: null));
		}

		[Method("GetRowCount_ac9d250f13a54dbfa10ffaf1a55add2a")]
		public static void GetRowCount(Call call)
		{
			GetRowCountHandler<Label> h = new GetRowCountHandler<Label>();
	 		GetRowCountArgs<Label, object> args = call.GetParam<GetRowCountArgs<Label, object>>("args");
	 		IQueryable<Label> rows = Label.PermittedRecords();
	 		h.Run(args, rows);
	 		call.SetResult(h.Result, false);
		}

	}



}
