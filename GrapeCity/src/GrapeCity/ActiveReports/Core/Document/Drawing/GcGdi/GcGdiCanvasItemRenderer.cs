/*
 * Adapts the shared canvas-item renderer to a System.Drawing Graphics by wrapping it in a
 * GcGdiGraphics and supplying the GDI-specific steps the base class calls. Image bytes come
 * straight from the resourced item and become GcGdiImage objects. SVG is drawn with anti-aliasing
 * switched on, and visibility tests go to the wrapped graphics.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi;

public sealed class GcGdiCanvasItemRenderer : GcCanvasItemRenderer
{
    /// <summary>
    /// Casts the base Graphics back to the wrapper type; both constructors install a GcGdiGraphics,
    /// so the cast holds for every instance.
    /// </summary>
    private GcGdiGraphics GcGdiGraphics => (GcGdiGraphics)Graphics;

    [System.Obsolete]
    public GcGdiCanvasItemRenderer(
        Graphics graphics,
        IDictionary<int, IImage> images,
        System.Action<string, RectangleF> onLink,
        IDocumentFontsFactory fontCache)
        : base(new GcGdiGraphics(graphics), images, onLink, fontCache)
    {
    }

    public GcGdiCanvasItemRenderer(
        Graphics graphics,
        IDocumentFontsFactory fontCache,
        RendererSettings settings)
        : base(new GcGdiGraphics(graphics), fontCache, settings)
    {
    }

    /// <inheritdoc />
    protected override MemoryStream GetImageStream(ResourcedCanvasItem rci)
    {
        return rci.GetImageStream();
    }

    /// <inheritdoc />
    protected override IImage ToGcImage(MemoryStream ms)
    {
        return new GcGdiGraphics.GcGdiImage(ms);
    }

    /// <inheritdoc />
    protected override void RenderSvg(SVG svg)
    {
        // Saves the current mode so the caller's setting can be put back once the SVG has been
        // drawn.
        var sm = GcGdiGraphics.SmoothingMode;
        GcGdiGraphics.SmoothingMode = SmoothingMode.AntiAlias;
        base.RenderSvg(svg);
        GcGdiGraphics.SmoothingMode = sm;
    }

    /// <inheritdoc />
    protected override bool IsVisible(RectangleF bounds)
    {
        return GcGdiGraphics.IsVisible(bounds);
    }
}
