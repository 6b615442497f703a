// Stand-in for the OpenXmlPowerTools package (not served on NuGet), written from this code's calls:
// what the converter hands to the image handler for each picture of the document.
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace OpenXmlPowerTools
{
	public class ImageInfo
	{
		/// <summary>Content type of the image part, for example "image/png".</summary>
		public string ContentType { get; set; }

		/// <summary>The picture's data, which the handler saves in the format it wants.</summary>
		public EmbeddedImage Bitmap { get; set; }

		/// <summary>The raw bytes of the image part.</summary>
		public byte[] Bytes => Bitmap?.Bytes;

		/// <summary>A style attribute giving the picture's displayed size, or null if the document gives none.</summary>
		public XAttribute ImgStyleAttribute { get; set; }

		/// <summary>The picture's description (or title) from the document, or null.</summary>
		public string AltText { get; set; }
	}

	/// <summary>The bytes of an embedded picture, in the format its content type names.</summary>
	public class EmbeddedImage
	{
		public EmbeddedImage(byte[] bytes, string contentType)
		{
			Bytes = bytes;
			Format = FormatOf(contentType);
		}

		public byte[] Bytes { get; }

		/// <summary>The stored format, or null when the content type names none GDI+ knows.</summary>
		public ImageFormat Format { get; }

		/// <summary>
		/// Writes the picture in the given format. The stored bytes are written as they are when the format is
		/// the stored one; otherwise the picture is re-encoded through GDI+, which only Windows has. A picture
		/// that cannot be written so throws <see cref="ExternalException"/>, as GDI+ does.
		/// </summary>
		public void Save(Stream stream, ImageFormat format)
		{
			if (format == null) throw new ArgumentNullException(nameof(format));
			if (Format != null && Format.Guid == format.Guid)
			{
				stream.Write(Bytes, 0, Bytes.Length);
				return;
			}
			if (!OperatingSystem.IsWindows())
				throw new ExternalException($"Cannot re-encode a {Format?.ToString() ?? "unknown"} picture as {format} on this platform.");
			try
			{
				using (var source = new MemoryStream(Bytes))
				using (var bitmap = new System.Drawing.Bitmap(source))
					bitmap.Save(stream, format);
			}
			catch (ArgumentException e)
			{
				// GDI+ reports undecodable data as an ArgumentException
				throw new ExternalException(e.Message, e);
			}
		}

		private static ImageFormat FormatOf(string contentType)
		{
			switch (contentType?.ToLowerInvariant())
			{
				case "image/png": return ImageFormat.Png;
				case "image/gif": return ImageFormat.Gif;
				case "image/bmp": return ImageFormat.Bmp;
				case "image/jpeg":
				case "image/jpg": return ImageFormat.Jpeg;
				case "image/tiff": return ImageFormat.Tiff;
				case "image/x-wmf": return ImageFormat.Wmf;
				case "image/x-emf": return ImageFormat.Emf;
				case "image/x-icon": return ImageFormat.Icon;
				default: return null;
			}
		}
	}
}
