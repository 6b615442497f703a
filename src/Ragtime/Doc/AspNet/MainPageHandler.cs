/*
 * Adapts the base main-page handler for the documentation app. Title and icon are chosen by
 * Utils.OneOf between the doc config and the application config. The units are filtered down to a
 * fixed set of names.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace Ragtime.Doc.AspNet
{
    public class MainPageHandler : Ragtime.AspNet.MainPageHandler
    {
        public MainPageHandler(Ragtime.AspNet.Application application) : base(application) { }

        protected override string GetTitle() => Utils.OneOf(DocConfig.Title, AppConfig.Title);
        protected override string GetIcon() => Utils.OneOf(DocConfig.Icon, AppConfig.Icon);

        protected override IEnumerable<Runtime.Unit> GetUnits()
        {
            var names = new string[]
            {
                "requirejs",
                "tslib",
                "font-awesome",
                "Ragtime.Markdown",
                "Ragtime.Doc",
            };
            // Units keep their order in Application.Units, not the order of the names array, and
            // names with no matching unit are simply absent.
            return Application.Units.Where(e => names.Contains(e.Name));
        }

        /// <summary>
        /// Get() is called again on every property access.
        /// </summary>
        Ragtime.Application.Config AppConfig => Ragtime.Application.Config.Get();
        Config DocConfig => Config.Get();
    }
}
