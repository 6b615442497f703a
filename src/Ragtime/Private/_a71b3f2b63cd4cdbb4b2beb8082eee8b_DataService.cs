/*
 * Serves dashboard data: GetData reads the "parameters" argument, hands it to a new
 * Ragtime.Test.Test and returns what that object produces.
 */
using System.CodeDom.Compiler;

using Ragtime;
using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.Test;

using static Ragtime.Serialization.SerializationDepth;
using SerializerSettings = Ragtime.Serialization.SerializerSettings;

namespace Ragtime.Private
{
    [Service("Ragtime.Analysis.CrossFilterDashboard.a71b3f2b-63cd-4cdb-b4b2-beb8082eee8b")]
    static class _a71b3f2b63cd4cdbb4b2beb8082eee8b_DataService
    {
        [Method]
        static void GetData(Call call)
        {
            var parameters = call.GetParam<Ragtime.Test.Test.Parameters>("parameters");

            // No dashboard object is kept between calls; each request builds its own.
            var dashboard = new Ragtime.Test.Test();
            var data = dashboard.GetData(parameters);

            call.SetResult(data, false);
        }
    }
}
