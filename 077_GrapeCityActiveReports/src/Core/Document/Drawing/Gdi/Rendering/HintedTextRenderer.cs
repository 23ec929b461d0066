/*
 * Draws a text layout by rasterizing it into a GDI+ Bitmap whose pixels are locked and written in
 * place, then drawing that bitmap scaled down over the layout rectangle. With TrueType hinting it
 * first tries a WIC-backed GcWicBitmap that shares a weakly held font cache, and copies that
 * surface row by row into the locked bits. If creating it throws, or with other hinting, a
 * GcBitmap wraps the locked buffer directly, so the text lands in the bitmap with no copy. All
 * native rasterization runs under a lock on the shared weak reference, so only one render at a
 * time does this work.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;

#nullable enable
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
	internal sealed class HintedTextRenderer : ITextLayoutRenderer
	{
		/// <summary>
		/// The weak reference lets the font cache be collected when unused, and it doubles as the
		/// lock object for rasterization.
		/// </summary>
		private static readonly WeakReference<object> _fontCache = new WeakReference<object>(null!);

		private readonly FontHinting _fontHinting;

		public HintedTextRenderer(FontHinting fontHinting)
		{
			_fontHinting = fontHinting;
		}

		public void Render(TextLayout tl, System.Drawing.Graphics graphics, System.Drawing.PointF location)
		{
			float x = location.X, y = location.Y;
			var layoutRect = new RectangleF(
				x, y,
				tl.MaxWidth ?? tl.ContentWidth,
				tl.MaxHeight ?? tl.ContentHeight);
			if (layoutRect.IsEmpty)
				return;
			if (!graphics.ClipBounds.IsEmpty && !graphics.ClipBounds.IntersectsWith(layoutRect))
				return;
			// This is the length of (a, b), returning the absolute value of the nonzero part when
			// the other is zero, so scales are never negative.
			Func<float, float, float> abs = (a, b) => {
				if (a == 0 && b == 0)
					return 0;
				return a == 0 ? Math.Abs(b) : b == 0 ? Math.Abs(a) : (float)Math.Sqrt(a * a + b * b);
			};
			var M = graphics.Transform.Elements;
			float scaleX = abs(M[0], M[2]);
			float scaleY = abs(M[1], M[3]);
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
			// Premultiplied ARGB is used for TrueType hinting and straight ARGB otherwise.
			// LockBits uses the same format, so the written bytes are read in that layout.
			var format = _fontHinting == FontHinting.TrueType ? System.Drawing.Imaging.PixelFormat.Format32bppPArgb : System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			using (var bitmap = new System.Drawing.Bitmap(renderWidth, renderHeight, format)) {
				bitmap.SetResolution(graphics.DpiX * scaleX, graphics.DpiY * scaleY);
				// The bitmap is cleared to transparent before its bits are locked, so untouched
				// pixels stay transparent.
				using (var drawGraphics = System.Drawing.Graphics.FromImage(bitmap))
					drawGraphics.Clear(System.Drawing.Color.Transparent);
				var bitmapData = bitmap.LockBits(new Rectangle(0, 0, renderWidth, renderHeight), ImageLockMode.WriteOnly, format);
				lock (_fontCache) {
					try {
						using (var wic = NewWicBitmap(bitmapData.Scan0, renderWidth, renderHeight, graphics.DpiX * scaleX, graphics.DpiY * scaleY)) {
							// A GcBitmap result wraps the locked buffer, so drawing writes
							// straight into it. Otherwise a WIC graphics draws onto its own
							// surface, which must then be copied.
							var gcBitmap = wic as GcBitmap;
							using (var g = gcBitmap?.CreateGraphics(System.Drawing.Color.Transparent) ?? CreateGraphics(wic))
								g.DrawTextLayout(tl, new PointF());
							if (gcBitmap == null)
								CopySurfaceToBitmap(renderWidth, renderHeight, bitmapData, wic);
						}
					} finally {
						// Unlocking in finally keeps the bitmap usable for DrawImage and releases
						// the bits even if drawing throws.
						bitmap.UnlockBits(bitmapData);
					}
				}

				PixelOffsetMode oldPixelOffsetMode = graphics.PixelOffsetMode;
				System.Drawing.Drawing2D.InterpolationMode oldIMode = graphics.InterpolationMode;
				try {
					bool rotated = Math.Abs(M[0] * M[1]) > 1e-6;
					graphics.InterpolationMode = rotated ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
					graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					// Dividing the pixel size by the scale brings the bitmap back to page units
					// over the layout rectangle.
					var imageRect = new RectangleF(location, new System.Drawing.SizeF(bitmap.Width / scaleX, bitmap.Height / scaleY));
					graphics.DrawImage(bitmap, imageRect);
				} finally {
					graphics.PixelOffsetMode = oldPixelOffsetMode;
					graphics.InterpolationMode = oldIMode;
				}
			}
		}

		/// <summary>
		/// Creates the graphics that draws onto the WIC bitmap.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static GcGraphics CreateGraphics(IImage wic) {
			// This cast holds because it is reached only when NewWicBitmap did not return a
			// GcBitmap.
			return ((GrapeCity.Documents.Imaging.Windows.GcWicBitmap)wic).CreateGraphics(System.Drawing.Color.Transparent);
		}

		/// <summary>
		/// Copies the pixels of the WIC bitmap into the locked bitmap data.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void CopySurfaceToBitmap(
			int renderWidth, int renderHeight,
			BitmapData bitmapData, IImage wic) {
			var scan0 = bitmapData.Scan0;
			int stride = bitmapData.Stride;
			using (var wicLock = ((GrapeCity.Documents.Imaging.Windows.GcWicBitmap)wic).NativeBitmap.Lock(IntPtr.Zero, GrapeCity.Documents.DX.WIC.BitmapLockFlags.Read))
			{
				var scan0_ = wicLock.GetDataPointer();
				var stride_ = wicLock.GetStride();
				// Each row copies width × 4 bytes (32 bits per pixel), and each pointer advances
				// by its own stride, since the two surfaces may pad rows differently. For example,
				// a width of 10 copies 40 bytes per row.
				var cw = renderWidth * 4;
				for (int i = 0; i < renderHeight; i++)
				{
					GrapeCity.Documents.DX.DXUtil.CopyMemory(scan0, scan0_, cw);
					scan0_ += stride_;
					scan0 += stride;
				}
			}
		}

		private IImage NewWicBitmap(IntPtr buffer, int width, int height, float dpiX, float dpiY) {
			// For TrueType hinting, any exception from the WIC path falls through to the GcBitmap
			// built over the locked buffer.
			if (_fontHinting == FontHinting.TrueType) {
				try {
					return NewWicBitmapGcw(width, height, dpiX, dpiY);
				} catch (Exception) {  }
			}

			var bitmap = new GcBitmap(buffer, width, height, false, false, dpiX, dpiY);
			bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
			return bitmap;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IImage NewWicBitmapGcw(int width, int height, float dpiX, float dpiY) {
			object? fontCache;
			// A cache that was never set, or has been collected, is recreated and stored. The
			// local variable keeps it alive for this call.
			if (!_fontCache.TryGetTarget(out fontCache))
				_fontCache.SetTarget(fontCache = new GrapeCity.Documents.Imaging.Windows.FontCache());
			var bitmap = new GrapeCity.Documents.Imaging.Windows.GcWicBitmap(width, height, false, dpiX, dpiY);
			bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");
			bitmap.SetFontCache((GrapeCity.Documents.Imaging.Windows.FontCache)fontCache);
			return bitmap;
		}
	}
}
