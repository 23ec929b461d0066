/*
 * Draws an image report item into one layout area. RenderImage computes a padded target rectangle
 * and registers any hyperlink action over the item's full size. It then sets up clipping through
 * ClipState, which saves canvas state in SetClip and must be paired with ResetClip. Next it either
 * hands off to DataVisualizerRenderer or decodes the image and draws it by its sizing mode in
 * DrawImage, falling back to a transparent fill. Finally it restores the canvas and draws the
 * frame, so borders are not shifted or clipped with the image.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using ImageAlignment = GrapeCity.ActiveReports.Rendering.ImageAlignment;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ImageRenderer
    {
        public static void RenderImage(GrapeCity.ActiveReports.Drawing.GraphicsRenderContext grs, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
        {
            var canvas = grs.Canvas;

            var image = area.ReportItem as GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage;
            var style = area.GetStyle();
            // Without a style nothing is drawn at all, not even the action area or the frame.
            if (style == null) return;

            // All values are in twips. left and top are inset by padding, while w and h hold the
            // total horizontal and vertical padding. For example, 144 twips of padding on each
            // side gives w = 288.
            float left = area.Left + style.PaddingLeft.ToTwips();
            float top = area.Top + style.PaddingTop.ToTwips();
            float w = style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips();
            float h = style.PaddingBottom.ToTwips() + style.PaddingTop.ToTwips();

            var areaRange = area.ContentRange as GrapeCity.ActiveReports.Extensibility.Layout.IStaticContentRange;
            // A static range gives the item's full size, which can be larger than this area when
            // the item is split across pages.
            float width = areaRange?.ItemWidth ?? area.Width;
            float height = areaRange?.ItemHeight ?? area.Height;

            if (canvas is IReportDrawingCanvas reportCanvas && area.Page != null)
            {
                var action = area.GetAction();
                if (!action.IsActionEmpty())
                {
                    // The action rectangle starts at the area origin but spans the full item size
                    // and is tied to the page number.
                    reportCanvas.RenderAction(action, new RectangleF(area.Left, area.Top, width, height), area.Page.PageNumber);
                }
            }

            // Clipping must be set before any drawing and reset after it, because SetClip may push
            // a translated transform onto the canvas.
            var clipState = new ClipState(grs);
            clipState.SetClip(area);

            // This rectangle is only used by the data visualizer path; ordinary images build
            // drawingRect below.
            var targetRect = new RectangleF(left, top, width - w, height - h);

            if (DataVisualizerRenderer.IsDataVisualizer(image))
            {
                var services = area.ReportItem;
                var resLocator = (services?.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator))
                    as GrapeCity.ActiveReports.ResourceLocator);

                DataVisualizerRenderer.Render(
                    (GrapeCity.ActiveReports.Rendering.GraphicalRenderers.DataVisualizerInfo)(image.Value), canvas, targetRect, resLocator, services);
            }
            else
            {
                // The flag tells GetImageData whether the target device supports native images, so
                // it can return data in a form the device accepts.
                var imageInfo = image.GetImageData(grs.TargetDevice[Features.NativeImages].Supported);
                if (imageInfo != null && imageInfo.Stream != null)
                {
                    float offsetX = 0;
                    float offsetY = 0;

                    // When clipped, the full item size is used so parts beyond the area are drawn
                    // and then cut by the clip. For example, an item 2880 tall split into a 1440
                    // area draws 2880 - h tall. Otherwise the area's own size is used.
                    if (clipState.IsClipped)
                    {
                        SizeF tmpSize = new SizeF(width, height);
                        offsetX = tmpSize.Width - w;
                        offsetY = tmpSize.Height - h;
                    }
                    else
                    {
                        offsetX = area.Width - w;
                        offsetY = area.Height - h;
                    }

                    RectangleF drawingRect = new RectangleF(left, top, offsetX, offsetY);

                    try
                    {
                        DrawImage(canvas, imageInfo, image, drawingRect);
                    }
                    catch (Exception)
                    {
                        DrawEmptyImage(canvas, area, image);
                    }
                }
                else
                {
                    DrawEmptyImage(canvas, area, image);
                }
            }

            clipState.ResetClip();

            // Borders are drawn unless the area sits inside a CellCollection2 or the context turns
            // borders off.
            RenderHelpers2.RenderFrame(grs, area, false, !(area.Parent is CellCollection2) && grs.DoBorders);
        }

        private static void DrawEmptyImage(IDrawingCanvas canvas, ILayoutArea layoutArea, IImage image)
        {
            // Fill the rectangle using transparent color to allow clicking on action areas.
            var brush = canvas.CreateSolidBrush(Color.Transparent);
            RectangleF bounds;
            // With AutoSize there is no natural size to fall back on once the image data is gone,
            // so only a 1x1 placeholder is filled.
            if (image.Sizing != ImageSizing.AutoSize)
            {
                bounds = new RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
            }
            else
            {
                bounds = new RectangleF(layoutArea.Left, layoutArea.Top, 1, 1);
            }
            canvas.FillRectangle(brush, bounds);
            brush.Dispose();
        }

        private static void DrawImage(IDrawingCanvas canvas, ImageInfo imageInfo, IImage image, RectangleF rectangle)
        {
            using (var img = canvas.CreateImage(imageInfo))
            {
                var s = img.Size;
                // AutoSize draws at the image's natural size, ignoring the rectangle's width and
                // height.
                if (image.Sizing == ImageSizing.AutoSize)
                {
                    canvas.DrawImage(img, rectangle.Left, rectangle.Top, s.Width, s.Height);
                }
                else if (image.Sizing == ImageSizing.Fit)
                {
                    // Fit stretches the image to the rectangle without keeping its aspect ratio.
                    canvas.DrawImage(img, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
                }
                else if (image.Sizing == ImageSizing.FitProportional && !s.IsEmpty)
                {
                    var size = s;
                    // The smaller ratio keeps the image inside both dimensions. For example, a
                    // 200x100 image in a 100x100 rectangle gives scale 0.5 and size 100x50; with
                    // Middle alignment y = top + 25.
                    var scale = Math.Min(rectangle.Width / size.Width, rectangle.Height / size.Height);
                    size.Width *= scale;
                    size.Height *= scale;

                    float x, y;
                    switch (image.GetHorizontalAlignment())
                    {
                        case ImageAlignment.Center:
                            // After scaling the image is no larger than the rectangle, so the
                            // absolute difference is the leftover space to split or shift by.
                            x = rectangle.Left + Math.Abs(size.Width - rectangle.Width) / 2;
                            break;
                        case ImageAlignment.Right:
                            x = rectangle.Left + Math.Abs(size.Width - rectangle.Width);
                            break;
                        default:
                            x = rectangle.Left;
                            break;
                    }

                    switch (image.GetVerticalAlignment())
                    {
                        case ImageAlignment.Middle:
                            y = rectangle.Top + Math.Abs(size.Height - rectangle.Height) / 2;
                            break;
                        case ImageAlignment.Bottom:
                            y = rectangle.Top + Math.Abs(size.Height - rectangle.Height);
                            break;
                        default:
                            y = rectangle.Top;
                            break;
                    }

                    canvas.DrawImage(img, x, y, size.Width, size.Height);
                }
                else
                {
                    // Clip mode, and any other sizing not handled above, draws the image at
                    // natural size offset by alignment and cut to the rectangle. For example, a
                    // 300-wide image in a 100-wide rectangle with Center gives xpos = 100, showing
                    // the middle third. A smaller image gives a negative offset and shifts right.
                    float nw = rectangle.Width;
                    float nh = rectangle.Height;
                    float iw = s.Width;
                    float ih = s.Height;

                    float xpos, ypos;
                    switch (image.GetHorizontalAlignment())
                    {
                        case ImageAlignment.Center:
                            xpos = (iw - nw) / 2;
                            break;
                        case ImageAlignment.Right:
                            xpos = iw - nw;
                            break;
                        default:
                            xpos = 0;
                            break;

                    }
                    switch (image.GetVerticalAlignment())
                    {
                        case ImageAlignment.Middle:
                            ypos = (ih - nh) / 2;
                            break;
                        case ImageAlignment.Bottom:
                            ypos = ih - nh;
                            break;
                        default:
                            ypos = 0;
                            break;
                    }

                    // The state is popped in finally so the extra clip cannot leak into later
                    // drawing, even if DrawImage throws.
                    canvas.PushState();
                    try
                    {
                        canvas.IntersectClip(new RectangleF(rectangle.Left, rectangle.Top, nw, nh));
                        canvas.DrawImage(img, rectangle.Left - xpos, rectangle.Top - ypos, iw, ih);
                    }
                    finally
                    {
                        canvas.PopState();
                    }
                }
            }
        }

        private struct ImageStyle
        {
            public ImageAlignment VerticalAlignment;
            public ImageAlignment HorizontalAlignment;
            public ImageSizing Sizing;
            public RectangleF TargetRect;
        }

        /// <summary>
        /// Wraps one save and restore of canvas state. SetClip pushes state only for static content
        /// ranges, and ResetClip pops only if a push happened, so calling it after an early return
        /// is harmless.
        /// </summary>
        private sealed class ClipState
        {
            private bool _isSaved;
            private readonly GraphicsRenderContext _g;
            private bool _isClipped;

            public ClipState(GraphicsRenderContext g)
            {
                _g = g;
                _isSaved = false;
            }

            public void SetClip(ILayoutArea area)
            {
                if (area == null)
                    return;
                // For non-static ranges no state is pushed and IsClipped stays false.
                if (area.ContentRange is not GrapeCity.ActiveReports.Extensibility.Layout.IStaticContentRange contentRange)
                    return;
                _isSaved = true;

                _g.Canvas.PushState();
                var p = new PointF(area.Left, area.Top);
                bool clipped = false;

                IsClipped = false;

                // These are the offsets of this fragment within the whole item. Translating by
                // their negatives shifts the image so its later part appears at the area origin;
                // for example, vertOff 1440 draws the image 1440 twips higher.
                float vertOff = contentRange.StartVertRange;
                float horzOff = contentRange.StartHorzRange;
                if (horzOff > 0 || vertOff > 0)
                {
                    _g.Canvas.Transform = MatrixEx.Translate(_g.Canvas.Transform, -horzOff, -vertOff, MatrixOrderEx.Prepend);
                    clipped = true;
                }

                // The area's report item must be an IImage; the cast throws otherwise.
                var image = (IImage)area.ReportItem;
                var autoscale = image.Sizing == ImageSizing.Fit || 
                    image.Sizing == ImageSizing.FitProportional;
                IsClipped = clipped || !contentRange.CompleteItemHorizontally || !contentRange.CompleteItemVertically;
                // A clip is applied to partial fragments and to non-scaling modes such as AutoSize
                // and Clip. The rectangle adds the offsets back because the transform already
                // subtracts them, so the clip lands on the area bounds.
                if (IsClipped || !autoscale)
                {
                    _g.Canvas.IntersectClip(new RectangleF(p.X + horzOff, p.Y + vertOff, area.Width, area.Height));
                }
            }

            public void ResetClip()
            {
                if (!_isSaved)
                    return;
                _g.Canvas.PopState();
                _isSaved = false;
            }

            public bool IsClipped
            {
                get { return _isClipped; }
                private set { _isClipped = value; }
            }
        }
    }
}
