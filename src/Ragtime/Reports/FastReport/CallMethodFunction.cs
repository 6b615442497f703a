/*
 * Lets a report hyperlink ask the client to call a named method. CallMethod is registered as a
 * report function and serializes the method name and parameters into the hyperlink value. DoClick,
 * reached through Function.GetClickHandler, decodes that value back into a CallMethod click
 * response.
 */
namespace Ragtime.Reports.FastReport {
    using Ragtime.Runtime;
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Вызвать метод mvc
	/// </summary>
	public class CallMethodFunction : Function
	{
        [Init]
        static new void Init() => Register<CallMethodFunction>();

        public static string CallMethod(string methodName, object parameters) {
            // FunctionName is what Function.GetClickHandler reads to route a click on this
            // hyperlink back to DoClick.
            return HEncode(new HValue { FunctionName = GetName<CallMethodFunction>(), MethodName = methodName, Parameters = parameters });
        }

		public static Ragtime.Reports.FastReport.DataService.ClickResponse DoClick (Ragtime.Reports.FastReport.DataService.Instance instance, global::FastReport.ReportComponentBase component, Ragtime.Reports.FastReport.DataService.RenderOptions renderOptions) {
			var hValue = HDecode<HValue>(component.Hyperlink.Value);
			// An empty or unreadable hyperlink value yields no response.
			if (hValue == null) 
                return null;
			return new ClickResponse { Action = DataService.ClickAction.CallMethod.ToString(), MethodName = hValue.MethodName, Parameters = hValue.Parameters };
		}

		internal class HValue: FastReport.HValue {
            public string MethodName;
            public object Parameters;
        }
                
		[DataContract]
		internal class ClickResponse: DataService.ClickResponse {
			[DataMember(Name = "methodName")]
			public string MethodName;
			[DataMember(Name = "parameters")]
			public object Parameters;
		}

    }
}
