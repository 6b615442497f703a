/*
 * Serves trace files over GET, and any other method throws. A "list" query returns all trace file
 * names joined by semicolons as plain text. A "file" query streams that file gzip-compressed.
 * "list" wins when both keys are present, and with neither key nothing is written.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Ragtime.Web
{
	public class TraceHandler
	{
		public readonly PathString Path = new PathString("/$trace");

		public void Use(IApplicationBuilder app)
		{
			app.Run(async context =>
			{
				HttpRequest request = context.Request;
				OperationError.ThrowIf(request.Method != "GET", "90B5511FC03C", () => "Bad method: " + request.Method);
				if(request.Query.ContainsKey("list")) await ServeList(context);
				else if(request.Query.ContainsKey("file")) await ServeFile(context);
			});
		}

		private async Task ServeList(HttpContext context)
		{
			string result = Ragtime.Trace.Service.GetFileNames().Join(";");
			context.Response.ContentType = "text/plain";
			await context.Response.WriteAsync(result);
		}

		private async Task ServeFile(HttpContext context)
		{
			// The name must match one returned by GetFileNames, so only listed trace files can be
			// served. Any other name throws.
			if(context.Request.Query.TryGetValue("file", out var fileName) && fileName.Count>0 && Ragtime.Trace.Service.GetFileNames().Contains(fileName.ToString()))
			{
				context.Response.ContentType = "application/octet-stream";
				// Disposing the gzip stream writes its final compressed block into the response.
				using(GZipStream stream = new GZipStream(context.Response.Body, CompressionLevel.Optimal))
				{
					await Ragtime.Trace.Service.GetFile(fileName, stream);
				}
			}
			else OperationError.Throw("A69D9B70E037", "Bad query");
		}
	}

}
