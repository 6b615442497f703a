/*
 * Serves /manifest.json as JSON built from every unit's manifest plus the profiling flag. The text
 * is generated on the first request and kept in _Value, so later requests reuse it. Changes to
 * units or profiling settings after that first request are not reflected.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Ragtime.Unit;

namespace Ragtime.Web
{
	public class ManifestHandler
	{
		private Application _Application;
		public readonly PathString Path = new PathString("/manifest.json");
		/// <summary>
		/// An empty string means the manifest has not been generated yet.
		/// </summary>
		private string _Value = "";

		public ManifestHandler(Web.Application application)
		{
			_Application = application;
		}

		public void Use(IApplicationBuilder app)
		{
			app.Run(async context =>
			{
				if(_Value == "")
				{
					lock(_Value) { if(_Value == "") _Value = Generate(); }
				}
				context.Response.ContentType = "application/json; charset=utf-8";
				await context.Response.WriteAsync(_Value);
			});
		}

		private string Generate()
		{
			// Compose merges all unit manifests into one. Generate then copies only the listed
			// sections into a new manifest and adds Debug.
			Ragtime.Unit.Manifest manifest = Ragtime.Unit.Manifest.Compose(_Application.Units.Select(c => c.Manifest));
			Ragtime.Unit.Manifest m = new Ragtime.Unit.Manifest
			{
				Forms = manifest.Forms,
				Commands = manifest.Commands,
				Widgets = manifest.Widgets,
				EntityClouds = manifest.EntityClouds,
				ReportHandlers = manifest.ReportHandlers,
				ItemModels = manifest.ItemModels,
				ItemFormExtensions = manifest.ItemFormExtensions,
				TaggedClasses = manifest.TaggedClasses,
				SettingsManagers = manifest.SettingsManagers,
				Debug = new Ragtime.Unit.Debug
				{
					ProfilingEnabled = Ragtime.Debug.Config.Get().Profiling.Enabled
				}
			};
			return JsonConvert.SerializeObject(m);
		}
	}
}
