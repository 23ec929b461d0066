/*
 * Renders an image from an ImageInfo onto a new bitmap and returns it as a PNG ImageInfo. WMF/EMF
 * inputs, recognised only by their MIME type, are enlarged by a whole-number factor when their
 * resolution is below 96 dpi. Any image is limited to 5000 pixels per side. The input stream is
 * rewound on every exit, and any failure yields an empty ImageInfo.
 */
using System.Drawing;
using System;
using System.Drawing.Imaging;
using System.IO;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Converter is used to convert images, including WMF and EMF, to PNG images.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	#pragma warning disable CS1591
	public sealed class EmfImageConverterService : IImageConverterService
	{
		private EmfImageConverterService(){
			// ReSharper disable once UnusedVariable
			var dummy = typeof(Metafile).AssemblyQualifiedName;//force reference to GDI+
		}
		//---WMF Support---
		private static readonly string MimeBitmap = "image/bmp";
		private static readonly string MimeGif = "image/gif";
		private static readonly string MimePng = "image/png";
		private static readonly string MimeJpeg = "image/jpeg";
		private static readonly string MimeSvgXml = "image/svg+xml";
		private static readonly string MimeWmf = "image/wmf";
		private static readonly string MimeEmf = "image/emf";
		private static readonly string MimeXWmf = "image/x-wmf";
		private static readonly string MimeXEmf = "image/x-emf";
		private const float DefaultResolution = 96f;
		
		/// <summary>
		/// Shared instance; the constructor is private, so this is the only way to obtain the
		/// converter.
		/// </summary>
		public static readonly IImageConverterService Instance = new EmfImageConverterService();

		//Convert images to PNG, upscaling low-resolution metafiles
		public ImageInfo Convert(ImageInfo imageInfo)
		{
			try
			{
				using (var img = System.Drawing.Image.FromStream(imageInfo.Stream))
				{
					float scaleX = 1, scaleY = 1;
					// The metafile check uses the declared MIME type only, not the decoded image
					// format.
					bool isMetafile = (imageInfo.MimeType == MimeWmf
						                  || imageInfo.MimeType == MimeEmf
						                  || imageInfo.MimeType == MimeXWmf
						                  || imageInfo.MimeType == MimeXEmf);
					// A reported resolution of zero is treated as 96 dpi, so the divisions below
					// never divide by zero.
					float resX = img.HorizontalResolution == 0 ? DefaultResolution : img.HorizontalResolution;
					float resY = img.VerticalResolution == 0 ? DefaultResolution : img.VerticalResolution;
					if (isMetafile)
					{
						// The resolution may be false when read from the windows metafile, so we will calculate it ourselves.
						if (resX < DefaultResolution)
							scaleX = (int)Math.Ceiling(DefaultResolution / resX);
						if (resY < DefaultResolution)
							scaleY = (int)Math.Ceiling(DefaultResolution / resY);
					}
					// This cap also applies to non-metafiles and can shrink them. Example: a 3000
					// px wide image with factor 2 gets min(2, 1.67) = 1.67, so it renders 5000 px
					// wide.
					scaleX = Math.Min(scaleX, 5000f / img.Width);
					scaleY = Math.Min(scaleY, 5000f / img.Height);
					using (var bitmap = new Bitmap((int)(img.Width * scaleX), (int)(img.Height * scaleY)))
					{
						// The resolution grows with the pixel count, so the physical size stays
						// the same: 72 dpi at factor 2 becomes 144 dpi.
						bitmap.SetResolution(resX * scaleX, resY * scaleY);
						using (var graphics = Graphics.FromImage(bitmap))
						{
							// Starting from transparent keeps areas the image does not paint
							// transparent in the PNG.
							graphics.Clear(Color.Transparent);
							graphics.DrawImage(img, 0, 0, (int)(img.Width * scaleX), (int)(img.Height * scaleY));
							var stream = new MemoryStream();
							bitmap.Save(stream, ImageFormat.Png);
							// The new stream is rewound for the reader and is not disposed here;
							// the returned ImageInfo takes it.
							stream.Position = 0;
							return new ImageInfo(stream, MimePng);
						}
					}
				}
			}
			catch (Exception)
			{
				return new ImageInfo();
			}
			finally
			{
				// Rewinds the caller's stream after FromStream has read it, whether conversion
				// succeeded or not.
				imageInfo.Stream.Position = 0;
			}
		}
	}
	#pragma warning restore CS1591
}
