/*
 * Scans unit assemblies for types marked with XmlServiceAttribute and registers each as transient.
 * Each attribute path is mapped to a branch that accepts only POST. That branch passes the full
 * request URI, the client IP, and the request and response bodies to the resolved IXmlService.
 * ConfigureServices must run before Use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Ragtime.Runtime;
using SoapCore;

namespace Ragtime.Web
{
	public class XmlServiceHandler
	{
		/// <summary>
		/// Keys compare case-insensitively, so a duplicate path replaces the earlier type.
		/// </summary>
		private readonly Dictionary<string, Type> _Services = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

		public void ConfigureServices(IServiceCollection services)
		{
			foreach(Runtime.Unit unit in Ragtime.Application.Units)
			{
				foreach(Type type in unit.Assembly.GetTypes())
				{
					foreach(XmlServiceAttribute attribute in type.GetCustomAttributes(true).OfType<XmlServiceAttribute>())
					{
						_Services[attribute.Path] = type;
						services.AddTransient(type);
					}
				}
			}
		}

		public void Use(IApplicationBuilder app)
		{
			if(_Services.Count>0)
			{
				foreach(string path in _Services.Keys)
				{
					app.Map(new PathString(path), app =>
					{
						app.Run(context =>
						{
							// Disable the request body size limit
							IHttpMaxRequestBodySizeFeature? feature = context.Features.Get<IHttpMaxRequestBodySizeFeature>();
							feature.MaxRequestBodySize = null;

							HttpRequest request = context.Request;
							// A non-POST request throws before anything is written.
							OperationError.ThrowIf(request.Method != "POST", "D5EA8687074B", () => "Bad method: " + request.Method);
							context.Response.ContentType = "text/xml; charset=utf-8";
							Uri address = new Uri($"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}{request.QueryString}");
							System.Net.IPAddress? remoteIpAddress = context.Features.Get<IHttpConnectionFeature>()?.RemoteIpAddress;
							// Each request resolves a fresh transient instance of the type
							// registered in ConfigureServices. A type that does not implement
							// IXmlService throws.
							object handlerInstance = app.ApplicationServices.GetService(_Services[path]);
							IXmlService? service = handlerInstance as IXmlService;
							OperationError.ThrowIf(service == null, "0B61318FF252", () => "Bad handler. It seems that class " + handlerInstance.GetType().FullName + " does not implement " + typeof(IXmlService).FullName + " interface");
							// The returned task lets the pipeline wait until processing finishes.
							return service.ProcessRequest(address, remoteIpAddress, context.Request.Body, context.Response.Body);
						});
					});
				}
			}
		}
	}
}
