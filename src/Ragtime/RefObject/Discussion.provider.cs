/*
 * Serves a data-service query over Discussion records. It narrows PermittedRecords, which drops
 * killed rows and applies label permissions, by the call's "filter" parameter and returns the
 * matching array.
 */
using System.Linq;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.DataService;

namespace Ragtime.RefObject
{
	public partial class Discussion
	{
		[DataService.ServiceAttribute("Ragtime.RefObject.Discussion")]
		internal class ΞDataServiceΞ
		{

			[DataService.MethodAttribute]
			public static void Queryeccdfcc54f6e4db19acae2dbb82383d4( Call call )
			{
				var result = Discussion.PermittedRecords().Where( call.TryGetParam<Ragtime.Data.DynamicFilter<Discussion>>("filter") ).ToArray();
				call.SetResult( result , new Ragtime.Serialization.SerializerSettings(false,true) );
			}
		}
	}
}
