/*
 * Defines the JSON contracts for the report service calls and a static service that sends each
 * named call to the cached Instance. Every call except Close goes through Instance.Get, which
 * throws for an unknown id. Close ignores a missing instance.
 */
using System;
using System.Runtime.Serialization;
using Ragtime.DataService;
using Ragtime.Metadata;
using Newtonsoft.Json;

namespace Ragtime.Reports.FastReport.DataService
{
	/// <summary>
	/// Start arguments, where P is the type of the report parameters.
	/// </summary>
	[DataContract]
	public class StartArgs<P>
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		[DataMember (Name = "parameters")]
		public P Parameters;
	}

	[DataContract]
	public class ReloadArgs<P>
	{
		[DataMember (Name = "start")]
		public StartArgs<P> Start;
		[DataMember (Name = "get")]
		public GetArgs Get;
	}

	[DataContract]
	public class ReloadResponse
	{
		[DataMember (Name = "get")]
		public GetResponse Get;
	}

	[DataContract]
	public class GetArgs
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		[DataMember (Name = "page")]
		public int Page;
		[DataMember (Name = "paged")]
		public bool Paged;
		[DataMember (Name = "zoom")]
		public float Zoom;
	}

	[DataContract]
	public class SetHierarchyArgs
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		[DataMember (Name = "level")]
		public int Level;
		[DataMember (Name = "paged")]
		public bool Paged;
		[DataMember (Name = "zoom")]
		public float Zoom;
	}

	[DataContract]
	public class GetResponse
	{
		[DataMember (Name = "html")]
		public string Html;
		/// <summary>
		/// EmitDefaultValue false leaves a zero out of the serialized output. The same applies to
		/// HDepth.
		/// </summary>
		[DataMember (Name = "pageCount", EmitDefaultValue = false)]
		public int PageCount;
		[DataMember (Name = "page")]
		public int Page;
		[DataMember (Name = "title")]
		public string Title;
		[DataMember (Name = "hDepth", EmitDefaultValue = false)]
		public int HDepth;
	}

	[DataContract]
	public class ClickArgs
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		/// <summary>
		/// Takes the form "name,page,left,top" with a 1-based page, as parsed by Instance.Click.
		/// </summary>
		[DataMember (Name = "value")]
		public string Value;
		[DataMember (Name = "paged")]
		public bool Paged;
		[DataMember (Name = "zoom")]
		public float Zoom;
	}

	[DataContract]
	public class ClickResponse
	{
		[DataMember (Name = "action")]
		public string Action;
		/// <summary>
		/// Stays null when the click caused no re-render and the handler supplied no page.
		/// </summary>
		[DataMember (Name = "pageData")]
		public GetResponse PageData;
	}

	[DataContract]
	public class ExportArgs
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		[DataMember (Name = "format")]
		public string Format;
	}

	[DataContract]
	public class PrintArgs
	{
		[DataMember (Name = "instanceId")]
		public Guid InstanceId;
		/// <summary>
		/// Only an exact "html" or "pdf" is accepted, whereas the export format is matched
		/// case-insensitively.
		/// </summary>
		[DataMember (Name = "mode")]
		public string Mode;
	}

	/// <summary>
	/// Not serialized itself. It is built from the paged and zoom fields of the call arguments.
	/// </summary>
	public class RenderOptions
	{
		public bool Paged;
		public float Zoom;
	}

	[Service ("Ragtime.Reports.FastReport")]
	static class Service
	{
		[Method]
		static void Get(Call call)
		{
			var args = call.GetParam<GetArgs> ("args");
			call.SetResult (Instance.Get (args.InstanceId).Get (args));
		}

		[Method]
		static void SetHierarchy(Call call)
		{
			var args = call.GetParam<SetHierarchyArgs> ("args");
			call.SetResult (Instance.Get (args.InstanceId).SetHierarchy (args));
		}

		[Method]
		static void Close(Call call)
		{
			// Does nothing if the instance has already expired or been closed.
			Instance.Close (call.GetParam<Guid> ("instanceId"));
		}

		[Method]
		static void Export(Call call)
		{
			var args = call.GetParam<ExportArgs> ("args");
			call.SetResult (Instance.Get (args.InstanceId).Export (args.Format));
		}

		[Method]
		static void Print(Call call)
		{
			var args = call.GetParam<PrintArgs> ("args");
			switch (args.Mode)
			{
			case "html":
				call.SetResult (Instance.Get (args.InstanceId).PrintHtml ());
				break;
			case "pdf":
				call.SetResult (Instance.Get (args.InstanceId).PrintPdf ());
				break;
			default:
				throw new OperationError ("128245362780", "Bad mode: " + args.Mode);
			}
		}

		[Method]
		static void Click(Call call)
		{
			var args = call.GetParam<ClickArgs> ("args");
			var instance = Instance.Get (args.InstanceId);
			var result = instance.Click (args.Paged, args.Zoom, args.Value);
			// The result is null for a malformed click value. The title is filled in here because
			// Click's re-rendered page does not set it.
			if (result?.PageData != null)
			{
				result.PageData.Title = instance.Report.ReportInfo.Name;
			}
			call.SetResult (result);
		}
	}
}
