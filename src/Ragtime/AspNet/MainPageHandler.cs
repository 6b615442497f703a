/*
 * Builds the HTML start page on the first request and serves the same text for GET requests to the
 * root or /index.html. ShouldUse picks those requests, and Use installs the handler that builds
 * the page through GetPage and keeps it in _Page. The page head holds the encoded title, an
 * optional icon link and one tag per boot file of the units, sorted by Order. Subclasses can
 * override the virtual getters, which are read only when the page is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Ragtime.Unit;

namespace Ragtime.AspNet
{
    /// <summary>
    /// Serves the HTML page at the root of the path it is mounted on: the title and icon, and the
    /// boot files (styles, scripts, modules) of the units, each under "/&lt;unit&gt;/&lt;file&gt;",
    /// in their order.
    /// </summary>
    public class MainPageHandler
    {
        protected readonly Application Application;
        /// <summary>
        /// Set once and reused, so later changes to config or units don't show until restart;
        /// concurrent first requests may each build it.
        /// </summary>
        private string _Page;

        public MainPageHandler(Application application)
        {
            Application = application;
        }

        public virtual bool ShouldUse(HttpContext context)
        {
            var path = context.Request.Path.Value;
            // An empty path counts as the root, as do "/" and "/index.html"; any other method or
            // path is refused.
            return HttpMethods.IsGet(context.Request.Method)
                && (string.IsNullOrEmpty(path) || path == "/" || path == "/index.html");
        }

        public void Use(IApplicationBuilder app)
        {
            // Run ends the pipeline, so only requests that ShouldUse accepts should reach it.
            app.Run(async context =>
            {
                if (_Page == null)
                    _Page = GetPage();
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.WriteAsync(_Page);
            });
        }

        protected virtual string GetTitle() => Ragtime.Application.Config.Get().Title ?? "Ragtime";

        protected virtual string GetIcon() => Ragtime.Application.Config.Get().Icon;

        protected virtual IEnumerable<Runtime.Unit> GetUnits() => Application.Units;

        private string GetPage()
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n");
            html.Append("<title>").Append(WebUtility.HtmlEncode(GetTitle())).Append("</title>\n");
            var icon = GetIcon();
            if (!string.IsNullOrEmpty(icon))
                html.Append("<link rel=\"icon\" href=\"").Append(WebUtility.HtmlEncode(icon)).Append("\">\n");

            // A unit without a manifest or boot list adds nothing. OrderBy is stable: with equal
            // Order, unit order and then file order hold, while Order 1 in unit B still precedes
            // Order 2 in unit A.
            var files = GetUnits()
                .SelectMany(unit => (unit.Manifest?.Boot ?? new BootFile[0]).Select(file => (unit, file)))
                .OrderBy(e => e.file.Order);
            foreach (var (unit, file) in files)
            {
                var src = WebUtility.HtmlEncode($"/{unit.Name}/{file.Name}");
                // Css gives a stylesheet link, Module a module script, and any other type a
                // classic script.
                switch (file.Type)
                {
                    case BootFileType.Css:
                        html.Append("<link rel=\"stylesheet\" href=\"").Append(src).Append("\">\n");
                        break;
                    case BootFileType.Module:
                        html.Append("<script type=\"module\" src=\"").Append(src).Append("\"></script>\n");
                        break;
                    default:
                        html.Append("<script src=\"").Append(src).Append("\"></script>\n");
                        break;
                }
            }
            html.Append("</head>\n<body></body>\n</html>\n");
            return html.ToString();
        }
    }
}
