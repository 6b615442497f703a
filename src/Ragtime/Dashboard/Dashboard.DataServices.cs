/*
 * Exposes a service query that returns permitted, non-killed dashboards, optionally narrowed by a
 * caller-supplied dynamic filter, materialized to an array and serialized to object depth.
 */
using Ragtime.DataService;
using Ragtime.Data;
using Ragtime.Serialization;
using System.Linq;

namespace Ragtime.Dashboard
{
	partial class Dashboard
	{
		[Service("Ragtime.Dashboard.Dashboard")]
		internal class ΞDataServiceΞ
		{
			[Method] public static void Query43a3af7a2e2d471495d169900e1085c6(Call call)
			{
				var data = DynamicFilterHelper.Where(
					Dashboard.PermittedRecords(),
					call.TryGetParam<DynamicFilter<Dashboard>>("filter")
					).ToArray();
				call.SetResult(data, new SerializerSettings(false, true, SerializationDepth.Object));
			}
		}
	}
}
