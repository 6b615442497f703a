using Microsoft.AspNetCore.Builder;

namespace Ragtime.Web
{
	public partial class Application
	{
		/// <summary>
		/// The branch mounted on /doc: the main page of the documentation (Ragtime.Doc).
		/// </summary>
		void Map(IApplicationBuilder app)
		{
			Doc.AspNet.MainPageHandler mainPageHandler = new Doc.AspNet.MainPageHandler(this);
			app.MapWhen(mainPageHandler.ShouldUse, mainPageHandler.Use);
		}
	}
}
