/*
 * Answers a data service query with the attachment records returned by PermittedRecords, narrowed
 * by the call's "filter" parameter and serialized back.
 */
using System.Linq;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.TableViewer;
using Ragtime.Client;
using Ragtime.Serialization;

namespace Ragtime.RefObject
{
    public partial class Attachment
    {
        [Service("Ragtime.RefObject.Attachment")]
        internal class ΞDataServiceΞ
        {
            [DataService.MethodAttribute]
            public static void Queryf8bb1fcbe30f4748a4918f38475bcd3c(DataService.Call call)
            {
                // The filter is applied to the permitted set, and ToArray runs the query here,
                // before SetResult serializes it.
                var result = Attachment.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Attachment>>("filter")).ToArray();
                call.SetResult(result, new SerializerSettings());
            }

        }
    }
}
