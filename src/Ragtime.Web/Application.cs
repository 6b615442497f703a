/*
 * Sets up the web application's services and request pipeline. The SOAP and XML service handlers
 * are created in the constructor because each one first adds its services in ConfigureServices and
 * is later mounted in ConfigureApplication. ConfigureApplication sends requests, by path or by
 * predicate, to the manifest, main page, data service, blob, SOAP, XML service, documentation,
 * trace and profiler handlers. It also registers the documentation providers, the security
 * provider, the page info provider and the logger.
 */
using System.ServiceModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Ragtime;
using Ragtime.AspNet;
using Ragtime.Doc;
using Ragtime.Doc.Dynamic;
using Ragtime.Doc.Security;
using Ragtime.Runtime;
using SoapCore;

namespace Ragtime.Web
{
	[Trace]
	public partial class Application : AspNet.Application
	{
		public Application()
		{
			_SoapHandler = new SoapHandler();
			_XmlServiceHandler = new XmlServiceHandler();
		}

		/**************************************************************************/
		/*                                                                        */
		/*   O V E R R I D A B L E   M E M B E R S                                */
		/*                                                                        */
		/**************************************************************************/

		protected override IApplicationHandler CreateApplicationHandler() => new Ragtime.ApplicationHandler();

		protected override void ConfigureServices(IServiceCollection services)
		{
			base.ConfigureServices(services);
			_SoapHandler.ConfigureServices(services);
			_XmlServiceHandler.ConfigureServices(services);
			MiniProfilerHandler.ConfigureServices(services);
		}

		protected override void ConfigureApplication(IApplicationBuilder app)
		{
			ManifestHandler manifestHandler = new ManifestHandler(this);
			app.Map(manifestHandler.Path, manifestHandler.Use);

			// MapWhen branches on a predicate rather than a path prefix, so the main page handler
			// decides for itself which requests it takes.
			MainPageHandler mainPageHandler = new Web.MainPageHandler(this);
			app.MapWhen(mainPageHandler.ShouldUse, mainPageHandler.Use);

			DataServiceHandler dataServiceHandler = new DataServiceHandler();
			app.Map(dataServiceHandler.Path, dataServiceHandler.Use);

			BlobHandler blobHandler = new BlobHandler();
			app.Map(blobHandler.Path, blobHandler.Use);

			_SoapHandler.Use(app);
			_XmlServiceHandler.Use(app);

			// Documentation
			app.Map(new PathString("/doc"), Map);

			// Documentation
			Services.Add<IProvider>(new Doc.Static.Provider(Database));
			Services.Add<IProvider>(new Doc.Dynamic.Provider());
			Services.Set<ISecurityProvider>(new SecurityProvider());
			Services.Set<IPageInfoProvider>(new Ragtime.Doc.PageInfo.Provider());
			Services.Set<ILogger>(new Logger());
			
			Doc.AspNet.Handler handler = new Doc.AspNet.Handler();
			// The documentation image and content endpoints are mapped at the root, outside the
			// /doc branch.
			app.Map(new PathString("/$doc.image"), handler.UseImage);
			app.Map(new PathString("/$doc.content"), handler.UseContent);

			// Trace
			TraceHandler traceHandler = new TraceHandler();
			app.Map(traceHandler.Path, traceHandler.Use);

			MiniProfilerHandler miniProfilerHandler = new MiniProfilerHandler();
			// The profiler is mapped last, so its predicate only sees requests that no earlier
			// branch has taken.
			app.MapWhen(miniProfilerHandler.ShouldUse, miniProfilerHandler.Use);
		}

		/// <summary>
		/// These are fields because both configure steps use the same handler instances.
		/// </summary>
		SoapHandler _SoapHandler;
		XmlServiceHandler _XmlServiceHandler;
	}
}
