/*
 * Measures and wraps text by turning the document font into a GDI+ font and configuring an RText
 * from TextLayoutParams. RText then breaks lines against a per-thread Graphics built on a 1x1
 * bitmap. Layout, LayoutShrinkToFit and TrimTextLines share this pattern and differ in the RText
 * formatting call they make. GetLineHeight uses font metrics alone. When SetThreadStaticFontsCache
 * has supplied a cache on the current thread, fonts come from it; otherwise each call creates and
 * disposes its own GDI+ font.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
  public sealed class GdiTextLayoutService : ITextLayoutService, ITextLineHeightService, ITextLayoutServiceFontsCache
  {
    private static readonly string[] EmptyLines = new string[0];
    /// <summary>
    /// Shared by all threads; the lock in G serialises creating Graphics objects over it.
    /// </summary>
    private static Bitmap _b = new Bitmap(1, 1);
    internal const float INCHTOPOINT = 72f;
    /// <summary>
    /// Thread-static, so each thread lazily gets its own Graphics in G.
    /// </summary>
    [ThreadStatic]
    private static Graphics _g;

    public static readonly ITextLayoutService Instance = new GdiTextLayoutService();
    /// <summary>
    /// Null on threads that never set a cache; when set, the cache owns the fonts and the methods
    /// skip disposal.
    /// </summary>
    [ThreadStatic]
    private static ConcurrentDictionary<GrapeCity.ActiveReports.Document.Drawing.Font, IDisposable> _fonts;

    private GdiTextLayoutService()
    {
    }

    /// <summary>
    /// Affects only the calling thread; passing null returns that thread to per-call font creation
    /// and disposal.
    /// </summary>
    public void SetThreadStaticFontsCache(ConcurrentDictionary<GrapeCity.ActiveReports.Document.Drawing.Font, IDisposable> fonts)
    {
      _fonts = fonts;
    }

    private static Graphics G
    {
      get
      {
        // Since _g is per thread, this check only races with the same thread and needs no second
        // check inside the lock.
        if (_g == null)
        {
          lock (_b)
            _g = Graphics.FromImage(_b);
        }

        return _g;
      }
    }

    public TextLayoutResult Layout(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, TextLayoutParams descriptor)
    {
      // Null or empty text yields no lines and zero size without creating a font.
      if (string.IsNullOrEmpty(text))
      {
        return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
      }

      // GetOrAdd reuses the GDI+ font cached for an equal document font and builds one on first
      // use; without a cache, a fresh font is built and disposed below.
      var gdiFont = (System.Drawing.Font)_fonts?.GetOrAdd(font, key => Extensions.GdiExtensions.ToGdi(font)) ?? Extensions.GdiExtensions.ToGdi(font);

      var rt = new RText(text, gdiFont, System.Drawing.Color.Black);

      using (var gc = new GraphicsCache(G))
      {
        rt.Alignment = descriptor.HorizontalAlignment;
        rt.VertAlignment = descriptor.VerticalAlignment;
        rt.Kinsoku = descriptor.EnableKinsoku;
        rt.Padding = descriptor.Padding.ToGdiPadding();
        rt.MultiLine = descriptor.MultiLine;
        rt.TextJustify = descriptor.TextJustify;
        rt.VerticalText = descriptor.IsVertical;
        rt.CharacterSpacing = descriptor.CharacterSpacing;
        rt.LineSpacing = descriptor.LineSpacing;
        rt.RightToLeft = descriptor.IsRtl;
        rt.WrapMode = descriptor.WrapMode;
        rt.TextAngle = descriptor.TextAngle;
        // All settings are assigned before formatting so the line breaking at this width uses
        // them.
        rt.FormatText(gc, width);
        // Logical lines are returned only for Distribute alignment; a null line list becomes the
        // empty array.
        var result = new TextLayoutResult(rt.GetLines() ?? EmptyLines, rt.GetParagraphSize(gc, width),
          descriptor.HorizontalAlignment == TextAlignment.Distribute ? rt.GetLogicalLines() : null);

        // Disposed only when no cache owns it.
        if (_fonts == null)gdiFont.Dispose();

        return result;
      }
    }

    public TextLayoutResult LayoutShrinkToFit(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, float height,
      TextLayoutParams descriptor, out float fontSize)
    {
      // Preset so the empty-text return reports the requested size unchanged.
      fontSize = font.Size;

      if (string.IsNullOrEmpty(text))
      {
        return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
      }

      var gdiFont = (System.Drawing.Font)_fonts?.GetOrAdd(font, key => Extensions.GdiExtensions.ToGdi(font)) ?? Extensions.GdiExtensions.ToGdi(font);

      var rt = new RText(text, gdiFont, System.Drawing.Color.Black);

      using (var gc = new GraphicsCache(G))
      {
        rt.Alignment = descriptor.HorizontalAlignment;
        rt.VertAlignment = descriptor.VerticalAlignment;
        rt.Kinsoku = descriptor.EnableKinsoku;
        rt.Padding = descriptor.Padding.ToGdiPadding();
        rt.MultiLine = descriptor.MultiLine;
        rt.TextJustify = descriptor.TextJustify;
        rt.VerticalText = descriptor.IsVertical;
        rt.CharacterSpacing = descriptor.CharacterSpacing;
        rt.LineSpacing = descriptor.LineSpacing;
        rt.RightToLeft = descriptor.IsRtl;
        rt.WrapMode = descriptor.WrapMode;
        rt.TextAngle = descriptor.TextAngle;

        // The returned font's Size is reported back through fontSize, and the lines and size below
        // are read from this formatting.
        var shrinkedFont = rt.FormatTextShrinkToFit(gc, gdiFont, width, height);

        fontSize = shrinkedFont.Size;

        var result = new TextLayoutResult(rt.GetLines() ?? EmptyLines, rt.GetParagraphSize(gc, width),
          descriptor.HorizontalAlignment == TextAlignment.Distribute ? rt.GetLogicalLines() : null);

        if (_fonts == null)
          gdiFont.Dispose();

        return result;
      }
    }

    public TextLayoutResult TrimTextLines(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, float height, TextLayoutParams descriptor)
    {
      if (string.IsNullOrEmpty(text))
      {
        return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
      } 
      
      var gdiFont = (System.Drawing.Font)_fonts?.GetOrAdd(font, key => Extensions.GdiExtensions.ToGdi(font)) ?? Extensions.GdiExtensions.ToGdi(font);

      var rt = new RText(text, gdiFont, System.Drawing.Color.Black);
      // Text at 90 or 270 degrees runs along the box height, so the sides swap; a 2x1 box becomes
      // 1 wide and 2 tall. Other angles keep the original sides.
      var isAngled = descriptor.TextAngle == 90 || descriptor.TextAngle == 270;

      if (isAngled)
      {
        var temp = width;
        width = height;
        height = temp;
      }

      // For unrotated text a positive ClipHeight caps the height: height 5 with ClipHeight 3 gives
      // 3. Rotated text ignores ClipHeight.
      var layoutHeight = isAngled
        ? height
        : descriptor.ClipHeight > 0
          ? Math.Min(height,descriptor.ClipHeight)
          : height;

      using (var gc = new GraphicsCache(G))
      {
        // Every alignment except Distribute is laid out as Left while trimming.
        rt.Alignment = descriptor.HorizontalAlignment == TextAlignment.Distribute
          ? descriptor.HorizontalAlignment
          : TextAlignment.Left;
        rt.VertAlignment = descriptor.VerticalAlignment;
        rt.Kinsoku = descriptor.EnableKinsoku;
        rt.Padding = descriptor.Padding.ToGdiPadding();
        rt.MultiLine = descriptor.MultiLine;
        rt.TextJustify = descriptor.TextJustify;
        rt.VerticalText = descriptor.IsVertical;
        rt.CharacterSpacing = descriptor.CharacterSpacing;
        rt.LineSpacing = descriptor.LineSpacing;
        rt.RightToLeft = descriptor.IsRtl;
        rt.WrapMode = descriptor.WrapMode;
        rt.TextAngle = descriptor.TextAngle;
        rt.FormatTextAndTrim(gc, width, descriptor.ClipStart, layoutHeight);

        // Trimmed layouts never return logical lines.
        var result = new TextLayoutResult(rt.GetLines() ?? EmptyLines, rt.GetParagraphSize(gc, width), null);

        if (_fonts == null)
          gdiFont.Dispose();

        return result;
      }
    }

    public float GetLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font)
    {
      var gdiFont = (System.Drawing.Font)_fonts?.GetOrAdd(font, key => Extensions.GdiExtensions.ToGdi(font)) ?? Extensions.GdiExtensions.ToGdi(font);

      var fontFamily = gdiFont.FontFamily;

      //an integer that specifies the height, of this FontFamily object, 
      //in font design units.
      var lineSpacing = fontFamily.GetLineSpacing(gdiFont.Style);
      // Size comes from the document font, not the GDI+ font.
      var sizeInPoints = font.SizeInPoints;

      // Line spacing and em height are both in design units, so their ratio scales the point size;
      // e.g. 2355/2048 at 12pt gives about 13.8 points.
      var lineHeight = (lineSpacing / (float)fontFamily.GetEmHeight(gdiFont.Style)) * sizeInPoints;

      if (_fonts == null)
        gdiFont.Dispose();

      // Converted to inches: 13.8 points / 72 is about 0.19.
      return lineHeight / INCHTOPOINT;
    }
  }
}
