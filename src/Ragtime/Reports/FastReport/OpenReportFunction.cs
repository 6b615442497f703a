/*
 * Encodes hyperlink values that open another report, and decodes them when clicked. OpenReport,
 * for use in report expressions, packs the function name, the report name and an arbitrary
 * parameters object through HEncode. DoClick decodes the clicked component's hyperlink value and
 * resolves the report metadata by name. It then returns a response carrying that report's id and
 * the parameters converted to its parameters type.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Ragtime.Metadata;
using Ragtime.Reports.FastReport.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;

namespace Ragtime.Reports.FastReport
{
    public class OpenReportFunction : Function
    {
        [Init]
        private static void Init() => Register<OpenReportFunction>();


        /// <summary>
        /// The returned string is meant to be set as a component's hyperlink value so that DoClick
        /// can read it back.
        /// </summary>
        public static String OpenReport(String reportName, Object parameters)
        {
            var item = new HValue
            {
                FunctionName = GetName<OpenReportFunction>(),
                ReportName = reportName,
                Parameters = parameters,
            };

            return HEncode(item);
        }


        internal static ClickResponse DoClick(Instance instance, global::FastReport.ReportComponentBase component, RenderOptions renderOptions)
        {
            var hValue = HDecode<HValue>(component.Hyperlink.Value);
            // A hyperlink value that does not decode to this function's data yields no response.
            if (hValue == null)
                return null;

            var itemType = Cataloque.GetType(hValue.ReportName, true);
            var item = Cataloque.GetItem<Ragtime.Metadata.Report>(itemType, true);

            var response = new ClickResponse
            {
                Action = ClickAction.OpenReport.ToString(),
                TypeId = item.Id,
            };

            if (hValue.Parameters != null)
            {
                var parametersType = Cataloque.GetType(item.Parameters, true);
                // The parameters object is serialized to JSON and deserialized as the target
                // report's parameters type, which turns whatever object the expression supplied
                // into that type.
                var json = JsonConvert.SerializeObject(hValue.Parameters);
                response.Parameters = Ragtime.Serialization.Service.Deserialize(parametersType, json);
            }

            return response;
        }


        /// <summary>
        /// Extends the shared hyperlink payload with the target report name and its loose
        /// parameters object.
        /// </summary>
        internal new class HValue 
            : Reports.FastReport.HValue
        {
            public String ReportName;
            public Object Parameters;
        }


        [DataContract] 
        internal new class ClickResponse 
            : Reports.FastReport.DataService.ClickResponse 
        {
            /// <summary>
            /// These members are emitted under the JSON names typeId and parameters.
            /// </summary>
            [DataMember(Name="typeId")] 
            public Guid TypeId;
            
            [DataMember(Name="parameters")] 
            public Object Parameters;
        }
    }
}
