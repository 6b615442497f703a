/*
 * Scans every unit assembly for types marked with SoapServiceAttribute and registers each as a
 * transient service. Each attribute path is then exposed as a SOAP endpoint. ConfigureServices
 * must run before Use, since Use reads the map it fills. SoapCore is added only when at least one
 * service is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Ragtime.Runtime;
using SoapCore;

namespace Ragtime.Web
{
	public class SoapHandler
	{
		/// <summary>
		/// Paths compare case-insensitively, so a later type with the same path replaces the
		/// earlier one.
		/// </summary>
		private Dictionary<string, Type> _Services = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

		public void ConfigureServices(IServiceCollection services)
		{
			foreach(Runtime.Unit unit in Ragtime.Application.Units)
			{
				foreach(Type type in unit.Assembly.GetTypes())
				{
					foreach(SoapServiceAttribute attribute in type.GetCustomAttributes(true).OfType<SoapServiceAttribute>())
					{
						_Services[attribute.Path] = type;
						services.AddTransient(type);
					}
				}
			}
			if(_Services.Count>0)
				services.AddSoapCore();
		}

		public void Use(IApplicationBuilder app)
		{
			if(_Services.Count>0)
			{
				BasicHttpBinding binding = new BasicHttpBinding();
				// Raising every reader quota to int.MaxValue keeps large or deeply nested messages
				// from being rejected by the binding's default limits.
				binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
				binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
				binding.ReaderQuotas.MaxDepth = int.MaxValue;
				binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
				binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
				var bindingElement = binding.CreateBindingElements().Find<TextMessageEncodingBindingElement>();
				// The message version and write encoding are copied from the basic binding's text
				// encoding element.
				var encoderOptions = new SoapEncoderOptions { MessageVersion = bindingElement.MessageVersion, WriteEncoding = bindingElement.WriteEncoding, ReaderQuotas = binding.ReaderQuotas };

				foreach(string path in _Services.Keys)
				{
					app.UseSoapEndpoint(_Services[path], path, encoderOptions, SoapSerializer.DataContractSerializer);
				}
			}
		}
	}
}
