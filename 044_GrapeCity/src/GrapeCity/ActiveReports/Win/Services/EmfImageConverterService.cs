/*
 * Converts an image stream to PNG. It loads the image with GDI+ and redraws it onto a transparent
 * bitmap. Metafile inputs below 96 DPI are first scaled up by a whole-number factor, and no output
 * side can exceed 5000 pixels. The input stream is rewound on every path, and any failure returns
 * an empty ImageInfo.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Rendering.Image;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Implementation of <see cref="IImageConverterService"/> interface
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class EmfImageConverterService : IImageConverterService
	{
		/// <summary>
		/// The singleton instance
		/// </summary>
		public static readonly IImageConverterService Instance = new EmfImageConverterService();

		private const string MimeBitmap = "image/bmp";
		private const string MimeGif = "image/gif";
		private const string MimePng = "image/png";
		private const string MimeJpeg = "image/jpeg";
		private const string MimeSvgXml = "image/svg+xml";
		private const string MimeWmf = "image/wmf"; // not official mime type
		private const string MimeEmf = "image/emf"; // not official mime type
		private const string MimeXWmf = "image/x-wmf";
		private const string MimeXEmf = "image/x-emf";

		private const float DefaultResolution = 96f;

		private EmfImageConverterService()
		{
			// Add this reference to keep System.Drawing.Primitives dll in the output folder
			var _ = typeof(Metafile).AssemblyQualifiedName;
		}

		/// <summary>
		/// Convers an image.
		/// </summary>
		/// <param name="imageInfo">An image to convert.</param>
		/// <returns>The converted image</returns>
		public ImageInfo Convert(ImageInfo imageInfo)
		{
			try
			{
				using (Image image = Image.FromStream(imageInfo.Stream))
				{
					float scaleX = 1;
					float scaleY = 1;
					// Metafile inputs are recognised only by their MIME type, using the four
					// EMF/WMF variants. The image content itself is not inspected.
					bool isMetafile = imageInfo.MimeType == MimeWmf || imageInfo.MimeType == MimeEmf || imageInfo.MimeType == MimeXWmf || imageInfo.MimeType == MimeXEmf;
					// Some images report zero resolution, so 96 DPI is used in that case and no
					// later division is by zero.
					float horizontalResolution = image.HorizontalResolution == 0 ? DefaultResolution : image.HorizontalResolution;
					float verticalResolution = image.VerticalResolution == 0 ? DefaultResolution : image.VerticalResolution;
					if (isMetafile)
					{
						// The scale is rounded up to a whole number. For example, 72 DPI gives
						// 96/72 = 1.33, which becomes a scale of 2.
						if (horizontalResolution < DefaultResolution)
							scaleX = (int)Math.Ceiling(DefaultResolution / horizontalResolution);
						if (verticalResolution < DefaultResolution)
							scaleY = (int)Math.Ceiling(DefaultResolution / verticalResolution);
					}

					// This caps each side at 5000 px, for metafiles and plain images alike. A 3000
					// px metafile at scale 2 becomes min(2, 1.667) and so 5000 px. A 10000 px
					// bitmap is scaled down by 0.5.
					scaleX = Math.Min(scaleX, 5000f / (float)image.Width);
					scaleY = Math.Min(scaleY, 5000f / (float)image.Height);
					using (Bitmap newImage = new Bitmap((int)(image.Width * scaleX), (int)(image.Height * scaleY)))
					{
						// Multiplying the resolution by the same scale keeps the physical size of
						// the image unchanged.
						newImage.SetResolution(horizontalResolution * scaleX, verticalResolution * scaleY);
						using (var gp = Graphics.FromImage(newImage))
						{
							gp.Clear(System.Drawing.Color.Transparent);
							gp.DrawImage(image, 0, 0, (int)(image.Width * scaleX), (int)(image.Height * scaleY));

							// The stream is not disposed here, because the returned ImageInfo owns
							// it.
							MemoryStream newStream = new MemoryStream();

							newImage.Save(newStream, ImageFormat.Png);
							newStream.Position = 0;

							return new ImageInfo(newStream, MimePng);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any load or draw failure, including unreadable image data, produces an empty
				// ImageInfo instead of an exception.
				return new ImageInfo();
			}
			finally
			{
				// This runs after the return value is built. It rewinds the caller's stream so it
				// can be read again.
				imageInfo.Stream.Position = 0;
			}
		}
	}
}
