/*
 * Turns a message text into an encoded hyperlink value and, when such a link is clicked, decodes
 * it back into a show-message response carrying that same text.
 */
using System;
using System.Runtime.Serialization;
using Ragtime.Reports.FastReport.DataService;
using Ragtime.Runtime;

namespace Ragtime.Reports.FastReport
{
    /// <summary>
    /// Report link that shows a text message when clicked.
    /// </summary>
    public class ShowMessageFunction : Function
    {
        [Init]
        private static void Init() => Register<ShowMessageFunction>();


        /// <summary>
        /// Returns the encoded hyperlink value that DoClick later decodes, with this function's
        /// registered name stored alongside the text.
        /// </summary>
        public static String ShowMessage(String text)
        {
            var item = new HValue
            {
                FunctionName = GetName<ShowMessageFunction>(),
                Text = text,
            };

            return HEncode(item);
        }


        /// <summary>
        /// Returns null when the hyperlink value does not decode.
        /// </summary>
        internal static ClickResponse DoClick(Instance instance, global::FastReport.ReportComponentBase component, RenderOptions renderOptions)
        {
            var hValue = HDecode<HValue>(component.Hyperlink.Value);
            if (hValue == null)
                return null;

            var response = new ClickResponse
            {
                Action = ClickAction.ShowMessage.ToString(),
                Text = hValue.Text,
            };

            return response;
        }
        

        /// <summary>
        /// Declared new to hide the inherited HValue name; it adds the message text to the encoded
        /// payload.
        /// </summary>
        internal new class HValue 
            : Reports.FastReport.HValue
        {
            public String Text;
        }


        [DataContract] 
        internal new class ClickResponse 
            : Reports.FastReport.DataService.ClickResponse 
        {
            /// <summary>
            /// Under DataContract, this field is serialized under the lowercase name "text" rather
            /// than the field name.
            /// </summary>
            [DataMember(Name="text")] 
            public String Text;
        }
    }
}
