/*
 * Rasterizes an image into a bitmap and saves it in the requested format; ImageToStream uses this
 * for metafile sources. Sources below 96 dpi are enlarged by a whole-number factor, and each side
 * is capped at 5000 pixels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class MetafileSaver
	{
		private const float DefaultResolution = 96;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SaveMetafile(Image image, ImageFormat format, Stream stream)
		{
			var scaleX = 1f;
			var scaleY = 1f;

			var horizontalResolution = image.HorizontalResolution == 0 ? DefaultResolution : image.HorizontalResolution;
			var verticalResolution = image.VerticalResolution == 0 ? DefaultResolution : image.VerticalResolution;

			// For example, a 200×100 image at 72 dpi gets ceil(96/72) = 2, giving a 400×200 bitmap
			// at 144 dpi with the same physical size. A source 10000 pixels wide is scaled to 0.5
			// by the cap.
			if (horizontalResolution < DefaultResolution)
				scaleX = (int)Math.Ceiling(DefaultResolution / horizontalResolution);
			if (verticalResolution < DefaultResolution)
				scaleY = (int)Math.Ceiling(DefaultResolution / verticalResolution);

			scaleX = Math.Min(scaleX, 5000f / image.Width);
			scaleY = Math.Min(scaleY, 5000f / image.Height);

			using (var img = new Bitmap((int)(image.Width * scaleX), (int)(image.Height * scaleY)))
			{
				img.SetResolution(horizontalResolution * scaleX, verticalResolution * scaleY);
				using (var g = Graphics.FromImage(img))
				{
					g.Clear(Color.Transparent);
					g.DrawImage(image, 0, 0, (int)(image.Width * scaleX), (int)(image.Height * scaleY));

					img.Save(stream, format);
				}
			}
		}
	}
}
