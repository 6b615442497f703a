/*
 * Serves a stored blob's bytes for a GET request that carries the blob's GUID in the "id" query
 * value. Requests that are not GET, have a missing or unparsable id, or name an unknown blob
 * return without writing anything. The file name comes from the "filename" query value, then the
 * blob's own name, then "data". An "action" value of open or download adds an inline or attachment
 * Content-Disposition header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Ragtime.Web
{
	public class BlobHandler
	{
		public readonly PathString Path = new PathString("/ragtime/blob");

		public void Use(IApplicationBuilder app)
		{
			app.Run(context =>
			{
				Run(context);
				// Run finishes synchronously, so an already completed task is handed back.
				return System.Threading.Tasks.Task.FromResult(0);
			});
		}

		void Run(HttpContext context)
		{
			HttpRequest request = context.Request;
			if(request.Method != "GET") return;
			if(!request.Query.TryGetValue("id", out var idString)) return;
			if(!Guid.TryParse(idString, out Guid id)) return;
			Blob? blob = Blob.Get(id);
			if(blob == null) return;
			context.Response.ContentType = blob.MimeType ?? "application/octet-stream";

			request.Query.TryGetValue("filename", out var fileNameArray);
			// Only the first value of a repeated "filename" parameter is used, and a missing
			// parameter yields null.
			string? fileName = fileNameArray.ToArray().FirstOrDefault();
			if(fileName.IsNullOrEmpty()) fileName = blob.FileName;
			if(fileName.IsNullOrEmpty()) fileName = "data";
			fileName = fileName.NormalizeFileName(true);

			request.Query.TryGetValue("action", out var actionArray);
			// Lowercasing lets "Open" or "DOWNLOAD" match, while any other value or none adds no
			// header.
			string? action = actionArray.ToArray().FirstOrDefault()?.ToLower();
			switch(action)
			{
				case "open":
					context.Response.Headers.Add("Content-Disposition", "inline; filename=\"" + WebUtility.UrlEncode(fileName) + "\"");
					break;
					
				case "download":
					context.Response.Headers.Add("Content-Disposition", "attachment; filename=\"" + WebUtility.UrlEncode(fileName) + "\"");
					break;
			}

			// The callback's null result is discarded because only the copy into the response
			// matters.
			blob.Open<object?>(stream =>
			{
				stream.CopyTo(context.Response.Body);
				return null;
			});

		}
	}
}
