/*
 * Converts an in-memory .docx file into a UTF-8 HTML page. The bytes are copied into a writable
 * stream, opened with the Open XML SDK, given a page title, and passed to HtmlConverter with
 * settings that add page-width CSS. Each image the converter meets is routed through ImageHandler,
 * which re-encodes it and inlines it as a base64 data URI, so the output needs no side files.
 */
using DocumentFormat.OpenXml.Packaging;
using OpenXmlPowerTools;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Ragtime.Word
{
    public class DocxPresenter
    {
        public byte[] Run(string fileName, byte[] data)
        {
            // A MemoryStream created with a capacity is expandable, unlike one wrapping the array,
            // so the package can be opened for writing.
            using (var stream = new MemoryStream(data.Length))
            {
                stream.Write(data, 0, data.Length);

                using (var doc = WordprocessingDocument.Open(stream, true))
                {
                    // get title from file properties
                    string title = null;
                    var cfp = doc.CoreFilePropertiesPart;
                    if (cfp != null)
                        title = ((string)cfp.GetXDocument().Descendants(DC.title).FirstOrDefault())?.Trim();

                    // A missing or blank title falls back to the file name, e.g. "Report.docx"
                    // gives "Report".
                    if (title.IsNullOrEmpty()) title = Path.GetFileNameWithoutExtension(fileName);

                    // html conversion
                    var settings = new HtmlConverterSettings
                    {
                        AdditionalCss = "body { margin: 1cm auto; max-width: 20cm; padding: 0; }",
                        PageTitle = title,
                        FabricateCssClasses = true,
                        CssClassPrefix = "pt-",
                        RestrictToSupportedLanguages = false,
                        RestrictToSupportedNumberingFormats = false,
                        ImageHandler = ImageHandler,
                    };
                    XElement html = HtmlConverter.ConvertToHtml(doc, settings);

                    // handle doctypes
                    var xDoc = new XDocument(
                        new XDocumentType("html", null, null, null),
                        html);

                    var htmlString = xDoc.ToString();

                    return Utils.AsUtf8(htmlString);
                }
            }
        }

        private XElement ImageHandler(ImageInfo imageInfo)
        {
            // The subtype after the slash selects the branch, e.g. "image/png" gives "png"; a
            // content type without a slash throws.
            string extension = imageInfo.ContentType.Split('/')[1].ToLower();
            string contentType = "application/octet-stream";
            
            ImageFormat imageFormat = null;
            if (extension == "png")
            {
                imageFormat = ImageFormat.Png;
                contentType = "image/png";
            }
            else if (extension == "gif")
            {
                imageFormat = ImageFormat.Gif;
                contentType = "image/gif";
            }
            else if (extension == "bmp")
            {
                imageFormat = ImageFormat.Bmp;
                contentType = "image/bmp";
            }
            else if (extension == "jpeg")
            {
                imageFormat = ImageFormat.Jpeg;
                contentType = "image/jpeg";
            }
            else if (extension == "tiff")
            {
                // TIFF input is saved as GIF, so the data URI declares image/gif.
                extension = "gif";
                imageFormat = ImageFormat.Gif;
                contentType = "image/gif";
            }
            else if (extension == "x-wmf")
            {
                extension = "wmf";
                imageFormat = ImageFormat.Wmf;
                contentType = "image/x-wmf";
            }

            // If the image format isn't one that we expect, ignore it,
            // and don't return markup for the link.
            if (imageFormat == null) return null;

            // Bitmap.Save throws ExternalException when GDI+ cannot encode the image in the chosen
            // format; such an image is then dropped, as an unknown format is.
            using (var ms = new MemoryStream())
            {
                try
                {
                    imageInfo.Bitmap.Save(ms, imageFormat);
                }
                catch (ExternalException)
                {
                    return null;
                }

                // Keeps the converter's style attribute and adds alt only when alt text exists;
                // XElement skips the null content.
                var img = new XElement(Xhtml.img,
                    new XAttribute(NoNamespace.src,
                        "data:" + contentType + ";base64," + Convert.ToBase64String(ms.ToArray())),
                            imageInfo.ImgStyleAttribute,
                                imageInfo.AltText != null ?
                                    new XAttribute(NoNamespace.alt, imageInfo.AltText) : null);

                return img;
            }
        }
    }
}
