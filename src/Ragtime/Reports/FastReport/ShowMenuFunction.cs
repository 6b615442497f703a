/*
 * Encodes a popup menu as a hyperlink value and turns it back into a click response. ShowMenu, for
 * use in report expressions, pairs alternating text and data strings into items and encodes them
 * with the function name. DoClick decodes the clicked component's hyperlink value and copies the
 * items into a serializable response with the ShowMenu action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ragtime.Reports.FastReport.DataService;
using Ragtime.Runtime;

namespace Ragtime.Reports.FastReport
{
    public class ShowMenuFunction : Function
    {
        [Init]
        private static void Init() => Register<ShowMenuFunction>();


        /// <summary>
        /// Even positions start a new item's text and odd positions set the preceding item's data.
        /// ("Open", "1", "Delete", "2") yields two items. An odd count leaves the last item's Data
        /// null, and no arguments yields an empty menu.
        /// </summary>
        public static String ShowMenu(params String[] values)
        {
            var items = new List<HValue.Item>();

            HValue.Item item = null;
            for (int n = 0; n < values.Length; n++)
            {
                if (n % 2 == 0)
                {
                    item = new HValue.Item {Text = values[n]};
                    items.Add(item);
                }
                else
                {
                    item.Data = values[n];
                }
            }

            var hValue = new HValue
            {
                FunctionName = GetName<ShowMenuFunction>(),
                Items = items.ToArray(),
            };

            return HEncode(hValue);
        }


        internal static ClickResponse DoClick(Instance instance, global::FastReport.ReportComponentBase component, RenderOptions renderOptions)
        {
            // A hyperlink value that does not decode to this function's data yields no response.
            var hValue = HDecode<HValue>(component.Hyperlink.Value);
            if (hValue == null)
                return null;

            var response = new ClickResponse
            {
                Action = ClickAction.ShowMenu.ToString(),
                Items = hValue.Items
                    .Select(a => new ClickResponse.Item {Text = a.Text, Data = a.Data})
                    .ToArray(),
            };
            
            return response;
        }
        

        /// <summary>
        /// This encoded payload adds the menu items to the shared hyperlink fields.
        /// </summary>
        internal class HValue 
            : Reports.FastReport.HValue
        {
            public Item[] Items;

            public class Item
            {
                public String Text;
                public String Data;
            }
        }


        [DataContract] 
        internal new class ClickResponse 
            : Reports.FastReport.DataService.ClickResponse
        {
            /// <summary>
            /// The menu entries are emitted under the JSON name items.
            /// </summary>
            [DataMember(Name="items")] 
            public Item[] Items;

            [DataContract]
            public class Item
            {
                [DataMember(Name="text")] 
                public String Text;

                [DataMember(Name="data")] 
                public String Data;
            }
        }
    }
}
