/*
 * Wraps a GcBitmap and its graphics as one page surface. Create sizes the bitmap from twips and
 * the settings' DPI and prepares aliased graphics filled with the background. Callers draw through
 * Graphics, and Save encodes the result, while Load is the stream-to-image loader PageGenerator
 * gives its image manager.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using ImageFormats = GrapeCity.ActiveReports.Export.Image.Page.ImageFormats;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
	internal class GcBitmapSurface : IBitmapImage, IDisposable
	{
		private const float TwipsInInch = 1440f;

		public static IImage Load(Stream stream)
		{
			return Documents.Drawing.Image.FromStream(stream, false);
		}

		public static IBitmapImage Create(ImageSettings info, System.Drawing.SizeF sizeTwips)
		{
			// Twips become pixels with truncation: a 12240-twip width at 96 DPI gives 12240 * 96 /
			// 1440 = 816 pixels.
			var size = new System.Drawing.Size((int)(sizeTwips.Width * info.DpiX / TwipsInInch),
				(int)(sizeTwips.Height * info.DpiY / TwipsInInch));
			// The bitmap is opaque unless the background is transparent, so alpha is kept only
			// when it is needed.
			var b = new GcBitmap(size.Width, size.Height, !info.BackgroundColor.IsTransparent(), info.DpiX, info.DpiY);
			b.ApplyLicenseKey(PageGenerator.LicenseKey);
			var g = b.CreateGraphics(info.BackgroundColor);
			g.Renderer.Aliased = true;
			return new GcBitmapSurface(b, g, info);
		}

		private GcBitmapSurface(GcBitmap b, GcBitmapGraphics g, ImageSettings info)
		{
			_bitmap = b;

			_g = g;

			_info = info;
		}
		
		public void Dispose()
		{
			_bitmap.Dispose();
		}

		public GcGraphics Graphics => _g;

		public void Save(Stream outputStream, ImageFormats format)
		{
			// Only these four formats are encoded, and Tiff or any other value throws;
			// ImageRendering sends TIFF output through the TIFF generator instead.
			switch (format)
			{
				case ImageFormats.Gif:
					_bitmap.SaveAsGif(outputStream);
					break;
				case ImageFormats.Png:
					_bitmap.SaveAsPng(outputStream);
					break;
				case ImageFormats.Jpeg:
					_bitmap.SaveAsJpeg(outputStream, null, _info.JpegQuality);
					break;
				case ImageFormats.Bmp:
					_bitmap.SaveAsBmp(outputStream);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(format), format, "Unsupported image type");
			}
		}

		private readonly GcBitmap _bitmap;
		private readonly ImageSettings _info;
		private readonly GcGraphics _g;
	}
}
