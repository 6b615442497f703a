// Stand-in for the OpenXmlPowerTools package (not served on NuGet), written from this code's calls:
// the settings DocxPresenter gives the HTML converter.
using System;
using System.Xml.Linq;

namespace OpenXmlPowerTools
{
	public class HtmlConverterSettings
	{
		/// <summary>Text of the page's &lt;title&gt;.</summary>
		public string PageTitle { get; set; }

		/// <summary>CSS appended to the page's style sheet.</summary>
		public string AdditionalCss { get; set; }

		/// <summary>When set, styled paragraphs get a class named CssClassPrefix + style id.</summary>
		public bool FabricateCssClasses { get; set; } = true;

		public string CssClassPrefix { get; set; } = "pt-";

		/// <summary>
		/// Kept for the callers; this converter does no language- or numbering-specific
		/// rendering, so it never has anything to restrict.
		/// </summary>
		public bool RestrictToSupportedLanguages { get; set; }

		public bool RestrictToSupportedNumberingFormats { get; set; }

		/// <summary>
		/// Called for each picture; returns the element to put in its place, or null to leave it out.
		/// Without a handler pictures are left out.
		/// </summary>
		public Func<ImageInfo, XElement> ImageHandler { get; set; }
	}
}
