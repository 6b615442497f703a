/*
 * Shared plumbing for report hyperlink functions. Each subclass registers through Register, and
 * its public encoder writes a serialized HValue into a hyperlink. On click, GetClickHandler reads
 * FunctionName from that value and dispatches to the subclass's DoClick stored in _DoClick.
 * Register must run before clicks for that function can be handled.
 */
namespace Ragtime.Reports.FastReport {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using global::FastReport;
    using global::FastReport.Utils;
    using Newtonsoft.Json;
    using Ragtime.Serialization;

    public abstract class Function
	{
		const string CATEGORY = "Ragtime";

		protected static void Register<T>() where T : Function 
		{
			var t = typeof(T);
			var bf = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// The same name selects the report method to register and keys _DoClick, so T must
			// declare a static method with exactly this name.
			var name = GetName<T>();
			RegisteredObjects.AddFunction(t.GetMethod(name, bf), CATEGORY);
			var click = t.GetMethod("DoClick", bf);
			if (click != null) {
				lock (_DoClick) {
					// CreateDelegate throws if DoClick's signature differs from ClickHandler, and
					// a later registration under the same name replaces the earlier handler.
					_DoClick[name] = Delegate.CreateDelegate(typeof(ClickHandler), click) as ClickHandler;
				}
			}
		}

		private delegate DataService.ClickResponse ClickHandler (DataService.Instance instance, ReportComponentBase component, DataService.RenderOptions renderOptions);
		private static Dictionary<string, ClickHandler> _DoClick = new Dictionary<string, ClickHandler>();

		public static string  GetName<T>() where T : Function => typeof(T).Name.droplast("function");

		public static Func<DataService.ClickResponse> GetClickHandler (DataService.Instance instance, ReportComponentBase component, DataService.RenderOptions renderOptions )
		{
			var hlink = component?.Hyperlink.Value;
			if (hlink == null) return null;
			// Decoding as the base HValue reads only FunctionName, so any subclass's payload
			// routes here; null, empty or undecodable values give no handler.
			var fname = HDecode<HValue>(hlink)?.FunctionName;
			if (fname != null && _DoClick.TryGetValue(fname, out var hdlr))
				return () => hdlr(instance, component, renderOptions);
			return null;
		}

		public static string HEncode<T>(T value) where T : HValue => Service.Serialize(value, new SerializerSettings(false, false, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));

		public static T HDecode<T>(string value) where T : HValue
		{
			if (value.IsNullOrEmpty())
				return null;
			try
			{
				return Service.Deserialize<T>(value);
			}
			catch
			{
				// Any deserialization failure is treated as a non-function hyperlink and returns
				// null.
				return null;
			}
		}

		public static void Prepare(global::FastReport.Report report)
		{
            foreach (var obj in report.AllObjects.OfType<TextObjectBase>()) {
                if (obj.Hyperlink != null && obj.Hyperlink.Kind == HyperlinkKind.Custom)
                {
                    obj.Click += (s, e) =>
                    {
                    };
                }
			}
		}

	}
}
