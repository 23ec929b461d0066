/*
 * Draws text onto a System.Drawing Graphics by rendering it first into an off-screen bitmap at
 * device resolution with the GrapeCity.Documents imaging canvas, then drawing that bitmap into the
 * target rectangle. DrawString converts the twip rectangle into graphics units, skips text outside
 * the clip, and sizes the bitmap in pixels from the transform scale and DPI. On Windows the bitmap
 * is filled through either a WIC bitmap with a shared font cache or a GcBitmap over the locked
 * pixel memory; elsewhere a GcBitmap is rendered and passed back as PNG. The Graphics'
 * interpolation and pixel-offset modes are restored after drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Imaging.Windows;

namespace GrapeCity.ActiveReports.Core.Drawing.Gdi.Canvas
{
	/// <summary>
	/// Default implementation of string render engine using GrapeCity.Documents.Imaging
	/// </summary>
	internal class GdiTextPainter : TextRendererBase
	{
		private const int TwipsPerInch = 1440;
    internal const string LicenseKey = "YOUR-LICENSE-KEY";
    /// <summary>
    /// Selects between the WIC-capable rendering path and the platform-independent one in
    /// DrawString.
    /// </summary>
    private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    /// <summary>
    /// Holds one FontCache shared by all WIC bitmaps; being weak, it can be collected when unused
    /// and is rebuilt on demand. It also serves as the lock object that serializes all Windows
    /// renders.
    /// </summary>
    private static readonly WeakReference<object> _fontCache = new WeakReference<object>(null);
    private readonly Graphics _graphics;
		private readonly LineBreakingAlgorithm _lineBreaking;
    private readonly FontHinting _fontHinting;
    private readonly float _twipsInUnit;
    private readonly IFontsFactory _fontsFactory;

    /// <summary>
    /// Initializes a new instance of GdiTextPainter class
    /// </summary>
    /// <param name="graphics">An instance of Graphics class</param>
    /// <param name="fontsFactory">An instance of IFontsFactory used to create font object</param>
    /// <param name="lineBreaking">A preferred line breaking algorithm if applicable.</param>
    /// <param name="fontHinting">A font hinting technique which will be used for grapheme to pixel conversion for impossible to align graphemes.</param>
    public GdiTextPainter(Graphics graphics, IFontsFactory fontsFactory, LineBreakingAlgorithm lineBreaking, FontHinting fontHinting)
    {
      _graphics = graphics;
      _fontsFactory = fontsFactory;
      _lineBreaking = lineBreaking;
      _fontHinting = fontHinting;
      // Graphics units per twip, including PageScale; e.g. PageUnit Point (20 twips per unit) with
      // PageScale 1 gives 0.05, so a 1440-twip rectangle becomes 72 points.
      _twipsInUnit = 1.0f / (_graphics.GetTwipsInUnit() * graphics.PageScale);
    }

    /// <summary>
    /// Draw string in given bounds using given formatting and styling
    /// </summary>
    /// <param name="value">The string to be drawn</param>
    /// <param name="font">Font and style information to be applied on string drawing</param>
    /// <param name="foreColor">Text color of the string</param>
    /// <param name="rect"> The bounding box for string in which text would be drawn</param>
    /// <param name="format">Format used to apply on string</param>
    public void DrawString(string value, FontInfo font, Color foreColor, RectangleF rect, StringFormatEx format)
    {
      // The incoming rectangle is in twips; from here on rect is in graphics units.
      rect = new RectangleF(rect.X * _twipsInUnit, rect.Y * _twipsInUnit, rect.Width * _twipsInUnit, rect.Height * _twipsInUnit);
      // An empty clip is not treated as excluding everything, so drawing continues when ClipBounds
      // is empty.
      if (!_graphics.ClipBounds.IsEmpty)
      {
        if (!_graphics.ClipBounds.IntersectsWith(rect))
          return;
      }

      // Length of a two-component vector, with shortcuts for axis-aligned cases.
      Func<float, float, float> abs = (x, y) =>
      {
        if (x == 0 && y == 0)
          return 0;
        if (x == 0)
          return Math.Abs(y);
        if (y == 0)
          return Math.Abs(x);
        return (float)Math.Sqrt(x * x + y * y);
      };
      // The scale factors are the lengths of the transform's columns, so they stay correct under
      // rotation.
      var m = _graphics.Transform.Elements;
      var scaleX = abs(m[0], m[2]);
      var scaleY = abs(m[1], m[3]);

      float twipsInUnit = _graphics.GetTwipsInUnit() * _graphics.PageScale;

      // Target size in device pixels: units to twips, twips to inches, inches to pixels. E.g. a
      // 2-unit width in inches at 96 DPI and scale 1 gives 192.
      var width = rect.Width * scaleX * twipsInUnit / TwipsPerInch * _graphics.DpiX;
      var height = rect.Height * scaleY * twipsInUnit / TwipsPerInch * _graphics.DpiY;
      if ((height < 0.5) || (width < 0.5))
        return;

      // At least one extra pixel of width is added before rounding up, e.g. 192 becomes 193.
      width += Math.Max(1, (int)Math.Ceiling(scaleX));
      var widht = (int)Math.Ceiling(width);
      var height1 = (int)Math.Ceiling(height);

      var img = IsWindows
        ? DrawString_Win(value, font, foreColor, rect, format, scaleX, scaleY, widht, height1, twipsInUnit)
        : DrawString_Dotnet(value, font, foreColor, rect, format, scaleX, scaleY, widht, height1, twipsInUnit);

      try
      {
        var pixelOffsetMode = _graphics.PixelOffsetMode;
        var interpolationMode = _graphics.InterpolationMode;
        try
        {
          // A nonzero M11·M12 indicates rotation or skew, where bicubic filtering smooths the
          // resampled bitmap; otherwise nearest neighbor keeps pixels unblurred.
          bool nonstandard = Math.Abs(_graphics.Transform.Elements[0] * _graphics.Transform.Elements[1]) > 1e-6;
          _graphics.InterpolationMode = nonstandard ? System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic : System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
          _graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
          // The bitmap's pixel size is converted back into graphics units, so it lands at the
          // rectangle's origin at device scale.
          var destRect = new RectangleF(
            new PointF(rect.X, rect.Y)
            , new SizeF(img.Width * TwipsPerInch / (_graphics.DpiX * scaleX * twipsInUnit)
              , img.Height * TwipsPerInch / (_graphics.DpiY * scaleY * twipsInUnit)));
          _graphics.DrawImage(img, destRect);
        }
        finally
        {
          _graphics.PixelOffsetMode = pixelOffsetMode;
          _graphics.InterpolationMode = interpolationMode;
        }
      }
      finally
      {
        img.Dispose();
      }
    }

    private System.Drawing.Image DrawString_Win(string value, FontInfo font, Color foreColor, RectangleF rect, StringFormatEx format, float scaleX, float scaleY, int widht, int height1, float twipsInUnit)
    {
      // TrueType hinting renders through WIC, which pairs with premultiplied alpha; other modes
      // use straight ARGB.
      var pixelFormat = _fontHinting == FontHinting.TrueType ? PixelFormat.Format32bppPArgb : PixelFormat.Format32bppArgb;
      var image = new Bitmap(widht, height1, pixelFormat);
      try
      {
        // The resolution carries the transform scale, so text is laid out at device pixel density.
        image.SetResolution(_graphics.DpiX * scaleX, _graphics.DpiY * scaleY);

        using (var g2 = Graphics.FromImage(image))
          g2.Clear(Color.Transparent);

        // The pixels stay locked during rendering because the GcBitmap fallback draws straight
        // into this memory.
        var data = image.LockBits(new Rectangle(0, 0, widht, height1), ImageLockMode.WriteOnly, pixelFormat);
        lock (_fontCache)
        {
          try
          {
            // The layout rectangle is passed in twips at the bitmap origin.
            using (IImage bmp = CreateImage(data.Scan0, widht, height1, _graphics.DpiX * scaleX, _graphics.DpiY * scaleY))
            {
              GcBitmap gcbitmap = bmp as GcBitmap;
              using (GcGraphics g = gcbitmap?.CreateGraphics(Color.Transparent)
              ?? CreateGraphicsWinWic(bmp))
              {
                IDrawingCanvas canvas = new GraphicsCanvas(g, _fontsFactory, new GraphicsCanvas.CanvasSettings() { LineBreaking = _lineBreaking });
                using (var brush = canvas.CreateSolidBrush(foreColor))
                  canvas.DrawString(value, font, brush, new RectangleF(0, 0, rect.Width * twipsInUnit, rect.Height * twipsInUnit), format);
              }
              // A WIC bitmap holds its own pixels, so they must be copied back into the locked
              // GDI+ bitmap.
              if (gcbitmap == null)
              {
                WinWicCopy(widht, height1, data, bmp);
              }

            }
          }
          finally
          {
            image.UnlockBits(data);
          }
        }
      }
      catch
      {
        image.Dispose();
        throw;
      }

      return image;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static GcGraphics CreateGraphicsWinWic(IImage bmp)
    {
      return ((GcWicBitmap)bmp).CreateGraphics(Color.Transparent);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void WinWicCopy(int widht, int height1, BitmapData data, IImage bmp)
    {
      // Copies width × 4 bytes per row, four bytes per 32-bit pixel, advancing each pointer by its
      // own stride because the two buffers may pad rows differently.
      IntPtr dest = data.Scan0;
      int destStride = data.Stride;
      using (var bmpdata = ((GcWicBitmap)bmp).NativeBitmap.Lock(IntPtr.Zero, GrapeCity.Documents.DX.WIC.BitmapLockFlags.Read))
      {
        IntPtr src = bmpdata.GetDataPointer();
        int srcStride = bmpdata.GetStride();
        var w3 = widht * 4;

        for (var j = 0; j < height1; j++)
        {
          GrapeCity.Documents.DX.DXUtil.CopyMemory(dest, src, w3);
          src += srcStride;
          dest += destStride;
        }
      }
    }

    /// <summary>
    /// TrueType hinting tries a WIC bitmap first; if that throws, a GcBitmap over the given pixel
    /// memory is used instead.
    /// </summary>
    private IImage CreateImage(IntPtr data, int width, int height, float dpiX, float dpiY)
    {
      if (_fontHinting == FontHinting.TrueType)
      {
        try
        {
          return CreateImage(width, height, dpiX, dpiY);
        }
        catch (Exception)
        {
          // fallback to defaults
        }
      }
      GcBitmap bitmap = new GcBitmap(data, width, height, false, false, dpiX, dpiY);
      bitmap.ApplyLicenseKey(LicenseKey);
      return bitmap;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static IImage CreateImage(int width, int height, float dpiX, float dpiY)
    {
      // Runs under the _fontCache lock, so only one FontCache is created even when several
      // painters render.
      if (!_fontCache.TryGetTarget(out object cache))
        _fontCache.SetTarget(cache = new FontCache());

      GcWicBitmap bitmap = new GcWicBitmap(width, height, false, dpiX, dpiY);
      bitmap.ApplyLicenseKey(LicenseKey);
      bitmap.SetFontCache((FontCache)cache);
      return bitmap;
    }

		/// <summary>
		/// Renders the string into a GcBitmap when WIC is not available
		/// </summary>
		private System.Drawing.Image DrawString_Dotnet(string value, FontInfo font, Color foreColor, RectangleF rect, StringFormatEx format, float scaleX, float scaleY, int widht, int height1, float twipsInUnit)
    {
      // Unlike the Windows path, this bitmap is not tied to GDI+ memory, so its pixels are handed
      // over through PNG encoding.
      using (GcBitmap image = new GcBitmap(widht, height1, false
        , _graphics.DpiX * scaleX, _graphics.DpiY * scaleY, false))
      {
        image.ApplyLicenseKey(LicenseKey);

        using (GcBitmapGraphics g = image.CreateGraphics(Color.Transparent))
        {
          // Aliased rendering yields hard-edged glyph pixels in the bitmap.
          g.Renderer.Aliased = true;

          IDrawingCanvas canvas = new GraphicsCanvas(g, _fontsFactory, new GraphicsCanvas.CanvasSettings() { LineBreaking = _lineBreaking });
          g.FillRectangle(new Rectangle(0, 0, widht, height1), Color.Transparent);
          using (var brush = canvas.CreateSolidBrush(foreColor))
            canvas.DrawString(value, font, brush, new RectangleF(0, 0, rect.Width * twipsInUnit, rect.Height * twipsInUnit), format);
        }

        // The stream is left open because Image.FromStream needs it for the image's whole
        // lifetime.
        MemoryStream ms = new MemoryStream();
        image.SaveAsPng(ms);
        ms.Position = 0;
        return System.Drawing.Image.FromStream(ms);
      }
    }
  }

}
