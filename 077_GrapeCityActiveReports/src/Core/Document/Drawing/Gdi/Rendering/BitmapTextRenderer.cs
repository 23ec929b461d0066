/*
 * Draws a text layout by rasterizing it into an off-screen GcBitmap at the target's effective
 * resolution. The result is encoded as PNG, reloaded as a GDI+ image and drawn back, scaled down,
 * over the layout rectangle. Layouts that are empty, outside the clip or smaller than half a
 * device pixel are skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
	internal sealed class BitmapTextRenderer : ITextLayoutRenderer
	{
		public void Render(TextLayout tl, System.Drawing.Graphics graphics, System.Drawing.PointF location)
		{
			float x = location.X, y = location.Y;
			// The layout box uses the maximum width and height when they are set, and the measured
			// content size when they are not.
			RectangleF layoutRect = new RectangleF(x, y, tl.MaxWidth ?? tl.ContentWidth, tl.MaxHeight ?? tl.ContentHeight);
			if (layoutRect.IsEmpty || !graphics.ClipBounds.IsEmpty && !graphics.ClipBounds.IntersectsWith(layoutRect))
				return;
			var M = graphics.Transform.Elements;
			// Transform.Elements is ordered m11, m12, m21, m22, dx, dy. The x scale is the length
			// of (m11, m21), so a 2× scale rotated 90° gives m11 = 0, m21 = -2 and a scale of 2.
			float scaleX = M[2] == 0 ? M[0] : (float)Math.Sqrt(M[0] * M[0] + M[2] * M[2]);
			float scaleY = M[1] == 0 ? M[3] : (float)Math.Sqrt(M[1] * M[1] + M[3] * M[3]);
			float rWidth = layoutRect.Width * scaleX;
			float rHeight = layoutRect.Height * scaleY;
			if (rHeight < 0.5 || rWidth < 0.5)
				return;
			// Measure in float, round to int for GcBitmap drawing, gdi GraphicsPath drawing uses floats,
			// final image is drawn in float and should match the text layout measurements.
			// The quality of the drawing is the same with or without a tiny correction here.
			rWidth += Math.Max(1, (int)Math.Ceiling(scaleX));
			int renderWidth = (int)Math.Ceiling(rWidth);
			int renderHeight = (int)Math.Ceiling(rHeight);
			var mem = new System.IO.MemoryStream();
			// The bitmap DPI is the device DPI times the transform scale, so text is rasterized at
			// the final device resolution. For example, 96 DPI at scale 2 gives 192.
			using (var bitmap = new GcBitmap(
				renderWidth,
				renderHeight,
				false, graphics.DpiX * scaleX, graphics.DpiY * scaleY, false)) {
				bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
				using (var g = bitmap.CreateGraphics(System.Drawing.Color.Transparent)) {
					var rc = new System.Drawing.Rectangle(0, 0, renderWidth, renderHeight);
					g.Renderer.Aliased = true;
					g.FillRectangle(rc, System.Drawing.Color.Transparent);
					g.DrawTextLayout(tl, new PointF());
				}

				// PNG is the hand-off format from GcBitmap to GDI+ and keeps the transparent
				// background.
				bitmap.SaveAsPng(mem);
			}

			mem.Position = 0;
			using (var image = System.Drawing.Image.FromStream(mem)) {
				((Bitmap)image).SetResolution(graphics.DpiX * scaleX, graphics.DpiY * scaleY);
				PixelOffsetMode oldPixelOffsetMode = graphics.PixelOffsetMode;
				System.Drawing.Drawing2D.InterpolationMode oldIMode = graphics.InterpolationMode;
				try {
					// A nonzero product of m11 and m12 means the transform rotates, and in that
					// case bicubic sampling is used instead of bilinear.
					bool rotated = Math.Abs(M[0] * M[1]) > 1e-6;
					graphics.InterpolationMode = rotated ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
					graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					// Dividing the pixel size by the scale brings the image back to page units.
					// For example, 201 pixels at scale 2 cover 100.5 units.
					var imageRect = new RectangleF(location, new System.Drawing.SizeF(image.Width / scaleX, image.Height / scaleY));
					graphics.DrawImage(image, imageRect);
				} finally {
					graphics.PixelOffsetMode = oldPixelOffsetMode;
					graphics.InterpolationMode = oldIMode;
				}
			}
		}
	}
}
