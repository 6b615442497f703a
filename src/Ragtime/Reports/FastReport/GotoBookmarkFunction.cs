/*
 * Lets a report hyperlink jump to the page holding a named bookmark. GotoBookmark encodes the name
 * into the hyperlink, and DoClick renders the target page into the click response.
 */
namespace Ragtime.Reports.FastReport {
	using System;
	using System.Runtime.Serialization;
	using Ragtime.Runtime;
	using Ragtime.Reports.FastReport.DataService;
	using global::FastReport;

	/// <summary>
	/// Перейти на страницу отчета с заданной закладкой
	/// #bookmark=Name
	/// </summary>
	public class GotoBookmarkFunction : Function
	{
        [Init]
        static new void Init() => Register<GotoBookmarkFunction>();


        public static string GotoBookmark(string name)
		{
			return HEncode(new HValue { FunctionName = GetName<GotoBookmarkFunction>(), Name = name});
		}

		public static DataService.ClickResponse DoClick (DataService.Instance instance, ReportComponentBase component, DataService.RenderOptions renderOptions) {
			var hValue = HDecode<HValue>(component.Hyperlink.Value);
			if (hValue == null) 
                return null;
            var res = new ClickResponse { Action = ClickAction.GotoBookmark.ToString() };
			// Any negative page gives null instead of a response. For a bookmark on page 3,
			// PageData carries page 3 rendered with renderOptions, Page 3 and the report's
			// PageCount.
			var page = instance.GetReportBookmarkPage(hValue.Name);
			if (page >= 0) {
				res.PageData = new DataService.GetResponse {
					Html = instance.Render(page, renderOptions),
					Page = page,
					PageCount = instance.PageCount
				};
			} else return null;
			return res;
		}

		internal class HValue: FastReport.HValue {
			public string Name;
		}

		[DataContract]
		internal class ClickResponse : DataService.ClickResponse {
		}



	}
}
