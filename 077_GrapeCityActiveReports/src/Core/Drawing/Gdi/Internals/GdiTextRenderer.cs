/*
 * Draws text by rasterizing it off-screen and then drawing the result onto a GDI+ Graphics as an
 * image. DrawString converts the incoming rectangle to page units and skips text that lies outside
 * the clip or is smaller than half a pixel. It then sizes a bitmap from the transform scale and
 * device DPI and renders the string into it with a GraphicsCanvas. On Windows this uses a GDI+
 * bitmap whose locked buffer is drawn into directly or filled from a WIC bitmap; elsewhere it uses
 * a GcBitmap round-tripped through PNG. The image is drawn back at the rectangle's origin, and the
 * Graphics modes are restored afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.DX;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Windows;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Internals
{
	internal class GdiTextRenderer : GdiTextRendererBase
	{
		private const int TwipsPerInch = 1440;
		private const float MinImageSize = 0.5f;
		/// <summary>
		/// Both the GDI+ and WIC bitmaps are 32-bit, which CopyToBitmap relies on for its row
		/// length.
		/// </summary>
		private const int BytesPerPixel = 4;
		private readonly Graphics _graphics;
		/// <summary>
		/// Equals 1 / (twips per page unit × PageScale); multiplying by it converts twips to page
		/// units. For example, with 20 twips per unit and PageScale 1 it is 0.05.
		/// </summary>
		private readonly float _pageUnitScaleFactor;
		private readonly IFontsFactory _fontsFactory;
		private readonly LineBreakingAlgorithm _lineBreaking;
		private readonly GrapeCity.ActiveReports.Drawing.Gdi.FontHinting _fontHinting;

		internal const string LicenseKey = "YOUR-LICENSE-KEY";

		/// <summary>
		/// Set once per process from the OS platform; it selects which rasterizing path DrawString
		/// uses.
		/// </summary>
		private static readonly bool IsWindows;
		/// <summary>
		/// Weakly held FontCache shared by every WIC bitmap. The WeakReference object itself also
		/// serves as the lock that serializes Windows rendering across all instances.
		/// </summary>
		private static readonly WeakReference<object> _fontCache;

		static GdiTextRenderer()
		{
			_fontCache = new WeakReference<object>(null);
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		public GdiTextRenderer(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, GrapeCity.ActiveReports.Drawing.Gdi.FontHinting fontHinting)
		{
			_graphics = graphics;
			_fontsFactory = fontsFactory;
			_lineBreaking = lineBreaking;
			_fontHinting = fontHinting;
			_pageUnitScaleFactor = 1f / (_graphics.GetTwipsInUnit() * graphics.PageScale);
		}

		public void DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF rect, GrapeCity.ActiveReports.Drawing.StringFormatEx format)
		{
			// The incoming rectangle is in twips; it is converted to page units for the clip test
			// and for final placement.
			rect = new RectangleF(rect.X * _pageUnitScaleFactor, rect.Y * _pageUnitScaleFactor, rect.Width * _pageUnitScaleFactor, rect.Height * _pageUnitScaleFactor);

			// An empty clip bound skips the test; otherwise text entirely outside the clip is not
			// drawn.
			if (!_graphics.ClipBounds.IsEmpty && !_graphics.ClipBounds.IntersectsWith(rect))
				return;
			float[] elements = _graphics.Transform.Elements;
			float scaleX = GetScale(elements[0], elements[2]);
			float scaleY = GetScale(elements[1], elements[3]);

			var dpiHeightRatio = _graphics.GetTwipsInUnit() * _graphics.PageScale;
			// Page units are converted to twips (× dpiHeightRatio), then inches (/1440), then
			// device pixels (× DPI), times the transform scale. Example: width 144 units, 20 twips
			// per unit, scale 1 and 96 DPI give 144·20/1440·96 = 192 pixels.
			var imageWidth = rect.Width * scaleX * dpiHeightRatio / TwipsPerInch * _graphics.DpiX;
			var imageHeight = rect.Height * scaleY * dpiHeightRatio / TwipsPerInch * _graphics.DpiY;

			if (imageHeight < MinImageSize || imageWidth < MinImageSize) return;

			// Extra columns are added on the right, at least one and growing with the horizontal
			// scale, so the 192-pixel example becomes 193. The height is not padded.
			imageWidth += Math.Max(1, (int)Math.Ceiling(scaleX));

			int width = (int)Math.Ceiling(imageWidth);
			int height = (int)Math.Ceiling(imageHeight);

			var img =
				IsWindows
				? DrawStringWindows(value, font, foreColor, rect, format, scaleX, scaleY, width, height, dpiHeightRatio)
				: DrawStringNonWindows(value, font, foreColor, rect, format, scaleX, scaleY, width, height, dpiHeightRatio);
			using (img)
			{
				var savedPixelOffsetMode = _graphics.PixelOffsetMode;
				var savedInterpolationMode = _graphics.InterpolationMode;
				try
				{
					// The product of the first two transform elements is non-zero only under
					// rotation or shear. In that case bicubic smoothing is used; otherwise pixels
					// are copied nearest-neighbor.
					var isAlignedPixel = Math.Abs(_graphics.Transform.Elements[0] * _graphics.Transform.Elements[1]) > 1e-6;
					_graphics.InterpolationMode = isAlignedPixel ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
					_graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

					// Inverts the pixel conversion above, so the image, padding included, is
					// anchored at the rectangle's top-left and may extend past its right edge.
					var rectImage = new RectangleF(
						new PointF(rect.X, rect.Y),
						new SizeF(img.Width * TwipsPerInch / (_graphics.DpiX * scaleX * dpiHeightRatio), img.Height * TwipsPerInch / (_graphics.DpiY * scaleY * dpiHeightRatio)));
					
					_graphics.DrawImage(img, rectImage);
				}
				finally
				{
					_graphics.PixelOffsetMode = savedPixelOffsetMode;
					_graphics.InterpolationMode = savedInterpolationMode;
				}
			}
		}

		private static float GetScale(float x, float y)
		{
			// Returns the length of the vector (x, y); the zero checks only skip the square root.
			// Example: (3, 4) gives 5, and (0, -2) gives 2.
			if (x == 0f && y == 0f) return 0f;
			if (x == 0f) return Math.Abs(y);
			if (y == 0f) return Math.Abs(x);
			return (float)Math.Sqrt(x * x + y * y);
		}

		private System.Drawing.Image DrawStringWindows(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF rect, GrapeCity.ActiveReports.Drawing.StringFormatEx format, float scaleX, float scaleY, int width, int height, float dpiHeightRatio)
		{
			// TrueType hinting uses a premultiplied-alpha buffer and other modes use straight
			// alpha; the same format is used for LockBits below.
			var pixelFormat = _fontHinting == GrapeCity.ActiveReports.Drawing.Gdi.FontHinting.TrueType
				? System.Drawing.Imaging.PixelFormat.Format32bppPArgb
				: System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			var bitmap = new System.Drawing.Bitmap(width, height, pixelFormat);
			try
			{
				bitmap.SetResolution(_graphics.DpiX * scaleX, _graphics.DpiY * scaleY);
				using (var gdi = Graphics.FromImage(bitmap))
				{
					gdi.Clear(Color.Transparent);
				}

				// Locked write-only so that a GcBitmap can draw straight into this memory or WIC
				// rows can be copied into it. The buffer stays locked until the finally block
				// below.
				var bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
				lock (_fontCache)
				{
					try
					{
						using (var image = CreateImage(bitmapData.Scan0, width, height, _graphics.DpiX * scaleX, _graphics.DpiY * scaleY))
						{
							GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas;
							GcBitmap gcBitmap = image as GcBitmap;
							// A GcBitmap over the locked buffer draws directly; otherwise the
							// image is a WIC bitmap with its own graphics.
							using (var graphics = gcBitmap?.CreateGraphics(Color.Transparent) ?? CreateGraphics(image))
							{
								canvas = new GraphicsCanvas(graphics, _fontsFactory, new GraphicsCanvas.CanvasSettings() { LineBreaking = _lineBreaking });
								using (var brushEx = canvas.CreateSolidBrush(foreColor))
								{
									// Text is laid out from the bitmap's origin, with the
									// rectangle's size converted back to twips (× dpiHeightRatio).
									canvas.DrawString(value, font, brushEx, new RectangleF(0, 0, rect.Width * dpiHeightRatio, rect.Height * dpiHeightRatio), format);
								}
							}
							// Only a WIC bitmap has separate memory, so only its pixels need
							// copying into the locked buffer.
							if (gcBitmap == null)
								CopyToBitmap(width, height, bitmapData, image);
						}
					}
					finally
					{
						bitmap.UnlockBits(bitmapData);
					}
				}
			}
			catch
			{
				// On failure the bitmap is released before rethrowing; on success the caller owns
				// it and disposes it.
				bitmap.Dispose();
				throw;
			}
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GrapeCity.Documents.Drawing.GcGraphics CreateGraphics(IImage a) =>
			((GcWicBitmap)a).CreateGraphics(Color.Transparent);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CopyToBitmap(int width, int height, BitmapData bitmapData, IImage image)
		{
			var scan0 = bitmapData.Scan0;
			var outStride = bitmapData.Stride;
			// Rows are copied one at a time because the two strides may differ. Each pointer
			// advances by its own stride, and only width × 4 bytes per row are copied.
			using (var inLock = ((GcWicBitmap)image).NativeBitmap.Lock(IntPtr.Zero, GrapeCity.Documents.DX.WIC.BitmapLockFlags.Read))
			{
				var inPtr = inLock.GetDataPointer();
				var inStride = inLock.GetStride();

				var bytesPerRow = width * BytesPerPixel;
				for (var y = 0; y < height; y++)
				{
					DXUtil.CopyMemory(scan0, inPtr, bytesPerRow);
					inPtr += inStride;
					scan0 += outStride;
				}
			}
		}

		private IImage CreateImage(IntPtr pBuffer, int width, int height, float dpiX, float dpiY)
		{
			// With TrueType hinting a WIC bitmap is tried first; any failure creating it falls
			// back to a GcBitmap drawn directly into the locked buffer.
			if (_fontHinting == GrapeCity.ActiveReports.Drawing.Gdi.FontHinting.TrueType)
			{
				try
				{
					return CreateGcWicBitmap(width, height, dpiX, dpiY);
				}
#pragma warning disable CA1031 // catch generic
				catch (Exception)
				{
					//ignore
				}
#pragma warning restore CA1031
			}

			var gcBitmap = new GcBitmap(pBuffer, width, height, false, false, dpiX, dpiY);
			gcBitmap.ApplyLicenseKey(LicenseKey);
			return gcBitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IImage CreateGcWicBitmap(int width, int height, float dpiX, float dpiY)
		{						
			// The cache is recreated when the weak target has been collected. Its only caller runs
			// under the lock on _fontCache, so the check and the set do not race.
			if (!_fontCache.TryGetTarget(out var fontCache))
				_fontCache.SetTarget(fontCache = new FontCache());
		
			var gcWicBitmap = new GcWicBitmap(width, height, false, dpiX, dpiY);
			gcWicBitmap.ApplyLicenseKey(LicenseKey);
			gcWicBitmap.SetFontCache((FontCache)fontCache);
			return gcWicBitmap;
		}

		private System.Drawing.Image DrawStringNonWindows(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, Color foreColor, RectangleF rect, GrapeCity.ActiveReports.Drawing.StringFormatEx format, float scaleX, float scaleY, int width, int height, float dpiHeightRatio)
		{
			// Renders into a separate GcBitmap with aliased output, encodes it as PNG, and decodes
			// a GDI+ Image from that stream; the caller owns the returned Image.
			using (var bitmap = new GcBitmap(width, height, false, _graphics.DpiX * scaleX, _graphics.DpiY * scaleY, false))
			{
				bitmap.ApplyLicenseKey(LicenseKey);
				using (var graphics = bitmap.CreateGraphics(Color.Transparent))
				{
					graphics.Renderer.Aliased = true;
					GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas = new GraphicsCanvas(graphics, _fontsFactory, new GraphicsCanvas.CanvasSettings() { LineBreaking = _lineBreaking });
					graphics.FillRectangle(new Rectangle(0, 0, width, height), Color.Transparent);

					using (var brushEx = canvas.CreateSolidBrush(foreColor))
					{
						canvas.DrawString(value, font, brushEx, new RectangleF(0, 0, rect.Width * dpiHeightRatio, rect.Height * dpiHeightRatio), format);
					}
				}

				var ms = new System.IO.MemoryStream();
				bitmap.SaveAsPng(ms);
				ms.Position = 0;
				return System.Drawing.Image.FromStream(ms);
			}
		}
	}
}
