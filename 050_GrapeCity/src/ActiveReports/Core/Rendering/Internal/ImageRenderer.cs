/*
 * Draws an image report item onto a drawing canvas inside its layout area. RenderImage first adds
 * a clickable action region when the target device supports interactivity. A ClipScope then pushes
 * canvas state and, for items split across pages, shifts and clips the canvas. The item's data
 * decides the next step: a data visualizer is drawn, an image is drawn by DrawImage according to
 * its sizing mode and alignment, or DrawPlaceholder is used as a fallback. The clip scope is reset
 * before the frame and borders are drawn, so these are not subject to the image's transform and
 * clip.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using static GrapeCity.ActiveReports.Core.Rendering.Internal.ImageAlignmentExtensions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using System.IO;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ImageRenderer
    {
        /// <summary>
        /// Renders the image.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="area"></param>
        public static void RenderImage(GraphicsRenderContext context, ILayoutArea area)
        {
            var canvas = context.Canvas;
            var image = area.ReportItem as IImage;
            var style = area.GetStyle();

            // Without a style nothing is drawn at all, including the action region and the frame.
            if (style == null)
                return;
            // The content origin is the area corner moved in by the left and top padding. For
            // example, an area at Left 500 with PaddingLeft of 100 twips starts the image at x =
            // 600.
            var x = area.Left + style.PaddingLeft.ToTwips();
            var y = area.Top + style.PaddingTop.ToTwips();
            // These two values hold the total horizontal and vertical padding, not a size. They
            // are subtracted from the item or area size to get the content box.
            var width = style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips();
            var height = style.PaddingBottom.ToTwips() + style.PaddingTop.ToTwips();
            // A static content range carries the item's full size, which can be larger than this
            // area when the item is split across pages. Other ranges fall back to the area's own
            // size.
            var layout = area.ContentRange as IStaticContentRange;
            var areaWidth = layout?.ItemWidth ?? area.Width;
            var areaHeight = layout?.ItemHeight ?? area.Height;

            if (context.TargetDevice[Features.FeatureInteractivity].Supported)
            {
                // The action covers the whole unpadded item rectangle. An ApplyParameters action
                // is only emitted when the device also supports interactive parameters.
                if (canvas is IActionRenderer && area.Page != null)
                {
                    var renderer = (IActionRenderer)canvas;
                    var action = area.GetAction();

                    if (!action.IsActionEmpty() && (action.ActionType != ActionType.ApplyParameters || context.TargetDevice[Features.FeatureInteractiveParameters].Supported))
                        renderer.RenderAction(action, new RectangleF(area.Left, area.Top, areaWidth, areaHeight), area.Page.PageNumber);
                }
            }
            // SetClip may push canvas state, so every path through the switch must reach ResetClip
            // below to keep the canvas state stack balanced.
            var clipper = new ClipScope(context);
            clipper.SetClip(area);
            // This padded content rectangle is used only for data visualizers. Images compute
            // their own bounds below.
            var rectF = new RectangleF(x, y, areaWidth - width, areaHeight - height);
            // The flag tells the item whether the target device can take native image formats,
            // which can change the kind of data returned.
            var obj = image.GetData(context.TargetDevice[Features.NativeImages].Supported);
            switch (obj)
            {
                // Only an InvalidImage passes a message, so its text is drawn inside the
                // placeholder.
                case InvalidImage invalidImage:
                    DrawPlaceholder(canvas, area, image, invalidImage.Message);
                    break;
                case DataVisualizerInfo dataVisualizerInfo:
                    // The report item doubles as a service provider; the resource locator passed
                    // on is null when it offers none.
                    IServiceProvider serviceProvider = area.ReportItem;
                    DataVisualizerRenderer.Render(dataVisualizerInfo, canvas, rectF, serviceProvider?.GetService(typeof(ResourceLocator)) as ResourceLocator, serviceProvider);
                    break;
                // An ImageInfo without a stream does not match here and falls through to the
                // default placeholder.
                case ImageInfo imageInfo when imageInfo.Stream != null:
                    var imageWidth = 0f;
                    var imageHeight = 0f;

                    // When clipped, the image is laid out at the full item size. The translation
                    // and clip from SetClip then reveal only this page's slice, for example the
                    // lower half of an item continued from the previous page.
                    if (clipper.IsClipped)
                    {
                        var size = new SizeF(areaWidth, areaHeight);
                        imageWidth = size.Width - width;
                        imageHeight = size.Height - height;
                    }
                    else
                    {
                        imageWidth = area.Width - width;
                        imageHeight = area.Height - height;
                    }
                    var bounds = new RectangleF(x, y, imageWidth, imageHeight);
                    // Any failure while decoding or drawing the image degrades to a blank
                    // placeholder without a message.
                    try
                    {
                        DrawImage(canvas, imageInfo, image, bounds);
                    }
                    catch (Exception)
                    {
                        DrawPlaceholder(canvas, area, image);
                    }
                    break;
                default:
                    // The default case catches null data, ImageInfo with a null stream and any
                    // other data type.
                    DrawPlaceholder(canvas, area, image);
                    break;
            }
            clipper.ResetClip();
            // The frame's fourth argument turns borders off inside grid cell lists and when the
            // context disables borders.
            GraphicalUtils.RenderFrame(context, area, false, !(area.Parent is GridCellList) && context.DoBorders);
        }

        /// <summary>
        /// The placeholder is a transparent fill, so it marks the region without visibly painting
        /// it, plus optional black 9-point message text.
        /// </summary>
        private static void DrawPlaceholder(IDrawingCanvas canvas, ILayoutArea area, IImage image, string message = null)
        {
            using (var bsh = canvas.CreateSolidBrush(Color.Transparent))
            {
                RectangleF bounds;

                // For AutoSize the item has no size of its own to fill, so a 1x1 rectangle at the
                // area corner is used instead.
                if (image.Sizing != ImageSizing.AutoSize)
                    bounds = new RectangleF(area.Left, area.Top, area.Width, area.Height);
                else
                    bounds = new RectangleF(area.Left, area.Top, 1, 1);

                canvas.FillRectangle(bsh, bounds);

                if (string.IsNullOrEmpty(message))
                    return;

                using (canvas.CreatePen(Color.Black))
                {
                    var font = new FontInfo("Arial", 9);

                    using (var sb = canvas.CreateSolidBrush(Color.FromArgb(255, 0, 0, 0)))
                    {
                        var fmt = StringFormatEx.GetGenericDefault;

                        canvas.DrawString(message, font, sb, bounds, fmt);
                    }
                }
            }
        }

        private static void DrawImage(IDrawingCanvas canvas, ImageInfo imageInfo, IImage image, RectangleF bounds)
        {
            using (var im = canvas.CreateImage(imageInfo))
            {
                var imageSize = im.Size;

                // AutoSize draws at the decoded image's natural size from the top-left of bounds,
                // ignoring alignment; Fit stretches to bounds and may distort.
                if (image.Sizing == ImageSizing.AutoSize)
                {
                    canvas.DrawImage(im, bounds.Left, bounds.Top, imageSize.Width, imageSize.Height, 100);
                }
                else if (image.Sizing == ImageSizing.Fit)
                {
                    canvas.DrawImage(im, bounds.Left, bounds.Top, bounds.Width, bounds.Height, 100);
                }
                else if (image.Sizing == ImageSizing.FitProportional && !imageSize.IsEmpty)
                {
                    SizeF resizeSize;

                    resizeSize = imageSize;
                    // The smaller ratio keeps the whole image inside bounds. Example: a 400x200
                    // image in 1000x1000 bounds gives min(2.5, 5) = 2.5, so it is drawn at
                    // 1000x500.
                    var resizeRatio = Math.Min(bounds.Width / resizeSize.Width, bounds.Height / resizeSize.Height);
                    resizeSize.Width *= resizeRatio;
                    resizeSize.Height *= resizeRatio;
                    float newLeft;

                    switch (image.GetHorizontalAlignment())
                    {
                        case ImageAlignment.Center:
                            // Since the scaled image never exceeds bounds, the difference is the
                            // free space. In the example the width gap is 0, and Middle alignment
                            // gives a top of bounds.Top + 500/2 = 250.
                            newLeft = bounds.Left + Math.Abs(resizeSize.Width - bounds.Width) / 2;
                            break;
                        case ImageAlignment.Right:
                            newLeft = bounds.Left + Math.Abs(resizeSize.Width - bounds.Width);
                            break;
                        default:
                            newLeft = bounds.Left;
                            break;
                    }
                    var newX = newLeft;
                    float newTop;

                    switch (image.GetVerticalAlignment())
                    {
                        case ImageAlignment.Middle:
                            newTop = bounds.Top + Math.Abs(resizeSize.Height - bounds.Height) / 2;
                            break;
                        case ImageAlignment.Bottom:
                            newTop = bounds.Top + Math.Abs(resizeSize.Height - bounds.Height);
                            break;
                        default:
                            newTop = bounds.Top;
                            break;
                    }
                    var newY = newTop;

                    canvas.DrawImage(im, newX, newY, resizeSize.Width, resizeSize.Height, 100);
                }
                else
                {
                    // Clip mode draws the image at its natural size and shifts it by the alignment
                    // offset so the chosen part shows. A 1200-wide image in 1000-wide bounds with
                    // Center alignment gives tx = 100, so 100 is cut from each side. An 800-wide
                    // image gives tx = -100, which centers it with 100 free on each side.
                    var clipWidth = bounds.Size.Width;
                    var clipHeight = bounds.Size.Height;
                    var destWidth = imageSize.Width;
                    var destHeight = imageSize.Height;
                    float tx;

                    switch (image.GetHorizontalAlignment())
                    {
                        case ImageAlignment.Center:
                            tx = (destWidth - clipWidth) / 2;
                            break;
                        case ImageAlignment.Right:
                            tx = destWidth - clipWidth;
                            break;
                        default:
                            tx = 0;
                            break;
                    }

                    var offsetLeft = tx;
                    float ty;

                    switch (image.GetVerticalAlignment())
                    {
                        case ImageAlignment.Middle:
                            ty = (destHeight - clipHeight) / 2;
                            break;
                        case ImageAlignment.Bottom:
                            ty = destHeight - clipHeight;
                            break;
                        default:
                            ty = 0;
                            break;
                    }

                    var offsetTop = ty;

                    // Push, intersect and pop confine the overflow to bounds for this draw only,
                    // leaving the clip set by ClipScope intact.
                    canvas.PushState();
                    canvas.IntersectClip(new RectangleF(bounds.Left, bounds.Top, clipWidth, clipHeight));
                    canvas.DrawImage(im, bounds.Left - offsetLeft, bounds.Top - offsetTop, destWidth, destHeight, 100);
                    canvas.PopState();
                }
            }
        }
        /// <summary>
        /// Pairs one optional PushState with one PopState around an image draw. It also reports to
        /// RenderImage whether the item is drawn as a partial slice.
        /// </summary>
        private sealed class ClipScope
        {
            /// <summary>
            /// Set only after a state push, so ResetClip pops only what SetClip pushed, and a
            /// second ResetClip does nothing.
            /// </summary>
            private bool _canRestoreClipping;
            private readonly GraphicsRenderContext _context;

            public ClipScope(GraphicsRenderContext context)
            {
                _context = context;
                _canRestoreClipping = false;
            }

            public void SetClip(ILayoutArea area)
            {
                // Without an area or a static content range no state is pushed and IsClipped keeps
                // its current value, false for a fresh scope.
                if (area == null)
                    return;
                var layout = area.ContentRange as IStaticContentRange;

                if (layout == null)
                    return;
                _canRestoreClipping = true;

                // State is pushed before the transform changes, so PopState restores both
                // transform and clip.
                _context.Canvas.PushState();
                var location = new PointF(area.Left, area.Top);
                var bl = false;
                IsClipped = false;

                var offsetY = layout.StartVertRange;
                var offsetX = layout.StartHorzRange;

                // For a slice that starts inside the item, content is shifted back by the start
                // offset. For example, with StartVertRange 1500 the item's y = 1500 lands on the
                // area's top.
                if (offsetX > 0 || offsetY > 0)
                {
                    _context.Canvas.Transform = MatrixEx.Translate(_context.Canvas.Transform, -offsetX, -offsetY, MatrixOrderEx.Prepend);
                    bl = true;
                }

                var imageReportItem = (IImage)area.ReportItem;
                // AutoSize and clip modes can draw outside the item's box, so they always need a
                // clip; Fit and FitProportional stay within bounds.
                bool clipping = imageReportItem.Sizing != ImageSizing.Fit && imageReportItem.Sizing != ImageSizing.FitProportional;

                // Any shift, or an item not fully contained in either direction, marks this as a
                // partial slice.
                IsClipped = bl || !layout.CompleteItemHorizontally || !layout.CompleteItemVertically;
                // Offsets are added back because the canvas is translated by their negatives, so
                // the clip rectangle lands on the area's position on the page.
                if (IsClipped || clipping)
                {
                    // Intersect the new clip region with the current clip region as it might have been clipped by parent items
                    _context.Canvas.IntersectClip(new RectangleF(location.X + offsetX, location.Y + offsetY, area.Width, area.Height));
                }
            }

            public void ResetClip()
            {
                if (!_canRestoreClipping)
                    return;

                _context.Canvas.PopState();

                _canRestoreClipping = false;
            }

            public bool IsClipped { get; private set; }
        }
    }
}
