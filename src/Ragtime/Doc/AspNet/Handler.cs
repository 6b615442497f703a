/*
 * Serves images and page bodies over HTTP GET by delegating lookups to the shared Server.Default
 * instance. Each Use method installs a terminal app.Run delegate. Non-GET requests and missing
 * items throw exceptions instead of setting a status code. The response content type comes from
 * the image's file extension or the page's MimeType, and falls back to application/octet-stream.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;

namespace Ragtime.Doc.AspNet
{
    public class Handler
    {
        public void UseImage(IApplicationBuilder app)
        {
            app.Run(context =>
            {
                var request = context.Request;
                if (request.Method != "GET")
                    throw new Exception("Bad method: " + request.Method);
                var imageId = request.Query["id"];
                // Server.GetImage already throws ApplicationError when no provider returns an
                // image, so the check below only sees images that were found.
                var image = Server.Server.Default.GetImage(imageId);
                if (image.image == null)
                    throw new Exception(string.Format("Image not found: {0}", imageId));
                var imageContentTypeProvider = new Microsoft.AspNetCore.StaticFiles.FileExtensionContentTypeProvider();
                // The type is guessed from the extension of FilePath, so ".png" gives image/png;
                // an unknown or missing extension makes TryGetContentType return false.
                if (!imageContentTypeProvider.TryGetContentType(image.image.FilePath, out var contentType))
                    contentType = "application/octet-stream";
                context.Response.ContentType = contentType;
                context.Response.Body.Write(image.bytes, 0, image.bytes.Length);
                return Task.FromResult(true);
            });
        }

        public void UseContent(IApplicationBuilder app)
        {
            app.Run(context =>
            {
                var request = context.Request;
                if (request.Method != "GET")
                    throw new Exception("Bad method: " + request.Method);
                var pageId = request.Query["id"];
                // Only the value "true", in any letter case, enables editor mode; a missing
                // parameter casts to null and so yields false.
                var editorMode = ((string)request.Query["editorMode"])?.ToLower() == "true";
                var content = Server.Server.Default.GetPageContent(pageId, editorMode);
                if (content == null)
                    throw new Exception(string.Format("Page not found: {0}", pageId));
                context.Response.ContentType = content.MimeType ?? "application/octet-stream";
                // The download name is the normalized page title, URL-encoded, followed by the
                // provider's extension.
                context.Response.Headers.Add("Content-Disposition",
                    "inline; filename=\"" +
                    WebUtility.UrlEncode(Utils.NormalizeFileName(content.PageTitle, false)) +
                    content.FilenameExtension + "\"");
                // A null Content is sent as an empty body.
                var bytes = content.Content ?? new byte[0];
                context.Response.Body.Write(bytes, 0, bytes.Length);
                return Task.FromResult(true);
            });
        }
    }
}
