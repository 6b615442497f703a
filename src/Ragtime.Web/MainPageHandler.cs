/*
 * Reuses the shared main page handler without changes.
 */
using Microsoft.AspNetCore.Http;
using Ragtime;

namespace Ragtime.Web
{
	public class MainPageHandler: AspNet.MainPageHandler
	{
		public MainPageHandler(AspNet.Application application): base(application) {}

	}
}
