/*
 * Draws a page's canvas items and annotations onto a System.Drawing Graphics. The public Draw
 * overloads fill in defaults and pass everything to the internal Draw. That method picks units,
 * clip and transform, builds a GdiCanvasItemRenderer, hands the items to RenderPage, and then
 * draws annotations through renderers created on first use. Changes to the caller's clip and
 * transform are undone in finally blocks, and the per-call resource cache is disposed after
 * drawing. RenderPage pushes text-hint and smoothing settings at a control's start and pops them
 * at its ControlInfoEnd marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Document.Section.Annotations;

using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;

namespace GrapeCity.ActiveReports.Document.Section;

public static class PageExtensions
{
    /// <summary>
    /// Draws each annotation at the page location. A renderer is created on first use and stored on
    /// the annotation, so later draws reuse it.
    /// </summary>
    private static void Draw(this AnnotationCollection annotations, Graphics graphics, PointF location, bool printing, bool evaluation)
    {
        foreach (Annotation a in annotations)
        {
            if (a.Renderer is null)
                a.Renderer = RendererFactory.CreateRenderer(a);
            ((IPrintableRenderer)a.Renderer).Render(graphics, location, printing, evaluation);
        }
    }

    /// <summary>
    /// Returns null without drawing when either scale factor is at or below 0.01, otherwise the
    /// renderer's final state. Bounds are multiplied by 100 when printing, or by the device DPI on
    /// screen, to get device coordinates.
    /// </summary>
    internal static RenderState? Draw(this Page page, System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds, System.Drawing.Text.TextRenderingHint textRenderHint, SizeF scale, bool printing, DrawOptions options)
    {
        if (scale.Width <= 0.01f || scale.Height <= 0.01f)
            return null;

        // Holds disposable resources the renderer creates during this call; each value is disposed
        // in the outer finally, even if drawing throws.
        var cache = new Dictionary<int, IDisposable>();
        var renderer = new GdiCanvasItemRenderer(cache);
        // When GdiExtensions2.IsRasterDevice reports true for this graphics, the printing path is
        // taken even if the caller passed false.
        printing = printing || GdiExtensions2.IsRasterDevice(graphics);
        try
        {
            // Locks on the page, so another draw of the same page that takes this lock waits until
            // this one finishes.
            lock (page)
            {
                // When either factor is below 1, the output uses bicubic interpolation and
                // anti-aliased grid-fit text and ignores textRenderHint. At 1 or above, the
                // caller's hint is applied.
                if (scale.Width < 1 || scale.Height < 1)
                {
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                }
                else
                {
                    graphics.TextRenderingHint = textRenderHint;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                }

                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                // Controls get high-quality smoothing when GetFontSmoothing returns "2" and
                // default smoothing otherwise. RenderPage applies this value per control, and only
                // when not printing.
                var controlsSmoothing = GdiExtensions2.GetFontSmoothing() == "2"
                    ? System.Drawing.Drawing2D.SmoothingMode.HighQuality
                    : System.Drawing.Drawing2D.SmoothingMode.Default;

                var originalClip = graphics.Clip;
                System.Drawing.Drawing2D.Matrix? originalTransform = null;
                // The clip position is scaled by the unit factor only. The size is also divided by
                // the scale, so it still covers the bounds after the scale transform shrinks it.
                // For example, on screen at 96 DPI with bounds (1, 1, 4, 5) and scale 0.5, the
                // clip is (96, 96, 768, 960).
                var clipBounds = new System.Drawing.RectangleF(bounds.X*(printing ? 100 : graphics.DpiX),
                    bounds.Y*(printing ? 100 : graphics.DpiY), bounds.Width/scale.Width*(printing ? 100 : graphics.DpiX),
                  bounds.Height/scale.Height*(printing ? 100 : graphics.DpiY));
                Region pageClip = new(clipBounds);

                try
                {
                    graphics.Clip = pageClip;
                    if (scale.Width != 1 || scale.Height != 1)
                    {
                        // Clones the transform so the caller's original can be put back in
                        // finally.
                        originalTransform = (System.Drawing.Drawing2D.Matrix)graphics.Transform.Clone();
                        // This translation keeps the clip origin fixed under scaling, because a
                        // point at clipBounds.X maps to dx + X*scale = X. For example, with X = 96
                        // and scale 0.5, dx = 48 and 48 + 96*0.5 = 96.
                        var dx = clipBounds.X*(1 - scale.Width);
                        var dy = clipBounds.Y*(1 - scale.Height);
                        graphics.TranslateTransform(dx, dy);
                        graphics.ScaleTransform(scale.Width, scale.Height);
                    }

                    renderer.Graphics = graphics;
                    // The renderer gets the page clip, the bounds' top-left as its origin and the
                    // printing flag before any item is drawn.
                    renderer.Reset(pageClip);
                    renderer.Origin.X = bounds.Left;
                    renderer.Origin.Y = bounds.Top;
                    renderer.Printing = printing;
                    if ((options & DrawOptions.DrawPageItems) != 0)
                    {
                        // BeginPage and EndPage bracket item rendering, and EndPage runs even if
                        // an item throws.
                        renderer.BeginPage(page);
                        try
                        {
                            RenderPage(page, graphics, printing, controlsSmoothing, renderer);
                        }
                        finally
                        {
                            renderer.EndPage();
                        }
                    }
                    if ((options & DrawOptions.DrawAnno) != 0 && page.Annotations != null && page.Annotations.Count > 0)
                    {
                        // Reapplies the page clip so annotations are clipped to the page whatever
                        // clip item rendering left behind.
                        graphics.Clip = pageClip;
                        page.Annotations.Draw(graphics, bounds.Location, printing, page.IsEval);
                    }
                }
                finally
                {
                    // Restores the transform only if it was replaced, then reinstates the original
                    // clip and disposes both region objects.
                    if (originalTransform != null)
                        graphics.Transform = originalTransform;
                    graphics.Clip = originalClip;
                    originalClip.Dispose();
                    pageClip.Dispose();
                }
            }
        }
        finally
        {
            foreach (var item in cache.Values)
            {
                item.Dispose();
            }
        }

        // The state is read after the cache has been disposed.
        return renderer.State;
    }

    /// <summary>
    /// Renders the page's non-null canvas items in order, then the EvalItems for evaluation pages.
    /// </summary>
    private static void RenderPage(Page page, System.Drawing.Graphics graphics, bool printing, System.Drawing.Drawing2D.SmoothingMode controlsSmoothing, GdiCanvasItemRenderer renderer)
    {
        var textHints = new Stack<System.Drawing.Text.TextRenderingHint>();
        var smoothings = new Stack<System.Drawing.Drawing2D.SmoothingMode>();
        var canvasItems = page.CanvasItems.Where(i => i is not null);
        foreach (var item in canvasItems)
        {

            // On screen only, rich text gets ClearType grid-fitted text and every control except a
            // barcode gets controlsSmoothing. Each change first pushes the previous value so it
            // can be restored.
            if (item is ControlInfo ci && !printing)
            {
                if (ci.ControlType == ControlType.RichText)
                {
                    //Setting ClearTypeGridFit to have same text appearance as RichTextBox
                    textHints.Push(graphics.TextRenderingHint);
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                }
                if (ci.ControlType != ControlType.Barcode)
                {
                    smoothings.Push(graphics.SmoothingMode);
                    graphics.SmoothingMode = controlsSmoothing;
                }
            }
            renderer.Render(item!);
            // At a ControlInfoEnd marker the most recently pushed settings are popped. The Count
            // checks stop an end marker with nothing pushed, such as when printing, from throwing.
            if (item is ControlInfoEnd)
            {
                if (textHints.Count > 0)
                    graphics.TextRenderingHint = textHints.Pop();
                if (smoothings.Count > 0)
                    graphics.SmoothingMode = smoothings.Pop();
            }
        }
        // Evaluation items are drawn after every page item, so they appear on top.
        if (page.IsEval)
        {
            foreach (var item in page.EvalItems)
            {
                renderer.Render(item);
            }
        }
    }

    /// <summary>
    /// Performs drawing of a page within a specified bounds.
    /// </summary>
    /// <param name="graphics">A graphics where page is to be drawn.</param>
    /// <param name="bounds">A drawing rectangle.</param>
    /// <remarks>This method takes to account print settings.</remarks>
    public static void Draw(this Page page, System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds)
    {
        // The scale is the ratio of target size to page size; for example, bounds 4 wide for a
        // page 8.5 wide gives about 0.47.
        var scaleFactorX = bounds.Width / page.Width;
        var scaleFactorY = bounds.Height / page.Height;
        Draw(page, graphics, bounds, scaleFactorX, scaleFactorY);
    }

    /// <summary>
    /// Performs drawing of a page within a specified bounds.
    /// </summary>
    /// <param name="graphics">A graphics where page is to be drawn.</param>
    /// <param name="bounds">A drawing rectangle.</param>
    /// <param name="scaleFactorX">Horizontal scale factor.</param>
    /// <param name="scaleFactorY">Vertical scale factor.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void Draw(this Page page, System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds, float scaleFactorX, float scaleFactorY)
    {
        // Uses the system default text hint, non-printing mode and every draw option.
        Draw(page, graphics, bounds, System.Drawing.Text.TextRenderingHint.SystemDefault, new SizeF(scaleFactorX, scaleFactorY), false, DrawOptions.DrawAll);
    }

    /// <summary>
    /// Performs drawing of a page within a specified bounds.
    /// </summary>
    /// <param name="graphics">A graphics where page is to be drawn.</param>
    /// <param name="bounds">A drawing rectangle.</param>
    /// <param name="scaleFactorX">Horizontal scale factor.</param>
    /// <param name="scaleFactorY">Vertical scale factor.</param>
    /// <param name="printing">Denotes wether the page is to be drawn for printing (Print method) or for viewport (Draw method).</param>
    public static void Draw(this Page page, System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds, float scaleFactorX, float scaleFactorY, bool printing)
    {
        // Same as the previous overload, except that the caller's printing flag is passed through.
        Draw(page, graphics, bounds, System.Drawing.Text.TextRenderingHint.SystemDefault, new SizeF(scaleFactorX, scaleFactorY), printing, DrawOptions.DrawAll);
    }

    /// <summary>
    /// Performs drawing of a page within a specified bounds.
    /// </summary>
    /// <param name="graphics">A graphics where page is to be drawn.</param>
    /// <param name="bounds">A drawing rectangle.</param>
    /// <param name="textRenderHint">Text rendering mode.</param>
    /// <param name="scaleFactorX">Horizontal scale factor.</param>
    /// <param name="scaleFactorY">Vertical scale factor.</param>
    /// <param name="options">Drawing options.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void Draw(this Page page, System.Drawing.Graphics graphics, System.Drawing.RectangleF bounds,
      System.Drawing.Text.TextRenderingHint textRenderHint, float scaleFactorX, float scaleFactorY, DrawOptions options)
    {
        // Not printing, with the caller's hint and options; the DrawPageItems and DrawAnno flags
        // choose what gets drawn.
        Draw(page, graphics, bounds, textRenderHint, new SizeF(scaleFactorX, scaleFactorY), false, options);
    }
}
